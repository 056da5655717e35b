/*
 * Wraps a platform Nordic DFU updater for one manikin at a time. It decides whether a manikin
 * should be offered an update and connects to the manikin first when needed. It then starts a
 * bootloader-mode update and relays the updater's error, progress and state events as its own
 * events. UpdateInProgress is true only between a successful start and completion, abort, error or
 * disposal. The latest firmware version is read once, when the object is built.
 */
using System;
using System.Threading.Tasks;
using Zalrevel.BLE;
using Zalrevel.BLE.DFU;
using NeoNatalie.Live.Manikin;
using NeoNatalie.Live.Services;

namespace NeoNatalie.Live.FirmwareUpdate
{
    public class FirmwareUpgrader : IDisposable
    {
        /// <summary>
        /// Firmware at or below this version is not offered an update unless the settings force it.
        /// </summary>
        private static readonly Version LastNotUpgradableVersion = new Version(0, 1, 12, 0);

        public event EventHandler DfuSuccess;
        public event EventHandler<string> DfuError;
        public event EventHandler<string> DfuStateChange;
        public event EventHandler<DfuProgress> DfuProgressUpdated;

        private INordicDfu _fwUpdater;
        private readonly IPlatformFirmwareUpgrader _platformFirmwareUpgrader;
        private readonly Version _latestFirmware;
        private readonly AppSettings _appSettings;
        public bool UpdateInProgress { get; private set; }

        public FirmwareUpgrader(IPlatformFirmwareUpgrader platformFirmwareUpgrader,
            AppSettings appSettings)
        {
            _platformFirmwareUpgrader = platformFirmwareUpgrader;
            _appSettings = appSettings;
            _latestFirmware = _platformFirmwareUpgrader.GetLatestFirmwareVersion();
        }

        public bool IsUpgradable(Manikin.Manikin manikin)
        {
            // This setting offers the update regardless of the manikin's version.
            if (_appSettings.AlwaysAskForFirmwareUpdate)
                return true;

            if (manikin.Firmware >= _latestFirmware)
                return false;

            return manikin.Firmware > LastNotUpgradableVersion;
        }

        public async Task InitiateFirmwareUpgrade(Manikin.Manikin manikin)
        {
            // Handlers from any earlier updater are removed first, so a repeated start does not
            // deliver events twice.
            FinishAndCleanupOldEventHandlers();
            // Connects only when there is no device or it is not connected; an already connected
            // device is used as it is.
            if (manikin.Device == null || manikin.Device.State != DeviceState.Connected)
            {
                // If connecting fails, this throws and UpdateInProgress stays false.
                if (!await manikin.ConnectAndSubscribeToDataAsync() || manikin.Device == null)
                    throw new Exception("Failed to connect to disconnected manikin");
            }
            // Set after the cleanup above, so it reads true until the update ends.
            UpdateInProgress = true;
            // The previous updater is disposed before it is replaced, so only one DFU instance is
            // held.
            _fwUpdater?.Dispose();
            _fwUpdater = _platformFirmwareUpgrader.GetNordicUpdater(manikin.Device);
            _fwUpdater.DfuError += FwUpdater_DfuError;
            _fwUpdater.DfuProgress += FwUpdater_DfuProgress;
            _fwUpdater.DfuStateChange += FwUpdater_DfuStateChange;

            // The update is started in bootloader mode, and this method returns without waiting
            // for the transfer to finish.
            _fwUpdater.Start(DfuOperationMode.Bootloader);
        }

        private void FinishAndCleanupOldEventHandlers()
        {
            // Cleared even when no updater exists, so an error, completion or abort always leaves
            // UpdateInProgress false.
            UpdateInProgress = false;
            if (_fwUpdater == null)
                return;

            // ReSharper disable once DelegateSubtraction
            _fwUpdater.DfuError -= FwUpdater_DfuError;
            // ReSharper disable once DelegateSubtraction
            _fwUpdater.DfuProgress -= FwUpdater_DfuProgress;
            // ReSharper disable once DelegateSubtraction
            _fwUpdater.DfuStateChange -= FwUpdater_DfuStateChange;
        }

        private void FwUpdater_DfuError(object sender, DfuErrorEvent e)
        {
            // Cleanup runs before the event is raised, so subscribers already see UpdateInProgress
            // as false.
            FinishAndCleanupOldEventHandlers();
            DfuError?.Invoke(this, e.Error);
        }

        private void FwUpdater_DfuProgress(object sender, DfuProgress progressEvent)
        {
            DfuProgressUpdated?.Invoke(this, progressEvent);
        }

        private void FwUpdater_DfuStateChange(object sender, DfuState dfuState)
        {
            switch (dfuState)
            {
                case DfuState.DfuCompleted:
                    // Order matters: handlers are detached and the adapter reset before success is
                    // announced, so listeners that navigate away do not race a live updater.
                    FinishAndCleanupOldEventHandlers();
                    _platformFirmwareUpgrader.ResetAdapter();
                    DfuSuccess?.Invoke(this, EventArgs.Empty);
                    break;
                case DfuState.DfuAborted:
                    FinishAndCleanupOldEventHandlers();
                    _platformFirmwareUpgrader.ResetAdapter();
                    // An abort is reported to listeners as an error with the text "Cancelled", not
                    // as a separate event.
                    FwUpdater_DfuError(sender, new DfuErrorEvent("Cancelled", null, DfuOperationMode.Bootloader));
                    break;
                default:
                    // Other states are forwarded as the enum member's name, which the update page
                    // shows as its status text.
                    DfuStateChange?.Invoke(this, dfuState.ToString());
                    break;
            }
        }

        /// <summary>
        /// Clears the in-progress flag and detaches handlers before disposing the updater.
        /// </summary>
        public void Dispose()
        {
            FinishAndCleanupOldEventHandlers();
            _fwUpdater?.Dispose();
        }

        public Version LatestFirmware => _latestFirmware;
    }
}
