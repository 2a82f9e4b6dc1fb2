/*
 * Abnormality report page: the driver picks a cause, attaches photos from the album or camera,
 * adds a remark, and sends the case. Each photo is added both to abnormal.ImageList and as a
 * thumbnail in stackPict, and each thumbnail's delete button removes both again. Confirming shows
 * a ConfirmDialog and then waits for its "IsConfirm" message. On yes, the model is filled from
 * Settings and the form, AbnormalService.CreateCase is called, and the app's main page is replaced
 * with DriverHome. The abnormal, file and image fields are shared across taps for the whole life
 * of the page.
 */
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Abnormality : ContentPage
    {
        AbnormalModel abnormal;
        AbnormalityViewModel abnormalityVM;
        Image image;
        MediaFile file;
        Button btnDelete;
        public Abnormality()
        {
            InitializeComponent();
            abnormal = new AbnormalModel();
            abnormalityVM = new AbnormalityViewModel();
            BindingContext = abnormalityVM;
        }

        void pckSelectCause_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pckSelectCause.SelectedIndex < 0)
                return;
        }

        [Obsolete]
        async void stckInsertTakePictureOutline_Tapped(object sender, EventArgs e)
        {
            // Camera and storage are requested together; the result is a dictionary keyed by
            // permission.
            var status = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);

            // If either permission is short of Granted, the tap ends without offering a photo.
            if ((status[Permission.Camera] != Plugin.Permissions.Abstractions.PermissionStatus.Granted || status[Permission.Storage] != Plugin.Permissions.Abstractions.PermissionStatus.Granted))
            {
                await Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                return;
            }
            // The choice is identified by comparing the returned text with the same Resources
            // strings, so the button labels and the comparisons must use the same keys.
            var optionsAction = await DisplayActionSheet(Resources["TakePic"].ToString(), string.Empty, null, Resources["Album"].ToString(), Resources["Camera"].ToString());
            if (optionsAction == Resources["Album"].ToString())
            {
                file = await CrossMedia.Current.PickPhotoAsync(); //PickPhotoAsync
            }
            else if (optionsAction == Resources["Camera"].ToString())
            {
                // Initialize must run before IsCameraAvailable and IsTakePhotoSupported are read.
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    // With no usable camera, a ConfirmDialog with status "NO_CAMERA" is shown and
                    // no photo is added.
                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog(Resources["NOCamera"].ToString(), Resources["NoSupport"].ToString(), "NO_CAMERA"), true);
                    return;
                }
                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                {
                    Directory = "Sample",
                    Name = "test.jpg",
                    DefaultCamera = CameraDevice.Rear,
                    CompressionQuality = 50,
                    PhotoSize = PhotoSize.Small,
                    SaveMetaData = false,
                    RotateImage = false
                });
            }
            // The picker and camera give null when the user cancels, and then nothing is added.
            if (file == null)
                return;
            // The photo goes with the case; a deleted photo is taken out again.
            var picture = new ImageDataModel { ImageType = "PIC", ImageSeq = abnormal.ImageList.Count + 1, FileName = System.IO.Path.GetFileName(file.Path), ImageBytes = System.IO.File.ReadAllBytes(file.Path) };
            // ImageSeq was taken from Count before this Add, so with two photos already held, the
            // new one gets 3. The bytes were read fully into memory above.
            abnormal.ImageList.Add(picture);

            var absoluteLayout = new AbsoluteLayout();

            // The stream factory runs when the image loads. It opens the MediaFile stream and
            // disposes the MediaFile at that point; the photo's bytes were already copied into
            // picture.
            image = new Image()
            {
                Source = ImageSource.FromStream(() =>
                {
                    var stream = file.GetStream();
                    file.Dispose();
                    return stream;
                }),
                Aspect = Aspect.AspectFill,
            };
            btnDelete = new Button
            {
                BackgroundColor = Color.Transparent,
                CornerRadius = 10,
            };
            // The variable is declared before the Clicked lambda so the lambda can capture it. It
            // is assigned further down, before any click can happen.
            StackLayout stackLayoutImg = null;
            btnDelete.Clicked += async (s, args) =>
            {
                // DisplayAlert returns true only for the accept (third) button. In that case the
                // thumbnail and the picture captured for this photo are both removed, so what is
                // sent matches what is shown.
                var answer = await DisplayAlert("ต้องการลบรูปใช่ไหม", "", "ลบ", "ยกเลิก");
                if (answer)
                {
                    stackPict.Children.Remove(stackLayoutImg);
                    abnormal.ImageList.Remove(picture);
                }
            };
            var tapRecognizer = new TapGestureRecognizer();
            image.GestureRecognizers.Add(tapRecognizer);
            var absoluteLayoutDelete = new AbsoluteLayout();
            // The image has a fixed 55 by 45 size. The next two children use
            // AbsoluteLayoutFlags.All, so their positions and sizes are proportions of the layout.
            absoluteLayout.Children.Add(image, new Rectangle(0, 0, 55, 45), AbsoluteLayoutFlags.None);
            absoluteLayout.Children.Add(btnDelete, new Rectangle(0.81, 0, 25, 10), AbsoluteLayoutFlags.All);
            absoluteLayout.Children.Add(absoluteLayoutDelete, new Rectangle(0.82, 0.02, 17, 15), AbsoluteLayoutFlags.All);
            stackLayoutImg = new StackLayout
            {
                Children =
                {
                    absoluteLayout
                },
                WidthRequest = 55,
                HeightRequest = 55,
                Margin = new Thickness(5, 0, 5, 5),
                Padding = 0,
            };
            stackLayoutImg.Children.Add(absoluteLayout);
            stackPict.Children.Add(stackLayoutImg);
            stackLayoutImg.PropertyChanged += StackPict_PropertyChanged;
        }

        void scrollViewContent_Scrolled(object sender, ScrolledEventArgs e)
        {
            // scrollInnerHeight is the scrollable distance. With content 1000 and viewport 600 it
            // is 400: stckButton stays visible at ScrollY 396 (400 > 399) and hides at 397 (400 >
            // 400 is false).
            double scrollInnerHeight = stackViewContent.Height - ((ScrollView)sender).Height;
            double tolerance = 3;
            stckButton.IsVisible = (scrollInnerHeight > (e.ScrollY + tolerance));

        }

        async void btnConfirm_Clicked(object sender, System.EventArgs e)
        {
            // image is set by every added photo and is not reset on delete, so the check passes
            // once any photo has been added and a cause is picked.
            if (image != null && pckSelectCause.SelectedItem != null)
            {
                var reason = (BaseModel)pckSelectCause.SelectedItem;
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(abnormalityVM.Resources["ConfirmSend"], abnormalityVM.Resources["MsgSendAbnormolity"], "CONFIRM"), true);
                // PushAsync completes once the dialog is shown, not when it is answered, so the
                // answer arrives later as the "IsConfirm" message. The unsubscribe runs for both
                // yes and no, so the next confirm does not stack handlers.
                MessagingCenter.Subscribe(Application.Current, "IsConfirm", (ConfirmDialog sender, bool arg) =>
                {
                    if (arg)
                    {
                        IAbnormalService abnormalservice = new AbnormalService();
                        // The license, truck and position come from stored Settings. Latitude and
                        // Longitude are 0 if they were never saved.
                        abnormal.DriverLecense = Settings.DriverLicense;
                        abnormal.TruckLicense = Settings.TruckLicense;
                        abnormal.Latitude = Settings.Latitude;
                        abnormal.Longitude = Settings.Longitude;
                        abnormal.ReasonCode = reason.ItemCode;
                        abnormal.RemarkText = RemarkEditor.Text;
                        abnormalservice.CreateCase(abnormal);
                        // This page is popped first. Then, on the main thread, a WaitingIndicator
                        // covers the switch of MainPage to a new NavigationPage rooted at
                        // DriverHome, and is popped afterwards.
                        Navigation.PopAsync(true);
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), true);
                            Application.Current.MainPage = new NavigationPage(new DriverHome());
                            await PopupNavigation.Instance.PopAsync(true);
                        });
                    }
                    MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
                }, null);
            }
            else
            {
                // A missing photo or cause shows a warning dialog with status "ALERT" and sends
                // nothing.
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(abnormalityVM.Resources["Warning"], abnormalityVM.Resources["CompleteTheInformation"], "ALERT"), true);
                return;
            }
        }

        private void StackPict_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so only this animated pop runs and
            // the default back action does not.
            Navigation.PopAsync(true);
            return true;
        }
    }
}
