/*
 * Splits a driver's shipments into an on-hand list and a Smart Queue check-in list by each
 * delivery note's IsSmartQ flag. It also drives the popups for checking in, viewing and cancelling
 * a queue booking. Each command finds the shipment by number, opens SelectPointPopup with a mode
 * code, and listens through MessagingCenter for the matching SelectedPoint message; the handler
 * navigates or continues the flow, then unsubscribes. Cancelling chains a SelectSmartQ
 * confirmation before calling DeleteSmartQ and DeleteSMQBooking, and on success resets the app to
 * the driver home page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;

namespace NORTALIX.ViewModels
{
    public class SmartQShipmentViewModel : BaseViewModel
    {
        #region Fields
        IShipmentService shipmentSvc;
        List<DriverShipmentModel> _checkinShipments;
        List<DriverShipmentModel> _onhandShipments;
        IEnumerable<DriverShipmentModel> _smartQshipment;
        #endregion

        public List<DriverShipmentModel> CheckInShipments
        {
            get { return _checkinShipments; }
            set
            {
                SetProperty(ref _checkinShipments, value);
            }
        }

        public List<DriverShipmentModel> OnHandShipments
        {
            get { return _onhandShipments; }
            set
            {
                SetProperty(ref _onhandShipments, value);
            }
        }

        public IEnumerable<DriverShipmentModel> SmartQshipment
        {
            get { return _smartQshipment; }
            set
            {
                SetProperty(ref _smartQshipment, value);
                OnPropertyChanged("SmartQshipment");
            }
        }

        public SmartQShipmentViewModel(IEnumerable<DriverShipmentModel> SmartQshipment)
        {
            shipmentSvc = new ShipmentService();

            // The parameter itself is narrowed to ACCEPT, ASSIGN and LOADING statuses, and this
            // narrowed sequence is what every list below is built from.
            SmartQshipment = SmartQshipment.Where(sm => sm.ShipmentStatus == "ACCEPT" || sm.ShipmentStatus == "ASSIGN" || sm.ShipmentStatus == "LOADING");

            MoreDetailCommand = new Command<string>(ViewMoreDetail);
            CancleQueueCommand = new Command<string>(CancleQueue);
            CheckInSmartQCommand = new Command<string>(CheckInSmartQ);
            
            _onhandShipments = SmartQshipment.ToList();
            // Totals are filled on the originals before the split, so the copies below carry
            // StatusDescription, TotalQuantity and QuantityUnit computed over all of a shipment's
            // notes, not just their share.
            _onhandShipments.ForEach(FillDisplayTotals);
            
            var Checkin = new List<DriverShipmentModel>();
            var Onhand = new List<DriverShipmentModel>();
            foreach (var original in _onhandShipments)
            {
                // Only shipments whose first note has a channel or truck type are listed.
                if (original.DeliveryNotes.FirstOrDefault()?.ChannelId != null || original.DeliveryNotes.FirstOrDefault()?.TruckTypeId != null)
                {
                    // A shipment whose notes mix both flags ends up in both lists. A new copy
                    // holding the IsSmartQ 0 notes goes on hand, and the original object, its
                    // notes cut to the IsSmartQ 1 ones, goes to check-in. For example, notes N1
                    // (flag 0) and N2 (flag 1) give an on-hand copy holding N1, named after N1's
                    // channel, and the original holding N2, named after N2's channel. Notes with
                    // any other flag value land in neither list.
                    DriverShipmentModel ship = new DriverShipmentModel();
                    var onhandNotes = new List<DeliveryNoteModel>();
                    var checkinNotes = new List<DeliveryNoteModel>();
                    ship.ShipmentNo = original.ShipmentNo;
                    ship.ShippingCode = original.ShippingCode;
                    ship.ShippingName = original.ShippingName;
                    ship.CarrierCode = original.CarrierCode;
                    ship.CarrierName = original.CarrierName;
                    ship.TruckLicense = original.TruckLicense;
                    ship.DriverLicense = original.DriverLicense;
                    ship.StatusDescription = original.StatusDescription;
                    ship.TotalQuantity = original.TotalQuantity;
                    ship.QuantityUnit = original.QuantityUnit;
                    ship.TmsMemo = original.TmsMemo;
                    //จัด data sort by deliveryNote เพื่อ single channel

                    onhandNotes = original.DeliveryNotes.Where(dn => dn.IsSmartQ == 0).ToList();
                    checkinNotes = original.DeliveryNotes.Where(dn => dn.IsSmartQ == 1).ToList();
                    
                    if (onhandNotes.Count() > 0)
                    {
                        ship.DeliveryNotes = onhandNotes;
                        ship.ShippingName = onhandNotes.FirstOrDefault().ChannelName;
                        Onhand.Add(ship);
                    }
                    if (checkinNotes.Count() > 0)
                    {
                        original.DeliveryNotes = checkinNotes;
                        original.ShippingName = checkinNotes.FirstOrDefault().ChannelName;
                        Checkin.Add(original);
                    }

                }
            }
            // CheckInSmartQ looks shipments up in the on-hand list set here, while CancleQueue and
            // ViewMoreDetail look them up in the check-in list.
            OnHandShipments = Onhand;
            CheckInShipments = Checkin;
        }
        public ICommand CheckInSmartQCommand { get; private set; }
        private void CheckInSmartQ(string ShipmentNo)
        {
            var currentShipment = _onhandShipments.Find(s => s.ShipmentNo == ShipmentNo);
            PopupNavigation.Instance.PushAsync(new Views.Popups.SelectPointPopup(currentShipment, "CIN"));

            // The handler is registered against the App instance and removes itself after the
            // first SelectedPointCIN message, so each command run reacts to one popup result. The
            // shipment the popup sends back, not the one looked up above, goes on to
            // checkinBooking.
            MessagingCenter.Subscribe<Views.Popups.SelectPointPopup, DriverShipmentModel>((App)Xamarin.Forms.Application.Current, "SelectedPointCIN", (senderX, arg) =>
            {
                checkinBooking(arg);
                MessagingCenter.Unsubscribe<Views.Popups.SelectPointPopup, DriverShipmentModel>((App)Xamarin.Forms.Application.Current, "SelectedPointCIN");
            });
        }

        public ICommand CancleQueueCommand { get; private set; }
        private void CancleQueue(string ShipmentNo)
        {
            var currentShipment = CheckInShipments.Find(s => s.ShipmentNo == ShipmentNo);
            // Mode SMD leads into the cancel flow in cancleBooking.
            PopupNavigation.Instance.PushAsync(new Views.Popups.SelectPointPopup(currentShipment, "SMD"));

            MessagingCenter.Subscribe<Views.Popups.SelectPointPopup, DriverShipmentModel>((App)Xamarin.Forms.Application.Current, "SelectedPointSMD", (senderX, arg) =>
            {
                cancleBooking(arg);
                MessagingCenter.Unsubscribe<Views.Popups.SelectPointPopup, DriverShipmentModel>((App)Xamarin.Forms.Application.Current, "SelectedPointSMD");
            });

        }

        public ICommand MoreDetailCommand { get; private set; }
        private void ViewMoreDetail(string ShipmentNo)
        {
            var currentShipment = CheckInShipments.Find(s => s.ShipmentNo == ShipmentNo);
            // Mode SMQ leads to the detail page; as in the other commands, the subscription is
            // dropped after its first message.
            PopupNavigation.Instance.PushAsync(new Views.Popups.SelectPointPopup(currentShipment, "SMQ"));

            MessagingCenter.Subscribe<Views.Popups.SelectPointPopup, DriverShipmentModel>((App)Xamarin.Forms.Application.Current, "SelectedPointSMQ", (senderX, arg) =>
            {
                viewMoreBooking(arg);
                MessagingCenter.Unsubscribe<Views.Popups.SelectPointPopup, DriverShipmentModel>((App)Xamarin.Forms.Application.Current, "SelectedPointSMQ");
            });
        }

        /// <summary>
        /// This is async void, so navigation failures are caught and ignored here and never reach
        /// the command's caller.
        /// </summary>
        private async void checkinBooking(DriverShipmentModel shipment)
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new ViewSmartQ(shipment));
            }
            catch (Exception ex)
            {

            }
        }

        private async void viewMoreBooking(DriverShipmentModel shipment)
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new ViewSmartQDetail(shipment));
            }
            catch (Exception ex)
            {

            }
        }
        private async void cancleBooking(DriverShipmentModel shipment)
        {
            // Pops the topmost popup before pushing the SelectSmartQ confirmation.
            await PopupNavigation.Instance.PopAsync(animate: true);

            
            try
            {
                // The channel and the reserved number both come from the shipment's first delivery
                // note.
                await PopupNavigation.Instance.PushAsync(new SelectSmartQ(shipment.ShipmentNo, shipment.DeliveryNotes[0].ChannelId), animate: true);

                MessagingCenter.Subscribe<SelectSmartQ, string>((App)Xamarin.Forms.Application.Current, "IsConfirm", (senderX, arg) =>
                {
                    // Only the reply "Yes" triggers deletion, but any reply removes the IsConfirm
                    // subscription, so the handler runs once.
                    if (arg == "Yes")
                    {
                        deleteSmartQueue(shipment.ShipmentNo, shipment.DeliveryNotes[0].ChannelId, shipment.DeliveryNotes[0].ReservedNo);
                    }
                    MessagingCenter.Unsubscribe<SelectSmartQ, string>((App)Xamarin.Forms.Application.Current, "IsConfirm");
                });

            }
            catch (Exception ex)
            {

            }

        }

        private async void deleteSmartQueue(string ShipmentNo, string ChannelId, string reservedNo)
        {
            IShipmentService shipmentSvc = new ShipmentService();

            // The waiting indicator is pushed first and popped on both branches before the result
            // dialog is shown.
            await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), animate: true);

            // Success means DeleteSmartQ returned exactly the string "success"; only then is
            // DeleteSMQBooking called for the shipment and channel.
            if (shipmentSvc.DeleteSmartQ(reservedNo) == "success")
            {
                shipmentSvc.DeleteSMQBooking(ShipmentNo, ChannelId);
                await PopupNavigation.Instance.PopAsync(animate: true);

                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", Resources["CancelSmartQueueComplete"], "COMPLETE"), animate: true);
                // Replacing MainPage with a new NavigationPage on DriverHome drops the whole
                // navigation stack, so the driver starts again from home.
                Application.Current.MainPage = new NavigationPage(new DriverHome());


            }
            else
            {
                await PopupNavigation.Instance.PopAsync(animate: true);
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", Resources["CancelSmartQueueNotComplete"], "ALERT"), animate: true);
            }
        }


        private void FillDisplayTotals(DriverShipmentModel sm)
        {
            sm.StatusDescription = Resources[sm.ShipmentStatus];
            sm.TotalQuantity = sm.DeliveryNotes.Sum(w => w.Items.Sum(wit => wit.UnitQuantity));
            // TotalQuantity is the sum of each note's SAPGIWeight divided by 1000. QuantityUnit
            // comes from the first item of the first note and is null when there are no notes.
            sm.TotalQuantity = sm.DeliveryNotes.Sum(w => w.SAPGIWeight / 1000);
            sm.QuantityUnit = sm.DeliveryNotes.FirstOrDefault()?.Items.FirstOrDefault()?.QuantityUnit;
        }
    }
}
