// Stand-in for Silverlight's System.Windows.MessageBox: no window, the host shows and answers it.
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK,
        OKCancel,
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel,
    }

    /// <summary>
    /// Hands each message to the host (the phone host or a test), which prints it and, for OKCancel,
    /// gives the user's answer. With no host it is written out and answered OK.
    /// </summary>
    public static class MessageBox
    {
        public static Func<string, string, MessageBoxButton, MessageBoxResult> Host;

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            if (Host != null)
            {
                return Host(messageBoxText, caption, button);
            }
            Console.WriteLine("MessageBox: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
