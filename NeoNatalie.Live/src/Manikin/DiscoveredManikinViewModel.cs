/*
 * Tracks one Bluetooth device found during scanning: its identity and advertised data, a smoothed
 * signal strength, and when it was last seen. Raw RSSI readings are assigned to Rssi, which keeps
 * a short window of in-range samples and exposes their average. RssiBelowForSomeTime compares that
 * window with a threshold, and CloserThan compares it with another manikin's window. HasBeenSeen
 * renews the last-seen time behind StillActive. RefreshStillActive re-raises the time-based
 * properties, because they do not change on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrevel.BLE;
using Prism.Mvvm;
using Xamarin.Forms;

namespace NeoNatalie.Live.Manikin
{
    public class DiscoveredManikinViewModel : BindableBase
    {
        private readonly DateTime _created;
        private DateTime _lastSeen;

        private int _rssiValuesReceived;
        private int _calculatedRssi;
        private readonly List<int> _lastRssis = new List<int>();
        /// <summary>
        /// Because the oldest sample is dropped as soon as the count reaches this value, the window
        /// holds at most one fewer: 4 samples on Android, 8 elsewhere.
        /// </summary>
        private readonly int _numberOfRssiToKeep = Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android ? 5 : 9;
        public DiscoveredManikinViewModel(IDevice device)
        {
            Id = device.ID;
            Device = device;
            _lastSeen = DateTime.UtcNow;
            Name = device.DisplayName;
            Rssi = device.Rssi;
            FirmwareVersion = device.ManufacturerData.FirmwareVersion;
            DeviceStatus = device.ManufacturerData.DeviceStatus;
            _created = DateTime.UtcNow;
        }

        /// <summary>
        /// Leaves Id empty and Device null, so IsConnected returns false.
        /// </summary>
        public DiscoveredManikinViewModel()
        {

        }

        public Guid Id { get; }
        public string Name { get; }
        public Version FirmwareVersion { get; }
        public BleConstants.DeviceStatus DeviceStatus { get; }
        public int LastRssi { get; private set; }

        public int RssiPerSecond { get; private set; }

        public int Rssi
        {
            get => _calculatedRssi;
            set
            {
                LastRssi = value;
                _rssiValuesReceived++;
                // Average samples per second since creation, truncated toward zero; for example, 7
                // samples over 2.5 seconds gives 2.
                RssiPerSecond = (int)(_rssiValuesReceived / DateTime.UtcNow.Subtract(_created).TotalSeconds);
                RaisePropertyChanged(nameof(LastRssi));
                RaisePropertyChanged(nameof(RssiPerSecond));
                // Only readings from -105 to -1 enter the average; other readings still update
                // LastRssi and the rate.
                if (value < 0 && value >= -105)
                {
                    _lastRssis.Add(value);
                    if (_lastRssis.Count == _numberOfRssiToKeep)
                    {
                        _lastRssis.RemoveAt(0);
                    }

                    // The cast truncates toward zero, so samples -70 and -71 average to -70.5,
                    // which becomes -70.
                    _calculatedRssi = (int)_lastRssis.Average();
                    RaisePropertyChanged(nameof(Rssi));
                    RaisePropertyChanged(nameof(RssiString));
                }
            }
        }

        /// <summary>
        /// Counts kept samples strictly below the threshold and needs more than half of the
        /// configured size; on Android 5 / 2 = 2, so at least 3 of the up to 4 kept samples must be
        /// below.
        /// </summary>
        internal bool RssiBelowForSomeTime(int rssi)
        {
            var samplesBelow = 0;
            for (var i = 0; i < _lastRssis.Count; i++)
            {
                if (_lastRssis[i] < rssi)
                {
                    samplesBelow++;
                }
            }

            return samplesBelow > _numberOfRssiToKeep / 2;
        }

        public string RssiString => Rssi.ToString();

        public IDevice Device { get; set; }
        public bool IsConnected() => Device?.State == DeviceState.Connected;

        public bool Connected => IsConnected();

        public void HasBeenSeen()
        {
            _lastSeen = DateTime.UtcNow;
            RaisePropertyChanged(nameof(StillActive));
        }

        public void RefreshStillActive()
        {
            RaisePropertyChanged(nameof(StillActive));
            RaisePropertyChanged(nameof(Connected));
        }

        public bool CloserThan(DiscoveredManikinViewModel otherManikin)
        {
            // Math.Abs lets this first check pass when this manikin is weaker too; the per-sample
            // check below then decides.
            var averagesDifferEnough = Math.Abs(Rssi - otherManikin.Rssi) > 10;
            if (!averagesDifferEnough)
            {
                return false;
            }

            var strongerSamples = 0;

            // Samples are paired by position from oldest, over the shorter window only.
            var count = Math.Min(_lastRssis.Count, otherManikin._lastRssis.Count);
            for (var i = 0; i < count; i++)
            {
                if (_lastRssis[i] > otherManikin._lastRssis[i] + 5)
                {
                    strongerSamples++;
                }
            }

            // On Android 3 * 5 / 4 = 3, so all 4 kept samples must be more than 5 stronger;
            // elsewhere 27 / 4 = 6, so 7 of 8 must be.
            return strongerSamples > 3 * _numberOfRssiToKeep / 4;
        }

        /// <summary>
        /// A manikin counts as active for 15 seconds after it was created or after the last
        /// HasBeenSeen call.
        /// </summary>
        public bool StillActive => DateTime.UtcNow.Subtract(_lastSeen).TotalMilliseconds < 15000;
    }
}
