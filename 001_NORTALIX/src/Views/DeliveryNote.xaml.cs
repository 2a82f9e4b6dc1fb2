/*
 * Shows a shipment's delivery notes and lets the driver accept, reject or re-accept it. The
 * constructor picks the visible button group from the shipment status and the reject setting, then
 * binds a DeliveryNoteViewModel built from the shipment. Reject and re-accept push a ConfirmDialog
 * and wait for its "IsConfirm" message on Application.Current, dropping that subscription after
 * the first answer. Accept opens the Safety page behind a waiting popup.
 */
using NORTALIX.Models;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryNote : ContentPage
    {
        DeliveryNoteViewModel deliveryNoteVM;
        NORTALIX.Services.IShipmentService shipmentSvc;

        public DeliveryNote(Models.DriverShipmentModel shipment)
        {
            InitializeComponent();
            shipmentSvc = new Services.ShipmentService();

            // Only the exact status "ASSIGNED" shows the accept group; every other status shows
            // the re-accept group instead.
            if (shipment.ShipmentStatus == "ASSIGNED") { stkAcceptShipment.IsVisible = true; }
            else { stkReAcceptDrive.IsVisible = true; }

            btnReject.IsVisible = Settings.IsDriverReject;
            // With the reject button hidden, accept widens to fill the row alone.
            if (!Settings.IsDriverReject)
                btnAccept.HorizontalOptions = LayoutOptions.FillAndExpand;

            deliveryNoteVM = new DeliveryNoteViewModel(shipment);

            BindingContext = deliveryNoteVM;
        }

        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView listView = sender as ListView;
            DeliveryNoteModel deliveryNote = listView.SelectedItem as DeliveryNoteModel;

            // The tapped row's DeliveryNo is handed to the view model, which holds the delivery to
            // display.
            deliveryNoteVM.ShowDelivery(deliveryNote.DeliveryNo);

            BindingContext = deliveryNoteVM;
            // Clearing the selection lets the same row be tapped again later.
            listView.SelectedItem = null;
        }
        private async void btnReject_Clicked(object sender, EventArgs e)
        {
            var _popup = new Views.Popups.ConfirmDialog(deliveryNoteVM.Resources["ConfirmReject"], deliveryNoteVM.Resources["MsgConfirmReject"], "CONFIRM");
            await PopupNavigation.Instance.PushAsync(_popup);
            // The handler removes itself after any answer, confirmed or not, so a later dialog's
            // "IsConfirm" does not rerun this reject logic.
            MessagingCenter.Subscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm", async (ConfirmDialog senderX, bool arg) =>
            {
                if (arg) { 
                await shipmentSvc.UpdateStatus(deliveryNoteVM.ShipmentNo, "REJECT", "");
                // The Delivery tab reloads the shipments before it appears again.
                MessagingCenter.Send<App>((App)Application.Current, "OnRefreshShipment");
                // Popping returns to the previous page once the rejection is sent.
                await Navigation.PopAsync(true); 
                }
                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
            });
        }
        private void btnAccept_Clicked(object sender, EventArgs e)
        {
            // The waiting popup covers the push to Safety and is removed once that push completes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PopupNavigation.Instance.PushAsync(new Views.Popups.WaitingIndicator());
                await Navigation.PushAsync(new Safety(deliveryNoteVM.Shipment));
                await PopupNavigation.Instance.PopAsync();
            });
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled after popping this page directly.
            Navigation.PopAsync();
            return true;
        }
        private async void btnReAcceptDriver_Clicked(object sender, EventArgs e)
        {
            var _popup = new Views.Popups.ConfirmDialog(deliveryNoteVM.Resources["ConfirmInsert"], deliveryNoteVM.Resources["MsgInsertShipment"], "CONFIRM");
            await PopupNavigation.Instance.PushAsync(_popup);
            MessagingCenter.Subscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm", (ConfirmDialog senderX, bool arg) =>
            {
                if (arg)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(new Views.Popups.WaitingIndicator());

                        // The driver license from settings is set on the shipment before it is
                        // sent with ReAcceptDriver.
                        deliveryNoteVM.Shipment.DriverLicense = Settings.DriverLicense;
                        await shipmentSvc.ReAcceptDriver(deliveryNoteVM.Shipment);
                        // Replacing MainPage with a new NavigationPage starts a fresh stack at
                        // DriverHome, leaving this page behind.
                        Application.Current.MainPage = new NavigationPage(new DriverHome());
                        
                        await PopupNavigation.Instance.PopAsync();
                    });
                }
                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
            });
        }
    }
}
