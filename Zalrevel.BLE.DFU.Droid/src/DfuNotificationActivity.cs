/*
 * An activity that calls Finish inside OnCreate, so opening it from the update notification shows
 * nothing.
 */
using Android.App;

namespace Zalrevel.BLE.DFU.Droid
{
    internal class DfuNotificationActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Finish();
        }
    }
}
