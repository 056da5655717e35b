/*
 * Runs a single inactivity timer for the page that is shown and raises PageTimedOut on the main
 * thread when it expires. Each appearance resets the timer, and the timeout length comes from the
 * page's timeout type.
 */
using System;
using System.Timers;
using Zalrevel.BLE;
using Xamarin.Forms;

namespace NeoNatalie.Live.Services;
public class TimeOutService
{
    private readonly AppSettings _appSettings;

    public EventHandler PageTimedOut;

    private readonly Timer _pageTimeoutTimer;
    private TimeSpan? _timeoutAfter;
    /// <summary>
    /// Throws when read without a timeout, so it is only read after ShouldTimeout has confirmed one
    /// is set.
    /// </summary>
    private TimeSpan TimeoutAfter => _timeoutAfter ?? throw new NullReferenceException("_timeoutAfter not set.");
    private bool ShouldTimeout => _timeoutAfter != null;

    public TimeOutService(AppSettings appSettings)
    {
        _appSettings = appSettings;
        // AutoReset false makes the timer fire once per appearance.
        _pageTimeoutTimer = new()
        {
            AutoReset = false,
            Enabled = false
        };
        _pageTimeoutTimer.Elapsed += OnTimeout;

    }

    /// <summary>
    /// Stops any earlier countdown before starting a new one. For example, Quick sets 120000 ms,
    /// while Never leaves the timer stopped.
    /// </summary>
    public void OnPageAppearing(PageTimeoutType type)
    {
        _pageTimeoutTimer.Stop();
        _pageTimeoutTimer.Enabled = false;

        _appSettings.PageTimeoutType = type;
        _timeoutAfter = GetTimeout(type);
        if (ShouldTimeout)
        {
            _pageTimeoutTimer.Interval = TimeoutAfter.TotalMilliseconds;
            _pageTimeoutTimer.Enabled = true;
            _pageTimeoutTimer.Start();
        }
    }

    public static TimeSpan? GetTimeout(PageTimeoutType type)
    {
        return type switch
        {
            PageTimeoutType.Never => null,
            PageTimeoutType.Quick => TimeSpan.FromMinutes(2),
            PageTimeoutType.Slow => TimeSpan.FromMinutes(5),
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }

    public static TimeSpan MaxSleepDuration => TimeSpan.FromMinutes(10);

    /// <summary>
    /// Elapsed runs off the UI thread, so the event is raised on the main thread.
    /// </summary>
    private void OnTimeout(object sender, ElapsedEventArgs e)
    {
        Log.Info("Page timed out");
        Device.InvokeOnMainThreadAsync(() =>
        {
            PageTimedOut?.Invoke(this, EventArgs.Empty);
        });
    }

    public void OnPageDisappearing()
    {
        _pageTimeoutTimer.Stop();
        _pageTimeoutTimer.Enabled = false;
    }

}
