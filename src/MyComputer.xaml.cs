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
    /// MyComputer.xaml 的互動邏輯
    /// </summary>
    public partial class MyComputer : UserControl
    {
        public MyComputer()
        {
            InitializeComponent();
            // Offsets the title by 42.85 units, scaled by screen size. For example, a PercentWidth
            // of 1.5 gives a left margin of about 64.3.
            ItemTitle.Margin = new Thickness(42.85 * StaticTools.PercentWidth, 0, 0, 42.85 * StaticTools.PercentHeight);

            // Handles both touch and mouse release so either input opens the folder. A touch that
            // WPF also promotes to a mouse event is left to the touch handler, so Run runs once.
            this.TouchUp += new EventHandler<TouchEventArgs>(MyComputer_TouchUp);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(MyComputer_MouseLeftButtonUp);
        }

        void MyComputer_TouchUp(object sender, TouchEventArgs e)
        {
            Run();
        }

        void MyComputer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A touch that WPF promotes to a mouse event is left to the touch handler.
            if (e.StylusDevice != null && e.StylusDevice.TabletDevice.Type == TabletDeviceType.Touch)
            {
                return;
            }
            Run();
        }

        private void Run()
        {            
            // Opens the Computer folder through its shell name, then closes the home screen.
            StaticTools.RunProcess("explorer.exe", "shell:MyComputerFolder");
            StaticTools.RootWindow.SetClose();
        }
    }
}
