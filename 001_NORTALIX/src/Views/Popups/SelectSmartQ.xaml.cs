/*
 * A popup page that binds a SelectSmartQViewModel built from the shipment and channel values
 * passed to it, and hands the user's decision back to other pages through MessagingCenter. The
 * back button only closes the popup and sends nothing. The confirm and cancel buttons send an
 * "IsConfirm" message with "Yes" or "No", and each does so only after its awaited close of the
 * popup completes.
 */
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectSmartQ : Rg.Plugins.Popup.Pages.PopupPage
    {
        SelectSmartQViewModel smartQVM;
        string shipmentNo; string channelId;
        public SelectSmartQ(string ShipmentNo , string ChannelId)
        {
            InitializeComponent();
            shipmentNo = ShipmentNo;
            channelId = ChannelId;
            smartQVM = new SelectSmartQViewModel(shipmentNo, channelId);
            // The warning icon is set in code by its resource name rather than bound through the
            // view model.
            imageWarning.Source = "AlertWarning";           
            this.BindingContext = smartQVM;
        }

        private void btnBack_Clicked(object sender, EventArgs e)
        {
            // This close is not awaited and sends no "IsConfirm" message, so subscribers get no
            // answer in this case.
            PopupNavigation.Instance.PopAsync(true);
        }

        private async void btnOkDetail_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);

            // Subscribers listen for SelectSmartQ as the sender type with a string argument, and
            // must compare it with "Yes" or "No".
            MessagingCenter.Send(this, "IsConfirm", "Yes");
        }

        private async void btnCancelQueue_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
            MessagingCenter.Send(this, "IsConfirm", "No");
        }
    }
}
