/*
 * Shows a popup with an alert message, an image identifier and a description through a bound view
 * model, and closes itself when the close control is tapped.
 */
using NORTALIX.Models;
using NORTALIX.ViewModels; 
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{ 
        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class AlertMessage : PopupPage
        {
            AlertMessageViewModel alertMessageVM;
            public AlertMessage(string AlertMessage, string AlertImg, string AlertDesc)
            {
                InitializeComponent();

            alertMessageVM = new AlertMessageViewModel();
            alertMessageVM.AlertMessage = AlertMessage;
            // The image argument is stored as the view model's AlertId.
            alertMessageVM.AlertId = AlertImg;
            alertMessageVM.Description = AlertDesc;
        
        BindingContext = alertMessageVM;
        }
 

         private void TapClose_Tapped(object sender, System.EventArgs e)
         {
             Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
         }
    }

}
