/*
 * Lets a driver pick which checked point a shipment's delivery notes belong to, then publishes the
 * resulting shipment through MessagingCenter under "SwichingPopup" and closes. Both constructors
 * build a view model and bind it to the page. Tapping a list row copies the shipment's header
 * fields into a new shipment. It then either re-points every note to the tapped location or keeps
 * only the notes already addressed to it. A second button hands over to InputPopup and relays that
 * popup's result under the same message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NORTALIX.Models;
using NORTALIX.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace NORTALIX.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchingPopup : PopupPage
    {
        private SwitchingPopupViewModel switchingPopupVM;
        /// <summary>
        /// Set only by the first constructor; it seeds the InputPopup opened by the other-location
        /// button.
        /// </summary>
        private DriverShipmentModel _driverShipment;

        #region Pop
        public SwitchingPopup(DriverShipmentModel Shipment, List<ShipToAltModel> ShipTo, double Latitude, double Longitude)
        {
            _driverShipment = Shipment;
            this.switchingPopupVM = new SwitchingPopupViewModel(Shipment, ShipTo, Latitude, Longitude);
            this.initPage();
        }

        public SwitchingPopup(List<DriverShipmentModel> Shipments)
        {
            this.switchingPopupVM = new SwitchingPopupViewModel(Shipments);
            this.initPage();
        }

        /// <summary>
        /// Must run after switchingPopupVM is assigned, because the page binds to that instance.
        /// </summary>
        private void initPage()
        {
            InitializeComponent();
            this.BindingContext = switchingPopupVM;
        }

        void Handle_Tapped(
            System.Object sender,
            Xamarin.Forms.ItemTappedEventArgs e)
        {
            // The sender is the tapped ListView, and its selected row is expected to be a
            // CheckedPointModel.
            ListView lView = (ListView)sender;
            CheckedPointModel oCheckPoint = (CheckedPointModel)lView.SelectedItem;
            DriverShipmentModel shipment = this.switchingPopupVM.Shipment;

            DriverShipmentModel oShipmentNotes;

            // The first note's IsSwitching flag chooses the mode for the whole shipment.
            if (shipment.DeliveryNotes.FirstOrDefault().IsSwitching == true)
            {
                #region IF BACKUP
                oShipmentNotes = new DriverShipmentModel()
                {
                    ShipmentNo = shipment.ShipmentNo,
                    DriverLicense = shipment.DriverLicense,
                    DriverName = shipment.DriverName,
                    TruckLicense = shipment.TruckLicense,
                    PhotoTakings = shipment.PhotoTakings,
                    ShipmentStatus = shipment.ShipmentStatus,
                };

                // Every note keeps its place but gets the tapped point's code, name, address and
                // check-in coordinates as its alternate ship-to.
                foreach (DeliveryNoteModel item in shipment.DeliveryNotes)
                {
                    item.ShipToAlt.ShipToCode = oCheckPoint.LocationCode;
                    item.ShipToAlt.ShipToName = oCheckPoint.LocationName;
                    item.ShipToAlt.FullAddress = oCheckPoint.LocationAddr;
                    item.ShipToAlt.Latitude = oCheckPoint.CheckinLatitude;
                    item.ShipToAlt.Longitude = oCheckPoint.CheckinLongitude;
                    item.ShipToName = oCheckPoint.LocationName;
                }

                // The shipment's own DeliveryNotes collection is handed on rather than a copy, so
                // receivers get the notes just rewritten.
                oShipmentNotes.DeliveryNotes = shipment.DeliveryNotes;
                #endregion
            }
            else
            {
                oShipmentNotes = new DriverShipmentModel()
                {
                    ShipmentNo = shipment.ShipmentNo,
                    DriverLicense = shipment.DriverLicense,
                    DriverName = shipment.DriverName,
                    TruckLicense = shipment.TruckLicense,
                    PhotoTakings = shipment.PhotoTakings,
                    ShipmentStatus = shipment.ShipmentStatus,
                };

                // Example: notes with ShipToCode A, B, A and a tapped LocationCode A give a
                // shipment with two notes; if nothing matches, an empty list is sent.
                oShipmentNotes.DeliveryNotes = shipment.DeliveryNotes
                    .Where(dn => dn.ShipToCode == oCheckPoint.LocationCode)
                    .ToList();
            }
            // The message is sent before the popup closes, with this page as sender.
            MessagingCenter.Send(this, "SwichingPopup", oShipmentNotes);
            PopupNavigation.Instance.PopAsync(true);
        }

        private void btnOtherLocation_Clicked(object sender, EventArgs e)
        {
            // Closes this popup before InputPopup is pushed, so only one popup is left on the
            // stack.
            PopupNavigation.Instance.PopAsync(true);
            PopupNavigation.Instance.PushAsync(new InputPopup(this._driverShipment), true);
            // The subscription is keyed on the App instance; one left by an input popup that
            // closed without sending is removed first.
            MessagingCenter.Unsubscribe<InputPopup, DriverShipmentModel>(Application.Current, "InputPopup");
            // The handler rewraps InputPopup's shipment and removes itself after the first
            // message, so each opening relays at most one result.
            MessagingCenter.Subscribe<InputPopup, DriverShipmentModel>(Application.Current, "InputPopup", (sender2, arg) =>
            {
                DriverShipmentModel oShipmentNotes = new DriverShipmentModel()
                {
                    ShipmentNo = arg.ShipmentNo,
                    DriverLicense = arg.DriverLicense,
                    DriverName = arg.DriverName,
                    TruckLicense = arg.TruckLicense,
                    PhotoTakings = arg.PhotoTakings,
                    ShipmentStatus = arg.ShipmentStatus,
                };

                oShipmentNotes.DeliveryNotes = arg.DeliveryNotes;
                // Here this is the SwitchingPopup, so subscribers get the same sender type and
                // message name as after a list tap.
                MessagingCenter.Send(this, "SwichingPopup", oShipmentNotes);
                MessagingCenter.Unsubscribe<InputPopup, DriverShipmentModel>(Application.Current, "InputPopup");
            });
        }

        #endregion
    }
}
