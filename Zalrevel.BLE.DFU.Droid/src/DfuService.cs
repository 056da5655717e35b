using Android.App;
using Android.Util;

using Zalrevel.Dfu.Droid;

using Java.Lang;

namespace Zalrevel.BLE.DFU.Droid
{
    /// <summary>
    /// The [Service] attribute registers this class in the manifest so the initiator can launch it
    /// by its Java class.
    /// </summary>
    [Service]
    internal class DfuService : DfuBaseService
    {
        /// <summary>
        /// The update service runs without debug output.
        /// </summary>
        protected override bool IsDebug => false;
        protected override Class NotificationTarget => Class.FromType(typeof(DfuNotificationActivity));
    }
}
