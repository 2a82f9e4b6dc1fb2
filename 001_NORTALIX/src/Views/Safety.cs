/*
 * Shows a shipment's safety checklist and lets the driver confirm it. Confirming asks for approval
 * in a popup, then walks the checklist in order and stops at the first major item left unchecked
 * or the first item that needs a photo but has none. If no item stops it, the checklist is saved,
 * the shipment status is set to "CONFIRM", and the app restarts navigation at the driver home
 * page. Both popup replies come back as an "IsConfirm" message, and each handler unsubscribes
 * after its first reply. Select-all rebuilds the page with every item flipped together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Safety : ContentPage
    {
        SafetyViewModel safetyVM;
        /// <summary>
        /// Reused across taps; its result list is replaced on each confirm, and its picture list is
        /// only read here.
        /// </summary>
        SaveCheckListModel saveCheckList = new SaveCheckListModel();
        /// <summary>
        /// Mirrors the shipment's IsSelected flag and sets the state every checklist item starts
        /// in.
        /// </summary>
        bool isChecked;
        CheckListModel checkList;
        Image image;
        ImageDataModel imageItem;
        MediaFile file;
        string safetyId = "";
        DriverShipmentModel driverShipment;
        public string TruckType;
        public string ShippingCode;
        int countTab;
        ISafetyService safetySvc;

        /// <summary>
        /// Copies the shipment's IsSelected onto every checklist item, so all items open either
        /// checked or unchecked. Select-all depends on this when it rebuilds the page.
        /// </summary>
        public Safety(DriverShipmentModel DriverShipment)
        {
            InitializeComponent();
            driverShipment = DriverShipment;
            safetyVM = new SafetyViewModel(driverShipment);
            ShippingCode = driverShipment.ShippingCode;
            TruckType = driverShipment.TruckType;
            isChecked = driverShipment.IsSelected;
            foreach (var item in safetyVM.CheckList)
            {
                item.IsChecked = isChecked;
            }
            BindingContext = safetyVM;
        }
        protected override void OnAppearing()
        {
        }

        /// <summary>
        /// Converts the text to ISO-8859-1 bytes and Base64-encodes them. For example, "Hi" gives
        /// bytes 0x48 0x69, which encode to "SGk=". Characters outside Latin-1 are replaced by the
        /// encoding's fallback before encoding.
        /// </summary>
        public static string encodeUri(string plainText)
        {
            byte[] bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(plainText);
            return Convert.ToBase64String(bytes);
        }

        async void btnConfirm_Clicked(System.Object sender, System.EventArgs e)
        {
            // Disabled so repeated taps cannot open several dialogs. It is re-enabled on cancel,
            // when a check blocks confirmation, or when saving fails.
            btnConfirm.IsEnabled = false;
            bool isNoPicture = false;
            bool isMajorFalse = false;
            safetySvc = new SafetyService();

            // Results are rebuilt on every confirm, so items from an earlier attempt are not sent
            // twice.
            saveCheckList.CheckedResults = new List<CheckListModel>();
            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(" ", safetyVM.Resources["ConfirmAcceptShipment"], "CONFIRM"));
            // The handler runs once per confirm tap because it unsubscribes itself at its end. The
            // pass and failure flags it uses are locals captured from this tap.
            MessagingCenter.Subscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm", async (senderX, arg) =>
            {
                if (arg)
                {
                    // Closes the confirm dialog before the waiting indicator is shown, so the
                    // indicator is the top popup that later pops remove.
                    await PopupNavigation.Instance.PopAsync();
                    await PopupNavigation.Instance.PushAsync(new WaitingIndicator());
                    // Each item adds one result. The header fields are written on every pass, but
                    // their values do not change between items.
                    foreach (var item in safetyVM.CheckList)
                    {
                        checkList = new CheckListModel();
                        var warningDesc = string.Empty;
                        saveCheckList.TruckType = Settings.TruckType;
                        saveCheckList.LicensePlate = driverShipment.TruckLicense;
                        saveCheckList.DriverLicense = Settings.DriverLicense;
                        saveCheckList.ShipmentNo = driverShipment.ShipmentNo;
                        saveCheckList.DriverName = driverShipment.DriverName;
                        saveCheckList.SystemCode = Settings.SystemID;
                        saveCheckList.CheckedUser = Settings.UserName;
                        checkList.IsChecked = item.IsChecked;
                        checkList.SafetyId = item.SafetyId;
                        checkList.FleetId = item.FleetId;
                        warningDesc = item.Description;
                        saveCheckList.CheckedResults.Add(checkList);
                        // A major item that is unchecked blocks confirmation. The waiting
                        // indicator is closed, a warning naming the item is shown, and the loop
                        // ends, so later items are never checked.
                        if (item.IsMajor && !item.IsChecked)
                        {
                            isMajorFalse = true;
                            await PopupNavigation.Instance.PopAsync();
                            Device.BeginInvokeOnMainThread(async () => 
                            { 
                                await PopupNavigation.Instance.PushAsync(new AlertMessage(safetyVM.Resources["MsgNotSafety"], "AlertWarning", warningDesc));
                             });
                            btnConfirm.IsEnabled = true;
                            break;
                        }
                        else
                        {
                            // Counts photos already attached to this item by matching SafetyId.
                            var imageCount = saveCheckList.CheckedPictures.Where(cp => cp.SafetyId == item.SafetyId).Count();
                            // A photo is required only when both TakePicture and IsPicture are
                            // true. For example, a required item with zero matching photos blocks
                            // confirmation here.
                            if (item.TakePicture && item.IsPicture && imageCount == 0)
                            {
                                isNoPicture = true;
                                await PopupNavigation.Instance.PopAsync();
                                Device.BeginInvokeOnMainThread(async () => 
                                { 
                                    await PopupNavigation.Instance.PushAsync(new AlertMessage(safetyVM.Resources["MsgTackPhoto"], "AlertWarning", warningDesc));
                                });
                                btnConfirm.IsEnabled = true;
                                break;
                            }
                        }
                    }
                    // Saving happens only if the loop ran to the end without either block.
                    if (!isMajorFalse && !isNoPicture)
                    {
                        // Stores today's check as an eight-digit year-month-day string. It is
                        // written before the save runs, whether or not the save succeeds.
                        Settings.SafetyCheckDate = DateTime.Now.ToString("yyyyMMdd");
                        // The save call is synchronous and returns whether the checklist was
                        // stored. The status update runs only after a successful save.
                        if (safetySvc.SaveTruckCheckList(saveCheckList))
                        {
                            var shipmentSvc = new ShipmentService();
                            var resultUpdateStatus = await shipmentSvc.UpdateStatus(driverShipment.ShipmentNo, "CONFIRM", driverShipment.DeliveryNotes, "");
                            // Removes the waiting indicator before the result is shown.
                            await PopupNavigation.Instance.PopAsync();
                            if (resultUpdateStatus.Success)
                            {
                                // Replacing MainPage drops the whole navigation stack, so the
                                // driver cannot go back to this page.
                                App.Current.MainPage = new NavigationPage(new DriverHome());
                            }
                            else
                            {
                                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsError", safetyVM.Resources["MsgUnableSave"], "ALERT"));
                                btnConfirm.IsEnabled = true;
                            }
                        }
                        else
                        {
                            // A failed save closes the indicator and shows the error on the main
                            // thread.
                            Device.BeginInvokeOnMainThread(async () => 
                            {
                                await PopupNavigation.Instance.PopAsync();
                                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsError", safetyVM.Resources["MsgUnableSave"], "ALERT"));
                                btnConfirm.IsEnabled = true;
                            });
                        }
                    }
                }
                else
                {
                    btnConfirm.IsEnabled = true;
                }
                // Unsubscribing here keeps a later ConfirmDialog reply from rerunning this
                // handler.
                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
            });
        }
        void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
        }

        void switchTruckChecklist_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
        }

        void stackSelectAll_Tapped(System.Object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Select-all uses the same "IsConfirm" message key as confirmation, handled by its
                // own one-time subscription.
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("SAFETY", safetyVM.Resources["MsgConfirmSelectAll"], "CONFIRM"));
                MessagingCenter.Subscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm", (senderX, arg) =>
                {
                    if (arg)
                    {
                        // Flipping the flag and storing it on the shipment lets the new page's
                        // constructor apply it to every item. The old page is popped, and a fresh
                        // one is pushed with its own view model, so single toggles and attached
                        // photos on this page are not carried over.
                        isChecked = !isChecked;
                        driverShipment.IsSelected = isChecked;
                        Navigation.PopAsync();
                        Navigation.PushAsync(new Safety(driverShipment));
                    }
                    MessagingCenter.Unsubscribe<ConfirmDialog, bool>(Application.Current, "IsConfirm");
                });
            });
        }
    }
}
