/*
 * Builds the driver's shipment screen state from a list of on-hand shipments. It writes display
 * totals onto each shipment, picks one active shipment, and queues the rest, exposing the three as
 * bindable properties. The constructor works over a supplied list, and GetOnHand runs the same
 * selection over a fresh ShipmentService fetch for Settings.DriverLicense. The two commands
 * resolve a shipment number from the view and push a page for that shipment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;

namespace NORTALIX.ViewModels
{
    public class ShipmentViewModel : BaseViewModel
    {
        #region Fields
        DriverShipmentModel _activeShipment;
        string _jobNumber;
        List<DriverShipmentModel> _queueShipments;
        List<DriverShipmentModel> _onhandShipments;
        #endregion
        public DriverShipmentModel ActiveShipment
        {
            get { return _activeShipment; }
            set
            {
                SetProperty(ref _activeShipment, value);
            }
        }

        public List<DriverShipmentModel> QueueShipments
        {
            get { return _queueShipments; }
            set
            {
                SetProperty(ref _queueShipments, value);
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

        public string JobNumber
        {
            get { return _jobNumber; }
            set { SetProperty(ref _jobNumber, value); }
        }
        
        public ShipmentViewModel(IEnumerable<DriverShipmentModel> shipments, string JobNumber)
        {
            MoreDetailCommand = new Command<string>(ViewMoreDetail);
            ViewEShipmentCommand = new Command<string>(ViewEShipmentCommandFunc);

            _onhandShipments = shipments.ToList();
            _onhandShipments.ForEach(FillDisplayTotals);
            // The active shipment is the one with the earliest AcceptedDate among shipments whose
            // status is not in App.EXCEPT_STATUS, or null if none qualifies. For example, with A
            // accepted before B and both statuses outside that set, A is active.
            _activeShipment = _onhandShipments.Where(s => !App.EXCEPT_STATUS.Contains(s.ShipmentStatus)).OrderBy(o => o.AcceptedDate).FirstOrDefault();
            // The queue is every other shipment that is not COMPLETE. With A active, B is queued
            // and a COMPLETE shipment C is left out. The ?. on the active shipment lets the filter
            // still run when nothing is active.
            _queueShipments = _onhandShipments.Where(s => s.ShipmentStatus != "COMPLETE" && s.ShipmentNo != _activeShipment?.ShipmentNo)?.ToList();

            OnHandShipments = _onhandShipments;
            ActiveShipment = _activeShipment;
            QueueShipments = _queueShipments;
        }

        /// <summary>
        /// For the page of one job number; its shipments come from GetShipment.
        /// </summary>
        public ShipmentViewModel(string JobNumber) : this(new List<DriverShipmentModel>(), JobNumber)
        {
            // The chained constructor does not store its JobNumber argument, so the value is set
            // here.
            this.JobNumber = JobNumber;
        }

        /// <summary>
        /// Loads the driver's on-hand shipments (GetOnHand); the bindings show them.
        /// </summary>
        public Task GetShipment()
        {
            // GetOnHand runs synchronously, so the returned task is already complete and callers
            // awaiting it see the lists loaded.
            GetOnHand();
            return Task.CompletedTask;
        }

        public ICommand MoreDetailCommand { get; private set; }
        protected virtual void ViewMoreDetail(string ShipmentNo)
        {
            DriverShipmentModel currentShipment;
            // Lookup checks the active shipment first and then only the queue, so a number found
            // in neither gives null from List.Find.
            if (ShipmentNo == _activeShipment?.ShipmentNo)
            {
                currentShipment = _activeShipment;
            }
            else
            {
                currentShipment = _queueShipments.Find(s => s.ShipmentNo == ShipmentNo);
            }
            Application.Current.MainPage.Navigation.PushAsync(new DeliveryNote(currentShipment));
        }

        public ICommand ViewEShipmentCommand { get; private set; }
        private void ViewEShipmentCommandFunc(string ShipmentNo)
        {
            DriverShipmentModel currentShipment;
            if (ShipmentNo == _activeShipment?.ShipmentNo)
            {
                currentShipment = _activeShipment;
            }
            else
            {
                currentShipment = _queueShipments.Find(s => s.ShipmentNo == ShipmentNo);
            }
            Application.Current.MainPage.Navigation.PushAsync(new ViewEShipment(currentShipment));
        }

        public void GetOnHand()
        {
            // Kept so that a failed fetch or mapping puts the on-hand field back as it was; the
            // exception is swallowed and not rethrown.
            var previous = _onhandShipments;
            try
            {
                IShipmentService shipmentSvc = new ShipmentService();

                _onhandShipments = shipmentSvc.GetOnHand(Settings.DriverLicense).ToList();
                _onhandShipments.ForEach(sm =>
                {
                    sm.StatusDescription = Resources[sm.ShipmentStatus];
                });
                _onhandShipments.ForEach(FillDisplayTotals);

                _activeShipment = _onhandShipments.Where(s => !App.EXCEPT_STATUS.Contains(s.ShipmentStatus)).OrderBy(o => o.AcceptedDate).FirstOrDefault();
                _queueShipments = _onhandShipments.Where(s => s.ShipmentStatus != "COMPLETE" && s.ShipmentNo != _activeShipment?.ShipmentNo)?.ToList();

                OnHandShipments = _onhandShipments;
                ActiveShipment = _activeShipment;
                QueueShipments = _queueShipments;

                // The fields already hold the new lists before the setters run, so these explicit
                // notifications make bound views re-read all three.
                OnPropertyChanged("OnHandShipments");
                OnPropertyChanged("ActiveShipment");
                OnPropertyChanged("QueueShipments");
            }
            catch (Exception ex)
            {
                _onhandShipments = previous;

            }
        }

        private void FillDisplayTotals(DriverShipmentModel sm)
        {
            // Writes display values derived from the delivery notes onto the shipment itself. For
            // example, notes with ShippingCode X, X, Y and ShipToCode P, Q, Q give WeightUnit "3",
            // TotalWeight 2 and TotalVolume 2.
            sm.StatusDescription = Resources[sm.ShipmentStatus];

            sm.WeightUnit = Convert.ToString(sm.DeliveryNotes.Count());
            sm.TotalWeight = sm.DeliveryNotes.Select(dn => dn.ShippingCode).Distinct().Count();
            sm.TotalVolume = sm.DeliveryNotes.Select(dn => dn.ShipToCode).Distinct().Count();
            // Each note's SAPGIWeight is divided by 1000 before summing. QuantityUnit comes from
            // the first item of the first note and is null when there are no notes.
            sm.TotalQuantity = sm.DeliveryNotes.Sum(w => w.SAPGIWeight / 1000);
            sm.QuantityUnit = sm.DeliveryNotes.FirstOrDefault()?.Items.FirstOrDefault()?.QuantityUnit;

        }
        
    }
}
