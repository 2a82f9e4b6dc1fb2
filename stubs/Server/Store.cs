// Stands in for the data behind the company's servers: an in-memory store loaded from seed.json
// and changed by the calls. Lock the store (lock (store)) around any read or change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using NORTALIX.Models;

namespace NORTALIX.Server
{
    public class Store
    {
        public string AppVersion { get; set; }
        public List<UserLoginModel> Users { get; set; } = new List<UserLoginModel>();
        public List<DeviceRecord> Devices { get; set; } = new List<DeviceRecord>();
        public List<LoginRecord> Logins { get; set; } = new List<LoginRecord>();
        public List<ProfileRecord> Profiles { get; set; } = new List<ProfileRecord>();
        public List<DriverShipmentModel> Shipments { get; set; } = new List<DriverShipmentModel>();
        public List<ImageRecord> Images { get; set; } = new List<ImageRecord>();
        public List<DocumentRecord> Documents { get; set; } = new List<DocumentRecord>();
        public List<SmartQChannel> Channels { get; set; } = new List<SmartQChannel>();
        public List<SMQBookingModel> SmartQBookings { get; set; } = new List<SMQBookingModel>();
        public List<CdasPlant> Plants { get; set; } = new List<CdasPlant>();
        public List<CDASBookingModel> CdasBookings { get; set; } = new List<CDASBookingModel>();
        public Dictionary<string, List<ShipToAltModel>> ShipToAlts { get; set; } = new Dictionary<string, List<ShipToAltModel>>();
        public List<SwitchRecord> Switches { get; set; } = new List<SwitchRecord>();
        public List<CheckListModel> CheckList { get; set; } = new List<CheckListModel>();
        public List<SaveCheckListModel> Checklists { get; set; } = new List<SaveCheckListModel>();
        public List<ReturnRecord> Returns { get; set; } = new List<ReturnRecord>();
        public List<GeoLocationModel> Tracings { get; set; } = new List<GeoLocationModel>();
        public List<AbnormalModel> Cases { get; set; } = new List<AbnormalModel>();
        public List<EBookingModel> Bookings { get; set; } = new List<EBookingModel>();
        public List<OtpRecord> Otps { get; set; } = new List<OtpRecord>();
        // Last numbers given out; a deleted booking's number is not given again.
        public int LastReservedNo { get; set; }
        public int LastQueueNo { get; set; }

        /// <summary>
        /// A text message (SMS) sent: the number and the text.
        /// </summary>
        public event Action<string, string> TextSent;

        /// <summary>
        /// Sends a text message to each number (nothing leaves this machine: the sending is
        /// announced with TextSent).
        /// </summary>
        public void SendText(IEnumerable<string> numbers, string text)
        {
            foreach (var number in numbers)
            {
                TextSent?.Invoke(number, text);
            }
        }

        public static Store Load(string path)
        {
            var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
            store.LastReservedNo = store.SmartQBookings.Select(b => Tail(b.ReservedNo)).DefaultIfEmpty(0).Max();
            store.LastQueueNo = store.CdasBookings.Select(b => Tail(b.Queue)).DefaultIfEmpty(0).Max();
            return store;
        }

        /// <summary>
        /// The number after the last '-', e.g. "RSV-0007" gives 7; 0 when there is none.
        /// </summary>
        static int Tail(string text)
        {
            int.TryParse((text ?? "").Split('-').Last(), out int n);
            return n;
        }

        /// <summary>
        /// A user by login name or by driver licence (the app logs in again with the UserId).
        /// </summary>
        public UserLoginModel FindUser(string name)
        {
            return Users.FirstOrDefault(u => string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase) || u.UserId == name);
        }

        public DriverShipmentModel FindShipment(string shipmentNo)
        {
            return Shipments.FirstOrDefault(s => s.ShipmentNo == shipmentNo);
        }

        /// <summary>
        /// A delivery note by number, within the shipment when one is given.
        /// </summary>
        public DeliveryNoteModel FindNote(string shipmentNo, string deliveryNo)
        {
            return Shipments.Where(s => string.IsNullOrEmpty(shipmentNo) || s.ShipmentNo == shipmentNo)
                .SelectMany(s => s.DeliveryNotes)
                .FirstOrDefault(dn => dn.DeliveryNo == deliveryNo);
        }

        public SMQBookingModel FindSmartQBooking(string shipmentNo, string channelId)
        {
            return SmartQBookings.FirstOrDefault(b => b.ShipmentNo == shipmentNo && b.ChannelId == channelId);
        }

        public CDASBookingModel FindCdasBooking(string shipmentNo, string plantNo)
        {
            return CdasBookings.FirstOrDefault(b => b.ShipmentNo == shipmentNo && b.PlantNo == plantNo);
        }

        /// <summary>
        /// Books the channel's first free slot for the shipment, or keeps the booking it already
        /// has there; null when the channel has no free slot.
        /// </summary>
        public SMQBookingModel BookSmartQ(DriverShipmentModel shipment, SmartQChannel channel)
        {
            var booking = FindSmartQBooking(shipment.ShipmentNo, channel.ChannelId);
            if (booking != null)
            {
                return booking;
            }
            string slot = channel.Slots.FirstOrDefault(t => !SmartQBookings.Any(b => b.ChannelId == channel.ChannelId && b.BookingDate == channel.BookingDate && b.BookingTime == t));
            if (slot == null)
            {
                return null;
            }
            LastReservedNo++;
            booking = new SMQBookingModel
            {
                ShipmentNo = shipment.ShipmentNo,
                ChannelId = channel.ChannelId,
                ChannelName = channel.ChannelName,
                RequestId = $"REQ-{LastReservedNo:0000}",
                ReservedNo = $"RSV-{LastReservedNo:0000}",
                BookingDate = channel.BookingDate,
                BookingTime = slot,
                TruckLicense = shipment.TruckLicense,
                DriverCode = shipment.DriverLicense
            };
            SmartQBookings.Add(booking);
            return booking;
        }
    }

    /// <summary>
    /// A queue channel of the SmartQ system: its slots are times on BookingDate.
    /// </summary>
    public class SmartQChannel
    {
        public string ChannelId { get; set; }
        public string ChannelName { get; set; }
        public string ShippingCode { get; set; }
        public string BookingDate { get; set; }
        public List<string> Slots { get; set; } = new List<string>();
    }

    /// <summary>
    /// A plant that queues trucks through CDAS.
    /// </summary>
    public class CdasPlant
    {
        public string PlantCode { get; set; }
        public string PlantName { get; set; }
        public string ShippingCode { get; set; }
    }

    public class DeviceRecord
    {
        public string UserName { get; set; }
        public string DeviceID { get; set; }
        public DateTime RegisteredDate { get; set; }
    }

    public class LoginRecord
    {
        public string UserId { get; set; }
        public string BearerToken { get; set; }
        public string DeviceID { get; set; }
        public DateTime LoginDate { get; set; }
    }

    public class ProfileRecord
    {
        public string UserId { get; set; }
        public DateTime ChangedDate { get; set; }
        public UserLoginModel Profile { get; set; }
    }

    public class ImageRecord
    {
        public string ShipmentNo { get; set; }
        public string LocationType { get; set; }
        public string LocationCode { get; set; }
        public string DeliveryNo { get; set; }
        public string ImageType { get; set; }
        public string FileName { get; set; }
        public int ImageSeq { get; set; }
        public bool IsSign { get; set; }
        public int Length { get; set; }
        public byte[] Bytes { get; set; }
        public DateTime SavedDate { get; set; }
    }

    public class DocumentRecord
    {
        public string ShipmentNo { get; set; }
        public string DeliveryNo { get; set; }
        public bool Found { get; set; }
        public string RequestedBy { get; set; }
        public DateTime RequestedDate { get; set; }
    }

    /// <summary>
    /// A one-time code made for a shipment's delivery and texted to its receivers.
    /// </summary>
    public class OtpRecord
    {
        public string ShipmentNo { get; set; }
        public string Code { get; set; }
        public string RequestedBy { get; set; }
        public List<string> SentTo { get; set; } = new List<string>();
        public string Text { get; set; }
        public DateTime SentDate { get; set; }
        public int WrongTries { get; set; }
        public DateTime? VerifiedDate { get; set; }
    }

    public class SwitchRecord
    {
        public string ShipmentNo { get; set; }
        public string DeliveryNo { get; set; }
        public string FromShipToCode { get; set; }
        public string FromShipToName { get; set; }
        public string ToShipToCode { get; set; }
        public string ToShipToName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTime SwitchedDate { get; set; }
    }

    public class ReturnRecord
    {
        public string ShipmentNo { get; set; }
        public string DeliveryNo { get; set; }
        public bool IsAllReturnGoods { get; set; }
        public string ReturnRemark { get; set; }
        public List<DeliveryItemModel> Items { get; set; } = new List<DeliveryItemModel>();
        public List<ImageDataModel> Images { get; set; } = new List<ImageDataModel>();
        public DateTime ReturnedDate { get; set; }
    }
}
