/*
 * Finds nearby BLE devices whose manufacturer data marks them as neonatal manikins, and raises
 * DeviceDiscovered once for each such device. CheckPermissionsAndStartScanning must pass before a
 * scan starts. Starting a scan clears all tracking state, subscribes to the adapter's discovery
 * events, and starts a one-second timer that drops devices which RefreshStillActive reports as
 * inactive. The adapter callbacks and the timer share three concurrent dictionaries keyed by
 * device ID: known devices, devices already reported, and per-device sighting counts used on iOS.
 * StopScanning or Dispose ends discovery, and the timer then stops itself.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Zalrevel.BLE;
using NeoNatalie.Live.PlatformImplementations;
using Xamarin.Forms;

namespace NeoNatalie.Live.Manikin
{
    public class Discoverer : IDisposable
    {
        /// <summary>
        /// Raised at most once per device until that device is forgotten as inactive or scanning
        /// restarts; the argument is the instance kept in the known-device map.
        /// </summary>
        public event EventHandler<DiscoveredManikinViewModel> DeviceDiscovered;
        private readonly IAdapter _adapter;
        private readonly IPermissionHelper _permissionHelper;
        
        /// <summary>
        /// Read by the event handler and by the timer callback; when false, both stop acting.
        /// </summary>
        private bool _isDiscovering;
        private const int NumberOfDiscoveriesBeforeCachingStopsOnIos = 3;
    
        private readonly ConcurrentDictionary<Guid, DiscoveredManikinViewModel> _discoveredDevices = new ConcurrentDictionary<Guid, DiscoveredManikinViewModel>();
        /// <summary>
        /// Used as a set of IDs already reported through DeviceDiscovered, with every value null.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, object> _ignoredDevices = new ConcurrentDictionary<Guid, object>();
        /// <summary>
        /// Entries are removed on disconnect and cleared whenever scanning starts or stops.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, int> _numberOfTimesDeviceSeen = new ConcurrentDictionary<Guid, int>();

        public Discoverer(IAdapterProvider adapterProvider, IPermissionHelper permissionHelper)
        {
            _adapter = adapterProvider.GetCurrentAdapter();
            _permissionHelper = permissionHelper;
            // This handler stays attached for the object's whole lifetime and is removed only in
            // Dispose.
            _adapter.DeviceDisconnected += _adapter_DeviceDisconnected;
        }

        /// <summary>
        /// Returns false and leaves scanning off if any check fails; true means the scan has
        /// started.
        /// </summary>
        public async Task<bool> CheckPermissionsAndStartScanning()
        {
            Log.Debug("Checking BLE and location Permissions", nameof(CheckPermissionsAndStartScanning));
            var permissionsFixed = await CheckPermissions();
            if (permissionsFixed)
            {
                Log.Debug("Permissions okay. Starting BLE scan", nameof(CheckPermissionsAndStartScanning));
                StartScanning();
            }

            return permissionsFixed;
        }

        /// <summary>
        /// The checks run in a fixed order (location services, Bluetooth, location permission), and
        /// the first one that fails returns false without asking the rest.
        /// </summary>
        private async Task<bool> CheckPermissions()
        {
            Log.Debug("Checking for Location service...", nameof(CheckPermissions));
            var servicesOk = await _permissionHelper.CheckLocationServicesAsync();
            if (!servicesOk)
            {
                return false;
            }
            Log.Debug("Location service is enabled.", nameof(CheckPermissions));

            Log.Debug("Checking BLE permission...", nameof(CheckPermissions));
            var bleOk = await _permissionHelper.CheckBluetoothEnabled();
            if (!bleOk)
            {
                return false;
            }
            Log.Debug("BLE is enabled.", nameof(CheckPermissions));

            Log.Debug("Checking for location permission...", nameof(CheckPermissions));
            var locationPermissionGranted = await _permissionHelper.CheckLocationPermissionAsync();
            if (!locationPermissionGranted)
            {
                return false;
            }
            Log.Debug("Location permission is granted.", nameof(CheckPermissions));
            return true;
        }

        private void StartScanning()
        {
            // Because this state is cleared, devices reported in an earlier scan are reported
            // again.
            _ignoredDevices.Clear();
            _discoveredDevices.Clear();
            _numberOfTimesDeviceSeen.Clear();
            _isDiscovering = true;
            // Removing the handler before adding it keeps a repeated start from registering it
            // twice, which would process each advertisement twice.
            _adapter.DeviceDiscovered -= _adapter_DeviceDiscovered;
            _adapter.DeviceDiscovered += _adapter_DeviceDiscovered;
            Log.Debug("Starting BLE scan", nameof(StartScanning));
            _adapter.StartScanningForDevices();
            // The timer repeats while the callback returns true, so it ends by itself after
            // scanning stops or the object is disposed.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (_isDiscovering && !_isDisposed)
                {
                    RemoveInactiveDevices();
                }

                return _isDiscovering && !_isDisposed;
            });
        }

        private static readonly int MinimumRssi = -100;
        private bool _isDisposed;

        private void _adapter_DeviceDiscovered(object sender, DeviceDiscoveredEventArgs e)
        {
            if (!_isDiscovering)
            {
                return;
            }
            
            var foundDevice = e.Device;
            if (!IsRelevantDevice(foundDevice))
            {
                return;
            }

            // On iOS, a device's early advertisements are dropped; see InCachedDiscoveryPeriod.
            if (Device.RuntimePlatform == Device.iOS && InCachedDiscoveryPeriod(foundDevice.ID))
            {
                return;
            }

            // A known device keeps its view model, and the RSSI check below reads the refreshed
            // value.
            if (!_discoveredDevices.TryGetValue(foundDevice.ID, out var discoveredDevice))
            {
                discoveredDevice = new DiscoveredManikinViewModel(foundDevice);
                Log.Debug($"Discovered new device: {discoveredDevice.Name}", nameof(_adapter_DeviceDiscovered));
                _discoveredDevices.TryAdd(foundDevice.ID, discoveredDevice);
            }
            else
            {
                // cheap but on Android this is the only way to update the RSSI to show it moving in the list
                discoveredDevice.Rssi = foundDevice.Rssi;
                discoveredDevice.HasBeenSeen();
            }

            // Devices already reported stop here after their update, so listeners get one event
            // per device.
            if (_ignoredDevices.Keys.Contains(foundDevice.ID))
            {
                return;
            }

            // A weak device, or one whose readings were all left out of the average (which is then
            // 0), is kept but not reported or ignored, so a later advertisement above -100 can
            // still report it.
            if (discoveredDevice.Rssi >= MinimumRssi && discoveredDevice.Rssi < 0)
            {
                // The device is marked before the event fires, so its later advertisements return
                // at the check above.
                _ignoredDevices.TryAdd(foundDevice.ID, null);
                DeviceDiscovered?.Invoke(this, discoveredDevice);
            }
        }

        private bool IsRelevantDevice(IDevice device)
        {
            if (device.ManufacturerData == null)
            {
                return false;
            }
            // Devices without manufacturer data never qualify, and neither does any other device
            // type.
            return device.ManufacturerData.DeviceType == BleConstants.DeviceType.NeonatalManikin;
        }


        /// <summary>
        /// A device found inactive is removed from both the known and reported maps, so a later
        /// advertisement creates a new view model and reports it again. ConcurrentDictionary allows
        /// removal during enumeration.
        /// </summary>
        private void RemoveInactiveDevices()
        {
            foreach (var (id, manikin) in _discoveredDevices)
            {
                manikin.RefreshStillActive();
                if (manikin.StillActive)
                {
                    continue;
                }
                 
                Log.Debug("Forgot manikin after not seeing it for a while...", nameof(RemoveInactiveDevices));
                _ignoredDevices.TryRemove(id, out _);
                _discoveredDevices.TryRemove(id, out _);
             }
        }

        private void _adapter_DeviceDisconnected(object sender, DeviceConnectionEventArgs e)
        {
            // Dropping the count means this device's first sightings are skipped again on iOS.
            _numberOfTimesDeviceSeen.TryRemove(e.Device.ID, out _);
        }

        private bool InCachedDiscoveryPeriod(Guid deviceId)
        {
            if (!_numberOfTimesDeviceSeen.ContainsKey(deviceId))
            {
                _numberOfTimesDeviceSeen[deviceId] = 0;
            }

            // The post-increment compares the old count. Sightings one to four see 0, 1, 2 and 3,
            // all within the limit of 3, so they return true. The fifth sighting is the first one
            // processed.
            return _numberOfTimesDeviceSeen[deviceId]++ <= NumberOfDiscoveriesBeforeCachingStopsOnIos;
        }
        
        /// <summary>
        /// Known devices stay in the map until the next StartScanning clears them.
        /// </summary>
        public void StopScanning()
        {
            _isDiscovering = false;
            _adapter.DeviceDiscovered -= _adapter_DeviceDiscovered;
            _adapter.StopScanningForDevices();
            _ignoredDevices.Clear();
            _numberOfTimesDeviceSeen.Clear();
            Log.Debug("Stopping BLE scan", nameof(StopScanning));
        }

        private void Dispose(bool disposing)
        {
            // This guard makes repeated calls do nothing. Unlike StopScanning, this also detaches
            // the disconnect handler and leaves all the maps untouched.
            if (!_isDisposed)
            {
                _isDiscovering = false;
                _adapter.StopScanningForDevices();
                _adapter.DeviceDiscovered -= _adapter_DeviceDiscovered;
                _adapter.DeviceDisconnected -= _adapter_DeviceDisconnected;
                _isDisposed = true;
                Log.Debug("Disposed BLE discoverer.", nameof(Dispose));
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
