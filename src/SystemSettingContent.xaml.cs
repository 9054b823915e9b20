/*
 * A full-screen settings window that is sized to the root window and kept off the taskbar as a
 * tool window. Most buttons open a Control Panel page through control.exe with "/name
 * Microsoft.<page>" and then close the root window. The Fn key button instead shows a modal
 * FnKeyStatusWindow. That window is held in a field, cleared when it closes and closed along with
 * the root window. The constructor subscribes to the root window's close and charm-bar events, so
 * it needs StaticTools.RootWindow to exist already.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Forms;

namespace TaichiHome.Controls
{
    /// <summary>
    /// SystemSettingContent.xaml 的互動邏輯
    /// </summary>
    public partial class SystemSettingContent : Window
    {
        /// <summary>
        /// Index of the extended window style for SetWindowLong.
        /// </summary>
        const int GWL_EXSTYLE = -20;
        /// <summary>
        /// The Win32 tool-window style keeps the window out of the taskbar and Alt+Tab.
        /// </summary>
        const int WS_EX_TOOLWINDOW = 0x80;
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hwnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Holds the Fn key window only while it is open. FnKeyButton sets it, and its Closed
        /// handler resets it to null.
        /// </summary>
        FnKeyStatusWindow _FnKeyStatusWindow;
        public SystemSettingContent()
        {
            InitializeComponent();
            // Covers the root window exactly, pinned to its top-left corner.
            this.Width = StaticTools.RootWindow.Width;
            this.Left = 0;
            this.Height = StaticTools.RootWindow.Height;
            this.Top = 0;
            // Lets an open Fn key window be closed together with the root window.
            StaticTools.RootWindow.RootWindowsCloseEvent += RootWindow_RootWindowsCloseEvent;
            
            // Scales the image by the root window's ratios, so a width of 100 with PercentWidth
            // 1.5 becomes 150.
            this.IconCloudServiceImage.Width = this.IconCloudServiceImage.Width * StaticTools.PercentWidth;
            this.IconCloudServiceImage.Height = this.IconCloudServiceImage.Height * StaticTools.PercentHeight;

            StaticTools.RootWindow.CharmBarChangeEvent += RootWindow_CharmBarChangeEvent;
            // Title font sizes scale with width only, so 48 with PercentWidth 0.75 gives 36. The
            // three later titles copy PersonalTitleTBK's scaled size.
            this.titleTBK.FontSize = 48 * StaticTools.PercentWidth;
            this.SystemSettingsTitleTBK.FontSize = 71 * StaticTools.PercentWidth;
            this.PersonalTitleTBK.FontSize = 48 * StaticTools.PercentWidth;
            this.HardwareTitleTBK.FontSize = this.PersonalTitleTBK.FontSize;
            this.NetworkTitleTBK.FontSize = this.PersonalTitleTBK.FontSize;
            this.SystemTitleTBK.FontSize = this.PersonalTitleTBK.FontSize;
        }

        /// <summary>
        /// 當主視窗關閉
        /// </summary>
        void RootWindow_RootWindowsCloseEvent()
        {
            // The field is null unless the Fn key window is currently open.
            if (_FnKeyStatusWindow != null)
            {
                _FnKeyStatusWindow.Close();
            }
        }

        /// <summary>
        /// 當Charm Bar 狀態改變時重新調整本視窗大小
        /// </summary>
        /// <param name="hidden"></param>
        void RootWindow_CharmBarChangeEvent(bool hidden)
        {
            // Repeats the constructor's layout because the root window's size can change with the
            // charm bar. The hidden flag is not used.
            this.Width = StaticTools.RootWindow.Width;
            this.Left = 0;
            this.Height = StaticTools.RootWindow.Height;
            this.Top = 0;
        }

        private void SystemSettingContent_SourceInitialized(object sender, EventArgs e)
        {
            // The native handle exists by SourceInitialized, before the window is first shown.
            var windowHandle = new WindowInteropHelper(this).Handle;
            // Overwrites the whole extended style with the tool-window bit alone.
            SetWindowLong(windowHandle, GWL_EXSTYLE, WS_EX_TOOLWINDOW);
        }

        private void BackHomeButton_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void AccountButton_Click_1(object sender, RoutedEventArgs e)
        {
            // run_control always returns true, so the root window closes after the page is
            // launched.
            if (run_control("useraccounts"))
                StaticTools.RootWindow.SetClose();
        }

        private void ThemeButton_Click_1(object sender, RoutedEventArgs e)
        {            
            if(run_control("Personalization"))
                StaticTools.RootWindow.SetClose();
        }

        private void DesktopTaskbarButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (run_control("Taskbar"))
                StaticTools.RootWindow.SetClose();
        }

        private void KeyboardButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (run_control("Language"))
                StaticTools.RootWindow.SetClose();
        }

        private void DisplayButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (run_control("Display"))
                StaticTools.RootWindow.SetClose();
        }

        private void MouseButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (run_control("Mouse"))
                StaticTools.RootWindow.SetClose();
        }

        private void FnKeyButton_Click_1(object sender, RoutedEventArgs e)
        {
            // Creates a new window only when none is open. The field is reset on Closed, and a
            // closed WPF window cannot be shown again.
            if (_FnKeyStatusWindow == null)
            {
                _FnKeyStatusWindow = new FnKeyStatusWindow();
                _FnKeyStatusWindow.Closed += _FnKeyStatusWindow_Closed;
            }
            // ShowDialog blocks this handler until the Fn key window closes.
            _FnKeyStatusWindow.ShowDialog();            
        }

        void _FnKeyStatusWindow_Closed(object sender, EventArgs e)
        {
            _FnKeyStatusWindow = null;
        }

        private void AudioButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (run_control("AudioDevicesAndSoundThemes"))
                StaticTools.RootWindow.SetClose();
        }

        private void InternetButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (run_control("Networkandsharingcenter"))
                StaticTools.RootWindow.SetClose();
        }

        private void BackupRecoveryButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (run_control("BackupAndRestoreCenter"))
                StaticTools.RootWindow.SetClose();
        }

        private void UninstallToolButton_Click_1(object sender, RoutedEventArgs e)
        {
            // Opens the programs applet directly rather than through run_control, with no
            // exception handling, and always closes the root window.
            System.Diagnostics.Process.Start("control.exe", "appwiz.cpl");
            StaticTools.RootWindow.SetClose();
        }

        private void TimeDateButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (run_control("DateAndTime"))
                StaticTools.RootWindow.SetClose();
        }

        /// <summary>
        /// Builds, for example, "/name Microsoft.Display" from "Display". A launch failure is
        /// swallowed, and result stays true either way.
        /// </summary>
        private static bool run_control(string name)
        {
            bool result = true;
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "control.exe",
                    Arguments = string.Format("/name Microsoft.{0}", name)
                });
            }
            catch
            {
            }
            return result;
        }

        private void GotoMetroSettingAccount()
        {
            //先標記正在模擬鍵盤輸入
            StaticTools.SimulateKeyboard = true;
            GSensorKeyboardEventHelper.do_window_plus_w();
            // Waits half a second after the Win+W helper call before typing.
            System.Threading.Thread.Sleep(500);
			//模擬鍵盤輸入Users和「Enter」，讓系統跳到Metro介面的設定「使用者帳戶」項目
            SendKeys.SendWait("Users");            
            // Enter submits the typed text, after which the flag is cleared and the root window
            // closes.
            SendKeys.SendWait("{ENTER}");
            StaticTools.SimulateKeyboard = false;
            StaticTools.RootWindow.SetClose();
        }
        
    }
}
