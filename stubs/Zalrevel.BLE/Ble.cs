// Stand-in for the maker's BLE library Zalrevel.BLE (not rebuilt): the adapter, device, service and
// characteristic surface that NeoNatalie.Live and the firmware update call, and its Log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Zalrevel.BLE
{
    public enum DeviceState { Disconnected, Connecting, Connected }

    public interface IAdapter
    {
        event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        event EventHandler<DeviceConnectionEventArgs> DeviceDisconnected;
        void StartScanningForDevices();
        void StopScanningForDevices();
        Task<IDevice> ConnectToDeviceAsync(IDevice device);
        void DisconnectDevice(IDevice device);
    }

    public interface IDevice
    {
        event EventHandler<CharacteristicReadEventArgs> CharacteristicChanged;
        Guid ID { get; }
        string Address { get; }
        string DisplayName { get; }
        int Rssi { get; }
        DeviceState State { get; }
        IAdapter Adapter { get; }
        ManufacturerData ManufacturerData { get; }
        Task<IService> GetServiceAsync(Guid id);
    }

    public interface IService
    {
        Guid ID { get; }
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        Guid ID { get; }
        byte[] Value { get; }
        Task StartUpdatesAsync();
        Task<bool> WriteAsync(byte[] data);
        Task<CharacteristicReadEventArgs> StartReadAsync();
    }

    public class ManufacturerData
    {
        public Version FirmwareVersion { get; set; }
        public BleConstants.DeviceStatus DeviceStatus { get; set; }
        public BleConstants.DeviceType DeviceType { get; set; }
    }

    public class DeviceDiscoveredEventArgs : EventArgs
    {
        public DeviceDiscoveredEventArgs(IDevice device) => Device = device;
        public IDevice Device { get; }
    }

    public class DeviceConnectionEventArgs : EventArgs
    {
        public DeviceConnectionEventArgs(IDevice device, string errorMessage = null) => (Device, ErrorMessage) = (device, errorMessage);
        public IDevice Device { get; }
        public string ErrorMessage { get; }
    }

    public class CharacteristicReadEventArgs : EventArgs
    {
        public CharacteristicReadEventArgs(ICharacteristic characteristic) => Characteristic = characteristic;
        public ICharacteristic Characteristic { get; }
    }

    public static class BleConstants
    {
        public enum DeviceType { Unknown, NeonatalManikin }

        public enum DeviceStatus { Ready, InSession, Updating }

        public static class Service
        {
            public static readonly Guid DeviceInformation = new Guid("0000180A-0000-1000-8000-00805F9B34FB");
        }

        public static class Characteristic
        {
            public static class DeviceInformation
            {
                public static readonly Guid FirmwareRevisionString = new Guid("00002A26-0000-1000-8000-00805F9B34FB");
            }
        }
    }

    public interface ILogger
    {
        void Error(string text, Exception ex, string errorId, IDictionary<string, string> properties = null);
        void Info(string eventId, IDictionary<string, string> dict = null, string name = null);
    }

    /// <summary>
    /// Debug lines go to the trace log; Info and Error go to the logger the app hands in.
    /// </summary>
    public static class Log
    {
        public static ILogger Logger { get; set; }

        public static void Debug(string message, string caller = null) => Trace.WriteLine($"{caller}: {message}");
        public static void Debug(string format, object argument, string caller) => Debug(string.Format(format, argument), caller);
        public static void Info(string eventId, IDictionary<string, string> properties = null, string caller = null) => Logger?.Info(eventId, properties, caller);
        public static void Error(string text, Exception exception, string errorId, IDictionary<string, string> properties = null)
            => Logger?.Error(text, exception, errorId, properties);
    }
}

namespace Zalrevel.BLE.Authentication
{
    /// <summary>
    /// The maker's pairing handshake is not rebuilt: the simulated manikins accept every link.
    /// </summary>
    public class AuthenticationDevice
    {
        private readonly IDevice _device;
        public AuthenticationDevice(IDevice device) => _device = device;
        public Task AuthenticateAsync() => _device.State == DeviceState.Connected
            ? Task.CompletedTask
            : Task.FromException(new InvalidOperationException("Not connected"));
    }
}
