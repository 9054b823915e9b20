using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Resources;

namespace TaichiHome.Controls
{
    /// <summary>
    /// MyDocument.xaml 的互動邏輯
    /// </summary>
    public partial class MyDocument : UserControl
    {
        public MyDocument()
        {
            InitializeComponent();
            // Same as MyComputer: touch and mouse release both start Run, and a promoted touch is
            // left to the touch handler.
            this.TouchUp += new EventHandler<TouchEventArgs>(MyDocument_TouchUp);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(MyDocument_MouseLeftButtonUp);
        }

        private void MyDocument_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A touch that WPF promotes to a mouse event is left to the touch handler.
            if (e.StylusDevice != null && e.StylusDevice.TabletDevice.Type == TabletDeviceType.Touch)
            {
                return;
            }
            Run();
        }

        private void MyDocument_TouchUp(object sender, TouchEventArgs e)
        {
            Run();
        }

        private void Run()
        {
            // Opens the Libraries shell folder, then closes the home screen.
            StaticTools.RunProcess("explorer.exe", "shell:Libraries");
            StaticTools.RootWindow.SetClose();
        }
    }
}
