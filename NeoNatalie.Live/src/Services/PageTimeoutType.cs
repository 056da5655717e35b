/*
 * Page timeout choices; Never is the default value because it is the first member.
 */
using Microsoft.AppCenter.Crashes;

namespace NeoNatalie.Live.Services
{
    public enum PageTimeoutType
    {
        Never,
        Quick,
        Slow,
    }
}
