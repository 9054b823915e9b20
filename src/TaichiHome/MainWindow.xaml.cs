using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using TaichiHome.Controls;

namespace TaichiHome
{
    /// <summary>
    /// The home window: a strip of tiles over the whole work area. It tells the tiles of brightness,
    /// work-area and docking changes, and that it is closing.
    /// </summary>
    public partial class MainWindow : Window
    {
        const int WM_SETTINGCHANGE = 0x001A;
        const int SPI_SETWORKAREA = 0x002F;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint RegisterWindowMessage(string lpString);

        public delegate void BrightnessChangeHandler(int newValue);
        public delegate void RootWindowsCloseHandler();
        public delegate void CharmBarChangeHandler(bool hidden);
        public delegate void DockingStatusChangeHandler();

        public event BrightnessChangeHandler BrightnessChangeEvent;
        public event RootWindowsCloseHandler RootWindowsCloseEvent;
        public event CharmBarChangeHandler CharmBarChangeEvent;
        public event DockingStatusChangeHandler DockingStatusChangeEvent;

        private uint _setBrightnessMessage;

        public MainWindow()
        {
            // The tiles subscribe to the root window in their constructors.
            StaticTools.RootWindow = this;
            InitializeComponent();
            FitWorkArea();
            this.SourceInitialized += MainWindow_SourceInitialized;

            // ImagePath builds the tile only through its CLR setter.
            launchControl.AppPath = "powercfg.cpl";
            launchControl.ImagePath = "Power.jpg";
        }

        /// <summary>
        /// Raises RootWindowsCloseEvent, then closes the window, which ends the program.
        /// </summary>
        public void SetClose()
        {
            if (RootWindowsCloseEvent != null)
                RootWindowsCloseEvent();
            this.Close();
        }

        private void FitWorkArea()
        {
            Rect workArea = SystemParameters.WorkArea;
            this.Left = workArea.Left;
            this.Top = workArea.Top;
            this.Width = workArea.Width;
            this.Height = workArea.Height;
        }

        void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            // The same name the panels use to send a brightness level.
            _setBrightnessMessage = RegisterWindowMessage("TaichiHomeSetBrightness");
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SETTINGCHANGE)
            {
                if (lParam != IntPtr.Zero && Marshal.PtrToStringUni(lParam) == "SystemDockMode")
                {
                    if (DockingStatusChangeEvent != null)
                        DockingStatusChangeEvent();
                }
                else if (wParam == new IntPtr(SPI_SETWORKAREA))
                {
                    // Handled after this message, so that SystemParameters has taken the new work area.
                    this.Dispatcher.BeginInvoke(new Action(WorkAreaChanged));
                }
            }
            else if ((uint)msg == _setBrightnessMessage)
            {
                if (BrightnessChangeEvent != null)
                    BrightnessChangeEvent((int)lParam.ToInt64());
            }
            return IntPtr.Zero;
        }

        private void WorkAreaChanged()
        {
            FitWorkArea();
            // The charm bar is hidden when the work area covers the whole primary screen.
            bool hidden = this.Width >= SystemParameters.PrimaryScreenWidth && this.Height >= SystemParameters.PrimaryScreenHeight;
            if (CharmBarChangeEvent != null)
                CharmBarChangeEvent(hidden);
        }

        private void TilePanel_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // A slider drag keeps the strip still.
            if (StaticTools.StopScroll)
                e.Handled = true;
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            closeLidStatusControl.ParentOnMouseMove(e);
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            closeLidStatusControl.ParentLostMouse();
        }

        private void SystemSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            new SystemSettingContent().ShowDialog();
        }

        private void ColourModeButton_Click(object sender, RoutedEventArgs e)
        {
            new SplendidContent().ShowDialog();
        }
    }
}
