/*
 * Platform hook that reports the app's version string and integer build number.
 */
namespace NeoNatalie.Live.PlatformImplementations
{
    public interface IAppVersionProvider
    {
        string GetVersion();
        int GetBuild();
    }
}
