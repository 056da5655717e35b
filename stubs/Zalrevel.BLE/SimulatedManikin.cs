// Stand-in for the manikin itself (part of the Zalrevel.BLE stand-in): a simulated newborn manikin
// that advertises, answers the app's command bytes, notifies events, pressure and volume, and
// computes its two session result packets from the breaths it was given. The host and tests drive
// it: breaths, head tilt, heart rate, stop, range.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Zalrevel.BLE.Simulation
{
    public class SimulatedManikin : IDevice
    {
        // Command bytes, events and layouts the app's Manikin speaks (its BLEConstants and models).
        private const byte GetResultPartOne = 1, GetResultPartTwo = 2, EndCrying = 3, EndSession = 4, CloseAirway = 5,
            OpenAirway = 6, GetAirwayStatus = 7, SelectPatientCase = 9;
        private const byte SessionStartEvent = 1, SessionStopEvent = 2, FirstResultEvent = 3, SecondResultEvent = 4,
            HeartRateEvent = 5, AirwayStatusEvent = 6;
        private const int LowPressure = 20, HighPressure = 40, OpeningBreaths = 10, SampleIntervalMs = 20;

        private readonly Dictionary<Guid, SimulatedCharacteristic> _characteristics = new Dictionary<Guid, SimulatedCharacteristic>();
        private readonly List<(int Pressure, int IntervalMs, bool HeadTilted)> _breaths = new List<(int, int, bool)>();
        private Guid _serviceId, _commands, _events, _pressure, _volume;
        private DateTime? _sessionStart;
        private byte[] _firstResult, _secondResult;
        private bool _headTilted;
        private bool _airwayOpen;
        private List<byte> _firmwareImage;

        /// <summary>Real milliseconds per simulated millisecond; tests make time run faster.</summary>
        public static double TimeScale { get; set; } = 1;

        public SimulatedManikin(string name, string address, Version firmware, int signalStrength)
        {
            (DisplayName, Address, SignalStrength, Rssi) = (name, address, signalStrength, signalStrength);
            Firmware = firmware;
            ByAddress[address] = this;
        }

        private static readonly ConcurrentDictionary<string, SimulatedManikin> ByAddress = new ConcurrentDictionary<string, SimulatedManikin>();

        /// <summary>The manikin last made with this address, as a radio finds a device by its address (the DFU service does).</summary>
        public static SimulatedManikin AtAddress(string address) => ByAddress.TryGetValue(address, out var manikin) ? manikin : null;

        public event EventHandler<CharacteristicReadEventArgs> CharacteristicChanged;

        public Guid ID { get; } = Guid.NewGuid();
        public string Address { get; }
        public string DisplayName { get; }
        public int SignalStrength { get; set; }
        public int Rssi { get; internal set; }
        public DeviceState State { get; internal set; }
        public IAdapter Adapter { get; internal set; }
        public bool InRange { get; private set; } = true;
        public int HeartRate { get; private set; } = 120;
        public byte PatientCase { get; private set; }
        public bool IsCrying { get; private set; }
        public bool SessionRunning => _sessionStart != null;

        public Version Firmware
        {
            get => ManufacturerData.FirmwareVersion;
            private set
            {
                ManufacturerData = new ManufacturerData { FirmwareVersion = value, DeviceType = BleConstants.DeviceType.NeonatalManikin };
                var suffix = value >= new Version(0, 3, 2, 3) ? "-bf01-11e7-abc4-cec278b6b50a" : "-0000-1000-8000-00805F9B34FB";
                Guid Id(string shortId) => new Guid("0000" + shortId + suffix);
                (_serviceId, _commands, _events, _pressure, _volume) = (Id("2050"), Id("2004"), Id("2003"), Id("2002"), Id("2005"));
                _characteristics.Clear();
                foreach (var id in new[] { _commands, _events, _pressure, _volume, Id("2010"), Id("2011") })
                    _characteristics[id] = new SimulatedCharacteristic(this, id, null);
                var revision = BleConstants.Characteristic.DeviceInformation.FirmwareRevisionString;
                _characteristics[revision] = new SimulatedCharacteristic(this, revision, Encoding.ASCII.GetBytes(value.ToString()));
            }
        }

        public ManufacturerData ManufacturerData { get; private set; }

        private SimulatedAdapter SimulatedAdapter => (SimulatedAdapter)Adapter;

        public Task<IService> GetServiceAsync(Guid id)
        {
            if (State != DeviceState.Connected) return Task.FromException<IService>(new InvalidOperationException("Not connected"));
            if (id != _serviceId && id != BleConstants.Service.DeviceInformation) return Task.FromResult<IService>(null);
            return Task.FromResult<IService>(new SimulatedService(id, this));
        }

        internal ICharacteristic GetCharacteristic(Guid id) => _characteristics.TryGetValue(id, out var c) ? c : null;

        // ---- what the manikin does when a trainee uses it ----

        /// <summary>
        /// Gives breaths one after another, each followed by its interval; the first breath of a
        /// session starts it.
        /// </summary>
        public async Task Ventilate(int breaths, int pressure, int intervalMs)
        {
            for (var i = 0; i < breaths && InRange; i++)
            {
                if (_sessionStart == null)
                {
                    _breaths.Clear();
                    _sessionStart = DateTime.UtcNow;
                    NotifyEvent(SessionStartEvent);
                }
                _breaths.Add((pressure, intervalMs, _headTilted));
                var samples = intervalMs / SampleIntervalMs;
                var inspiration = samples / 2;
                // One byte per 20 ms sample, in half cmH2O, sent 20 samples a packet as BLE does.
                var pressures = Enumerable.Range(0, samples).Select(s => (byte)(s < inspiration ? Math.Min(255, 2 * pressure) : 0)).ToArray();
                var volumes = Enumerable.Range(0, samples).Select(s => (byte)(s < inspiration ? Math.Min(255, pressure * 4 * s / Math.Max(1, inspiration)) : 0)).ToArray();
                for (var offset = 0; offset < samples; offset += 20)
                {
                    Notify(_pressure, pressures.Skip(offset).Take(20).ToArray());
                    Notify(_volume, volumes.Skip(offset).Take(20).ToArray());
                }
                NotifyHeartRate();
                await Task.Delay(TimeSpan.FromMilliseconds(intervalMs * TimeScale));
            }
        }

        public void TiltHead(bool tilted)
        {
            _headTilted = tilted;
            NotifyAirwayStatus();
        }

        public void SetHeartRate(int beatsPerMinute)
        {
            HeartRate = beatsPerMinute;
            NotifyHeartRate();
        }

        /// <summary>The manikin ends its session by itself, as it does when the trainee stops.</summary>
        public void Stop()
        {
            if (_sessionStart == null) return;
            ComputeResults((DateTime.UtcNow - _sessionStart.Value).TotalMilliseconds / TimeScale);
            _sessionStart = null;
            IsCrying = true;
            NotifyEvent(SessionStopEvent);
        }

        public void GoOutOfRange()
        {
            InRange = false;
            SimulatedAdapter?.Drop(this, "Connection lost: device out of range");
        }

        public void ComeBackInRange() => InRange = true;

        // ---- the manikin's side of the protocol ----

        internal void OnWrite(Guid characteristic, byte[] data)
        {
            if (characteristic != _commands || data.Length == 0) return;
            switch (data[0])
            {
                case SelectPatientCase:
                    PatientCase = data[1];
                    HeartRate = PatientCase == 0 ? 120 : 60;
                    break;
                case GetAirwayStatus:
                    NotifyAirwayStatus();
                    break;
                case OpenAirway:
                case CloseAirway:
                    _airwayOpen = data[0] == OpenAirway;
                    NotifyAirwayStatus();
                    break;
                case EndSession:
                    Stop();
                    break;
                case GetResultPartOne when _firstResult != null:
                    NotifyEvent(_firstResult);
                    break;
                case GetResultPartTwo when _secondResult != null:
                    NotifyEvent(_secondResult);
                    break;
                case EndCrying:
                    IsCrying = false;
                    break;
            }
        }

        private void ComputeResults(double sessionMs)
        {
            var count = _breaths.Count;
            int Percent(double part, double whole) => whole <= 0 ? 0 : (int)Math.Min(100, Math.Round(100 * part / whole));
            var ventilationMs = _breaths.Sum(b => b.IntervalMs);
            var firstMinuteMs = 0;
            var elapsed = 0;
            foreach (var breath in _breaths)
            {
                if (elapsed < 60000) firstMinuteMs += breath.IntervalMs;
                elapsed += breath.IntervalMs;
            }
            var opening = _breaths.Take(OpeningBreaths).ToList();
            var later = _breaths.Skip(OpeningBreaths).ToList();
            var valid = _breaths.Count(b => b.HeadTilted && b.Pressure >= LowPressure && b.Pressure <= HighPressure);
            var first = new List<byte> { FirstResultEvent };
            void Add16(int value) => first.AddRange(BitConverter.GetBytes((ushort)value));
            Add16((int)(sessionMs / 1000));
            Add16(firstMinuteMs / 1000);
            Add16(count);
            Add16(valid);
            first.Add((byte)Percent(valid, count));
            first.Add((byte)(count == 0 ? 0 : Math.Round(60000.0 * count / ventilationMs)));
            Add16(opening.Count(b => b.Pressure < LowPressure));
            Add16(later.Count(b => b.Pressure > HighPressure));
            Add16(later.Count(b => b.Pressure < LowPressure));
            first.Add((byte)Percent(_breaths.Count(b => b.Pressure < LowPressure), count));
            Add16(_breaths.Count(b => !b.HeadTilted));
            _firstResult = first.ToArray();
            _secondResult = new byte[] { SecondResultEvent, (byte)Percent(_breaths.Count(b => !b.HeadTilted), count), (byte)Percent(ventilationMs, sessionMs), 1 };
        }

        // ---- firmware update, as the DFU bootloader receives it ----

        public void BeginFirmwareUpdate()
        {
            if (!InRange) throw new InvalidOperationException("Device out of range");
            _firmwareImage = new List<byte>();
        }

        public void WriteFirmwarePacket(byte[] packet)
        {
            if (!InRange) throw new InvalidOperationException("Device out of range");
            _firmwareImage.AddRange(packet);
        }

        /// <summary>The init packet names the version ("version=1.2.0.5"); the image must be whole.</summary>
        public void ActivateFirmware(byte[] initPacket, int expectedLength)
        {
            if (!InRange) throw new InvalidOperationException("Device out of range");
            if (_firmwareImage == null || _firmwareImage.Count != expectedLength) throw new InvalidOperationException("Firmware image incomplete");
            var version = Encoding.ASCII.GetString(initPacket).Split('\n').Select(l => l.Trim())
                .First(l => l.StartsWith("version=")).Substring("version=".Length);
            Firmware = new Version(version);
            _firmwareImage = null;
            SimulatedAdapter?.Drop(this, "Rebooting after firmware update");
        }

        private void NotifyAirwayStatus() => NotifyEvent(AirwayStatusEvent, (byte)(_headTilted ? 2 : 1), (byte)(_airwayOpen ? 2 : 1));

        private void NotifyHeartRate()
        {
            var bytes = BitConverter.GetBytes((ushort)HeartRate);
            NotifyEvent(HeartRateEvent, bytes[0], bytes[1]);
        }

        private void NotifyEvent(params byte[] data) => Notify(_events, data);

        private void Notify(Guid id, byte[] data)
        {
            var characteristic = _characteristics[id];
            if (State != DeviceState.Connected || !characteristic.Notifying) return;
            var snapshot = new SimulatedCharacteristic(this, id, data);
            SimulatedAdapter.Post(() => CharacteristicChanged?.Invoke(this, new CharacteristicReadEventArgs(snapshot)));
        }
    }

    internal class SimulatedService : IService
    {
        private readonly SimulatedManikin _manikin;
        public SimulatedService(Guid id, SimulatedManikin manikin) => (ID, _manikin) = (id, manikin);
        public Guid ID { get; }
        public Task<ICharacteristic> GetCharacteristicAsync(Guid id) => Task.FromResult(_manikin.GetCharacteristic(id));
    }

    internal class SimulatedCharacteristic : ICharacteristic
    {
        private readonly SimulatedManikin _manikin;
        public SimulatedCharacteristic(SimulatedManikin manikin, Guid id, byte[] value) => (_manikin, ID, Value) = (manikin, id, value);
        public Guid ID { get; }
        public byte[] Value { get; }
        public bool Notifying { get; private set; }

        public Task StartUpdatesAsync()
        {
            Notifying = true;
            return Task.CompletedTask;
        }

        public Task<bool> WriteAsync(byte[] data)
        {
            if (_manikin.State != DeviceState.Connected) return Task.FromException<bool>(new InvalidOperationException("Not connected"));
            _manikin.OnWrite(ID, data);
            return Task.FromResult(true);
        }

        public Task<CharacteristicReadEventArgs> StartReadAsync() => Task.FromResult(new CharacteristicReadEventArgs(this));
    }
}
