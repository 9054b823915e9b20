/*
 * Opens the customer-service page as a modal window when the control is clicked. The page is
 * created on first use and forgotten when it closes, so the next click builds a fresh one; closing
 * the root window also closes any open page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace TaichiHome.Controls
{
    /// <summary>
    /// CustomerService.xaml 的互動邏輯
    /// </summary>
    public partial class CustomerService : UserControl
    {
        public CustomerService()
        {
            InitializeComponent();
            this.MouseLeftButtonUp += CustomerService_MouseLeftButtonUp;
            StaticTools.RootWindow.RootWindowsCloseEvent += RootWindow_RootWindowsCloseEvent;
        }

        void RootWindow_RootWindowsCloseEvent()
        {
            if (CustomerServiceContentControl != null)
            {
                CustomerServiceContentControl.Close();
            }
        }
        private CustomerServiceContent CustomerServiceContentControl;

        private void CustomerService_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CustomerServiceContentControl == null)
            {
                CustomerServiceContentControl = new CustomerServiceContent();
                CustomerServiceContentControl.Closed += CustomerServiceContentControl_Closed;
            }

            // ShowDialog blocks here until the page is closed.
            CustomerServiceContentControl.ShowDialog();
        }

        void CustomerServiceContentControl_Closed(object sender, EventArgs e)
        {
            // A closed window cannot be shown again, so the next click must create a new one.
            CustomerServiceContentControl = null;
        }
    }
}
