using NORTALIX.Common;
using NORTALIX.Dto;
using NORTALIX.Dto.Requests;
using NORTALIX.Models;
using NORTALIX.ViewModels;
using NORTALIX.ViewModels.Items;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using NORTALIX.Views.Popups;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryConfirm : TabbedPage
    {
        #region ##### TAB HEADER ######

        private async void btmConfirmQty_Clicked(object sender, EventArgs e)
        {
            // Disabled for the duration of the handler so repeated taps cannot push several
            // dialogs; re-enabled at the end on both paths.
            this.btmConfirmQty.IsEnabled = false;
            if (this.deliveryConfirmVM.SelectedDNs.Count() <= 0)
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog(this.deliveryConfirmVM.Resources["Confirm"], this.deliveryConfirmVM.Resources["SelectOne"], "ALERT"));
                // The subscription is removed by its own callback, so it lives for exactly one
                // dialog answer; the answer is ignored here.
                MessagingCenter.Subscribe<ConfirmDialog, bool>(App.Current, "IsConfirm", (senderX, arg) =>
                {
                    MessagingCenter.Unsubscribe<ConfirmDialog, bool>(App.Current, "IsConfirm");
                });
            }
            else
            {
                tabQty.Icon = "tab_qty_check.png";
                this.qtyIsActive = true;
                this.confirmComplete();
                // Confirming quantities moves the driver on to the tab at index 1.
                CurrentPage = this.Children[1];
            }
            this.btmConfirmQty.IsEnabled = true;
        }

        private async void btmConfirmSig_Clicked(object sender, EventArgs e)
        {
            this.btmConfirmSig.IsEnabled = false;
            if (this.deliveryConfirmVM.SelectedDNs.Count() <= 0)
            {
                await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", this.deliveryConfirmVM.Resources["MsgUnSelectDN"], "ALERT"));
            }
            else 
            {
                if (string.IsNullOrEmpty(this.txtSignerName.Text))
                {
                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog("IsWarning", this.deliveryConfirmVM.Resources["MsgNoSignerName"], "ALERT"));
                }
                else
                {
                    // Every selected note gets the same signer name before the signature step is
                    // marked done.
                    this.deliveryConfirmVM.SelectedDNs.ForEach(dn => { dn.ReceiverName = this.txtSignerName.Text; });
                    tabSig.Icon = "tab_sig_check.png";
                    this.sigIsActive = true;
                    this.deliveryConfirmVM.IsConfirmSig = true;
                    this.confirmComplete();
                    // After the signature is confirmed, the view switches to the tab at index 3.
                    CurrentPage = this.Children[3];
                }
            }
            this.btmConfirmSig.IsEnabled = true;
        }
        #endregion

        private async void btnRemoveDocument_Tapped(object sender, EventArgs e)
        {
            var imageStack = (Button)sender;
            // Assumes the button sits two levels inside the AbsoluteLayout that holds one document
            // photo; removing that layout removes the whole tile.
            var absoluteDelete = (AbsoluteLayout)imageStack.Parent.Parent;
            // Index 1 of the command parameter holds the file name used to find the stored image.
            string[] commParams = (string[])imageStack.CommandParameter;

            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(deliveryConfirmVM.Resources["Delete"], deliveryConfirmVM.Resources["MsgConfirmDelete"], "DELETE"));
            MessagingCenter.Subscribe<ConfirmDialog, bool>(App.Current, "IsConfirm", (senderX, arg) =>
            {
                if (arg == true)
                {
                    // Nothing is removed unless the dialog returns true; the subscription is
                    // dropped either way.
                    this.stackDoc.Children.Remove(absoluteDelete);

                    // FirstOrDefault yields null when no image has that file name, and that null
                    // is then passed to Remove.
                    ImageDataModel ImageDelete = this.imageStore.ImageList.Where(cl => cl.FileName == commParams[1]).FirstOrDefault();
                    this.imageStore.ImageList.Remove(ImageDelete);
                }

                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(App.Current, "IsConfirm");
            });
        }

        private async void BtnTake_Clicked(object sender, EventArgs e)
        {
            var imageFrame = (Frame)sender;
            // AutomationId must hold a numeric string in the short range, or short.Parse throws.
            short autoIdInt = short.Parse(imageFrame.AutomationId);
            StackLayout stackLayout = (StackLayout)imageFrame.Content;
            Image imageSignature = (Image)stackLayout.Children[0];
            Label labelSignature = (Label)stackLayout.Children[1];

            await PopupNavigation.Instance.PushAsync(new DriverSignature());
            MessagingCenter.Subscribe<DriverSignature, ImageDataModel>(App.Current, "IsConfirm", (senderX, arg) => {
                MessagingCenter.Unsubscribe<DriverSignature, ImageDataModel>(App.Current, "IsConfirm");
            });
        }
    }
}
