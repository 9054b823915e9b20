/*
 * A content button whose background is replaced by an image loaded from a given file path.
 */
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
        /// <summary>
        /// new Uri throws for a relative path, so filePath must be absolute; Uniform stretch keeps
        /// the image's aspect ratio.
        /// </summary>
        public void SetContentValue(string filePath)
        {
            ImageBrush imageBrush = new ImageBrush();

            imageBrush.ImageSource = new BitmapImage(new Uri(filePath));

            imageBrush.Stretch = Stretch.Uniform;

            this.contentBTN.Background = imageBrush;

        }
    }
}
