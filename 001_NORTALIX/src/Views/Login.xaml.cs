/*
 * Runs the driver login screen. The constructor selects the English or second-language look from
 * Settings and binds a LoginViewModel, and OnSizeAllocated keeps the layout matched to the page's
 * shape. On login the page checks the network, asks AuthorizService for the user, and only an
 * authorized user whose type is "DRIVER" has the reply copied into Settings and app properties
 * before the main page becomes DriverHome. Each language switch writes Settings.Language and then
 * replaces the view model, so btnLogin_Clicked reads its error text from the current instance.
 */
using NORTALIX.Crosses;
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// The last allocated size. Both start at 0, so the first real allocation always passes the
        /// change check in OnSizeAllocated.
        /// </summary>
        private double width = 0;
        private double height = 0;
        private bool _autoLogin = false;
        private LoginViewModel loginVM;

        public Login(bool autoLogin)
        {
            InitializeComponent();
            _autoLogin = autoLogin;
            loginVM = new LoginViewModel();

            // The second language button shows the code stored in Settings.OVLanguage.
            lblOV.Text = Settings.OVLanguage;

            // An empty or "EN" setting gives English. Any other value selects the second language,
            // whose code comes from Settings.OVLanguage and not from Settings.Language.
            if ((Settings.Language == "EN" || string.IsNullOrEmpty(Settings.Language)))
            {
                EN_Language();
            }
            else
            {
                OV_Language(Settings.OVLanguage);
            }

            BackgroundColor = Color.White;
            // Both language methods have already replaced loginVM and bound it through
            // switchLanguage, so this binds that same instance again.
            this.BindingContext = loginVM;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //must be called

            // Orientation is only recomputed when the size really changes. For example 800×400 is
            // wider than tall and gives Horizontal, while a square size falls through to Vertical.
            if (this.width != width || this.height != height)
            {
                this.width = width;
                this.height = height;
                if (width > height)
                {
                    stckLogin.Orientation = StackOrientation.Horizontal;
                }
                else
                {
                    stckLogin.Orientation = StackOrientation.Vertical;
                }
            }
            // These sizes are applied on every allocation, even when the size has not changed.
            imageLogin.HeightRequest = height;
            imageLogin.WidthRequest = width;
            boxviewTop.HeightRequest = height / 3;
        }

        private async void btnLogin_Clicked(object sender, EventArgs e)
        {
            var current = Connectivity.NetworkAccess;
            // Removing the handler before adding it keeps repeated taps from attaching it more
            // than once.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // A WiFi profile is enough to go on, even when NetworkAccess does not report Internet.
            if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi) || current == NetworkAccess.Internet)
            {
                try
                {
                    var deviceToken = DependencyService.Get<INotification>().GetDeviceToken();
                    IAuthorizService reqAPI = new AuthorizService();
                    UserLoginModel modelUser = await reqAPI.GetUserInfo(txtUserName.Text, txtPassword.Text, deviceToken);
                    // Leading spaces are trimmed and the value is upper-cased before the compare,
                    // so " driver" matches "DRIVER". Trailing spaces would still fail the match.
                    modelUser.UserType = modelUser.UserType.TrimStart();

                    // An authorized user of any other type sees the same Incorrect message as a
                    // failed login.
                    if (modelUser.IsAuthorize == true && modelUser.UserType.ToUpper().Equals("DRIVER"))
                    {
                        App.SetApplicationProperty(App.UserInfo, modelUser);
                        Settings.UserName = modelUser.UserId;
                        Settings.Password = txtPassword.Text;
                        Settings.BearerToken = modelUser.BearerToken;
                        Settings.TruckLicense = modelUser.DriverInfo.TruckLicense;
                        Settings.TruckType = modelUser.DriverInfo.TruckType;
                        // A null or empty reset code is stored as an empty string.
                        Settings.SafetyCheckDate = string.IsNullOrEmpty(modelUser.ResetCode) ? "" : modelUser.ResetCode;
                        Settings.DriverLicense = modelUser.UserId;
                        Settings.DriverName = modelUser.FullName;
                        Settings.DeviceID = modelUser.DeviceID;
                        Settings.CheckInSwitching = modelUser.CheckInSwitching;
                        Settings.CheckInDistance = modelUser.CheckInDistance;
                        Settings.IsDriverReject = modelUser.IsDriverReject;
                        Settings.SetLocationChange = modelUser.SetLocationChange;
                        App.SetApplicationProperty(App.IsVideoTrailer, modelUser.IsVideoTrailer);

                        Settings.LastVideoPlay = "";
                        // The waiting popup sits on the popup stack rather than the page stack, so
                        // it survives the MainPage swap and is popped afterwards.
                        await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), true);
                        Application.Current.MainPage = new NavigationPage(new DriverHome());
                        await PopupNavigation.Instance.PopAsync(true);
                    }
                    else
                    {
                        lblError.Text = loginVM.Resources["Incorrect"];
                    }
                }
                catch (Exception)
                {
                    lblError.Text = "Username or password not incorrect!";
                }
            }
            else
            {
                // With no usable connection the page sends no request and only shows the warning
                // popup.
                await PopupNavigation.Instance.PushAsync(new WarningInternet(), true);
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
        }

        private void tabENLabel_Tapped(object sender, EventArgs e)
        {
            EN_Language();
        }

        private void tabIDLabel_Tapped(object sender, EventArgs e)
        {
            OV_Language(Settings.OVLanguage);
        }

        private void EN_Language()
        {
            lblEN.TextColor = Color.White;
            lblENFrame.BackgroundColor = Color.LightGray;
            lblOV.TextColor = Color.Black;
            lblOVFrame.BackgroundColor = Color.Transparent;
            switchLanguage("EN");
            lblError.Text = "";
        }

        private void OV_Language(string langCode)
        {
            lblOV.TextColor = Color.White;
            lblOVFrame.BackgroundColor = Color.LightGray;
            lblEN.TextColor = Color.Black;
            lblENFrame.BackgroundColor = Color.Transparent;
            switchLanguage(langCode);
            lblError.Text = "";
        }

        /// <summary>
        /// The setting is written before the new view model is built and bound. The page's
        /// bindings, and the Resources lookups in btnLogin_Clicked, then use the instance created
        /// for the current language.
        /// </summary>
        private void switchLanguage(string langCode)
        {
            Settings.Language = langCode;
            loginVM = new LoginViewModel();
            this.BindingContext = loginVM;
        }

        private void lblForgotPassword_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Detaches the focus and connectivity handlers when the page leaves the screen.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            txtUserName.Focused -= InputFocused;
            txtPassword.Focused -= InputFocused;
            txtUserName.Unfocused -= InputUnfocused;
            txtPassword.Unfocused -= InputUnfocused;
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }

        void InputFocused(object sender, EventArgs args)
        {
            // Moves the whole content up 165 units and keeps its size; InputUnfocused moves it
            // back to y 0.
            Content.LayoutTo(new Rectangle(
                0,
                -165,
                Content.Bounds.Width,
                Content.Bounds.Height));
        }

        void InputUnfocused(object sender, EventArgs args)
        {
            Content.LayoutTo(new Rectangle(
                0,
                0,
                Content.Bounds.Width,
                Content.Bounds.Height));
        }

        private void lblRegister_Tapped(object sender, EventArgs e)
        {
            // The registration page opens modally, and the push is not awaited.
            this.Navigation.PushModalAsync(new DriverRegister());
        }

        /// <summary>
        /// Does the same as tabIDLabel_Tapped.
        /// </summary>
        private void tabOVLabel_Tapped(object sender, EventArgs e)
        {
            OV_Language(Settings.OVLanguage);
        }
    }
}
