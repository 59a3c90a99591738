// Stand-in for the phone itself: runs the app in Host, one user action a line on standard input.
using System;
using System.Threading;
using System.Windows;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Host host = new Host(Console.Out);
            host.Start();
            new Thread(() =>
            {
                // The start page first, as the phone shows it before the user can act.
                host.Execute("");
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    host.Execute(line);
                }
                host.Execute("quit");
                Environment.Exit(0);
            }) { IsBackground = true }.Start();
            Deployment.Current.Dispatcher.Run();
        }
    }
}
