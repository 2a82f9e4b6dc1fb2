/*
 * Shows a shipment's e-shipment page in an embedded web view. The constructor builds the view
 * model first, since the page address is made from its shipment number, then loads that address
 * and binds the view model. Two web view handlers show a loading label while a page loads and hide
 * it when loading ends.
 */
namespace NORTALIX.Views
{
    using System;
    using NORTALIX.Models;
    using NORTALIX.ViewModels;
    using NORTALIX.Views.Popups;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewEShipment : ContentPage
    {
        // Variables declaration
        private ViewEShipmentViewModel viewEShipmentVM;

        /// <summary>
        /// Full address loaded into the web view; set once in the constructor.
        /// </summary>
        public string eShipmentLink;
        /// <summary>
        /// Initializes a new instance of the <see cref="ViewEShipment"/> class.
        /// </summary>
        /// <param name="shipment">DriverShipmentModel.</param>
        public ViewEShipment(DriverShipmentModel shipment)
        {
            this.InitializeComponent();
            this.viewEShipmentVM = new ViewEShipmentViewModel(shipment);
            // Only the fixed page name is appended, with no separator added, so BaseURL must
            // already end with one.
            this.eShipmentLink =  Settings.BaseURL + "EShipmentEN.html?id=" + this.viewEShipmentVM.ShipmentNo;
            this.webView.Source = this.eShipmentLink;
            this.BindingContext = this.viewEShipmentVM;
        }
        #region Wedview navigatation
        private void webviewNavigating(System.Object sender, WebNavigatingEventArgs e)
        {
            // Shown on each navigation start, including redirects and link clicks inside the page.
            this.labelLoading.IsVisible = true;
        }

        private void webviewNavigated(System.Object sender, WebNavigatedEventArgs e)
        {
            this.labelLoading.IsVisible = false;
        }
       
        #endregion
        /// <summary>
        /// When user tab back button.
        /// </summary>
        /// <returns>True, as the back press is handled here.</returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled; the pop is started without awaiting
            // it.
            this.Navigation.PopAsync();
            return true;
        }
    }
}
