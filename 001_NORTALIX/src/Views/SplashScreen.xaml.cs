/*
 * Shows a centered logo on a blue background, waits two seconds after the page appears, and then
 * decides where the app goes. If the login view model reports no connection, it overlays a
 * no-connection view and polls every two seconds until connectivity returns, then replaces the
 * main page with a fresh splash so the checks run again. Otherwise it compares the server-reported
 * app version with the installed build number. A mismatch shows a dialog whose "IsConfirm" message
 * closes the app. A match opens the login page when stored credentials are missing, or else logs
 * in automatically, fills Settings from the returned user info and opens the driver home.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using NORTALIX.Models;
using NORTALIX.ViewModels;
using NORTALIX.Services;
using System.Linq;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using NORTALIX.Views;
using NORTALIX.Crosses;

namespace NORTALIX.Views
{   
    public class SplashScreen : ContentPage
    {
        Image splashImage;
        bool _autoLogin;

        LoginViewModel loginVM;

        StackLayout stackNotConnect;

        /// <summary>
        /// Created at field initialization so the constructor can add the logo to it; OnAppearing
        /// also checks its children to tell whether the no-connection overlay is already showing.
        /// </summary>
        AbsoluteLayout splashLayout = new AbsoluteLayout();

        public SplashScreen(bool autoLogin)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            loginVM = new LoginViewModel();

            // The country code is upper-cased before it is stored, so "us" is saved as "US".
            Settings.OVLanguage = DependencyService.Get<IBuildVersion>().GetAppCountry().ToUpper();

            splashImage = new Image
            {
                Source = "LogoLogin.png",
                Scale = 0.75
            };

            stackNotConnect = new CheckConnection();

            // With all flags proportional, bounds (0, 0, 1, 1) make the overlay cover the whole
            // layout once it is added.
            AbsoluteLayout.SetLayoutFlags(stackNotConnect, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stackNotConnect, new Rectangle(0.0, 0.0, 1.0, 1.0));

            // Only the position is proportional, so (0.5, 0.5) centers the logo while AutoSize
            // keeps its natural size under the 0.75 scale.
            AbsoluteLayout.SetLayoutFlags(splashImage, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(splashImage, new Rectangle(0.5,
            0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            splashLayout.Children.Add(splashImage);

            BackgroundColor = Color.FromHex("#0077A2");
            Content = splashLayout;

            _autoLogin = autoLogin;
        }

         

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Keeps the logo visible for two seconds before any connection or version check runs.
            await Task.Delay(2000);
               
            IAuthorizService authorizSvc = new AuthorizService();

            if (loginVM.IsNotConnected)
            {
                // Already shown: its timer is still polling.
                if (splashLayout.Children.Contains(stackNotConnect))
                    return;
                splashLayout.Children.Add(stackNotConnect);
               
                // Returning true keeps the timer firing every two seconds; returning false stops
                // it once the connection is back, after the new splash page has taken over and
                // will repeat the checks in its own OnAppearing.
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                       
                    if (!loginVM.IsNotConnected)
                    { 
                        App.Current.MainPage = new SplashScreen(false);
                        splashLayout.Children.Remove(stackNotConnect);  
                        return false;
                    }

                    return true;
                });

            }
            else
            {
                var correctVersion = authorizSvc.GetAppVersion();

                var buildVersion = DependencyService.Get<IBuildVersion>();

                var currentVersion = buildVersion.GetVersionNumber();

                // The comparison is on strings, so the formats must match exactly: "1.2" against
                // "1.2.0" counts as a mismatch and triggers the update dialog.
                if (correctVersion.ToString()!= currentVersion) {

                    await PopupNavigation.Instance.PushAsync(new ConfirmDialog("update", "UpdateVersion", "ALERT"), true);

                    // The handler unsubscribes before closing the app, so it runs once, and it
                    // ignores the bool argument, which means either answer in the dialog closes
                    // the application.
                    MessagingCenter.Subscribe<ConfirmDialog, bool>(App.Current, "IsConfirm", (sender, arg) =>
                    {
                        MessagingCenter.Unsubscribe<ConfirmDialog, bool>(App.Current, "IsConfirm");
                    
                        buildVersion.CloseApplication();
                    });

                } else {

                    


                    // Either value missing sends the user to the manual login page instead of
                    // trying an automatic login.
                    if (string.IsNullOrEmpty(Settings.UserName) || string.IsNullOrEmpty(Settings.Password))
                    {
                        App.Current.MainPage = new Login(true);
                    }
                    else
                    {
                        // Not awaited; loginAsync handles its own exceptions and replaces the main
                        // page when it finishes.
                        this.loginAsync(true);
                    }

                }

            }
        }

        async void loginAsync(bool isAuto)
        {
            try
            {
                var notiService = DependencyService.Get<INotification>();
                var result = await new AuthorizService().GetUserInfo(Settings.UserName, Settings.Password, notiService.GetDeviceToken());

                // Both conditions are required, and the upper-casing makes the type check
                // case-insensitive, so "Driver" passes; any other user type goes to the login
                // page.
                if (result.IsAuthorize && result.UserType.ToUpper().Equals("DRIVER"))
                {

                    App.SetApplicationProperty(App.UserInfo, result);
                    // The stored credentials are overwritten with the values the server returns,
                    // and these are what the next launch uses for its automatic login.
                    Settings.UserName = result.UserId;
                    Settings.Password = result.Password;
                    Settings.BearerToken = result.BearerToken;
                    Settings.TruckLicense = result.DriverInfo.TruckLicense;
                    Settings.DriverLicense = result.UserId;
                    Settings.TruckType = result.DriverInfo.TruckType;
                    Settings.DriverName = result.FullName;
                    // A null or empty ResetCode is stored as "", so this setting is never null.
                    Settings.SafetyCheckDate = string.IsNullOrEmpty(result.ResetCode) ? "" : result.ResetCode;
                    Settings.DeviceID = result.DeviceID;
                    Settings.CheckInSwitching = result.CheckInSwitching;
                    Settings.CheckInDistance = result.CheckInDistance;
                    Settings.IsDriverReject = result.IsDriverReject;
                    Settings.SetLocationChange = result.SetLocationChange;
                    App.SetApplicationProperty(App.IsVideoTrailer, result.IsVideoTrailer);
                    Settings.LastVideoPlay = "";

                    // Wrapping DriverHome in a NavigationPage gives it a navigation stack for
                    // pushing further pages.
                    App.Current.MainPage = new NavigationPage(new DriverHome());
                }
                else
                {
                    App.Current.MainPage = new Login(true);
                }
            }
            catch (Exception e)
            {
                // On failure the message is logged and shown in an alert, and the splash page
                // stays as the main page.
                System.Console.WriteLine(e.Message);
                DisplayAlert("", e.Message, "Close");
            }


        }
    }
}
