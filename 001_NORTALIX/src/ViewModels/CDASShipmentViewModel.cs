using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Newtonsoft.Json;
using Xamarin.Forms;
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// Shows CDAS shipments split into those still to book at a plant and those already queued,
    /// and books, views or cancels their plant queues.
    /// </summary>
    public class CDASShipmentViewModel : BaseViewModel
    {
        #region Fields
        IShipmentService shipmentSvc;
        List<DriverShipmentModel> _checkinShipments;
        List<DriverShipmentModel> _onhandShipments;
        #endregion

        /// <summary>
        /// The shipments with notes queued at a plant (IsCDAS 1), narrowed to those notes.
        /// </summary>
        public List<DriverShipmentModel> CheckInShipments
        {
            get { return _checkinShipments; }
            set
            {
                SetProperty(ref _checkinShipments, value);
            }
        }

        /// <summary>
        /// The shipments with notes still to book (IsCDAS 0), narrowed to those notes.
        /// </summary>
        public List<DriverShipmentModel> OnHandShipments
        {
            get { return _onhandShipments; }
            set
            {
                SetProperty(ref _onhandShipments, value);
            }
        }

        public CDASShipmentViewModel(IEnumerable<DriverShipmentModel> cdasShipment)
        {
            shipmentSvc = new ShipmentService();

            CheckInCDASCommand = new Command<string>(CheckInCDAS);
            MoreDetailCommand = new Command<string>(ViewMoreDetail);
            CancleQueueCommand = new Command<string>(CancleQueue);

            Split(cdasShipment);
        }

        void Split(IEnumerable<DriverShipmentModel> shipments)
        {
            OnHandShipments = Having(shipments, 0);
            CheckInShipments = Having(shipments, 1);
        }

        /// <summary>
        /// Copies of the shipments that have notes with that IsCDAS, each holding only those notes,
        /// with its status text and weight in tonnes.
        /// </summary>
        List<DriverShipmentModel> Having(IEnumerable<DriverShipmentModel> shipments, int isCDAS)
        {
            var list = new List<DriverShipmentModel>();
            foreach (var s in shipments)
            {
                var copy = JsonConvert.DeserializeObject<DriverShipmentModel>(JsonConvert.SerializeObject(s));
                copy.DeliveryNotes = copy.DeliveryNotes.Where(dn => dn.IsCDAS == isCDAS).ToList();
                if (copy.DeliveryNotes.Count > 0)
                {
                    copy.StatusDescription = Resources[copy.ShipmentStatus];
                    copy.TotalQuantity = copy.DeliveryNotes.Sum(dn => dn.SAPGIWeight / 1000);
                    list.Add(copy);
                }
            }
            return list;
        }

        /// <summary>
        /// The plant of a shipment's queue: the first item's plant of its first note, as
        /// ViewCDASDetail reads it.
        /// </summary>
        static string PlantOf(DriverShipmentModel shipment)
        {
            return shipment.DeliveryNotes[0].Items.FirstOrDefault()?.PlantCode;
        }

        public ICommand CheckInCDASCommand { get; private set; }
        /// <summary>
        /// Asks for the shipping point, then books the queue of that point's plant.
        /// </summary>
        private void CheckInCDAS(string ShipmentNo)
        {
            var currentShipment = OnHandShipments.Find(s => s.ShipmentNo == ShipmentNo);
            MessagingCenter.Unsubscribe<SelectPointPopup, DriverShipmentModel>(Application.Current, "SelectedPointCDA");
            MessagingCenter.Subscribe<SelectPointPopup, DriverShipmentModel>(Application.Current, "SelectedPointCDA", (senderX, arg) =>
            {
                MessagingCenter.Unsubscribe<SelectPointPopup, DriverShipmentModel>(Application.Current, "SelectedPointCDA");
                checkinBooking(arg);
            });
            PopupNavigation.Instance.PushAsync(new SelectPointPopup(currentShipment, "CDA"));
        }

        private async void checkinBooking(DriverShipmentModel shipment)
        {
            var booking = new CDASBookingModel
            {
                ShipmentNo = shipment.ShipmentNo,
                PlantNo = PlantOf(shipment),
                DriverCode = Settings.DriverLicense
            };
            bool booked = shipmentSvc.InsertCDASBooking(booking);
            Split(shipmentSvc.GetCDASQ(Settings.DriverLicense));
            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(Resources["CheckIn"], Resources[booked ? "BookQueueComplete" : "BookQueueNotComplete"], booked ? "COMPLETE" : "ALERT"), true);
        }

        public ICommand MoreDetailCommand { get; private set; }
        private void ViewMoreDetail(string ShipmentNo)
        {
            var currentShipment = CheckInShipments.Find(s => s.ShipmentNo == ShipmentNo);
            Application.Current.MainPage.Navigation.PushAsync(new ViewCDASDetail(currentShipment));
        }

        public ICommand CancleQueueCommand { get; private set; }
        /// <summary>
        /// Asks to confirm; only an "IsConfirm" answer of "Yes" cancels the plant's queue.
        /// </summary>
        private void CancleQueue(string ShipmentNo)
        {
            string plantNo = PlantOf(CheckInShipments.Find(s => s.ShipmentNo == ShipmentNo));
            MessagingCenter.Unsubscribe<ConfirmDeleteQueue, string>(Application.Current, "IsConfirm");
            MessagingCenter.Subscribe<ConfirmDeleteQueue, string>(Application.Current, "IsConfirm", (senderX, arg) =>
            {
                MessagingCenter.Unsubscribe<ConfirmDeleteQueue, string>(Application.Current, "IsConfirm");
                if (arg == "Yes")
                {
                    deleteQueue(ShipmentNo, plantNo);
                }
            });
            PopupNavigation.Instance.PushAsync(new ConfirmDeleteQueue(ShipmentNo, plantNo));
        }

        private async void deleteQueue(string ShipmentNo, string plantNo)
        {
            bool deleted = shipmentSvc.DeleteCDASBooking(ShipmentNo, plantNo);
            Split(shipmentSvc.GetCDASQ(Settings.DriverLicense));
            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(Resources["CancleQueue"], Resources[deleted ? "CancelSmartQueueComplete" : "CancelSmartQueueNotComplete"], deleted ? "COMPLETE" : "ALERT"), true);
        }
    }
}
