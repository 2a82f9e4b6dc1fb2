/*
 * Walks the delivery of the in-transit shipment on a simulated phone: choosing a ship-to, checking
 * its delivery notes, confirming the quantities with a code sent by text message, taking photos,
 * signing, photographing the delivery document, and the refusals and failures along the way.
 * InTransit prepares the store before the app starts; OpenDelivery reaches DeliveryConfirm through
 * the shipment header and the ship-to popup; ThreeSteps chains ConfirmQuantities, TakePhotos and
 * Sign, so a test arrives at the document tab. The Tab helpers read DeliveryConfirm's children by
 * index, 0 being the notes, 1 the photos, 2 the signature and 3 the documents. Results are read
 * from the Phone's Store under its lock.
 */
using System;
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
using static NORTALIX.Tests.ShipmentTests;

namespace NORTALIX.Tests
{
    public class DeliveryTests
    {
        /// <summary>
        /// SH26120004 (in transit) made the active shipment, with those notes delivered already.
        /// </summary>
        internal static Phone InTransit(Phone phone, params string[] delivered)
        {
            // A delivery page of an earlier test waits for a code on the App of that test.
            if (Application.Current != null)
                Phone.Ui(() => MessagingCenter.Unsubscribe<WaitingIndicator>(Application.Current, App.OTPResultVerificationNotification));
            lock (phone.Store)
            {
                // The store is changed before phone.Start, so the app's first load already sees
                // the accepted shipment and the completed notes.
                phone.Store.FindShipment("SH26120004").AcceptedDate = new DateTime(2026, 12, 1);
                foreach (var dn in delivered)
                    phone.Store.FindNote("SH26120004", dn).DeliveryStatus = "COMPLETE";
            }
            // Start returns the same Phone, which lets a test write using (InTransit(...)) and
            // still dispose the phone.
            return phone.Start();
        }

        /// <summary>
        /// The active shipment's step, then the ship-to of that name.
        /// </summary>
        internal static DeliveryConfirm OpenDelivery(string shipTo)
        {
            var list = List(Phone.WaitFor<Shipment>());
            // The Details button sits in the list's header, the active shipment's step, and opens
            // SelectPointPopup with one row per ship-to.
            Phone.Click(ButtonIn(Phone.Ui(() => (View)list.Header), "Details"));
            var points = List(Phone.WaitForPopup<SelectPointPopup>());
            // The row is found by its texts, so the ship-to is picked by name rather than by
            // position; a name no row contains gives the index -1.
            Tap(points, Phone.Ui(() => Rows(points).FindIndex(r => Texts(r).Contains(shipTo))));
            var page = Phone.WaitFor<DeliveryConfirm>();
            // WaitFor returns as soon as the page exists; waiting for the popup to leave the top
            // keeps later popup waits from finding the ship-to popup instead.
            Phone.WaitUntil(() => !(Screen.Top is SelectPointPopup), "the ship-to popup did not close");
            return page;
        }

        /// <summary>
        /// Select all: the page comes again with every note selected.
        /// </summary>
        static DeliveryConfirm SelectAll(DeliveryConfirm page)
        {
            Phone.Click(ButtonIn(Tab(page, 0), "Select all"));
            // The old page reference is kept, so the wait passes only when a different
            // DeliveryConfirm is the parent of the top page, not the one shown before Select all.
            Phone.WaitUntil(() => Screen.TopPage?.Parent is DeliveryConfirm shown && shown != page, "the page did not come again");
            return Phone.WaitFor<DeliveryConfirm>();
        }

        internal static void Camera(int size)
        {
            // Each picture gets its own temp file; byte i is i cast to byte, so 300 bytes run 0 to
            // 255 and then 0 to 43, and the tests check only the stored length.
            var path = Path.Combine(Path.GetTempPath(), "nortalix-photo-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            Plugin.Media.DeviceInputs.Pictures.Enqueue(path);
        }

        /// <summary>
        /// CurrentPage is the tab now shown, and the indexed overload gives a fixed tab; comparing
        /// the two tells which step the page has moved to.
        /// </summary>
        internal static Page Tab(DeliveryConfirm page) => Phone.Ui(() => page.CurrentPage);

        internal static Page Tab(DeliveryConfirm page, int index) => Phone.Ui(() => page.Children[index]);

        /// <summary>
        /// Each note's CheckBox carries its delivery number as AutomationId; Single fails if the
        /// note is missing or listed twice.
        /// </summary>
        static CheckBox Check(DeliveryConfirm page, string deliveryNo) => Phone.Ui(() => Rows(List(Tab(page, 0))).SelectMany(Elements.Walk).OfType<CheckBox>().Single(c => c.AutomationId == deliveryNo));

        internal static string Message(ConfirmDialog dialog) => Phone.Ui(() => Phone.Find<Label>(dialog, "lblConfirmMsg").Text);

        /// <summary>
        /// The quantities with the code the receiver got by text message (or another).
        /// </summary>
        static void ConfirmQuantities(Phone phone, DeliveryConfirm page, bool right = true)
        {
            Phone.Click(Phone.Find<Button>(page, "btmConfirmQty"));
            var popup = Phone.WaitForPopup<NortalixOTPPopup>();
            // Exactly one code must have been recorded, so this helper works only once per run; a
            // second call in the same test would find two codes.
            Phone.WaitUntil(() => { lock (phone.Store) return phone.Store.Otps.Count == 1; }, "no code was sent");
            string code;
            lock (phone.Store)
                code = phone.Store.Otps.Single().Code;
            // A wrong code is the right one plus one, wrapped to six digits: 123456 becomes 123457
            // and 999999 becomes 000000, so it always differs from the code that was sent.
            Phone.Ui(() => Phone.Find<Entry>(popup, "txtOTP").Text = right ? code : ((int.Parse(code) + 1) % 1000000).ToString("000000"));
            Phone.Click(ButtonIn(popup, "Confirm"));
        }

        internal static void TakePhotos(DeliveryConfirm page, int count)
        {
            // Only the first count tiles of stackTakePhoto are used, and each gets its own
            // 300-byte picture queued just before its tap.
            var tiles = Phone.Ui(() => Phone.Find<StackLayout>(page, "stackTakePhoto").Children.Take(count).ToList());
            foreach (var tile in tiles)
            {
                Camera(300);
                Phone.Tap(tile);
                // A tile counts as filled once its Image's source turns into a StreamImageSource.
                Phone.WaitUntil(() => Elements.Walk(tile).OfType<Image>().Single().Source is StreamImageSource, "no photo was taken");
            }
        }

        internal static void Sign(DeliveryConfirm page)
        {
            Phone.Click(ButtonIn(Tab(page, 2), "Sign here"));
            var popup = Phone.WaitForPopup<SignaturePhoto>();
            // A single two-point stroke is enough for the pad to hold a signature when Save is
            // pressed.
            Phone.Ui(() => Phone.Find<SignaturePadView>(popup, "signaturePad").AddStroke(new[] { new Point(10, 10), new Point(100, 50) }));
            Phone.Click(Phone.Find<Button>(popup, "btnSave"));
            Phone.WaitUntil(() => !(Screen.Top is SignaturePhoto), "the signature popup did not close");
        }

        /// <summary>
        /// Quantities, photos and signature done: the page shows the documents.
        /// </summary>
        internal static void ThreeSteps(Phone phone, DeliveryConfirm page)
        {
            ConfirmQuantities(phone, page);
            // Confirming the quantities is known to have worked when the page moves on to tab 1;
            // the photos and the signature follow in the same tab order.
            Phone.WaitUntil(() => Tab(page) == Tab(page, 1), "the quantities were not confirmed");
            TakePhotos(page, 2);
            Phone.Click(Phone.Find<Button>(page, "btmConfirmPic"));
            Sign(page);
            Phone.Ui(() => Phone.Find<Entry>(page, "txtSignerName").Text = "Malee");
            Phone.Click(Phone.Find<Button>(page, "btmConfirmSig"));
            // The signature step ends when the page shows tab 3, the documents, which is where
            // every caller of ThreeSteps carries on.
            Phone.WaitUntil(() => Tab(page) == Tab(page, 3), "the signature was not confirmed");
        }

        [Fact]
        public void ChoosingAShipToOpensItsNotesAndTheDetailButtonShowsTheSelectedNotes()
        {
            using (InTransit(new Phone().SignedIn()))
            {
                var page = OpenDelivery("Bang Khae Materials");
                // The view model's Shipment is the one the page is bound to, so the asserts see
                // exactly what the page shows.
                var shown = Phone.Ui(() => ((DeliveryConfirmViewModel)page.BindingContext).Shipment);
                Assert.Equal("SH26120004", shown.ShipmentNo);
                // Only the chosen ship-to's note is bound, not the shipment's other notes.
                Assert.Equal(new[] { "DN80000403" }, shown.DeliveryNotes.Select(dn => dn.DeliveryNo));
                var detail = Phone.Ui(() => Elements.Walk(Tab(page, 0)).OfType<Label>().First(l => l.Text == "Delivery note details"));

                // Tapping the details label with no note checked asks for one; btnConfirmNo
                // dismisses the dialog before a note is checked.
                Phone.Tap(detail);
                Assert.Equal("Please select a delivery note", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");

                Phone.Ui(() => Check(page, "DN80000403").IsChecked = true);
                Phone.Tap(detail);
                var popup = Phone.WaitForPopup<DeliveryNoteDetailPopup>();
                // The popup lists one row per checked note, and each row holds its own item list,
                // the last ListView inside it.
                var note = Rows(Phone.Find<ListView>(popup, "lsvSomeReturn")).Single();
                var items = Rows(Phone.Ui(() => Elements.Walk(note).OfType<ListView>().Last()));
                Assert.Equal(new[] { "Steel rebar 12 mm x 10 m", "Washed sand", "Floor tile 60x60 cm" }, items.Select(r => Texts(r)[0]));
                Assert.False(Phone.Ui(() => Phone.Find<StackLayout>(popup, "stackAllReturn").IsVisible));
                // The popup's scroll view is sized to the screen height less 100.
                Assert.Equal(Screen.Height - 100, Phone.Ui(() => Phone.Find<ScrollView>(popup, "scrollview").HeightRequest));
            }
        }

        [Fact]
        public void DeliveringTheLastShipToThroughTheFourStepsCompletesTheShipment()
        {
            using (var phone = InTransit(new Phone().SignedIn(), "DN80000401", "DN80000403"))
            {
                var page = OpenDelivery("Samut Prakan Depot");
                Phone.Ui(() => Check(page, "DN80000402").IsChecked = true);
                // The completed-job count is read before the steps, so the end can check that
                // completing the shipment raised it by exactly one.
                var jobs = Phone.Ui(() => ((UserLoginModel)App.GetApplicationProperty(App.UserInfo)).DriverInfo.JobComplete);
                ThreeSteps(phone, page);
                lock (phone.Store)
                    Assert.Equal(new[] { "02-555-0402" }, phone.Store.Otps.Single().SentTo);

                Camera(500);
                // Tapping the document label takes the queued 500-byte picture; the queue emptying
                // shows that the camera used it.
                Phone.Tap(Phone.Ui(() => Elements.Walk(Tab(page, 3)).OfType<Label>().First(l => l.Text == "Delivery document")));
                Phone.WaitUntil(() => Plugin.Media.DeviceInputs.Pictures.IsEmpty, "no document was taken");
                Phone.Click(Phone.Find<Button>(page, "btmConfirmDoc"));
                // Delivering the last open ship-to ends with a dialog saying the delivery is
                // complete, and dismissing it brings DriverHome back.
                Assert.Equal("The delivery is complete", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");
                Phone.WaitUntil(() => Screen.TopPage is Shipment, "DriverHome did not come back");
                lock (phone.Store)
                {
                    Assert.Equal("COMPLETE", phone.Store.FindShipment("SH26120004").ShipmentStatus);
                    // The images are stored in upload order: two photos, the signature, then the
                    // document; only the signature's bytes are left unchecked apart from being
                    // non-empty.
                    Assert.Equal(new[] { "PIC", "PIC", "SIG", "DOC" }, phone.Store.Images.Select(im => im.ImageType));
                    Assert.Equal(new[] { 300, 300, 500 }, phone.Store.Images.Where(im => !im.IsSign).Select(im => im.Length));
                    Assert.True(phone.Store.Images.Single(im => im.IsSign).Length > 0);
                    Assert.Equal("DN80000402", phone.Store.Images.Last().DeliveryNo);
                    Assert.Equal("Malee", phone.Store.FindNote("SH26120004", "DN80000402").ReceiverName);
                    // Every image, the signature included, carries the ship-to's destination
                    // location type and code.
                    Assert.All(phone.Store.Images, im => Assert.Equal(("DES", "ST105"), (im.LocationType, im.LocationCode)));
                    var document = Assert.Single(phone.Store.Documents);
                    // Exactly one document request is stored, and it names the shipment, the note
                    // and the driver, and is marked found.
                    Assert.Equal(("SH26120004", "DN80000402", true, "DL10001"), (document.ShipmentNo, document.DeliveryNo, document.Found, document.RequestedBy));
                }
                Assert.Equal(jobs + 1, Phone.Ui(() => ((UserLoginModel)App.GetApplicationProperty(App.UserInfo)).DriverInfo.JobComplete));
            }
        }

        [Fact]
        public void AWrongCodeIsRefusedAndNoNoteSelectedAsksForOne()
        {
            using (var phone = InTransit(new Phone().SignedIn()))
            {
                var page = OpenDelivery("Thonburi Builder Mart");
                // Confirming the quantities with no note checked is refused before any code is
                // sent.
                Phone.Click(Phone.Find<Button>(page, "btmConfirmQty"));
                Assert.Equal("Please select a delivery note", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");

                Phone.Ui(() => Check(page, "DN80000401").IsChecked = true);
                ConfirmQuantities(phone, page, right: false);
                var popup = Phone.WaitForPopup<NortalixOTPPopup>();
                // After a wrong code the popup stays open and shows lblError, and the page stays
                // on the quantities tab.
                Phone.WaitUntil(() => Phone.Find<Label>(popup, "lblError").IsVisible, "the wrong code was not refused");
                Assert.Equal("The code is not right", Phone.Ui(() => Phone.Find<Label>(popup, "lblError").Text));
                Assert.Equal(Tab(page, 0), Tab(page));
                lock (phone.Store)
                {
                    var otp = phone.Store.Otps.Single();
                    // The store counts one wrong try and leaves the code unverified, with no
                    // verified date.
                    Assert.Equal(("DL10001", 1, null), (otp.RequestedBy, otp.WrongTries, otp.VerifiedDate));
                    Assert.Equal(new[] { "02-555-0401", "02-555-0402", "02-555-0403" }, otp.SentTo);
                }
            }
        }

        [Fact]
        public void ThePhotosMustBeThoseTheShipmentAsksForAndTheSignatureStepNeedsASignature()
        {
            using (InTransit(new Phone().SignedIn()))
            {
                var page = OpenDelivery("Thonburi Builder Mart");
                // The page is moved straight to the photo tab, so this test does not go through
                // the quantities step.
                Phone.Ui(() => page.CurrentPage = Tab(page, 1));
                TakePhotos(page, 1);
                Phone.Click(Phone.Find<Button>(page, "btmConfirmPic"));
                // With only the first tile filled, confirming is refused and the page stays on the
                // photo tab.
                Assert.Equal("Please take a photo of this item", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");
                Assert.Equal(Tab(page, 1), Tab(page));

                // Filling the first two tiles lets the page move to the signature tab, so the
                // shipment asks for two photos here.
                TakePhotos(page, 2);
                Phone.Click(Phone.Find<Button>(page, "btmConfirmPic"));
                Assert.Equal(Tab(page, 2), Tab(page));

                // Confirming the signature tab with nothing signed is refused, and the page stays
                // on that tab.
                Phone.Click(Phone.Find<Button>(page, "btmConfirmSig"));
                Assert.Equal("Please have the receiver sign", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");
                Assert.Equal(Tab(page, 2), Tab(page));
            }
        }

        [Fact]
        public void ANoteThatNeedsADocumentPhotoIsNamedUntilItHasOne()
        {
            using (InTransit(new Phone().SignedIn()))
            {
                // Select all checks every note of the ship-to; confirming the documents without a
                // photo then names the note whose document is still missing.
                var page = SelectAll(OpenDelivery("Samut Prakan Depot"));
                Phone.Click(Phone.Find<Button>(page, "btmConfirmDoc"));
                var alert = Phone.WaitForPopup<AlertMessage>();
                Assert.Equal(new[] { "Please take a photo of this item", "Delivery document DN: DN80000402" }, Texts(alert));
            }
        }

        [Fact]
        public void TheDocumentTileShowsThePhotoTakenAndTheCameraOnceItIsDeleted()
        {
            using (InTransit(new Phone().SignedIn()))
            {
                var page = OpenDelivery("Samut Prakan Depot");
                Phone.Ui(() => Check(page, "DN80000402").IsChecked = true);
                var tile = Phone.Ui(() => Elements.Walk(Tab(page, 3)).OfType<Label>().First(l => l.Text == "Delivery document"));
                var thumbnail = Phone.Ui(() => Elements.Walk(tile.Parent).OfType<Image>().Single());
                Camera(500);
                Phone.Tap(tile);
                // The first tap takes the queued picture, and the tile's thumbnail then shows it.
                Phone.WaitUntil(() => thumbnail.Source is StreamImageSource, "the document is not shown");

                // A second tap on a filled tile opens an action sheet instead of the camera;
                // Delete puts the camera.png icon back.
                Phone.Tap(tile);
                var sheet = Phone.WaitForAlert();
                Phone.Ui(() => sheet.Answer("Delete"));
                Phone.WaitUntil(() => thumbnail.Source is FileImageSource file && file.File == "camera.png", "the deleted document is still shown");
            }
        }

        [Fact]
        public void AFailedUploadLeavesTheNotesInTransitAndSaysSo()
        {
            using (var phone = InTransit(new Phone().SignedIn()))
            {
                var page = SelectAll(OpenDelivery("Thonburi Builder Mart"));
                ThreeSteps(phone, page);
                // The three steps finish first and only then is the base URL pointed at a local
                // address, so only the final upload fails, as the asserted message shows.
                Phone.Ui(() => Settings.BaseURL = "http://127.0.0.1:9/drvapi16/");
                Phone.Click(Phone.Find<Button>(page, "btmConfirmDoc"));
                Assert.Equal("The pictures could not be saved", Message(Phone.WaitForPopup<ConfirmDialog>()));
                // The waiting indicator must leave the popup stack even when the upload fails.
                Phone.WaitUntil(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any(p => p is WaitingIndicator), "the waiting indicator stayed");
                lock (phone.Store)
                {
                    // Nothing is saved: the note stays in transit and no image or document is
                    // stored.
                    Assert.Equal("INTRANSIT", phone.Store.FindNote("SH26120004", "DN80000401").DeliveryStatus);
                    Assert.Empty(phone.Store.Images);
                    Assert.Empty(phone.Store.Documents);
                }
            }
        }
    }
}
