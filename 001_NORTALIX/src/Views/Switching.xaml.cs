/*
 * Lets a driver confirm switching a shipment's delivery. The confirm handler first makes sure
 * location permission is granted and a last known position exists. It then asks for confirmation
 * through a popup. On a positive answer it sends the delivery note and the coordinates to the
 * switching service, and rebuilds the driver home behind a waiting indicator.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using NORTALIX.Services;
using NORTALIX.Models;
using NORTALIX.ViewModels;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;


namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Switching : ContentPage
    {
        ISwitchingService switchingSvc;
        SwitchingViewModel SwitchingVM;


        public Switching(DriverShipmentModel shipment)
        {
            InitializeComponent();
            switchingSvc = new SwitchingService();
            SwitchingVM = new SwitchingViewModel(shipment);
            BindingContext = SwitchingVM;

        }

        [Obsolete]
        async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            // Permission is requested only when the check fails, and a refusal ends the handler
            // with a warning.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
                status = results[Permission.Location];

                if (status != PermissionStatus.Granted)
                {
                    await DisplayAlert(SwitchingVM.Resources["Warning"], SwitchingVM.Resources["AllowPosition"], SwitchingVM.Resources["Ok"]);
                    return;
                }
            }

            // The last known location can be null when no cached position exists; that case aborts
            // with the same warning as a refused permission.
            var location = await Geolocation.GetLastKnownLocationAsync();
            if (location == null)
            {
                await DisplayAlert(SwitchingVM.Resources["Warning"], SwitchingVM.Resources["AllowPosition"], SwitchingVM.Resources["Ok"]);
                return;
            }
            await PopupNavigation.Instance.PushAsync(new ConfirmDialog(SwitchingVM.Resources["Warning"], SwitchingVM.Resources["SwischingShipto"], "CONFIRM"), true);
            // The location captured here is the one sent, not a fresh reading taken at
            // confirmation time.
            MessagingCenter.Subscribe<ConfirmDialog, bool>(App.Current, "IsConfirm", async (sender, arg) =>
            {
                if (arg)
                {
                    // The switch is saved before DriverHome loads the shipments again.
                    await switchingSvc.UpdateDeliverySwitching(SwitchingVM.DeliveryNote, location.Latitude, location.Longitude);
                    // The page change and popups are dispatched to the main thread because they
                    // touch the UI after an awaited service call.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), true);

                        App.Current.MainPage = new NavigationPage(new DriverHome());

                        await PopupNavigation.Instance.PopAsync(true);
                    });
                }

                // Unsubscribing after both answers means a later ConfirmDialog elsewhere in the
                // app cannot trigger this switch again.
                MessagingCenter.Unsubscribe<ConfirmDialog, bool>(App.Current, "IsConfirm");
            });
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PopAsync(true);
            // Returning true stops the platform from handling back itself, since the page has
            // already been popped manually.
            return true;
        }

    }
}
