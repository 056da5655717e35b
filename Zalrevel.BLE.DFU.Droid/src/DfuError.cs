/*
 * Holds one failure report from the update library, as passed to the listener's OnError: device
 * address, numeric error code, error type and message.
 */
namespace Zalrevel.BLE.DFU.Droid
{
    class DfuError
    {
        public DfuError(string deviceAddress, int error, int errorType, string message)
        {
            DeviceAddress = deviceAddress;
            Error = error;
            ErrorType = errorType;
            Message = message;
        }

        public string Message { get; set; }

        public int ErrorType { get; set; }

        public int Error { get; set; }
        public string DeviceAddress { set; private get; }
    }
}
