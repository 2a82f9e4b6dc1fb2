/*
 * A tabbed delivery-confirmation page where the driver works through four steps (quantities,
 * photos, signature, documents), each of which sets its own flag when its confirm button succeeds.
 * Every successful step calls confirmComplete. Only when all four flags are set does it upload the
 * page's single image store, mark the selected notes COMPLETE, and send each note's interface
 * document. Popups report back through MessagingCenter: the OTP result finishes the quantity step,
 * the signature message fills sigByte, and the final dialog's IsConfirm returns the app to
 * DriverHome.
 */
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using XLabs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryConfirm : TabbedPage
    {
        private Button btnPreView;
        private Button btnPreViewDoc;
        private Button btnPreViewDnDoc;
        private Button btnDelete;
        /// <summary>
        /// Holds every image the page uploads in confirmComplete. The preview looks images up by
        /// FileName, the photo check by ImageType, and the document check by DeliveryNo.
        /// </summary>
        private ImageStoreModel imageStore;
        private DriverShipmentModel driverShipment;
        private IImageStoreService imgStoreSvc;
        private MediaFile file;
        private Image image;
        /// <summary>
        /// Toggled by btnCheckedAll, set true by the all-return confirm, and cleared by cancel.
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// Holds "SOMERETURN", "ALLRETURN" or "". Only "ALLRETURN" changes confirmComplete, and the
        /// value is also handed to the note-detail popup.
        /// </summary>
        private string pageId;
        /// <summary>
        /// Stays null until the Signature message arrives, and while it is null the signature step
        /// cannot be confirmed.
        /// </summary>
        private byte[] sigByte;
        /// <summary>
        /// These four step flags must all be true before confirmComplete uploads. Cancel on the
        /// all-return panel clears only qtyIsActive.
        /// </summary>
        private bool qtyIsActive;
        private bool picIsActive;
        private bool sigIsActive;
        private bool docIsActive;
        private ImageStoreModel DNdocStore;
        private ImageDataModel DNdocument;
        private DeliveryConfirmViewModel deliveryConfirmVM;

        /// <summary>
        /// Delivers the shipment's notes at one ship-to, a tab for each step: quantities (with a
        /// one-time code), photos, the receiver's signature and documents.
        /// </summary>
        public DeliveryConfirm(DriverShipmentModel shipment) : this()
        {
            driverShipment = shipment;
            deliveryConfirmVM = new DeliveryConfirmViewModel(shipment);
            // Each page instance starts with an empty store, so when btnCheckedAll rebuilds the
            // page, images held here are not carried into the new instance.
            imageStore = new ImageStoreModel();
            // Document photos are taken into the same store as the other photos and go up with them.
            DNdocStore = imageStore;
            BindingContext = deliveryConfirmVM;
        }

        /// <summary>
        /// A tile of the photo tab, one for each photo the shipment asks for (PhotoTakings): the
        /// camera takes that photo, named after it, and the tile shows it.
        /// </summary>
        private void stckTakePhoto_Tapped(object sender, EventArgs e)
        {
            var tile = (Frame)sender;
            var photo = (ImageDataModel)tile.BindingContext;
            // The first child of the tile's StackLayout must be the Image, or the cast throws.
            takePicture((Image)((StackLayout)tile.Content).Children[0], photo.FileName, "PIC");
        }

        [Obsolete]
        public async void allowPermission()
        {
            // Camera access is checked with Plugin.Permissions, requested through
            // Xamarin.Essentials, then checked again. If it is still not granted, the method
            // returns before storage is looked at. Being async void, it gives callers no result to
            // await.
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera) != PermissionStatus.Granted)
            {
                await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera) != PermissionStatus.Granted)
                {
                    return;
                }
            }

            // Storage follows the same check, request and recheck, asking Essentials for
            // StorageWrite.
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage) != PermissionStatus.Granted)
            {
                await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.StorageWrite>();
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage) != PermissionStatus.Granted)
                {
                    return;
                }
            }
        }
        private void preViewPicture(Xamarin.Forms.Image sender, string name, string imageType)
        {
            var imgStores = new ImageStoreModel();
            // For example, name "P1" maps to "Document_P1.jpg" for "DOC" and to "P1.jpg" for
            // anything else.
            string fileName = (imageType == "DOC") ? "Document_" + name + ".jpg" : name + ".jpg";
            imgStores.ImageList = imageStore.ImageList.Where(ps => ps.FileName == fileName).ToList();
            if (imageType == "DOC")
            {
                // The stream factory runs when the image loads, so the first match is read then;
                // with no match, indexing [0] fails at load time, not here.
                imageViewDnDoc.Source = ImageSource.FromStream(() => { return new MemoryStream(imgStores.ImageList[0].ImageBytes); });
            }
            else
            {
                imageView.Source = ImageSource.FromStream(() => { return new MemoryStream(imgStores.ImageList[0].ImageBytes); });
            }
        }
        async void btnSignature_Tapped(object sender, EventArgs e)
        {
            // The page resource IsEnableSignature must hold a bool string; bool.Parse throws on
            // anything else.
            if (bool.Parse(Resources["IsEnableSignature"].ToString()) == true)
            {
                // With no connection the notes delivered here are kept on the phone (App sends
                // them on a start with a connection) and the receiver signs on the offline pad.
                if (deliveryConfirmVM.IsNotConnected)
                {
                    Settings.DeliveryNo = deliveryConfirmVM.DeliveryNotes[0].DeliveryNo;
                    // Each note becomes six fields joined by "|" and ended by "^". For example,
                    // two notes give "S1|D1|st|C1|N1|A1^S1|D2|st|C1|N1|A1^".
                    Settings.DeliveryNoteOffline = string.Concat(deliveryConfirmVM.DeliveryNotes.Select(dn => dn.ShipmentNo + "|" + dn.DeliveryNo + "|" + dn.DeliveryStatus + "|" + dn.ShipToCode + "|" + dn.ShipToName + "|" + dn.ShipToAddr + "^"));
                    // This path returns without subscribing to the Signature message, so sigByte
                    // is not filled here.
                    await PopupNavigation.Instance.PushAsync(new SignatureOffline(deliveryConfirmVM.Shipment.ShipmentNo, deliveryConfirmVM.DeliveryNotes[0].ShipToCode));
                    return;
                }
                Button button = sender as Button;
                // The popup receives a new list built from the current images, not the store's own
                // list.
                var signaturePhoto = new NORTALIX.Views.Popups.SignaturePhoto(imageStore.ImageList.ToList());
                // App.NavigateAsync is given the popup's type name as a relative Uri together with
                // the instance.
                await ((App)Application.Current).NavigateAsync(new Uri(signaturePhoto.GetType().Name, UriKind.Relative), signaturePhoto, null, true, false);

                // Unsubscribing first keeps repeated taps from stacking handlers. The handler
                // stays subscribed after it runs, and it reads the bytes from the view model's
                // Signature, not from the message string.
                MessagingCenter.Unsubscribe<NORTALIX.Views.Popups.SignaturePhoto, string>(Application.Current, "Signature");
                MessagingCenter.Subscribe<NORTALIX.Views.Popups.SignaturePhoto, string>(Application.Current, "Signature", (senderX, arg) =>
                {
                    sigIsActive = true;
                    sigByte = deliveryConfirmVM.Signature;
                    button.Image = null;
                    CurrentPage = tabSig;
                });
            }
        }

        /// <summary>
        /// Clearing the selection after each tap keeps a tapped row from staying selected.
        /// </summary>
        private void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }


        private void Handle_Tapped(object sender, EventArgs e)
        {
            var image = sender as Image;
            // RotateTo sets an absolute angle and is not awaited, so later taps leave the arrow at
            // 180 degrees.
            image.RotateTo(180, 250);
            // The tapped image's parent must be a Grid whose first child is the Label holding the
            // delivery number.
            var deliveryNoLabel = ((image.Parent as Grid).Children[0] as Label);
            deliveryConfirmVM.ShowDelivery(deliveryNoLabel.Text);
            BindingContext = deliveryConfirmVM;
        }

        async void btmConfirmQty_Clicked(object sender, EventArgs e)
        {
            // The quantity step needs at least one selected note; otherwise only the warning is
            // shown.
            if (deliveryConfirmVM.SelectedDNs != null && deliveryConfirmVM.SelectedDNs.Count > 0)
            {
                // The OTP request is broadcast from App with the shipment number, before the OTP
                // popup opens.
                MessagingCenter.Send<App, string>((App)Application.Current, App.OTPSendingNotification, deliveryConfirmVM.Shipment.ShipmentNo);
                await PopupNavigation.Instance.PushAsync(new NortalixOTPPopup());

                // The quantity step is marked done only when the OTP result message arrives, not
                // when the popup is pushed. Each click replaces the subscription of an earlier
                // click (or an earlier delivery page), and the handler drops it once it has run.
                MessagingCenter.Unsubscribe<WaitingIndicator>(Application.Current, App.OTPResultVerificationNotification);
                MessagingCenter.Subscribe<WaitingIndicator>(Application.Current, App.OTPResultVerificationNotification, (senderX) =>
                {
                    MessagingCenter.Unsubscribe<WaitingIndicator>(Application.Current, App.OTPResultVerificationNotification);
                    qtyIsActive = true;
                    // On success the photo tab opens and the quantity tab's icon shows a check.
                    CurrentPage = Children[1];
                    Children[0].Icon = "tab_qty_check.png";
                    confirmComplete();
                });
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", deliveryConfirmVM.Resources["MsgUnSelectDN"], "ALERT"), true);
            }
        }
        void btmConfirmPic_Clicked(object sender, EventArgs e)
        {
            btmConfirmPic.IsEnabled = false;
            // The store is stamped with the shipment number and the first note's ship-to code
            // before the count is checked.
            imageStore.ShipmentNo = deliveryConfirmVM.Shipment.ShipmentNo;
            imageStore.LocationCode = deliveryConfirmVM.Shipment.DeliveryNotes[0].ShipToCode;
            List<ImageDataModel> picTakeList = imageStore.ImageList.ToList().Where(im => im.ImageType == "PIC").ToList();
            // Only the count is compared. For example, 3 PhotoTakings with 2 "PIC" images shows
            // the warning, while 3 with 3 passes.
            if (picTakeList.Count() == deliveryConfirmVM.Shipment.PhotoTakings.Count())
            {
                tabPic.Icon = "tab_pic_check.png";
                picIsActive = true;
                CurrentPage = Children[2];

                confirmComplete();
            }
            else
            {
                // The warning push is not awaited, so the button is re-enabled straight away.
                PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", deliveryConfirmVM.Resources["MsgTackPhoto"], "ALERT"), true);
            }
            btmConfirmPic.IsEnabled = true;
        }
        async void btmConfirmSig_Clicked(object sender, EventArgs e)
        {
            btmConfirmSig.IsEnabled = false;
            imageStore.LocationCode = deliveryConfirmVM.Shipment.DeliveryNotes[0].ShipToCode;
            imageStore.ShipmentNo = deliveryConfirmVM.Shipment.ShipmentNo;
            // A null entry takes the first shipper's SignerName; an empty string is kept as it is.
            txtSignerName.Text = (txtSignerName.Text == null) ? deliveryConfirmVM.Shippers[0].SignerName : txtSignerName.Text;
            if (sigByte != null)
            {
                // The signature goes up with the ship-to's other images, and every selected note
                // gets the signer's name.
                imageStore.ImageList = imageStore.ImageList.Where(p => p.FileName != "signature.png").ToList();
                imageStore.ImageList.Add(new ImageDataModel { IsSign = true, ImageType = "SIG", ContentType = "image/png", FileName = "signature.png", ImageBytes = sigByte, FileSize = sigByte.Length });
                deliveryConfirmVM.SelectedDNs.ForEach(SetReceiverName);
                Children[2].Icon = "signature_check.png";
                sigIsActive = true;
                // After the signature step, the documents tab opens.
                CurrentPage = Children[3];

                confirmComplete();
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", deliveryConfirmVM.Resources["MsgSignOutputFail"], "ALERT"), true);
            }
            btmConfirmSig.IsEnabled = true;
        }
        void btnConfirmDoc_Clicked(object sender, EventArgs e)
        {
            btmConfirmDoc.IsEnabled = false;
            bool isTakeDoc = false;
            string emptyDocDn = "";
            // Only notes of the constructor's shipment with IsTakePhotoDP need a document photo.
            var docNotes = driverShipment.DeliveryNotes.Where(dn => dn.IsTakePhotoDP == true).ToList();
            if (docNotes.Count() > 0)
            {
                for (int i = 0; i < docNotes.Count(); i++)
                {
                    // Any image carrying the note's DeliveryNo counts, whatever its ImageType. The
                    // loop stops at the first note without one. For example, if D1 and D2 need
                    // documents and only D1 has an image, emptyDocDn becomes "D2".
                    if (DNdocStore.ImageList.Where(st => st.DeliveryNo == docNotes[i].DeliveryNo).FirstOrDefault() != null)
                    {
                        isTakeDoc = true;
                    }
                    else
                    {
                        isTakeDoc = false;
                        emptyDocDn = docNotes[i].DeliveryNo;
                        break;
                    }
                }

                if (isTakeDoc == true)
                {
                    tabDoc.Icon = "tab_doc_check.png";
                    docIsActive = true;
                    confirmComplete();
                }
                else
                {
                    // The warning names the first note found without a document, for example "…
                    // DN: D2".
                    string warningDesc = deliveryConfirmVM.Resources["DocDelivery"] + " DN: " + emptyDocDn;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(new AlertMessage(deliveryConfirmVM.Resources["MsgTackPhoto"], "AlertPic", warningDesc), true);
                    });
                }
            }
            else
            {
                // With no note needing a document, the step passes at once.
                tabDoc.Icon = "tab_doc_check.png";
                docIsActive = true;
                confirmComplete();
            }

            btmConfirmDoc.IsEnabled = true;
        }
        async void confirmComplete()
        {
            // All four confirm buttons are disabled while this runs and re-enabled at the end,
            // whichever branch is taken.
            btmConfirmQty.IsEnabled = false;
            btmConfirmPic.IsEnabled = false;
            btmConfirmSig.IsEnabled = false;
            btmConfirmDoc.IsEnabled = false;

            // Until every step is done, the method only toggles the buttons.
            if (qtyIsActive == true && sigIsActive == true && picIsActive == true && docIsActive == true)
            {
                await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), true);

                var returnSvc = new ReturnService();
                var shipmentSvc = new ShipmentService();
                var resultImage = new ResponseModel();
                imgStoreSvc = new ImageStoreService();
                // Images are ordered by ImageSeq before the whole store is sent.
                imageStore.ImageList = imageStore.ImageList.OrderBy(im => im.ImageSeq).ToList();
                resultImage = await imgStoreSvc.ConfirmDestination(imageStore);
                // A failed image upload stops here, so no status is changed.
                if (resultImage.Success)
                {
                    // A return of all goods is recorded on the shipment before its status.
                    if (pageId == "ALLRETURN")
                    {
                        returnSvc.AllReturnGoods(driverShipment);
                    }
                    // Only the selected notes are sent as COMPLETE; the waiting indicator is
                    // popped whatever the result.
                    var resultStatus = await shipmentSvc.UpdateStatus(deliveryConfirmVM.Shipment.ShipmentNo, "COMPLETE", deliveryConfirmVM.SelectedDNs, "");
                    await PopupNavigation.Instance.PopAsync(true);

                    if (resultStatus.Success)
                    {
                        // Every note of the shipment, not just the selected ones, gets its
                        // interface document sent, one at a time, each awaited through Task.Run.
                        foreach (var dn in deliveryConfirmVM.Shipment.DeliveryNotes)
                        {
                            await Task.Run(() => shipmentSvc.SendInterfaceDocumentDN(deliveryConfirmVM.Shipment.ShipmentNo, dn.DeliveryNo));
                        }
                        await PopupNavigation.Instance.PushAsync(new ConfirmDialog(deliveryConfirmVM.Resources["Complete"], deliveryConfirmVM.Resources["DeliveryCompleted"], "COMPLETE"), true);
                        // The handler runs once: it adds one to the stored user's JobComplete,
                        // replaces MainPage with DriverHome inside a NavigationPage, and removes
                        // its own subscription.
                        MessagingCenter.Subscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm", (senderX, arg) =>
                        {
                            var currentUser = (UserLoginModel)App.GetApplicationProperty(App.UserInfo);
                            currentUser.DriverInfo.JobComplete += 1;
                            App.SetApplicationProperty(App.UserInfo, currentUser);
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                Application.Current.MainPage = new NavigationPage(new DriverHome());
                            });
                            MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
                        });
                    }
                    else
                    {
                        await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", "Failed: " + resultStatus.Message, "ALERT"), true);
                    }
                }
                else
                {
                    // The indicator is popped first, so the warning does not open beneath it.
                    await PopupNavigation.Instance.PopAsync(true);
                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", deliveryConfirmVM.Resources["SavePictureNotSuccess"], "ALERT"), true);
                }
            }
            btmConfirmQty.IsEnabled = true;
            btmConfirmPic.IsEnabled = true;
            btmConfirmSig.IsEnabled = true;
            btmConfirmDoc.IsEnabled = true;
        }

        private void ChkSelectOrder_CheckedChanged(System.Object sender, EventArgs e)
        {
            CheckBox check = sender as CheckBox;
            // Selection is rebuilt from IsChecked on every change. With none checked the list is
            // emptied, and pageId keeps its previous value.
            var countSelectlist = deliveryConfirmVM.Shipment.DeliveryNotes.Where(dns => dns.IsChecked).Count();
            if (countSelectlist > 0)
            {
                pageId = "SOMERETURN";
                deliveryConfirmVM.SelectedDNs = deliveryConfirmVM.Shipment.DeliveryNotes.Where(dn => dn.IsChecked).ToList<DeliveryNoteModel>();
            }
            else
            {
                deliveryConfirmVM.SelectedDNs = new List<DeliveryNoteModel>();
            }

        }
        private void btnClosePreView_Clicked(object sender, EventArgs e)
        {
            // Hiding the preview shows the photo tiles again.
            tabPreView.IsVisible = false;
            stackTakePhoto.IsVisible = true;
        }

        private void btnClosePreViewDnDoc_Clicked(object sender, EventArgs e)
        {
            // Hiding the document preview shows the document grid again.
            tabPreViewDnDoc.IsVisible = false;
            stackGridDoc.IsVisible = true;
        }

        void OnCheckBoxCheckedChanged(object sender, EventArgs<bool> e)
        {
        }

        async void btnShowDNDetail_Tapped(object sender, EventArgs e)
        {
            // The detail popup receives the selected notes and the current pageId.
            if (deliveryConfirmVM.SelectedDNs.Count() > 0)
            {
                await PopupNavigation.Instance.PushAsync(new DeliveryNoteDetailPopup(deliveryConfirmVM.SelectedDNs, pageId), true);
            }
            else
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", deliveryConfirmVM.Resources["MsgUnSelectDN"], "ALERT"), true);
            }
        }

        void btnAllReturnGoods_Clicked(object sender, EventArgs e)
        {
            // Switches the quantity tab from the normal goods list to the all-return panel.
            stackNormalGoods.IsVisible = false;
            frameHeader.IsVisible = false;
            stackAllReturn.IsVisible = true;
        }

        void btnCancle_Clicked(object sender, EventArgs e)
        {
            stackAllReturn.IsVisible = false;
            frameHeader.IsVisible = true;
            stackNormalGoods.IsVisible = true;
            // Cancel drops all-return mode: it clears pageId, isChecked and the quantity step, and
            // blanks every note's status.
            pageId = "";
            isChecked = false;
            tabQty.Icon = "tab_qty.png";
            qtyIsActive = false;
            foreach (var dn in driverShipment.DeliveryNotes)
            {
                dn.DeliveryStatus = "";
            }
            // Selection becomes the view model's notes whose status is now empty.
            deliveryConfirmVM.SelectedDNs = deliveryConfirmVM.Shipment.DeliveryNotes.Where(dn => dn.DeliveryStatus == "").ToList();
        }

        void btnConfirmAllReturn_Clicked(object sender, EventArgs e)
        {
            isChecked = true;
            pageId = "ALLRETURN";
            // All notes are selected, every note is flagged IsAllReturnGoods, and the ship-to code
            // comes from the first note.
            deliveryConfirmVM.SelectedDNs = deliveryConfirmVM.DeliveryNotes.ToList();
            if (deliveryConfirmVM.SelectedDNs.Count() > 0)
            {
                driverShipment.ShipToCode = driverShipment.DeliveryNotes[0].ShipToCode;
                foreach (var dn in driverShipment.DeliveryNotes)
                {
                    dn.IsAllReturnGoods = true;
                }

                tabQty.Icon = "tab_qty_check.png";
                // The quantity step is marked done without the OTP popup, and confirmComplete runs
                // before the photo tab opens.
                qtyIsActive = true;
                confirmComplete();
                CurrentPage = Children[1];
            }
        }

        async void btnCheckedAll_Clicked(object sender, EventArgs e)
        {
            // The first tap checks every note and marks it SELECTED. The next tap unchecks them
            // all, which leaves zero checked, so the second loop blanks their status.
            isChecked = !isChecked;
            pageId = "SOMERETURN";
            foreach (var dn in deliveryConfirmVM.Shipment.DeliveryNotes)
            {
                dn.DeliveryStatus = "SELECTED";
                dn.IsChecked = isChecked;
            }

            if (deliveryConfirmVM.Shipment.DeliveryNotes.Where(dns => dns.IsChecked).Count() == 0)
            {
                foreach (var dn in deliveryConfirmVM.Shipment.DeliveryNotes)
                {
                    dn.DeliveryStatus = "";
                    dn.IsChecked = isChecked;
                }
            }

            // The page is replaced by a new instance built from the same shipment, so its view
            // model, image store and step flags start over.
            await Navigation.PushAsync(new DeliveryConfirm(deliveryConfirmVM.Shipment));
            Navigation.RemovePage(this);
        }
    }
}
