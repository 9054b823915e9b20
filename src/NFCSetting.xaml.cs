/*
 * Tile that opens an NFC logon program from a fixed install path. The tile is dimmed when
 * StaticTools reports no NFC hardware, but clicks are still handled, and LaunchNFCSetting then
 * explains why nothing starts. FindFile offers a recursive search by name fragment.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TaichiHome.Controls
{
    /// <summary>
    /// NFCSetting.xaml 的互動逻辑
    /// </summary>
    public partial class NFCSetting : UserControl
    {
        static string _NFCSettingFullPath = @"C:\Program Files (x86)\ASUS\BRIVERIA NFC Logon\BRIVERIA NFC Logon.exe";
        
        public NFCSetting()
        {
            this.InitializeComponent();
            this.MouseLeftButtonUp += NFCSetting_MouseLeftButtonUp;           
            if (!StaticTools.HaveNFC())
            {
                this.nfcGrid.Opacity = 0.5;
            }
        }

        void NFCSetting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LaunchNFCSetting();
        }

        /// <summary>
        /// Checks the hardware before the file. Only the missing-program branch also closes the
        /// root window; the no-NFC message leaves it open.
        /// </summary>
        private void LaunchNFCSetting()
        {
            // Any exception from the check or the launch is shown to the user.
            try
            {
                if (!StaticTools.HaveNFC())
                {                    
                    MessageBox.Show("NFC hardware not supported, unable to enable");
                }
                else if (File.Exists(_NFCSettingFullPath))
                {
                    StaticTools.RunProcessWithShow(_NFCSettingFullPath, true);
                }
                else
                {
                    MessageBox.Show("NFCSetting does not exist");
                    StaticTools.RootWindow.SetClose();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Searches depth-first: files in folder are tested first, then each subdirectory in the
        /// order Directory.GetDirectories returns them. A match is any path containing
        /// wantFileName, tested against the full path, so a fragment that appears in a folder name
        /// matches every file below it. Returns null when nothing matches or folders cannot be
        /// read, since errors are swallowed.
        /// </summary>
        private static string FindFile(string folder,string wantFileName)
        {
            string retFileName = null;
            try
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    if (file.Contains(wantFileName))
                    {
                        retFileName = file;
                        break;
                    }
                }
                if (String.IsNullOrEmpty(retFileName))
                {
                    foreach (string subdir in Directory.GetDirectories(folder))
                    {
                        try
                        {
                            retFileName = FindFile(subdir, wantFileName);
                        }
                        catch
                        {
                        }
                        if (!String.IsNullOrEmpty(retFileName))
                        {
                            break;
                        }
                    }
                }
            }
            catch { }
            return retFileName;
        }
    }
}
