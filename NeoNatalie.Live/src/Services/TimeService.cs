using System;
using System.Timers;

namespace NeoNatalie.Live.Services;
public class TimeService
{
    private readonly Timer _sessionDurationTimer;
    private readonly Timer _ventilationDurationTimer;

    /// <summary>
    /// Notifies every whole second that has passed since session start.
    /// </summary>
    public EventHandler<TimeSpan> SessionDurationWholeSecond;
    /// <summary>
    /// Notifies every whole second that has passed since last ventilation start.
    /// </summary>
    public EventHandler<TimeSpan> VentilationDurationWholeSecond;

    public TimeService()
    {
        _sessionDurationTimer = MakeSecondsTimer();
        _sessionDurationTimer.Elapsed += OnSessionDurationWholeSecond;
        _ventilationDurationTimer = MakeSecondsTimer();
        _ventilationDurationTimer.Elapsed += OnVentilationDurationWholeSecond;
    }

    /// <summary>
    /// Returns the current local time. Must be used instead of <see cref="DateTime.Now"/> or <see cref="DateTime.UtcNow"/>.
    /// </summary>
    public static DateTime Time => DateTime.Now;
    public DateTime Now => Time;

    #region Time utils

    /// <summary>
    /// Offset for the current moment, so it changes with daylight saving; for example +90 minutes
    /// gives 90.
    /// </summary>
    public static int UtcOffsetInMinutes => (int)TimeZoneInfo.Local.GetUtcOffset(Time).TotalMinutes;

    public static string ToLocalDateString(DateTime dateTime)
    {
        return dateTime.ToString("d");
    }

    public static string ToLocalDateTimeString(DateTime dateTime)
    {
        return dateTime.ToString("g");
    }

    /// <summary>
    /// Below one hour gives minutes and seconds, such as 05:07. From one hour gives hours too, such
    /// as 1:05:07. Days are not shown, so 25 hours prints as 1:00:00.
    /// </summary>
    public static string FormatTimeSpan(TimeSpan duration)
    {
        var formatString = duration.TotalHours >= 1
            ? @"h\:mm\:ss"
            : @"mm\:ss";
        return duration.ToString(formatString);
    }

    #endregion

    #region Session

    /// <summary>
    /// Raises zero at once, then restarts the timer so ticks land on whole seconds after this
    /// start.
    /// </summary>
    public void OnNewSession()
    {
        _sessionStart = Now;
        RaiseSessionDuration();
        RestartTimer(_sessionDurationTimer);
    }

    public void OnVentilationStart()
    {
        _ventilationStart = Now;
        RaiseVentilationDuration();
        RestartTimer(_ventilationDurationTimer);
    }

    private DateTime? _sessionStart;
    public DateTime SessionStart => _sessionStart ?? throw new InvalidOperationException("Session not started");
    
    /// <summary>
    /// Milliseconds since session start for least data overhead in sync commands.
    /// </summary>
    public int Timestamp => (int)OngoingSessionDuration.TotalMilliseconds;

    public DateTime VentilationStart => _ventilationStart ?? throw new InvalidOperationException("Ventilation not started");

    public TimeSpan OngoingSessionDuration => Now.Subtract(SessionStart);
    public TimeSpan OngoingVentilationDuration => Now.Subtract(VentilationStart); 

    /// <summary>
    /// Ventilation ends with the session, so TotalVentilationDuration measures from the last
    /// ventilation start to the session end.
    /// </summary>
    public void OnSessionEnd()
    {
        _sessionEnd = Now;
        _ventilationEnd = _sessionEnd;
        _sessionDurationTimer.Stop();
        _ventilationDurationTimer.Stop();
    }

    private DateTime? _sessionEnd;
    public DateTime SessionEnd => _sessionEnd ?? throw new InvalidOperationException("Session not ended");
    public TimeSpan TotalSessionDuration => SessionEnd.Subtract(SessionStart);

    private DateTime? _ventilationStart;
    private DateTime? _ventilationEnd;
    public DateTime VentilationEnd => _ventilationEnd ?? throw new InvalidOperationException("Ventilation not ended");
    public TimeSpan TotalVentilationDuration => VentilationEnd.Subtract(VentilationStart);

    #endregion

    #region SessionDuration

    /// <summary>
    /// Both timers wait for the matching start, as their ticks call Ongoing* durations, which
    /// throw until that start has been set.
    /// </summary>
    private Timer MakeSecondsTimer()
    {
        return new Timer
        {
            Interval = 1000.0,
            AutoReset = true,
            Enabled = false
        };
    }

    private void OnSessionDurationWholeSecond(object sender, ElapsedEventArgs e)
    {
        RaiseSessionDuration();
    }

    private void RaiseSessionDuration()
    {
        SessionDurationWholeSecond?.Invoke(this, OngoingSessionDuration);
    }

    private void OnVentilationDurationWholeSecond(object sender, ElapsedEventArgs e)
    {
        RaiseVentilationDuration();
    }

    private void RaiseVentilationDuration()
    {
        VentilationDurationWholeSecond?.Invoke(this, OngoingVentilationDuration);
    }

    #endregion

    /// <summary>
    /// Stop then Start resets the one-second interval so the next tick is a full second away.
    /// </summary>
    private void RestartTimer(Timer timer)
    {
        // Restart the timer from zero
        timer.Stop();
        timer.Start();
    }

}
