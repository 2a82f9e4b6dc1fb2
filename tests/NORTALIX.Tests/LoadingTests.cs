using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using Newtonsoft.Json;
using NORTALIX.Crosses;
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
    public class LoadingTests
    {
        /// <summary>
        /// The active shipment (SH26120002) at the origin: its step, then the point in the row.
        /// </summary>
        static LoadingConfirm OpenLoading(int point = 0)
        {
            var list = List(Phone.WaitFor<Shipment>());
            Phone.Click(ButtonIn(Phone.Ui(() => (View)list.Header), "Details"));
            // The point is picked by its row index in the popup, 0 being the first shipping point.
            Tap(List(Phone.WaitForPopup<SelectPointPopup>()), point);
            return Phone.WaitFor<LoadingConfirm>();
        }

        /// <summary>
        /// The active shipment as checked in: the page opens on the photos.
        /// </summary>
        static Phone Loading(Phone phone)
        {
            lock (phone.Store)
            {
                var shipment = phone.Store.FindShipment("SH26120002");
                shipment.ShipmentStatus = "LOADING";
                // The shipment and every one of its notes are set before phone.Start, so the page
                // opens as already checked in.
                shipment.DeliveryNotes.ForEach(dn => dn.DeliveryStatus = "LOADING");
            }
            return phone.Start();
        }

        /// <summary>
        /// Unlike DeliveryTests.Camera, this only writes the file and returns its path, so AddPhoto
        /// decides when the camera gets it.
        /// </summary>
        static string Picture(int size)
        {
            var path = Path.Combine(Path.GetTempPath(), "nortalix-photo-" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        static void TapText(Page page, string text) => Phone.Tap(Phone.Ui(() => Elements.Walk(page).OfType<Label>().First(l => l.Text == text)));

        /// <summary>
        /// The camera takes a picture of that many bytes and the page shows one more photo.
        /// </summary>
        static void AddPhoto(Page page, int size)
        {
            var photos = Phone.Find<StackLayout>(page, "stackPict");
            // The child count before the tap lets the wait confirm that exactly one photo was
            // added.
            int before = Phone.Ui(() => photos.Children.Count);
            Plugin.Media.DeviceInputs.Pictures.Enqueue(Picture(size));
            TapText(page, "AddPhoto");
            Phone.WaitUntil(() => photos.Children.Count == before + 1, "no photo was added");
        }

        static void Sign(View frame, params Point[] stroke)
        {
            // Tapping a foreman frame opens DriverSignature; the wait keeps the next tap from
            // landing while the pad is still on top.
            Phone.Tap(frame);
            var popup = Phone.WaitForPopup<DriverSignature>();
            Phone.Ui(() => Phone.Find<SignaturePadView>(popup, "signaturePad").AddStroke(stroke));
            Phone.Click(Phone.Find<Button>(popup, "btnSave"));
            Phone.WaitUntil(() => !(Screen.Top is DriverSignature), "the signature pad did not close");
        }

        /// <summary>
        /// Foreman frames are told apart by AutomationId, "0" being the first; Single fails if an
        /// id is missing or repeated.
        /// </summary>
        static Frame Foreman(Page page, string id) => Phone.Ui(() => Elements.Walk(page).OfType<Frame>().Single(f => f.AutomationId == id));

        static string Message(ConfirmDialog dialog) => Phone.Ui(() => Phone.Find<Label>(dialog, "lblConfirmMsg").Text);

        /// <summary>
        /// Shown reads a named element's IsVisible on the UI thread; the tests use it to tell
        /// check-in from the photo section.
        /// </summary>
        static bool Shown(Page page, string name) => Phone.Ui(() => Phone.Find<VisualElement>(page, name).IsVisible);

        [Fact]
        public void ChoosingAShippingPointOpensLoadingConfirmWithThatPointsNotes()
        {
            using (var phone = new Phone().SignedIn())
            {
                lock (phone.Store)
                {
                    var shipment = phone.Store.FindShipment("SH26120002");
                    // A JSON round trip copies the first note, so the second differs only in its
                    // number and shipping point, and changing it leaves the original as it was.
                    var second = JsonConvert.DeserializeObject<DeliveryNoteModel>(JsonConvert.SerializeObject(shipment.DeliveryNotes[0]));
                    second.DeliveryNo = "DN80000202";
                    second.ShippingCode = "SP01";
                    second.ShippingName = "Lat Krabang Distribution Center";
                    shipment.DeliveryNotes.Add(second);
                }
                phone.Start();
                var list = List(Phone.WaitFor<Shipment>());
                Phone.Click(ButtonIn(Phone.Ui(() => (View)list.Header), "Details"));
                var points = List(Phone.WaitForPopup<SelectPointPopup>());
                // The popup lists one row per shipping point, with the heading as the first text
                // and the point's name as the second.
                Assert.Equal(new[] { "Bang Na Warehouse", "Lat Krabang Distribution Center" }, Rows(points).Select(r => Texts(r)[1]));
                Assert.Equal("Shipping point", Texts(Rows(points)[0])[0]);

                // Tapping the second row must bind only that point's note, not both.
                Tap(points, 1);
                var page = Phone.WaitFor<LoadingConfirm>();
                var shown = Phone.Ui(() => ((LoadingConfirmViewModel)page.BindingContext).Shipment);
                Assert.Equal("SH26120002", shown.ShipmentNo);
                Assert.Equal(new[] { "DN80000202" }, shown.DeliveryNotes.Select(dn => dn.DeliveryNo));
                Phone.WaitUntil(() => !(Screen.Top is SelectPointPopup), "the popup did not close");
                // A shipment that is not yet loading opens on the check-in section, with the
                // photos hidden.
                Assert.True(Shown(page, "stkCheckIn"));
                Assert.False(Shown(page, "stkTakePicture"));
            }
        }

        [Fact]
        public void CheckingInMovesTheShipmentToLoadingAndAFailureShowsTheServersMessage()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                var page = OpenLoading();
                DriverShipmentModel shipment;
                lock (phone.Store)
                {
                    shipment = phone.Store.FindShipment("SH26120002");
                    // With the shipment taken out of the store, the check-in fails and the dialog
                    // shows the server's message as it came.
                    phone.Store.Shipments.Remove(shipment);
                }
                Phone.Click(Phone.Find<Button>(page, "btnCheckIn"));
                Assert.Equal("Shipment SH26120002 not found", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");

                lock (phone.Store)
                    phone.Store.Shipments.Add(shipment);
                Phone.Click(Phone.Find<Button>(page, "btnCheckIn"));
                Phone.WaitUntil(() => Screen.TopPage is Shipment, "DriverHome did not come back");
                lock (phone.Store)
                {
                    Assert.Equal("LOADING", shipment.ShipmentStatus);
                    Assert.Equal("LOADING", shipment.DeliveryNotes.Single().DeliveryStatus);
                }
            }
        }

        [Fact]
        public void ScanningTheShippingPointsCodeOpensThePhotosAndAnyOtherCodeIsRefused()
        {
            using (new Phone().SignedIn().Start())
            {
                var page = OpenLoading();
                ZXing.Mobile.DeviceInputs.Codes.Enqueue("SP99");
                Phone.Click(ButtonIn(page, "Scan the shipping point's code"));
                Assert.Equal("This code is not the shipping point of the shipment", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");
                Assert.True(Shown(page, "stkCheckIn"));
                Assert.False(Shown(page, "stkTakePicture"));

                // SP02 is the shipment's point, the code the images carry as LocationCode in the
                // upload tests, so check-in completes and the photo and confirm sections appear.
                ZXing.Mobile.DeviceInputs.Codes.Enqueue("SP02");
                Phone.Click(ButtonIn(page, "Scan the shipping point's code"));
                Assert.Equal("Check-in completed: this is the shipping point", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Assert.False(Shown(page, "stkCheckIn"));
                Assert.True(Shown(page, "stkTakePicture"));
                Assert.True(Shown(page, "stkButtonConfirm"));
            }
        }

        [Fact]
        public void AtMostFivePhotosAndADeletedPhotoMakesRoomForAnother()
        {
            using (Loading(new Phone().SignedIn()))
            {
                var page = OpenLoading();
                var photos = Phone.Find<StackLayout>(page, "stackPict");
                // Five photos of 100 to 500 bytes fill the limit.
                for (int i = 1; i <= 5; i++)
                    AddPhoto(page, 100 * i);

                // A sixth tap is refused, and the five photos are kept.
                TapText(page, "AddPhoto");
                Assert.Equal("You can take at most 5 photos", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");
                Assert.Equal(5, Phone.Ui(() => photos.Children.Count));

                // Deleting through the first photo's DeleteImage asks first; Yes removes it, which
                // makes room for one more photo.
                Phone.Click(Phone.Ui(() => Elements.Walk(photos.Children[0]).OfType<DeleteImage>().Single()));
                Assert.Equal("Do you want to delete this photo?", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmYes");
                Phone.WaitUntil(() => photos.Children.Count == 4, "the photo was not deleted");
                AddPhoto(page, 600);
                Assert.Equal(5, Phone.Ui(() => photos.Children.Count));
            }
        }

        [Fact]
        public void SigningAFrameAgainReplacesItsSignatureAndCancellingLeavesTheFrame()
        {
            using (var phone = Loading(new Phone().SignedIn()))
            {
                var page = OpenLoading();
                Sign(Foreman(page, "0"), new Point(10, 10), new Point(100, 50));
                // Signing frame 0 again replaces its signature: the frame shows a
                // StreamImageSource and its prompt label stays hidden.
                Sign(Foreman(page, "0"), new Point(20, 80), new Point(200, 10), new Point(250, 90));
                Assert.True(Phone.Ui(() => Elements.Walk(Foreman(page, "0")).OfType<Image>().Single().Source is StreamImageSource));
                Assert.False(Phone.Ui(() => Elements.Walk(Foreman(page, "0")).OfType<Label>().Single().IsVisible));

                // Cancelling on frame 1 leaves its prompt label visible, so no signature is kept
                // for it.
                Phone.Tap(Foreman(page, "1"));
                Phone.Click(ButtonIn(Phone.WaitForPopup<DriverSignature>(), "Cancel"));
                Phone.WaitUntil(() => !(Screen.Top is DriverSignature), "the signature pad did not close");
                Assert.True(Phone.Ui(() => Elements.Walk(Foreman(page, "1")).OfType<Label>().Single().IsVisible));

                AddPhoto(page, 300);
                Phone.Ui(() => Phone.Find<Entry>(page, "txtSignerName").Text = "Somsak");
                Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                Answer("btnConfirmYes");
                // Confirming is known to be done once the store shows the shipment INTRANSIT, read
                // under the Store's lock.
                Phone.WaitUntil(() => { lock (phone.Store) return phone.Store.FindShipment("SH26120002").ShipmentStatus == "INTRANSIT"; }, "loading was not confirmed");
                lock (phone.Store)
                {
                    var signature = Assert.Single(phone.Store.Images, im => im.IsSign);
                    // Only one signature is stored after frame 0 was signed twice; its sequence is
                    // 0 and its file name counts foremen from one.
                    Assert.Equal(("SIG", 0, "foreman 1"), (signature.ImageType, signature.ImageSeq, signature.FileName));
                }
            }
        }

        [Fact]
        public void ConfirmingLoadingAsksForAPhotoAndTheCheckerThenUploadsAndSetsInTransit()
        {
            using (var phone = Loading(new Phone().SignedIn()))
            {
                var page = OpenLoading();
                // The checks run in order: first at least one photo, then the checker's name, and
                // nothing is uploaded while either is missing.
                Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                Assert.Equal("Please take at least one photo", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");

                AddPhoto(page, 300);
                AddPhoto(page, 500);
                Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                Assert.Equal("Please enter the checker's name", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmNo");
                lock (phone.Store)
                    Assert.Empty(phone.Store.Images);

                Sign(Foreman(page, "0"), new Point(10, 10), new Point(100, 50));
                Phone.Ui(() => Phone.Find<Entry>(page, "txtSignerName").Text = "Somsak");
                Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                Assert.Equal("Confirm loading at the origin?", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmYes");
                Phone.WaitUntil(() => Screen.TopPage is Shipment, "DriverHome did not come back");
                lock (phone.Store)
                {
                    var shipment = phone.Store.FindShipment("SH26120002");
                    Assert.Equal("INTRANSIT", shipment.ShipmentStatus);
                    Assert.All(shipment.DeliveryNotes, dn => Assert.Equal(("INTRANSIT", "Somsak"), (dn.DeliveryStatus, dn.CheckerName)));
                    // The signature is stored first, then the photos in the order they were taken;
                    // its length is masked to 0 because only the photos' sizes are known.
                    Assert.Equal(new[] { ("SIG", 0), ("PIC", 300), ("PIC", 500) },
                        phone.Store.Images.Select(im => (im.ImageType, im.ImageType == "SIG" ? 0 : im.Length)));
                    // Every image is tagged with the shipment and the origin location SP02.
                    Assert.All(phone.Store.Images, im => Assert.Equal(("SH26120002", "ORG", "SP02"), (im.ShipmentNo, im.LocationType, im.LocationCode)));
                }
            }
        }

        [Fact]
        public void AFailedUploadLeavesTheShipmentLoadingAndShowsTheError()
        {
            using (var phone = Loading(new Phone().SignedIn()))
            {
                var page = OpenLoading();
                AddPhoto(page, 300);
                Phone.Ui(() => Phone.Find<Entry>(page, "txtSignerName").Text = "Somsak");
                // The base URL is pointed at a local address only after the photo and the name are
                // set, so only the upload itself fails.
                Phone.Ui(() => Settings.BaseURL = "http://127.0.0.1:9/drvapi16/");
                Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                Answer("btnConfirmYes");
                var error = Phone.WaitForPopup<ConfirmDialog>();
                // The failure is shown in a ConfirmDialog titled Error with a non-empty message,
                // while the shipment stays LOADING.
                Assert.Equal("Error", Phone.Ui(() => ((ConfirmDialogViewModel)error.BindingContext).DialogTitle));
                Assert.NotEmpty(Message(error));
                lock (phone.Store)
                {
                    Assert.Equal("LOADING", phone.Store.FindShipment("SH26120002").ShipmentStatus);
                    Assert.Empty(phone.Store.Images);
                }
                // The confirm button is enabled again after the failure, so the upload can be
                // tried once more.
                Assert.True(Phone.Ui(() => Phone.Find<Button>(page, "btnConfirm").IsEnabled));
            }
        }

        [Fact]
        public void TakePicturesFromDriverHomeUploadsThePhotosAndTheSignatureOfTheActiveShipment()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                var home = Phone.WaitFor<DriverHome>();
                var tab = Phone.WaitFor<Shipment>();
                // The toolbar item is run through IMenuItemController.Activate, as a tap on it
                // would be.
                Phone.Ui(() => ((IMenuItemController)home.ToolbarItems.Single(t => t.Text == "Take pictures")).Activate());
                var page = Phone.WaitFor<TakePictures>();
                AddPhoto(page, 400);
                AddPhoto(page, 500);
                // The second photo's AbsoluteLayout holds the image and, at child 1, the control
                // that offers deleting it; Delete leaves the layout with a single child.
                var deleted = Phone.Ui(() => (AbsoluteLayout)Phone.Find<StackLayout>(page, "stackPict").Children[1]);
                Phone.Tap(Phone.Ui(() => (View)deleted.Children[1]));
                var delete = Phone.WaitForAlert();
                Phone.Ui(() => delete.Answer("Delete"));
                Phone.WaitUntil(() => deleted.Children.Count == 1, "the photo was not deleted");
                // The signature frame is lblSig's parent; once signed, the label is hidden.
                Sign(Phone.Ui(() => (View)Phone.Find<Label>(page, "lblSig").Parent), new Point(10, 10), new Point(100, 50));
                Assert.False(Phone.Ui(() => Phone.Find<Label>(page, "lblSig").IsVisible));

                Phone.Click(ButtonIn(page, "Confirm"));
                Assert.Equal("Send the photos?", Message(Phone.WaitForPopup<ConfirmDialog>()));
                Answer("btnConfirmYes");
                // A Shipment tab other than the one captured before shows that DriverHome came
                // back; the upload is waited for separately.
                Phone.WaitUntil(() => Screen.TopPage is Shipment s && s != tab, "DriverHome did not come back");
                Phone.WaitUntil(() => { lock (phone.Store) return phone.Store.Images.Count == 2; }, "the pictures were not uploaded");
                lock (phone.Store)
                {
                    // Only the 400-byte photo and the signature remain, with the signature's
                    // length masked as -1.
                    Assert.Equal(new[] { (false, 400), (true, -1) }, phone.Store.Images.Select(im => (im.IsSign, im.IsSign ? -1 : im.Length)));
                    Assert.All(phone.Store.Images, im => Assert.Equal(("SH26120002", "ORG", "SP02"), (im.ShipmentNo, im.LocationType, im.LocationCode)));
                }
            }
        }
    }
}
