/*
 * Test page with three run buttons, of which only the third does work. It opens "Log.txt" in the
 * application's isolated storage, if present, and reads it line by line. Each line is wrapped in a
 * StringShowViewModel and added to a StringShows collection set as the DataContext of
 * ResultListBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Runtime.Serialization.Json;
using System.IO;
using System.IO.IsolatedStorage;
using TaoWPCode;
using API;
using API.EventArgs;
using API.Domain;
using API.Request;
using TaoWP.ViewModel;

namespace TaoWP
{
    public partial class TestPage : PhoneApplicationPage
    {
        #region 方法
        public TestPage()
        {
            InitializeComponent();
        }

        private void RunButton1_Click(object sender, RoutedEventArgs e)
        {
        }

        private void RunButton2_Click(object sender, RoutedEventArgs e)
        {

        }

        private void RunButton3_Click(object sender, RoutedEventArgs e)
        {
            string strFileName = "Log.txt";

            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            // When the file does not exist nothing happens, and the list box keeps whatever
            // DataContext it had before.
            if (store.FileExists(strFileName))
            {
                using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(strFileName, System.IO.FileMode.Open, IsolatedStorageFile.GetUserStoreForApplication()))
                {
                    using (StreamReader reader = new StreamReader(fs))
                    {
                        StringShows stringShows = new StringShows();
                        // The collection becomes the DataContext before it is filled. Lines are
                        // then added to that same instance.
                        ResultListBox.DataContext= stringShows;
                        // Peek returns -1 at end of stream, so each line is read until the file
                        // ends. An empty file leaves an empty collection bound.
                        while (reader.Peek() > -1)
                        {
                            stringShows.Add(new StringShowViewModel () {S= reader.ReadLine() });
                        }
                    }
                }
            }
        }
        #endregion
    }
}
