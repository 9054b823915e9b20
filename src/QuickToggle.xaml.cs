/*
 * A quick-settings panel that shows and switches airplane-mode display, auto-rotation, touchpad,
 * touch panel, master volume and screen brightness. Each feature has its own path: the registry,
 * the auto-rotation API, an external console tool, _tpController, a Core Audio endpoint and WMI.
 * The constructor must run first. It wires the events, creates the one-second poll timer in a
 * stopped state, and opens the audio device and the brightness watcher. OnApplyTemplate then reads
 * the first states and starts the timer if the window is visible. While the root window is
 * visible, the timer keeps re-reading states on the UI thread. Boolean guard flags mark slider
 * changes made by code, so the ValueChanged handlers do not write those values back to the device.
 */
using CoreAudioApi;
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Timer = System.Timers.Timer;

namespace TaichiHome.Controls
{
    public partial class QuickToggle : UserControl
    {
        /// <summary>
        /// Shared by every instance; SetBrightness builds a fresh searcher from this scope and
        /// query on each call.
        /// </summary>
        private static ManagementScope scope_ = new ManagementScope(@"root\WMI");
        private static SelectQuery query_ = new SelectQuery("WmiMonitorBrightnessMethods");
        private static string wifiResult_ = "RESULT";
        /// <summary>
        /// Matches text such as "WiFi Status : On" and captures the first non-blank run ("On") in
        /// the group named by wifiResult_.
        /// </summary>
        private static string wifiPattern_ = @"WiFi Status\s*:\s*(?<" + wifiResult_ + @">[^\s]+)";
       
        /// <summary>
        /// Fills a flags value describing the sensor and rotation state; GetAutoRotateStates wraps
        /// it and reads the flags bitwise.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetAutoRotationState(ref tagAR_STATE input);

        #region "Private Members"
        /// <summary>
        /// True only when the last read found a sensor with rotation not disabled;
        /// UpdateRotationImage draws from it.
        /// </summary>
        private bool _autoRotate = false;
        /// <summary>
        /// Both touch states start unknown until the first read in OnApplyTemplate or the first
        /// poll.
        /// </summary>
        private ATKMethods.TOUCH_STATUS _touchpadStatus = ATKMethods.TOUCH_STATUS.TS_UNKNOWN;
        private ATKMethods.TOUCH_STATUS _touchscreenStatus = ATKMethods.TOUCH_STATUS.TS_UNKNOWN;
        private Atmel_Sample.AtmelClass _tpController = null;
        /// <summary>
        /// Owned per instance and disposed in the finalizer.
        /// </summary>
        private ManagementObjectSearcher searcher_ = new ManagementObjectSearcher(scope_, query_);
        private Timer _checkComponentStatusTimer = null;
        private bool _airModeOpen = false;
        private bool _isMute = false;
        private MMDevice device;
        /// <summary>
        /// Raised while code itself moves sliderAudio, so the slider and device handlers ignore
        /// that change.
        /// </summary>
        private bool _volumeNotification = false;
        /// <summary>
        /// True between the audio thumb's drag start and drag completion, while thumb_dragDelta
        /// alone writes the volume.
        /// </summary>
        private bool isAudioDrag_ = false;
        #endregion

        public QuickToggle()
        {
            InitializeComponent();
 
            // Root window visibility decides whether the poll timer runs; see
            // RootWindow_IsVisibleChanged.
            StaticTools.RootWindow.IsVisibleChanged += RootWindow_IsVisibleChanged;
            StaticTools.RootWindow.BrightnessChangeEvent += RootWindow_BrightnessChangeEvent;
            this.sliderAudio.ValueChanged += sliderAudio_ValueChanged;
            this.sliderBrightness.ValueChanged += sliderBrightness_ValueChanged;
            // Sizes are scaled by the screen factors; with PercentWidth 1.5 the left margin
            // becomes about 64.3.
            this.ItemTitle.Margin = new Thickness(42.85 * StaticTools.PercentWidth, 0, 0, 42.85 * StaticTools.PercentHeight);
            StaticTools.RootWindow.DockingStatusChangeEvent += RootWindow_DockingStatusChangeEvent;
            this.tbWireless.FontSize = 18*StaticTools.PercentWidth;
            this.tbWireless.Margin = new Thickness(0, 20*StaticTools.PercentHeight, 0, 0);
            this.tbWireless.Width = 100 * StaticTools.PercentWidth;
            this.tbRotationLock.FontSize = 18 * StaticTools.PercentWidth;
            this.tbRotationLock.Margin = new Thickness(0, 20 * StaticTools.PercentHeight, 0, 0);
            this.tbRotationLock.Width = 100 * StaticTools.PercentWidth;
            this.tbTouchPad.FontSize = 18 * StaticTools.PercentWidth;
            this.tbTouchPad.Margin = new Thickness(0, 20 * StaticTools.PercentHeight, 0, 0);
            this.tbTouchPad.Width = 100 * StaticTools.PercentWidth;
            this.tbTouchPanel.FontSize = 18 * StaticTools.PercentWidth;
            this.tbTouchPanel.Margin = new Thickness(0, 20 * StaticTools.PercentHeight, 0, 0);
            this.tbTouchPanel.Width = 100 * StaticTools.PercentWidth;

            // System.Timers.Timer raises Elapsed on a pool thread, which is why the handler
            // marshals to the dispatcher.
            _checkComponentStatusTimer = new Timer();
            _checkComponentStatusTimer.Interval = 1000;
            _checkComponentStatusTimer.Enabled = true;
            _checkComponentStatusTimer.Elapsed += _checkComponentStatusTimer_Elapsed;
            // Enabled and then stopped straight away, so the timer is fully set up but does not
            // tick until visibility or OnApplyTemplate starts it.
            _checkComponentStatusTimer.Stop();

            // Created before any handler that calls it can run, because the docking, poll and
            // touch panel paths all use it without a null check.
            _tpController = new Atmel_Sample.AtmelClass();

            try
            {
                // An exception from either call ends the whole process with exit code -1.
                this.init_audio_device();
                SetMonitorEvent();
            }
            catch (Exception)
            {
                Environment.Exit(-1);
            }

            try
            {
                // The constructor is on the UI thread, so true sets the slider directly; if the
                // read fails, the slider keeps its XAML value.
                this.get_curBrightness(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A docking change always requests the touch panel on; if SetStatus reports failure, the
        /// panel is recorded as disabled.
        /// </summary>
        void RootWindow_DockingStatusChangeEvent()
        {
            if (_tpController.SetStatus(true))
            {
                _touchscreenStatus = ATKMethods.TOUCH_STATUS.TS_ENABLED;
            }
            else
            {
                _touchscreenStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
            }
            UpdateTouchPanelStatusImage();
        }

        #region "Operation timer"
        /// <summary>
        /// Polling runs only while the root window is visible and stops whenever it is hidden.
        /// </summary>
        void RootWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (StaticTools.RootWindow.IsVisible)
            {
                _checkComponentStatusTimer.Start();
            }
            else
            {
                _checkComponentStatusTimer.Stop();
            }
        }

        /// <summary>
        /// Runs on the finalizer thread; it only releases the searcher.
        /// </summary>
        ~QuickToggle()
        {
            if (searcher_ != null)
            {
                searcher_.Dispose();
                searcher_ = null;
            }
   
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // Runs the touchpad console tool and waits for it, so the template is not applied
            // until the tool exits.
            _touchpadStatus = this.TouchPadControl(ATKMethods.TOUCH_CMD.TC_READ);
            UpdateTouchPadStatusImage();
            
            try
            {
                // Throws if the registry key or value is missing; that ends the process with exit
                // code -2.
                this.AirModeOpen = this.get_current_airplane_mode_state();
            }
            catch (Exception )
            {
                Environment.Exit(-2);
            }

            // device is null when audio initialisation failed, and then the mute icon and volume
            // slider keep their defaults.
            if (device != null)
            {
                this.IsMute = device.AudioEndpointVolume.Mute;
                // The scalar 0..1 is scaled to 0..100 and truncated, so 0.999 becomes 99.
                // Raised around the assignment so sliderAudio_ValueChanged does not unmute the device.
                _volumeNotification = true;
                this.sliderAudio.Value = (int)(device.AudioEndpointVolume.MasterVolumeLevelScalar * 100f);
                _volumeNotification = false;
            }

            // IsVisibleChanged fires only on a change, so a window that is already visible would
            // otherwise never start the timer.
            if (StaticTools.RootWindow.IsVisible)
            {
                _checkComponentStatusTimer.Start();
            }
        }
        void _checkComponentStatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Dispatcher.Invoke is synchronous, so the pool thread waits until
            // UpdateComponentStatus finishes on the UI thread.
            Action a = new Action(UpdateComponentStatus);
            this.Dispatcher.Invoke(a, null);
        }

        /// <summary>
        /// Stop and Start restart the interval, so the next poll comes a full second after the
        /// user's toggle instead of at the old tick.
        /// </summary>
        private void ResetRefreshTimer()
        {
            _checkComponentStatusTimer.Stop();
            _checkComponentStatusTimer.Start();
        }

        private void UpdateComponentStatus()
        {
            // All reads share one try, so an exception at any step skips the rest of that tick,
            // including notify_ui_changed; the next tick tries again.
            try
            {
                this.AirModeOpen = this.get_current_airplane_mode_state();
        
                ATKMethods.TOUCH_STATUS status = TouchPadControl(ATKMethods.TOUCH_CMD.TC_READ);
                // The touchpad image is redrawn only on a change, while the touch panel image is
                // redrawn on every tick.
                if (_touchpadStatus != status)
                {
                    _touchpadStatus = status;
                    UpdateTouchPadStatusImage();
                }
                if (_tpController.IsEnable())
                {
                    _touchscreenStatus = ATKMethods.TOUCH_STATUS.TS_ENABLED;
                }
                else
                {
                    _touchscreenStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
                }
                UpdateTouchPanelStatusImage();
                
                bool bEnableAutoRotate = false;

                // The field is set directly rather than through AutoRotate, so polling never sends
                // the rotation keystroke.
                bool bHasSensor = GetAutoRotateStates(out bEnableAutoRotate);
                if (bHasSensor && bEnableAutoRotate)
                {
                    _autoRotate = true;
                }
                else
                {
                    _autoRotate = false;
                }

                UpdateRotationImage();

                notify_ui_changed();
            }
            catch{ }
        }
        #endregion

        #region "Airplane mode"
        public bool AirModeOpen
        {
            get { return _airModeOpen; }
            // Acts only on a change. True shows the wireless-off image in grey (155,155,155);
            // false shows the on image in blue (53,148,207), then bindings are refreshed.
            set
            {
                if (_airModeOpen != value)
                {
                    _airModeOpen = value;
                    if (value)
                    {
                        imgBrushWireless.ImageSource = this.Resources["imgWirelessOff"] as BitmapImage;
                        tbWireless.Foreground = new SolidColorBrush(Color.FromArgb(255, 155, 155, 155));
                    }
                    else
                    {
                        imgBrushWireless.ImageSource = this.Resources["imgWirelessOn"] as BitmapImage;
                        tbWireless.Foreground = new SolidColorBrush(Color.FromArgb(255, 53, 148, 207));
                    }
                    notify_ui_changed();
                }
            }
        }

        private bool get_current_airplane_mode_state()
        {
            // Reads the default value of the key. A missing key, a missing value, or a stored
            // value equal to the sentinel all throw; any other value means airplane mode is on
            // when it is non-zero.
            RegistryKey rootKey = Registry.LocalMachine;
            RegistryKey key = rootKey.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\RadioManagement\\SystemRadioState", false);
            if (key == null)
            {
                throw new Exception("Can't get airplanet mode status");
            }

            // Used only as the GetValue default, to tell an absent value apart from a stored one.
            int unsetValue = 0xD408;
            object value = key.GetValue("", unsetValue);
            key.Close();
            // A value that is not a DWORD makes this cast throw, which callers handle like a
            // missing value.
            int val = (int)value;
            if(val == unsetValue)
            {
                throw new Exception("Can't get airplanet mode status");
            }

            return val != 0;
        }

        private void toggle_airplane_mode()
        {
        }
        #endregion

        #region "Wifi"

        private void buttonWirelessMode_Click(object sender, RoutedEventArgs e)
        {
            lock (this)
            {
            }
        }
        #endregion

        #region "RotationLock"

        public bool AutoRotate
        {
            get { return _autoRotate; }
            // On each real change, GSensorKeyboardEventHelper.do_window_plus_o is called once and
            // the image is redrawn; setting the same value does nothing.
            set
            {
                if (_autoRotate != value)
                {
                    _autoRotate = value;
                    GSensorKeyboardEventHelper.do_window_plus_o();
                    UpdateRotationImage();
                }
            }
        }

        private void buttonRotationLockMode_Click(object sender, RoutedEventArgs e)
        {
            // Compares the cached AutoRotate with a fresh system read, so a keystroke is sent only
            // when they agree that a change is needed.
            try
            {
                bool bEnableAutoRotate = false;

                bool bHasSensor = GetAutoRotateStates(out bEnableAutoRotate);

                // Turning on happens only when a sensor exists and the system still has rotation
                // disabled, so Win+O is not sent when the system state already matches.
                if (!AutoRotate && bHasSensor && !bEnableAutoRotate)
                {
                    this.AutoRotate = !AutoRotate;
                }
                else if (AutoRotate)
                {
                    // Turning off happens when the system shows rotation enabled or has no sensor.
                    // If a sensor exists but rotation is already disabled, nothing is sent, and
                    // the next poll clears _autoRotate.
                    if ((bHasSensor && bEnableAutoRotate) || !bHasSensor)
                    {
                        this.AutoRotate = !AutoRotate;
                    }
                }
                // Also runs when no branch changed anything, which still delays the next poll by a
                // full interval.
                ResetRefreshTimer();
            }
            catch (Exception)
            {
            }
        }

        private bool GetAutoRotateStates(out bool enableAutoRotate)
        {
            // param starts as AR_NOSENSOR, so a failed API call returns false with
            // enableAutoRotate false.
            bool bHasSensor = false;
            enableAutoRotate = false;
            tagAR_STATE param = tagAR_STATE.AR_NOSENSOR;
            bool bSuccessful = GetAutoRotationState(ref param);
            if (bSuccessful)
            {
                // The flags are tested bitwise. For example, a result of AR_DISABLED alone gives a
                // sensor present (true) with enableAutoRotate false.
                if ((param & tagAR_STATE.AR_NOSENSOR) == tagAR_STATE.AR_NOSENSOR)
                {
                    bHasSensor = false;
                }
                else
                {
                    bHasSensor = true;
                }

                if (bHasSensor)
                {
                    if ((param & tagAR_STATE.AR_DISABLED) == tagAR_STATE.AR_DISABLED)
                    {
                        enableAutoRotate = false;
                    }
                    else
                    {
                        enableAutoRotate = true;
                    }
                }
            }

            return bHasSensor;
        }
        private void UpdateRotationImage()
        {
            // Auto-rotation on shows the "LockOff" image in grey; off shows the "LockOn" image in
            // blue.
            if (_autoRotate)
            {
                imgBrushRotationLock.ImageSource = this.Resources["imgRotationLockOff"] as BitmapImage;
                tbRotationLock.Foreground = new SolidColorBrush(Color.FromArgb(255, 155, 155, 155));
            }
            else
            {
                imgBrushRotationLock.ImageSource = this.Resources["imgRotationLockOn"] as BitmapImage;
                tbRotationLock.Foreground = new SolidColorBrush(Color.FromArgb(255, 53, 148, 207));
            }
        }
        #endregion

        #region "TouchPad"
        private void UpdateTouchPadStatusImage()
        {
            // Only TS_DISABLED shows the "On" image in blue; enabled and unknown both show the
            // "Off" image in grey.
            if (_touchpadStatus == ATKMethods.TOUCH_STATUS.TS_DISABLED)
            {
                imgBrushTouchPadStatus.ImageSource = this.Resources["imgTouchPadOn"] as BitmapImage;
                tbTouchPad.Foreground = new SolidColorBrush(Color.FromArgb(255, 53, 148, 207));
            }
            else
            {
                imgBrushTouchPadStatus.ImageSource = this.Resources["imgTouchPadOff"] as BitmapImage;
                tbTouchPad.Foreground = new SolidColorBrush(Color.FromArgb(255, 155, 155, 155));
            }
        }
        private void buttonTouchPadStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The console tool performs the switch and reports the result; output with neither
                // marker yields TS_UNKNOWN.
                _touchpadStatus = TouchPadControl(ATKMethods.TOUCH_CMD.TC_SWITCH);

                UpdateTouchPadStatusImage();

                ResetRefreshTimer();
            }
            catch (Exception)
            {
            }
        }

        private ATKMethods.TOUCH_STATUS TouchPadControl(ATKMethods.TOUCH_CMD cmd)
        {
            // Runs the console tool synchronously and blocks the caller, which is the UI thread
            // from both the click and the poll. Any start or run failure is swallowed and gives
            // TS_UNKNOWN. The result comes only from the captured stdout.
            ATKMethods.TOUCH_STATUS newStatus = ATKMethods.TOUCH_STATUS.TS_UNKNOWN;
            string argument = String.Empty;
            switch (cmd)
            {
                case ATKMethods.TOUCH_CMD.TC_READ:
                    argument = "-Read";
                    break;
                case ATKMethods.TOUCH_CMD.TC_ENABLE:
                    argument = "-Enable";
                    break;
                case ATKMethods.TOUCH_CMD.TC_DISABLE:
                    argument = "-Disable";
                    break;
                case ATKMethods.TOUCH_CMD.TC_SWITCH:
                    argument = "-Switch";
                    break;
                default:
                    // An unlisted command leaves the argument empty, and the tool runs with no
                    // argument.
                    break;
            }

            Process proc = new Process();
            // The helper tool is resolved against the program's own folder, whatever the
            // working directory.
            proc.StartInfo.FileName = Path.Combine(StaticTools.CurrentDirectory, "TouchPadConsole.exe");
            proc.StartInfo.Arguments = argument;
            // Redirection requires UseShellExecute false; CreateNoWindow keeps a console window
            // from flashing.
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;

            StringBuilder output = new StringBuilder();
            StringBuilder error = new StringBuilder();
            AutoResetEvent outputWaitHandle = new AutoResetEvent(false);
            AutoResetEvent errorWaitHandle = new AutoResetEvent(false);

            // A null Data marks the end of the stream; other lines are collected in order.
            proc.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    try
                    {
                        if (outputWaitHandle != null)
                        {
                            try
                            {
                                outputWaitHandle.Set();
                            }
                            catch
                            {

                            }
                        }
                    }
                    catch
                    {

                    }
                }
                else
                {
                    output.AppendLine(e.Data);
                }
            };
            proc.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    try
                    {
                        if (errorWaitHandle != null)
                        {
                            errorWaitHandle.Set();
                        }
                    }
                    catch
                    {

                    }
                }
                else
                {
                    error.AppendLine(e.Data);
                }
            };

            bool bSuccessful = false;

            try
            {
                bSuccessful = proc.Start();

                if (bSuccessful)
                {
                    // AutoFlush sends the "exit" line at once instead of leaving it in the buffer
                    // while WaitForExit blocks.
                    proc.StandardInput.AutoFlush = true;
                    proc.BeginOutputReadLine();
                    proc.BeginErrorReadLine();

                    proc.StandardInput.WriteLine("exit");

                    // The parameterless WaitForExit also waits for the redirected asynchronous
                    // streams to drain, so output is complete after it returns.
                    proc.WaitForExit();
                    proc.Close();

                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
            catch
            {
            }
            finally
            {
                outputWaitHandle.Close();
                errorWaitHandle.Close();
                if (proc != null)
                {
                    proc.Close();
                    proc = null;
                }

                outputWaitHandle = null;
                errorWaitHandle = null;
            }

            string szOutput = output.ToString();
            // "TOUCH_PAD_ON" is checked first. "TOUCH_PAD_OFF" does not contain it, so
            // "TOUCH_PAD_OFF" alone maps to TS_DISABLED; if both markers appear, ON wins.
            if (szOutput.IndexOf("TOUCH_PAD_ON") >= 0)
            {
                newStatus = ATKMethods.TOUCH_STATUS.TS_ENABLED;

            }
            else if (szOutput.IndexOf("TOUCH_PAD_OFF") >= 0)
            {
                newStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
            }
            else
            {
                newStatus = ATKMethods.TOUCH_STATUS.TS_UNKNOWN;
            }

            return newStatus;
        }
        #endregion

        #region "TouchPanel"
        private void UpdateTouchPanelStatusImage()
        {
            // Uses the same mapping as the touchpad: only TS_DISABLED shows the blue "On" image.
            if (_touchscreenStatus == ATKMethods.TOUCH_STATUS.TS_DISABLED)
            {
                imgBrushTouchPanel.ImageSource = this.Resources["imgTouchPanelOn"] as BitmapImage;
                tbTouchPanel.Foreground = new SolidColorBrush(Color.FromArgb(255, 53, 148, 207));
            }
            else
            {
                imgBrushTouchPanel.ImageSource = this.Resources["imgTouchPanelOff"] as BitmapImage;
                tbTouchPanel.Foreground = new SolidColorBrush(Color.FromArgb(255, 155, 155, 155));
            }
        }
        private void buttonTouchPanelStatus_Click(object sender, RoutedEventArgs e)
        {
            // Switches from the cached status. For example, cached enabled with SetStatus(false)
            // returning false stays TS_ENABLED.
            if (_touchscreenStatus != ATKMethods.TOUCH_STATUS.TS_DISABLED)
            {
                if (_tpController.SetStatus(false))
                {
                    _touchscreenStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
                }
                else
                {
                    _touchscreenStatus = ATKMethods.TOUCH_STATUS.TS_ENABLED;
                }
            }
            else
            {
                if (_tpController.SetStatus(true))
                {
                    _touchscreenStatus = ATKMethods.TOUCH_STATUS.TS_ENABLED;
                }
                else
                {
                    _touchscreenStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
                }
            }
            UpdateTouchPanelStatusImage(); 
        }

        ATKMethods.TOUCH_STATUS TouchPanelControl(ATKMethods.TOUCH_CMD cmd)
        {
            // TC_ENABLE and TC_DISABLE set the panel. Any other command, including TC_READ and
            // TC_SWITCH, only reads it. An exception returns TS_UNKNOWN.
            ATKMethods.TOUCH_STATUS newStatus = ATKMethods.TOUCH_STATUS.TS_UNKNOWN;
            try
            {
                switch (cmd)
                {
                    case ATKMethods.TOUCH_CMD.TC_ENABLE:
                        if (_tpController.SetStatus(true))
                        {
                            newStatus = ATKMethods.TOUCH_STATUS.TS_ENABLED;
                        }
                        else
                        {
                            newStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
                        }

                        break;
                    case ATKMethods.TOUCH_CMD.TC_DISABLE:
                        if (_tpController.SetStatus(false))
                        {
                            newStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
                        }
                        else
                        {
                            newStatus = ATKMethods.TOUCH_STATUS.TS_ENABLED;
                        }

                        break;
                    default:
                        if (_tpController.IsEnable())
                        {
                            newStatus = ATKMethods.TOUCH_STATUS.TS_ENABLED;
                        }
                        else
                        {
                            newStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
                        }
                        break;
                }
            }
            catch(Exception)
            {
            }

            return newStatus;

        }
        #endregion

        #region "Audio"

        public bool IsMute
        {
            get { return _isMute; }
            // Acts only on a change: it swaps the speaker icon and refreshes bindings, but never
            // writes the device mute itself.
            set
            {
                if (_isMute != value)
                {
                    _isMute = value;
                    if (!value)
                    {
                        imageBrushVoice.ImageSource = this.Resources["BitmapImageVoiceOn"] as BitmapImage;
                    }
                    else
                    {
                        imageBrushVoice.ImageSource = this.Resources["BitmapImageVoiceOff"] as BitmapImage;
                    }
                    notify_ui_changed();
                }
            }
        }

        private void init_audio_device()
        {
            // device is cleared first, so any failure leaves it null; every audio handler here
            // checks for null before use.
            device = null;
            try
            {
                MMDeviceEnumerator devEnum = new MMDeviceEnumerator();
                // Takes the default playback endpoint for the multimedia role at startup; a later
                // change of default device is not followed.
                device = devEnum.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia);
                device.AudioEndpointVolume.OnVolumeNotification += AudioEndpointVolume_OnVolumeNotification;
            }
            catch
            {
                System.Windows.MessageBox.Show("Initialize audio device failed");
            }
        }

        void AudioEndpointVolume_OnVolumeNotification(AudioVolumeNotificationData data)
        {
            // Skipped during a thumb drag and while code is moving the slider, so the user's own
            // changes are not echoed back.
            if (isAudioDrag_ || _volumeNotification)
            {
                return;
            }
            // The 0..1 scalar is scaled to the slider's 0..100 range; for example, 0.35 becomes
            // 35.
            double newValue = data.MasterVolume * 100F;
            Action a = () =>
            {
                if (this.sliderAudio.Value != newValue)
                {
                    _volumeNotification = true;
                    this.sliderAudio.Value = newValue;
                    _volumeNotification = false;
                }

                IsMute = data.Muted;
            };
            // The notification can come off the UI thread, so the slider and icon update is
            // marshalled synchronously to the dispatcher.
            this.Dispatcher.Invoke(a, DispatcherPriority.Normal, null);
        }

        private void AudioThumb_dragStart(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Starting a drag unmutes both the icon and the device. StaticTools.StopScroll stays
            // true until drag completion.
            isAudioDrag_ = true;
            StaticTools.StopScroll = true;
            IsMute = false;
            if (device != null) device.AudioEndpointVolume.Mute = IsMute;
            e.Handled = true;
        }

        private void AudioThumb_dragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            isAudioDrag_ = false;
            StaticTools.StopScroll = false;

        }

        private void thumb_dragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Slider slider = e.Source as Slider;

            if (slider == null || device == null)
            {
                return;
            }
            // Converts the slider range back to a scalar; for example, 40 becomes 0.4.
            device.AudioEndpointVolume.MasterVolumeLevelScalar = (float)slider.Value / 100F;
        }

        private void buttonVoice__Click(object sender, RoutedEventArgs e)
        {
            if (device == null)
            {
                return;
            }
            // Only the device is flipped; the icon follows when the volume notification reports
            // Muted back through IsMute.
            device.AudioEndpointVolume.Mute = !IsMute;
        }

        private void sliderAudio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            lock (this)
            {
                // Drags are written by thumb_dragDelta, and code-driven changes are ignored. What
                // remains, such as a click on the track, unmutes and sets the volume; for example,
                // 75 becomes 0.75.
                if (isAudioDrag_ || _volumeNotification)
                {
                    return;
                }

                Slider slider = sender as Slider;
                if (slider != null && device != null)
                {
                    this.IsMute = false;
                    this.device.AudioEndpointVolume.Mute = IsMute;
                    this.device.AudioEndpointVolume.MasterVolumeLevelScalar = (float)slider.Value / 100F;
                }
            }
        }
        #endregion

        #region Brightness

        public void SetMonitorEvent()
        {
            string Scope = "root\\wmi";   
            string Query = "SELECT * FROM WmiMonitorBrightnessEvent";   
            // A null context, a one-second timeout and a block size of 1, so each brightness event
            // is delivered on its own.
            EventWatcherOptions options = new EventWatcherOptions(null, new TimeSpan(0, 0, 1), 1);   
            ManagementEventWatcher watcher = new ManagementEventWatcher(Scope, Query, options);   
            // EventArrived runs on a WMI worker thread, so the handler asks get_curBrightness to
            // marshal to the dispatcher.
            watcher.EventArrived += new  EventArrivedEventHandler(watcher_EventArrived);   
            watcher.Start();
        }

        void watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                get_curBrightness(false);
            }
            catch
            {
            }
        }

        private void get_curBrightness(bool noDispatcher)
        {
            // Stays int.MinValue when WMI throws or lists no monitor, so the slider is left alone.
            int currentBrightness = int.MinValue;
            try
            {
                // Walks every WmiMonitorBrightness instance. With several monitors, the last
                // CurrentBrightness read wins. A parse or WMI failure keeps whatever value was
                // read before it.
                ManagementClass wmi = new ManagementClass(@"root\WMI", "WmiMonitorBrightness", null);

                if (wmi != null)
                {
                    ManagementObjectCollection queryObjCollection = wmi.GetInstances();

                    foreach (ManagementObject queryObj in queryObjCollection)
                    {
                        PropertyDataCollection properties = queryObj.Properties;
                        foreach (PropertyData prop in properties)
                        {
                            switch (prop.Name)
                            {
                                case "CurrentBrightness":
                                    currentBrightness = int.Parse(prop.Value.ToString());
                                    break;
                                default:

                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception )
            {
            }
            // The read is also dropped while the user drags or while a host value is being
            // applied, so a late WMI value cannot overwrite the slider.
            if (currentBrightness == int.MinValue || isBrightnessDrag_ || isBrightnessHostCallBack_)
            {
                return;
            }
            if (!noDispatcher)
            {
                Action a = () =>
                    {
                        SetSliderValue(currentBrightness);
                    };
                this.Dispatcher.Invoke(a, null);
            }
            else
            {
                SetSliderValue(currentBrightness);
            }
        }

        private void SetSliderValue(int value)
        {
            if (this.sliderBrightness.Value != value)
            {
                // The flag makes sliderBrightness_ValueChanged skip this change, so a WMI reading
                // is not written back as a new WMI set.
                getCurBrightnessSetSliderValue = true;
                this.sliderBrightness.Value = value;
                getCurBrightnessSetSliderValue = false;
            }
        }


        void RootWindow_BrightnessChangeEvent(int newValue)
        {
            if (this.sliderBrightness.Value != newValue)
            {
                // The flag makes sliderBrightness_ValueChanged and get_curBrightness skip this
                // change while the host's value is placed on the slider.
                isBrightnessHostCallBack_ = true;
                this.sliderBrightness.Value = newValue;
                isBrightnessHostCallBack_ = false;
            }
        }

        private void SetBrightness(byte targetBrightness)
        {
            // Only the first WmiMonitorBrightnessMethods instance gets WmiSetBrightness(timeout,
            // level). A WMI exception propagates to the caller and skips Set_A_Panel_Brightness.
            using (ManagementObjectSearcher mos = new ManagementObjectSearcher(scope_, query_))
            {
                using (ManagementObjectCollection moc = mos.Get())
                {
                    foreach (ManagementObject mo in moc)
                    {
                        mo.InvokeMethod("WmiSetBrightness", new object[] { UInt32.MaxValue, targetBrightness });
                        break;
                    }
                }
            }

            Set_A_Panel_Brightness(targetBrightness);
        }


        private void Set_A_Panel_Brightness(int value)
        {
            // Acts only in SECOND_SCREEN_ONLY: it finds the top-level window titled
            // "BrightnessHost" and sends it the level in lParam. SendMessage blocks until that
            // window has handled the message.
            Methods.EDisplayState displayState = Methods.WinApi.User_32.GetStates();
            if (displayState == Methods.EDisplayState.SECOND_SCREEN_ONLY)
            {
                IntPtr A_Panel_BrightnessHost = FindWindow(null, "BrightnessHost");
                if (A_Panel_BrightnessHost != IntPtr.Zero)
                {
                    // RegisterWindowMessage returns the same id in every process for the same
                    // string, so both sides agree on the message number.
                    uint transformerbook_message = RegisterWindowMessage("TaichiHomeSetBrightness");
                    IntPtr msgparam = new IntPtr(value);
                    SendMessage(A_Panel_BrightnessHost, transformerbook_message, UIntPtr.Zero, msgparam);
                }

            }
        }

        [DllImport("user32.dll")]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder builder, int capacity);

        [DllImport("user32.dll")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, Int32 wParam, Int32 lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint RegisterWindowMessage(string lpString);



        /// <summary>
        /// Raised only inside SetSliderValue.
        /// </summary>
        private bool getCurBrightnessSetSliderValue = false;

        /// <summary>
        /// Until drag completion, ValueChanged is ignored and thumb_dragDelta2 writes each step.
        /// </summary>
        private void thumb_dragStart(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            isBrightnessDrag_ = true;
            e.Handled = true;
        }

        private void thumb_dragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            isBrightnessDrag_ = false;

        }

        private bool isBrightnessDrag_ = false;
        private bool isBrightnessHostCallBack_ = false;

        /// <summary>
        /// The double is cast to byte, so 57.8 becomes 57. Failures are ignored so that one failed
        /// WMI call does not end the drag.
        /// </summary>
        private void thumb_dragDelta2(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Slider slider = e.Source as Slider;

            if (slider == null)
            {
                return;
            }
            try
            {
                SetBrightness((byte)slider.Value);
            }
            catch
            {
            }
        }

        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Drags, WMI readings and host callbacks are excluded; other slider changes, such as a
            // track click, set the brightness.
            if (isBrightnessDrag_ || getCurBrightnessSetSliderValue || isBrightnessHostCallBack_)
            {
                return;
            }
            Slider slider = sender as Slider;
            if(slider == null)
            {
                return;
            }
            try
            {
                SetBrightness((byte)slider.Value);
            }
            catch{}
        }
        #endregion


        private void notify_ui_changed()
        {
            // Clearing and resetting DataContext forces every binding on this control to re-read
            // its source. Invoke runs inline when already on the UI thread.
            Action a = () =>
                {
                    this.DataContext = null;
                    this.DataContext = this;
                };
            try
            {
                this.Dispatcher.Invoke(a, null);
            }
            catch { }

        }

        private void ToggleTouchDown(object sender, TouchEventArgs e)
        {
            // The cast throws if the sender is not a Button; the handler expects to be attached
            // only to the toggle buttons.
            UpdateToggleBackground(((Button)sender).Name);
        }

        private void ToggleMouseDown(object sender, MouseEventArgs e)
        {
            UpdateToggleBackground(((Button)sender).Name);
        }

        private void UpdateToggleBackground(string target)
        {
            // Picks the pressed background by button name; an unknown name changes nothing.
            switch (target)
            {
                case "buttonWirelessMode":
                    imgWirelessBackground.Source = this.Resources["imgBackgroundPressed"] as BitmapImage;
                    break;
                case "buttonRotationLockMode":
                    imgRotationLockBackground.Source = this.Resources["imgBackgroundPressed"] as BitmapImage;
                    break;
                case "buttonTouchPadStatus":
                    imgTouchPadBackground.Source = this.Resources["imgBackgroundPressed"] as BitmapImage;
                    break;
                case "buttonTouchPanelStatus":
                    imgTouchPanelBackground.Source = this.Resources["imgBackgroundPressed"] as BitmapImage;
                    break;
                default:
                    break;
            }
        }

    }
}
