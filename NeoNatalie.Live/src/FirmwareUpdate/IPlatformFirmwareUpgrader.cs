/*
 * Platform hook that reports the latest firmware version, builds a Nordic DFU updater for a BLE
 * device, and resets the adapter.
 */
using System;
using Zalrevel.BLE;
using Zalrevel.BLE.DFU;

namespace NeoNatalie.Live.FirmwareUpdate
{
    public interface IPlatformFirmwareUpgrader
    {
        public Version GetLatestFirmwareVersion();

        public INordicDfu GetNordicUpdater(IDevice device);

        public void ResetAdapter();
    }

}
