using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Windows;
using Microsoft.Win32;

namespace TaichiHome
{
    /// <summary>
    /// What the tiles share: the home window, the screen scale, the program's folder, and the
    /// helpers that start other programs.
    /// </summary>
    public static class StaticTools
    {
        // The layout is designed for a 1920 x 1080 screen.
        const double DESIGN_WIDTH = 1920;
        const double DESIGN_HEIGHT = 1080;
        const string SETTINGS_KEY = @"Software\TaichiHome";
        const string MULTI_FUNCTION_KEY_VALUE = "MultiFunctionKey";

        public static MainWindow RootWindow;

        /// <summary>
        /// Set while a slider is dragged, so the tile strip does not pan under the drag.
        /// </summary>
        public static bool StopScroll = false;

        /// <summary>
        /// Set while key presses are being simulated.
        /// </summary>
        public static bool SimulateKeyboard = false;

        public static double PercentWidth
        {
            get { return SystemParameters.PrimaryScreenWidth / DESIGN_WIDTH; }
        }

        public static double PercentHeight
        {
            get { return SystemParameters.PrimaryScreenHeight / DESIGN_HEIGHT; }
        }

        /// <summary>
        /// The program's own folder, without a trailing separator.
        /// </summary>
        public static string CurrentDirectory
        {
            get { return Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory); }
        }

        public static void RunProcess(string fileName, string arguments)
        {
            Process.Start(fileName, arguments);
        }

        /// <summary>
        /// Starts a program, a control-panel item or a web address through the shell.
        /// </summary>
        public static void RunProcessWithShow(string fileName, bool show)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(fileName);
            startInfo.UseShellExecute = true;
            startInfo.WindowStyle = show ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden;
            Process.Start(startInfo);
        }

        public static bool HaveNFC()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_PnPEntity"))
            {
                foreach (ManagementBaseObject device in searcher.Get())
                {
                    string name = device["Name"] as string;
                    if (name != null && name.Contains("NFC"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool GetMultiFunctionKey()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SETTINGS_KEY))
            {
                if (key == null)
                {
                    return false;
                }
                object value = key.GetValue(MULTI_FUNCTION_KEY_VALUE, 0);
                return value is int && (int)value != 0;
            }
        }

        public static void SaveMultiFunctionKey(bool multiFunctionKey)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SETTINGS_KEY))
            {
                key.SetValue(MULTI_FUNCTION_KEY_VALUE, multiFunctionKey ? 1 : 0, RegistryValueKind.DWord);
            }
        }
    }
}
