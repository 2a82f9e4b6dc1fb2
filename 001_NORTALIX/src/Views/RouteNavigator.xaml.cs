using NORTALIX.Models;
using NORTALIX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RouteNavigator : ContentPage
    {
        RouteNavigatorViewModel routeVM;
        public RouteNavigator(CheckedPointModel checkedPoint)
        {
            InitializeComponent();
            routeVM = new RouteNavigatorViewModel(checkedPoint);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = routeVM;
            // The map is centred on the check-in position with a 5 km radius each time the page
            // appears.
            MainMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                    new Position(routeVM.CheckPoint.CheckinLatitude, routeVM.CheckPoint.CheckinLongitude),
                    Distance.FromKilometers(5)));
            // We create a pin with all the information about the place to show it on the map.
            Pin pin = new Pin();
            pin.Position = new Position(routeVM.CheckPoint.CheckinLatitude, routeVM.CheckPoint.CheckinLongitude);
            pin.Label = routeVM.CheckPoint.LocationName;
            pin.Clicked += Pin_Clicked;
            // Finally we add the pin to the map.
            MainMap.Pins.Add(pin);
        }

        private void Pin_Clicked(object sender, System.EventArgs e)
        {
        }

        protected override bool OnBackButtonPressed()
        {
            // The page is popped here and the back press is consumed, so it pops only once.
            Navigation.PopAsync();
            return true;
        }
    }
}
