/*
 * Implements a two-state slide switch: the knob image can be dragged with the left mouse button or
 * tapped, and on release it snaps to whichever end is nearer, sets SeamlessOn and raises
 * SeamlessChangeEvent. While a drag is in progress, _scrolling is true and the knob's left margin
 * follows the pointer. AfterScrolling ends a drag and is reached from button-up, from leaving the
 * control, or from the parent forwarding its own mouse events through ParentOnMouseMove and
 * ParentLostMouse. Separately, the touch overrides keep capture on one touch device at a time.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace TaichiHome.Controls
{
    /// <summary>
    /// CloseLidStatusControl.xaml 的互動邏輯
    /// </summary>
    public partial class CloseLidStatusControl : UserControl
    {
        // keep track of current session device movement
        // using this to prevent acting on scroll events from an unknown set of touch devices in the consuming app.
        private TouchDevice currentDevice = null;

        //Override the touch down from the parent
        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            ReleaseCurrentDevice();
            CaptureCurrentDevice(e);
        }

        //Override the touch up from the parent
        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            ReleaseCurrentDevice();
        }

        //Override the lost touch so the current device is captured again
        protected override void OnLostTouchCapture(TouchEventArgs e)
        {
            // Only a device that is still tracked is recaptured; a deliberate release clears the
            // field first, so that device is not taken back.
            if (currentDevice != null)
            {
                CaptureCurrentDevice(e);
            }
        }

        //Release Touch control from the parent
        private void ReleaseCurrentDevice()
        {
            if (currentDevice != null)
            {
                TouchDevice td = currentDevice;
                // The field is cleared before releasing so that the LostTouchCapture raised by the
                // release finds null and does not recapture the device.
                currentDevice = null;
                ReleaseTouchCapture(td);
            }
        }

        //Capture Touch control so this control handles it
        private void CaptureCurrentDevice(TouchEventArgs e)
        {
            bool CapturedSuccessfully = CaptureTouch(e.TouchDevice);
            if (CapturedSuccessfully) currentDevice = e.TouchDevice;
        }


        /// <summary>
        /// Registered without metadata, so the default is false (switch off).
        /// </summary>
        public static DependencyProperty SeamlessOnProperty = DependencyProperty.Register("SeamlessOn", typeof(bool), typeof(CloseLidStatusControl));
        public event SeamlessChangeHandler SeamlessChangeEvent;
        public delegate void SeamlessChangeHandler();
        public bool SeamlessOn
        {
            get
            {
                return (bool)GetValue(SeamlessOnProperty);
            }
            set
            {
                // UpdateImage runs only when the value goes through this setter; a SetValue or
                // binding on SeamlessOnProperty elsewhere does not move the knob.
                SetValue(SeamlessOnProperty, value);
                UpdateImage();
            }
        }


        bool _scrolling = false;
        public void ParentLostMouse()
        {
            AfterScrolling();
        }
        public void ParentOnMouseMove(MouseEventArgs e)
        {
            if (_scrolling)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    MoveSwitchBTN(e);
                }
                else
                {
                    AfterScrolling();
                }
            }
        }

        public void UpdateImage()
        {
            // Snaps the knob to the right end when on and to the left end when off; the zero
            // margin discards any offset left by a drag.
            if (SeamlessOn)
            {
                ButtonSwitchImage.Margin = new Thickness(0);
                ButtonSwitchImage.HorizontalAlignment = HorizontalAlignment.Right;
            }
            else
            {
                ButtonSwitchImage.Margin = new Thickness(0);
                ButtonSwitchImage.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        #region PublicMethod
        public CloseLidStatusControl()
        {
            InitializeComponent();

            // A drag starts only from movement over the knob; a left-button release over the knob
            // or over the control ends it.
            ButtonSwitchImage.MouseMove += ButtonSwitchImage_MouseMove;
            ButtonSwitchImage.MouseLeftButtonUp += ControlMouseLeftButtonUp;
            this.MouseLeftButtonUp += ControlMouseLeftButtonUp;

            this.MouseLeave += CloseLidStatusControl_MouseLeave;
        }
        #endregion

        #region Private Method

        #endregion

        private void CloseLidStatusControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Point po = e.GetPosition(this);
            // The drag ends here only when the point is really outside the control's Width and
            // Height and the button is up.
            if (po.X < 0 ||
                po.Y < 0 ||
                po.X > Width ||
                po.Y > Height)
            {
                if (_scrolling)
                {
                    if (e.LeftButton != MouseButtonState.Pressed)
                    {
                        AfterScrolling();
                    }
                }
            }
        }
        #region Event Handler
        private void ControlMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AfterScrolling();
        }

        private void ButtonSwitchImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                {
                    _scrolling = true;
                    MoveSwitchBTN(e);
                }
            }
            else
            {
                AfterScrolling();
            }
        }

        private void MoveSwitchBTN(MouseEventArgs e)
        {
            Point po = e.GetPosition(this);
            ButtonSwitchImage.HorizontalAlignment = HorizontalAlignment.Left;

            // Centres the knob under the pointer, clamped to the track. With Width 100 and a
            // 40-wide knob, a pointer at 30 gives 10, a pointer at 90 gives 70, clamped to 60, and
            // a pointer at 5 gives -15, clamped to 0.
            double left = po.X - ButtonSwitchImage.Width / 2;

            if (left < 0)
                left = 0;
            else if (left > (Width - ButtonSwitchImage.Width))
                left = Width - ButtonSwitchImage.Width;


            ButtonSwitchImage.Margin = new Thickness(left, 0, 0, 0);
        }

        private void AfterScrolling()
        {
            if (_scrolling)
            {
                // The midpoint of the knob's travel decides the state. With Width 100 and a
                // 40-wide knob, the travel is 60 and the cut is 30: a margin of 30 turns the
                // switch off and 31 turns it on. Setting SeamlessOn also snaps the knob to that
                // end.
                if (ButtonSwitchImage.Margin.Left <= (Width - ButtonSwitchImage.Width) / 2)
                {
                    //button turn off
                    SeamlessOn = false;
                }
                else
                {
                    //button turn on
                    SeamlessOn = true;
                }

                _scrolling = false;
                // Raised after _scrolling is cleared, so handlers see a finished drag; it fires
                // even when the state did not change.
                if (SeamlessChangeEvent != null)
                    SeamlessChangeEvent();

            }
        }


        /// <summary>
        /// A tap flips the state and raises SeamlessChangeEvent, as the end of a drag does.
        /// </summary>
        private void Image_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            // Going through the property setter also snaps the knob to the new end.
            SeamlessOn = !SeamlessOn;
            if (SeamlessChangeEvent != null)
                SeamlessChangeEvent();
        }
        #endregion


    }
}
