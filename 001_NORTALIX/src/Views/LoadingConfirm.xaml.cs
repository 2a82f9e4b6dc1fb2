/*
 * Runs the loading step for one shipment. The constructor uses the delivery notes' statuses to
 * choose which sections to show. From there the driver either checks in, which needs location
 * permission and then sets the status to LOADING, or scans a QR code and goes on to take up to
 * five photos, add signatures and a signer name, and confirm. Photos and signatures share one
 * ImageStoreModel list and are told apart by ImageType "PIC" or "SIG". Dialog results come back
 * through MessagingCenter under the "IsConfirm" key on Application.Current, and each handler
 * unsubscribes itself after one message. Confirming uploads the image store first and sets the
 * status to INTRANSIT only if that upload succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using NORTALIX.Crosses;
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.Views.Popups;
using Plugin.Media;
using Plugin.Permissions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

using Xamarin.Essentials;
using NORTALIX.ViewModels;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingConfirm : ContentPage
    {
        Button btnDelete;
        /// <summary>
        /// Mirrors the number of "PIC" entries in imgStore.ImageList and is refreshed after every
        /// add or delete. btnConfirm_Clicked refuses to proceed while it is zero.
        /// </summary>
        int pictureCount;
        bool isSigned;
        /// <summary>
        /// Holds every captured photo and signature until confirmation, when it is sorted, stamped
        /// with shipment and location, and uploaded as one unit.
        /// </summary>
        ImageStoreModel imgStore;
        ResponseModel result;
        WebView webView = new WebView { HeightRequest = 1000, WidthRequest = 1000 };
        Label labelLoading = new Label { Text = "Loading..." };
        private LoadingConfirmViewModel loadingConfirmVM;

        public LoadingConfirm(DriverShipmentModel shipment)
        {

            InitializeComponent();

            result = new ResponseModel();
            imgStore = new ImageStoreModel();
            loadingConfirmVM = new LoadingConfirmViewModel(shipment);


            // The flag starts true and becomes false if any note's status is exactly "CONFIRM". An
            // empty note list leaves it true, which shows the photo, signature and confirm
            // sections.
            bool isCheckIn = true;
            foreach (var item in shipment.DeliveryNotes)
            {
                if (item.DeliveryStatus == "CONFIRM")
                {
                    isCheckIn = false;
                }
            }

            // The sections are mutually exclusive: when a note is "CONFIRM", only check-in is
            // shown, and otherwise only photo, signature and confirm are shown.
            stkCheckIn.IsVisible = !isCheckIn;
            btnCheckIn.IsVisible = !isCheckIn;

            stkTakePicture.IsVisible = isCheckIn;
            stkSignature.IsVisible = isCheckIn;
            stkButtonConfirm.IsVisible = isCheckIn;

            // The binding context is set last, so the view model's resources and shipment are
            // bound only after the visibility choices above are made.
            BindingContext = loadingConfirmVM;
        }

        [Obsolete]
        private async void btnCheckIn_Clicked(object sender, EventArgs e)
        {
            // Check-in requires location permission. If the request is refused, the method shows a
            // localized warning and returns before any status update.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);

            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                var requestResults = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);

                if (requestResults[Plugin.Permissions.Abstractions.Permission.Location] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await DisplayAlert(loadingConfirmVM.Resources["Warning"], loadingConfirmVM.Resources["AllowPosition"], loadingConfirmVM.Resources["Ok"]);
                   
                    return;
                }
            }



            // The whole DeliveryNotes list is sent with status "LOADING" and an empty final
            // argument. Only result.Success decides which branch runs.
            result = await new ShipmentService().UpdateStatus(loadingConfirmVM.Shipment.ShipmentNo, "LOADING", loadingConfirmVM.Shipment.DeliveryNotes, "");
            if (result.Success)
            {
                // MainPage is replaced with a new NavigationPage rooted at DriverHome, which
                // discards this page's navigation stack. The waiting indicator covers that swap
                // and is popped afterwards.
                await PopupNavigation.Instance.PushAsync(new WaitingIndicator());
                Application.Current.MainPage = new NavigationPage(new DriverHome());
                await PopupNavigation.Instance.PopAsync();
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("เกิดข้อผิดพลาด", result.Message, "ALERT"));
            }
        }

        private async void btnScanQRCode_clicked(object sender, EventArgs e)
        {
            try
            {
                var scannedResult = await DependencyService.Get<IQRCodeReader>().ScanAsync();

                // The scanned value, as a string, must exactly match the ShippingCode of at least
                // one delivery note. For example, with notes "A1" and "B2", a scan of "B2" passes
                // and "b2" does not.
                if (loadingConfirmVM.Shipment.DeliveryNotes.Select(x => x.ShippingCode).ToArray().Contains(scannedResult.ToString()))
                {
                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["CheckIn"], loadingConfirmVM.Resources["CheckInCompeted"], "ALERT"));
                    // A successful scan moves the page from check-in to photo taking and
                    // confirmation. The signature section is not made visible here.
                    stkCheckIn.IsVisible = false;
                    stkTakePicture.IsVisible = true;
                    stkButtonConfirm.IsVisible = true;
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["CheckIn"], loadingConfirmVM.Resources["InvalidLocation"], "ALERT"));
                }
            }
            catch (Exception)
            {
            }

        }

        private async void stckInsertTakePictureOutline_Tapped(object sender, EventArgs e)
        {
            // Each photo gets its own local delete button and ImageDataModel. The closures below
            // capture these, so each delete removes exactly its own entry.
            DeleteImage btnDelete = new DeleteImage();
            btnDelete.CommandParameter = new string[3];
            ImageDataModel imageItem = new ImageDataModel();
            try
            {
#pragma warning disable CS0618 // Type or member is obsolete
                if(await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    
                    if((await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera))[Plugin.Permissions.Abstractions.Permission.Camera] != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        await DisplayAlert("Warning", "Please allow camera service for open camera.", "OK");
                    }
                }
#pragma warning restore CS0618 // Type or member is obsolete

                // Five photos at most: with four stored, one more is allowed, and the fifth is
                // rejected with the MaxPicture dialog.
                if (CountPicture() < 5)
                {
                    CrossMedia.Current.Initialize();
                    var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        AllowCropping = true,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium,
                        RotateImage = true,
                        CompressionQuality = 30,
                        SaveToAlbum = true
                    });

                    if (file != null)
                    {
                        webView.Source = CreateHtmlViewSource("File:///android_asset/waitingGif.html");
                        StackLayout sLabelAndImage = new StackLayout { WidthRequest = 150, HeightRequest = 150, Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Padding = 0, Margin = 0 };
                        Image imageProduct = new Image
                        {
                            Source = ImageSource.FromStream(() =>
                            {
                                // The lambda runs only when the image loads, so it reads
                                // ImageBytes after they are assigned further down, not the empty
                                // value present at construction time.
                                return new MemoryStream(imageItem.ImageBytes);
                            })
                        };

                        AbsoluteLayout absLayout = new AbsoluteLayout
                        {
                            WidthRequest = 150,
                            HeightRequest = 150,
                            Margin = 5
                        };

                        imageProduct.HorizontalOptions = LayoutOptions.FillAndExpand;
                        imageProduct.VerticalOptions = LayoutOptions.FillAndExpand;

                        imageProduct.Aspect = Aspect.AspectFill;

                        btnDelete.ImageUrl = "Xbtn.png";
                        btnDelete.HorizontalOptions = LayoutOptions.End;
                        btnDelete.VerticalOptions = LayoutOptions.Start;
                        btnDelete.WidthRequest = 20;
                        btnDelete.HeightRequest = 20;
                        // The first parameter is the photo's path on the device.
                        btnDelete.CommandParameter = new string[] { file.Path, imgStore.ShipmentNo };

                        btnDelete.Clicked += async (s, args) =>
                        {
                            Button thisButton = (Button)s;
                            // The button sits in sLabelAndImage, which sits in absLayout, so two
                            // Parent hops reach the tile that must be removed from stackPict.
                            AbsoluteLayout absoluteLayout = (AbsoluteLayout)thisButton.Parent.Parent;

                            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["Delete"], loadingConfirmVM.Resources["MsgConfirmDelete"], "DELETE"));
                            // The subscription is registered after the dialog is pushed and
                            // removed inside its own handler, so only the next "IsConfirm" answer
                            // affects this tile. A false answer just unsubscribes.
                            MessagingCenter.Subscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm", (senderX, arg) =>
                            {
                                if (arg == true)
                                {
                                    stackPict.Children.Remove(absoluteLayout);
                                    imgStore.ImageList.Remove(imageItem);
                                    pictureCount = imgStore.ImageList.Where(im => im.ImageType == "PIC").Count();
                                }

                                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
                            });
                        };
                        sLabelAndImage.Children.Add(imageProduct);
                        sLabelAndImage.Children.Add(btnDelete);
                        absLayout.Children.Add(sLabelAndImage);
                        // Insert(0) puts the newest photo first on screen, while ImageSeq below
                        // still records capture order.
                        stackPict.Children.Insert(0, absLayout);

                        // The stream is taken before the MediaFile is disposed, then read into
                        // bytes and disposed itself.
                        var stream = file.GetStream();
                        file.Dispose();

                        imageItem.ImageType = "PIC";

                        // CountPicture is evaluated before the item is added, so both values
                        // agree. With four photos stored, ImageSeq is 5 and FileName is "PIC_5".
                        imageItem.ImageSeq = CountPicture() + 1;
                        imageItem.FileName = $"PIC_{CountPicture() + 1}";
                        imageItem.ImageBytes = ReadFully(stream);
                        stream.Dispose();
                        imgStore.ImageList.Add(imageItem);
                        // The upload is gated on pictureCount, so it must count only "PIC" entries
                        // and exclude signatures.
                        pictureCount = imgStore.ImageList.Where(im => im.ImageType == "PIC").Count();
                    }
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["Warning"], loadingConfirmVM.Resources["MaxPicture"], "ALERT"));
                }

            }
            catch (Exception exception)
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["Error"], exception.Message, "ALERT"));
            }
        }

        private async void btnSignature_Tapped(object sender, EventArgs e)
        {
            Frame frameSignature = (Frame)sender;
            // The tapped frame's AutomationId carries the signature slot number as text. Parsing
            // uses short, so a non-numeric or empty id throws before the popup opens.
            int signatureSeq = short.Parse(frameSignature.AutomationId);

            StackLayout stkContent = (StackLayout)frameSignature.Content;
            // The frame's content must be a StackLayout whose first child is the Image and second
            // is the Label, otherwise these casts fail.
            Image imageSignature = (Image)stkContent.Children[0];
            Label labelSignature = (Label)stkContent.Children[1];


            await PopupNavigation.Instance.PushAsync(new DriverSignature());


            MessagingCenter.Subscribe<DriverSignature, ImageDataModel>(Application.Current, "IsConfirm", (senderX, arg) =>
            {
                // A null or unsigned result changes nothing and only unsubscribes.
                if (arg?.IsSign == true)
                {
                    if (arg.ImageBytes != null)
                    {
                        // For slot "0", the signature gets ImageSeq 0 and FileName "foreman 1".
                        // Any earlier "SIG" with the same sequence is removed first, so re-signing
                        // a slot replaces its entry instead of duplicating it.
                        arg.ImageSeq = signatureSeq;
                        arg.FileName = $"foreman {signatureSeq + 1}";
                        imageSignature.Source = ImageSource.FromStream(() => new MemoryStream(arg.ImageBytes));

                        imageSignature.HeightRequest = 150;
                        ImageDataModel currentSig = imgStore.ImageList.Where(im => im.ImageType == "SIG" && im.ImageSeq == signatureSeq).FirstOrDefault();

                        imgStore.ImageList.Remove(currentSig);
                        imgStore.ImageList.Add(arg);
                    }
                    else
                    {
                        // A confirmed signature without bytes clears the preview but still hides
                        // the label and sets isSigned, and the image list is left as it was.
                        imageSignature.Source = "";
                    }


                    labelSignature.IsVisible = false;
                    isSigned = true;

                }

                MessagingCenter.Unsubscribe<DriverSignature, ImageDataModel>(Application.Current, "IsConfirm");
            });
        }


        private async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            // The button is disabled while the checks and dialogs run, and each failure branch
            // turns it back on.
            btnConfirm.IsEnabled = false;
            if (pictureCount > 0)
            {
                // A signer name is required only after at least one photo exists, so the NoPicture
                // warning takes precedence over the missing-name warning.
                if (string.IsNullOrEmpty(txtSignerName.Text))
                {
                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["Warning"], loadingConfirmVM.Resources["MsgNoSignerName"], "ALERT"));
                    btnConfirm.IsEnabled = true;
                }
                else
                {
                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["ConfirmOrigin"], loadingConfirmVM.Resources["ConfirmOrigin"], "CONFIRM"));
                    MessagingCenter.Subscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm", async (senderX, arg) =>
                    {
                        if (arg == true)
                        {
                            imgStore.ShipmentNo = loadingConfirmVM.Shipment.ShipmentNo;
                            // LocationCode comes from the first delivery note, so this step
                            // requires a non-empty note list. Every note receives the same
                            // CheckerName.
                            imgStore.LocationCode = loadingConfirmVM.Shipment.DeliveryNotes[0].ShippingCode;
                            loadingConfirmVM.Shipment.DeliveryNotes.ForEach(dn => dn.CheckerName = txtSignerName.Text);
                            // Sorting by ImageSeq interleaves signatures and photos by number. For
                            // example, signature slot 0 comes before PIC_1, and slot 1 sorts
                            // alongside PIC_1.
                            imgStore.ImageList = imgStore.ImageList.OrderBy(im => im.ImageSeq).ToList();

                            // The upload must succeed before the status moves to "INTRANSIT". If
                            // it fails, the status call is never made.
                            result = await new ImageStoreService().CheckOutOrigin(imgStore);
                            if (result.Success)
                            {
                                result = await new ShipmentService().UpdateStatus(loadingConfirmVM.Shipment.ShipmentNo, "INTRANSIT", loadingConfirmVM.Shipment.DeliveryNotes, "");
                                if (result.Success)
                                {
                                    // The page swap is marshalled to the main thread because this
                                    // runs inside an async MessagingCenter callback after network
                                    // awaits.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        await PopupNavigation.Instance.PushAsync(new WaitingIndicator());
                                        Application.Current.MainPage = new NavigationPage(new DriverHome());
                                        await PopupNavigation.Instance.PopAsync();
                                    });
                                }
                                else
                                {
                                    btnConfirm.IsEnabled = true;
                                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["Error"], result.Message, "ALERT"));
                                }
                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["Error"], result.Message, "ALERT"));
                                btnConfirm.IsEnabled = true;
                            }
                        }

                        MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
                    }, null);
                }
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(loadingConfirmVM.Resources["Warning"], loadingConfirmVM.Resources["NoPicture"], "ALERT"));
                btnConfirm.IsEnabled = true;
            }

            btnConfirm.IsEnabled = true;
        }

        public double GetDistanceInKM(double lat1, double lon1, double lat2, double lon2)
        {
            // Haversine great-circle distance on a sphere of radius 6371 km. Two points one degree
            // of latitude apart on the same meridian give dLat ≈ 0.017453 rad, a ≈ 7.615e-5, c ≈
            // 0.017453 and d ≈ 111.19 km.
            var R = 6371; // Radius of the earth in km

            var dLat = DegreeToRadian(lat2 - lat1);
            var dLon = DegreeToRadian(lon2 - lon1);
            // The latitudes are converted only after the differences are taken, because the
            // differences need the original degree values.
            lat1 = DegreeToRadian(lat1);
            lat2 = DegreeToRadian(lat2);

            var a = Math.Sin(dLat / 2d) * Math.Sin(dLat / 2d) + Math.Sin(dLon / 2d) * Math.Sin(dLon / 2d) * Math.Cos(lat1) * Math.Cos(lat2);
            // Atan2 of √a and √(1−a) gives the central angle, which is multiplied by R to get the
            // distance.
            var c = 2d * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1d - a));
            var d = R * c;
            return d;
        }

        // Convert an angle in degrees to an angle in radians 
        double DegreeToRadian(double angle)
        {
            return angle * Math.PI / 180d;
        }


        #region ChangeBackBtn
        protected override bool OnBackButtonPressed()
        {
            // The page is popped here and the back press is consumed, so it pops only once.
            Navigation.PopAsync(true);
            return true;
        }

        #endregion

        /// <summary>
        /// The photos taken so far (signatures aside).
        /// </summary>
        int CountPicture()
        {
            // The count filters on ImageType "PIC", so signature entries stored in the same list
            // never count toward the five-photo limit.
            return imgStore.ImageList.Count(im => im.ImageType == "PIC");
        }

        byte[] ReadFully(Stream input)
        {
            // Delegates to the shared image helper, which turns the remaining stream content into
            // the byte array stored on ImageDataModel.
            return HelperFunction.ImageHelper.ReadFully(input);
        }

        WebViewSource CreateHtmlViewSource(string url)
        {
            // Wraps the string as a UrlWebViewSource without validating it. In this page the path
            // points at an Android asset.
            return new UrlWebViewSource { Url = url };
        }

        private string ConvertStringArrayToString(string[] array)
        {
            // Concatenate all the elements into a StringBuilder.
            StringBuilder builder = new StringBuilder();
            // Every element is followed by '^', including the last one. For example, {"a","b"}
            // gives "a^b^", and an empty array gives "".
            foreach (string value in array)
            {
                builder.Append(value);
                builder.Append('^');
            }
            return builder.ToString();
        }
    }

}
