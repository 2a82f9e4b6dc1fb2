/*
 * Shows a driver's stored profile and lets the driver edit it and send the edited profile back.
 * The page switches between a view panel and an update panel. A view model created in the
 * constructor supplies the stored user info and the localized strings, and OnAppearing loads the
 * stored images. Photo taps, the signature popup and the date pickers fill private fields, and
 * btnConfirm_Clicked merges these with the text boxes and the stored data into a UserLoginModel
 * for AuthorizService.RegisterUser. Popup replies arrive through MessagingCenter under
 * "IsConfirm". Each handler subscribes after pushing its popup and unsubscribes itself after the
 * first reply.
 */
namespace NORTALIX.Views
{
    using NORTALIX.Models;
    using NORTALIX.Services;
    using Rg.Plugins.Popup.Services;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverProfile : ContentPage
    {
        /// <summary>
        /// Binding context of the page. Its UserInfo holds the stored profile and is updated in
        /// place on confirm, and its Resources indexer supplies the localized titles and labels.
        /// </summary>
        private NORTALIX.ViewModels.DriverProfileViewModel driverInfoVM;
        /// <summary>
        /// The four date fields hold yyyy-MM-dd strings set only by the DateSelected handlers. If
        /// no date is picked they stay empty and are sent empty.
        /// </summary>
        private string _CitizenIssueDate = "";
        private string _CitizenExpireDate = "";
        private string _DrivingIssueDate = "";
        private string _DrivingExpireDate = "";
        /// <summary>
        /// Holds the last picked or captured file. It is reset at the start of each takePicture
        /// call, so a cancelled choice leaves it null and nothing is stored.
        /// </summary>
        private Plugin.Media.Abstractions.MediaFile file;

        private UserLoginModel userLogin;
        /// <summary>
        /// Image bytes captured in this session. Null means unchanged, so btnConfirm_Clicked falls
        /// back to the stored UserInfo bytes.
        /// </summary>
        private byte[] picByte;
        private byte[] citizenByte;
        private byte[] drivingLicenseByte;
        private byte[] sigByte;
        private Stream streamViewDisp;
        private Stream streamSigDisp;
        private Stream streamCitizenIdDisp;
        private Stream streamDrivingLicenseDisp;
        private Stream streamSig;
        private Stream streamCitizenId;
        private Stream streamDrivingLicense;
        private Stream streamUpdate;

        /// <summary>
        /// A fixed culture keeps the formatted dates independent of the device culture, whose
        /// calendar could otherwise change the year written out.
        /// </summary>
        CultureInfo usCulture = new CultureInfo("en-US");
        /// <summary>
        /// Step counter for the update panel. It starts at 1, btnClose_Clicked resets it to 1,
        /// btnBack_Clicked lowers it but never below 1, and btnNext_Clicked raises it with no upper
        /// limit here.
        /// </summary>
        private int countNext = 1;

        public DriverProfile()
        {
            InitializeComponent();
            driverInfoVM = new NORTALIX.ViewModels.DriverProfileViewModel();
            // The update-only controls start hidden; btnUpdateProfile_Clicked shows them.
            this.Step1.IsVisible = false;
            this.btnConfirm.IsVisible = false;
            this.btnCancle.IsVisible = false;
            this.BindingContext = driverInfoVM;
        }

        protected override void OnAppearing()
        {
            // Each stored image is loaded only when its bytes are non-null and non-empty;
            // otherwise the image keeps whatever the XAML set. This runs every time the page
            // appears.
            if (driverInfoVM.UserInfo.Picture != null && driverInfoVM.UserInfo.Picture.Length > 0)
            {
                streamViewDisp = new MemoryStream(driverInfoVM.UserInfo.Picture);
                streamUpdate = new MemoryStream(driverInfoVM.UserInfo.Picture);

                // The view and update images each get their own stream so that they never share a
                // read position.
                this.imageProfileView.Source = ImageSource.FromStream(() => { return new MemoryStream(driverInfoVM.UserInfo.Picture); });
                this.imageProfileUpdate.Source = ImageSource.FromStream(() => { return new MemoryStream(driverInfoVM.UserInfo.Picture); });
            }

            if (driverInfoVM.UserInfo.CitizenIDCard != null && driverInfoVM.UserInfo.CitizenIDCard.Length > 0)
            {
                streamCitizenIdDisp = new MemoryStream(driverInfoVM.UserInfo.CitizenIDCard);
                streamCitizenId = new MemoryStream(driverInfoVM.UserInfo.CitizenIDCard);
            }
            if (driverInfoVM.UserInfo.DrivingLicenseCard != null && driverInfoVM.UserInfo.DrivingLicenseCard.Length > 0)
            {
                streamDrivingLicenseDisp = new MemoryStream(driverInfoVM.UserInfo.DrivingLicenseCard);
                streamDrivingLicense = new MemoryStream(driverInfoVM.UserInfo.DrivingLicenseCard);
            }
            if (driverInfoVM.UserInfo.Signature != null && driverInfoVM.UserInfo.Signature.Length > 0)
            {
                streamSigDisp = new MemoryStream(driverInfoVM.UserInfo.Signature);
                this.imageSig.Source = ImageSource.FromStream(() => { return new MemoryStream(driverInfoVM.UserInfo.Signature); });

                streamSig = new MemoryStream(driverInfoVM.UserInfo.Signature);
                this.imageSigUpdate.Source = ImageSource.FromStream(() => { return new MemoryStream(driverInfoVM.UserInfo.Signature); });
                // The view signature image gets a fixed height only when a stored signature
                // exists.
                this.imageSig.HeightRequest = 150;
            }

            this.BindingContext = driverInfoVM;
        }

        private async void btnLogOut_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new Popups.ConfirmDialog(driverInfoVM.Resources["ConfirmLogout"], driverInfoVM.Resources["ConfirmLogout"], "CONFIRM"));

            // The handler removes its own subscription, so one tap handles exactly one reply. On
            // confirm, only the saved password is cleared and the main page is replaced by the
            // login page. On cancel nothing changes.
            MessagingCenter.Subscribe<Popups.ConfirmDialog, bool>((App)App.Current, "IsConfirm", (senderX, arg) =>
            {
                if (arg)
                {
                    Settings.Password = string.Empty;
                    App.Current.MainPage = new Login(false);
                }
                MessagingCenter.Unsubscribe<Popups.ConfirmDialog, bool>((App)App.Current, "IsConfirm");
            }
            );
        }

        private async void btnSignature_Tapped(object sender, EventArgs e)
        {
            // The popup replies with an ImageDataModel. A null reply leaves the previous signature
            // and sigByte untouched.
            await PopupNavigation.Instance.PushAsync(new Popups.DriverSignature());
            MessagingCenter.Subscribe<Popups.DriverSignature, ImageDataModel>((App)App.Current, "IsConfirm", (senderX, arg) =>
            {
                if (arg != null)
                {
                    // A new MemoryStream is built on every call of the factory, so the signature
                    // image can be reloaded any number of times.
                    this.imageSig.Source = ImageSource.FromStream(() => { return new MemoryStream(arg.ImageBytes); });
                    this.imageSigUpdate.Source = ImageSource.FromStream(() => { return new MemoryStream(arg.ImageBytes); });
                    imageSig.HeightRequest = 150;
                    this.imageSigUpdate.HeightRequest = 150;
                    // Setting sigByte makes btnConfirm_Clicked send this signature instead of the
                    // stored one.
                    this.sigByte = arg.ImageBytes;
                    this.lblSigUpdate.IsVisible = false;
                }
                MessagingCenter.Unsubscribe<Popups.DriverSignature, ImageDataModel>((App)App.Current, "IsConfirm");
            });
        }

        /// <summary>
        /// Each of the four images is chosen in this order: bytes captured this session, which are
        /// also copied into UserInfo so the view shows them; else the stored non-empty bytes; else
        /// an empty array. The value sent is never null. For example, if only the citizen card was
        /// retaken, citizenByte is sent and the other three come from UserInfo. The text boxes and
        /// date strings are always sent as they stand.
        /// </summary>
        private async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            IAuthorizService authorizService = new AuthorizService();

            userLogin = new UserLoginModel
            {
                UserName = this.driverInfoVM.UserInfo.UserName,
                UserId = this.driverInfoVM.UserInfo.UserId,
                FirstName = this.txtFirstName.Text,
                LastName = this.txtLastName.Text,
                Telephone = this.txtTelephone.Text,
                EMail = this.txtEMail.Text,
                CitizenIssueDate = _CitizenIssueDate,
                CitizenExpireDate = _CitizenExpireDate,
                DrivingIssueDate = _DrivingIssueDate,
                DrivingExpireDate = _DrivingExpireDate
            };

            if (picByte != null)
            {
                userLogin.Picture = picByte;
                driverInfoVM.UserInfo.Picture = picByte;
            }
            else if (driverInfoVM.UserInfo.Picture != null && driverInfoVM.UserInfo.Picture.Length > 0)
            {
                userLogin.Picture = driverInfoVM.UserInfo.Picture;
            }
            else
                userLogin.Picture = new byte[0];

            if (sigByte != null)
            {
                userLogin.Signature = sigByte;
                driverInfoVM.UserInfo.Signature = sigByte;
            }
            else if (driverInfoVM.UserInfo.Signature != null && driverInfoVM.UserInfo.Signature.Length > 0)
            {
                userLogin.Signature = driverInfoVM.UserInfo.Signature;
            }
            else
                userLogin.Signature = new byte[0];

            if (drivingLicenseByte != null)
            {
                userLogin.DrivingLicenseCard = drivingLicenseByte;
                driverInfoVM.UserInfo.DrivingLicenseCard = drivingLicenseByte;
            }
            else if (driverInfoVM.UserInfo.DrivingLicenseCard != null && driverInfoVM.UserInfo.DrivingLicenseCard.Length > 0)
            {
                userLogin.DrivingLicenseCard = driverInfoVM.UserInfo.DrivingLicenseCard;
            }
            else
                userLogin.DrivingLicenseCard = new byte[0];

            if (citizenByte != null)
            {
                userLogin.CitizenIDCard = citizenByte;
                driverInfoVM.UserInfo.CitizenIDCard = citizenByte;
            }
            else if (driverInfoVM.UserInfo.CitizenIDCard != null && driverInfoVM.UserInfo.CitizenIDCard.Length > 0)
            {
                userLogin.CitizenIDCard = driverInfoVM.UserInfo.CitizenIDCard;
            }
            else
                userLogin.CitizenIDCard = new byte[0];

            // RegisterUser is called synchronously, so the page waits on it before any popup
            // shows.
            if (authorizService.RegisterUser(userLogin))
            {
                await PopupNavigation.Instance.PushAsync(new Popups.ConfirmDialog(driverInfoVM.Resources["Complete"], driverInfoVM.Resources["UpdateComplete"], "COMPLETE"));
                // The reply value is not checked, so either answer in the completion dialog leads
                // on to DriverHome. The waiting indicator is shown for one second, the main page
                // is replaced by a NavigationPage rooted at DriverHome, and then the indicator is
                // popped.
                MessagingCenter.Subscribe<Popups.ConfirmDialog, bool>((App)App.Current, "IsConfirm", (senderX, arg) =>
                {
                     Device.BeginInvokeOnMainThread(async () =>
                    {
                      await PopupNavigation.Instance.PushAsync(new Popups.WaitingIndicator());
                        await Task.Delay(1000);
                        App.Current.MainPage = new NavigationPage(new DriverHome());
                        await PopupNavigation.Instance.PopAsync();
                    });

                    MessagingCenter.Unsubscribe<Popups.ConfirmDialog, bool>((App)App.Current, "IsConfirm");
                }
                );
            }
            else
            {
                // On failure only an alert is shown. The entered values and captured bytes are
                // kept, so Confirm can be pressed again.
                Device.BeginInvokeOnMainThread(async () =>
                    await PopupNavigation.Instance.PushAsync(new Popups.ConfirmDialog("IsError", "เกิดข้อผิดพลาด โปรดลองใหม่อีกครั้ง", "ALERT"))
                );
            }
        }

        /// <summary>
        /// Returns to view mode and resets the step counter. Captured bytes and picked dates are
        /// not cleared, so they are still sent if the update panel is reopened and confirmed.
        /// </summary>
        private void btnClose_Clicked(object sender, EventArgs e)
        {
            this.countNext = 1;
            this.stackPictureUpdate.IsVisible = false;
            this.frameUpdateProfile.IsVisible = false;
            this.frameViewProfile.IsVisible = true;
            this.stackButton.IsVisible = true;
            this.stkLogout.IsVisible = true;
            this.stackPictureView.IsVisible = true;
            this.stackbuttonGroup.IsVisible = false;
        }

        /// <summary>
        /// Switches to edit mode. countNext is not reset here; btnClose_Clicked does that.
        /// </summary>
        private void btnUpdateProfile_Clicked(object sender, EventArgs e)
        {
            this.stackPictureView.IsVisible = false;
            this.frameViewProfile.IsVisible = false;
            this.stackButton.IsVisible = false;
            this.stkLogout.IsVisible = false;

            this.stackbuttonGroup.IsVisible = true;
            this.btnConfirm.IsVisible = true;
            this.btnCancle.IsVisible = true;

            this.frameUpdateProfile.IsVisible = true;
            this.stackPictureUpdate.IsVisible = true;
            this.lblSigUpdate.IsVisible = true;
            this.Step1.IsVisible = true;
        }

        private void btnTakeCitizenCard_Tapped(object sender, EventArgs e)
        {
            this.takePicture(imageCitizenCard, "CitizenCard");
        }

        private void btnTakeDrivingLicense_Tapped(object sender, EventArgs e)
        {
            this.takePicture(imageDrivingLicense, "DrivingLicense");
        }

        /// <summary>
        /// Being async void, this returns to the tap handler at its first await. Its exceptions are
        /// caught below and shown as an alert, because they cannot reach the caller. filename
        /// selects which byte field gets the result and is also the camera file name.
        /// </summary>
        private async void takePicture(Image image, string filename)
        {
            try
            {
                file = null;
                var action = await DisplayActionSheet(driverInfoVM.Resources["AddPhoto"], driverInfoVM.Resources["Cancel"], null, driverInfoVM.Resources["Gallery"], driverInfoVM.Resources["Camera"]);
                // If the choice is Cancel or the sheet is dismissed, neither branch runs, and
                // nothing is processed below.
                if (action == "Gallery" || action == "คลังรูปภาพ")
                {
                    if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                    {
                        await DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                        return;
                    }
                    file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                    {
                        CustomPhotoSize = 20,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                        CompressionQuality = 80
                    }
                );
                }
                if (action == "Camera" || action == "ถ่ายรูป")
                {
                    // The camera path initializes the plugin before it checks availability.
                    await Plugin.Media.CrossMedia.Current.Initialize();
                    if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await DisplayAlert("No Camera", ":( No camera available.", "OK");
                        return;
                    }
                    file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        Directory = "Epod Driver app",
                        Name = filename,
                        AllowCropping = true,
                        ModalPresentationStyle = Plugin.Media.Abstractions.MediaPickerModalPresentationStyle.FullScreen,
                        CustomPhotoSize = 20,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                        CompressionQuality = 80,

                    }

                );
                }
                // The photo is copied in 16 KB chunks into memory, and the bytes are stored in one
                // field chosen by filename. Any other filename stores no bytes, though the image
                // is still shown.
                if (file != null)
                {
                    var stream = file.GetStream();
                    var buffer = new byte[16 * 1024];
                    using (var ms = new MemoryStream())
                    {
                        int read;
                        while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            ms.Write(buffer, 0, read);
                        }
                        if (filename == "UserDriver")
                        {
                            picByte = ms.ToArray();
                        }
                        else if (filename == "CitizenCard")
                        {
                            citizenByte = ms.ToArray();
                        }
                        else if (filename == "DrivingLicense")
                        {
                            drivingLicenseByte = ms.ToArray();
                        }
                    }
                    // The copy stream is released here. The display then reopens the file through
                    // the factory below.
                    stream.Dispose();
                    // The image is shown from a stream opened anew on this capture's file at each load.
                    var taken = file;
                    // streamUpdate is overwritten with whichever stream the factory opened last.
                    image.Source = ImageSource.FromStream(() => { streamUpdate = taken.GetStream(); return streamUpdate; });
                    image.HeightRequest = 150;
                    image.Margin = new Thickness(10, 10, 10, 10);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(driverInfoVM.Resources["Warning"], ex.Message, driverInfoVM.Resources["Ok"]);
            }
        }

        /// <summary>
        /// For example, going back from 3 to 2 shows Confirm and hides Cancel and Step1. Going back
        /// from 2 to 1 also shows Cancel and Step1 again. At 1 the counter stays 1 and Step1 is
        /// shown.
        /// </summary>
        private void btnBack_Clicked(object sender, EventArgs e)
        {
            if (this.countNext > 1)
            {
                this.countNext--;
            }

            this.btnConfirm.IsVisible = true;
            this.btnCancle.IsVisible = false;
            this.Step1.IsVisible = false;

            if (countNext < 2)
            {
                this.btnCancle.IsVisible = true;
                this.Step1.IsVisible = true;
            }
            else if (countNext == 2)
            {
                this.btnCancle.IsVisible = false;
            }
        }

        /// <summary>
        /// Every step past the first hides Step1 and Cancel and shows Confirm. For example, going
        /// from 1 to 2 leaves only Confirm among these controls visible.
        /// </summary>
        private void btnNext_Clicked(object sender, EventArgs e)
        {
            this.countNext++;
            this.Step1.IsVisible = false;
            this.btnCancle.IsVisible = false;
            this.btnConfirm.IsVisible = true;

            if (countNext <= 2)
            {
                this.btnCancle.IsVisible = false;
            }
            else if (countNext == 4)
            {
                this.btnConfirm.IsVisible = true;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Pops this page with animation, then lets the base handling decide whether the back
            // press is consumed.
            base.Navigation.PopAsync(true); //Then we go back
            return base.OnBackButtonPressed();
        }

        private void btnTakeProfilePic_Tapped(object sender, EventArgs e)
        {
            this.takePicture(imageProfileUpdate, "UserDriver");
        }

        private void txtDrivingIssueDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Stored as a four-digit year, then a two-digit month and a two-digit day, joined by
            // hyphens. This string is what btnConfirm_Clicked sends.
            _DrivingIssueDate = e.NewDate.ToString("yyyy-MM-dd", usCulture);
        }

        private void txtDrivingExpireDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            _DrivingExpireDate = e.NewDate.ToString("yyyy-MM-dd", usCulture);
        }

        private void txtCitizenIssueDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            _CitizenIssueDate = e.NewDate.ToString("yyyy-MM-dd", usCulture);
        }

        private void txtCitizenExpireDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            _CitizenExpireDate = e.NewDate.ToString("yyyy-MM-dd", usCulture);
        }
    }
}
