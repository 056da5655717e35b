// Stand-in for the phone's Bluetooth radio (part of the Zalrevel.BLE stand-in): it "hears" the
// simulated manikins that are in range and links to them. Events come back on the synchronization
// context the adapter was made on, as a platform delivers them on its main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zalrevel.BLE.Simulation
{
    public class SimulatedAdapter : IAdapter
    {
        private static readonly Random Jitter = new Random();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private Timer _advertising;

        public SimulatedAdapter(params SimulatedManikin[] manikins)
        {
            Manikins = manikins;
            foreach (var manikin in manikins) manikin.Adapter = this;
        }

        public IReadOnlyList<SimulatedManikin> Manikins { get; }

        public event EventHandler<DeviceDiscoveredEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceConnectionEventArgs> DeviceDisconnected;

        public void StartScanningForDevices()
        {
            _advertising?.Dispose();
            _advertising = new Timer(_ => Post(Advertise), null, 0, 400);
        }

        public void StopScanningForDevices()
        {
            _advertising?.Dispose();
            _advertising = null;
        }

        private void Advertise()
        {
            if (_advertising == null) return;
            foreach (var manikin in Manikins.Where(m => m.InRange && m.State == DeviceState.Disconnected))
            {
                manikin.Rssi = manikin.SignalStrength + Jitter.Next(-2, 3);
                DeviceDiscovered?.Invoke(this, new DeviceDiscoveredEventArgs(manikin));
            }
        }

        public Task<IDevice> ConnectToDeviceAsync(IDevice device)
        {
            var manikin = (SimulatedManikin)device;
            if (!manikin.InRange) return Task.FromException<IDevice>(new InvalidOperationException($"{manikin.DisplayName} is out of range"));
            manikin.State = DeviceState.Connected;
            return Task.FromResult<IDevice>(manikin);
        }

        public void DisconnectDevice(IDevice device) => Drop((SimulatedManikin)device, null);

        internal void Drop(SimulatedManikin manikin, string reason)
        {
            if (manikin.State == DeviceState.Disconnected) return;
            manikin.State = DeviceState.Disconnected;
            Post(() => DeviceDisconnected?.Invoke(this, new DeviceConnectionEventArgs(manikin, reason)));
        }

        internal void Post(Action action)
        {
            if (_context == null) action();
            else _context.Post(_ => action(), null);
        }
    }
}
