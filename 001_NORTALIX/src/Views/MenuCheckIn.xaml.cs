/*
 * Offers the driver two check-in lists, SmartQ and CDAS. Each tap handler disables its own button
 * and shows a waiting popup while it loads the shipments for Settings.DriverLicense through
 * ShipmentService. It then removes the popup and either pushes the list page with the results or
 * shows a warning dialog when there are none, and re-enables the button. SmartQ results are also
 * filtered by status and kept only when their first delivery note has a channel.
 */
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MenuCheckIn : ContentPage
    {
        private MenuCheckInViewModel menuCheckInVM;
        IShipmentService shipmentSvc = new ShipmentService();
        /// <summary>
        /// smartQshipment holds the status-filtered query, and smartQshipmentHasChannel holds the
        /// subset that is handed to SmartQShipment.
        /// </summary>
        IEnumerable<DriverShipmentModel> smartQshipment = new List<DriverShipmentModel>();
        List<DriverShipmentModel> smartQshipmentHasChannel = new List<DriverShipmentModel>();
        IEnumerable<DriverShipmentModel> cDasQshipment = new List<DriverShipmentModel>();

        public MenuCheckIn()
        {
            InitializeComponent();
            menuCheckInVM = new MenuCheckInViewModel();
            BindingContext = menuCheckInVM;
        }

        private async void SmartQ_Tapped(object sender, EventArgs e)
        {
            // Disabling the button stops a second tap from starting another load while this one
            // runs.
            OncilckCheckInSmartQ.IsEnabled = false;
            await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), true);
            smartQshipment = new List<DriverShipmentModel>();
            smartQshipmentHasChannel = new List<DriverShipmentModel>();

            smartQshipment = shipmentSvc.GetSmartQ(Settings.DriverLicense);
            // Only ACCEPT, ASSIGN and LOADING are kept. Where is deferred, so the filter only runs
            // inside the foreach below.
            smartQshipment = smartQshipment.Where(smq => smq.ShipmentStatus == "ACCEPT" || smq.ShipmentStatus == "ASSIGN" || smq.ShipmentStatus == "LOADING");
            foreach (var sq in smartQshipment)
            {
                // Only the first delivery note is checked, so a shipment with an empty
                // DeliveryNotes list throws here.
                if (sq.DeliveryNotes[0].ChannelId != null)
                {
                    smartQshipmentHasChannel.Add(sq);
                }
            }
            await PopupNavigation.Instance.PopAsync(true);

            // For example, three active shipments with a channel on only one of them give
            // SmartQShipment a list of one.
            if (smartQshipmentHasChannel.Count() > 0)
            {
                await this.Navigation.PushAsync(new SmartQShipment(smartQshipmentHasChannel));
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(
                        menuCheckInVM.Resources["Warning"], 
                        menuCheckInVM.Resources["NoneShiment"], "ALERT"), true);
            }
            OncilckCheckInSmartQ.IsEnabled = true;
        }

        private async void CDAS_Tapped(object sender, EventArgs e)
        {
            OncilckCheckInCDAS.IsEnabled = false;
            await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), true);
            cDasQshipment = new List<DriverShipmentModel>();

            // CDAS shipments are passed on as returned, with no status filter.
            cDasQshipment = shipmentSvc.GetCDASQ(Settings.DriverLicense);
            await PopupNavigation.Instance.PopAsync(true);
            if (cDasQshipment.Count() > 0)
            {
                await this.Navigation.PushAsync(new CDASShipment(cDasQshipment));
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(menuCheckInVM.Resources["Warning"], menuCheckInVM.Resources["NoneShiment"], "ALERT"), true);
            }
            OncilckCheckInCDAS.IsEnabled = true;
        }
    }
}
