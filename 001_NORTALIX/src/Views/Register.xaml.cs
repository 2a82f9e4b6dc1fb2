/*
 * Binds the page to a RegisterViewModel and lets the user attach a photo from the camera or the
 * gallery. A tap shows an action sheet, and the chosen option initializes the media plugin, checks
 * that the action is supported, then captures or picks a file. A returned file hides the
 * take-picture prompt and is shown in imageCamera. A switch shows or hides the camera section.
 */
using NORTALIX.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register : ContentPage
    {
        RegisterViewModel registerVM = new RegisterViewModel();
        int rowIdx, colIdx;
        public Register()
        {
            InitializeComponent();
            BindingContext = registerVM;
        }

        private async void stckInsertTakePictureOutline_Tapped(object sender, EventArgs e)
        {
            var options = new string[] { "Take picture", "Gallery" };
            // The result is the tapped button's text, so Cancel or any other value falls to the
            // default case and leaves file null.
            var result = await DisplayActionSheet(null, "Cancel", null, options);
            MediaFile file = null;
            switch (result)
            {
                case "Take picture":
                    // Initialize is awaited before the support flags are read.
                    await CrossMedia.Current.Initialize();
                    if (!CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await DisplayAlert("No camera avaialble", "No accessible camera found", "OK");
                        return;
                    }

                    file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "Sample",
                        Name = "test.jpg"
                    });
                    break;
                case "Gallery":
                    await CrossMedia.Current.Initialize();
                    if (!CrossMedia.Current.IsPickPhotoSupported)
                    {
                        await DisplayAlert("Sorry", "Accessing to the gallery is not allowed.", "OK");
                        return;
                    }
                    file = await CrossMedia.Current.PickPhotoAsync();
                    break;
                default:
                    break;
            }
            // A cancelled capture or pick yields null, which leaves the prompt visible.
            if (file == null)
                return;
            stckTakePic.IsVisible = false;
            imageCamera.Aspect = Aspect.AspectFill;
            stckTakePic.IsVisible = false;
            // The factory runs when the image source asks for the stream, not at this point.
            imageCamera.Source = ImageSource.FromStream(() =>
            {
                var stream = file.GetStream();
                file.Dispose();
                return stream;
            });
        }

        private void swtCerificate_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value == true)
            {
                stkCamera.IsVisible = true;
            }
            else
            {
                stkCamera.IsVisible = false;
            }
        }
    }
}
