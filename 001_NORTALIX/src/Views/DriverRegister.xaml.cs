/*
 * Shows a driver's profile page. The constructor creates the view model, turns its stored picture
 * and signature bytes into images or falls back to placeholder images, and then binds the page to
 * that view model. The update button opens the registration page on top of this one.
 */
using NORTALIX.Models;
using NORTALIX.Services;
using Plugin.Media.Abstractions;
using SignaturePad.Forms;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverRegister : ContentPage
    {
        ViewModels.DriverRegisterViewModel driverRegisterVM;
        UserLoginModel userLogin;

        byte[] picByte, sigByte = null;

        MediaFile file;
        Stream streamView, streamUpdate, streamSig;
        public DriverRegister()
        {
            InitializeComponent();

            driverRegisterVM = new ViewModels.DriverRegisterViewModel();
            // A picture is shown only when the bytes are non-null and non-empty; both null and
            // zero-length fall back to person.png on the view and update images.
            if (driverRegisterVM.UserInfo.Picture != null)
            {
                if(driverRegisterVM.UserInfo.Picture.Length > 0)
                {
                    streamView = new MemoryStream(driverRegisterVM.UserInfo.Picture);
                    streamUpdate = new MemoryStream(driverRegisterVM.UserInfo.Picture);
                    // The factory lambda makes a new MemoryStream on every call, so each image
                    // load reads from the start of the byte array instead of from a stream that
                    // has already been read.
                    imageProfileView.Source = ImageSource.FromStream(() => new MemoryStream(driverRegisterVM.UserInfo.Picture));
                    imageProfileUpdate.Source = ImageSource.FromStream(() => new MemoryStream(driverRegisterVM.UserInfo.Picture));
                }
                else
                {
                    imageProfileView.Source = "person.png";
                    imageProfileUpdate.Source = "person.png";
                }                
            }
            else
            {
                imageProfileView.Source = "person.png";
                imageProfileUpdate.Source = "person.png";
            }

            if (driverRegisterVM.UserInfo.Signature != null)
            {
                // A non-empty signature sets only imageSig and gives it a fixed height of 150; the
                // two placeholder branches set imageSig and imageSigUpdate.
                if (driverRegisterVM.UserInfo.Signature.Length > 0)
                {
                    streamSig = new MemoryStream(driverRegisterVM.UserInfo.Signature);
                    imageSig.Source = ImageSource.FromStream(() => new MemoryStream(driverRegisterVM.UserInfo.Signature));
                    imageSig.HeightRequest = 150;
                }
                else
                {
                    imageSig.Source = "contract.png";
                    imageSigUpdate.Source = "contract.png";
                }                
            }
            else
            {
                imageSig.Source = "contract.png";
                imageSigUpdate.Source = "contract.png";
            }
                  
            // Bindings declared in XAML resolve against the view model from this point.
            BindingContext = driverRegisterVM;
        }

        /// <summary>
        /// Register is pushed modally, so this page stays on the stack underneath it. Closing that
        /// page returns here without rerunning the constructor, so the images still show the values
        /// loaded when this page was built.
        /// </summary>
        private void btnUpdateProfile_Clicked(object sender, System.EventArgs e)
        {
            // Registering goes on in the register page.
            this.Navigation.PushModalAsync(new Register());
        }
    }
}
