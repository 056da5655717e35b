// Part of the host that plays the phone: the platform services Xamarin.Forms asks a platform for,
// on one UI thread whose synchronization context brings awaits and timers back to it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace NeoNatalie.Host
{
    public class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Thread _thread;

        public UiThread()
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var (callback, state) in _queue.GetConsumingEnumerable())
                {
                    try { callback(state); }
                    catch (Exception exception) { Console.Error.WriteLine($"UI thread: {exception}"); }
                }
            }) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

        public Task<T> Run<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>();
            Post(async _ =>
            {
                try { done.SetResult(await work()); }
                catch (Exception exception) { done.SetException(exception); }
            }, null);
            return done.Task;
        }

        public Task Run(Func<Task> work) => Run(async () => { await work(); return true; });

        public Task Run(Action work) => Run(() => { work(); return Task.FromResult(true); });
    }

    public class HostPlatform : IPlatformServices, ISystemResourcesProvider
    {
        private readonly UiThread _ui;
        public HostPlatform(UiThread ui) => _ui = ui;

        public bool IsInvokeRequired => !_ui.IsCurrent;
        public string RuntimePlatform => "Console";
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => _ui.Post(_ => action(), null);
        public Ticker CreateTicker() => new HostTicker(_ui);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Every view measures 100 by 20 whatever its content or constraints, where a platform
        /// measures its native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Opening a link does nothing here; a phone platform hands the link to the system to open.
        /// </summary>
        public void OpenUriAction(Uri uri) { }
        public void QuitApplication() { }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            => size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 17, NamedSize.Large => 22, NamedSize.Title => 28, _ => 14 };

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _ui.Post(__ =>
            {
                if (!callback()) timer.Dispose();
            }, null), null, interval, interval);
        }

        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class HostTicker : Ticker
    {
        private readonly UiThread _ui;
        private Timer _timer;
        public HostTicker(UiThread ui) => _ui = ui;
        protected override void EnableTimer() => _timer = new Timer(_ => _ui.Post(__ => SendSignals(), null), null, 0, 16);
        protected override void DisableTimer() => _timer?.Dispose();
    }

    public class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => ScaledScreenSize;
        /// <summary>
        /// The screen is a fixed 400 by 800 at scale 1, so App.ScreenWidth and ScreenHeight give
        /// 400 and 800.
        /// </summary>
        public override Size ScaledScreenSize => new Size(400, 800);
        public override double ScalingFactor => 1;
    }
}
