/*
 * Test page that asks the Taobao user API for a fixed, comma-separated list of user fields when
 * the send button is clicked, and writes the returned result's text into a text box when the
 * callback fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using API;
using API.Domain;
using API.Request;
using TaoWPCode;
using API.EventArgs;

namespace TaoWP
{
    public partial class APITestPage : PhoneApplicationPage
    {
        public APITestPage()
        {
            InitializeComponent();
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            FieldsList fieldsList = new FieldsList("alipay_account,avatar,birthday,buyer_credit,last_visit,location,nick");
            Taobao.User.Get(fieldsList,null,true,CallBack);
        }

        private void CallBack(TaobaoAPI.EventArgs.UserGetCompletedEventArgs e)
        {
            // A null result leaves the text box as it was, so any earlier output stays on screen.
            if(e.Result!=null)
            ResultTextBoxLeft.Text = e.Result.ToString();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
