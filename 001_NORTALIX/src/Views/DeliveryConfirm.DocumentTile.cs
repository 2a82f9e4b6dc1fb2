/*
 * Handles two taps on the delivery confirmation page: removing a document tile after a confirm
 * popup, and opening a driver signature popup from a frame. Each pushes a popup, then subscribes
 * to an "IsConfirm" message on App.Current and unsubscribes inside the handler, so a subscription
 * serves one reply.
 */
using NORTALIX.Models;
using NORTALIX.ViewModels;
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
    public partial class DeliveryConfirm : TabbedPage
    {
        private async void btnRemoveDocument_Tapped(object sender, EventArgs e)
        {
            var removeButton = (Button)sender;
            // The tile is the button's grandparent, so the button must sit two levels inside the
            // tile's AbsoluteLayout.
            var documentTile = (AbsoluteLayout)removeButton.Parent.Parent;
            // Index 1 of this array must hold the FileName of the tile's image entry.
            string[] commParams = (string[])removeButton.CommandParameter;

            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(deliveryConfirmVM.Resources["Delete"], deliveryConfirmVM.Resources["MsgConfirmDelete"], "DELETE"));
            // The unsubscribe runs whether or not the user confirmed.
            MessagingCenter.Subscribe<ConfirmDialog, bool>(App.Current, "IsConfirm", (senderX, arg) =>
            {
                if (arg == true)
                {
                    this.stackDoc.Children.Remove(documentTile);

                    // Takes the first image whose FileName equals commParams[1].
                    ImageDataModel ImageDelete = this.imageStore.ImageList.Where(cl => cl.FileName == commParams[1]).FirstOrDefault();
                    this.imageStore.ImageList.Remove(ImageDelete);
                }

                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(App.Current, "IsConfirm");
            });
        }

        private async void BtnTake_Clicked(object sender, EventArgs e)
        {
            var imageFrame = (Frame)sender;
            // AutomationId must parse as a short, or Parse throws.
            short autoIdInt = short.Parse(imageFrame.AutomationId);
            StackLayout stackLayout = (StackLayout)imageFrame.Content;
            // The frame's StackLayout is expected to hold the image at index 0 and the label at
            // index 1.
            Image imageSignature = (Image)stackLayout.Children[0];
            Label labelSignature = (Label)stackLayout.Children[1];

            await PopupNavigation.Instance.PushAsync(new DriverSignature());
            MessagingCenter.Subscribe<DriverSignature, ImageDataModel>(App.Current, "IsConfirm", (senderX, arg) => {
                MessagingCenter.Unsubscribe<DriverSignature, ImageDataModel>(App.Current, "IsConfirm");
            });
        }
    }
}
