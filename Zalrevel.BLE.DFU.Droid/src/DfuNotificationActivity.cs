using Android.App;

namespace Zalrevel.BLE.DFU.Droid
{
    internal class DfuNotificationActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Finishing right away means a notification tap shows no screen of its own.
            Finish();
        }
    }
}
