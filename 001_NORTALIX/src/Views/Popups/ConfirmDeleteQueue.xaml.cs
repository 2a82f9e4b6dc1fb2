/*
 * Popup that asks whether to delete the queue for one shipment and plant, and reports the answer
 * to the rest of the app through MessagingCenter rather than a return value.
 */
using System;
using NORTALIX.ViewModels;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmDeleteQueue : PopupPage
    {
        ConfirmDeleteQueueViewModel confirmDeleteQueueVM;
        string shipmentNo;
        string plantNo;
        public ConfirmDeleteQueue(string ShipmentNo,string PlantNo)
        {
            InitializeComponent();

            shipmentNo = ShipmentNo; 
            plantNo = PlantNo;


            // The view model is built from the shipment and plant numbers and becomes the binding
            // context below.
            confirmDeleteQueueVM = new ConfirmDeleteQueueViewModel(ShipmentNo, PlantNo);
             
            imageWarning.Source = "AlertWarning";
    
          
            BindingContext = confirmDeleteQueueVM;
        }


        private void btnBack_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);
        }

        private async void btnOkDetail_Clicked(object sender, EventArgs e)
        {
            // The popup is removed before the message is sent, so subscribers to IsConfirm that
            // use sender ConfirmDeleteQueue and a string argument receive Yes or No only after it
            // has closed.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            MessagingCenter.Send(this, "IsConfirm", "Yes");
        }
        private async void btnCancelQueue_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true); 
            MessagingCenter.Send(this, "IsConfirm", "No");
        }
 
    }
}
