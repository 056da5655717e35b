// Stand-in for the firmware-update types of the maker's BLE library (Zalrevel.BLE.DFU), as 001 and
// the app's FirmwareUpgrader use them.
using System;
using System.Threading.Tasks;

namespace Zalrevel.BLE.DFU
{
    public enum DfuOperationMode { Bootloader, FirmwareUpdate }

    public enum DfuState
    {
        None,
        FirmwareValidating,
        ProcessStarting,
        ProcessStarted,
        EnablingDfuMode,
        DeviceDisconnected,
        DeviceDisconnecting,
        DfuAborted,
        DfuCompleted
    }

    public class DfuProgress
    {
        public DfuProgress(int currentPart, int partsTotal, int progressPercent, float speed, float avgSpeed, string module)
        {
            CurrentPart = currentPart;
            PartsTotal = partsTotal;
            ProgressPercent = progressPercent;
            Speed = speed;
            AvgSpeed = avgSpeed;
            Module = module;
        }

        public int CurrentPart { get; }
        public int PartsTotal { get; }
        public int ProgressPercent { get; }
        public float Speed { get; }
        public float AvgSpeed { get; }
        public string Module { get; }
    }

    public class DfuErrorEvent : EventArgs
    {
        public DfuErrorEvent(string error, IDevice device, DfuOperationMode mode) => (Error, Device, Mode) = (error, device, mode);
        public string Error { get; }
        public IDevice Device { get; }
        public DfuOperationMode Mode { get; }
    }

    public class DfuException : Exception
    {
        public DfuException(string message, IDevice device, DfuOperationMode mode) : base(message) => (Device, Mode) = (device, mode);
        public IDevice Device { get; }
        public DfuOperationMode Mode { get; }
    }

    public interface INordicDfu : IDisposable
    {
        event EventHandler<DfuProgress> DfuProgress;
        event EventHandler<DfuErrorEvent> DfuError;
        event EventHandler<DfuState> DfuStateChange;
        void Start(DfuOperationMode dfuOperationMode);
        Task<DfuState> StartAsync(DfuOperationMode dfuOperationMode, IProgress<Tuple<DfuState, DfuProgress>> stateProgress);
        void Pause();
        void Resume();
    }
}
