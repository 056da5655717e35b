using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace NeoNatalie.Live.Services;

public class Logger : Zalrevel.BLE.ILogger
{
    /// <summary>
    /// Usage example:
    /// Log.Error("Text", new Exception("Ex"), "my5", new Dictionary<string, string>{{"key", "value"}});
    /// </summary>
    public void Error(string text, Exception ex, string errorId, IDictionary<string, string> properties = null)
    {
        var defaultProperties = new Dictionary<string, string>()
        {
            { "errorID", errorId },
            { "text", text }
        };

        // A caller's dictionary is extended in place with errorID and text, replacing those of an
        // earlier call. If it is read-only, the write throws and is swallowed, and the error is
        // tracked with the caller's properties only.
        if (properties != null)
        {
            // Sometimes the Dictionary is not mutable, so we catch our own exception
            // and track the exception without properties.
            try
            {
                foreach (var entry in defaultProperties)
                {
                    properties[entry.Key] = entry.Value;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        // Without caller properties, only errorID and text are sent.
        Crashes.TrackError(ex, properties ?? defaultProperties);
    }

    /// <summary>
    /// Usage example:
    /// Log.Info("my6", new Dictionary<string, string>{{"key", "value"}});
    /// </summary>
    public void Info(string eventId, IDictionary<string, string> dict = null, string name = null)
    {
        // The name argument is not used; only the event id and dictionary reach Analytics.
        Analytics.TrackEvent(eventId, dict);
    }
}
