/*
 * Tests returning goods from a delivery note: a partial return through the ReturnDelivery popup, a
 * full return through the delivery steps, and an offline signature saved on the phone and sent at
 * the next online start. The shared UI helpers of DeliveryTests and ShipmentTests come in through
 * using static. Each test starts from InTransit over a signed-in Phone and opens a delivery by
 * customer name. OpenReturn, ReturnItem and TakePhoto fill the popup, and the tests then check
 * phone.Store under its lock and the page's view model.
 */
using System.IO;
using System.Linq;
using Android.StandIn;
using NORTALIX.Models;
using NORTALIX.ViewModels;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xunit;
using static NORTALIX.Tests.DeliveryTests;
using static NORTALIX.Tests.ShipmentTests;

namespace NORTALIX.Tests
{
    public class ReturnTests
    {
        /// <summary>
        /// Presses Return goods in the only row of the list on the page's first tab and waits for
        /// the popup; Single fails unless that list has exactly one row.
        /// </summary>
        static ReturnDelivery OpenReturn(DeliveryConfirm page)
        {
            Phone.Click(ButtonIn(Rows(List(Tab(page, 0))).Single(), "Return goods"));
            return Phone.WaitForPopup<ReturnDelivery>();
        }

        /// <summary>
        /// Ticks the row's item with that quantity and, if given, that unit.
        /// </summary>
        static void ReturnItem(ReturnDelivery popup, int row, string quantity, string unit = null) => Phone.Ui(() =>
        {
            // The row's cell is walked once, and its single CheckBox, Entry and Picker are used. A
            // null unit sets SelectedIndex to -1 so no unit is chosen, and an unknown unit also
            // gets -1 from IndexOf.
            var cell = Elements.Walk(Rows(Phone.Find<ListView>(popup, "lsvItem"))[row]).ToList();
            cell.OfType<CheckBox>().Single().IsChecked = true;
            cell.OfType<Entry>().Single().Text = quantity;
            var picker = cell.OfType<Picker>().Single();
            picker.SelectedIndex = unit == null ? -1 : picker.Items.IndexOf(unit);
        });

        /// <summary>
        /// Counts the pictures before the tap so the wait can expect exactly one more. Camera(300)
        /// is called before the tap, and the first test later finds a stored image of 300 bytes.
        /// </summary>
        static void TakePhoto(ReturnDelivery popup)
        {
            var pictures = Phone.Ui(() => Phone.Find<FlexLayout>(popup, "stackPict").Children.Count);
            Camera(300);
            Phone.Tap(Phone.Find<StackLayout>(popup, "stckTakePic"));
            Phone.WaitUntil(() => Phone.Find<FlexLayout>(popup, "stackPict").Children.Count == pictures + 1, "no photo was taken");
        }

        /// <summary>
        /// Reads the texts of the next AlertMessage popup in order, so a test can compare the
        /// message and its DN line together.
        /// </summary>
        static string[] Alert() => Texts(Phone.WaitForPopup<AlertMessage>()).ToArray();

        /// <summary>
        /// Ticks rows 0 and 2 with quantity and unit, then adds a remark and a photo. The store
        /// must hold one return for that shipment and note, with items in row order, one 300-byte
        /// image and a ReturnCount of 2, and the page's note must list the same two items as
        /// Returns.
        /// </summary>
        [Fact]
        public void ReturningTwoItemsOfANoteStoresThemOnTheServer()
        {
            using (var phone = InTransit(new Phone().SignedIn()))
            {
                var page = OpenDelivery("Bang Khae Materials");
                var popup = OpenReturn(page);
                // Row 0's unit picker must offer PC, TON and BOX in that order.
                Assert.Equal(new[] { "PC", "TON", "BOX" }, Phone.Ui(() => Elements.Walk(Rows(Phone.Find<ListView>(popup, "lsvItem"))[0]).OfType<Picker>().Single().Items));
                ReturnItem(popup, 0, "4", "PC");
                // A decimal quantity is kept: "2.5" must be stored as 2.5m.
                ReturnItem(popup, 2, "2.5", "BOX");
                Phone.Ui(() => Phone.Find<Editor>(popup, "txtItemRemark").Text = "Broken on arrival");
                TakePhoto(popup);
                Phone.Click(Phone.Find<Button>(popup, "btnOk"));
                Phone.WaitUntil(() => !(Screen.Top is ReturnDelivery), "the return popup did not close");
                lock (phone.Store)
                {
                    var stored = Assert.Single(phone.Store.Returns);
                    Assert.Equal(("SH26120004", "DN80000403", "Broken on arrival"), (stored.ShipmentNo, stored.DeliveryNo, stored.ReturnRemark));
                    // Rows 0 and 2 arrive as items 000010 and 000030; row 1 was not ticked and is
                    // not sent.
                    Assert.Equal(new[] { ("000010", 4m, "PC"), ("000030", 2.5m, "BOX") }, stored.Items.Select(i => (i.DeliveryItem, i.ReturnQty, i.ReturnUnit)));
                    Assert.Equal(300, Assert.Single(stored.Images).Content.Length);
                    Assert.Equal(2, phone.Store.FindNote("SH26120004", "DN80000403").ReturnCount);
                }
                var note = Phone.Ui(() => ((DeliveryConfirmViewModel)page.BindingContext).DeliveryNotes.Single());
                Assert.Equal(new[] { "000010", "000030" }, note.Returns.Select(i => i.DeliveryItem));
            }
        }

        /// <summary>
        /// Goes through the popup's checks in order: nothing ticked, a zero quantity, no photo,
        /// then a save that fails, each with its own message. Cancel then closes the popup, leaves
        /// every item of the note unticked with quantity 0, and stores nothing.
        /// </summary>
        [Fact]
        public void AReturnNeedsAnItemItsQuantityAPhotoAndTheServersSaveAndACancelLeavesTheNote()
        {
            using (var phone = InTransit(new Phone().SignedIn()))
            {
                var page = OpenDelivery("Thonburi Builder Mart");
                var popup = OpenReturn(page);
                Phone.Click(Phone.Find<Button>(popup, "btnOk"));
                Assert.Equal("Please select an item", Message(Phone.WaitForPopup<ConfirmDialog>()));
                // Answer is ShipmentTests' helper that presses the named button of the next
                // ConfirmDialog.
                Answer("btnConfirmNo");

                // Row 1 ticked with quantity 0 and no unit must count as a missing required field.
                ReturnItem(popup, 1, "0");
                Phone.Click(Phone.Find<Button>(popup, "btnOk"));
                Assert.Equal(new[] { "Please fill in the required fields", "Return DN: DN80000401" }, Alert());
                // The alert is popped straight off the popup stack, leaving ReturnDelivery on top
                // for the next attempt.
                Phone.Ui(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());

                ReturnItem(popup, 1, "3");
                Phone.Click(Phone.Find<Button>(popup, "btnOk"));
                Assert.Equal(new[] { "Please take a photo of this item", "Return DN: DN80000401" }, Alert());
                Phone.Ui(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());

                TakePhoto(popup);
                // BaseURL is pointed at a loopback address, so the save does not reach the test
                // store, and the popup must show the retry message.
                Phone.Ui(() => Settings.BaseURL = "http://127.0.0.1:9/drvapi16/");
                Phone.Click(Phone.Find<Button>(popup, "btnOk"));
                Assert.Equal(new[] { "Unable to save, please try again", "Return DN: DN80000401" }, Alert());
                Phone.Ui(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync());

                Phone.Click(Phone.Find<Button>(popup, "btnCancle"));
                Phone.WaitUntil(() => !(Screen.Top is ReturnDelivery), "the return popup did not close");
                var note = Phone.Ui(() => ((DeliveryConfirmViewModel)page.BindingContext).DeliveryNotes.Single());
                // Cancel must undo the tick and quantity set above, on every item of the note.
                Assert.All(note.Items, i => Assert.Equal((false, 0m), (i.IsReturnItem, i.ReturnQty)));
                lock (phone.Store)
                    Assert.Empty(phone.Store.Returns);
            }
        }

        /// <summary>
        /// Return all goods is confirmed, two photos and a signature are given, and the document
        /// step completes the delivery. The store then holds one all-goods return, the note is
        /// COMPLETE and marked all-returned, and DN80000402 is not marked.
        /// </summary>
        [Fact]
        public void ReturningAllGoodsIsRecordedWithTheDelivery()
        {
            using (var phone = InTransit(new Phone().SignedIn()))
            {
                var page = OpenDelivery("Thonburi Builder Mart");
                Phone.Click(ButtonIn(Tab(page, 0), "Return all goods"));
                Phone.Click(ButtonIn(Phone.Find<StackLayout>(page, "stackAllReturn"), "Confirm"));
                Phone.WaitUntil(() => Tab(page) == Tab(page, 1), "the quantity step was not passed");
                TakePhotos(page, 2);
                Phone.Click(Phone.Find<Button>(page, "btmConfirmPic"));
                Sign(page);
                Phone.Click(Phone.Find<Button>(page, "btmConfirmSig"));
                Phone.Click(Phone.Find<Button>(page, "btmConfirmDoc"));
                Assert.Equal("The delivery is complete", Message(Phone.WaitForPopup<ConfirmDialog>()));
                // No is pressed on the completion dialog, and the Shipment tab must come back on
                // top.
                Answer("btnConfirmNo");
                Phone.WaitUntil(() => Screen.TopPage is Shipment, "DriverHome did not come back");
                lock (phone.Store)
                {
                    var stored = Assert.Single(phone.Store.Returns);
                    Assert.Equal(("SH26120004", "DN80000401", true), (stored.ShipmentNo, stored.DeliveryNo, stored.IsAllReturnGoods));
                    var note = phone.Store.FindNote("SH26120004", "DN80000401");
                    Assert.Equal(("COMPLETE", true), (note.DeliveryStatus, note.IsAllReturnGoods));
                    Assert.False(phone.Store.FindNote("SH26120004", "DN80000402").IsAllReturnGoods);
                }
            }
        }

        /// <summary>
        /// With the network set to None, the receiver's signature is first saved as an image and
        /// then saved as an offline record held in Settings. Once the network is back, a new start
        /// sends the note and the signature and empties both settings.
        /// </summary>
        [Fact]
        public void OfflineTheReceiverSignsOnThePhoneAndTheNextOnlineStartSendsTheNote()
        {
            using (var phone = InTransit(new Phone().SignedIn()))
            {
                var page = OpenDelivery("Thonburi Builder Mart");
                Phone.Ui(() => Xamarin.Essentials.DeviceInputs.SetNetwork(Xamarin.Essentials.NetworkAccess.None));
                // Opens the offline signature popup from the third tab's Sign here button; Save
                // image must stay disabled until a stroke is drawn on the pad.
                SignatureOffline Open()
                {
                    Phone.Click(ButtonIn(Tab(page, 2), "Sign here"));
                    var opened = Phone.WaitForPopup<SignatureOffline>();
                    Assert.False(Phone.Ui(() => Phone.Find<Button>(opened, "btnSaveImage").IsEnabled));
                    Phone.Ui(() => Phone.Find<SignaturePadView>(opened, "signatureView").AddStroke(new[] { new Point(10, 10), new Point(100, 50) }));
                    Assert.True(Phone.Ui(() => Phone.Find<Button>(opened, "btnSaveImage").IsEnabled));
                    return opened;
                }

                // btnSaveImage leaves a non-empty PNG under sdcard/data named from the shipment
                // number and ST103, after an alert that the test answers with OK.
                Phone.Click(Phone.Find<Button>(Open(), "btnSaveImage"));
                var saved = Phone.WaitForAlert();
                Assert.Equal("Raster signature saved to the photo library.", saved.Message);
                Phone.Ui(() => saved.Answer("OK"));
                Phone.WaitUntil(() => !(Screen.Top is SignatureOffline), "the signature popup did not close");
                Assert.True(new FileInfo(Path.Combine(phone.Device, "sdcard", "data", "SH26120004ST103.png")).Length > 0);

                // The second popup's Save keeps the note for later. DeliveryNo holds the note, and
                // DeliveryNoteOffline holds one record with fields split by | and ended by ^, next
                // to the file OfflineSign.png.
                Phone.Click(ButtonIn(Open(), "Save"));
                Phone.WaitUntil(() => !(Screen.Top is SignatureOffline), "the signature popup did not close");
                Assert.Equal("DN80000401", Settings.DeliveryNo);
                Assert.Equal("SH26120004|DN80000401|COMPLETE|ST103|Thonburi Builder Mart|210 Charan Sanit Wong Rd, Bangkok Noi, Bangkok 10700^", Settings.DeliveryNoteOffline);
                Assert.True(new FileInfo(Path.Combine(phone.Device, "data", "Pictures", "OfflineSign.png")).Length > 0);

                Phone.Ui(() => Xamarin.Essentials.DeviceInputs.SetNetwork(Xamarin.Essentials.NetworkAccess.Internet));
                // Start runs the app again with the network back; both settings becoming "" means
                // the stored records were sent.
                phone.Start();
                Phone.WaitUntil(() => Settings.DeliveryNo == "" && Settings.DeliveryNoteOffline == "", "the stored records were not sent");
                lock (phone.Store)
                {
                    // Only the signed note changes: DN80000402 stays INTRANSIT, and the single
                    // stored image is a SIG of type DES for ST103 with content.
                    Assert.Equal("COMPLETE", phone.Store.FindNote("SH26120004", "DN80000401").DeliveryStatus);
                    Assert.Equal("INTRANSIT", phone.Store.FindNote("SH26120004", "DN80000402").DeliveryStatus);
                    var signature = Assert.Single(phone.Store.Images);
                    Assert.Equal(("SIG", "DES", "ST103", true), (signature.ImageType, signature.LocationType, signature.LocationCode, signature.Length > 0));
                }
            }
        }
    }
}
