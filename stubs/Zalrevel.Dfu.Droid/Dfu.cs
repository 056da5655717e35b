// Stand-in for Zalrevel.Dfu.Droid, the maker's binding of a Java DFU library (not rebuilt): the
// update service reads the firmware zip (its .dat init packet and .bin image), sends the image to
// the simulated manikin at the device address in 20-byte packets, activates it and reports every
// step and the progress to the listeners registered with DfuServiceListenerHelper, on the
// synchronization context each listener was registered on (a phone delivers them on its main thread).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Java.Lang;
using Zalrevel.BLE.Simulation;

namespace Zalrevel.Dfu.Droid
{
    public class DfuServiceInitiator : Java.Lang.Object
    {
        private readonly string _deviceAddress;
        private bool _buttonless;
        private int _zipResource;
        private string _zipPath;

        public DfuServiceInitiator(string deviceAddress) => _deviceAddress = deviceAddress;

        /// <summary>No notifications are shown here, so there is no channel to make.</summary>
        public static void CreateDfuNotificationChannel(Context context) { }

        /// <summary>
        /// The flag is ignored in this stub, so no packet receipt notifications are ever awaited.
        /// The library's setting of this name turns them on.
        /// </summary>
        public DfuServiceInitiator SetPacketsReceiptNotificationsEnabled(bool enabled) => this;

        public DfuServiceInitiator SetUnsafeExperimentalButtonlessServiceInSecureDfuEnabled(bool enabled)
        {
            _buttonless = enabled;
            return this;
        }

        public DfuServiceInitiator SetZip(int rawResource)
        {
            (_zipResource, _zipPath) = (rawResource, null);
            return this;
        }

        public DfuServiceInitiator SetZip(string path)
        {
            (_zipResource, _zipPath) = (0, path);
            return this;
        }

        /// <summary>
        /// This stub builds the service class directly and runs it on a thread-pool task, where the
        /// library starts an Android service. The context is used only to open a raw resource.
        /// </summary>
        public DfuServiceController Start(Context context, Class service)
        {
            var controller = new DfuServiceController();
            var dfuService = (DfuBaseService)Activator.CreateInstance(service.Type);
            Func<Stream> openZip = _zipPath != null ? () => File.OpenRead(_zipPath) : () => context.Resources.OpenRawResource(_zipResource);
            Task.Run(() => dfuService.Run(_deviceAddress, openZip, _buttonless, controller));
            return controller;
        }
    }

    public class DfuServiceController : Java.Lang.Object
    {
        private readonly ManualResetEventSlim _running = new ManualResetEventSlim(true);

        public void Pause() => _running.Reset();
        public void Resume() => _running.Set();
        internal void WaitWhilePaused() => _running.Wait();
    }

    public static class DfuServiceListenerHelper
    {
        private static readonly List<(DfuProgressListenerAdapter Listener, SynchronizationContext Context)> Listeners =
            new List<(DfuProgressListenerAdapter, SynchronizationContext)>();

        public static void RegisterProgressListener(Context context, DfuProgressListenerAdapter listener)
        {
            lock (Listeners) Listeners.Add((listener, SynchronizationContext.Current));
        }

        public static void UnregisterProgressListener(Context context, DfuProgressListenerAdapter listener)
        {
            lock (Listeners) Listeners.RemoveAll(l => l.Listener == listener);
        }

        internal static void Report(Action<DfuProgressListenerAdapter> callback)
        {
            lock (Listeners)
                foreach (var (listener, context) in Listeners)
                    if (context == null) callback(listener);
                    else context.Post(_ => callback(listener), null);
        }
    }

    public abstract class DfuProgressListenerAdapter : Java.Lang.Object
    {
        public virtual void OnDeviceConnecting(string deviceAddress) { }
        public virtual void OnDeviceConnected(string deviceAddress) { }
        public virtual void OnDfuProcessStarting(string deviceAddress) { }
        public virtual void OnDfuProcessStarted(string deviceAddress) { }
        public virtual void OnEnablingDfuMode(string deviceAddress) { }
        public virtual void OnProgressChanged(string deviceAddress, int percent, float speed, float avgSpeed, int currentPart, int partsTotal) { }
        public virtual void OnFirmwareValidating(string deviceAddress) { }
        public virtual void OnDeviceDisconnecting(string deviceAddress) { }
        public virtual void OnDeviceDisconnected(string deviceAddress) { }
        public virtual void OnDfuCompleted(string deviceAddress) { }
        public virtual void OnDfuAborted(string deviceAddress) { }
        public virtual void OnError(string deviceAddress, int error, int errorType, string message) { }
    }

    public abstract class DfuBaseService : Java.Lang.Object
    {
        public const int ErrorFileInvalid = 1, ErrorDeviceNotReachable = 2;
        public const int ErrorTypeOther = 0, ErrorTypeCommunication = 1;
        private const int PacketSize = 20, PacketIntervalMs = 30;

        protected abstract bool IsDebug { get; }
        /// <summary>The activity a tap on the update notification opens; no notification is shown here.</summary>
        protected abstract Class NotificationTarget { get; }

        internal void Run(string address, Func<Stream> openZip, bool buttonless, DfuServiceController controller)
        {
            void Report(Action<DfuProgressListenerAdapter> callback) => DfuServiceListenerHelper.Report(callback);
            try
            {
                Report(l => l.OnDeviceConnecting(address));
                var manikin = SimulatedManikin.AtAddress(address);
                if (manikin == null || !manikin.InRange) throw new DfuFailure(ErrorDeviceNotReachable, ErrorTypeCommunication, $"Device {address} not reachable");
                Report(l => l.OnDeviceConnected(address));
                Report(l => l.OnDfuProcessStarting(address));
                if (buttonless) Report(l => l.OnEnablingDfuMode(address));

                byte[] initPacket, image;
                try
                {
                    using var zip = new ZipArchive(openZip(), ZipArchiveMode.Read);
                    byte[] Read(string extension)
                    {
                        var entry = zip.Entries.FirstOrDefault(e => e.Name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                                    ?? throw new DfuFailure(ErrorFileInvalid, ErrorTypeOther, $"Firmware zip has no {extension} file");
                        using var stream = new MemoryStream();
                        entry.Open().CopyTo(stream);
                        return stream.ToArray();
                    }
                    (initPacket, image) = (Read(".dat"), Read(".bin"));
                }
                catch (System.Exception e) when (!(e is DfuFailure))
                {
                    throw new DfuFailure(ErrorFileInvalid, ErrorTypeOther, "Firmware file invalid: " + e.Message);
                }

                manikin.BeginFirmwareUpdate();
                Report(l => l.OnDfuProcessStarted(address));
                var clock = Stopwatch.StartNew();
                var intervalMs = PacketIntervalMs * SimulatedManikin.TimeScale;
                var lastPercent = -1;
                for (var sent = 0; sent < image.Length;)
                {
                    controller.WaitWhilePaused();
                    var packet = image[sent..Math.Min(sent + PacketSize, image.Length)];
                    Thread.Sleep((int)intervalMs);
                    manikin.WriteFirmwarePacket(packet);
                    sent += packet.Length;
                    var percent = sent * 100 / image.Length;
                    if (percent == lastPercent) continue;
                    lastPercent = percent;
                    var speed = (float)(packet.Length / Math.Max(1, intervalMs));
                    var avgSpeed = (float)(sent / Math.Max(1, clock.Elapsed.TotalMilliseconds));
                    Report(l => l.OnProgressChanged(address, percent, speed, avgSpeed, 1, 1));
                }
                Report(l => l.OnFirmwareValidating(address));
                Report(l => l.OnDeviceDisconnecting(address));
                manikin.ActivateFirmware(initPacket, image.Length);
                Report(l => l.OnDeviceDisconnected(address));
                Report(l => l.OnDfuCompleted(address));
            }
            catch (DfuFailure failure)
            {
                Report(l => l.OnError(address, failure.Error, failure.ErrorType, failure.Message));
            }
            catch (System.Exception e)
            {
                Report(l => l.OnError(address, ErrorDeviceNotReachable, ErrorTypeCommunication, e.Message));
            }
            if (IsDebug) Trace.WriteLine($"DFU service finished for {address}");
        }

        private class DfuFailure : System.Exception
        {
            public DfuFailure(int error, int errorType, string message) : base(message) => (Error, ErrorType) = (error, errorType);
            public int Error { get; }
            public int ErrorType { get; }
        }
    }
}
