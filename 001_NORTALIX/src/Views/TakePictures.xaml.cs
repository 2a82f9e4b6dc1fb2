/*
 * A page where a driver photographs a shipment, adds a signature, and then submits or cancels.
 * Each camera photo is read into bytes and appended to the shared `imgStore`, which also receives
 * the signature. Each photo also gets a tile on screen with a delete button that removes both the
 * tile and the photo's entry in the store. Signature, cancel and confirm each open a popup and
 * listen on MessagingCenter for an "IsConfirm" message, unsubscribing once it arrives. On confirm,
 * the store is stamped with the shipment number and shipping code, passed to the image store
 * service, and the main page is replaced with the driver home page.
 */
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TakePictures : ContentPage
    {
        /// <summary>
        /// View model built from the shipment; it supplies the localized `Resources` strings and
        /// the `Shipment` read on confirm.
        /// </summary>
        TakePicturesViewModel takePicturesVM;
        /// <summary>
        /// Holds the most recent camera capture only until its bytes are copied into `imgStore`; it
        /// is then disposed.
        /// </summary>
        MediaFile file;
        /// <summary>
        /// Collects every photo and the signature in capture order; this object is what the service
        /// receives on confirm.
        /// </summary>
        ImageStoreModel imgStore;
        /// <summary>
        /// Reassigned for each photo, so it refers only to the newest tile's image.
        /// </summary>
        Image image;
        Button btnDelete;
        public TakePictures(DriverShipmentModel shipments)
        {
            InitializeComponent();
            // The store is created before any handler can add to it, so captures always have a
            // list to go into.
            imgStore = new ImageStoreModel();
            takePicturesVM = new TakePicturesViewModel(shipments);
            BindingContext = takePicturesVM;
           
        }
        [Obsolete]
        async void stckInsertTakePictureOutline_Tapped(object sender, EventArgs e)
        {
            //check permission
            var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            // Each of these repeated blocks asks for camera access again only while it is still
            // not granted, so at most five requests are made before giving up.
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            }

            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            }

            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            }

            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            }

            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Camera);
            }

            // Still denied after all requests: shows the localized error and returns without
            // opening the camera.
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                    await DisplayAlert("Map permission" ,takePicturesVM.Resources["ErrorTakePicture"], "OK");
                    return;
            }
            // Location status is read through Xamarin.Essentials but requested through
            // Plugin.Permissions. After each request the status is re-read through Essentials, and
            // only `statusLocation` decides whether to continue.
            var statusLocation = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
            if (statusLocation != Xamarin.Essentials.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Location);
                statusLocation = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
            }

            if (statusLocation != Xamarin.Essentials.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Location);
                statusLocation = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
            }

            if (statusLocation != Xamarin.Essentials.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Location);
                statusLocation = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
            }
            if (statusLocation != Xamarin.Essentials.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Location);
                statusLocation = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
            }

            if (statusLocation != Xamarin.Essentials.PermissionStatus.Granted)
            {
                status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync(Plugin.Permissions.Abstractions.Permission.Location);
                statusLocation = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
            }
            if (statusLocation != Xamarin.Essentials.PermissionStatus.Granted)
            {
                await DisplayAlert("Map permission", takePicturesVM.Resources["NoLocationPermissions"], "OK");
                return;
            }
            // Uses default camera options; a null result, such as when the user backs out of the
            // camera, adds nothing to the page or the store.
            file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions());
            if (file != null)
            {
                AbsoluteLayout absoluteLayout = new AbsoluteLayout();
                // Starts null. The stream lambda below reads `photo` only when the image source is
                // loaded, which relies on `photo` being assigned after the bytes are stored.
                ImageDataModel photo = null;

                StackLayout stackLayoutImg = new StackLayout() { WidthRequest = 150f, HeightRequest = 150, Padding = new Thickness(3, 3, 3, 3) };
               
                image = new Image
                {
                    WidthRequest = 150,
                    HeightRequest = 150,
                    Source = ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(photo.ImageBytes);
                    })
                };
                // The stream is copied fully into a byte array, stamped with the current time, and
                // appended. The stream is disposed by `using`, and the media file is disposed just
                // after.
                using (var stream = file.GetStream())
                    imgStore.ImageList.Add(new ImageDataModel { ImageBytes = HelperFunction.ImageHelper.ReadFully(stream), TimeStamp = DateTimeOffset.Now });
                file.Dispose();
                // The entry just added is the last one in the list. Keeping this reference lets
                // the delete handler remove exactly this photo, even after earlier photos have
                // been deleted and indices have shifted.
                photo = imgStore.ImageList[imgStore.ImageList.Count - 1];
                
                // Sized to a sixth of the frame's current width; for example, a 300-wide frame
                // gives a 50 by 50 area.
                StackLayout stackLayoutBtnDelete = new StackLayout() { WidthRequest = frameTakePic.Width / 6, HeightRequest = frameTakePic.Width / 6, HorizontalOptions = LayoutOptions.EndAndExpand };
                StackLayout stackLayoutIconBtnDelete = new StackLayout() { WidthRequest = 30, HeightRequest = 30, BackgroundColor = Color.Red, Padding = 3, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                stackLayoutIconBtnDelete.Children.Add(new Image() { Source = "delete_iconv1.png" });
                stackLayoutBtnDelete.Children.Add(stackLayoutIconBtnDelete);

                // This red 30 by 30 outline wraps the delete icon and is the element that receives
                // the tap.
                StackLayout stackLayoutBtnDeleteOutline = new StackLayout() { WidthRequest = 30, HeightRequest = 30, BackgroundColor = Color.Red, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
                stackLayoutBtnDeleteOutline.Children.Add(stackLayoutBtnDelete);

                var stckDeleteOutlineTap = new TapGestureRecognizer();
                // Deleting asks for confirmation and removes the tile from its layout and its
                // bytes from the image store.
                stckDeleteOutlineTap.Tapped += async (s, args) => 
                {
                    var confirm = await DisplayAlert(takePicturesVM.Resources["DeletePicture"], "", takePicturesVM.Resources["Delete"], takePicturesVM.Resources["Cancle"]);
                    if (confirm)
                    {
                        absoluteLayout.Children.Remove(stackLayoutImg);
                        imgStore.ImageList.Remove(photo);
                    }
                }; 
                // Cleared first so the outline carries only this photo's delete handler.
                stackLayoutBtnDeleteOutline.GestureRecognizers.Clear();
                stackLayoutBtnDeleteOutline.GestureRecognizers.Add(stckDeleteOutlineTap);
                stackLayoutImg.Children.Add(image);
                // X is proportional and the sizes are absolute. The 150 by 150 tile sits 10%
                // across, and the 30 by 30 button sits at the right edge (X = 1), both at the top.
                AbsoluteLayout.SetLayoutBounds(stackLayoutImg, new Rectangle(0.1, 0, 150, 150));
                AbsoluteLayout.SetLayoutBounds(stackLayoutBtnDeleteOutline, new Rectangle(1, 0, 30, 30));
                AbsoluteLayout.SetLayoutFlags(stackLayoutImg, AbsoluteLayoutFlags.XProportional);
                AbsoluteLayout.SetLayoutFlags(stackLayoutBtnDeleteOutline, AbsoluteLayoutFlags.XProportional);
                absoluteLayout.Children.Add(stackLayoutImg);
                absoluteLayout.Children.Add(stackLayoutBtnDeleteOutline);
                // Each photo adds its own AbsoluteLayout row to `stackPict`.
                stackPict.Children.Add(absoluteLayout);
            }
        }

        /// <summary>
        /// Pushes the signature popup and then subscribes for its "IsConfirm" message, which
        /// carries the signature as an `ImageDataModel`.
        /// </summary>
        async void btnSignature_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new DriverSignature(), true);
            MessagingCenter.Subscribe<DriverSignature, ImageDataModel>(Application.Current, "IsConfirm", (senderX, arg) =>
            {
                // A null argument leaves the page unchanged but still ends the subscription.
                if (arg != null)
                {
                    imageSig.Source =  ImageSource.FromStream(() => {
                        return new MemoryStream(arg.ImageBytes);
                    });
                    imageSig.HeightRequest = 150;
                    // The signature goes into the same store as the photos, so it is sent with
                    // them on confirm.
                    imgStore.ImageList.Add(arg);
                    lblSig.IsVisible = false;
                }

                // Unsubscribing inside the handler means each subscription reacts to one message
                // only.
                MessagingCenter.Unsubscribe<DriverSignature, ImageDataModel>(Application.Current, "IsConfirm");
            });
        }

        async void btnCancle_Clicked(object sender, EventArgs e)
        {
            // The same resource string is passed as both title and message.
            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(takePicturesVM.Resources["CancelExitOrigin"], takePicturesVM.Resources["CancelExitOrigin"], "CONFIRM"), true);
            MessagingCenter.Subscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm", (senderX, arg) =>
            {
                if (arg)
                {
                   // Replaces the whole navigation stack with the home page; the captured images
                   // are not sent.
                   Application.Current.MainPage = new NavigationPage(new DriverHome());
                }

                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
            });
        }
        async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            // The handler is registered before the dialog is pushed, so it is already listening
            // when an answer can be sent.
            MessagingCenter.Subscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm", (senderX, arg) =>
            {
                if (arg)
                {
                    imgStore.ShipmentNo = takePicturesVM.Shipment.ShipmentNo;
                    // Reads the first delivery note, so the shipment must have at least one.
                    imgStore.LocationCode = takePicturesVM.Shipment.DeliveryNotes[0].ShippingCode;
                    IImageStoreService imageStoreService = new ImageStoreService();
                    // The store, holding every remaining photo plus any signature, is passed to
                    // the service together with the shipment number and location code.
                    imageStoreService.CheckOutOrigin(imgStore);
                    Navigation.PopAsync();
                    // On the main thread it shows a waiting popup, swaps the main page to the home
                    // page, then removes the popup.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), true);
                        Application.Current.MainPage = new NavigationPage(new DriverHome());
                        await PopupNavigation.Instance.PopAsync();
                    });
                }

                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
            });
            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(takePicturesVM.Resources["ConfirmTakePicture"], takePicturesVM.Resources["ConfirmTakePicture"], "CONFIRM"), true);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the platform's default back handling after this page is popped.
            Navigation.PopAsync();
            return true;
        }
    }
}
