/*
 * Shows the ship-to photos as 60-by-60 thumbnails above a signature pad. Saving sends the PNG
 * signature as Base64 text with "Signature" and then closes. The save button follows the pad's
 * blank state.
 */
using System;
using System.Collections.Generic;
using System.IO;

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
    /// The receiver signs for the goods under the photos taken at the ship-to. Confirm sends the
    /// signature (a PNG as Base64 text) with "Signature"; Cancel sends nothing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePhoto : PopupPage
    {
        public SignaturePhoto(List<ImageDataModel> photos)
        {
            InitializeComponent();
            BindingContext = new BaseViewModel();
            foreach (var photo in photos)
            {
                // The array is read now, so each thumbnail keeps these bytes even if the model's
                // ImageBytes is replaced later. FromStream calls the lambda whenever the image
                // loads, and each call wraps the array in a new MemoryStream.
                var bytes = photo.ImageBytes;
                stackPhotos.Children.Add(new Image { HeightRequest = 60, WidthRequest = 60, Source = ImageSource.FromStream(() => new MemoryStream(bytes)) });
            }
        }

        void SignatureChanged(object sender, EventArgs e)
        {
            btnSave.IsEnabled = !signaturePad.IsBlank;
        }

        async void btnSave_Clicked(object sender, EventArgs e)
        {
            // Base64 text, unlike DriverSignature, which sends the raw bytes inside an
            // ImageDataModel.
            using (var image = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Png))
                MessagingCenter.Send(this, "Signature", Convert.ToBase64String(HelperFunction.ImageHelper.ReadFully(image)));
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        async void btnCancel_Clicked(object sender, EventArgs e)
        {
            // Closes without sending anything, so a subscriber waiting on "Signature" gets no
            // reply for a cancel.
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
