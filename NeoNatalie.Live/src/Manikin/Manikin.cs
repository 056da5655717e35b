/*
 * Wraps one BLE manikin device: it connects, reads the firmware version, picks the matching
 * characteristic IDs, subscribes to notifications and turns incoming notifications into typed .NET
 * events. Callers must run ConnectAndSubscribeToDataAsync first, because it fills _bleConstants
 * and the characteristic fields that every write and the notification handler depend on.
 * InitializeLevels then sets the patient case. Commands go out as one or two bytes on the command
 * characteristic. Replies arrive on the events characteristic, whose first byte names the response
 * and routes it through ProcessEvent. Session results come in two packets, requested one after the
 * other and joined once both have arrived.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Zalrevel.BLE;
using Zalrevel.BLE.Authentication;
using NeoNatalie.Live.Manikin.Models;
using NewbornTraining.Common;
using NewbornTraining.Common.Models.BusinessLogic;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using BleConstants = Zalrevel.BLE.BleConstants;

namespace NeoNatalie.Live.Manikin
{
    public class Manikin : IDisposable
    {
        private ICharacteristic _commandCharacteristic;
        /// <summary>
        /// Holds the first session result packet between the FirstSessionResult and
        /// SecondSessionResult responses; it is null when no first part is pending.
        /// </summary>
        private byte[] _firstResultPackage;
        private ICharacteristic _heartRateCharacteristic;
        private ICharacteristic _lungComplianceCharacteristic;
        private ICharacteristic _ventilationPressureCharacteristic;
        private ICharacteristic _ventilationVolumeCharacteristic;
        private ICharacteristic _eventsCharacteristic;
        /// <summary>
        /// Characteristic IDs and capability flags chosen for the connected firmware; unset until
        /// ConnectAndSubscribeToDataAsync reaches that step.
        /// </summary>
        private BLEConstants _bleConstants;

        public Manikin(IDevice device) => Device = device;

        public event EventHandler StudentStartedVentilating;
        public event EventHandler<ManikinAirwayStatus> AirwayStatusReceived;
        public event EventHandler<int> HeartRateReceived;
        public event EventHandler<byte[]> VentilationPressureWavesReceived;
        public event EventHandler<byte[]> VentilationVolumeWavesReceived;
        public event EventHandler SessionStopped;
        public event EventHandler<ManikinSessionSummary> SessionResultReceived;
        public event EventHandler<string> Disconnected;

        /// <summary>
        /// Set during connect from the firmware version and passed into each ManikinSessionSummary,
        /// where it decides whether the timeout byte is read.
        /// </summary>
        public bool HasSessionTimeout { get; set; }

        public IDevice Device { get; private set; }
        public Version Firmware { get; private set; }
        public bool HasOldFirmWare { get; private set; }
        public int VentilationPressureSampleInterval { get; private set; }

        /// <summary>
        /// Runs the whole connection sequence and reports success as a bool. Any exception along
        /// the way is logged and returns false, and steps already completed, such as attached
        /// handlers, stay in place until Disconnect or Dispose.
        /// </summary>
        public async Task<bool> ConnectAndSubscribeToDataAsync()
        {
            try
            {
                // The adapter returns the connected device instance, which replaces the one passed
                // to the constructor.
                Device = await Device.Adapter.ConnectToDeviceAsync(Device);

                Log.Debug("Connected to NeoNatalie", nameof(ConnectAndSubscribeToDataAsync));

                // This is an adapter-wide event, filtered to this device in
                // Adapter_DeviceDisconnected.
                Device.Adapter.DeviceDisconnected += Adapter_DeviceDisconnected;

                Log.Debug("Subscribed to disconnect events", nameof(ConnectAndSubscribeToDataAsync));

                Firmware = Device.ManufacturerData.FirmwareVersion;

                // When the manufacturer data carries no version, it falls back to reading the
                // firmware revision string over GATT.
                if (Firmware == null) Firmware = await ReadFirmwareAsync();

                VentilationPressureSampleInterval = Timing.GetSampleIntervalByFirmwareVersion(Firmware);
                // Firmware at or below the last version with 10 ms between samples counts as old,
                // and old firmware gets no volume notifications further down.
                HasOldFirmWare = Firmware <= NewbornTrainingConstants.LastVersionWith10MillisecondsBetweenSamples;
                HasSessionTimeout = Firmware >= BLEConstants.FirstVersionWithTimeoutStatus;

                Log.Debug("Read firmware", nameof(ConnectAndSubscribeToDataAsync));

                // Must be built before the CharacteristicChanged handler is attached, because the
                // handler compares incoming IDs against these constants.
                _bleConstants = new BLEConstants(Firmware);

                Device.CharacteristicChanged += _device_CharacteristicChanged;

                if (_bleConstants.RequiresAuthentication)
                {
                    var authenticationDevice = new AuthenticationDevice(Device);
                    await authenticationDevice.AuthenticateAsync();
                }

                // Pause placed between successive BLE operations: 300 ms on Android, 50 ms on
                // other platforms.
                var bleDelay = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android ? 300 : 50;
                await Task.Delay(bleDelay);

                var service = await Device.GetServiceAsync(_bleConstants.NeoNataliePlusService);

                Log.Debug("Found service", nameof(ConnectAndSubscribeToDataAsync));

                _commandCharacteristic = await service.GetCharacteristicAsync(_bleConstants.CommandsCharacteristic);

                _heartRateCharacteristic = await service.GetCharacteristicAsync(_bleConstants.HeartRateCharacteristic);

                _lungComplianceCharacteristic =
                    await service.GetCharacteristicAsync(_bleConstants.LungComplianceCharacteristic);

                _ventilationPressureCharacteristic =
                    await service.GetCharacteristicAsync(_bleConstants.VentilationPressureCharacteristic);

                _ventilationVolumeCharacteristic =
                    await service.GetCharacteristicAsync(_bleConstants.VentilationVolumeCharacteristic);

                _eventsCharacteristic = await service.GetCharacteristicAsync(_bleConstants.EventsCharacteristic);

                Log.Debug("Found event data characteristic", nameof(ConnectAndSubscribeToDataAsync));

                await Task.Delay(bleDelay);

                // Only events, pressure and, on newer firmware, volume are subscribed; the heart
                // rate and lung compliance characteristics are only written to.
                await _eventsCharacteristic.StartUpdatesAsync();
                await Task.Delay(bleDelay);

                await _ventilationPressureCharacteristic.StartUpdatesAsync();

                if (!HasOldFirmWare)
                {
                    await Task.Delay(bleDelay);
                    await _ventilationVolumeCharacteristic.StartUpdatesAsync();
                }

                Log.Debug("Subscribed to events and ventilation characteristics", nameof(ConnectAndSubscribeToDataAsync));
            }
            catch (Exception exception)
            {
                Log.Error("Failed connecting to NeoNatalie", exception, "connect");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The adapter raises this for any device, so only a matching ID is forwarded, with the
        /// adapter's error message as the event argument.
        /// </summary>
        private void Adapter_DeviceDisconnected(object sender, DeviceConnectionEventArgs e)
        {
            if (e.Device.ID == Device.ID)
            {
                Disconnected?.Invoke(this, e.ErrorMessage);
            }
        }

        /// <summary>
        /// Sets the patient case, then requests the airway status; the reply comes back later on
        /// the events characteristic and surfaces as AirwayStatusReceived. It needs a completed
        /// connection, since it writes through the stored characteristics.
        /// </summary>
        public async Task InitializeLevels(Challenge challenge)
        {
            await SetPatientCaseCommand(challenge);

            Log.Debug("Manikin initialized", nameof(InitializeLevels));

            await WriteCommand(BLEConstants.Communication.ManikinCommand.GetAirwayStatus);

            Log.Debug("Asked for initial airway status", nameof(InitializeLevels));
        }

        private async Task SetPatientCaseCommand(Challenge challenge)
        {
            // Newer firmware takes the case as a single two-byte command, while older firmware
            // needs heart rate mode and lung compliance written to their own characteristics.
            if (Firmware >= BLEConstants.FirstVersionWithPatientCaseSelection)
            {
                var manikinPatientCase = GetManikinPatientCase(challenge.ActualPatientCase);

                await _commandCharacteristic.WriteAsync(new[]
                {
                    (byte) BLEConstants.Communication.ManikinCommand.SelectPatientCase, (byte) manikinPatientCase
                });
            }
            else
            {
                var heartRateMode = challenge.HeartRateMode;

                // Older firmware has no case selection, so the stiff-lungs case forces the fixed
                // 160 heart rate mode in place of the challenge's own mode.
                if (challenge.ActualPatientCase == PatientCase.StiffLungs)
                    heartRateMode = HeartRateMode.FixedHeartRate160;

                await _heartRateCharacteristic.WriteAsync(new byte[] {(byte) heartRateMode});
                await _lungComplianceCharacteristic.WriteAsync(new[] {(byte) challenge.LungComplianceMode});
            }
        }

        /// <summary>
        /// Maps the four app patient cases one-to-one onto Case1 to Case4. Any other value throws
        /// ArgumentOutOfRangeException, which surfaces from InitializeLevels.
        /// </summary>
        private BLEConstants.Communication.ManikinPatientCase GetManikinPatientCase(PatientCase patientCase)
        {
            switch (patientCase)
            {
                case PatientCase.Normal:
                    return BLEConstants.Communication.ManikinPatientCase.Case1;
                case PatientCase.LowHeartRate:
                    return BLEConstants.Communication.ManikinPatientCase.Case2;
                case PatientCase.StiffLungs:
                    return BLEConstants.Communication.ManikinPatientCase.Case3;
                case PatientCase.LowHeartRateAndStiffLungs:
                    return BLEConstants.Communication.ManikinPatientCase.Case4;
                default:
                    throw new ArgumentOutOfRangeException(nameof(patientCase), patientCase, null);
            }
        }

        /// <summary>
        /// A single-byte command holding just the command code.
        /// </summary>
        private Task WriteCommand(BLEConstants.Communication.ManikinCommand manikinCommand)
        {
            return _commandCharacteristic.WriteAsync(new[] {(byte) manikinCommand});
        }

        /// <summary>
        /// The parameter byte follows the command byte.
        /// </summary>
        private Task WriteCommand(BLEConstants.Communication.ManikinCommand manikinCommand, byte parameter)
        {
            return _commandCharacteristic.WriteAsync(new[] {(byte) manikinCommand, parameter});
        }

        public Task OpenOrCloseAirValve(bool doOpen)
        {
            var command = doOpen
                ? BLEConstants.Communication.ManikinCommand.OpenAirway
                : BLEConstants.Communication.ManikinCommand.CloseAirway;

            return WriteCommand(command);
        }

        /// <summary>
        /// Sends the ventilation effect toggle with the Disable parameter; UndoKillBaby sends the
        /// same command with Enable.
        /// </summary>
        public Task KillBaby()
        {
            return WriteCommand(BLEConstants.Communication.ManikinCommand.VentilationEffectToggle, (byte) BLEConstants.Communication.VentilationEffectCommand.Disable);
        }

        public Task UndoKillBaby()
        {
            return WriteCommand(BLEConstants.Communication.ManikinCommand.VentilationEffectToggle, (byte) BLEConstants.Communication.VentilationEffectCommand.Enable);
        }

        /// <summary>
        /// Routes notifications by characteristic ID: event packets go through ProcessEvent, and
        /// pressure and volume bytes pass unchanged to their events. Notifications with a null
        /// value and those from other characteristics are ignored.
        /// </summary>
        private void _device_CharacteristicChanged(object sender, CharacteristicReadEventArgs e)
        {
            if (e.Characteristic.Value == null) return;

            var characteristicID = e.Characteristic.ID;

            if (characteristicID == _bleConstants.EventsCharacteristic)
            {
                var data = e.Characteristic.Value;

                // The first byte of every events packet identifies the response type, and the
                // whole packet, including this byte, is passed on.
                var eventType = (BLEConstants.Communication.ManikinResponse) data[0];

                Log.Debug($"Received event: {eventType}", nameof(_device_CharacteristicChanged));

                ProcessEvent(eventType, data);
            }
            else if (characteristicID == _bleConstants.VentilationPressureCharacteristic)
            {
                Log.Debug("Received ventilation pressure samples", nameof(_device_CharacteristicChanged));

                VentilationPressureWavesReceived?.Invoke(this, e.Characteristic.Value);
            }
            else if (characteristicID == _bleConstants.VentilationVolumeCharacteristic)
            {
                Log.Debug("Received ventilation volume samples", nameof(_device_CharacteristicChanged));

                VentilationVolumeWavesReceived?.Invoke(this, e.Characteristic.Value);
            }
        }

        /// <summary>
        /// Drives the two-step session result exchange. SessionStop triggers a request for part
        /// one, part one is stored and triggers a request for part two, and part two is combined
        /// with the stored part into a summary. Response types not listed are ignored.
        /// </summary>
        private void ProcessEvent(BLEConstants.Communication.ManikinResponse eventType, byte[] data)
        {
            switch (eventType)
            {
                case BLEConstants.Communication.ManikinResponse.SessionStart:
                    StudentStartedVentilating?.Invoke(this, null);
                    break;
                case BLEConstants.Communication.ManikinResponse.SessionStop:
                    SessionStopped?.Invoke(this, null);
                    // The request is not awaited inside the notification handler;
                    // SafeFireAndForget lets the write complete in the background.
                    WriteCommand(BLEConstants.Communication.ManikinCommand.GetSessionResultPartOne)
                        .SafeFireAndForget();
                    break;
                case BLEConstants.Communication.ManikinResponse.FirstSessionResult:
                    _firstResultPackage = data;
                    WriteCommand(BLEConstants.Communication.ManikinCommand.GetSessionResultPartTwo)
                        .SafeFireAndForget();
                    break;
                case BLEConstants.Communication.ManikinResponse.SecondSessionResult:
                    // A second part with no stored first part is logged and dropped without
                    // raising SessionResultReceived.
                    if (_firstResultPackage == null)
                    {
                        Log.Error("manikin_response_out_of_order", null, "MROU01");
                        break;
                    }

                    SessionResultReceived?.Invoke(this,
                        new ManikinSessionSummary(_firstResultPackage, data, HasSessionTimeout));
                    // Cleared so that a later second part cannot be paired with this session's
                    // first part.
                    _firstResultPackage = null;
                    break;
                case BLEConstants.Communication.ManikinResponse.HeartRate:
                    // The heart rate is the unsigned 16-bit value at bytes 1 and 2, read by
                    // BitConverter in the platform's byte order.
                    HeartRateReceived?.Invoke(this, BitConverter.ToUInt16(data, 1));
                    break;
                case BLEConstants.Communication.ManikinResponse.AirwayStatus:
                    AirwayStatusReceived?.Invoke(this, new ManikinAirwayStatus(data));
                    break;
            }
        }

        public Task ForceEndSession()
        {
            return WriteCommand(BLEConstants.Communication.ManikinCommand.EndSession);
        }

        public Task ForceBabyToStopCryingAsync()
        {
            return WriteCommand(BLEConstants.Communication.ManikinCommand.EndCrying);
        }

        /// <summary>
        /// Reads the standard Device Information firmware revision string and turns each byte into
        /// a char. The text must parse as a Version (for example "2.1.0"); otherwise the Version
        /// constructor throws and the connect attempt returns false.
        /// </summary>
        private async Task<Version> ReadFirmwareAsync()
        {
            var firmwareCharacteristic = await (await Device.GetServiceAsync(BleConstants.Service.DeviceInformation))
                .GetCharacteristicAsync(BleConstants.Characteristic.DeviceInformation.FirmwareRevisionString);

            var data = await firmwareCharacteristic.StartReadAsync();
            string value = data.Characteristic.Value.Aggregate(string.Empty,
                (current, b) => current + (char) b);

            return new Version(value);
        }

        /// <summary>
        /// Handlers are detached before disconnecting, so a deliberate disconnect does not raise
        /// Disconnected.
        /// </summary>
        public void Disconnect()
        {
            DetachEventHandlers();

            Device?.Adapter?.DisconnectDevice(Device);
        }

        private void DetachEventHandlers()
        {
            if (Device != null)
            {
                Device.CharacteristicChanged -= _device_CharacteristicChanged;

                if (Device.Adapter != null)
                    Device.Adapter.DeviceDisconnected -= Adapter_DeviceDisconnected;
            }
        }

        /// <summary>
        /// Only detaches handlers and does not disconnect the device; call Disconnect for that.
        /// </summary>
        public void Dispose()
        {
            Log.Debug("Disposing Manikin", nameof(Dispose));

            DetachEventHandlers();

            // After explicit disposal, the finalizer's detach is no longer needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Fallback detach for when Dispose was never called.
        /// </summary>
        ~Manikin()
        {
            DetachEventHandlers();
        }
    }
}
