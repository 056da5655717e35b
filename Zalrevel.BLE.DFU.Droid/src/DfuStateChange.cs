/*
 * Carries one state change from the listener to NordicDfu with its device address, and defines the
 * ten states that can be reported.
 */
namespace Zalrevel.BLE.DFU.Droid
{
    internal class DfuStateChange
    {
        private readonly string _deviceAddress;

        public DfuStateChange(DfuState dfuState, string deviceAddress)
        {
            DfuState = dfuState;
            _deviceAddress = deviceAddress;
        }

        public DfuState DfuState { get; }
    }

    /// <summary>
    /// NordicDfu matches these by name in a switch; a member added here without a case there makes
    /// translation throw.
    /// </summary>
    internal enum DfuState
    {
        FirmwareValidating,
        ProcessStarting,
        ProcessStarted,
        EnablingDfuMode,
        DeviceDisconnected,
        DeviceDisconnecting,
        DfuAborted,
        DfuCompleted,
        DeviceConnected,
        DeviceConnecting
    }
}
