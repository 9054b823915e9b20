/*
 * Shows the customer-service page as a window that covers the root window's size from the screen
 * origin, with its fonts and icon scaled by the root window's size factors. It follows later
 * root-window size changes through CharmBarChangeEvent until it closes, and it marks its native
 * window as a tool window once the handle exists. Each button either just closes the page or opens
 * the support web address through StaticTools and then closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Automation;
using System.Windows.Forms;
using System.Windows.Interop;

namespace TaichiHome.Controls
{
    /// <summary>
    /// Interaction logic for CustomerServiceContent.xaml
    /// </summary>
    public partial class CustomerServiceContent : Window
    {
        /// <summary>
        /// These are the Win32 index of the extended window style and the tool-window style bit;
        /// tool windows are kept off the taskbar and out of the Alt+Tab list.
        /// </summary>
        const int GWL_EXSTYLE = -20;
        const int WS_EX_TOOLWINDOW = 0x00000080;

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hwnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int nIndex);

        public CustomerServiceContent()
        {
            InitializeComponent();
            // Size matches the root window, but the page is placed at 0,0 rather than at the root
            // window's own Left and Top.
            this.Width = StaticTools.RootWindow.Width;
            this.Left = 0;
            this.Height = StaticTools.RootWindow.Height;
            this.Top = 0;
            // Each size from the XAML is multiplied once by its ratio; with PercentWidth 1.5, a
            // 20-point font becomes 30. Text sizes and the icon width use PercentWidth, and the
            // icon height uses PercentHeight.
            titleTBK.FontSize = titleTBK.FontSize * StaticTools.PercentWidth;
            IconCloudServiceImage.Width = IconCloudServiceImage.Width * StaticTools.PercentWidth;
            IconCloudServiceImage.Height = IconCloudServiceImage.Height * StaticTools.PercentHeight;
            welcomeTBK.FontSize = welcomeTBK.FontSize * StaticTools.PercentWidth;
            Content1TBK.FontSize = Content1TBK.FontSize * StaticTools.PercentWidth;
            Content2TBK.FontSize = Content2TBK.FontSize * StaticTools.PercentWidth;
            Content3TBK.FontSize = Content3TBK.FontSize * StaticTools.PercentWidth;
            Content4TBK.FontSize = Content4TBK.FontSize * StaticTools.PercentWidth;
            Content5TBK.FontSize = Content5TBK.FontSize * StaticTools.PercentWidth;
            Content6TBK.FontSize = Content6TBK.FontSize * StaticTools.PercentWidth;
            Content7TBK.FontSize = Content7TBK.FontSize * StaticTools.PercentWidth;
            Content8TBK.FontSize = Content8TBK.FontSize * StaticTools.PercentWidth;
            Content9TBK.FontSize = Content9TBK.FontSize * StaticTools.PercentWidth;
            CallASUSTBK.FontSize = CallASUSTBK.FontSize * StaticTools.PercentWidth;
            CallBRIVERIAContetTBK.FontSize = CallBRIVERIAContetTBK.FontSize * StaticTools.PercentWidth;
            SearchFAQTBK.FontSize = SearchFAQTBK.FontSize * StaticTools.PercentWidth;
            CSearchFAQContetTBK.FontSize = CSearchFAQContetTBK.FontSize * StaticTools.PercentWidth;
            // The style can only be changed once a native handle exists, which SourceInitialized
            // guarantees.
            this.SourceInitialized += new EventHandler(CustomerServiceContent_SourceInitialized);
            StaticTools.RootWindow.CharmBarChangeEvent += new MainWindow.CharmBarChangeHandler(RootWindow_CharmBarChangeEvent);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // A closed page is no longer held by the root window.
            StaticTools.RootWindow.CharmBarChangeEvent -= new MainWindow.CharmBarChangeHandler(RootWindow_CharmBarChangeEvent);
        }

        /// <summary>
        /// The hidden flag is not used; the page just copies the root window's current size again.
        /// </summary>
        private void RootWindow_CharmBarChangeEvent(bool hidden)
        {
            this.Width = StaticTools.RootWindow.Width;
            this.Left = 0;
            this.Height = StaticTools.RootWindow.Height;
            this.Top = 0;
        }

        private void CustomerServiceContent_SourceInitialized(object sender, System.EventArgs e)
        {
            // The helper returns the native handle of this WPF window for the Win32 calls.
            System.Windows.Interop.WindowInteropHelper wndHelper = new System.Windows.Interop.WindowInteropHelper(this);
            // WS_EX_TOOLWINDOW is added to the existing extended style bits.
            SetWindowLong(wndHelper.Handle, GWL_EXSTYLE, GetWindowLong(wndHelper.Handle, GWL_EXSTYLE) | WS_EX_TOOLWINDOW);
        }

        private void BackHomeButton_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CallBRIVERIAButton_Click_1(object sender, RoutedEventArgs e)
        {
            // Opens the support page through the helper, then closes this page.
            StaticTools.RunProcessWithShow("http://support.example/vip", true);
            this.Close();
        }

        private void SearchFAQButton_Click_1(object sender, RoutedEventArgs e)
        {
            // Same address and steps as the other support buttons.
            StaticTools.RunProcessWithShow("http://support.example/vip", true);
            this.Close();
        }

        private void linkButton_Click_1(object sender, RoutedEventArgs e)
        {
            StaticTools.RunProcessWithShow("http://support.example/vip", true);
            this.Close();
        }
    }
}
