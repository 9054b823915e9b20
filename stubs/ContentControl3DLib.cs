// Small replacement of the 3D flip-tile library (its 3D renderer is not rebuilt): a click or a tap
// turns the tile by squeezing it to nothing along X, swapping front and back, and opening it again.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ContentControl3DLib
{
    public class SettingControl3D : ContentControl
    {
        public delegate void RotationFinishHandler();
        public event RotationFinishHandler RotationFinishEvent;

        private ScaleTransform _scale = new ScaleTransform(1, 1);
        private bool _turning = false;

        public SettingControl3D()
        {
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = _scale;
            // The content is usually a Button, which handles the mouse and touch events itself.
            AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Turn), true);
            AddHandler(TouchUpEvent, new EventHandler<TouchEventArgs>(Turn), true);
        }

        public object BackContent { get; set; }

        /// <summary>
        /// The length of a whole turn in milliseconds.
        /// </summary>
        public int AnimationLength { get; set; }

        private void Turn(object sender, RoutedEventArgs e)
        {
            // A tap is also promoted to a mouse click; the turn already running takes it.
            if (_turning)
                return;
            _turning = true;

            Duration half = new Duration(TimeSpan.FromMilliseconds(AnimationLength / 2.0));
            DoubleAnimation fold = new DoubleAnimation(1, 0, half);
            fold.Completed += delegate
            {
                object front = Content;
                Content = BackContent;
                BackContent = front;

                DoubleAnimation unfold = new DoubleAnimation(0, 1, half);
                unfold.Completed += delegate
                {
                    _turning = false;
                    if (RotationFinishEvent != null)
                        RotationFinishEvent();
                };
                _scale.BeginAnimation(ScaleTransform.ScaleXProperty, unfold);
            };
            _scale.BeginAnimation(ScaleTransform.ScaleXProperty, fold);
        }
    }
}
