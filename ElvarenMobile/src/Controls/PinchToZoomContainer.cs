/*
 * Scales its content during a pinch, clamped between its normal size and four times it, around the
 * point where the pinch began.
 */
using System;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    /// <summary>
    /// Scales its content with a pinch, between its own size and four times it.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        /// <summary>
        /// The scale when the current pinch started; each update multiplies this value, not the
        /// previous update's result.
        /// </summary>
        private double _startScale = 1;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinchGesture);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
            {
                return;
            }

            switch (e.Status)
            {
                case GestureStatus.Started:
                    _startScale = Content.Scale;
                    Content.AnchorX = e.ScaleOrigin.X;
                    Content.AnchorY = e.ScaleOrigin.Y;
                    break;
                case GestureStatus.Running:
                    // Example: from 2, a pinch of 3 gives 6, clamped to 4; a pinch of 0.3 gives
                    // 0.6, raised to 1.
                    Content.Scale = Math.Min(Math.Max(1, _startScale * e.Scale), 4);
                    break;
            }
        }
    }
}
