/*
 * Three power buttons: shutdown goes through the WMI Win32Shutdown method, while suspend and
 * hibernate go through a PowerOption.exe helper in StaticTools.CurrentDirectory. Every handler
 * closes the root window first, so the window is gone even when the action fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Management;

namespace TaichiHome.Controls
{
    /// <summary>
    /// PowerKeys.xaml 的互動逻辑
    /// </summary>
    public partial class PowerKeys : UserControl
    {
        public PowerKeys()
        {
            InitializeComponent();
            // Button sizes scale a 110 by 112 base by StaticTools.PercentWidth and PercentHeight,
            // and font sizes scale 20 by PercentWidth. At a PercentWidth of 1.5, a button is 165
            // wide and its text has font size 30.
            shutDownBTN.Width = 110d * StaticTools.PercentWidth;
            shutDownBTN.Height = 112d * StaticTools.PercentHeight;
            SuspendBTN.Width = 110d * StaticTools.PercentWidth;
            SuspendBTN.Height = 112d * StaticTools.PercentHeight;
            HibernateBTN.Width = 110d * StaticTools.PercentWidth;
            HibernateBTN.Height = 112d * StaticTools.PercentHeight;

            shutDownTBK.FontSize = 20d * StaticTools.PercentWidth;
            SuspendTBK.FontSize = 20d * StaticTools.PercentWidth;
            HibernateTBK.FontSize = 20d * StaticTools.PercentWidth;
        }

        private void ShutDownBTNClick(object sender, RoutedEventArgs e)
        {
            StaticTools.RootWindow.SetClose();

            // EnablePrivileges is set before the method runs so the shutdown privilege can be
            // used. Flags 1 requests a shutdown, and the call goes to every Win32_OperatingSystem
            // instance returned.
            ManagementClass OperatingSystemClass = new ManagementClass("Win32_OperatingSystem");
            OperatingSystemClass.Get();
            OperatingSystemClass.Scope.Options.EnablePrivileges = true;
            ManagementBaseObject methodParameters = OperatingSystemClass.GetMethodParameters("Win32Shutdown");
            methodParameters["Flags"] = "1";
            methodParameters["Reserved"] = "0";

            foreach (ManagementObject manObj in OperatingSystemClass.GetInstances())
            {
                manObj.InvokeMethod("Win32Shutdown", methodParameters, null);
            }
        }

        private void SuspendBTNClick(object sender, RoutedEventArgs e)
        {
            try
            {
                StaticTools.RootWindow.SetClose();
                StaticTools.RunProcess(StaticTools.CurrentDirectory + @"\PowerOption.exe", "suspend");
            }
            catch
            {
            }
        }

        private void HibernateBTNClick(object sender, RoutedEventArgs e)
        {
            try
            {
                StaticTools.RootWindow.SetClose();
                StaticTools.RunProcess(StaticTools.CurrentDirectory + @"\PowerOption.exe", "hibernate");
            }
            catch
            {
            }
        }
    }
}
