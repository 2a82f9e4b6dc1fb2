/*
 * Shows a list of driver shipments split into two tables, queue and in-queue, and switches between
 * them by toggling the visibility of each table and of its white/black indicator pair.
 */
using NORTALIX.Services;
using NORTALIX.ViewModels;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NORTALIX.Models;

namespace NORTALIX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CDASShipment : ContentPage
	{
		IShipmentService shipmentSvc;
		IEnumerable<DriverShipmentModel> ListShipment = new List<DriverShipmentModel>();

		IEnumerable<DriverShipmentModel> CDASshipment = new List<DriverShipmentModel>();

		CDASShipmentViewModel cdasShipmentVM;

		/// <summary>
		/// The shipments passed in go to a new view model, which becomes the binding context so
		/// that XAML bindings resolve against it.
		/// </summary>
		public CDASShipment(IEnumerable<DriverShipmentModel> cdasShipment)
		{
			InitializeComponent();
			CDASshipment = cdasShipment;

			cdasShipmentVM = new CDASShipmentViewModel(CDASshipment);


			BindingContext = cdasShipmentVM;
		}

		/// <summary>
		/// Every time the page appears it resets to the queue table, so coming back to the page
		/// drops any earlier in-queue selection.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			tblQueueShipments.IsVisible = true;
			tblInQueueShipments.IsVisible = false;
			// The active table's indicator shows black and the other table's shows white; these
			// four settings must stay in step with the table visibility.
			Queuewhite.IsVisible = false;
			Queueblack.IsVisible = true;
			InQueuewhite.IsVisible = true;
			InQueueblack.IsVisible = false;
		}

		void ViewQueueDetail(object sender, EventArgs e)
		{
			tblQueueShipments.IsVisible = true;
			tblInQueueShipments.IsVisible = false;
			Queuewhite.IsVisible = false;
			Queueblack.IsVisible = true;
			InQueuewhite.IsVisible = true;
			InQueueblack.IsVisible = false;
		}

		/// <summary>
		/// This mirrors ViewQueueDetail: it shows the in-queue table and flips both indicator
		/// pairs.
		/// </summary>
		void ViewInQueuDetail(object sender, EventArgs e)
		{
			tblInQueueShipments.IsVisible = true;
			tblQueueShipments.IsVisible = false;
			InQueuewhite.IsVisible = false;
			Queueblack.IsVisible = false;
			InQueueblack.IsVisible = true;
			Queuewhite.IsVisible = true;
		}
	}
}
