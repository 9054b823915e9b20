/*
 * Lets the user pick one of two Fn-key modes and, on Save, applies the choice to the device
 * through the ATK ACPI functions of WMIProcX64.dll and stores it through StaticTools.
 * _multiFunctionKey holds the mode shown as selected, and _saveChange records whether a click has
 * changed it. Each click handler updates both and then calls AfterSelectPanel, which repaints the
 * two panels and the Save button. The window closes along with StaticTools.RootWindow.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace TaichiHome.Controls
{
    /// <summary>
    /// FnKeyStatusWindow.xaml 的互動邏輯
    /// </summary>
    public partial class FnKeyStatusWindow : Window
    {
        [DllImport("WMIProcX64.dll", EntryPoint = "InitializeATKACPIDevice")]
        private static extern bool InitializeATKACPIDevice();
        [DllImport("WMIProcX64.dll", EntryPoint = "UninitializeATKACPIDevice")]
        private static extern bool UninitializeATKACPIDevice();
        [DllImport("WMIProcX64.dll", EntryPoint = "One_Method_INT")]
        private static extern bool One_Method_INT(Int32 szMethod, Int32 iArg, Int32[] pulReturnValue);
        [DllImport("WMIProcX64.dll", EntryPoint = "Two_WMIMethod_INT")]
        private static extern bool Two_WMIMethod_INT(Int32 szMethod, Int32 iArg0, Int32 iArg1, Int32[] pulReturnValue);

        private bool _multiFunctionKey;
        /// <summary>
        /// Becomes true the first time a click changes the mode and is never cleared, so switching
        /// back to the loaded mode still leaves Save enabled.
        /// </summary>
        private bool _saveChange;

        public FnKeyStatusWindow()
        {
            InitializeComponent();
            this.SourceInitialized += FnKeyStatusWindow_SourceInitialized;
        }

        void FnKeyStatusWindow_SourceInitialized(object sender, EventArgs e)
        {
            _multiFunctionKey = StaticTools.GetMultiFunctionKey();
            AfterSelectPanel();
            // Ties this window to the root window's lifetime; OnClosed removes the handler again.
            StaticTools.RootWindow.Closed += this.RootWindow_Closed;
            _multiFunctionKey = StaticTools.GetMultiFunctionKey();
        }

        private void RootWindow_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // A closed window is no longer held by the root window.
            StaticTools.RootWindow.Closed -= this.RootWindow_Closed;
        }

        private void SaveChangeCheck()
        {
            if (_saveChange)
            {
                btnSave.IsEnabled = true;
                return;
            }
            btnSave.IsEnabled = false;
        }

        /// <summary>
        /// Marks the panel for _multiFunctionKey as selected and the other as unselected. It sets
        /// both radio buttons in code, so a click on a grid also leaves the radios consistent. It
        /// ends by refreshing Save from _saveChange.
        /// </summary>
        private void AfterSelectPanel()
        {
            BrushConverter brushConverter = new BrushConverter();

            if (_multiFunctionKey)
            {
                MultiKeyRBN.IsChecked = true;
                MultiKeyGrid.Background = (Brush)brushConverter.ConvertFrom("#3d6cb3");
                MultiKeyText.Foreground = Brushes.White;

                singleModeRBN.IsChecked = false;
                singleModeGrid.Background = Brushes.Transparent;
                singleModeText.Foreground = Brushes.Black;
            }
            else
            {
                singleModeRBN.IsChecked = true;
                singleModeGrid.Background = (Brush)brushConverter.ConvertFrom("#3d6cb3");
                singleModeText.Foreground = Brushes.White;

                MultiKeyRBN.IsChecked = false;
                MultiKeyGrid.Background = Brushes.Transparent;
                MultiKeyText.Foreground = Brushes.Black;
            }
            SaveChangeCheck();
        }

        private void btnSave_Click_1(object sender, RoutedEventArgs e)
        {
            // The device is set before the choice is stored. The window then closes whatever
            // SetMultiFnATK returns.
            if (_saveChange)
            {
                SetMultiFnATK(_multiFunctionKey);
                StaticTools.SaveMultiFunctionKey(_multiFunctionKey);
                this.Close();
            }
        }

        /// <summary>
        /// Returns what Two_WMIMethod_INT reports, with true sent as 1 and false as 0. The
        /// one-element result array takes the call's output value, which is not read here.
        /// </summary>
        public static bool SetMultiFnATK(bool enableMultiFNKey)
        {
            bool processResult = false;
            try
            {
                Int32[] result = new Int32[1];
                InitializeATKACPIDevice();
                // "DEVS" sets a device's state; 0x00100023 is the Fn-lock device.
                processResult = Two_WMIMethod_INT(ParserMethodStr("DEVS"), 0x00100023, enableMultiFNKey ? 1 : 0, result);
                UninitializeATKACPIDevice();
            }
            catch
            {
                // A missing WMIProcX64.dll or a failing call leaves the result false.
            }
            return processResult;
        }

        /// <summary>
        /// Turns a method name into an int by writing each byte of its Encoding.Default form as two
        /// hex digits and parsing the joined text as hex. For example, "AB" gives bytes 0x41 and
        /// 0x42, text "4142" and result 0x4142. Four bytes fill the 32 bits, so a longer name makes
        /// int.Parse throw. An empty name gives empty text, which also throws.
        /// </summary>
        private static int ParserMethodStr(string szMethod)
        {
            byte[] methodBytes = Encoding.Default.GetBytes(szMethod);
            string hexString = "";
            foreach (byte cByte in methodBytes)
            {
                hexString += string.Format("{0:X2}", cByte);
            }
            return int.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
        }

        private void btnCancel_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clicking a panel that is already selected only repaints it. _saveChange is set only when
        /// the click moves away from the current mode.
        /// </summary>
        private void singleModeRBN_Click_1(object sender, RoutedEventArgs e)
        {
            if (_multiFunctionKey)
                _saveChange = true;

            _multiFunctionKey = false;
            AfterSelectPanel();
        }

        private void singleModeGrid_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if (_multiFunctionKey)
                _saveChange = true;

            _multiFunctionKey = false;
            AfterSelectPanel();
        }

        /// <summary>
        /// Same as the single-mode handlers, for the multi-function panel.
        /// </summary>
        private void MultiKeyRBN_Click_1(object sender, RoutedEventArgs e)
        {
            if (!_multiFunctionKey)
                _saveChange = true;

            _multiFunctionKey = true;
            AfterSelectPanel();
        }

        private void MultiKeyGrid_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if (!_multiFunctionKey)
                _saveChange = true;

            _multiFunctionKey = true;
            AfterSelectPanel();
        }
    }
}
