/*
 * Tests the Delivery tab and its shipment flows: how the active and queued shipments show with
 * their totals, opening a queued shipment's notes, accepting through the safety checklist,
 * rejecting, accepting again, and the E-Shipment web page. The internal helpers read and press
 * views through Elements.Walk on the UI thread and are shared with the other test classes through
 * using static. Tests that change the store's data do so under its lock before calling Start, so
 * the app loads the changed data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using NORTALIX.Models;
using NORTALIX.ViewModels;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace NORTALIX.Tests
{
    public class ShipmentTests
    {
        /// <summary>
        /// Returns the first ListView in the element's tree in walk order; First throws if there is
        /// none.
        /// </summary>
        internal static ListView List(Element page) => Phone.Ui(() => Elements.Walk(page).OfType<ListView>().First());

        /// <summary>
        /// Collects label texts under the root in walk order, skipping null texts, so tests can
        /// compare them by position.
        /// </summary>
        internal static List<string> Texts(Element root) => Phone.Ui(() => Elements.Walk(root).OfType<Label>().Select(l => l.Text).Where(t => t != null).ToList());

        /// <summary>
        /// Returns the first Button under the root whose text matches exactly; First throws when
        /// none does.
        /// </summary>
        internal static Button ButtonIn(Element root, string text) => Phone.Ui(() => Elements.Walk(root).OfType<Button>().First(b => b.Text == text));

        /// <summary>
        /// The view of the list's row that shows the text.
        /// </summary>
        internal static View Row(ListView list, string text) => Phone.Ui(() => Rows(list).First(v => Elements.Walk(v).OfType<Label>().Any(l => l.Text == text)));

        /// <summary>
        /// Reads the list's templated cells through ITemplatedItemsView, so every row must be a
        /// ViewCell or Cast throws. The result is a snapshot list of the cells' views.
        /// </summary>
        internal static List<View> Rows(ListView list) => Phone.Ui(() => ((ITemplatedItemsView<Cell>)list).TemplatedItems.Cast<ViewCell>().Select(c => c.View).ToList());

        /// <summary>
        /// From the Delivery tab, the queued shipment's detail button.
        /// </summary>
        static DeliveryNote OpenQueued(string shipmentNo)
        {
            // Waits for the Shipment tab, finds the row showing the shipment number, presses its
            // Details button, then waits for the DeliveryNote page.
            var tab = Phone.WaitFor<Shipment>();
            Phone.Click(ButtonIn(Row(List(tab), shipmentNo), "Details"));
            return Phone.WaitFor<DeliveryNote>();
        }

        /// <summary>
        /// A shipment page of the mode over the driver's on-hand shipments, pushed over DriverHome.
        /// </summary>
        static Shipment Push(DriverHome home, string mode)
        {
            // Builds the page over the same OnHandShipments that DriverHome's first child is bound
            // to, with an empty third argument, and pushes it. Waiting for TopPage and then
            // WaitIdle lets the page finish appearing before the test reads it.
            var page = Phone.Ui(() => new Shipment(((ShipmentViewModel)home.Children[0].BindingContext).OnHandShipments, mode, ""));
            Phone.Ui(() => home.Navigation.PushAsync(page));
            Phone.WaitUntil(() => Screen.TopPage == page, "the shipment page did not come");
            UiThread.WaitIdle();
            return page;
        }

        /// <summary>
        /// Raises the list's row tap for that index with its templated cell, as a finger on the row
        /// would.
        /// </summary>
        internal static void Tap(ListView list, int row) => Phone.Ui(() => list.NotifyRowTapped(row, ((ITemplatedItemsView<Cell>)list).TemplatedItems[row]));

        /// <summary>
        /// Presses the named button on the next ConfirmDialog popup; these tests use btnConfirmYes
        /// and btnConfirmNo.
        /// </summary>
        internal static void Answer(string button)
        {
            Phone.Click(Phone.Find<Button>(Phone.WaitForPopup<ConfirmDialog>(), button));
        }

        /// <summary>
        /// The list header is the active shipment's card and ItemsSource is the queue, so
        /// SH26120002 appears in the card and not in the queue.
        /// </summary>
        [Fact]
        public void TheDeliveryTabShowsTheActiveShipmentInItsCardAndQueuesTheRestWithTheirTotals()
        {
            using (new Phone().SignedIn().Start())
            {
                var list = List(Phone.WaitFor<Shipment>());
                var card = Texts(Phone.Ui(() => (View)list.Header));
                Assert.Equal(new[] { "Active shipment", "SH26120002", "Confirm" }, card.Take(3));
                Assert.Equal(new[] { "SH26120001", "SH26120003", "SH26120004" },
                    Phone.Ui(() => ((IEnumerable<DriverShipmentModel>)list.ItemsSource).Select(s => s.ShipmentNo).ToList()));

                // Two notes from one shipping point to two ship-tos, 12,500 + 4,850 kg.
                var assigned = Texts(Row(list, "SH26120001"));
                // Texts come in walk order: number and status, then origin and destination counts.
                // Indexes 8 to 10 are skipped, and from 11 on come the notes and the weight.
                Assert.Equal(new[] { "SH26120001", "Assigned", "Origin", "1", "point(s)", "Destination", "2", "point(s)" }, assigned.Take(8));
                // 17.35 is 17,350 kg divided by 1,000, the weight shown in tonnes.
                Assert.Equal(new[] { "Delivery notes", "2", "note(s)", "Weight (t)", "17.35", "BAG" }, assigned.Skip(11).Take(6));
                Assert.Contains("In transit", Texts(Row(list, "SH26120004")));
            }
        }

        /// <summary>
        /// Clears the first note's items in the store before Start, so the tab loads a shipment
        /// whose first note is empty; its row must still show the Delivery notes line.
        /// </summary>
        [Fact]
        public void AShipmentWhoseFirstNoteHasNoItemsStillShowsOnTheDeliveryTab()
        {
            using (var phone = new Phone().SignedIn())
            {
                lock (phone.Store)
                    phone.Store.FindShipment("SH26120001").DeliveryNotes[0].Items.Clear();
                phone.Start();
                Assert.Contains("Delivery notes", Texts(Row(List(Phone.WaitFor<Shipment>()), "SH26120001")));
            }
        }

        /// <summary>
        /// A CONFIRM page pushed over DriverHome lists only SH26120001, both before and after the
        /// App sends OnRefreshShipment.
        /// </summary>
        [Fact]
        public void AReloadOfTheConfirmListKeepsOnlyTheAssignedShipments()
        {
            using (var phone = new Phone())
            {
                var page = Push(phone.Home(), "CONFIRM");
                List<string> Queued() => Phone.Ui(() => ((IEnumerable<DriverShipmentModel>)List(page).ItemsSource).Select(s => s.ShipmentNo).ToList());
                Assert.Equal(new[] { "SH26120001" }, Queued());
                Phone.Ui(() => MessagingCenter.Send((App)Application.Current, "OnRefreshShipment"));
                Assert.Equal(new[] { "SH26120001" }, Queued());
            }
        }

        /// <summary>
        /// Two shipment pages are pushed; one Back through ActivityHost must pop only the top one,
        /// leaving the first pushed page on top once the UI settles.
        /// </summary>
        [Fact]
        public void BackOnAShipmentPageShowsThePageUnderIt()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                var under = Push(home, "");
                Push(home, "");
                ActivityHost.Back();
                UiThread.WaitIdle();
                Assert.Same(under, Phone.Ui(() => Screen.TopPage));
            }
        }

        /// <summary>
        /// The page is created inside the UI call and held only by a WeakReference. It must be gone
        /// after collection, so its reload subscription must not keep it reachable.
        /// </summary>
        [Fact]
        public void AShipmentPageLeftBehindIsFreedDespiteItsReloadSubscription()
        {
            using (var phone = new Phone())
            {
                var home = phone.Home();
                var page = Phone.Ui(() => new WeakReference(new Shipment(((ShipmentViewModel)home.Children[0].BindingContext).OnHandShipments, "", "")));
                // Collect, then WaitForPendingFinalizers, then Collect again, so objects freed by
                // finalizers get a second pass before IsAlive is read.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                Assert.False(page.IsAlive);
            }
        }

        /// <summary>
        /// Opens SH26120001's notes and shows, then hides, the first note's items by tapping row 0
        /// twice.
        /// </summary>
        [Fact]
        public void AQueuedShipmentOpensItsDeliveryNotesAndTappingANoteShowsAndHidesItsItems()
        {
            using (new Phone().SignedIn().Start())
            {
                var page = OpenQueued("SH26120001");
                var notes = List(page);
                Assert.Equal(new[] { "DN80000101", "DN80000102" }, Phone.Ui(() => ((IEnumerable<DeliveryNoteModel>)notes.ItemsSource).Select(n => n.DeliveryNo).ToList()));

                // True only when the inner item list's parent is visible and the row has an
                // arrow_up.png image. A null Source counts as no match, and a source of another
                // type would throw at the cast.
                bool Shown() => Phone.Ui(() =>
                {
                    var row = Row(notes, "DN80000101");
                    var items = Elements.Walk(row).OfType<ListView>().Single();
                    return ((VisualElement)items.Parent).IsVisible && Elements.Walk(row).OfType<Image>().Any(i => ((FileImageSource)i.Source)?.File == "arrow_up.png");
                });
                Assert.False(Shown());
                Tap(notes, 0);
                Assert.True(Shown());
                var items = Phone.Ui(() => Elements.Walk(Row(notes, "DN80000101")).OfType<ListView>().Single());
                // The first item row gives item number, description, quantity and unit in walk
                // order.
                Assert.Equal(new[] { "000010", "Portland cement 50 kg bag", "200", "BAG" }, Texts(Rows(items)[0]));
                Tap(notes, 0);
                Assert.False(Shown());
            }
        }

        /// <summary>
        /// Accepts SH26120001 through the safety page. Select all and its yes show the checklist
        /// again with every item ticked, then confirm and its yes save it. The shipment and every
        /// note become CONFIRM, and one checklist with SF01 to SF05 ticked is stored.
        /// </summary>
        [Fact]
        public void AcceptingWithTheWholeChecklistTickedSavesItAndConfirmsTheShipment()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                var home = Phone.WaitFor<Shipment>();
                Phone.Click(Phone.Find<Button>(OpenQueued("SH26120001"), "btnAccept"));
                var safety = Phone.WaitFor<Safety>();

                // Select all asks first, then shows the checklist again with every item ticked.
                Phone.Tap(Phone.Ui(() => Elements.Walk(safety).OfType<Label>().First(l => l.Text == "Select all")));
                Answer("btnConfirmYes");
                // Another Safety instance on top shows the checklist came again, and the old
                // reference is then replaced.
                Phone.WaitUntil(() => Screen.TopPage is Safety s && s != safety, "the checklist did not come again");
                safety = Phone.WaitFor<Safety>();
                Assert.All(Phone.Ui(() => ((SafetyViewModel)safety.BindingContext).CheckList), item => Assert.True(item.IsChecked));

                Phone.Click(Phone.Find<Button>(safety, "btnConfirm"));
                Answer("btnConfirmYes");
                // The Shipment tab must be a new instance, not the one seen at the start, which
                // shows that DriverHome came back rebuilt.
                Phone.WaitUntil(() => Screen.TopPage is Shipment s && s != home, "DriverHome did not come back");
                lock (phone.Store)
                {
                    Assert.Equal("CONFIRM", phone.Store.FindShipment("SH26120001").ShipmentStatus);
                    Assert.All(phone.Store.FindShipment("SH26120001").DeliveryNotes, dn => Assert.Equal("CONFIRM", dn.DeliveryStatus));
                    var saved = Assert.Single(phone.Store.Checklists);
                    Assert.Equal("SH26120001", saved.ShipmentNo);
                    Assert.Equal(new[] { "SF01", "SF02", "SF03", "SF04", "SF05" }, saved.CheckedResults.Where(r => r.IsChecked).Select(r => r.SafetyId));
                }
                Assert.Contains("Confirm", Texts(Row(List(Phone.WaitFor<Shipment>()), "SH26120001")));
            }
        }

        /// <summary>
        /// Ticks every switch, then removes the shipment from the store before confirming, so the
        /// status update is refused. The error ConfirmDialog must be on top and still there after
        /// the UI settles.
        /// </summary>
        [Fact]
        public void AStatusUpdateRefusedAfterTheChecklistIsSavedShowsTheError()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                Phone.Click(Phone.Find<Button>(OpenQueued("SH26120001"), "btnAccept"));
                var safety = Phone.WaitFor<Safety>();
                // Each checklist row holds one Switch, and toggling all of them ticks the whole
                // list.
                Phone.Ui(() => Rows(List(safety)).ForEach(v => Elements.Walk(v).OfType<Switch>().Single().IsToggled = true));
                // The office takes the shipment back meanwhile, so the server refuses its status.
                lock (phone.Store)
                    phone.Store.Shipments.Remove(phone.Store.FindShipment("SH26120001"));
                Phone.Click(Phone.Find<Button>(safety, "btnConfirm"));
                Answer("btnConfirmYes");
                Phone.WaitUntil(() => Screen.Top is ConfirmDialog d && Texts(d).Contains("Unable to save, please try again"), "the error was not shown");
                // After WaitIdle, a second look checks that the error dialog is still the top
                // popup.
                UiThread.WaitIdle();
                Assert.Contains("Unable to save, please try again", Texts(Assert.IsType<ConfirmDialog>(Phone.Ui(() => Screen.Top))));
            }
        }

        /// <summary>
        /// SF05 is set to need a picture before Start. With the first item unticked, the alert
        /// names that item; with all ticked, it asks for the vest picture. Neither attempt stores a
        /// checklist or moves the shipment off ASSIGNED, and confirm stays enabled.
        /// </summary>
        [Fact]
        public void AnUntickedMajorItemOrAMissingPictureStopsTheAcceptanceAndSavesNothing()
        {
            using (var phone = new Phone().SignedIn())
            {
                lock (phone.Store)
                    phone.Store.CheckList.First(c => c.SafetyId == "SF05").IsPicture = true;
                phone.Start();
                Phone.Click(Phone.Find<Button>(OpenQueued("SH26120001"), "btnAccept"));
                var safety = Phone.WaitFor<Safety>();
                var switches = Phone.Ui(() => Rows(List(safety)).Select(v => Elements.Walk(v).OfType<Switch>().Single()).ToList());

                // The first major item, tyres, is not ticked.
                Phone.Ui(() => switches.Skip(1).ToList().ForEach(s => s.IsToggled = true));
                Phone.Click(Phone.Find<Button>(safety, "btnConfirm"));
                Answer("btnConfirmYes");
                var alert = Phone.WaitForPopup<AlertMessage>();
                Assert.Equal(new[] { "The truck is not safe: a major item is not checked", "Tyres, wheel nuts and spare tyre in good condition" }, Texts(alert));
                // The alert closes by a tap on its first image.
                Phone.Tap(Phone.Ui(() => Elements.Walk(alert).OfType<Image>().First()));
                Phone.WaitUntil(() => !(Screen.Top is AlertMessage), "the warning did not close");

                // Every item ticked, but the vest item asks for a picture and has none.
                Phone.Ui(() => switches[0].IsToggled = true);
                Phone.Click(Phone.Find<Button>(safety, "btnConfirm"));
                Answer("btnConfirmYes");
                alert = Phone.WaitForPopup<AlertMessage>();
                Assert.Equal(new[] { "Please take a photo of this item", "Driver wears safety shoes and reflective vest (take a photo)" }, Texts(alert));
                lock (phone.Store)
                {
                    Assert.Empty(phone.Store.Checklists);
                    Assert.Equal("ASSIGNED", phone.Store.FindShipment("SH26120001").ShipmentStatus);
                }
                Assert.True(Phone.Ui(() => Phone.Find<Button>(safety, "btnConfirm").IsEnabled));
            }
        }

        /// <summary>
        /// After reject and its yes, the store's status must become REJECT, and the tab's list is
        /// polled until the shipment drops out.
        /// </summary>
        [Fact]
        public void RejectingAnAssignedShipmentTakesItOffHand()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                var page = OpenQueued("SH26120001");
                Phone.Click(Phone.Find<Button>(page, "btnReject"));
                Answer("btnConfirmYes");
                var list = List(Phone.WaitFor<Shipment>());
                Phone.WaitUntil(() => { lock (phone.Store) return phone.Store.FindShipment("SH26120001").ShipmentStatus == "REJECT"; }, "the shipment was not rejected");
                Phone.WaitUntil(() => !((IEnumerable<DriverShipmentModel>)list.ItemsSource).Any(s => s.ShipmentNo == "SH26120001"), "the Delivery tab still offers the rejected shipment");
            }
        }

        /// <summary>
        /// SH26120003 hides the accept panel, so btnReAcceptDrive is used. The store then records
        /// an accepted date no earlier than the start, the driver's licence and LOADING status.
        /// </summary>
        [Fact]
        public void AcceptingAgainAShipmentPastAssignedSendsTheDriversLicence()
        {
            using (var phone = new Phone().SignedIn().Start())
            {
                var home = Phone.WaitFor<Shipment>();
                // started is read before the action, so AcceptedDate >= started shows the date was
                // set by this run.
                var started = DateTime.Now;
                var page = OpenQueued("SH26120003");
                Assert.False(Phone.Ui(() => Phone.Find<StackLayout>(page, "stkAcceptShipment").IsVisible));
                Phone.Click(Phone.Find<Button>(page, "btnReAcceptDrive"));
                Answer("btnConfirmYes");
                Phone.WaitUntil(() => Screen.TopPage is Shipment s && s != home, "DriverHome did not come back");
                lock (phone.Store)
                {
                    var shipment = phone.Store.FindShipment("SH26120003");
                    Assert.True(shipment.AcceptedDate >= started);
                    Assert.Equal("DL10001", shipment.DriverLicense);
                    Assert.Equal("LOADING", shipment.ShipmentStatus);
                }
            }
        }

        /// <summary>
        /// The E-Shipment button in the active card opens ViewEShipment, whose WebView loads the
        /// EShipmentEN page for SH26120002 and shows its shipment and note; the loading label must
        /// then be hidden.
        /// </summary>
        [Fact]
        public void TheActiveCardsEShipmentButtonLoadsTheServersPageOfThatShipment()
        {
            using (new Phone().SignedIn().Start())
            {
                var list = List(Phone.WaitFor<Shipment>());
                Phone.Click(ButtonIn(Phone.Ui(() => (View)list.Header), "E-Shipment"));
                var page = Phone.WaitFor<ViewEShipment>();
                var web = Phone.Find<WebView>(page, "webView");
                Phone.WaitUntil(() => WebPages.Content(web) != null, "the page did not load");
                var shown = Phone.Ui(() => WebPages.Content(web).Value);
                Assert.EndsWith("/drvapi16/EShipmentEN.html?id=SH26120002", shown.Url);
                Assert.Contains("Shipment SH26120002", shown.Text);
                Assert.Contains("Delivery note DN80000201", shown.Text);
                Assert.False(Phone.Ui(() => Phone.Find<Label>(page, "labelLoading").IsVisible));
            }
        }
    }
}
