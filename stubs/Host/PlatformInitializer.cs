// Part of the host that plays the phone: the platform implementations the app asks for.
using System;
using System.Threading.Tasks;
using Android.App;
using NeoNatalie.Live.FirmwareUpdate;
using NeoNatalie.Live.PlatformImplementations;
using NeoNatalie.Live.Styles;
using Prism;
using Prism.Ioc;
using Zalrevel.BLE;
using Zalrevel.BLE.DFU;
using Zalrevel.BLE.DFU.Droid;
using Zalrevel.BLE.Simulation;

namespace NeoNatalie.Host
{
    public class PlatformInitializer : IPlatformInitializer, IAdapterProvider, IPermissionHelper, IAppVersionProvider, ITextSizeCalculator, IPlatformFirmwareUpgrader
    {
        // The firmware zip ships as a raw resource (res/raw), as the phone app bundles it.
        private const string FirmwareResource = "firmware_1_2_0_5";
        private readonly SimulatedAdapter _adapter;

        public PlatformInitializer(SimulatedAdapter adapter) => _adapter = adapter;

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IAdapterProvider>(this);
            containerRegistry.RegisterInstance<IPermissionHelper>(this);
            containerRegistry.RegisterInstance<IAppVersionProvider>(this);
            containerRegistry.RegisterInstance<ITextSizeCalculator>(this);
            containerRegistry.RegisterInstance<IPlatformFirmwareUpgrader>(this);
        }

        public IAdapter GetCurrentAdapter() => _adapter;

        /// <summary>
        /// Location services, location permission and Bluetooth always report true here, whatever
        /// the computer's state.
        /// </summary>
        public Task<bool> CheckLocationServicesAsync() => Task.FromResult(true);
        public Task<bool> CheckLocationPermissionAsync() => Task.FromResult(true);
        public Task<bool> CheckBluetoothEnabled() => Task.FromResult(true);

        public string GetVersion() => "1.0.0";
        public int GetBuild() => 1;

        /// <summary>
        /// Size comes from the character count alone: 10 characters at size 14 give 70 wide and
        /// 16.8 high, with no font measured.
        /// </summary>
        public double CalculateWidth(string text, float fontSize) => text.Length * fontSize * 0.5;
        public double CalculateHeight(string text, float fontSize) => fontSize * 1.2;

        public Version GetLatestFirmwareVersion() => VersionParser.GetVersionFromFileName(FirmwareResource + ".zip");

        public INordicDfu GetNordicUpdater(IDevice device) =>
            new NordicDfu(Application.Context.Resources.GetIdentifier(FirmwareResource, "raw", Application.Context.PackageName), device);

        public void ResetAdapter() => _adapter.StopScanningForDevices();
    }
}
