using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using NORTALIX.Models;
using NORTALIX.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    /// <summary>
    /// Lists the points of a shipment (or of several) for one location type; choosing one sends
    /// "SelectedPoint" + type with the shipment narrowed to the delivery notes at that point.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPointPopup : PopupPage
    {
        readonly List<DriverShipmentModel> shipments;
        readonly string locationType;

        public SelectPointPopup(DriverShipmentModel shipment, string type)
        {
            InitializeComponent();
            shipments = new List<DriverShipmentModel> { shipment };
            locationType = type;
            BindingContext = new SelectPointPopupViewModel(shipment, type);
        }

        /// <summary>
        /// The ship-to points of several shipments; the choice is sent as "SelectedPoint".
        /// </summary>
        public SelectPointPopup(List<DriverShipmentModel> shipments)
        {
            InitializeComponent();
            this.shipments = shipments;
            BindingContext = new SelectPointPopupViewModel(shipments);
        }

        /// <summary>
        /// Shows the popup and hands the point chosen there to the action, once: a popup closed
        /// without a choice leaves no handler behind for the next one.
        /// </summary>
        public void Show(Action<DriverShipmentModel> chosen)
        {
            var app = (App)Application.Current;
            var message = "SelectedPoint" + locationType;
            PopupNavigation.Instance.PushAsync(this);
            MessagingCenter.Unsubscribe<SelectPointPopup, DriverShipmentModel>(app, message);
            MessagingCenter.Subscribe<SelectPointPopup, DriverShipmentModel>(app, message, (sender, point) =>
            {
                MessagingCenter.Unsubscribe<SelectPointPopup, DriverShipmentModel>(app, message);
                chosen(point);
            });
        }

        /// <summary>
        /// The note's code that this type's points are grouped by.
        /// </summary>
        string PointCode(DeliveryNoteModel note)
        {
            switch (locationType)
            {
                case "ORG":
                case "CDA":
                    return note.ShippingCode;
                case "CIN":
                case "SMQ":
                case "SMD":
                    return note.ChannelId;
                default:
                    return note.ShipToCode;
            }
        }

        void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var point = (CheckedPointModel)e.Item;
            var shipment = shipments.First(s => s.ShipmentNo == point.ShipmentNo);
            // A copy, so that the shipment shown behind the popup keeps all its notes.
            var selected = JsonConvert.DeserializeObject<DriverShipmentModel>(JsonConvert.SerializeObject(shipment));
            selected.DeliveryNotes = selected.DeliveryNotes.Where(dn => PointCode(dn) == point.LocationCode).ToList();
            MessagingCenter.Send(this, "SelectedPoint" + locationType, selected);
            // Some receivers close the popup themselves (the SmartQ cancel, ViewMap); closing a
            // popup that is already closing waits for that same closing.
            PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
