using System;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace NORTALIX.Views
{
    /// <summary>
    /// The driver's hub, opened after login and after each step of a shipment: a tab for each page
    /// that needs no shipment, and toolbar entries for the pages that act on the active shipment.
    /// </summary>
    public class DriverHome : TabbedPage
    {
        public DriverHome()
        {
            Title = Settings.DriverName;
            var delivery = new Shipment(Navigation);
            Children.Add(delivery);
            var shipments = (ShipmentViewModel)delivery.BindingContext;
            // Loading queues: the Check-in tab and the queue-booking page.
            Children.Add(new MenuCheckIn());
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["QueueBooking"], null, () => Navigation.PushAsync(new QueueBooking())));
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["TakePictures"], null, () =>
            {
                if (shipments.ActiveShipment != null)
                    Navigation.PushAsync(new TakePictures(shipments.ActiveShipment));
            }));

            // Reports: the Report tab, abnormality and e-book on the toolbar, the video trailer.
            Children.Add(new SummaryReport());
            Children.Add(new DriverProfile());
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["Abnormality"], null, () => Navigation.PushAsync(new Abnormality())));
            ToolbarItems.Add(new ToolbarItem(shipments.Resources["EBook"], null, () => Navigation.PushAsync(new EBookDelivery())));
            Appearing += ShowVideoTrailer;
        }

        /// <summary>
        /// Shows the video trailer once after a sign-in (which clears LastVideoPlay) when the
        /// driver's account asks for it, and records when it was shown.
        /// </summary>
        void ShowVideoTrailer(object sender, EventArgs e)
        {
            if (Equals(App.GetApplicationProperty(App.IsVideoTrailer), true) && string.IsNullOrEmpty(Settings.LastVideoPlay))
            {
                Settings.LastVideoPlay = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                PopupNavigation.Instance.PushAsync(new VideoTrailerDialog());
            }
        }
    }
}
