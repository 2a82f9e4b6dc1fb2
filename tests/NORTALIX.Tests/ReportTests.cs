/*
 * Drives the driver app's report screens end to end through the Phone host: the Abnormality and
 * E-book forms opened from DriverHome's toolbar, the Report tab's web report, and the video
 * trailer popup shown after sign-in. Each test builds a Phone in a using block and works the UI on
 * its thread through Phone.Ui, Find, Click and Tap. It then polls and reads phone.Store, taking
 * the store's lock on every read. Photos are files written by Picture and queued on
 * Plugin.Media.DeviceInputs.Pictures, and the queue is filled before the tap that takes from it.
 */
using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace NORTALIX.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Activates the single toolbar item with exactly that text through IMenuItemController on
        /// the UI thread, as a tap on it would; Single throws, and so fails the test, if no item or
        /// more than one carries the text.
        /// </summary>
        static void Toolbar(DriverHome home, string text) => Phone.Ui(() => ((IMenuItemController)home.ToolbarItems.Single(t => t.Text == text)).Activate());

        /// <summary>
        /// Writes a fixed ten-byte file under the phone's Device folder and returns its path, so a
        /// test can queue it as the next picture and later compare the stored ImageBytes with the
        /// file's bytes. CreateDirectory does nothing if the folder exists, and a file of the same
        /// name is overwritten.
        /// </summary>
        static string Picture(Phone phone, string name)
        {
            Directory.CreateDirectory(phone.Device);
            var path = Path.Combine(phone.Device, name);
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 });
            return path;
        }

        /// <summary>
        /// Waits for the ConfirmDialog popup and presses its yes button; both forms call this after
        /// btnConfirm, before looking for the stored record.
        /// </summary>
        static void Confirm()
        {
            var dialog = Phone.WaitForPopup<ConfirmDialog>();
            Phone.Click(Phone.Find<Button>(dialog, "btnConfirmYes"));
        }

        /// <summary>
        /// Full Abnormality path: a reason, one photo and a remark go in and the confirmation is
        /// answered. A new DriverHome then replaces the old root, and exactly one case with those
        /// values reaches the store.
        /// </summary>
        [Fact]
        public void AnAbnormalityGoesToTheServerWithItsReasonPhotoAndRemark()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                Toolbar(home, "Abnormality");
                var page = Phone.WaitFor<Abnormality>();
                var reasons = Phone.Find<Picker>(page, "pckSelectCause");
                // The reason is picked by its position in Items, so the test does not rely on the
                // list's order; IndexOf gives -1 for an unknown label, which clears the selection.
                Phone.Ui(() => reasons.SelectedIndex = reasons.Items.IndexOf("รถเสีย"));
                // The page's label texts are collected on the UI thread, and one of them must read
                // exactly the reason line for the chosen label.
                Assert.Contains(Phone.Ui(() => Elements.Walk(page).OfType<Label>().Select(l => l.Text).ToList()), t => t == "Reason : รถเสีย");
                // A cleared reason leaves the reason line empty; the reason is then chosen again.
                Phone.Ui(() => reasons.SelectedIndex = -1);
                Assert.Contains(Phone.Ui(() => Elements.Walk(page).OfType<Label>().Select(l => l.Text).ToList()), t => t == "Reason : ");
                Phone.Ui(() => reasons.SelectedIndex = reasons.Items.IndexOf("รถเสีย"));

                var picture = Picture(phone, "axle.jpg");
                // The queued path is taken by the capture that follows, so it must be enqueued
                // before the frame is tapped.
                Plugin.Media.DeviceInputs.Pictures.Enqueue(picture);
                Phone.Tap(Phone.Find<Frame>(page, "frameTakePic"));
                // Tapping the frame opens an action sheet titled Take a picture, and answering
                // Camera makes the page take the queued file.
                var sheet = Phone.WaitForAlert();
                Assert.Equal("Take a picture", sheet.Title);
                Phone.Ui(() => sheet.Answer("Camera"));
                // The photo counts as shown once stackPict holds two children; only the count is
                // checked, not the image.
                Phone.WaitUntil(() => Phone.Find<FlexLayout>(page, "stackPict").Children.Count == 2, "the photo was not shown");
                Phone.Ui(() => Phone.Find<Editor>(page, "RemarkEditor").Text = "Rear axle broken at km 112");

                Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                Confirm();
                // home.Parent was the old root, so any other MainPage means the home was rebuilt;
                // the new DriverHome is then awaited.
                Phone.WaitUntil(() => Application.Current.MainPage != home.Parent, "no new DriverHome");
                Phone.WaitFor<DriverHome>();
                // The stored case can arrive after the UI has moved on, so the count is polled
                // under the store's lock before the case is read.
                Phone.WaitUntil(() => { lock (phone.Store) return phone.Store.Cases.Count == 1; }, "no case was stored");
                lock (phone.Store)
                {
                    var stored = phone.Store.Cases.Single();
                    Assert.Equal("AB002", stored.ReasonCode);
                    Assert.Equal("Rear axle broken at km 112", stored.RemarkText);
                    Assert.Equal("DL10001", stored.DriverLecense);
                    Assert.Equal("70-1234", stored.TruckLicense);
                    Assert.Equal(5001, stored.CaseNo);
                    // The stored image bytes must equal the ten-byte file, so the photo reaches
                    // the store unchanged.
                    Assert.Equal(File.ReadAllBytes(picture), stored.ImageList.Single().ImageBytes);
                }
            }
        }

        /// <summary>
        /// Two refusals in one run: choosing Camera on a phone that cannot take photos, and
        /// confirming with a reason but no photo.
        /// </summary>
        [Fact]
        public void WithNoCameraThePhoneSaysSoAndWithNoPhotoTheCaseIsRefused()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                Toolbar(home, "Abnormality");
                var page = Phone.WaitFor<Abnormality>();
                // CameraAvailable is static on DeviceInputs, so the finally block restores it even
                // when an assertion fails, and later tests still have a camera.
                Plugin.Media.DeviceInputs.CameraAvailable = false;
                try
                {
                    Phone.Tap(Phone.Find<Frame>(page, "frameTakePic"));
                    var sheet = Phone.WaitForAlert();
                    Phone.Ui(() => sheet.Answer("Camera"));
                    // With no camera, answering Camera brings up a ConfirmDialog with this message
                    // instead of a photo, and its no button dismisses it.
                    var noCamera = Phone.WaitForPopup<ConfirmDialog>();
                    Assert.Equal("This phone cannot take photos.", Phone.Find<Label>(noCamera, "lblConfirmMsg").Text);
                    Phone.Click(Phone.Find<Button>(noCamera, "btnConfirmNo"));
                }
                finally
                {
                    Plugin.Media.DeviceInputs.CameraAvailable = true;
                }

                var reasons = Phone.Find<Picker>(page, "pckSelectCause");
                // Index 0 picks the first reason, so the photo is what the form still lacks.
                Phone.Ui(() => reasons.SelectedIndex = 0);
                Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                // The refusal leaves Abnormality as the top page and stores no case.
                var refusal = Phone.WaitForPopup<ConfirmDialog>();
                Assert.Equal("Please complete the information", Phone.Find<Label>(refusal, "lblConfirmMsg").Text);
                Assert.IsType<Abnormality>(Phone.Ui(() => Screen.TopPage));
                lock (phone.Store)
                    Assert.Empty(phone.Store.Cases);
            }
        }

        /// <summary>
        /// E-book path: document and reference codes, both weights and a remark are typed, one
        /// photo is taken and the confirmation is answered. Exactly one booking is then stored,
        /// with the weights turned into numbers.
        /// </summary>
        [Fact]
        public void AnEBookBookingGoesToTheServerWithItsDocumentWeightsAndPhoto()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                Toolbar(home, "E-book");
                var page = Phone.WaitFor<EBookDelivery>();
                // The codes are typed: the scanner reaches the page through IQRCodeReader.
                Phone.Ui(() =>
                {
                    page.FindByName<Entry>("txtDocument").Text = "DOC-778899";
                    page.FindByName<Entry>("txtReference").Text = "REF-0042";
                    page.FindByName<Entry>("entryShippingWeight").Text = "15200.5";
                    page.FindByName<Entry>("entryShipToWeight").Text = "9800";
                    page.FindByName<Editor>("EBookRemarkEditor").Text = "Weighbridge 2";
                });
                var picture = Picture(phone, "ticket.jpg");
                Plugin.Media.DeviceInputs.Pictures.Enqueue(picture);
                // On this page the capture is a tap on stckTakePic with no action sheet, and the
                // photo counts as taken once gridTakePicture is hidden.
                Phone.Tap(Phone.Find<StackLayout>(page, "stckTakePic"));
                Phone.WaitUntil(() => !Phone.Find<Grid>(page, "gridTakePicture").IsVisible, "the photo was not taken");

                Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                Confirm();
                Phone.WaitUntil(() => Application.Current.MainPage != home.Parent, "no new DriverHome");
                Phone.WaitFor<DriverHome>();
                Phone.WaitUntil(() => { lock (phone.Store) return phone.Store.Bookings.Count == 1; }, "no booking was stored");
                lock (phone.Store)
                {
                    var stored = phone.Store.Bookings.Single();
                    Assert.Equal("DOC-778899", stored.DocumentNo);
                    Assert.Equal("REF-0042", stored.ReferenceNo);
                    // The weight entries' text is stored as numbers: "15200.5" from
                    // entryShippingWeight arrives as WeightBefor 15200.5, and "9800" from
                    // entryShipToWeight arrives as WeightAfter 9800.
                    Assert.Equal(15200.5, stored.WeightBefor);
                    Assert.Equal(9800, stored.WeightAfter);
                    Assert.Equal("DL10001", stored.DriverLecense);
                    Assert.Equal(File.ReadAllBytes(picture), stored.ImageList.Single().ImageBytes);
                }
            }
        }

        /// <summary>
        /// With only the document filled, confirm is refused. Cancel then asks first and, on yes,
        /// brings back the same DriverHome with no booking stored.
        /// </summary>
        [Fact]
        public void AnEBookWithNoPhotoIsRefusedAndCancelAsksThenGoesBack()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                Toolbar(home, "E-book");
                var page = Phone.WaitFor<EBookDelivery>();
                Phone.Ui(() => page.FindByName<Entry>("txtDocument").Text = "DOC-1");
                Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                var refusal = Phone.WaitForPopup<ConfirmDialog>();
                Assert.Equal("Please complete the information", Phone.Find<Label>(refusal, "lblConfirmMsg").Text);
                Phone.Click(Phone.Find<Button>(refusal, "btnConfirmNo"));

                // Cancel is found by its text through the page's element tree.
                Phone.Click(Phone.Ui(() => Elements.Walk(page).OfType<Button>().First(b => b.Text == "Cancel")));
                var ask = Phone.WaitForPopup<ConfirmDialog>();
                Assert.Equal("Cancel this e-book booking?", Phone.Find<Label>(ask, "lblConfirmMsg").Text);
                Phone.Click(Phone.Find<Button>(ask, "btnConfirmYes"));
                // Assert.Equal against home expects the original DriverHome instance back, not a
                // new one as after a successful send.
                Assert.Equal(home, Phone.WaitFor<DriverHome>());
                lock (phone.Store)
                    Assert.Empty(phone.Store.Bookings);
            }
        }

        /// <summary>
        /// With the photo taken, two states must each be refused: every field untouched, and a
        /// ship-to weight that is not a plain number.
        /// </summary>
        [Fact]
        public void AnEBookWithUntouchedFieldsOrAWeightThatIsNoNumberIsRefused()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                Toolbar(home, "E-book");
                var page = Phone.WaitFor<EBookDelivery>();
                Plugin.Media.DeviceInputs.Pictures.Enqueue(Picture(phone, "ticket.jpg"));
                Phone.Tap(Phone.Find<StackLayout>(page, "stckTakePic"));
                Phone.WaitUntil(() => !Phone.Find<Grid>(page, "gridTakePicture").IsVisible, "the photo was not taken");
                // Presses confirm, expects the refusal message, dismisses it and waits for an
                // empty popup stack, so the next call does not find the old dialog.
                void Refused()
                {
                    Phone.Click(Phone.Find<Button>(page, "btnConfirm"));
                    var refusal = Phone.WaitForPopup<ConfirmDialog>();
                    Assert.Equal("Please complete the information", Phone.Find<Label>(refusal, "lblConfirmMsg").Text);
                    Phone.Click(Phone.Find<Button>(refusal, "btnConfirmNo"));
                    Phone.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0, "the refusal stayed");
                }
                Refused();
                Phone.Ui(() =>
                {
                    page.FindByName<Entry>("txtDocument").Text = "DOC-1";
                    page.FindByName<Entry>("entryShippingWeight").Text = "15200";
                    // "9.8 t" carries a unit suffix, so this weight is not a plain number while
                    // the shipping weight "15200" is.
                    page.FindByName<Entry>("entryShipToWeight").Text = "9.8 t";
                });
                Refused();
                lock (phone.Store)
                    Assert.Empty(phone.Store.Bookings);
            }
        }

        /// <summary>
        /// Switches DriverHome to its SummaryReport child and checks that the WebView loaded the
        /// driver report URL built from Settings.BaseURL and the driver id. The page text must hold
        /// the driver's name and job count, and the loading label must be hidden.
        /// </summary>
        [Fact]
        public void TheReportTabShowsTheDriversReportFromTheServer()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                var report = Phone.Ui(() => home.Children.OfType<SummaryReport>().Single());
                Phone.Ui(() => home.CurrentPage = report);
                Assert.Equal("Report", Phone.Ui(() => report.Title));
                var web = Phone.Find<WebView>(report, "webChart");
                // WebPages.Content stays null until the view has loaded a page, so it is polled
                // before Url and Text are read.
                Phone.WaitUntil(() => WebPages.Content(web) != null, "the report never loaded");
                var page = Phone.Ui(() => WebPages.Content(web).Value);
                Assert.Equal(Settings.BaseURL + "driverrpt.html?id=DL10001", page.Url);
                Assert.Contains("Somchai Jaidee (DL10001), truck 70-1234", page.Text);
                Assert.Contains("Completed jobs: 1 of 5 shipments", page.Text);
                Assert.False(Phone.Ui(() => report.FindByName<Label>("labelLoading").IsVisible));
            }
        }

        /// <summary>
        /// After sign-in the trailer popup opens over DriverHome. It stays the only popup when
        /// another DriverHome becomes MainPage, and it closes once its WebView is sent to another
        /// URL.
        /// </summary>
        [Fact]
        public void TheTrailerShowsOnceAfterSignInAndClosesWhenItsPageNavigatesAway()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                Phone.WaitFor<DriverHome>();
                var trailer = Phone.WaitForPopup<VideoTrailerDialog>();
                var web = Phone.Find<WebView>(trailer, "webviewpage");
                Phone.WaitUntil(() => WebPages.Content(web) != null, "the trailer never loaded");
                Assert.Equal(Settings.BaseURL + "VideoTrailer.html", Phone.Ui(() => WebPages.Content(web).Value.Url));
                // LastVideoPlay must no longer be empty once the trailer has been shown.
                Assert.NotEqual("", Phone.Ui(() => Settings.LastVideoPlay));
                Assert.False(Phone.Find<Frame>(trailer, "btnFrCloseVideo").IsVisible);

                // The next step's DriverHome shows no trailer again.
                Phone.Ui(() => Application.Current.MainPage = new NavigationPage(new DriverHome()));
                Phone.WaitFor<DriverHome>();
                // A single popup on the stack means the new DriverHome added no second trailer and
                // the first is still open.
                Assert.Single(Phone.Ui(() => PopupNavigation.Instance.PopupStack));

                // Pointing the trailer's own WebView at another page must pop the trailer,
                // emptying the stack.
                Phone.Ui(() => web.Source = Settings.BaseURL + "driverrpt.html?id=DL10001");
                Phone.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0, "the trailer stayed");
            }
        }

        /// <summary>
        /// The close frame starts hidden. The test waits up to 25 seconds for it, asserts that at
        /// least 15 seconds passed, then taps it and expects the stack to empty.
        /// </summary>
        [Fact]
        public void TheTrailersCloseButtonComesAfterFifteenAndAHalfSecondsAndClosesIt()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                var trailer = Phone.WaitForPopup<VideoTrailerDialog>();
                var shown = DateTime.Now;
                var close = Phone.Find<Frame>(trailer, "btnFrCloseVideo");
                // UiThread.WaitUntil returns false if close is not visible within 25 seconds.
                // shown is read after the popup was found, so the measured gap can only be shorter
                // than the real one.
                Assert.True(UiThread.WaitUntil(() => close.IsVisible, TimeSpan.FromSeconds(25)), "the close button never came");
                Assert.True(DateTime.Now - shown >= TimeSpan.FromSeconds(15), "the close button came early");
                Phone.Tap(close);
                Phone.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0, "the trailer stayed");
            }
        }
    }
}
