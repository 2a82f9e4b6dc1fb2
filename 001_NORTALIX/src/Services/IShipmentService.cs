/*
 * Declares the shipment operations callers depend on: reading a driver's shipments by licence,
 * changing shipment status, and creating, reading and deleting SmartQ and CDAS bookings. Only the
 * status changes, the re-accept and the document sending are awaited.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface IShipmentService
    {
        IEnumerable<DriverShipmentModel> GetOnHand(string DriverLicense);
        Task<ResponseModel> UpdateStatus(string ShipmentNo, string Status, string RejectReason);

        /// <summary>
        /// This overload of the status change also passes delivery notes. Both overloads take a
        /// reject reason.
        /// </summary>
        Task<ResponseModel> UpdateStatus(string ShipmentNo, string Status, List<DeliveryNoteModel> DeliveryNotes, string RejectReason);

        Task<ResponseModel> ReAcceptDriver(DriverShipmentModel Shipment);

        bool UpdateReturnProduct(DriverShipmentModel driverShipment);

        TruckGPSDataModel GetLatLngTruckAPI(string truckLicense);

        Task<bool> SendInterfaceDocumentDN(string ShipmentNo, string deliveryNo);

        bool UpdateSMQBooking(SMQBookingModel smqBooking);
        IEnumerable<DriverShipmentModel> GetSmartQ(string DriverLicense);
        bool DeleteSMQBooking(string ShipmentNo, string ChannelId);

        /// <summary>
        /// Removes by reservation number and answers with a string, unlike the booking deletions
        /// that return bool.
        /// </summary>
        string DeleteSmartQ(string reservedNo);
        SMQBookingModel GetSmartQDetail(string ShipmentNo, string ChannelId);

        IEnumerable<DriverShipmentModel> GetCDASQ(string DriverLicense);
        bool InsertCDASBooking(CDASBookingModel cdasBooking);

        bool DeleteCDASBooking(string ShipmentNo, string plantNo);
    }
}
