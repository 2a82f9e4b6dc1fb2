/*
 * Shows a driver's shipments as one active shipment plus a queue, and redoes that split each time
 * the page appears. The constructor wraps the given shipments in a view model and subscribes to
 * the "OnRefreshShipment" message. On that message the page fetches the driver's on-hand shipments
 * again, binds a new view model and reruns the split. In "CONFIRM" mode the active panel is hidden
 * and the queue holds only assigned shipments.
 */
using NORTALIX.Models;
using NORTALIX.Services;
using NORTALIX.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Shipment : ContentPage
    {

        public string eShipmentLink;
        string mode;

        ShipmentViewModel shipmentVM;

        public Shipment(IEnumerable<DriverShipmentModel> MShipments, string Mode, string JobNumber)
        {
            InitializeComponent();

            mode = Mode;
            shipmentVM = new ShipmentViewModel(MShipments, JobNumber);

            // Each "OnRefreshShipment" message sent from App while this page is subscribed
            // triggers a full reload.
            MessagingCenter.Subscribe<App>(this, "OnRefreshShipment", (App sender) =>
            {
                ReloadOnHand();
            });
        }

        protected override void OnAppearing()
        {
            // The active shipment is the earliest accepted one whose status is not in
            // App.EXCEPT_STATUS, or null when none qualifies.
            shipmentVM.ActiveShipment = shipmentVM.OnHandShipments
                .Where(s => !App.EXCEPT_STATUS.Contains(s.ShipmentStatus))
                .OrderBy(o => o.AcceptedDate)
                .FirstOrDefault();
            // The queue leaves out completed shipments and the active one, matched by shipment
            // number.
            shipmentVM.QueueShipments = shipmentVM.OnHandShipments
                .Where(s => s.ShipmentStatus != "COMPLETE" && s.ShipmentNo != shipmentVM.ActiveShipment?.ShipmentNo)?.ToList();
            if (shipmentVM.ActiveShipment == null)
                this.stkActive.IsVisible = false;
            // This method never sets either panel visible again, so a panel once hidden stays
            // hidden on later appearances and reloads.
            if (shipmentVM.QueueShipments.Count() <= 0)
                this.stkQueue.IsVisible = false;
            BindingContext = shipmentVM;

            // Runs after the general split, so it replaces the queue with assigned shipments
            // whatever was chosen above.
            if (mode == "CONFIRM")
            {
                this.stkActive.IsVisible = false;
                shipmentVM.QueueShipments = shipmentVM.OnHandShipments.Where(s => s.ShipmentStatus == "ASSIGNED")?.ToList();
            }
        }

        private void ReloadOnHand()
        {
            try
            {
                // If fetching throws, the empty catch ignores it and the previous view model stays
                // bound.
                IShipmentService manager = new ShipmentService();
                var onHands = manager.GetOnHand(Settings.DriverLicense);

                // The reload passes no job number; OnAppearing picks the active and queue lists
                // again by the page's mode.
                shipmentVM = new ShipmentViewModel(onHands, "");
                BindingContext = shipmentVM;
                OnAppearing();
            }
            catch (Exception)
            {
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Handled here when the pop shows a page under this one; as the first page, the default runs.
            var popped = Navigation.NavigationStack.Count > 1;
            Navigation.PopAsync();
            return popped || base.OnBackButtonPressed();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }
    }
}
