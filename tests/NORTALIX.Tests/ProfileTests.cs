/*
 * Drives the driver's profile tab and the register screens through Phone: each test builds a fresh
 * Phone, may seed the server Store under its lock, starts the launcher, then finds controls by
 * name or text and clicks, taps or answers alerts on the UI thread. Results are checked on screen
 * and in the Store, and some tests restart the launcher to see what the next sign-in returns. The
 * helpers chain: OpenProfile needs DriverHome, LogOut leaves Login on top, and OpenDriverRegister
 * starts from Login, so the register tests that follow a log out depend on that order.
 */
using System.IO;
using System.Linq;
using Android.StandIn;
using NORTALIX.Models;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xunit;

namespace NORTALIX.Tests
{
    /// <summary>
    /// These tests share the static screen, settings and UI thread, and rely on the assembly-wide
    /// setting in Phone.cs that turns off parallel test runs.
    /// </summary>
    public class ProfileTests
    {
        /// <summary>
        /// Chooses the Profile tab of the driver's home and waits until it is shown.
        /// </summary>
        static DriverProfile OpenProfile()
        {
            var home = Phone.WaitFor<DriverHome>();
            // Single throws if the home has no DriverProfile child or more than one, so the test
            // fails here rather than on a wrong tab.
            var profile = Phone.Ui(() => home.Children.OfType<DriverProfile>().Single());
            Phone.Ui(() => home.CurrentPage = profile);
            // Setting CurrentPage is not taken as proof; the wait on Screen.TopPage makes sure the
            // profile tab is the one actually on top before the caller reads it.
            Phone.WaitUntil(() => Screen.TopPage == profile, "the profile tab was not shown");
            return profile;
        }

        /// <summary>
        /// The whole element tree is walked and the first button whose Text matches exactly is
        /// taken, so the text must be in the app's current language; First throws when nothing
        /// matches.
        /// </summary>
        static Button ButtonOf(Page page, string text) => Phone.Ui(() => Elements.Walk(page).OfType<Button>().First(b => b.Text == text));

        static string Picture(Phone phone)
        {
            // Phone only names the device folder and does not create it, so the folder is made
            // here before the file is written.
            Directory.CreateDirectory(phone.Device);
            var path = Path.Combine(phone.Device, "face.jpg");
            // The same path is later queued as the next picture and read back to compare with the
            // stored photo byte for byte.
            File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
            return path;
        }

        static void LogOut(DriverProfile profile)
        {
            // The log out goes through a confirm popup; this checks its message and answers yes,
            // after which callers wait for Login.
            Phone.Click(ButtonOf(profile, "Log out"));
            var confirm = Phone.WaitForPopup<ConfirmDialog>();
            Assert.Equal("Do you want to log out?", Phone.Find<Label>(confirm, "lblConfirmMsg").Text);
            Phone.Click(Phone.Find<Button>(confirm, "btnConfirmYes"));
        }

        static DriverRegister OpenDriverRegister()
        {
            var login = Phone.WaitFor<Login>();
            // Register is a Label, so it is tapped through Phone.Tap, which hands the tap to the
            // nearest TapGestureRecognizer on it or above it.
            Phone.Tap(Phone.Ui(() => Elements.Walk(login).OfType<Label>().First(l => l.Text == "Register")));
            return Phone.WaitFor<DriverRegister>();
        }

        [Fact]
        public void TheProfileTabShowsTheSignedInDriverWithTheStoredSignature()
        {
            using (var phone = new Phone().SignedIn())
            {
                // The signature is seeded before Start so that the sign-in at start returns it
                // with the user.
                lock (phone.Store)
                    phone.Store.FindUser("driver01").Signature = new byte[] { 1, 2, 3 };
                phone.Start();
                var profile = OpenProfile();
                var texts = Phone.Ui(() => Elements.Walk(profile).OfType<Label>().Select(l => l.Text).ToList());
                Assert.Contains("Somchai Jaidee", texts);
                Assert.Contains("DL10001", texts);
                Assert.Contains("081-234-5678", texts);
                Assert.Contains("somchai.j@example.com", texts);
                // The signature image is filled in after the tab appears, so this waits for it to
                // become a stream source; the photo stays on the person.png placeholder because no
                // picture is stored.
                Phone.WaitUntil(() => Phone.Find<Image>(profile, "imageSig").Source is StreamImageSource, "the stored signature was not shown");
                Assert.Equal("person.png", ((FileImageSource)Phone.Find<Image>(profile, "imageProfileView").Source).File);
            }
        }

        [Fact]
        public void AnUpdatedPhonePhotoAndSignatureAreStoredAndReturnedByTheNextLogin()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                var profile = OpenProfile();
                // The current DriverHome is kept so the wait after saving can tell that a new
                // DriverHome replaced it.
                var home = Phone.Ui(() => profile.Parent);
                Phone.Click(ButtonOf(profile, "Update profile"));
                Phone.Ui(() => profile.FindByName<Entry>("txtTelephone").Text = "089-999-0000");

                var picture = Picture(phone);
                // The queued path is what the media plugin gives back when the sheet's Camera
                // answer is chosen.
                Plugin.Media.DeviceInputs.Pictures.Enqueue(picture);
                Phone.Tap(Phone.Find<View>(profile, "btnTakeProfilePic"));
                var sheet = Phone.WaitForAlert();
                Assert.Equal(new[] { "Gallery", "Camera", "Cancel" }, sheet.Buttons);
                Phone.Ui(() => sheet.Answer("Camera"));
                Phone.WaitUntil(() => Phone.Find<Image>(profile, "imageProfileUpdate").Source is StreamImageSource, "the photo was not shown");
                // Each pass queues a camera result of the given size, takes it through the tile's
                // sheet and waits until the card image shows; the sizes 700 and 800 are the byte
                // lengths expected for the stored cards below.
                foreach (var (tile, image, size) in new[] { ("btnTakeCitizenCard", "imageCitizenCard", 700), ("btnTakeDrivingLicense", "imageDrivingLicense", 800) })
                {
                    DeliveryTests.Camera(size);
                    Phone.Tap(Phone.Find<View>(profile, tile));
                    var cardSheet = Phone.WaitForAlert();
                    Phone.Ui(() => cardSheet.Answer("Camera"));
                    Phone.WaitUntil(() => Phone.Find<Image>(profile, image).Source is StreamImageSource, "the card was not shown");
                }
                // Only the citizen issue date and the driving expiry date are set; the other two
                // dates are expected back as empty strings.
                Phone.Ui(() => profile.FindByName<DatePicker>("txtCitizenIssueDate").Date = new System.DateTime(2020, 5, 1));
                Phone.Ui(() => profile.FindByName<DatePicker>("txtDrivingExpireDate").Date = new System.DateTime(2030, 1, 31));

                Phone.Tap(Phone.Find<View>(profile, "btnSignature"));
                var pad = Phone.WaitForPopup<DriverSignature>();
                // One two-point stroke is enough for the pad to hold a signature when btnSave is
                // pressed.
                Phone.Ui(() => pad.FindByName<SignaturePadView>("signaturePad").AddStroke(new[] { new Point(10, 10), new Point(90, 40) }));
                Phone.Click(Phone.Find<Button>(pad, "btnSave"));
                // lblSigUpdate is hidden once a signature has been taken, so its disappearing
                // shows that the pad's result reached the profile.
                Phone.WaitUntil(() => !profile.FindByName<Label>("lblSigUpdate").IsVisible, "the signature was not taken");

                Phone.Click(Phone.Find<Button>(profile, "btnConfirm"));
                var done = Phone.WaitForPopup<ConfirmDialog>();
                Assert.Equal("Your profile has been updated", Phone.Find<Label>(done, "lblConfirmMsg").Text);
                Phone.Click(Phone.Find<Button>(done, "btnConfirmNo"));
                // Choosing No on the success dialog is expected to open a new DriverHome rather
                // than go back to the old one.
                Phone.WaitUntil(() => Screen.TopPage?.Parent is DriverHome shown && shown != home, "DriverHome was not opened anew");

                // The signature is copied out under the lock so it can be compared after the
                // restart without holding the Store.
                byte[] signature;
                lock (phone.Store)
                {
                    var stored = phone.Store.FindUser("driver01");
                    Assert.Equal("089-999-0000", stored.Telephone);
                    Assert.Equal(File.ReadAllBytes(picture), stored.Picture);
                    Assert.Equal((700, 800), (stored.CitizenIDCard.Length, stored.DrivingLicenseCard.Length));
                    // Set dates come back as yyyy-MM-dd text, for example 2020-05-01 for the date
                    // picked above.
                    Assert.Equal(("2020-05-01", "", "", "2030-01-31"), (stored.CitizenIssueDate, stored.CitizenExpireDate, stored.DrivingIssueDate, stored.DrivingExpireDate));
                    signature = stored.Signature;
                }
                Assert.NotEmpty(signature);

                var first = Application.Current;
                // A second launcher start must create a new Application and sign in again with the
                // stored settings; the user it receives is read from the App property and must
                // carry the updated phone number and signature.
                Launcher.Launcher.Start();
                Phone.WaitUntil(() => Application.Current != first && Screen.TopPage?.Parent is DriverHome, "the next start did not sign in");
                var user = (UserLoginModel)Phone.Ui(() => App.GetApplicationProperty(App.UserInfo));
                Assert.Equal("089-999-0000", user.Telephone);
                Assert.Equal(signature, user.Signature);
            }
        }

        [Fact]
        public void InThaiTheThaiGalleryAnswerTakesThePhoto()
        {
            using (var phone = new Phone().SignedIn())
            {
                // The language is set before Start so that every screen comes up in Thai, and the
                // button, title and sheet answer are matched by their Thai text.
                Settings.Language = "TH";
                phone.Start();
                var profile = OpenProfile();
                Phone.Click(ButtonOf(profile, "แก้ไขข้อมูลส่วนตัว"));
                Plugin.Media.DeviceInputs.Pictures.Enqueue(Picture(phone));
                Phone.Tap(Phone.Find<View>(profile, "btnTakeProfilePic"));
                var sheet = Phone.WaitForAlert();
                Assert.Equal("เพิ่มรูปภาพ", sheet.Title);
                Phone.Ui(() => sheet.Answer("คลังรูปภาพ"));
                Phone.WaitUntil(() => Phone.Find<Image>(profile, "imageProfileUpdate").Source is StreamImageSource, "the gallery photo was not shown");
            }
        }

        [Fact]
        public void NextAndBackShowStep1AndCancelOnlyAtTheFirstStepAndCloseReturnsToTheView()
        {
            using (new Phone().SignedIn().Start())
            {
                var profile = OpenProfile();
                var step1 = Phone.Find<StackLayout>(profile, "Step1");
                var cancel = Phone.Find<Button>(profile, "btnCancle");
                Phone.Click(ButtonOf(profile, "Update profile"));
                // Asserted without a wait: each button click in this test is sent on the UI thread
                // and its effect is already visible when Ui returns.
                Assert.True(step1.IsVisible && cancel.IsVisible);

                // After two Nexts and one Back the middle step hides Step1 and the cancel button
                // while btnConfirm is shown; a second Back returns to Step1 with cancel showing.
                Phone.Click(ButtonOf(profile, "Next"));
                Phone.Click(ButtonOf(profile, "Next"));
                Phone.Click(ButtonOf(profile, "Back"));
                Assert.False(step1.IsVisible || cancel.IsVisible);
                Assert.True(Phone.Find<Button>(profile, "btnConfirm").IsVisible);
                Phone.Click(ButtonOf(profile, "Back"));
                Assert.True(step1.IsVisible && cancel.IsVisible);

                // Cancel at the first step leaves the update frame for the view frame, and opening
                // the update again shows the button group once more.
                Phone.Click(cancel);
                Assert.True(Phone.Find<Frame>(profile, "frameViewProfile").IsVisible);
                Assert.False(Phone.Find<Frame>(profile, "frameUpdateProfile").IsVisible);
                Phone.Click(ButtonOf(profile, "Update profile"));
                Assert.True(Phone.Find<StackLayout>(profile, "stackbuttonGroup").IsVisible);
            }
        }

        [Fact]
        public void AnUpdateTheServerRefusesShowsTheErrorDialog()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                var profile = OpenProfile();
                lock (phone.Store)
                    phone.Store.Users.RemoveAll(u => u.UserName == "driver01");
                Phone.Click(ButtonOf(profile, "Update profile"));
                Phone.Click(Phone.Find<Button>(profile, "btnConfirm"));
                var error = Phone.WaitForPopup<ConfirmDialog>();
                Assert.Equal("เกิดข้อผิดพลาด โปรดลองใหม่อีกครั้ง", Phone.Find<Label>(error, "lblConfirmMsg").Text);
                Assert.Same(profile, Phone.Ui(() => Screen.TopPage));
            }
        }

        [Fact]
        public void LogOutClearsThePasswordShowsLoginAndTheNextStartStaysThere()
        {
            using (new Phone().SignedIn().Start())
            {
                LogOut(OpenProfile());
                Phone.WaitFor<Login>();
                // Log out clears only the password, and with no password the next launcher start
                // stays on Login.
                Assert.Equal("", Settings.Password);

                var first = Application.Current;
                Launcher.Launcher.Start();
                Phone.WaitUntil(() => Application.Current != first && Screen.TopPage is Login, "the next start did not stay on Login");
            }
        }

        [Fact]
        public void TheRegisterLinkOpensDriverRegisterWithPlaceholders()
        {
            using (new Phone().Start())
            {
                var register = OpenDriverRegister();
                // With no one signed in, the register page shows the person and contract
                // placeholder images.
                Assert.Equal("person.png", ((FileImageSource)Phone.Find<Image>(register, "imageProfileView").Source).File);
                Assert.Equal("contract.png", ((FileImageSource)Phone.Find<Image>(register, "imageSig").Source).File);
            }
        }

        [Fact]
        public void AfterLogOutDriverRegisterShowsTheDriversSignatureCitizenIdAndBirthDate()
        {
            using (var phone = new Phone().SignedIn())
            {
                // The seeded signature must reach DriverRegister after the log out as a stream
                // source instead of the contract.png placeholder, along with the driver's citizen
                // ID and birth date in its entries.
                lock (phone.Store)
                    phone.Store.FindUser("driver01").Signature = new byte[] { 1, 2, 3 };
                phone.Start();
                LogOut(OpenProfile());
                var register = OpenDriverRegister();
                Assert.IsType<StreamImageSource>(Phone.Find<Image>(register, "imageSig").Source);
                var entries = Phone.Ui(() => Elements.Walk(register).OfType<Entry>().Select(e => e.Text).ToList());
                Assert.Contains("1100100012345", entries);
                Assert.Contains("1984-03-12", entries);
            }
        }

        [Fact]
        public void DriverRegistersPhotoAndSignatureLoadAgainWhenTheImagesAreDrawnASecondTime()
        {
            using (var phone = new Phone().SignedIn())
            {
                lock (phone.Store)
                {
                    phone.Store.FindUser("driver01").Picture = new byte[] { 4, 5, 6 };
                    phone.Store.FindUser("driver01").Signature = new byte[] { 1, 2, 3 };
                }
                phone.Start();
                LogOut(OpenProfile());
                var register = OpenDriverRegister();
                foreach (var (image, bytes) in new[] { ("imageProfileView", new byte[] { 4, 5, 6 }), ("imageSig", new byte[] { 1, 2, 3 }) })
                {
                    var source = (StreamImageSource)Phone.Find<Image>(register, image).Source;
                    // Each draw asks the StreamImageSource for its stream again, so every call
                    // must give a new stream holding all the bytes, not one that was already read
                    // to its end.
                    for (int draw = 0; draw < 2; draw++)
                        using (var stream = source.Stream(System.Threading.CancellationToken.None).Result)
                        using (var read = new MemoryStream())
                        {
                            stream.CopyTo(read);
                            Assert.Equal(bytes, read.ToArray());
                        }
                }
            }
        }

        [Fact]
        public void TheCertificateSwitchShowsThePhotoAreaWhereATakenPictureIsShown()
        {
            using (var phone = new Phone().Start())
            {
                // Register is reached through DriverRegister's Update profile button.
                Phone.Click(ButtonOf(OpenDriverRegister(), "Update profile"));
                var register = Phone.WaitFor<Register>();
                var area = Phone.Find<StackLayout>(register, "stkCamera");
                var certificate = Phone.Find<Switch>(register, "swtCerificate");
                // The photo area stays hidden until the certificate switch is on, and hides again
                // when it is turned off.
                Assert.False(area.IsVisible);
                Phone.Ui(() => certificate.IsToggled = true);
                Assert.True(area.IsVisible);

                Plugin.Media.DeviceInputs.Pictures.Enqueue(Picture(phone));
                Phone.Tap(Phone.Find<View>(register, "stckTakePic"));
                var sheet = Phone.WaitForAlert();
                Phone.Ui(() => sheet.Answer("Take picture"));
                Phone.WaitUntil(() => Phone.Find<Image>(register, "imageCamera").Source is StreamImageSource, "the picture was not shown");
                // Once a picture is taken, the take-picture tile is hidden and the image shows the
                // picture in its place.
                Assert.False(Phone.Find<StackLayout>(register, "stckTakePic").IsVisible);

                Phone.Ui(() => certificate.IsToggled = false);
                Assert.False(area.IsVisible);
            }
        }
    }
}
