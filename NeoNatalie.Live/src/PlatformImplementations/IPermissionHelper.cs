/*
 * Asynchronous platform checks, each yielding a bool, for location services, location permission,
 * and whether Bluetooth is enabled.
 */
using System.Threading.Tasks;
using Zalrevel.BLE;

namespace NeoNatalie.Live.PlatformImplementations
{
    public interface IPermissionHelper
    {
        Task<bool> CheckLocationServicesAsync();

        Task<bool> CheckLocationPermissionAsync();

        Task<bool> CheckBluetoothEnabled();
    }
}
