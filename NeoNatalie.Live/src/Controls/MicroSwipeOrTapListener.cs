/*
 * Raises one event when the user taps a view or, on Android only, pans it by no more than a
 * twentieth of the screen width along either axis. The constructor attaches the gesture
 * recognizers to the given view. Pan updates record the running offset, and on completion that
 * offset is compared to the limit.
 */
using System;
using Xamarin.Forms;

namespace NeoNatalie.Live.Controls
{
    public class MicroSwipeOrTapListener
    {
        private readonly double _microSwipeMaxLength;
        private double _translatedX;
        private double _translatedY;
        public event EventHandler MicroSwipeOrTapHasHappened;

        public MicroSwipeOrTapListener(View view, double screenWidth)
        {
            // For a 400-unit-wide screen the limit is 20, so a pan ending at offsets 15 and -18
            // (largest magnitude 18) still counts.
            _microSwipeMaxLength = screenWidth / 20;

            if (Device.RuntimePlatform == Device.Android)
            {
                var panGesture = new PanGestureRecognizer();
                panGesture.PanUpdated += OnPanUpdated;
                view.GestureRecognizers.Add(panGesture);
            }

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapped;
            view.GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // Taps pass the tapped view's sender through, while pans pass this listener as the
            // sender.
            MicroSwipeOrTapHasHappened?.Invoke(sender, e);
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // The check on completion reads these stored values, not the Completed event's
                    // own offsets.
                    _translatedX = e.TotalX;
                    _translatedY = e.TotalY;
                    break;
                case GestureStatus.Running:
                    _translatedX = e.TotalX;
                    _translatedY = e.TotalY;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                case GestureStatus.Completed:
                    // The event fires once, when a pan ends within the limit.
                    if (Math.Max(Math.Abs(_translatedX), Math.Abs(_translatedY)) <= _microSwipeMaxLength)
                    {
                        MicroSwipeOrTapHasHappened?.Invoke(this, e);
                    }

                    break;
                case GestureStatus.Canceled:
                    break;
            }
        }
    }
}
