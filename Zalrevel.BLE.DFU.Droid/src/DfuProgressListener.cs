/*
 * Adapts the Android DFU library's progress callbacks into three .NET events: state changes,
 * progress updates and failures. Each override first calls the base adapter, then raises its event
 * with a new object built from the callback arguments, and only then writes a debug line, so a
 * handler that throws skips that log line. Each state callback maps to exactly one DfuState member
 * and carries the device address. Events are raised with null-conditional invocation, so a
 * callback with no subscribers is only logged.
 */
using System;

using Zalrevel.Dfu.Droid;

namespace Zalrevel.BLE.DFU.Droid
{
    /// <summary>
    /// NordicDfu registers an instance with DfuServiceListenerHelper and subscribes to all three
    /// events; the class keeps no state of its own between callbacks.
    /// </summary>
    internal class DfuProgressListener : DfuProgressListenerAdapter
    {
        public event EventHandler<DfuProgress> DfuProgressChanged;
        public event EventHandler<DfuError> DfuFailed;
        /// <summary>
        /// Raised for all ten DfuState members, including DeviceConnecting and DeviceConnected,
        /// which NordicDfu turns into None.
        /// </summary>
        public event EventHandler<DfuStateChange> DfuStateChanged;

        /// <summary>
        /// Each Log.Debug call passes the message with the device address first and the callback
        /// name second.
        /// </summary>
        public override void OnFirmwareValidating(string deviceAddress)
        {
            base.OnFirmwareValidating(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.FirmwareValidating, deviceAddress));
            Log.Debug("DfuProgressListener: OnFirmwareValidating:" + deviceAddress, "OnFirmwareValidating");
        }

        public override void OnDfuProcessStarting(string deviceAddress)
        {
            base.OnDfuProcessStarting(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.ProcessStarting, deviceAddress));
            Log.Debug("DfuProgressListener: OnDfuProcessStarting:" + deviceAddress, "OnDfuProcessStarting");
        }

        public override void OnDfuProcessStarted(string deviceAddress)
        {
            base.OnDfuProcessStarted(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.ProcessStarted, deviceAddress));
            Log.Debug("DfuProgressListener: OnDfuProcessStarted:" + deviceAddress, "OnDfuProcessStarted");
        }

        public override void OnEnablingDfuMode(string deviceAddress)
        {
            base.OnEnablingDfuMode(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.EnablingDfuMode, deviceAddress));
            Log.Debug("DfuProgressListener: OnEnablingDfuMode:" + deviceAddress, "OnEnablingDfuMode");
        }

        /// <summary>
        /// Only this path raises DfuFailed; the error code and type pass through unchanged and are
        /// also logged joined by " : ", so error 133 of type 1 with message m for address X logs
        /// "OnError:X : 133 : 1 : m".
        /// </summary>
        public override void OnError(string deviceAddress, int error, int errorType, string message)
        {
            base.OnError(deviceAddress, error, errorType, message);
            DfuFailed?.Invoke(this, new DfuError(deviceAddress, error, errorType, message));
            Log.Debug("DfuProgressListener: OnError:" + deviceAddress + " : " + error + " : " + errorType + " : " + message, "OnError");
        }

        public override void OnDeviceDisconnected(string deviceAddress)
        {
            base.OnDeviceDisconnected(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.DeviceDisconnected, deviceAddress));
            Log.Debug("DfuProgressListener: OnDeviceDisconnected:" + deviceAddress, "OnDeviceDisconnected");
        }

        public override void OnDeviceDisconnecting(string deviceAddress)
        {
            base.OnDeviceDisconnecting(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.DeviceDisconnecting, deviceAddress));
            Log.Debug("DfuProgressListener: OnDeviceDisconnecting:" + deviceAddress, "OnDeviceDisconnecting");
        }

        /// <summary>
        /// Aborted and completed are the two states NordicDfu uses to settle its pending task.
        /// </summary>
        public override void OnDfuAborted(string deviceAddress)
        {
            base.OnDfuAborted(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.DfuAborted, deviceAddress));
            Log.Debug("DfuProgressListener: OnDfuAborted:" + deviceAddress, "OnDfuAborted");
        }

        public override void OnDfuCompleted(string deviceAddress)
        {
            base.OnDfuCompleted(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.DfuCompleted, deviceAddress));
            Log.Debug("DfuProgressListener: OnDfuCompleted:" + deviceAddress, "OnDfuCompleted");
        }

        /// <summary>
        /// Connection callbacks still raise DfuStateChanged even though NordicDfu reports them as
        /// None.
        /// </summary>
        public override void OnDeviceConnected(string deviceAddress)
        {
            base.OnDeviceConnected(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.DeviceConnected, deviceAddress));
            Log.Debug("DfuProgressListener: OnDeviceConnected:" + deviceAddress, "OnDeviceConnected");
        }

        public override void OnDeviceConnecting(string deviceAddress)
        {
            base.OnDeviceConnecting(deviceAddress);
            DfuStateChanged?.Invoke(this, new DfuStateChange(DfuState.DeviceConnecting, deviceAddress));
            Log.Debug("DfuProgressListener: OnDeviceConnecting:" + deviceAddress, "OnDeviceConnecting");
        }

        /// <summary>
        /// Progress values are forwarded unchanged; NordicDfu adds the firmware label when it
        /// builds its public progress type.
        /// </summary>
        public override void OnProgressChanged(string deviceAddress, int percent, float speed, float avgSpeed, int currentPart, int partsTotal)
        {
            base.OnProgressChanged(deviceAddress, percent, speed, avgSpeed, currentPart, partsTotal);
            DfuProgressChanged?.Invoke(this, new DfuProgress(deviceAddress, percent, speed, avgSpeed, currentPart, partsTotal));
            Log.Debug("DfuProgressListener: OnProgressChanged:" + deviceAddress + " : " + percent + " : " + speed + " : " + avgSpeed + " : " + currentPart + " : " + partsTotal, "OnProgressChanged");
        }
    }
}
