/*
 * A WPF quick-settings panel that shows and changes airplane mode, touchpad, master volume and
 * display brightness. Airplane mode is read from a registry value and polled every 500 ms, but
 * only while the root window is visible. The touchpad is toggled by stopping or starting the
 * TabletInputService Windows service. Volume and mute go through the default audio endpoint, and
 * the endpoint's change notifications feed back into the slider and the mute icon. Brightness is
 * written through WMI and read back whenever a WMI brightness event arrives, and several flags
 * keep each slider write from being echoed back to its source.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Threading;
using System.Globalization;

namespace TaichiHome.Controls
{
    /// <summary>
    /// Inverts a boxed bool, so a mute flag of true gives false; a null or non-bool value throws on
    /// unboxing. ConvertBack throws, so this converter only works in one-way bindings.
    /// </summary>
    public class IsMute2EnableConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool bIsMute = (bool)value;
            return !bIsMute;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public partial class QuickToggle_VivoBook : UserControl
    {

        /// <summary>
        /// Starts as true, and the IsMute setter acts only on a change, so the first assignment of
        /// false is what switches the icon to the voice-on image.
        /// </summary>
        bool _isMute = true;

        /// <summary>
        /// Holds the state read from TabletInputService in OnApplyTemplate; only the touchpad click
        /// handler changes it afterwards.
        /// </summary>
        ATKMethods.TOUCH_STATUS _touchpadStatus;
        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so the handler marshals the work to the UI
        /// thread.
        /// </summary>
        System.Timers.Timer _checkComponentStatusTimer;
        /// <summary>
        /// Shared by every instance; SetBrightness uses them to find the object that exposes
        /// WmiSetBrightness.
        /// </summary>
        private static System.Management.ManagementScope scope_ = new System.Management.ManagementScope(@"root\WMI");
        private static System.Management.SelectQuery query_ = new System.Management.SelectQuery("WmiMonitorBrightnessMethods");
        private System.Management.ManagementObjectSearcher searcher_ = new System.Management.ManagementObjectSearcher(scope_, query_);
        private static string wifiResult_ = "RESULT";
        private static string wifiPattern_ = @"WiFi Status\s*:\s*(?<" + wifiResult_ + @">[^\s]+)";

        /// <summary>
        /// Backing field for AirModeOpen; it starts false, which is why OnApplyTemplate sets the
        /// airplane images itself instead of relying on the setter.
        /// </summary>
        bool _airModeOpen = false;

        /// <summary>
        /// The default multimedia render endpoint. It stays null when init_audio_device fails, and
        /// every audio handler checks for that before using it.
        /// </summary>
        private CoreAudioApi.MMDevice device;
        /// <summary>
        /// Refrence to the device sound controll slider
        /// to prevent cross calls during the notify fase
        /// </summary>
        private bool _volumeNotification;
        /// <summary>
        /// Slider drag flag. If true means that the slider is draged.
        /// </summary>
        private bool isAudioDrag_;

        public QuickToggle_VivoBook()
        {
            InitializeComponent();

            // Visibility drives the polling timer, and the root window's brightness event pushes a
            // value from the brightness host into the slider.
            StaticTools.RootWindow.IsVisibleChanged += RootWindow_IsVisibleChanged;
            StaticTools.RootWindow.BrightnessChangeEvent += RootWindow_BrightnessChangeEvent;

            sliderAudio.ValueChanged += sliderAudio_ValueChanged;
            sliderBrightness.ValueChanged += sliderBrightness_ValueChanged;

            // The timer is created enabled and then stopped at once, so it only runs after the
            // visibility handler or OnApplyTemplate starts it; each tick comes 500 ms after the
            // previous one.
            _checkComponentStatusTimer = new System.Timers.Timer();
            _checkComponentStatusTimer.Interval = 500;
            _checkComponentStatusTimer.Enabled = true;
            _checkComponentStatusTimer.Elapsed += new System.Timers.ElapsedEventHandler(_checkComponentStatusTimer_Elapsed);
            _checkComponentStatusTimer.Stop();

            // The title offset of 42.85 is scaled separately by the width and height factors in
            // StaticTools, so it follows the screen size.
            this.ItemTitle.Margin = new Thickness(42.85 * StaticTools.PercentWidth, 0, 0, 42.85 * StaticTools.PercentHeight);

            try
            {
                init_audio_device();

                // SetMonitorEvent subscribes a WMI watcher and returns. The thread therefore ends
                // soon, and brightness events arrive later through watcher_EventArrived.
                System.Threading.Thread monitorThread = new System.Threading.Thread(SetMonitorEvent);
                monitorThread.IsBackground = true;
                monitorThread.Start();
            }
            catch (Exception ex) 
            {
                MessageBox.Show(ex.Message);
                // A failure to start the watcher thread ends the process. init_audio_device
                // reports its own failure and leaves device null.
                Environment.Exit(-1);
            }

            try
            {
                // Runs on the UI thread. Dispatcher.Invoke from the owning thread runs the action
                // directly, so the slider has the current brightness before the control is shown.
                get_curBrightnessThread();
            }
            catch (Exception ex) 
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Polling runs only while the root window is visible, so a hidden panel does not read the
        /// registry every half second.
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

        //Destructor
        ~QuickToggle_VivoBook()
        {
            if (searcher_ != null)
            {
                searcher_.Dispose();
                searcher_ = null;
            }
        }

        /// <summary>
        /// Reads the starting state of every toggle once the template exists, because the buttons,
        /// images and resources it updates are only usable from here on.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //Read touchpad switch status
            _touchpadStatus = ReadTabletServiceStatus();
            UpdateTouchPadStatusImage();

            //Init Airplane status
            try
            {
                // get_current_airplane_mode_state throws when the registry key or its value is
                // missing. At startup that ends the process with code -2, while the timer's later
                // reads swallow the same failure.
                this.AirModeOpen = get_current_airplane_mode_state();
                if (this.AirModeOpen)
                {
                    // The images are set here directly because the AirModeOpen setter does nothing
                    // when the value stays false, which is its starting value.
                    buttonAirPlaneMode.Style = this.Resources["AirplaneOnBtnStyle"] as Style;
                    imageButtonAirPlane.Source = this.Resources["BitmapImageAirplaneOn"] as System.Windows.Media.Imaging.BitmapImage;
                }
                else
                {
                    buttonAirPlaneMode.Style = this.Resources["AirplaneOffBtnStyle"] as Style;
                    imageButtonAirPlane.Source = this.Resources["BitmapImageAirplaneOff"] as System.Windows.Media.Imaging.BitmapImage;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Initialize Airplane mode image failed");
                Environment.Exit(-2);
            }

            if (device != null)
            {
                // Mute is read first because setting sliderAudio.Value raises
                // sliderAudio_ValueChanged, which unmutes the device. The saved value is then
                // written back to both the device and IsMute.
                bool mute = device.AudioEndpointVolume.Mute;
                sliderAudio.Value = (int)(device.AudioEndpointVolume.MasterVolumeLevelScalar * 100);
                System.Threading.Thread.Sleep(5);
                device.AudioEndpointVolume.Mute = IsMute = mute;
            }

            // The window may already have become visible before the template was applied, and then
            // the visibility handler has already fired and will not start the timer.
            if (StaticTools.RootWindow.IsVisible)
            {
                _checkComponentStatusTimer.Start();
            }

            notify_ui_changed();
        }

        void get_curBrightnessThread()
        {
            get_curBrightness(false);
        }

        /// <summary>
        /// Invoke blocks the timer thread until UpdateComponentStatus has run on the UI thread.
        /// </summary>
        void _checkComponentStatusTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Action action = new Action(UpdateComponentStatus);
            this.Dispatcher.Invoke(action, null);
        }

        void ResetRefreshTimer()
        {
            _checkComponentStatusTimer.Stop();
            _checkComponentStatusTimer.Start();
        }

        /// <summary>
        /// A failed registry read is swallowed here, so the button keeps its last airplane state
        /// instead of the timer thread throwing.
        /// </summary>
        void UpdateComponentStatus()
        {
            try
            {
                this.AirModeOpen = get_current_airplane_mode_state();
                notify_ui_changed();
            }
            catch { }
        }

        /// <summary>
        /// The setter swaps the button style and image and refreshes bindings, but only when the
        /// value actually changes, so the 500 ms polling costs nothing while the state holds.
        /// </summary>
        public bool AirModeOpen
        {
            get
            {
                return _airModeOpen;
            }
            set
            {
                if (_airModeOpen != value)
                {
                    _airModeOpen = value;
                    if (_airModeOpen)
                    {
                        buttonAirPlaneMode.Style = this.Resources["AirplaneOnBtnStyle"] as Style;
                        imageButtonAirPlane.Source = this.Resources["BitmapImageAirplaneOn"] as System.Windows.Media.Imaging.BitmapImage;
                    }
                    else
                    {
                        buttonAirPlaneMode.Style = this.Resources["AirplaneOffBtnStyle"] as Style;
                        imageButtonAirPlane.Source = this.Resources["BitmapImageAirplaneOff"] as System.Windows.Media.Imaging.BitmapImage;
                    }
                    notify_ui_changed();
                }
            }
        }

        /// <summary>
        /// Reads the default (unnamed) value of the SystemRadioState key. Any nonzero value counts
        /// as airplane mode on: 1 gives true and 0 gives false.
        /// </summary>
        bool get_current_airplane_mode_state()
        {
            Microsoft.Win32.RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rkey = localMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\RadioManagement\SystemRadioState", false);

            if (rkey == null)
            {
                throw new Exception("Can't get airplanet mode status");
            }

            // GetValue returns this number when the default value does not exist, so getting it
            // back is treated as "value absent" and throws. The cast below throws if the value is
            // not stored as an integer.
            int defaultValue = 0x0000D348;

            object value = rkey.GetValue("", defaultValue);
            rkey.Close();
            int rkeyValue = (int)value;
            if (rkeyValue == defaultValue)
            {
                throw new Exception("Can't get airplanet mode status");
            }

            return rkeyValue != 0;
        }

        void toggle_airplane_mode()
        {
        }

        private void buttonAirPlaneMode_Click(object sender, RoutedEventArgs e)
        {
            return;
        }

        private void buttonAirPlaneMode_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Only TS_ENABLED shows the "on" look; TS_DISABLED and TS_UNKNOWN both show "off".
        /// </summary>
        private void UpdateTouchPadStatusImage()
        {
            if (_touchpadStatus == ATKMethods.TOUCH_STATUS.TS_ENABLED)
            {
                buttonTouchPadStatus.Style = this.Resources["TouchPadOnBtnStyle"] as Style;
                imageButtonTouchPad.Source = this.Resources["BitmapImageTouchPadOn"] as System.Windows.Media.Imaging.BitmapImage;
            }
            else
            {
                buttonTouchPadStatus.Style = this.Resources["TouchPadOffBtnStyle"] as Style;
                imageButtonTouchPad.Source = this.Resources["BitmapImageTouchPadOff"] as System.Windows.Media.Imaging.BitmapImage;
            }
        }

        /// <summary>
        /// Compares the name of the ServiceControllerStatus value as a string, so "Running" maps to
        /// enabled and every other outcome maps to disabled.
        /// </summary>
        ATKMethods.TOUCH_STATUS ReadTabletServiceStatus()
        {
            ATKMethods.TOUCH_STATUS ret = ATKMethods.TOUCH_STATUS.TS_UNKNOWN;
            System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController("TabletInputService");
            string str = String.Empty;
            try
            {
                str = sc.Status.ToString();
            }
            catch (InvalidOperationException)
            {
                // The service is not installed.
            }
            sc.Close();
            // Any state other than Running, including the pending ones and a missing service,
            // counts as disabled.
            if (str == "Running")
            {
                ret = ATKMethods.TOUCH_STATUS.TS_ENABLED;
            }
            else if (str == "Stopped")
            {
                ret = ATKMethods.TOUCH_STATUS.TS_DISABLED;
            }
            else
            {
                ret = ATKMethods.TOUCH_STATUS.TS_DISABLED;
            }
            return ret;
        }

        /// <summary>
        /// Running stops the service, Stopped starts it, and any pending state is treated as
        /// running and stopped. The stored status and the image change only after the target state
        /// is reached.
        /// </summary>
        private void buttonTouchPadStatus_Click(object sender, RoutedEventArgs e)
        {
            System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController("TabletInputService");
            try
            {
                string str = sc.Status.ToString();
                if (str == "Running")
                {
                    sc.Stop();
                    // WaitForStatus throws a timeout exception if the service is not stopped
                    // within one second. The catch below then skips the status and image update.
                    sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 0, 1));
                    _touchpadStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
                }
                else if (str == "Stopped")
                {
                    sc.Start();
                    sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, new TimeSpan(0, 0, 0, 1));
                    _touchpadStatus = ATKMethods.TOUCH_STATUS.TS_ENABLED;
                }
                else
                {
                    sc.Stop();
                    sc.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 0, 1));
                    _touchpadStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
                }


                UpdateTouchPadStatusImage();
            }
            catch (Exception)
            {
                // A service that does not change state within a second, or missing rights, leaves
                // the status as it was.
            }
            finally
            {
                sc.Close();
            }
        }

        private ATKMethods.TOUCH_STATUS TouchPadControl(ATKMethods.TOUCH_CMD cmd)
        {
            ATKMethods.TOUCH_STATUS ret = ATKMethods.TOUCH_STATUS.TS_UNKNOWN;

            string arguments = string.Empty;
            switch (cmd)
            {
                case ATKMethods.TOUCH_CMD.TC_READ:
                    arguments = @"-Read";
                    break;
                case ATKMethods.TOUCH_CMD.TC_ENABLE:
                    arguments = @"-Enable";
                    break;
                case ATKMethods.TOUCH_CMD.TC_DISABLE:
                    arguments = @"-Disable";
                    break;
                case ATKMethods.TOUCH_CMD.TC_SWITCH:
                    arguments = @"-Switch";
                    break;
            }

            // Start the child process.
            Process p = new Process();
            // Redirect the output stream of the child process.
            p.StartInfo.FileName = Path.Combine(StaticTools.CurrentDirectory, "TouchPadConsole.exe");
            p.StartInfo.Arguments = arguments;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardError = true;
            p.StartInfo.CreateNoWindow = true;

            System.Text.StringBuilder output = new System.Text.StringBuilder();
            System.Text.StringBuilder error = new System.Text.StringBuilder();

            System.Threading.AutoResetEvent outputWaitHandle = new System.Threading.AutoResetEvent(false);
            System.Threading.AutoResetEvent errorWaitHandle = new System.Threading.AutoResetEvent(false);


            p.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    try
                    {
                        if (outputWaitHandle != null)
                        {
                            outputWaitHandle.Set();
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
            p.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    try
                    {
                        if (errorWaitHandle != null)
                        errorWaitHandle.Set();
                    }
                    catch { }
                }
                else
                {
                    error.AppendLine(e.Data);
                }
            };
            bool isStarted = false;
            try
            {

                isStarted = p.Start();
                if (isStarted)
                {
                    p.StandardInput.AutoFlush = true;
                    p.BeginOutputReadLine();
                    p.BeginErrorReadLine();
                    p.StandardInput.WriteLine("exit");
                    p.WaitForExit();
                    p.Close();
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                outputWaitHandle.Close();
                errorWaitHandle.Close();
                if (p != null)
                {
                    p.Close();
                    p = null;
                }
                outputWaitHandle = null;
                errorWaitHandle = null;
            }

            string mode = output.ToString();

            if (mode.IndexOf("TOUCH_PAD_ON") >= 0)
            {
                ret = ATKMethods.TOUCH_STATUS.TS_ENABLED;
            }
            else if (mode.IndexOf("TOUCH_PAD_OFF") >= 0)
            {
                ret = ATKMethods.TOUCH_STATUS.TS_DISABLED;
            }
            else
            {
                ret = ATKMethods.TOUCH_STATUS.TS_UNKNOWN;
            }

            return ret;
        }

        /// <summary>
        /// Only updates the icon and the bindings; it never touches the device. Callers that change
        /// mute write device.AudioEndpointVolume.Mute themselves.
        /// </summary>
        public bool IsMute
        {
            get { return _isMute; }
            set
            {
                if (_isMute != value)
                {
                    _isMute = value;
                    if (!_isMute)
                    {
                        imageBrushVoice.ImageSource = this.Resources["BitmapImageVoiceOn"] as System.Windows.Media.Imaging.BitmapImage;
                    }
                    else
                    {
                        imageBrushVoice.ImageSource = this.Resources["BitmapImageVoiceOff"] as System.Windows.Media.Imaging.BitmapImage;
                    }
                    notify_ui_changed();
                }
            }
        }


        /// <summary>
        /// Failures are reported here and not rethrown, so the constructor goes on with device left
        /// null.
        /// </summary>
        void init_audio_device() 
        {
            device = null;
            try
            {
                CoreAudioApi.MMDeviceEnumerator DevEnum = new CoreAudioApi.MMDeviceEnumerator();
                device = DevEnum.GetDefaultAudioEndpoint(CoreAudioApi.EDataFlow.eRender, CoreAudioApi.ERole.eMultimedia);
                // The endpoint raises this notification for every volume or mute change, including
                // the ones this control makes itself.
                device.AudioEndpointVolume.OnVolumeNotification += new CoreAudioApi.AudioEndpointVolumeNotificationDelegate(AudioEndpointVolume_OnVolumeNotification);
            }
            catch
            {
                MessageBox.Show("Initialize audio device failed");
            }

        }

        /// <summary>
        /// Called on an audio callback thread, not the UI thread, so the slider and IsMute are
        /// updated through Dispatcher.Invoke.
        /// </summary>
        private void AudioEndpointVolume_OnVolumeNotification(CoreAudioApi.AudioVolumeNotificationData data)
        {
            // Ignore if the slider is returning feedback to the notify event call
            if( isAudioDrag_ || _volumeNotification)
                return;

            // MasterVolume is a scalar from 0 to 1, so 0.35 becomes a slider value of 35.
            var changedValue = data.MasterVolume * 100;

            // Handle the notify and change the values of slider and mute based in the notification
            // This is called check gui evry time the slider is moved

            System.Action rAction = (() =>
            {
                if (sliderAudio.Value != changedValue)
                {
                    // While this flag is set, sliderAudio_ValueChanged skips its device write, so
                    // a notification does not write the same volume back and raise yet another
                    // notification.
                    _volumeNotification = true;
                    sliderAudio.Value = changedValue;
                    _volumeNotification = false;
                }
                // Keeps the icon in step with mute changes from any source, including
                // buttonVoice__Click, which only changes the device.
                this.IsMute = data.Muted;
            });

            this.Dispatcher.Invoke(rAction, DispatcherPriority.Normal, null);
        }

        // Audio slider mouse drag (started)
        private void AudioThumb_dragStart(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Starting a drag unmutes the device. While isAudioDrag_ is set, ValueChanged skips
            // its work and notifications are ignored, so only thumb_dragDelta writes the volume.
            isAudioDrag_ = true;
            StaticTools.StopScroll = true;
            this.IsMute = false;
            if (device != null) device.AudioEndpointVolume.Mute = this.IsMute;
            e.Handled = true;
        }

        // Audio slider mouse drag (completed)
        private void AudioThumb_dragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            isAudioDrag_ = false;
            StaticTools.StopScroll = false;
        }

        // Audio slider mouse drag (change)
        private void thumb_dragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Slider slider = e.Source as Slider;
            if (slider == null || device == null)
            {
                return;
            }
            // Maps the 0–100 slider onto the endpoint's 0–1 scalar: a slider value of 60 sets 0.6.
            device.AudioEndpointVolume.MasterVolumeLevelScalar = (float)slider.Value / 100;
        }

        // Volume button is 'clicked' to toggle state
        private void buttonVoice__Click(object sender, RoutedEventArgs e)
        {
            if (device == null)
            {
                return;
            }
            // Only the device mute is flipped here. The icon follows when the endpoint
            // notification sets IsMute.
            device.AudioEndpointVolume.Mute = !IsMute;
        }

        // Slider move by dragging or via mouse wheel
        private void sliderAudio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            lock (this)
            {
                if (!isAudioDrag_ && !_volumeNotification)
                {
                    Slider slider = sender as Slider;
                    if (slider != null && device != null)
                    {
                        this.IsMute = false;
                        device.AudioEndpointVolume.Mute = this.IsMute;

                        device.AudioEndpointVolume.MasterVolumeLevelScalar = (float)slider.Value / 100;
                    }
                }
            }
        }

        #region 核显屏幕亮度调整器部分

        /// <summary>
        /// Any brightness change, whether made here or elsewhere, raises a WMI event that refreshes
        /// the slider. Start returns immediately, and the handler runs on a WMI thread.
        /// </summary>
        public void SetMonitorEvent()
        {
            System.Management.ManagementScope scope = new System.Management.ManagementScope(@"root\wmi");//wmi 的命名空间的字符串
            string queryString = @"SELECT * FROM WmiMonitorBrightnessEvent";//我们想监听的事件
            System.Management.EventWatcherOptions options = new System.Management.EventWatcherOptions(null, new TimeSpan(0, 0, 1), 1);//这个类的构造函数第2个参数指定超时时间，如果是WaitForNextEvent()方法则等待的时间超过指定的超时时间，会抛出超时异常；如果是watcher_EventArrived方法，则超过指定时间没有发生事件就不会触发事件。第3个参数指定每次返回的事件集合中的数量
            System.Management.ManagementEventWatcher watcher = new System.Management.ManagementEventWatcher(scope, new System.Management.EventQuery(queryString), options);
            watcher.EventArrived += new System.Management.EventArrivedEventHandler(watcher_EventArrived);//添加监听到指定事件时的处理方法
            watcher.Start();
        }

        /// <summary>
        /// A failed WMI read or parse is swallowed, so the slider simply keeps its previous value.
        /// </summary>
        void watcher_EventArrived(object sender, System.Management.EventArrivedEventArgs e)
        {
			try
			{
				get_curBrightness(false);
			}
			catch {}
        }
       
        /// <summary>
        /// 更新屏幕亮度
        /// </summary>
        /// <param name="noDispatcher">是否线程锁定</param>
        void get_curBrightness(bool noDispatcher)
        {
            // Stays int.MinValue when WMI lists no monitor, so the slider is left alone.
            int currentBrightness = int.MinValue;
            // Every WmiMonitorBrightness instance is enumerated. The CurrentBrightness value is
            // parsed from its string form, so a reading of 70 becomes the int 70.
            using (System.Management.ManagementClass wmi = new System.Management.ManagementClass(@"root\WMI", "WmiMonitorBrightness", null))
            using (System.Management.ManagementObjectCollection objMOCollection = wmi.GetInstances())
            {
                foreach (System.Management.ManagementObject mo in objMOCollection)
                {
                    System.Management.PropertyDataCollection ManageProperties = mo.Properties;
                    foreach (System.Management.PropertyData ManageProperty in ManageProperties)
                    {
                        switch (ManageProperty.Name)
                        {
                            case "CurrentBrightness":
                                // When several monitor instances report, the last one enumerated
                                // wins.
                                currentBrightness = int.Parse(ManageProperty.Value.ToString());
                                break;
                        }
                    }
                }
            }
            // A reading is not applied during a brightness drag or a host callback, so the thumb
            // does not jump under the user's pointer or fight a value the host has just set.
            if (currentBrightness == int.MinValue || isBrightnessDrag_ || isBrightnessHostCallBack_)
            {
                return;
            }

            // Passing true means the caller is already on the UI thread; otherwise the write is
            // marshalled and Invoke waits until it has run.
            if (noDispatcher)
            {
                SetSliderValue(currentBrightness);
            }
            else 
            {
                System.Action rAction = (() =>
                {
                    SetSliderValue(currentBrightness);
                });
                this.Dispatcher.Invoke(rAction, null);
            }
        }
        
        /// <summary>
        /// The flag makes sliderBrightness_ValueChanged skip SetBrightness, so a value just read
        /// from the hardware is not written back. Equal values are skipped so no change event is
        /// raised at all.
        /// </summary>
        private void SetSliderValue(int value)
        {
            if (sliderBrightness.Value != value)
            {
                this.getCurBrightnessSetSliderValue = true;
                sliderBrightness.Value = value;
                this.getCurBrightnessSetSliderValue = false;
            }
        }

        /// <summary>
        /// Raised by the root window with a value from the brightness host. The flag stops the
        /// slider change from being sent back through SetBrightness and Set_A_Panel_Brightness.
        /// </summary>
        void RootWindow_BrightnessChangeEvent(int newValue)
        {
            if (sliderBrightness.Value != newValue)
            {
                this.isBrightnessHostCallBack_ = true;
                sliderBrightness.Value = newValue;
                this.isBrightnessHostCallBack_ = false;
            }

        }
		
		/// <summary>
		/// Calls WmiSetBrightness on the first method instance returned and then stops. It then
		/// also forwards the same value to the brightness host window.
		/// </summary>
		private void SetBrightness(byte targetBrightness)
        {
			using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(scope_, query_))
			{
				using (System.Management.ManagementObjectCollection brightMethods = searcher.Get())
				{
					foreach (System.Management.ManagementObject mo in brightMethods)
					{
						mo.InvokeMethod("WmiSetBrightness", new Object[] {
						uint.MaxValue, //Timeout
                        targetBrightness}); //Brightness
						break;
					}
				}
			}
            Set_A_Panel_Brightness(targetBrightness);
        }

        /// <summary>
        /// Acts only when the display state is SECOND_SCREEN_ONLY. It sends the brightness in
        /// lParam, using a message registered by name, to the top-level window titled
        /// BrightnessHost, and SendMessage blocks until that window has handled it.
        /// </summary>
        private void Set_A_Panel_Brightness(int value)
        {
            Methods.EDisplayState displayMode = Methods.WinApi.User_32.GetStates();
            if (displayMode == Methods.EDisplayState.SECOND_SCREEN_ONLY)
            {
                IntPtr brightnessHost = FindWindow(null, "BrightnessHost");
                if (brightnessHost != IntPtr.Zero)
                {
                    // RegisterWindowMessage returns the same identifier in every process that
                    // registers the same string, so the host can recognise the message.
                    uint WM_SET_BRIGHTNESS = RegisterWindowMessage("TaichiHomeSetBrightness");
                    IntPtr lParam = new IntPtr(value);
                    SendMessage(brightnessHost, WM_SET_BRIGHTNESS, UIntPtr.Zero, lParam);
                }
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder builder, int capacity);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName); //(string classname, string title); 
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);

        #region brightness jump
        /// <summary>
        /// While this flag is set, ValueChanged does not apply brightness and WMI readings do not
        /// move the thumb. Brightness during a drag comes only from thumb_dragDelta2.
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


        private void thumb_dragDelta2(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Slider slider = e.Source as Slider;
            if (slider == null)
            {
                return;
            }

			try
			{
				// The cast truncates toward zero, so a slider value of 42.7 sets a brightness of
				// 42.
				SetBrightness((byte)slider.Value);
			}
			catch {}
            
        }

        /// <summary>
        /// Applies brightness for changes that are not drags, hardware readbacks or host callbacks,
        /// such as clicks on the track or the mouse wheel.
        /// </summary>
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isBrightnessDrag_ || getCurBrightnessSetSliderValue || isBrightnessHostCallBack_)
            {
                return;
            }
            Slider slider = sender as Slider;
            if (slider == null)
            {
                return;
            }

			try
			{
				SetBrightness((byte)slider.Value);
			}
			catch {}
        }
        #endregion
        #endregion

        /// <summary>
        /// Set only between thumb drag start and completion.
        /// </summary>
        private bool isBrightnessDrag_ = false;
        /// <summary>
        /// Set only for the span of SetSliderValue's own write to the slider.
        /// </summary>
        private bool getCurBrightnessSetSliderValue = false;
        /// <summary>
        /// Set only for the span of RootWindow_BrightnessChangeEvent's write to the slider.
        /// </summary>
        private bool isBrightnessHostCallBack_ = false;


        /// <summary>
        /// Clearing the DataContext and setting it back to this makes every binding in the control
        /// read its source again. Dispatcher.Invoke lets this be called from any thread, and
        /// exceptions raised by the refresh are swallowed.
        /// </summary>
        private void notify_ui_changed()
        {
            System.Action act = new System.Action(() =>
            {
                this.DataContext = null;
                this.DataContext = this;
            }
            );

            try
            {
                this.Dispatcher.Invoke(act, null);
            }
            catch { }
        }

    }
}
