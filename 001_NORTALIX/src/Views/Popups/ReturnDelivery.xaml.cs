/*
 * Lets a user record a return against one delivery note: choose a return unit and quantity per
 * item, take one or more photos, then confirm or cancel. The constructor wraps the note in a
 * ReturnDeliveryViewModel, and every later handler edits that view model's DeliveryNote, including
 * its items and its imageStores list of photo bytes. Each photo adds a thumbnail to stackPict and
 * a matching image record, and its delete button removes both. The OK handler checks the items and
 * photos, then passes the note to ReturnService. Both OK and Cancel report the outcome on the
 * "IsConfirm" message.
 */
using NORTALIX.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReturnDelivery : PopupPage
    {
        /// <summary>
        /// Add and remove counters: sumAddImg starts at 1, so sumAddImg - sumRemoveImg is always
        /// one more than the thumbnails currently shown, which drives the 150-unit row resizing of
        /// stackPict.
        /// </summary>
        int sumAddImg = 1;
        int sumRemoveImg = 0;
        ReturnDeliveryViewModel returnDeliveryVM;
        /// <summary>
        /// The most recent photo taken; btnOk_Clicked requires it to be non-null in addition to
        /// imageStores having entries.
        /// </summary>
        MediaFile file;

        Models.DeliveryNoteModel deliveryNote;

        public ReturnDelivery(Models.DeliveryNoteModel DeliveryNote)
        {
            InitializeComponent();

            deliveryNote = DeliveryNote;
            returnDeliveryVM = new ReturnDeliveryViewModel(deliveryNote);

            foreach (var i in returnDeliveryVM.DeliveryNote.Items)
            {
                // Items with no unit yet get the "SelectUnit" resource text as a placeholder.
                i.ReturnUnit = i.ReturnUnit == null ? returnDeliveryVM.Resources["SelectUnit"] : i.ReturnUnit;
            }

            this.BindingContext = returnDeliveryVM;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Gives the content 91.5% of the popup height, e.g. 800 becomes 732.
            stackContent.HeightRequest = (height / 100) * 91.5;
        }

        private async void stckInsertTakePictureOutline_Tapped(object sender, EventArgs e)
        {
            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (cameraStatus != PermissionStatus.Granted)
            {
                // Asks for permission only when the first check fails; any outcome other than
                // Granted ends the handler silently.
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                cameraStatus = results[Permission.Camera];
            }
            if (cameraStatus != PermissionStatus.Granted)
                return;

            var photo = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
            {
                SaveToAlbum = true,
                Directory = "Sample",
                OverlayViewProvider = null
            });

            if (photo == null)
                return;

            file = photo;

            // Grows the picture area by one 150-unit row when the new photo becomes the 3rd, 6th
            // and so on; e.g. two thumbnails shown gives 3 - 0 = 3, so it grows.
            if ((sumAddImg - sumRemoveImg) % 3 == 0)
            {
                this.stackPict.HeightRequest = this.stackPict.HeightRequest + 150;
            }

            var stackLayoutImg = new StackLayout
            {
                WidthRequest = 69,
                HeightRequest = 69,
                BindingContext = new { acNo = this.sumAddImg }
            };
           
            stackLayoutImg.Children.Add(new Image
            {
                Source = ImageSource.FromStream(() =>
                {
                    // Runs each time the image loads and opens this thumbnail's own photo.
                    return photo.GetStream();
                }),
                WidthRequest = 69,
                HeightRequest = 69,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            });

            stackLayoutImg.Children.Add(new Image
            {
                Source = "deletes.png",
                WidthRequest = 25,
                HeightRequest = 25,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Start,
            });

            var removeButton = new Button
            {
                WidthRequest = 20,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                CommandParameter = new string[] { deliveryNote.DeliveryNo, file.Path.Split('/').Last() }
            };

            // Each thumbnail gets its own wrapper, and deleting removes the thumbnail from that
            // wrapper rather than from stackPict.
            var thumbnailHolder = new StackLayout();

            removeButton.Clicked += async (s, args) =>
            {
                // Nothing is removed unless the user picks the delete option in the confirmation
                // dialog.
                var confirm = (await DisplayAlert("ต้องการลบรูปใช่ไหม", "", "ลบ", "ยกเลิก"));
                if (confirm)
                {
                    thumbnailHolder.Children.Remove(stackLayoutImg);

                    var btn = (Button)s;
                    string[] commParams = (string[])btn.CommandParameter;

                    var imgRemove = this.returnDeliveryVM.DeliveryNote.imageStores.Where(cl => cl.DeliveryNo == commParams[0] && cl.FileName == commParams[1]).FirstOrDefault();

                    this.returnDeliveryVM.DeliveryNote.imageStores.Remove(imgRemove);

                    // The remove counter is raised before the check, so dropping from three
                    // thumbnails to two gives 4 - 1 = 3 and shrinks the area by the row that was
                    // added for the third.
                    this.sumRemoveImg = this.sumRemoveImg + 1;

                    if ((sumAddImg - sumRemoveImg) % 3 == 0)
                    {
                        this.stackPict.HeightRequest = this.stackPict.HeightRequest - 150;
                    }
                }
            };
            
            stackLayoutImg.Children.Add(removeButton);

            thumbnailHolder.Children.Add(stackLayoutImg);
            // Inserting just before frameTakePic keeps the take-picture frame after all
            // thumbnails.
            this.stackPict.Children.Insert(this.stackPict.Children.IndexOf(this.frameTakePic), thumbnailHolder);

            var photoCopy = new System.IO.MemoryStream();
            // Copies the photo into memory so the stored record holds the bytes themselves rather
            // than an open stream.
            using (var photoStream = file.GetStream()) photoStream.CopyTo(photoCopy);

            this.returnDeliveryVM.DeliveryNote.imageStores.Add(new Models.ImageDataModel
            {
                FileName = file.Path.Split('/').Last(),
                DeliveryNo = deliveryNote.DeliveryNo,
                Content = photoCopy.ToArray()
            });

            // Raised last, so the size check above saw the count from before this photo.
            this.sumAddImg = this.sumAddImg + 1;
        }

        private void ddlReturnUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            // Takes the text between the first bracket and the comma; for an item shown as "[EA,
            // Each]" the split gives "", "EA", " Each", "" and index 1 is "EA".
            var selectedUnit = picker.SelectedItem.ToString().Split(new char[] { ',', '[', ']' })[1];
            foreach(var i in returnDeliveryVM.DeliveryNote.Items)
            {
                // Each row's picker has the item's DeliveryItem as its AutomationId, so only that
                // row's unit changes.
                if (picker.AutomationId == i.DeliveryItem)
                {
                    i.ReturnUnit = selectedUnit.ToString();
                }
            }

        }

        private async void btnOk_Clicked(object sender, EventArgs e)
        {
            deliveryNote = returnDeliveryVM.DeliveryNote;
            deliveryNote.ReturnRemark = txtItemRemark.Text;

            string warningDesc = returnDeliveryVM.Resources["Return"] + " DN: " + deliveryNote.DeliveryNo;
            foreach (var i in returnDeliveryVM.DeliveryNote.Items)
            {
                i.IsWarning = false;
                // Flags an item that is marked for return with a quantity of zero or less, or that
                // is not marked but has a nonzero quantity.
                if((i.IsReturnItem == true && i.ReturnQty <= 0) || (i.IsReturnItem == false && i.ReturnQty != 0))
                {
                   i.IsWarning = true;
                }
            }

            // Flags are set before this check, so they still show when nothing is selected and the
            // none-selected alert appears instead.
            if(returnDeliveryVM.DeliveryNote.Items.Where(i => i.IsReturnItem == true).Count() == 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", returnDeliveryVM.Resources["MsgNoneSelect"], "ALERT"), true);
                });
                return;
            }

            if(returnDeliveryVM.DeliveryNote.Items.Where(i => i.IsWarning == true).Count() > 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(new AlertMessage(returnDeliveryVM.Resources["MsgFieldRequired"], "AlertWarning", warningDesc), true);
                });
                return;
            }

            // Saving needs at least one stored photo. Otherwise, the take-photo alert is shown and
            // the popup stays open.
            if (deliveryNote.imageStores.Count > 0 && file != null)
            {
                Services.IReturnService returnService = new Services.ReturnService();
                // ReturnGoods runs synchronously and reports success as a bool, and only success
                // closes the popup.
                var result = returnService.ReturnGoods(deliveryNote);
                if (result)
                {
                    // Sends 1 on "IsConfirm" to tell listeners the return was saved.
                    MessagingCenter.Send(this, "IsConfirm", 1);
                    await PopupNavigation.Instance.PopAsync(true);
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertMessage(returnDeliveryVM.Resources["MsgUnableSave"], "AlertError", warningDesc), true);
                    });
                    return;
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(new AlertMessage(returnDeliveryVM.Resources["MsgTackPhoto"], "AlertPic", warningDesc), true);
                });
            }

        }

        void btnCancle_Clicked(object sender, EventArgs e)
        {
            // Sends 0 so listeners can tell a cancel from a confirmed return.
            MessagingCenter.Send(this, "IsConfirm", 0);
            PopupNavigation.Instance.PopAsync(true);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the popup closes only through
            // OK or Cancel.
            return true;
        }
    }
}
