/*
 * Power panel offering shutdown, restart and sleep, each reachable from a button and from its text
 * block by touch or mouse. Shutdown calls WMI Win32Shutdown, restart runs Shutdown.exe, and sleep
 * runs PowerOption.exe from StaticTools.CurrentDirectory with "suspend". Every action closes the
 * root window before it acts.
 */
using System;
using System.ComponentModel;
using System.Management;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace TaichiHome.Controls
{
    /// <summary>
    /// PowerOption.xaml 的交互逻辑
    /// </summary>
    public partial class PowerOption : UserControl
    {
        public PowerOption()
        {            
            InitializeComponent();
        }

        /// <summary>
        /// Same steps as DoShutdown: the root window closes, then Win32Shutdown with Flags 1 goes
        /// to each Win32_OperatingSystem instance with privileges enabled.
        /// </summary>
        void ShutDownBTNClick(object sender, RoutedEventArgs e)
        {
            StaticTools.RootWindow.SetClose();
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

        /// <summary>
        /// Same as DoSleep; a failed launch is ignored after the root window has already closed.
        /// </summary>
        void SuspendBTNClick(object sender, RoutedEventArgs e)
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

        /// <summary>
        /// The button and the text block both lead to DoRestart, so restart behaves the same from
        /// either.
        /// </summary>
        void RestartBTNClick(object sender, RoutedEventArgs e)
        {
            DoRestart();
        }
        
        private void RestartTBK_TouchUp_1(object sender, TouchEventArgs e)
        {
            DoRestart();
        }

        private void RestartTBK_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            // A touch that WPF promotes to a mouse event is left to the touch handler.
            if (e.StylusDevice != null && e.StylusDevice.TabletDevice.Type == TabletDeviceType.Touch)
            {
                return;
            }
            DoRestart();
        }    

        /// <summary>
        /// In Shutdown.exe, -r restarts and -t 00 sets no delay. Only a Win32Exception is caught
        /// here; any other exception reaches the caller.
        /// </summary>
        void DoRestart()
        {
            try
            {
                StaticTools.RootWindow.SetClose();
                StaticTools.RunProcess("Shutdown.exe", "-r -t 00");
            }
            catch (Win32Exception )
            {
            }
        }

        /// <summary>
        /// The sleep text responds to both touch and mouse release, and both end in DoSleep.
        /// </summary>
        private void SuspendTBK_TouchUp_1(object sender, TouchEventArgs e)
        {
            DoSleep();
        }

        private void SuspendTBK_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            // A touch that WPF promotes to a mouse event is left to the touch handler.
            if (e.StylusDevice != null && e.StylusDevice.TabletDevice.Type == TabletDeviceType.Touch)
            {
                return;
            }
            DoSleep();          
        }

        /// <summary>
        /// Likewise for the shutdown text, ending in DoShutdown.
        /// </summary>
        private void shutDownTBK_TouchUp_1(object sender, TouchEventArgs e)
        {
            DoShutdown();
        }

        private void shutDownTBK_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
        {
            // A touch that WPF promotes to a mouse event is left to the touch handler.
            if (e.StylusDevice != null && e.StylusDevice.TabletDevice.Type == TabletDeviceType.Touch)
            {
                return;
            }
            DoShutdown();    
        }

        /// <summary>
        /// Swallows any exception from the launch; the root window is already closed by then.
        /// </summary>
        private void DoSleep()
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

        /// <summary>
        /// Flags 1 requests a shutdown. EnablePrivileges is set on the scope before GetInstances
        /// and InvokeMethod so the call can use the shutdown privilege.
        /// </summary>
        private void DoShutdown()
        {
            StaticTools.RootWindow.SetClose();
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
    }
}
