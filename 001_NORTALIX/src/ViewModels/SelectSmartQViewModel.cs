/*
 * Loads the booking date, time and channel name for one shipment and channel from the shipment
 * service, and exposes them to a confirmation dialog, with the date reformatted for display.
 */
using NORTALIX.Services;
using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    public class SelectSmartQViewModel : BaseViewModel
    {
        IShipmentService shipmentSvc;
        /// <summary>
        /// This initial instance is replaced by the service result in the constructor.
        /// </summary>
        SMQBookingModel smqBooking = new SMQBookingModel();

        private string _bookingDate;
        private string _bookingTime;
        private string _channelName;

        public string DialogTitle { get; set; }

        public string ConfirmMessage { get; set; }
        public string BookingDate
        {
            get => _bookingDate;
            set
            {
                SetProperty(ref _bookingDate, value);
            }
        }

        public string BookingTime
        {
            get => _bookingTime;
            set
            {
                SetProperty(ref _bookingTime, value);
            }
        }

        public string ChannelName
        {
            get => _channelName;
            set
            {
                SetProperty(ref _channelName, value);
            }
        }

        public SelectSmartQViewModel(string ShipmentNo, string ChannelId)
        {
            shipmentSvc = new ShipmentService();
            // The service call sits outside the try, so an exception it throws reaches the caller.
            // Only the field copying below is guarded.
            smqBooking = shipmentSvc.GetSmartQDetail(ShipmentNo, ChannelId);
            try
            {
                // A null result leaves all three values null. The backing fields are assigned
                // directly here, which bypasses the property setters.
                if (smqBooking != null)
                {
                    _bookingTime = smqBooking.BookingTime;
                    _channelName = smqBooking.ChannelName;
                    // Turns a BookingDate whose first ten characters are "yyyy-MM-dd" into
                    // "dd/MM/yyyy", for example "2020-03-15" becomes "15/03/2020". A shorter
                    // string throws and is swallowed by the empty catch below, which leaves the
                    // date null.
                    _bookingDate = smqBooking.BookingDate.Substring(8, 2) + "/" + smqBooking.BookingDate.Substring(5, 2) + "/" + smqBooking.BookingDate.Substring(0, 4);
                }
            }
            catch { }
        }
    }
}
