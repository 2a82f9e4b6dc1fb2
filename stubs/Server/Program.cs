// Stands in for the company's servers that the app calls: the app API (/drvapi16/), the web site
// (/webapi/) and the pages the app's WebViews open, all answered from the in-memory Store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NORTALIX.Models;

namespace NORTALIX.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--urls");
            string url = i >= 0 && i + 1 < args.Length ? args[i + 1] : "http://127.0.0.1:5080";
            var app = ServerHost.Start(url);
            ServerHost.Store.TextSent += (number, text) => Console.WriteLine($"SMS to {number}: {text}");
            Console.WriteLine($"Server listening on {ServerHost.Address(app)}");
            app.WaitForShutdown();
        }
    }

    public static class ServerHost
    {
        static readonly string[] OffHand = { "COMPLETE", "REJECT" };
        static readonly string[] BeforeLoading = { "ASSIGNED", "CONFIRM", "LOADING" };

        /// <summary>
        /// The store of the server started last.
        /// </summary>
        public static Store Store { get; private set; }

        /// <summary>
        /// Starts a server on url (port 0 takes a free port) with a fresh store from seed.json and
        /// returns once it listens.
        /// </summary>
        public static WebApplication Start(string url)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);
            var store = Store.Load(Path.Combine(Path.GetDirectoryName(typeof(Store).Assembly.Location), "seed.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            Map(app, store);
            app.Start();
            Store = store;
            return app;
        }

        /// <summary>
        /// The base address the server listens on, e.g. "http://127.0.0.1:5080".
        /// </summary>
        public static string Address(WebApplication app)
        {
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        static void Map(WebApplication app, Store store)
        {
            app.MapGet("/admin/state", () => { lock (store) { return Results.Content(JsonConvert.SerializeObject(store, Formatting.Indented), "application/json"); } });
            app.MapGet("/admin/state/{part}", (string part) =>
            {
                lock (store)
                {
                    var value = JObject.FromObject(store).GetValue(part, StringComparison.OrdinalIgnoreCase);
                    return value == null ? Results.NotFound($"No part {part}") : Results.Content(value.ToString(Formatting.Indented), "application/json");
                }
            });

            var api = app.MapGroup("/drvapi16");

            // Authoriz
            api.MapGet("/Authoriz/GetAppVersion", () => { lock (store) { return Json(store.AppVersion); } });
            api.MapPost("/Authoriz/GetUserInfo", async (HttpRequest req) =>
            {
                var login = await Read<UserLoginModel>(req) ?? new UserLoginModel();
                lock (store)
                {
                    var user = store.FindUser(login.UserName);
                    if (user == null || user.Password != login.Password)
                    {
                        return Json(new UserLoginModel { UserName = login.UserName, IsAuthorize = false, UserType = "" });
                    }
                    user.BearerToken = Guid.NewGuid().ToString("N");
                    user.DeviceID = string.IsNullOrEmpty(login.DeviceID) ? user.DeviceID : login.DeviceID;
                    user.LastLogin = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    store.Logins.Add(new LoginRecord { UserId = user.UserId, BearerToken = user.BearerToken, DeviceID = login.DeviceID, LoginDate = DateTime.Now });
                    var answer = Clone(user);
                    var shipments = store.Shipments.Where(s => s.DriverLicense == user.UserId).ToList();
                    answer.IsAuthorize = true;
                    answer.TotalComplet = shipments.Count(s => s.ShipmentStatus == "COMPLETE");
                    answer.TotalQueue = shipments.Count(s => !OffHand.Contains(s.ShipmentStatus));
                    answer.DriverInfo.JobComplete = answer.TotalComplet;
                    return Json(answer);
                }
            });
            api.MapPost("/Authoriz/RegisterDevice", async (HttpRequest req) =>
            {
                var login = await Read<UserLoginModel>(req) ?? new UserLoginModel();
                lock (store)
                {
                    var user = store.FindUser(login.UserName);
                    if (user == null)
                    {
                        return Json($"User {login.UserName} not found");
                    }
                    user.DeviceID = login.DeviceID;
                    store.Devices.Add(new DeviceRecord { UserName = user.UserName, DeviceID = login.DeviceID, RegisteredDate = DateTime.Now });
                    return Json("success");
                }
            });
            api.MapPost("/Authoriz/RegisterUser", async (HttpRequest req) =>
            {
                var profile = await Read<UserLoginModel>(req) ?? new UserLoginModel();
                lock (store)
                {
                    var user = store.FindUser(profile.UserName) ?? store.FindUser(profile.UserId);
                    if (user == null)
                    {
                        return Json(false);
                    }
                    user.FirstName = profile.FirstName ?? user.FirstName;
                    user.LastName = profile.LastName ?? user.LastName;
                    user.FullName = $"{user.FirstName} {user.LastName}".Trim();
                    user.Telephone = profile.Telephone ?? user.Telephone;
                    user.EMail = profile.EMail ?? user.EMail;
                    user.Picture = profile.Picture ?? user.Picture;
                    user.Signature = profile.Signature ?? user.Signature;
                    user.DrivingLicenseCard = profile.DrivingLicenseCard ?? user.DrivingLicenseCard;
                    user.CitizenIDCard = profile.CitizenIDCard ?? user.CitizenIDCard;
                    user.CitizenIssueDate = profile.CitizenIssueDate ?? user.CitizenIssueDate;
                    user.CitizenExpireDate = profile.CitizenExpireDate ?? user.CitizenExpireDate;
                    user.DrivingIssueDate = profile.DrivingIssueDate ?? user.DrivingIssueDate;
                    user.DrivingExpireDate = profile.DrivingExpireDate ?? user.DrivingExpireDate;
                    user.DriverInfo.FirstName = user.FirstName;
                    user.DriverInfo.LastName = user.LastName;
                    user.DriverInfo.FullName = user.FullName;
                    user.DriverInfo.Telephone = user.Telephone;
                    user.DriverInfo.EMail = user.EMail;
                    store.Profiles.Add(new ProfileRecord { UserId = user.UserId, ChangedDate = DateTime.Now, Profile = profile });
                    return Json(true);
                }
            });

            // Shipment
            api.MapGet("/Shipment/GetByDriver/{**param}", (string param) =>
            {
                string licence = Decode(param);
                lock (store)
                {
                    return Json(store.Shipments.Where(s => s.DriverLicense == licence && !OffHand.Contains(s.ShipmentStatus)).Select(Answer).ToList());
                }
            });
            api.MapPost("/Shipment/UpdateStatus", async (HttpRequest req) =>
            {
                var posted = await Read<DriverShipmentModel>(req) ?? new DriverShipmentModel();
                lock (store)
                {
                    return Json(UpdateStatus(store, posted));
                }
            });
            api.MapPost("/Shipment/ReAcceptDriver", async (HttpRequest req) =>
            {
                var posted = await Read<ShipmentModel>(req) ?? new ShipmentModel();
                lock (store)
                {
                    var shipment = store.FindShipment(posted.ShipmentNo);
                    if (shipment == null)
                    {
                        return Json(new ResponseModel { Status = "E", Message = $"Shipment {posted.ShipmentNo} not found" });
                    }
                    shipment.AcceptedDate = DateTime.Now;
                    shipment.DriverLicense = string.IsNullOrEmpty(posted.DriverCode) ? shipment.DriverLicense : posted.DriverCode;
                    shipment.DriverName = store.FindUser(shipment.DriverLicense)?.FullName ?? shipment.DriverName;
                    return Json(new ResponseModel { Status = "S", Message = $"Shipment {shipment.ShipmentNo} accepted by {shipment.DriverLicense}", DocumentNo = shipment.ShipmentNo });
                }
            });
            api.MapPost("/Shipment/UpdateReturnProduct", async (HttpRequest req) =>
            {
                var posted = await Read<DriverShipmentModel>(req) ?? new DriverShipmentModel();
                lock (store)
                {
                    return Json(AllReturn(store, posted));
                }
            });
            api.MapPost("/Shipment/UpdateSMQBooking", async (HttpRequest req) =>
            {
                var posted = await Read<SMQBookingModel>(req) ?? new SMQBookingModel();
                lock (store)
                {
                    var shipment = store.FindShipment(posted.ShipmentNo);
                    if (shipment == null || string.IsNullOrEmpty(posted.ChannelId))
                    {
                        return Json(false);
                    }
                    store.SmartQBookings.RemoveAll(b => b.ShipmentNo == posted.ShipmentNo && b.ChannelId == posted.ChannelId);
                    if (string.IsNullOrEmpty(posted.ReservedNo))
                    {
                        store.LastReservedNo++;
                        posted.ReservedNo = $"RSV-{store.LastReservedNo:0000}";
                    }
                    posted.ChannelName = posted.ChannelName ?? store.Channels.FirstOrDefault(c => c.ChannelId == posted.ChannelId)?.ChannelName;
                    posted.TruckLicense = posted.TruckLicense ?? shipment.TruckLicense;
                    posted.DriverCode = posted.DriverCode ?? shipment.DriverLicense;
                    store.SmartQBookings.Add(posted);
                    return Json(true);
                }
            });
            api.MapGet("/Shipment/GetSmartQ/{**param}", (string param) =>
            {
                string licence = Decode(param);
                lock (store)
                {
                    var list = store.Shipments
                        .Where(s => s.DriverLicense == licence && BeforeLoading.Contains(s.ShipmentStatus) && s.DeliveryNotes.Any(dn => dn.ChannelId != null))
                        .Select(Answer).ToList();
                    foreach (var s in list)
                    {
                        // The queue system names the statuses its own way; the app lists ASSIGN,
                        // ACCEPT and LOADING.
                        s.ShipmentStatus = s.ShipmentStatus == "ASSIGNED" ? "ASSIGN" : s.ShipmentStatus == "CONFIRM" ? "ACCEPT" : s.ShipmentStatus;
                        foreach (var dn in s.DeliveryNotes.Where(dn => dn.ChannelId != null))
                        {
                            var booking = store.FindSmartQBooking(s.ShipmentNo, dn.ChannelId);
                            dn.ChannelName = store.Channels.FirstOrDefault(c => c.ChannelId == dn.ChannelId)?.ChannelName ?? dn.ChannelName;
                            dn.IsSmartQ = booking == null ? 0 : 1;
                            dn.ReservedNo = booking?.ReservedNo;
                        }
                    }
                    return Json(list);
                }
            });
            api.MapPost("/Shipment/DeleteSMQBooking", async (HttpRequest req) =>
            {
                var posted = await Read<SMQBookingModel>(req) ?? new SMQBookingModel();
                lock (store)
                {
                    // True once the shipment has no booking on that channel, also when the queue
                    // system cancelled it first.
                    store.SmartQBookings.RemoveAll(b => b.ShipmentNo == posted.ShipmentNo && b.ChannelId == posted.ChannelId);
                    return Json(store.FindShipment(posted.ShipmentNo) != null);
                }
            });
            api.MapPost("/Shipment/DeleteSmartQ", async (HttpRequest req) =>
            {
                var posted = await Read<DeleteSmartQModel>(req) ?? new DeleteSmartQModel();
                lock (store)
                {
                    int removed = store.SmartQBookings.RemoveAll(b => !string.IsNullOrEmpty(posted.reservedNo) && b.ReservedNo == posted.reservedNo);
                    return Json(removed > 0 ? "success" : $"Reservation {posted.reservedNo} not found");
                }
            });
            api.MapGet("/Report/GetSmartQDetailMobile/{**param}", (string param) =>
            {
                var key = param.Split('|');
                lock (store)
                {
                    return Json(store.FindSmartQBooking(key[0], key.Length > 1 ? key[1] : null) ?? new SMQBookingModel());
                }
            });
            api.MapGet("/Shipment/GetCDASQ/{**param}", (string param) =>
            {
                string licence = Decode(param);
                lock (store)
                {
                    var list = store.Shipments
                        .Where(s => s.DriverLicense == licence && BeforeLoading.Contains(s.ShipmentStatus) && s.DeliveryNotes.Any(dn => CdasPlantOf(store, dn) != null))
                        .Select(Answer).ToList();
                    foreach (var dn in list.SelectMany(s => s.DeliveryNotes))
                    {
                        string plant = CdasPlantOf(store, dn);
                        dn.IsCDAS = plant != null && store.FindCdasBooking(dn.ShipmentNo, plant) != null ? 1 : 0;
                    }
                    return Json(list);
                }
            });
            api.MapPost("/Shipment/InsertCDASBooking", async (HttpRequest req) =>
            {
                var posted = await Read<CDASBookingModel>(req) ?? new CDASBookingModel();
                lock (store)
                {
                    var shipment = store.FindShipment(posted.ShipmentNo);
                    if (shipment == null || !store.Plants.Any(p => p.PlantCode == posted.PlantNo))
                    {
                        return Json(false);
                    }
                    store.CdasBookings.RemoveAll(b => b.ShipmentNo == posted.ShipmentNo && b.PlantNo == posted.PlantNo);
                    store.LastQueueNo++;
                    posted.Queue = $"{posted.PlantNo}-{store.LastQueueNo:000}";
                    posted.Status = string.IsNullOrEmpty(posted.Status) ? "WAITING" : posted.Status;
                    posted.DriverCode = posted.DriverCode ?? shipment.DriverLicense;
                    store.CdasBookings.Add(posted);
                    return Json(true);
                }
            });
            api.MapPost("/Shipment/DeleteCDASBooking", async (HttpRequest req) =>
            {
                var posted = await Read<CDASBookingModel>(req) ?? new CDASBookingModel();
                lock (store)
                {
                    return Json(store.CdasBookings.RemoveAll(b => b.ShipmentNo == posted.ShipmentNo && b.PlantNo == posted.PlantNo) > 0);
                }
            });

            // Switching
            api.MapGet("/Switching/GetShipToSwitching/{**param}", (string param) =>
            {
                var key = (Decode(param) ?? "").Split('|');
                lock (store)
                {
                    store.ShipToAlts.TryGetValue(key[0], out var alts);
                    return Json((alts ?? new List<ShipToAltModel>()).Where(a => key.Length < 2 || a.ShipToCode != key[1]).ToList());
                }
            });
            api.MapPost("/Switching/UpdateDeliverySwitching", async (HttpRequest req) =>
            {
                var posted = await Read<DeliveryNoteModel>(req) ?? new DeliveryNoteModel();
                lock (store)
                {
                    var note = store.FindNote(posted.ShipmentNo, posted.DeliveryNo);
                    var alt = posted.ShipToAlt;
                    if (note == null)
                    {
                        return Json($"Delivery note {posted.DeliveryNo} not found");
                    }
                    if (string.IsNullOrEmpty(alt?.ShipToCode))
                    {
                        return Json("No ship-to selected");
                    }
                    var known = store.ShipToAlts.Values.SelectMany(a => a).FirstOrDefault(a => a.ShipToCode == alt.ShipToCode);
                    store.Switches.Add(new SwitchRecord
                    {
                        ShipmentNo = note.ShipmentNo,
                        DeliveryNo = note.DeliveryNo,
                        FromShipToCode = note.ShipToCode,
                        FromShipToName = note.ShipToName,
                        ToShipToCode = alt.ShipToCode,
                        ToShipToName = alt.ShipToName ?? known?.ShipToName,
                        Latitude = posted.Latitude,
                        Longitude = posted.Longitude,
                        SwitchedDate = DateTime.Now
                    });
                    note.ShipToCode = alt.ShipToCode;
                    note.ShipToName = alt.ShipToName ?? known?.ShipToName;
                    note.ShipToAddr = alt.FullAddress ?? known?.FullAddress;
                    note.ShipToLatitude = alt.Latitude != 0 ? alt.Latitude : known?.Latitude ?? 0;
                    note.ShipToLongitude = alt.Longitude != 0 ? alt.Longitude : known?.Longitude ?? 0;
                    note.ShipToAlt = new ShipToAltModel { ShipToCode = note.ShipToCode, ShipToName = note.ShipToName, FullAddress = note.ShipToAddr, Latitude = note.ShipToLatitude, Longitude = note.ShipToLongitude };
                    note.IsSwitching = true;
                    return Json($"Delivery note {note.DeliveryNo} switched to {note.ShipToCode} {note.ShipToName}");
                }
            });

            // Safety
            api.MapGet("/Safety/GetCheckList", () => { lock (store) { return Json(store.CheckList); } });
            api.MapPost("/Safety/InsertCheckList", async (HttpRequest req) =>
            {
                var posted = await Read<SaveCheckListModel>(req);
                lock (store)
                {
                    if (posted == null)
                    {
                        return Json(false);
                    }
                    posted.CheckedId = posted.CheckedId == Guid.Empty ? Guid.NewGuid() : posted.CheckedId;
                    posted.CheckedDate = posted.CheckedDate == DateTime.MinValue ? DateTime.Now : posted.CheckedDate;
                    store.Checklists.Add(posted);
                    return Json(true);
                }
            });

            // ImageStore
            api.MapPost("/ImageStore/SaveImage", async (HttpRequest req) =>
            {
                var image = await Read<ImageDataModel>(req) ?? new ImageDataModel();
                lock (store)
                {
                    if (store.FindShipment(image.ShipmentNo) == null)
                    {
                        return Json(new ResponseModel { Status = "E", Message = $"Shipment {image.ShipmentNo} not found" });
                    }
                    if (image.ClearExisting)
                    {
                        // The same location: a shipment delivered at several ship-tos keeps each one's images.
                        store.Images.RemoveAll(im => im.ShipmentNo == image.ShipmentNo && im.LocationType == image.LocationType && im.LocationCode == image.LocationCode);
                    }
                    var bytes = image.ImageBytes ?? (string.IsNullOrEmpty(image.ImageBase64) ? new byte[0] : Convert.FromBase64String(image.ImageBase64));
                    store.Images.Add(new ImageRecord
                    {
                        ShipmentNo = image.ShipmentNo,
                        LocationType = image.LocationType,
                        LocationCode = image.LocationCode,
                        DeliveryNo = image.DeliveryNo,
                        ImageType = image.ImageType,
                        FileName = image.FileName,
                        ImageSeq = image.ImageSeq,
                        IsSign = image.IsSign,
                        Length = bytes.Length,
                        Bytes = bytes,
                        SavedDate = DateTime.Now
                    });
                    int count = store.Images.Count(im => im.ShipmentNo == image.ShipmentNo && im.LocationType == image.LocationType);
                    return Json(new ResponseModel { Status = "S", Message = $"Image {image.FileName} saved ({count} at {image.LocationType})", DocumentNo = image.ShipmentNo });
                }
            });

            // Delivery
            api.MapPost("/Delivery/ReturnItem", async (HttpRequest req) =>
            {
                var posted = await Read<DeliveryNoteModel>(req) ?? new DeliveryNoteModel();
                lock (store)
                {
                    var note = store.FindNote(posted.ShipmentNo, posted.DeliveryNo);
                    var returned = (posted.Items ?? new List<DeliveryItemModel>()).Concat(posted.Returns ?? new List<DeliveryItemModel>()).Where(i => i.IsReturnItem && i.ReturnQty > 0).ToList();
                    if (note == null || returned.Count == 0)
                    {
                        return Json(false);
                    }
                    foreach (var r in returned)
                    {
                        var item = note.Items.FirstOrDefault(i => i.DeliveryItem == r.DeliveryItem);
                        if (item != null)
                        {
                            item.IsReturnItem = true;
                            item.ReturnQty = r.ReturnQty;
                            item.ReturnUnit = r.ReturnUnit;
                            item.ItemRemark = r.ItemRemark ?? item.ItemRemark;
                        }
                    }
                    note.Returns = Clone(note.Items.Where(i => i.IsReturnItem).ToList());
                    note.ReturnCount = note.Returns.Count;
                    note.ReturnRemark = posted.ReturnRemark;
                    note.IsVisibleRT = true;
                    store.Returns.Add(new ReturnRecord
                    {
                        ShipmentNo = store.Shipments.First(s => s.DeliveryNotes.Contains(note)).ShipmentNo,
                        DeliveryNo = note.DeliveryNo,
                        ReturnRemark = posted.ReturnRemark,
                        Items = Clone(note.Returns.Where(i => returned.Any(r => r.DeliveryItem == i.DeliveryItem)).ToList()),
                        Images = posted.imageStores,
                        ReturnedDate = DateTime.Now
                    });
                    return Json(true);
                }
            });
            api.MapPost("/Delivery/AllReturnGoods", async (HttpRequest req) =>
            {
                var posted = await Read<DriverShipmentModel>(req) ?? new DriverShipmentModel();
                lock (store)
                {
                    return Json(AllReturn(store, posted));
                }
            });

            // Location
            api.MapPost("/Location/Tracing", async (HttpRequest req) =>
            {
                var trace = await Read<GeoLocationModel>(req);
                lock (store)
                {
                    if (trace == null)
                    {
                        return Results.BadRequest();
                    }
                    trace.TraceDate = trace.TraceDate == DateTime.MinValue ? DateTime.Now : trace.TraceDate;
                    store.Tracings.Add(trace);
                    return Results.Ok();
                }
            });

            // Abnormal
            api.MapPost("/Abnormal/CreateCase", async (HttpRequest req) =>
            {
                var posted = await Read<AbnormalModel>(req) ?? new AbnormalModel();
                lock (store)
                {
                    posted.CaseNo = store.Cases.Select(c => c.CaseNo).DefaultIfEmpty(5000).Max() + 1;
                    store.Cases.Add(posted);
                    return Json(posted.CaseNo.ToString());
                }
            });

            // EBooking
            api.MapPost("/EBooking/CreateBooking", async (HttpRequest req) =>
            {
                var posted = await Read<EBookingModel>(req) ?? new EBookingModel();
                lock (store)
                {
                    posted.BookingNo = store.Bookings.Select(b => b.BookingNo).DefaultIfEmpty(7000).Max() + 1;
                    store.Bookings.Add(posted);
                    return Json(posted.BookingNo.ToString());
                }
            });

            // OTP
            api.MapGet("/OTP/SendOTP/{**param}", (string param, HttpRequest req) =>
            {
                string shipmentNo = Decode(param);
                lock (store)
                {
                    var shipment = store.FindShipment(shipmentNo);
                    if (shipment == null)
                    {
                        return Json(new ResponseModel { Status = "E", Message = $"Shipment {shipmentNo} not found" });
                    }
                    var otp = new OtpRecord
                    {
                        ShipmentNo = shipment.ShipmentNo,
                        Code = Random.Shared.Next(1000000).ToString("000000"),
                        RequestedBy = Caller(store, req),
                        // The receivers of the notes not delivered yet: the receiver's number, else the ship-to's.
                        SentTo = shipment.DeliveryNotes.Where(dn => dn.DeliveryStatus != "COMPLETE")
                            .Select(dn => string.IsNullOrEmpty(dn.ReceiverTel) ? dn.ShipToTel : dn.ReceiverTel)
                            .Where(tel => !string.IsNullOrEmpty(tel)).Distinct().ToList(),
                        SentDate = DateTime.Now
                    };
                    otp.Text = $"Code {otp.Code} confirms the delivery of shipment {shipment.ShipmentNo} (truck {shipment.TruckLicense}). Give it to the driver only when the goods are with you.";
                    store.Otps.Add(otp);
                    store.SendText(otp.SentTo, otp.Text);
                    return Json(new ResponseModel { Status = "S", Message = $"Code sent to {string.Join(", ", otp.SentTo)}", DocumentNo = shipment.ShipmentNo });
                }
            });
            api.MapGet("/OTP/VerifyOTP/{**param}", (string param, HttpRequest req) =>
            {
                string code = Decode(param);
                lock (store)
                {
                    // The code last sent for this driver; each code confirms one delivery.
                    string driver = Caller(store, req);
                    var otp = store.Otps.LastOrDefault(o => o.RequestedBy == driver);
                    if (otp == null)
                    {
                        return Json(new ResponseModel { Status = "E", Message = "No code was sent" });
                    }
                    if (otp.VerifiedDate != null || otp.Code != code)
                    {
                        otp.WrongTries++;
                        return Json(new ResponseModel { Status = "E", Message = "The code is not right", DocumentNo = otp.ShipmentNo });
                    }
                    otp.VerifiedDate = DateTime.Now;
                    return Json(new ResponseModel { Status = "S", Message = $"Code accepted for shipment {otp.ShipmentNo}", DocumentNo = otp.ShipmentNo });
                }
            });

            // Web site: Forms
            app.MapGet("/webapi/Forms/GetPDFCompleteShipment/{**param}", (string param, HttpRequest req) =>
            {
                var key = (Decode(param) ?? "").Split('|');
                string token = req.Headers.Authorization.ToString().Replace("Bearer ", "");
                lock (store)
                {
                    var record = new DocumentRecord
                    {
                        ShipmentNo = key[0],
                        DeliveryNo = key.Length > 1 ? key[1] : null,
                        Found = key.Length > 1 && store.FindNote(key[0], key[1]) != null,
                        RequestedBy = store.Users.FirstOrDefault(u => !string.IsNullOrEmpty(token) && u.BearerToken == token)?.UserId,
                        RequestedDate = DateTime.Now
                    };
                    store.Documents.Add(record);
                    return Json(record);
                }
            });

            // Pages
            api.MapGet("/EShipmentEN.html", (HttpRequest req) =>
            {
                lock (store)
                {
                    var s = store.FindShipment(req.Query["id"]);
                    return s == null ? NotFoundPage($"Shipment {req.Query["id"]} not found") : EShipmentPage(s);
                }
            });
            api.MapGet("/driverrpt.html", (HttpRequest req) =>
            {
                lock (store)
                {
                    string licence = req.Query["id"];
                    var user = store.FindUser(licence);
                    return user == null ? NotFoundPage($"Driver {licence} not found") : DriverReportPage(user, store.Shipments.Where(s => s.DriverLicense == user.UserId).ToList());
                }
            });
            api.MapGet("/SmartQ.html", (HttpRequest req) =>
            {
                string id = req.Query["id"];
                var key = (id ?? "").Split('|');
                lock (store)
                {
                    var shipment = store.FindShipment(key[0]);
                    var channel = store.Channels.FirstOrDefault(c => key.Length > 1 && c.ChannelId == key[1]);
                    var booking = shipment == null || channel == null ? null : store.BookSmartQ(shipment, channel);
                    return Results.Redirect($"/drvapi16/SmartQResult.html?found={(booking == null ? "FALSE" : "TRUE")}&id={Uri.EscapeDataString(id ?? "")}");
                }
            });
            api.MapGet("/SmartQResult.html", (HttpRequest req) =>
            {
                var key = ((string)req.Query["id"] ?? "").Split('|');
                lock (store)
                {
                    var booking = req.Query["found"] == "TRUE" ? store.FindSmartQBooking(key[0], key.Length > 1 ? key[1] : null) : null;
                    return booking == null
                        ? Page("SmartQ", $"<h1>SmartQ</h1><p>No queue found for shipment {H(key[0])}.</p>")
                        : Page("SmartQ", $"<h1>SmartQ</h1><p>Queue booked.</p>{SmartQTable(booking)}");
                }
            });
            api.MapGet("/SmartqDetail.html", (HttpRequest req) =>
            {
                var key = ((string)req.Query["id"] ?? "").Split('|');
                lock (store)
                {
                    var booking = store.FindSmartQBooking(key[0], key.Length > 1 ? key[1] : null);
                    return booking == null
                        ? NotFoundPage($"No SmartQ booking for shipment {key[0]}")
                        : Page("SmartQ detail", $"<h1>SmartQ detail</h1>{SmartQTable(booking)}");
                }
            });
            api.MapGet("/CdasqDetail.html", (HttpRequest req) =>
            {
                var key = ((string)req.Query["id"] ?? "").Split('|');
                lock (store)
                {
                    var booking = store.FindCdasBooking(key[0], key.Length > 1 ? key[1] : null);
                    if (booking == null)
                    {
                        return NotFoundPage($"No CDAS booking for shipment {key[0]}");
                    }
                    var plant = store.Plants.FirstOrDefault(p => p.PlantCode == booking.PlantNo);
                    var note = store.FindShipment(booking.ShipmentNo)?.DeliveryNotes.FirstOrDefault(dn => key.Length < 3 || dn.ShippingCode == key[2]);
                    return Page("CDAS queue", "<h1>CDAS queue</h1>" + Table(
                        ("Queue", booking.Queue),
                        ("Shipment", booking.ShipmentNo),
                        ("Plant", $"{booking.PlantNo} {plant?.PlantName}"),
                        ("Shipping point", $"{note?.ShippingCode} {note?.ShippingName}"),
                        ("Card", booking.CardNo),
                        ("Status", booking.Status)));
                }
            });
            api.MapGet("/VideoTrailer.html", () => Page("Driver safety video",
                "<h1>Driver safety video</h1><video id=\"trailer\" controls width=\"100%\"><source src=\"VideoTrailer.mp4\" type=\"video/mp4\"></video>"));
        }

        /// <summary>
        /// Sets the shipment's status and the posted notes' (all notes when none are posted). A
        /// COMPLETE shipment needs all its notes COMPLETE.
        /// </summary>
        static ResponseModel UpdateStatus(Store store, DriverShipmentModel posted)
        {
            var shipment = store.FindShipment(posted.ShipmentNo);
            if (shipment == null)
            {
                return new ResponseModel { Status = "E", Message = $"Shipment {posted.ShipmentNo} not found" };
            }
            if (string.IsNullOrEmpty(posted.ShipmentStatus))
            {
                return new ResponseModel { Status = "E", Message = "No status given" };
            }
            var now = DateTime.Now;
            var postedNotes = posted.DeliveryNotes ?? new List<DeliveryNoteModel>();
            var notes = postedNotes.Count == 0 ? shipment.DeliveryNotes : shipment.DeliveryNotes.Where(dn => postedNotes.Any(p => p.DeliveryNo == dn.DeliveryNo)).ToList();
            foreach (var note in notes)
            {
                var p = postedNotes.FirstOrDefault(x => x.DeliveryNo == note.DeliveryNo);
                note.DeliveryStatus = posted.ShipmentStatus;
                note.LastStatusDate = now;
                note.CheckerName = p?.CheckerName ?? note.CheckerName;
                note.ReceiverName = p?.ReceiverName ?? note.ReceiverName;
                note.IsAllReturnGoods = note.IsAllReturnGoods || (p?.IsAllReturnGoods ?? false);
                if (posted.ShipmentStatus == "INTRANSIT")
                {
                    note.DepartureDate = now;
                }
                if (posted.ShipmentStatus == "COMPLETE")
                {
                    note.UnloadDate = now;
                }
            }
            if (posted.ShipmentStatus == "COMPLETE" && shipment.DeliveryNotes.Any(dn => dn.DeliveryStatus != "COMPLETE"))
            {
                int done = shipment.DeliveryNotes.Count(dn => dn.DeliveryStatus == "COMPLETE");
                return new ResponseModel { Status = "S", Message = $"{done} of {shipment.DeliveryNotes.Count} delivery notes complete; shipment {shipment.ShipmentNo} stays {shipment.ShipmentStatus}", DocumentNo = shipment.ShipmentNo };
            }
            shipment.ShipmentStatus = posted.ShipmentStatus;
            shipment.LastStatusDate = now;
            if (posted.ShipmentStatus == "CONFIRM")
            {
                shipment.AcceptedDate = now;
            }
            if (posted.ShipmentStatus == "INTRANSIT")
            {
                shipment.LoadedDate = now;
            }
            if (posted.ShipmentStatus == "COMPLETE")
            {
                shipment.UnLoadedDate = now;
                shipment.CompleteDate = now;
            }
            if (posted.ShipmentStatus == "REJECT")
            {
                shipment.RejectReason = posted.RejectReason;
            }
            return new ResponseModel { Status = "S", Message = $"Shipment {shipment.ShipmentNo} is {shipment.ShipmentStatus}", DocumentNo = shipment.ShipmentNo };
        }

        /// <summary>
        /// Marks the shipment and its posted notes (all notes when none are posted) as all
        /// goods returned.
        /// </summary>
        static bool AllReturn(Store store, DriverShipmentModel posted)
        {
            var shipment = store.FindShipment(posted.ShipmentNo);
            if (shipment == null)
            {
                return false;
            }
            var postedNotes = posted.DeliveryNotes ?? new List<DeliveryNoteModel>();
            var notes = postedNotes.Count == 0 ? shipment.DeliveryNotes : shipment.DeliveryNotes.Where(dn => postedNotes.Any(p => p.DeliveryNo == dn.DeliveryNo)).ToList();
            shipment.IsAllReturnGoods = true;
            foreach (var note in notes)
            {
                note.IsAllReturnGoods = true;
                store.Returns.Add(new ReturnRecord { ShipmentNo = shipment.ShipmentNo, DeliveryNo = note.DeliveryNo, IsAllReturnGoods = true, ReturnedDate = DateTime.Now });
            }
            return true;
        }

        /// <summary>
        /// The plant of the note's first item that a CDAS plant serves, or null.
        /// </summary>
        static string CdasPlantOf(Store store, DeliveryNoteModel note)
        {
            return note.Items.Select(i => i.PlantCode).FirstOrDefault(code => store.Plants.Any(p => p.PlantCode == code));
        }

        /// <summary>
        /// A copy of the stored shipment as the app reads it: counts and points filled from its
        /// notes.
        /// </summary>
        static DriverShipmentModel Answer(DriverShipmentModel stored)
        {
            var s = Clone(stored);
            var first = s.DeliveryNotes.FirstOrDefault() ?? new DeliveryNoteModel();
            foreach (var dn in s.DeliveryNotes)
            {
                dn.ShipmentNo = s.ShipmentNo;
                dn.TruckLicense = s.TruckLicense;
                dn.TruckType = s.TruckType;
                dn.DriverName = s.DriverName;
                dn.ItemCount = dn.Items.Count;
                dn.DamageCount = dn.Damages.Count;
                dn.ReturnCount = dn.Returns.Count;
                dn.ItemHeight = dn.ItemCount * 45;
                dn.DamageHeight = dn.DamageCount * 45;
                dn.ReturnHeight = dn.ReturnCount * 45;
            }
            s.ShippingCode = first.ShippingCode;
            s.ShippingName = first.ShippingName;
            s.ShippingAddr = first.ShippingAddr;
            s.ShipToCode = first.ShipToCode;
            s.ShipToName = first.ShipToName;
            s.ShipToAddr = first.ShipToAddr;
            bool loading = s.ShipmentStatus == "LOADING" || s.ShipmentStatus == "INTRANSIT" || s.ShipmentStatus == "COMPLETE";
            bool loaded = s.ShipmentStatus == "INTRANSIT" || s.ShipmentStatus == "COMPLETE";
            s.CheckedOrigin = Point(s, first, "ORG", first.ShippingCode, first.ShippingName, first.ShippingAddr, first.ShippingLatitude, first.ShippingLongitude);
            s.CheckedOrigin.IsCheckInOrg = loading;
            s.CheckedOrigin.IsCheckOutOrg = loaded;
            s.CheckedShipto = Point(s, first, "DES", first.ShipToCode, first.ShipToName, first.ShipToAddr, first.ShipToLatitude, first.ShipToLongitude);
            s.CheckedShipto.IsCheckInDes = s.ShipmentStatus == "COMPLETE";
            s.CheckedShipto.IsCheckOutDes = s.ShipmentStatus == "COMPLETE";
            return s;
        }

        static CheckedPointModel Point(DriverShipmentModel s, DeliveryNoteModel note, string type, string code, string name, string addr, double lat, double lon)
        {
            return new CheckedPointModel
            {
                ShipmentNo = s.ShipmentNo,
                DeliveryNo = note.DeliveryNo,
                DeliveryStatus = note.DeliveryStatus,
                LocationType = type,
                LocationCode = code,
                LocationName = name,
                LocationAddr = addr,
                DriverLicense = s.DriverLicense,
                TruckLicense = s.TruckLicense,
                CheckinLatitude = lat,
                CheckinLongitude = lon
            };
        }

        static IResult EShipmentPage(DriverShipmentModel s)
        {
            var html = new StringBuilder($"<h1>E-Shipment {H(s.ShipmentNo)}</h1>");
            html.Append(Table(
                ("Shipment", s.ShipmentNo),
                ("Status", s.ShipmentStatus),
                ("Driver", $"{s.DriverName} ({s.DriverLicense})"),
                ("Truck", $"{s.TruckLicense} {s.TruckTypeName}"),
                ("Carrier", s.CarrierName),
                ("Accepted", Date(s.AcceptedDate)),
                ("Loaded", Date(s.LoadedDate)),
                ("Completed", Date(s.CompleteDate))));
            foreach (var dn in s.DeliveryNotes)
            {
                html.Append($"<h2>Delivery note {H(dn.DeliveryNo)}</h2>");
                html.Append(Table(
                    ("Status", dn.DeliveryStatus),
                    ("Sales order", dn.SalesOrder),
                    ("Purchase order", dn.PurchaseOrder),
                    ("Sold-to", $"{dn.SoldToCode} {dn.SoldToName}"),
                    ("From", $"{dn.ShippingName}, {dn.ShippingAddr}"),
                    ("To", $"{dn.ShipToName}, {dn.ShipToAddr}"),
                    ("Seal no", dn.SAPSealNo),
                    ("GI weight", $"{dn.SAPGIWeight:0.##} kg")));
                html.Append("<table border=\"1\"><tr><th>Item</th><th>Code</th><th>Text</th><th>Quantity</th><th>Unit</th><th>Plant</th><th>Returned</th></tr>");
                foreach (var i in dn.Items)
                {
                    html.Append($"<tr><td>{H(i.DeliveryItem)}</td><td>{H(i.ItemCode)}</td><td>{H(i.ItemText)}</td><td>{i.UnitQuantity:0.##}</td><td>{H(i.QuantityUnit)}</td><td>{H(i.PlantCode)}</td><td>{i.ReturnQty:0.##}</td></tr>");
                }
                html.Append("</table>");
            }
            return Page($"E-Shipment {s.ShipmentNo}", html.ToString());
        }

        static IResult DriverReportPage(UserLoginModel user, List<DriverShipmentModel> shipments)
        {
            var html = new StringBuilder($"<h1>Driver report</h1><p>{H(user.FullName)} ({H(user.UserId)}), truck {H(user.DriverInfo.TruckLicense)}</p>");
            html.Append($"<p>Completed jobs: <b id=\"completed\">{shipments.Count(s => s.ShipmentStatus == "COMPLETE")}</b> of {shipments.Count} shipments</p>");
            html.Append(Table(shipments.GroupBy(s => s.ShipmentStatus).OrderBy(g => g.Key).Select(g => (g.Key, g.Count().ToString())).ToArray()));
            html.Append("<h2>Shipments</h2><table border=\"1\"><tr><th>Shipment</th><th>Status</th><th>Notes</th><th>Accepted</th><th>Completed</th></tr>");
            foreach (var s in shipments)
            {
                html.Append($"<tr><td>{H(s.ShipmentNo)}</td><td>{H(s.ShipmentStatus)}</td><td>{s.DeliveryNotes.Count}</td><td>{Date(s.AcceptedDate)}</td><td>{Date(s.CompleteDate)}</td></tr>");
            }
            html.Append("</table>");
            return Page("Driver report", html.ToString());
        }

        static string SmartQTable(SMQBookingModel b)
        {
            return Table(
                ("Reserved no", b.ReservedNo),
                ("Shipment", b.ShipmentNo),
                ("Channel", $"{b.ChannelId} {b.ChannelName}"),
                ("Date", b.BookingDate),
                ("Time", b.BookingTime),
                ("Truck", b.TruckLicense));
        }

        static string Table(params (string Name, string Value)[] rows)
        {
            return "<table border=\"1\">" + string.Concat(rows.Select(r => $"<tr><th>{H(r.Name)}</th><td>{H(r.Value)}</td></tr>")) + "</table>";
        }

        static string Date(DateTime d)
        {
            return d == DateTime.MinValue ? "-" : d.ToString("yyyy-MM-dd HH:mm");
        }

        static string H(string text)
        {
            return WebUtility.HtmlEncode(text ?? "");
        }

        static IResult Page(string title, string body, int status = 200)
        {
            string html = $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{H(title)}</title></head><body>{body}</body></html>";
            return Results.Content(html, "text/html; charset=utf-8", Encoding.UTF8, status);
        }

        static IResult NotFoundPage(string message)
        {
            return Page("Not found", $"<h1>Not found</h1><p>{H(message)}</p>", 404);
        }

        static IResult Json(object value)
        {
            return Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8);
        }

        static async Task<T> Read<T>(HttpRequest req)
        {
            using (var reader = new StreamReader(req.Body))
            {
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }
        }

        static T Clone<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// The signed-in user (UserId) whose bearer token came with the request, or null.
        /// </summary>
        static string Caller(Store store, HttpRequest req)
        {
            string token = req.Headers.Authorization.ToString().Replace("Bearer ", "");
            return store.Users.FirstOrDefault(u => !string.IsNullOrEmpty(token) && u.BearerToken == token)?.UserId;
        }

        /// <summary>
        /// Reverses the app's encodeUri: Base64 of the ISO-8859-1 bytes; null when not Base64.
        /// </summary>
        static string Decode(string param)
        {
            try
            {
                return Encoding.Latin1.GetString(Convert.FromBase64String(param));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
