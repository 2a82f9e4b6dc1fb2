/*
 * Collects the driver's signature in a popup and hands it to whoever subscribes to "IsConfirm" on
 * this popup type: a PNG ImageDataModel marked as a signature on save, or null on cancel.
 * Appearing and disappearing send the rotation messages, so the screen may turn only while the pad
 * is open. The pad's blank state drives the save button.
 */
using System;

using NORTALIX.Models;
using NORTALIX.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    /// <summary>
    /// Takes a signature on a pad and sends it as a PNG with "IsConfirm"; cancelling sends null.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverSignature : PopupPage
    {
        public DriverSignature()
        {
            InitializeComponent();
            BindingContext = new BaseViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Signing is easier across the screen, so the activity may turn while the pad is open.
            MessagingCenter.Send(this, "allowLandScapePortrait");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Locks rotation again however the popup goes, since this runs on every removal and
            // not only after a button.
            MessagingCenter.Send(this, "preventLandScape");
        }

        void SignatureChanged(object sender, EventArgs e)
        {
            // Clearing the pad turns saving off again, so a blank pad cannot be saved.
            btnSave.IsEnabled = !signaturePad.IsBlank;
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            var signature = new ImageDataModel
            {
                IsSign = true,
                ImageType = "SIG",
                ContentType = "image/png",
                FileName = "signature.png"
            };
            // The stream is only needed until its bytes are read; FileSize is then the byte count
            // of that PNG.
            using (var image = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Png))
            {
                signature.ImageBytes = HelperFunction.ImageHelper.ReadFully(image);
                signature.FileSize = signature.ImageBytes.Length;
            }
            // Sent before the popup is popped, so subscribers receive the signature while this
            // page is still on the popup stack.
            MessagingCenter.Send(this, "IsConfirm", signature);
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void btnCancel_Clicked(object sender, EventArgs e)
        {
            // The type arguments are written out because a null payload gives nothing to infer
            // them from; subscribers must read null as a cancelled signature.
            MessagingCenter.Send<DriverSignature, ImageDataModel>(this, "IsConfirm", null);
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
