/*
 * Platform hook that supplies the BLE adapter currently in use.
 */
using Zalrevel.BLE;

namespace NeoNatalie.Live.PlatformImplementations
{
    public interface IAdapterProvider
    {
        IAdapter GetCurrentAdapter();
    }
}
