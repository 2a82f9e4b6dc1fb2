/*
 * Exercises the Check-in tab's SmartQ and CDAS queues against the seeded Store. Helpers open a
 * list page from DriverHome, read the shipment numbers bound to its to-check-in and in-queue
 * lists, and press a card's button and then the first point of the popup it opens; Row, ButtonIn,
 * Texts, Tap, List and Answer come in through the static using of ShipmentTests. Outcomes are read
 * from ConfirmDialog messages, web page content and the Store's bookings, and each Store access is
 * wrapped in a lock on it.
 */
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using NORTALIX.Models;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;
using static NORTALIX.Tests.ShipmentTests;

namespace NORTALIX.Tests
{
    public class QueueTests
    {
        /// <summary>
        /// Taps SmartQ or CDAS (the frame's name) on the Check-in tab.
        /// </summary>
        static void CheckIn(DriverHome home, string frame)
        {
            // The Check-in tab is chosen first so that the named frame is tapped on the tab that
            // holds it.
            var tab = Phone.Ui(() => home.Children.OfType<MenuCheckIn>().Single());
            Phone.Ui(() => home.CurrentPage = tab);
            Phone.Tap(Phone.Find<Frame>(tab, frame));
        }

        static SmartQShipment SmartQ(Phone phone)
        {
            // Home signs the seeded driver in, starts the app and closes the video trailer before
            // the SmartQ frame is tapped.
            CheckIn(phone.Home(), "OncilckCheckInSmartQ");
            return Phone.WaitFor<SmartQShipment>();
        }

        static ListView ToCheckIn(Page page) => Phone.Find<ListView>(page, "tblQueueShipments");

        static ListView InQueue(Page page) => Phone.Find<ListView>(page, "tblInQueueShipments");

        /// <summary>
        /// Order is kept from ItemsSource, so Equal on this list checks both which shipments are
        /// listed and their order.
        /// </summary>
        static List<string> Listed(ListView list) => Phone.Ui(() => ((IEnumerable<DriverShipmentModel>)list.ItemsSource).Select(s => s.ShipmentNo).ToList());

        static bool Shown(View view) => Phone.Ui(() => view.IsVisible);

        static string Message()
        {
            // The dialog is left open; callers that go on close it with Answer("btnConfirmNo").
            var dialog = Phone.WaitForPopup<ConfirmDialog>();
            return Phone.Ui(() => Phone.Find<Label>(dialog, "lblConfirmMsg").Text);
        }

        /// <summary>
        /// A card's button, then the only point of the popup it opens.
        /// </summary>
        static void CardButton(ListView list, string shipmentNo, string button)
        {
            Phone.Click(ButtonIn(Row(list, shipmentNo), button));
            // Index 0 is taken because the seeded shipments are expected to offer a single point.
            Tap(List(Phone.WaitForPopup<SelectPointPopup>()), 0);
        }

        static float Brightness() => Phone.Ui(() => ActivityHost.Current.Window.Attributes.ScreenBrightness);

        [Fact]
        public void TheSmartQListSplitsShipmentsToCheckInFromThoseInTheQueueAndItsTabsSwitch()
        {
            using (var phone = new Phone())
            {
                var page = SmartQ(phone);
                // From the seed, SH26120002 waits to check in and SH26120003 already has a
                // booking; the to-check-in list shows first and the InQueuewhite tab swaps which
                // list is visible.
                Assert.Equal(new[] { "SH26120002" }, Listed(ToCheckIn(page)));
                Assert.Equal(new[] { "SH26120003" }, Listed(InQueue(page)));
                Assert.Contains("Bang Na Dock 1", Texts(Row(ToCheckIn(page), "SH26120002")));
                Assert.True(Shown(ToCheckIn(page)));
                Assert.False(Shown(InQueue(page)));

                Phone.Tap(Phone.Find<View>(page, "InQueuewhite"));
                Assert.True(Shown(InQueue(page)));
                Assert.False(Shown(ToCheckIn(page)));
            }
        }

        [Fact]
        public void WithNoShipmentOnAChannelOrAtAPlantBothQueuesSayThereIsNone()
        {
            using (var phone = new Phone())
            {
                lock (phone.Store)
                {
                    // Clearing every note's channel and all plants leaves both SmartQ and CDAS
                    // with nothing to list, and each says so in the same message.
                    phone.Store.Shipments.SelectMany(s => s.DeliveryNotes).ToList().ForEach(dn => dn.ChannelId = null);
                    phone.Store.Plants.Clear();
                }
                var home = phone.Home();
                CheckIn(home, "OncilckCheckInSmartQ");
                Assert.Equal("No shipment to check in", Message());
                // The first dialog is closed before the second check-in so that Message reads the
                // CDAS dialog.
                Answer("btnConfirmNo");
                CheckIn(home, "OncilckCheckInCDAS");
                Assert.Equal("No shipment to check in", Message());
            }
        }

        [Fact]
        public void CheckingInOpensTheChannelsBookingPageWhichBooksTheFirstFreeSlot()
        {
            using (var phone = new Phone())
            {
                CardButton(ToCheckIn(SmartQ(phone)), "SH26120002", "Check in to the queue");
                var page = Phone.WaitFor<ViewSmartQ>();
                // The booking page address is the base URL plus SmartQ.html with the shipment and
                // channel joined by a bar, here SH26120002|CH01.
                Assert.Equal(Settings.BaseURL + "SmartQ.html?id=SH26120002|CH01", page.webSmartQLink);
                var web = Phone.Find<WebView>(page, "webView");
                Phone.WaitUntil(() => WebPages.Content(web)?.Text.Contains("Queue booked") == true, "the booking page did not book");
                lock (phone.Store)
                {
                    var booking = phone.Store.FindSmartQBooking("SH26120002", "CH01");
                    // The booking page is expected to have taken 08:00 under reserved number
                    // RSV-0002 for this shipment on CH01.
                    Assert.Equal("08:00", booking.BookingTime);
                    Assert.Equal("RSV-0002", booking.ReservedNo);
                }
            }
        }

        [Fact]
        public void AShipmentWhoseFirstNoteHasNoItemsIsStillListedToCheckIn()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                lock (phone.Store)
                    phone.Store.FindShipment("SH26120002").DeliveryNotes[0].Items.Clear();
                CheckIn(home, "OncilckCheckInSmartQ");
                Assert.Equal(new[] { "SH26120002" }, Listed(ToCheckIn(Phone.WaitFor<SmartQShipment>())));
            }
        }

        [Fact]
        public void AChannelWithNoFreeSlotSaysNoQueueWasFoundAndListsTheShipmentsAgain()
        {
            using (var phone = new Phone())
            {
                lock (phone.Store)
                    phone.Store.FindShipment("SH26120002").DeliveryNotes[0].ChannelId = "CH03";
                var list = SmartQ(phone);
                CardButton(ToCheckIn(list), "SH26120002", "Check in to the queue");
                Assert.Equal("No free queue was found on this channel", Message());
                Phone.WaitUntil(() => Screen.TopPage is SmartQShipment again && again != list, "the list did not come again");
                // The navigation stack holds just DriverHome and the new list, so the old list was
                // replaced rather than pushed over.
                Assert.Equal(new[] { "DriverHome", "SmartQShipment" }, Phone.Ui(() => Application.Current.MainPage.Navigation.NavigationStack.Select(p => p.GetType().Name).ToArray()));
                lock (phone.Store)
                    Assert.Null(phone.Store.FindSmartQBooking("SH26120002", "CH03"));
            }
        }

        [Fact]
        public void TheBookingDetailShowsTheSlotAtFullBrightnessAndLeavingRestoresTheDriversLevel()
        {
            using (var phone = new Phone())
            {
                var list = SmartQ(phone);
                // A brightness of 0.4 stands as the driver's own level, which the detail page must
                // bring back on leaving.
                Phone.Ui(() => ActivityHost.Current.Window.Attributes = new Android.Views.WindowManagerLayoutParams { ScreenBrightness = 0.4f });
                CardButton(InQueue(list), "SH26120003", "View queue");
                var page = Phone.WaitFor<ViewSmartQDetail>();
                // The detail page raises the brightness to the full value 1 while the booking is
                // shown.
                Assert.Equal(1f, Brightness());
                var web = Phone.Find<WebView>(page, "webView");
                Phone.WaitUntil(() => WebPages.Content(web)?.Text.Contains("Time 09:00") == true, "the booking was not shown");

                ActivityHost.Back();
                Phone.WaitFor<SmartQShipment>();
                Assert.Equal(0.4f, Brightness());
            }
        }

        [Fact]
        public void CancellingABookingFreesItsSlotAndACancelTheQueueSystemRefusesKeepsIt()
        {
            using (var phone = new Phone())
            {
                void Cancel(SmartQShipment list)
                {
                    CardButton(InQueue(list), "SH26120003", "Cancel queue");
                    var confirm = Phone.WaitForPopup<SelectSmartQ>();
                    Assert.Equal(new[] { "Cancel queue", "Lat Krabang Dock 2", "10/12/2026", "09:00" }, Texts(confirm));
                    Phone.Click(ButtonIn(confirm, "Confirm"));
                }
                var page = SmartQ(phone);
                lock (phone.Store)
                    phone.Store.FindSmartQBooking("SH26120003", "CH02").ReservedNo = "RSV-0099";
                Cancel(page);
                Assert.Equal("The queue booking could not be cancelled", Message());
                lock (phone.Store)
                    Assert.NotNull(phone.Store.FindSmartQBooking("SH26120003", "CH02"));
                Answer("btnConfirmNo");

                lock (phone.Store)
                    phone.Store.FindSmartQBooking("SH26120003", "CH02").ReservedNo = "RSV-0001";
                Cancel(page);
                Assert.Equal("The queue booking was cancelled", Message());
                lock (phone.Store)
                    Assert.Empty(phone.Store.SmartQBookings);
                Phone.WaitUntil(() => Screen.TopPage is Shipment, "DriverHome did not come back");
            }
        }

        [Fact]
        public void ACdasQueueIsBookedAtThePointsPlantAndCancelled()
        {
            using (var phone = new Phone())
            {
                CheckIn(phone.Home(), "OncilckCheckInCDAS");
                var page = Phone.WaitFor<CDASShipment>();
                Assert.Equal(new[] { "SH26120001" }, Listed(ToCheckIn(page)));
                Assert.Equal(new[] { "SH26120003" }, Listed(InQueue(page)));

                CardButton(ToCheckIn(page), "SH26120001", "Check in to the queue");
                // A CDAS check-in books directly at the point's plant, P100, gets queue P100-002
                // and moves the shipment into the in-queue list of the same page.
                Assert.Equal("The queue was booked", Message());
                lock (phone.Store)
                    Assert.Equal("P100-002", phone.Store.FindCdasBooking("SH26120001", "P100").Queue);
                Assert.Equal(new[] { "SH26120001", "SH26120003" }, Listed(InQueue(page)));
                Answer("btnConfirmNo");

                // Cancelling a CDAS booking opens ConfirmDeleteQueue straight from the card, with
                // no point popup.
                Phone.Click(ButtonIn(Row(InQueue(page), "SH26120001"), "Cancel queue"));
                var confirm = Phone.WaitForPopup<ConfirmDeleteQueue>();
                Assert.Equal(new[] { "Cancel queue", "SH26120001", "P100" }, Texts(confirm));
                Phone.Click(ButtonIn(confirm, "Confirm"));
                Assert.Equal("The queue booking was cancelled", Message());
                lock (phone.Store)
                    Assert.Null(phone.Store.FindCdasBooking("SH26120001", "P100"));
                Assert.Equal(new[] { "SH26120003" }, Listed(InQueue(page)));
            }
        }

        [Fact]
        public void QueueBookingOpensTheSignInPageWithTheDriversState()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                // The toolbar item is activated through IMenuItemController, the same path a tap
                // on it takes.
                Phone.Ui(() => ((IMenuItemController)home.ToolbarItems.Single(t => t.Text == "Queue booking")).Activate());
                Phone.WaitFor<QueueBooking>();
                // "DL10001|Driver" in Base64.
                Assert.Contains("&state=REwxMDAwMXxEcml2ZXI=&", Screen.OpenedUris.Single());
            }
        }
    }
}
