/*
 * Drives a firmware update of one device through the Android DFU library and turns its callbacks
 * into this library's events, progress reports and one awaitable result. The constructor wires a
 * DfuProgressListener to three private handlers and prepares the initiator; StartAsync or Start
 * then picks the zip, builds the log data and launches DfuService, storing the controller that
 * Pause and Resume use. The state and progress handlers share _dfuState and _dfuProgress, so every
 * report carries the latest of both. The single TaskCompletionSource is settled by completion,
 * abort, error or a five-minute timer, whichever comes first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;

using Java.Lang;

using Zalrevel.Dfu.Droid;

namespace Zalrevel.BLE.DFU.Droid
{
    public class NordicDfu : INordicDfu, IDisposable
    {
        private readonly DfuProgressListener _progressListener;
        /// <summary>
        /// Created once per instance, so its task can settle only once; calling StartAsync again
        /// returns the same task, already settled if an earlier run ended.
        /// </summary>
        private readonly TaskCompletionSource<BLE.DFU.DfuState> _dfuOperationTcs;
        private readonly int _zipFileReference;
        private readonly string _zipFilePath;
        private readonly Context _context;

        private readonly DfuServiceInitiator _initiator;
        private DfuServiceController _controller;
        /// <summary>
        /// Built by StartAsync or Start with device id, firmware name and device name; DfuFailed
        /// adds error keys to this same dictionary, and every Log.Info call passes it.
        /// </summary>
        private Dictionary<string, string> _logData;
        private readonly IDevice _device;
        private string _module;
        private IProgress<Tuple<BLE.DFU.DfuState, BLE.DFU.DfuProgress>> _stateProgress;
        private BLE.DFU.DfuState _dfuState;
        /// <summary>
        /// Null until the first progress callback, so state reports sent before then carry a null
        /// progress.
        /// </summary>
        private BLE.DFU.DfuProgress _dfuProgress;
        public event EventHandler<BLE.DFU.DfuProgress> DfuProgress;
        public event EventHandler<DfuErrorEvent> DfuError;
        public event EventHandler<BLE.DFU.DfuState> DfuStateChange;

        /// <summary>
        /// Nothing is sent to the device here; the listener is registered with the application
        /// context before any start so callbacks from the run reach the handlers, and Dispose
        /// unregisters it.
        /// </summary>
        public NordicDfu(int zipFileReference, IDevice device)
        {
            _zipFileReference = zipFileReference;
            _context = Application.Context;
            _device = device;

            _progressListener = new DfuProgressListener();
            _progressListener.DfuFailed += DfuFailed;
            _progressListener.DfuProgressChanged += DfuProgressChanged;
            _progressListener.DfuStateChanged += DfuStateChanged;
            DfuServiceListenerHelper.RegisterProgressListener(_context, _progressListener);

            // Notification channels exist only from Android 8.0 (API 26) on, so older versions
            // skip this.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O) DfuServiceInitiator.CreateDfuNotificationChannel(_context);

            _initiator = new DfuServiceInitiator(device.Address);
            // Packet receipt notifications and the experimental buttonless switch to DFU mode in
            // Secure DFU are enabled for every update started from this instance.
            _initiator.SetPacketsReceiptNotificationsEnabled(true);
            _initiator.SetUnsafeExperimentalButtonlessServiceInSecureDfuEnabled(true);
            _dfuOperationTcs = new TaskCompletionSource<BLE.DFU.DfuState>();
        }

        /// <summary>
        /// Connected and connecting callbacks arrive here as None and are still raised and
        /// reported; each report pairs the new state with the last progress received.
        /// </summary>
        private void DfuStateChanged(object sender, DfuStateChange stateChange)
        {
            Log.Info("DfuStateChange" + stateChange.DfuState, _logData, "DfuStateChanged");
            DfuStateChange?.Invoke(this, TranslateDfuState(stateChange.DfuState));
            _dfuState = TranslateDfuState(stateChange.DfuState);

            _stateProgress?.Report(Tuple.Create(_dfuState, _dfuProgress));
            // DfuCompleted and DfuAborted resolve the task here with that state.
            if (_dfuState == BLE.DFU.DfuState.DfuCompleted || _dfuState == BLE.DFU.DfuState.DfuAborted)
                if (!_dfuOperationTcs.TrySetResult(_dfuState))
                    Log.Debug("Unable to set result", "DfuStateChanged");
        }

        /// <summary>
        /// Maps the listener's states to the public enum one to one by name, except DeviceConnected
        /// and DeviceConnecting, which both become None; an unmapped value throws inside the
        /// listener callback that raised it.
        /// </summary>
        private BLE.DFU.DfuState TranslateDfuState(DFU.Droid.DfuState dfuState)
        {
            switch (dfuState)
            {
                case DFU.Droid.DfuState.FirmwareValidating:
                    return BLE.DFU.DfuState.FirmwareValidating;

                case DFU.Droid.DfuState.ProcessStarting:
                    return BLE.DFU.DfuState.ProcessStarting;

                case DFU.Droid.DfuState.ProcessStarted:
                    return BLE.DFU.DfuState.ProcessStarted;

                case DFU.Droid.DfuState.EnablingDfuMode:
                    return BLE.DFU.DfuState.EnablingDfuMode;

                case DFU.Droid.DfuState.DeviceDisconnected:
                    return BLE.DFU.DfuState.DeviceDisconnected;

                case DFU.Droid.DfuState.DeviceDisconnecting:
                    return BLE.DFU.DfuState.DeviceDisconnecting;

                case DFU.Droid.DfuState.DfuAborted:
                    return BLE.DFU.DfuState.DfuAborted;

                case DFU.Droid.DfuState.DfuCompleted:
                    return BLE.DFU.DfuState.DfuCompleted;

                case DFU.Droid.DfuState.DeviceConnected:
                case DFU.Droid.DfuState.DeviceConnecting:
                    return BLE.DFU.DfuState.None;

                default:
                    throw new System.Exception("Unknown DFU state: " + dfuState);
            }
        }

        private void DfuProgressChanged(object sender, BLE.DFU.Droid.DfuProgress dfuProgress)
        {
            // Picks the firmware label sent with progress: NaN Module when _module is blank, the
            // piece after the first slash when there is one, otherwise _module whole. A resource
            // name such as app:raw/firmware gives firmware, while a/b/c keeps only b.
            var module = string.IsNullOrWhiteSpace(_module) ? "NaN Module" : _module.Contains("/")
                ? _module.Split('/')[1]
                : _module;
            _dfuProgress = new BLE.DFU.DfuProgress(dfuProgress.CurrentPart, dfuProgress.PartsTotal,
                dfuProgress.Percent,
                dfuProgress.Speed, dfuProgress.AvgSpeed, module);
            // The same object is reported with the current state and then raised as the
            // DfuProgress event.
            _stateProgress?.Report(Tuple.Create(_dfuState, _dfuProgress));
            DfuProgress?.Invoke(this, _dfuProgress);
        }

        /// <summary>
        /// Errors from one run accumulate: each key is added on the first error and later values
        /// are appended after a semicolon, so error ids 4 then 133 leave DfuErrorId as 4;133.
        /// Expects _logData to exist, which StartAsync or Start ensures.
        /// </summary>
        private void DfuFailed(object sender, DFU.Droid.DfuError dfuError)
        {
            if (!_logData.TryAdd("DfuError", dfuError.Message))
            {
                _logData["DfuError"] += ";" + dfuError.Message;
            }
            if (!_logData.TryAdd("DfuErrorId", dfuError.Error.ToString()))
            {
                _logData["DfuErrorId"] += ";" + dfuError.Error;
            }
            if (!_logData.TryAdd("DfuErrorType", dfuError.ErrorType.ToString()))
            {
                _logData["DfuErrorType"] += ";" + dfuError.ErrorType;
            }
            Log.Info("DfuFail", _logData, "DfuFailed");
            // The task faults with DfuException unless completion, abort or the timer already
            // settled it; the DfuError event is raised in both cases.
            if(!_dfuOperationTcs.TrySetException(new DFU.DfuException(dfuError.Message, _device, DFU.DfuOperationMode.FirmwareUpdate)))
                Log.Debug("Unable to set exception", "DfuFailed");
            else
                Log.Debug("_dfuOperationTcs resolved with completed", "DfuFailed");

            DfuError?.Invoke(this, new DfuErrorEvent(dfuError.Message,_device, DFU.DfuOperationMode.FirmwareUpdate));
        }

        /// <summary>
        /// Stores the reporter used by both handlers, chooses the zip source, builds the log data,
        /// starts DfuService and arms a five-minute timer; the returned task is the one created in
        /// the constructor.
        /// </summary>
        public Task<BLE.DFU.DfuState> StartAsync(DFU.DfuOperationMode dfuOperationMode, IProgress<Tuple<BLE.DFU.DfuState, BLE.DFU.DfuProgress>> stateProgress)
        {
            _stateProgress = stateProgress;

            // A blank path means the firmware comes from the Android resource id, and the module
            // name becomes that resource's full name in package:type/entry form.
            if (string.IsNullOrWhiteSpace(_zipFilePath))
            {
                _initiator.SetZip(_zipFileReference);
                _module = _context.Resources.GetResourceName(_zipFileReference);
            }
            else
            {
                _initiator.SetZip(_zipFilePath);
                _module = _zipFilePath;
            }
            _logData = new Dictionary<string, string>
            {
                {"DeviceId", _device.ID.ToString()},
                {"FW", _module},
                {"DeviceName", _device.DisplayName}
            };
            Log.Info("DfuStart", _logData, "StartAsync");
            // The controller returned here is what Pause, Resume and Dispose act on.
            _controller = _initiator.Start(_context, Class.FromType(typeof(DfuService)));

            //simulate a timeout if the completed state is not
            //achieved within the desired timeframe.
            Task.Delay(5 * 60 * 1000).ContinueWith(x =>
            {
                // The delay of 5 * 60 * 1000 ms is 300000 ms, five minutes after the start; it is
                // not cancelled when the update ends earlier, so this body runs after every
                // StartAsync.
                Log.Debug("_dfuOperationTcs.Task.Status: {0}", _dfuOperationTcs.Task.Status, "StartAsync");
                // Any status other than RanToCompletion, including a failed task, leads to
                // TrySetException, which leaves an already settled task as it is.
                if (_dfuOperationTcs.Task.Status != TaskStatus.RanToCompletion)
                {
                    _dfuOperationTcs.TrySetException(new System.Exception("Update Timed Out"));
                }
                else
                {
                    Log.Debug("_dfuProgress?.ProgressPercent: {0}", _dfuProgress?.ProgressPercent, "StartAsync");
                    // The task has already completed here, so TrySetResult leaves it as it is.
                    if (_dfuProgress?.ProgressPercent >= 100)
                    {
                        _dfuOperationTcs.TrySetResult(BLE.DFU.DfuState.DfuCompleted);
                    }
                }
            });
            // Awaiting callers get DfuCompleted or DfuAborted from state events, DfuException from
            // an error, or a plain Exception from the timer.
            return _dfuOperationTcs.Task;
        }

        public void Dispose()
        {
            // The listener is unregistered before the wrappers are disposed so no further callback
            // reaches these handlers; _controller is null when no start ran, which the
            // null-conditional call covers.
            DfuServiceListenerHelper.UnregisterProgressListener(_context, _progressListener);
            _progressListener?.Dispose();
            _initiator?.Dispose();
            _controller?.Dispose();
        }

        /// <summary>
        /// Both Resume and Pause need a prior Start or StartAsync, which sets _controller.
        /// </summary>
        public void Resume()
        {
            Log.Info("DfuResume", _logData, "Resume");
            _controller.Resume();
        }

        public void Pause()
        {
            Log.Info("DfuPause", _logData, "Pause");
            _controller.Pause();
        }

        /// <summary>
        /// Runs the same setup and launch as StartAsync without storing a progress reporter or
        /// arming the timer; callbacks still raise the events and settle the internal task, which
        /// this method does not return.
        /// </summary>
        public void Start(BLE.DFU.DfuOperationMode dfuOperationMode)
        {
            if (string.IsNullOrWhiteSpace(_zipFilePath))
            {
                _initiator.SetZip(_zipFileReference);
                _module = _context.Resources.GetResourceName(_zipFileReference);
            }
            else
            {
                _initiator.SetZip(_zipFilePath);
                _module = _zipFilePath;
            }
            _logData = new Dictionary<string, string>
            {
                {"DeviceId", _device.ID.ToString()},
                {"FW", _module},
                {"DeviceName", _device.DisplayName}
            };
            Log.Info("DfuStart", _logData, "Start");
            _controller = _initiator.Start(_context, Class.FromType(typeof(DfuService)));
        }
    }
}
