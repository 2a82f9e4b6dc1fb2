using System;

using NORTALIX.Models;
using NORTALIX.ViewModels;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    /// <summary>
    /// A ship-to typed by the driver, for a location the alternatives do not list: the shipment's
    /// notes are pointed at it and sent back as "InputPopup".
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InputPopup : PopupPage
    {
        readonly DriverShipmentModel shipment;

        public InputPopup(DriverShipmentModel shipment)
        {
            InitializeComponent();
            this.shipment = shipment;
            BindingContext = new BaseViewModel();
        }

        void btnConfirm_Clicked(object sender, EventArgs e)
        {
            foreach (DeliveryNoteModel note in shipment.DeliveryNotes)
            {
                note.ShipToAlt = new ShipToAltModel { ShipToCode = txtShipToCode.Text, ShipToName = txtShipToName.Text };
            }
            MessagingCenter.Send(this, "InputPopup", shipment);
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
