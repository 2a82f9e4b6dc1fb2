// Stands in for Xamarin.Forms.Maps.Pin of the Xamarin.Forms.Maps package.
using System;

namespace Xamarin.Forms.Maps
{
    public class Pin
    {
        public Position Position { get; set; }

        public string Label { get; set; }

        /// <summary>Raised when the user taps the pin (SendClicked).</summary>
        public event EventHandler Clicked;

        /// <summary>The user taps the pin; called by the console launcher and by tests.</summary>
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
