/*
 * Shows quick toggles for the touchpad and the Windows touch keyboard, keeping their button styles
 * and images in line with the real state. Touchpad state is read and switched by running a console
 * helper from the program's folder and searching its output for on/off markers. Touch-keyboard
 * state is the running state of the TabletInputService Windows service, which a click starts or
 * stops. OnApplyTemplate reads both states once; while the root window is visible, a 500 ms timer
 * rereads the touchpad on the UI thread and resets DataContext so bindings refresh.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ServiceProcess;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Timers;

namespace TaichiHome.Controls
{
    public partial class QuickToggleEx_VivoBook : UserControl
    {
        public QuickToggleEx_VivoBook()
        {
            this.InitializeComponent();

            StaticTools.RootWindow.IsVisibleChanged += RootWindow_IsVisibleChanged;

            // Setting Enabled and then calling Stop leaves the timer created but idle; it runs
            // only once the root window is visible, started by IsVisibleChanged or by
            // OnApplyTemplate.
            _checkComponentStatusTimer = new System.Timers.Timer();
            _checkComponentStatusTimer.Interval = 500;
            _checkComponentStatusTimer.Enabled = true;
            _checkComponentStatusTimer.Elapsed += new System.Timers.ElapsedEventHandler(_checkComponentStatusTimer_Elapsed);
            _checkComponentStatusTimer.Stop();
        }

        /// <summary>
        /// Last known states: the keyboard flag mirrors the service, and the touchpad field holds
        /// the helper's last answer (TS_UNKNOWN when it gave none).
        /// </summary>
        private bool _touchKeyboardStatus = false;
        private ATKMethods.TOUCH_STATUS _touchpadStatus = ATKMethods.TOUCH_STATUS.TS_DISABLED;
        private System.Timers.Timer _checkComponentStatusTimer;

        private void RootWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Polling runs only while the root window is shown, so a hidden window starts no
            // helper processes.
            if (StaticTools.RootWindow.IsVisible)
            {
                _checkComponentStatusTimer.Start();
            }
            else
            {
                _checkComponentStatusTimer.Stop();
            }
        }

        void _checkComponentStatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread; Invoke runs the update on the UI thread,
            // which owns the buttons, and waits for it to finish, helper process included.
            Action action = UpdateComponentStatus;
            this.Dispatcher.Invoke(action, null);
        }

        private void UpdateComponentStatus()
        {
            try
            {
                ATKMethods.TOUCH_STATUS status = TouchPadControl(ATKMethods.TOUCH_CMD.TC_READ);
                // Images change only when the state differs, but bindings are refreshed on every
                // tick.
                if (_touchpadStatus != status)
                {
                    _touchpadStatus = status;

                    UpdateTouchPadStatusImage();
                }
                notify_ui_changed();
            }
            catch
            { }
        }

        private void UpdateTouchPadStatusImage()
        {
            // Anything but TS_ENABLED, including TS_UNKNOWN, shows the off style and image.
            if (_touchpadStatus == ATKMethods.TOUCH_STATUS.TS_ENABLED)
            {
                buttonTouchPadStatus.Style = this.Resources["TouchPadOnBtnStyle"] as Style;
                imageButtonTouchPad.Source = this.Resources["BitmapImageTouchPadOn"] as BitmapImage;
            }
            else
            {
                buttonTouchPadStatus.Style = this.Resources["TouchPadOffBtnStyle"] as Style;
                imageButtonTouchPad.Source = this.Resources["BitmapImageTouchPadOff"] as BitmapImage;
            }
        }

        private void notify_ui_changed()
        {
            Action action = () =>
                {
                    // Setting DataContext to null and back forces every binding on this control to
                    // re-evaluate against the same object.
                    this.DataContext = null;
                    this.DataContext = this;
                };
            try
            {
                // Every caller shown here is already on the UI thread, so Invoke runs the action
                // at once.
                this.Dispatcher.Invoke(action, null);
            }
            catch
            {
                
            }
        }

        //For TouchPad

        private ATKMethods.TOUCH_STATUS TouchPadControl(ATKMethods.TOUCH_CMD cmd)
        {
            string tp_cmd = string.Empty;
            ATKMethods.TOUCH_STATUS tp_status;

            // Each command maps to one argument for the helper; any other value leaves the
            // argument empty.
            switch (cmd)
            {
                case ATKMethods.TOUCH_CMD.TC_READ:
                    tp_cmd = "-Read";
                    break;
                case ATKMethods.TOUCH_CMD.TC_ENABLE:
                    tp_cmd = "-Enable";
                    break;
                case ATKMethods.TOUCH_CMD.TC_DISABLE:
                    tp_cmd = "-Disable";
                    break;
                case ATKMethods.TOUCH_CMD.TC_SWITCH:
                    tp_cmd = "-Switch";
                    break;
            }

            Process process = new Process();
            // The path is resolved against the program's own folder, whatever the working directory.
            process.StartInfo.FileName = Path.Combine(StaticTools.CurrentDirectory, "TouchPadConsole.exe");
            process.StartInfo.Arguments = tp_cmd;
            // Redirecting the streams requires UseShellExecute to be false; CreateNoWindow keeps
            // the console hidden.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;

            //------------ setup OutputDataReceived & ErrorDataReceived event handlers ------------------- 
            StringBuilder output = new StringBuilder();
            StringBuilder error = new StringBuilder();

            // Create syncing events to block current thread until async read operation is finished 
            AutoResetEvent outputWaitHandle = new AutoResetEvent(false);
            AutoResetEvent errorWaitHandle = new AutoResetEvent(false);

            // Add inline event handlers to StringBuilders
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    // Release current thread when all data has been read in 
                    // (signaled by null data) 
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
                    // Only this output text is searched for the state markers; error lines are
                    // collected but not read.
                    output.AppendLine(e.Data);
                }
            };

            process.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data == null)
                {
                    // Release current thread when all data has been read in 
                    // (signaled by null data) 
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
            // ----------------------------------------------------------------------------------------- 

            bool isStartSuccess = false;

            try
            {
                isStartSuccess = process.Start();//启动程序
                if (isStartSuccess)
                {
                    // Set StreamWriter AutoFlush to True
                    process.StandardInput.AutoFlush = true;

                    // start asynchronous read operation 
                    // connect redirected standard output to the event handlers (OutputDataReceived & ErrorDataReceived) 
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    // The helper is sent exit on its standard input and then waited on until it
                    // ends; with asynchronous reads, this wait also covers the end of the
                    // redirected streams.
                    process.StandardInput.WriteLine("exit");

                    process.WaitForExit();

                    //Close process
                    process.Close();
                }
            }
            catch (Win32Exception)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                // The finally block runs whether or not the start worked, so the handles and the
                // process are closed on every path.
                outputWaitHandle.Close();
                errorWaitHandle.Close();

                if (process != null)
                {
                    process.Close();
                    process = null;
                }

                outputWaitHandle = null;
                errorWaitHandle = null;
            }

            string strOut = output.ToString();
            // ON is checked first, so output containing both markers counts as enabled. No marker,
            // as after a failed start, gives TS_UNKNOWN. A line reading TOUCH_PAD_OFF gives
            // TS_DISABLED.
            if (strOut.IndexOf("TOUCH_PAD_ON") >= 0)
            {
                tp_status = ATKMethods.TOUCH_STATUS.TS_ENABLED;
            }
            else if (strOut.IndexOf("TOUCH_PAD_OFF") >= 0)
            {
                tp_status = ATKMethods.TOUCH_STATUS.TS_DISABLED;
            }
            else
            {
                tp_status = ATKMethods.TOUCH_STATUS.TS_UNKNOWN;
            }

            return tp_status;
        }

        #region Override

        public override void OnApplyTemplate()
        {
            // Both states are read once when the template is applied, before any timer tick, so
            // the buttons start out correct.
            base.OnApplyTemplate();

            _touchKeyboardStatus = ReadTabletServiceStatus();
            UpdateTouchKeyboardStatusImage();

            _touchpadStatus = TouchPadControl(ATKMethods.TOUCH_CMD.TC_READ);
            UpdateTouchPadStatusImage();

            // The timer starts here only if the root window is already visible; otherwise
            // IsVisibleChanged starts it later.
            if (StaticTools.RootWindow.IsVisible)
            {
                _checkComponentStatusTimer.Start();
            }

            notify_ui_changed();
        }
        #endregion
        
        #region Status

        private bool ReadTabletServiceStatus()
        {
            bool status;

            //Set Windows Tablet Input Service
            ServiceController sc = new ServiceController();
            sc.ServiceName = "TabletInputService";
            // Status throws InvalidOperationException if the service is not installed; that, and
            // any state other than Running, counts as off.
            string serviceFlag = String.Empty;
            try
            {
                // The status enum's name is compared as text below.
                serviceFlag = sc.Status.ToString();
            }
            catch (InvalidOperationException)
            {
            }
            sc.Close();
            if (serviceFlag == "Running")
            {
                status = true;
            }
            else if (serviceFlag == "Stopped")
            {
                status = false;
            }
            else
            {
                status = false;
            }

            return status;
        }
        #endregion

        private void ResetRefreshTimer()
        {
            // Stop then Start restarts the 500 ms interval, so the first poll comes a full
            // interval after the switch.
            _checkComponentStatusTimer.Stop();
            _checkComponentStatusTimer.Start();
        }

        #region Event Handler

        private void buttonTouchKeyboard_Click(object sender, RoutedEventArgs e)
        {
            // The lock keeps two toggles from working on the service at the same time.
            lock (this)
            {
                //Set Windows Tablet Input Service
                ServiceController sc = new ServiceController();
                sc.ServiceName = "TabletInputService";
                try
                {
                    string serviceFlag = sc.Status.ToString();
                    // Running is stopped, Stopped is started, and any other state, such as a
                    // pending one, is stopped.
                    if (serviceFlag == "Running")
                    {
                        sc.Stop();
                        // TimeSpan(0,0,0,1,0) is one second; if the service has not reached the
                        // state by then, WaitForStatus throws and the flag below is not updated.
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 0, 1, 0));
                        _touchKeyboardStatus = false;
                    }
                    else if (serviceFlag == "Stopped")
                    {
                        sc.Start();
                        sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 0, 1, 0));
                        _touchKeyboardStatus = true;
                    }
                    else
                    {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 0, 1, 0));
                        _touchKeyboardStatus = false;
                    }

                    // The image changes only after the wait has succeeded.
                    UpdateTouchKeyboardStatusImage();
                }
                catch (Exception)
                {
                    // A timeout, missing rights or a missing service leaves the flag as it was.
                }
                finally
                {
                    // The controller is closed on every path, including a failed stop or start.
                    sc.Close();
                }
            }
        }

        private void UpdateTouchKeyboardStatusImage()
        {
            if (_touchKeyboardStatus)
            {
                buttonTouchKeyboardStatus.Style = this.Resources["TouchKeyboardOnBtnStyle"] as Style;
                imageButtonTouchKeyboard.Source = this.Resources["BitmapImageTouchKeyboardOn"] as BitmapImage;
            }
            else
            {
                buttonTouchKeyboardStatus.Style = this.Resources["TouchKeyboardOffBtnStyle"] as Style;
                imageButtonTouchKeyboard.Source = this.Resources["BitmapImageTouchKeyboardOff"] as BitmapImage;
            }
        }

        private void buttonTouchPadStatus_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The state parsed from the switch command's output becomes the new touchpad
                // state, with TS_UNKNOWN if no marker was printed.
                _touchpadStatus = TouchPadControl(ATKMethods.TOUCH_CMD.TC_SWITCH);

                UpdateTouchPadStatusImage();

                ResetRefreshTimer();
            }
            catch (Exception)
            { }
        }
        #endregion

    }
}
