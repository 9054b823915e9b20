/*
 * Shows an image on a flippable 3D control from ContentControl3DLib. Once its rotation finishes,
 * it starts the program in AppPath and closes the root window. Setting ImagePath through its
 * property builds the control, while AppPath is read only when the rotation ends.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ContentControl3DLib;

namespace TaichiHome.Controls
{
    /// <summary>
    /// LaunchControl.xaml 的互動逻辑
    /// </summary>
    public partial class LaunchControl : UserControl
    {
        public static DependencyProperty AppPathProperty =
            DependencyProperty.Register("AppPath", typeof(string), typeof(LaunchControl));

        public string AppPath
        {
            get { return (string)GetValue(AppPathProperty); }
            set { SetValue(AppPathProperty, value); }
        }

        public static DependencyProperty ImagePathProperty =
            DependencyProperty.Register("ImagePath", typeof(string), typeof(LaunchControl));

        public string ImagePath
        {
            get { return (string)GetValue(ImagePathProperty); }
            set
            {
                SetValue(ImagePathProperty, value);
                SettingUpdateImage();
            }
        }

        public LaunchControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the front and back sides from images under the application's Images folder. Only
        /// Power.jpg gets a distinct back, PowerRotate.jpg; any other name shows the same image on
        /// both sides. Each call adds a new control to mainGrid without removing earlier ones.
        /// </summary>
        public void SettingUpdateImage()
        {
            string frontSideImg = "pack://application:,,,../Images/" + ImagePath;
            string backSideImg = "pack://application:,,,../Images/" + ImagePath;
            if (ImagePath == "Power.jpg")
            {
                backSideImg = "pack://application:,,,../Images/PowerRotate.jpg";
            }
            SettingControl3D curContentControl3D = new SettingControl3D();
            SettingFrontSideControl frontSideControl = new SettingFrontSideControl();
            frontSideControl.SetContentValue(frontSideImg);
            curContentControl3D.Content = frontSideControl;

            SettingFrontSideControl backSideControl = new SettingFrontSideControl();
            backSideControl.SetContentValue(backSideImg);
            curContentControl3D.BackContent = backSideControl;
            curContentControl3D.AnimationLength = 300;

            mainGrid.Children.Add(curContentControl3D);
            curContentControl3D.RotationFinishEvent += curContentControl3D_RotationFinishEvent;
        }
        /// <summary>
        /// Runs after the flip animation. AppPath must be set by then, since it is read only here.
        /// </summary>
        private void curContentControl3D_RotationFinishEvent()
        {
            StaticTools.RunProcessWithShow(AppPath, true);
            StaticTools.RootWindow.SetClose();
        }
    }
}
