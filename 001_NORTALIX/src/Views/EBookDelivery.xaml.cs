/*
 * Collects one delivery record on a single page: document and reference numbers from QR scans,
 * camera photos, two weights and a remark, then sends it after the user confirms. Each photo is
 * stored in the page's booking as it is taken and also shown in stckTakePic. Confirm and cancel
 * each open a ConfirmDialog and then subscribe to the shared "IsConfirm" message, so the answer
 * arrives later through that message. A positive answer to confirm fills the booking from Settings
 * and the fields, hands it to EBookingService and makes DriverHome the new main page.
 */
using NORTALIX.Crosses;
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EBookDelivery : ContentPage
    {
        /// <summary>
        /// One booking object per page instance; it gets each photo as it is taken and the rest
        /// when the send is confirmed.
        /// </summary>
        EBookingModel booking;
        /// <summary>
        /// Serves as the page's binding context and as the source of the Resources strings used for
        /// every dialog and alert text here.
        /// </summary>
        EBookDeliveryViewModel eBookDeliveryVM;
        /// <summary>
        /// Grid cell used for each photo; the shown code never changes either value, so every new
        /// grid puts its image at column 1, row 0.
        /// </summary>
        int rowIdx;
        int colIdx = 1;
        /// <summary>
        /// Holds the most recent photo's Image, and confirm treats a non-null value as proof that
        /// at least one photo was taken.
        /// </summary>
        Image image;
        public EBookDelivery()
        {
            InitializeComponent();          
            booking = new EBookingModel();

            eBookDeliveryVM = new EBookDeliveryViewModel();
            BindingContext = eBookDeliveryVM;

        }
        async void stckDocumentScanQRcode_Tapped(object sender, EventArgs e)      
        {
            
            try
            {
                // The reader comes from DependencyService per platform; a null result leaves the
                // field's current text in place.
                var message = await DependencyService.Get<IQRCodeReader>().ScanAsync();
                if (message != null)
                {
                    txtDocument.Text = message;                    
                }
            }
            catch (Exception ex)
            {

            }
        }
        async void stckInsertTakePictureOutline_Tapped(object sender, EventArgs e)
        {
            // Storage permission is requested before the camera is used; any status other than
            // Granted goes to the else branch.
            var status = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
            if (status[Permission.Storage] == PermissionStatus.Granted)
            {
                // Initialize runs before the availability checks below read IsCameraAvailable and
                // IsTakePhotoSupported.
                await CrossMedia.Current.Initialize();

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert(eBookDeliveryVM.Resources["NoCamera"], eBookDeliveryVM.Resources["NoCameraSupport"], eBookDeliveryVM.Resources["Ok"]);
                    return;
                }

                var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small,
                    Directory = "Sample",
                    Name = "test.jpg"
                });

                // A null file means no photo was returned, so nothing is added to the booking or
                // the page.
                if (file == null)
                    return;
                // The sequence is 1-based from the list's current count: the first photo gets 1
                // and, with two already stored, the next gets 3. The bytes are read at this point
                // and kept in the booking.
                booking.ImageList.Add(new ImageDataModel { ImageType = "PIC", ImageSeq = booking.ImageList.Count + 1, FileName = System.IO.Path.GetFileName(file.Path), ImageBytes = System.IO.File.ReadAllBytes(file.Path) });

                // The placeholder grid is hidden once a photo exists and stays hidden for later
                // photos.
                gridTakePicture.IsVisible = false;
                
                image = new Image
                {
                    Source = ImageSource.FromStream(() =>
                    {
                        // This factory runs when the image loads; it opens the stream and then
                        // disposes the MediaFile.
                        var stream = file.GetStream();
                        file.Dispose();
                        return stream;
                    }),
                };
                var tapGesture = new TapGestureRecognizer();

                tapGesture.Tapped += (s, gest) => { };
                image.GestureRecognizers.Add(tapGesture);

                // Each photo is wrapped in a stack, a grid, a frame and an outer stack, then
                // appended to stckTakePic, so photos appear in the order they were taken.
                StackLayout stackLayout = new StackLayout();
                stackLayout.HorizontalOptions = LayoutOptions.Center;
                stackLayout.VerticalOptions = LayoutOptions.Center;
                stackLayout.Children.Add(image);
                Grid grid = new Grid();
                grid.RowSpacing = 0;
                grid.ColumnSpacing = 0;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                grid.Children.Add(stackLayout, colIdx, rowIdx);

                Frame frame = new Frame();
                frame.Content = grid;
                frame.CornerRadius = 2;
                frame.BackgroundColor = Color.White;
                frame.Margin = new Thickness(5,5,5,5);
                frame.Padding = new Thickness(0, 0, 0, 0);
                frame.HasShadow = false;               
               
                StackLayout stackFrame = new StackLayout();
                stackFrame.HorizontalOptions = LayoutOptions.Center;
                stackFrame.VerticalOptions = LayoutOptions.Center;
                stackFrame.Children.Add(frame);
                stckTakePic.Children.Add(stackFrame);
            }
            else
            {
                await DisplayAlert("", "", "", "");
            }
        }
        async void btnCancle_Clicked(object sender, EventArgs e)
        {
            // The await only covers showing the dialog; the user's answer comes back later as the
            // "IsConfirm" message.
            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(eBookDeliveryVM.Resources["ConfirmCancel"], eBookDeliveryVM.Resources["MsgConfirmCancel"], "CONFIRM")); 
            // Dropping an earlier subscription first means a single answer runs a single handler.
            MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
            MessagingCenter.Subscribe<ConfirmDialog, bool>(
                   Application.Current, "IsConfirm", (dialog, arg) =>
                   {
                       // True pops this page; false leaves it open, and either way the handler
                       // unsubscribes itself.
                       if (arg)
                       {
                           Navigation.PopAsync();
                       }
                       MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
                   });
        }
       async void btnConfirm_Clicked(object sender, EventArgs e)
       {
            // A field never touched has a null Text; a weight must be a number.
            if (image != null && !string.IsNullOrEmpty(txtDocument.Text) && double.TryParse(entryShippingWeight.Text, out _) && double.TryParse(entryShipToWeight.Text, out _))
            {
                // "CONFIRM" is the dialog mode that gives the user a yes/no choice, unlike the
                // "ALERT" mode used for missing data.
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(eBookDeliveryVM.Resources["ConfirmSend"], eBookDeliveryVM.Resources["MsgSendEBook"], "CONFIRM"));

                // The subscription is made per click on the shared "IsConfirm" message and removed
                // once a dialog answers; one left by a dialog closed unanswered goes first.
                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
                MessagingCenter.Subscribe<ConfirmDialog, bool>(
                       Application.Current, "IsConfirm", (dialog, arg) =>
                       {
                           if (arg)
                           {
                               IEBookingService eBookingService = new EBookingService();
                               // Driver, truck and location values are read from Settings when the
                               // user confirms, not when the page opens.
                               booking.DriverLecense = Settings.DriverLicense;
                               booking.TruckLicense = Settings.TruckLicense;
                               booking.Latitude = Settings.Latitude;
                               booking.Longitude = Settings.Longitude;
                               
                               
                               booking.DocumentNo = txtDocument.Text;
                               booking.ReferenceNo = txtReference.Text;
                               // The check before the dialog already required both weights to
                               // parse, so an input such as "12.5" becomes 12.5 here.
                               booking.WeightBefor = string.IsNullOrEmpty(entryShippingWeight.Text) ? 0 : Convert.ToDouble(entryShippingWeight.Text);
                               booking.WeightAfter = string.IsNullOrEmpty(entryShipToWeight.Text) ? 0 : Convert.ToDouble(entryShipToWeight.Text);
                               booking.RemarkText = EBookRemarkEditor.Text;

                               // The booking is handed to the service, and the page is popped
                               // right after the call.
                               eBookingService.CreateBooking(booking);
                               Navigation.PopAsync();
                               // The main-page swap is queued on the UI thread with a
                               // WaitingIndicator shown around it. DriverHome becomes the root of
                               // a new NavigationPage that replaces the current navigation stack.
                               Device.BeginInvokeOnMainThread(async () =>
                               {
                                   await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), true);
                                   Application.Current.MainPage = new NavigationPage(new DriverHome());
                                   await PopupNavigation.Instance.PopAsync();
                               });
                           }
                           MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
                       });
            } 
            else
            {
                // Missing or unparsable data only shows an alert, and no subscription is made.
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(eBookDeliveryVM.Resources["Warning"], eBookDeliveryVM.Resources["CompleteTheInformation"], "ALERT"));
            }
       }
        async void stckRefferenceScanQRcode_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Same flow as the document scan, but the result goes to the reference field.
                var message = await DependencyService.Get<IQRCodeReader>().ScanAsync();
                if (message != null)
                {
                    txtReference.Text = message;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Back pops the page directly, without the cancel confirmation, and returning true marks
        /// the press as handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PopAsync();
            return true;
        }
    }
}
