/*
 * Shows a shipment sequence through a view model set as the page's binding context, and switches
 * between a queue table and an in-queue table. Each switch sets both tables' visibility together
 * with a white/black pair of elements per tab, so one table and one highlighted tab show at a
 * time.
 */
using System;
using System.Collections.Generic;
using NORTALIX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NORTALIX.Services;
using NORTALIX.Models;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmartQShipment : ContentPage    {
        IShipmentService shipmentSvc;
        SmartQShipmentViewModel smartQShipmentVM;

        IEnumerable<DriverShipmentModel> ListShipment = new List<DriverShipmentModel>();
        IEnumerable<DriverShipmentModel> SmartQshipment = new List<DriverShipmentModel>();
        public SmartQShipment(IEnumerable<DriverShipmentModel> smartQshipment)
        {
            InitializeComponent();
            SmartQshipment = smartQshipment;

            // The view model gets the same sequence the constructor received.
            smartQShipmentVM = new SmartQShipmentViewModel(SmartQshipment);
            this.BindingContext = smartQShipmentVM;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so returning to the page always shows the queue
            // table, whatever tab was last chosen.
            tblQueueShipments.IsVisible = true;
            tblInQueueShipments.IsVisible = false;

            Queuewhite.IsVisible = false;
            Queueblack.IsVisible = true;
            InQueuewhite.IsVisible = true;
            InQueueblack.IsVisible = false;
        }

        private void ViewQueueDetail(object sender, EventArgs e)
        {
            // These settings match the OnAppearing defaults.
            tblQueueShipments.IsVisible = true;
            tblInQueueShipments.IsVisible = false;
            Queuewhite.IsVisible = false;
            Queueblack.IsVisible = true;
            InQueuewhite.IsVisible = true;
            InQueueblack.IsVisible = false;
        }

        private void ViewInQueuDetail(object sender, EventArgs e)
        {
            tblInQueueShipments.IsVisible = true;
            tblQueueShipments.IsVisible = false;

            // This is the mirror of ViewQueueDetail: the in-queue tab shows its black element, and
            // the queue tab shows its white one.
            InQueuewhite.IsVisible = false;
            Queueblack.IsVisible = false;
            InQueueblack.IsVisible = true;
            Queuewhite.IsVisible = true;
        }
    }
}
