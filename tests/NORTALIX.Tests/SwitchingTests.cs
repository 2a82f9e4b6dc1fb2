/*
 * Tests that drive ship-to switching, point navigation and the route map from DriverHome's
 * toolbar. Home sets the GPS position before bringing up DriverHome, and Toolbar fires a toolbar
 * item by its text. Alternatives goes from the point picker to the switching popup's list. Note
 * reads the single delivery note of SH26120002 from the store under its lock. Tap, List, Rows,
 * Texts, ButtonIn and Answer come from ShipmentTests through the static import.
 */
using System.Globalization;
using System.Linq;
using Android.StandIn;
using NORTALIX.ViewModels;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;
using static NORTALIX.Tests.ShipmentTests;

namespace NORTALIX.Tests
{
    public class SwitchingTests
    {
        /// <summary>
        /// DriverHome with the sign-in's video trailer closed, the driver at 13.70,100.50.
        /// </summary>
        static DriverHome Home(Phone phone)
        {
            // The position is set before Home, so distances and switch records use 13.70, 100.50.
            DeviceInputs.Gps = new Location(13.70, 100.50);
            return phone.Home();
        }

        /// <summary>
        /// Activate runs the item as a tap would. Single throws if no toolbar item, or more than
        /// one, has that text.
        /// </summary>
        static void Toolbar(DriverHome home, string text) => Phone.Ui(() => ((IMenuItemController)home.ToolbarItems.Single(t => t.Text == text)).Activate());

        /// <summary>
        /// The switching entry's only point of the active shipment (SH26120002, to ST103), then
        /// its alternatives.
        /// </summary>
        static ListView Alternatives(DriverHome home)
        {
            Toolbar(home, "Switch ship-to");
            // Row 0 is the only point, so tapping it opens the switching popup for that point.
            Tap(List(Phone.WaitForPopup<SelectPointPopup>()), 0);
            return List(Phone.WaitForPopup<SwitchingPopup>());
        }

        static (string code, string name) Note(Phone phone)
        {
            lock (phone.Store)
            {
                // Single throws unless the shipment has exactly one delivery note.
                var note = phone.Store.FindShipment("SH26120002").DeliveryNotes.Single();
                return (note.ShipToCode, note.ShipToName);
            }
        }

        [Fact]
        public void ANoteSwitchedToAnAlternativeIsStoredOnTheServer()
        {
            using (var phone = new Phone())
            {
                var list = Alternatives(Home(phone));
                // The other ship-tos of SP02, each with its distance in km from the driver.
                Assert.Equal(new[] { "Nonthaburi Home Center", "17.86", "Bang Khae Materials", "10.12" },
                    Rows(list).SelectMany(r => Texts(r)).Where(t => t != "Distance" && t != "km" && !t.Contains("Rd")));

                // Row 1 is the second alternative, Bang Khae Materials.
                Tap(list, 1);
                var page = Phone.WaitFor<Switching>();
                Assert.Contains("Bang Khae Materials", Texts(page));
                Phone.Click(ButtonIn(page, "Confirm"));
                Answer("btnConfirmYes");
                // Waiting for a Shipment page bound to a ShipmentViewModel shows that the flow has
                // returned to DriverHome.
                Phone.WaitUntil(() => Screen.TopPage is Shipment shown && shown.BindingContext is ShipmentViewModel, "DriverHome did not come back");
                Assert.Equal("ST108", Phone.Ui(() => ((ShipmentViewModel)Screen.TopPage.BindingContext).ActiveShipment.DeliveryNotes.Single().ShipToCode));
                lock (phone.Store)
                {
                    Assert.Equal("ST108", Note(phone).code);
                    var record = phone.Store.Switches.Single();
                    // The switch record keeps the delivery number, the old and new ship-to codes,
                    // and the driver's position when the switch was made.
                    Assert.Equal(("DN80000201", "ST103", "ST108", 13.70, 100.50), (record.DeliveryNo, record.FromShipToCode, record.ToShipToCode, record.Latitude, record.Longitude));
                }
            }
        }

        [Fact]
        public void NothingIsSwitchedWithoutAPositionOrWhenTheDriverCancels()
        {
            using (var phone = new Phone())
            {
                var home = Home(phone);
                // The fix is cleared only after DriverHome has loaded. Picking the point then
                // raises the location alert, and the switching popup does not open.
                DeviceInputs.Gps = null;
                Toolbar(home, "Switch ship-to");
                Tap(List(Phone.WaitForPopup<SelectPointPopup>()), 0);
                Assert.Equal("Please allow the app to use your location", Phone.WaitForAlert().Message);
                Assert.False(Phone.Ui(() => Screen.Top is SwitchingPopup));

                DeviceInputs.Gps = new Location(13.70, 100.50);
                Tap(Alternatives(home), 0);
                var page = Phone.WaitFor<Switching>();
                Phone.Click(ButtonIn(page, "Confirm"));
                // Answering no closes the dialog but leaves the Switching page on top.
                Answer("btnConfirmNo");
                Phone.WaitUntil(() => !(Screen.Top is ConfirmDialog), "the dialog did not close");
                Assert.Same(page, Phone.Ui(() => Screen.TopPage));

                // The phone has lost its fix by the time the driver confirms.
                DeviceInputs.Gps = null;
                // Old alerts are cleared, so the WaitForAlert that follows can only see an alert
                // raised by this Confirm click.
                Phone.Ui(() => Screen.Alerts.Clear());
                Phone.Click(ButtonIn(page, "Confirm"));
                Assert.Equal("Please allow the app to use your location", Phone.WaitForAlert().Message);
                Assert.False(Phone.Ui(() => Screen.Top is ConfirmDialog));
                // Neither the cancel nor the lost fix changed the note.
                Assert.Equal(("ST103", "Thonburi Builder Mart"), Note(phone));
            }
        }

        [Fact]
        public void ATypedShipToCodeIsSwitchedToWithTheNameTheServerKnows()
        {
            using (var phone = new Phone())
            {
                Alternatives(Home(phone));
                // The "Other location" button on the switching popup opens a popup where a code
                // can be typed.
                Phone.Click(ButtonIn(Phone.Ui(() => Screen.Top), "Other location"));
                var input = Phone.WaitForPopup<InputPopup>();
                Phone.Ui(() => Phone.Find<Entry>(input, "txtShipToCode").Text = "ST101");
                Phone.Click(Phone.Find<Button>(input, "btnConfirm"));
                var page = Phone.WaitFor<Switching>();
                Assert.Contains("ST101", Texts(page));
                Phone.Click(ButtonIn(page, "Confirm"));
                Answer("btnConfirmYes");
                // Only the code was typed, so the name the note gets comes from the server's data
                // for ST101.
                Phone.WaitUntil(() => Note(phone) == ("ST101", "Central Ladprao Store"), "the note was not switched to ST101");
            }
        }

        [Fact]
        public void ANavigatedPointOpensInTheBrowserWithADotInItsCoordinates()
        {
            using (var phone = new Phone())
            {
                var home = Home(phone);
                // The current culture is saved so that the finally block can restore it.
                var culture = Phone.Ui(() => CultureInfo.CurrentCulture);
                try
                {
                    // de-DE formats decimals with a comma, which is the case the expected URI
                    // guards against.
                    Phone.Ui(() => CultureInfo.CurrentCulture = new CultureInfo("de-DE"));
                    Toolbar(home, "Navigate");
                    var points = List(Phone.WaitForPopup<SelectPointPopup>());
                    // The row is found by its text rather than by a fixed index.
                    Tap(points, Rows(points).FindIndex(r => Texts(r).Contains("Bang Khae Materials")));
                }
                finally
                {
                    Phone.Ui(() => CultureInfo.CurrentCulture = culture);
                }
                // The expected URI has dot-separated coordinates even though the culture was de-DE
                // when the point was picked.
                Phone.WaitUntil(() => Screen.OpenedUris.Contains("https://www.google.com/maps/search/?api=1&query=13.711,100.407"), "the map was not opened");
                // A top-page parent other than the old home shows that a new DriverHome was
                // created after the popups closed.
                Phone.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0 && Screen.TopPage is Shipment && Screen.TopPage.Parent != home, "a fresh DriverHome did not come");
            }
        }

        [Fact]
        public void TheRouteMapShowsTheOriginBeforeTransitAndTheShipToAfter()
        {
            // Each case gives the shipment status, the expected pin label and the expected pin
            // latitude.
            foreach (var (status, pin, latitude) in new[] { ("CONFIRM", "Bang Na Warehouse", 13.667), ("INTRANSIT", "Thonburi Builder Mart", 13.762) })
            {
                using (var phone = new Phone())
                {
                    // The status is changed before DriverHome loads, so the route map reads it on
                    // opening.
                    lock (phone.Store)
                        phone.Store.FindShipment("SH26120002").ShipmentStatus = status;
                    Toolbar(Home(phone), "Route map");
                    var map = Phone.Find<Map>(Phone.WaitFor<RouteNavigator>(), "MainMap");
                    Assert.Equal((pin, latitude), Phone.Ui(() => (map.Pins.Single().Label, map.Pins.Single().Position.Latitude)));
                    // The visible region is centred on the pin's latitude with a 5 km radius.
                    Assert.Equal((latitude, 5.0), Phone.Ui(() => (map.VisibleRegion.Center.Latitude, map.VisibleRegion.Radius.Kilometers)));
                }
            }
        }
    }
}
