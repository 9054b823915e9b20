using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TaichiHome.Controls
{
    /// <summary>
    /// Interaction logic for SettingFrontSideControl.xaml
    /// </summary>
    public partial class SettingFrontSideControl : UserControl
    {
        public SettingFrontSideControl()
        {
            InitializeComponent();
        }
        public void SetContentValue(string filePath)
        {
            ImageBrush il = new ImageBrush();

            // filePath must form an absolute URI, or the Uri constructor throws.
            il.ImageSource = new BitmapImage(new Uri(filePath));

            // Uniform keeps the image's aspect ratio inside the button.
            il.Stretch = Stretch.Uniform;

            this.contentBTN.Background = il;

        }
    }
}
