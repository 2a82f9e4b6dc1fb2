/*
 * Builds the shipment page, creating its view model, making it the page's binding context and
 * starting the shipment load. It also builds the cell template for the shipment list. Each cell
 * binds its data fields (shipment number, status, memo and totals) to its own list item. Its
 * captions, button texts and commands are reached through RootContent's BindingContext, so every
 * cell shares the same resource lookup and commands. Small helper methods build the horizontal
 * rows and the two kinds of label the template repeats.
 */
using NORTALIX.Models;
using NORTALIX.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace NORTALIX.Views
{
    public partial class Shipment
    {
        private ShipmentModel currentShipment;
        /// <summary>
        /// Created once in the constructor and used both as the page's BindingContext and as the
        /// value stored in shipmentVM.
        /// </summary>
        private readonly ShipmentViewModel viewModel;

        /// <summary>
        /// Passed unchanged to the view model constructor, which receives it as its only argument.
        /// </summary>
        private string selectedShipment;

        private bool firstRow, secondRow, thirdRow, fourthRow, fifthRow;

        public Shipment(string selectedShipment)
        {
            // Runs first so the XAML-defined elements exist before the binding context is set.
            InitializeComponent();
            this.selectedShipment = selectedShipment;

            this.viewModel = new ShipmentViewModel(this.selectedShipment);
            // shipmentVM and viewModel refer to the same instance after this line.
            shipmentVM = viewModel;
            this.BindingContext = this.viewModel;
            
            // The load is queued on the main thread and not awaited, so the constructor returns
            // before GetShipment completes and the bindings update when the view model changes.
            MainThread.BeginInvokeOnMainThread(async () => await this.viewModel.GetShipment());
        }

        private DataTemplate CreateShipmentTemplate()
        {
            // The lambda runs once for each cell the list creates, so every cell gets its own
            // fresh set of controls and bindings.
            return new DataTemplate(() =>
            {
                var shipmentNoLabel = new Label
                {
                    Margin = new Thickness(0, 10, 0, 0),
                    FontSize = 20,
                    TextColor = Color.DarkSlateGray,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Start
                };
                // A plain path binding resolves against the cell's own item, not the page's view
                // model.
                shipmentNoLabel.SetBinding(Label.TextProperty, "ShipmentNo");

                var lblStatus = new Label
                {
                    StyleId = "lblStatus",
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.DarkRed
                };
                lblStatus.SetBinding(Label.TextProperty, "StatusDescription");

                var statusLayout = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };
                statusLayout.Children.Add(lblStatus);

                var remarkLabel = new Label
                {
                    TextColor = Color.FromHex("#778899"),
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // The explicit source sends this path through RootContent's BindingContext into
                // the Resources indexer with key Remark, so the caption is the same for every row.
                remarkLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.Resources[Remark]", source: RootContent));

                var memoLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = Color.Gray
                };
                memoLabel.SetBinding(Label.TextProperty, "TmsMemo");

                var eShipmentButton = new Button
                {
                    TextColor = Color.Black,
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#2196F3"),
                    BorderWidth = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 150
                };
                eShipmentButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Resources[EShipment]", source: RootContent));
                // The command is looked up on the page-level context, because the cell's item
                // context does not supply it.
                eShipmentButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewEShipmentCommand", source: RootContent));
                // The parameter binds to the item, so the shared command receives the ShipmentNo
                // of the cell whose button was pressed.
                eShipmentButton.SetBinding(Button.CommandParameterProperty, "ShipmentNo");

                var detailButton = new Button
                {
                    TextColor = Color.FromHex("#2196F3"),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromHex("#2196F3"),
                    BorderWidth = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 150
                };
                detailButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Resources[ShipmentDetailButton]", source: RootContent));
                detailButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.MoreDetailCommand", source: RootContent));
                detailButton.SetBinding(Button.CommandParameterProperty, "ShipmentNo");

                var buttonLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5)
                };
                buttonLayout.Children.Add(eShipmentButton);
                buttonLayout.Children.Add(detailButton);

                // Rows stack top to bottom: header with status, five caption and value rows,
                // remark, memo, then the two buttons.
                var content = new StackLayout { Orientation = StackOrientation.Vertical };
                content.Children.Add(CreateRow(shipmentNoLabel, statusLayout));
                content.Children.Add(CreateRow(
                    CreateResourceLabel("Origin", LayoutOptions.StartAndExpand, false),
                    CreateValueLabel("TotalWeight", LayoutOptions.EndAndExpand),
                    CreateResourceLabel("OriginCount", LayoutOptions.End, true)));
                content.Children.Add(CreateRow(
                    CreateResourceLabel("Destination", LayoutOptions.StartAndExpand, false),
                    CreateValueLabel("TotalVolume", LayoutOptions.EndAndExpand),
                    CreateResourceLabel("DestinationCount", LayoutOptions.End, true)));
                content.Children.Add(CreateRow(
                    CreateResourceLabel("Distance", LayoutOptions.StartAndExpand, false),
                    CreateValueLabel("EstDistance", LayoutOptions.EndAndExpand),
                    CreateResourceLabel("Km", LayoutOptions.End, true)));
                content.Children.Add(CreateRow(
                    CreateResourceLabel("TotalDelivery", LayoutOptions.StartAndExpand, false),
                    CreateValueLabel("WeightUnit", LayoutOptions.EndAndExpand),
                    CreateResourceLabel("Amount", LayoutOptions.End, true)));
                content.Children.Add(CreateRow(
                    CreateResourceLabel("Weight", LayoutOptions.StartAndExpand, false),
                    CreateValueLabel("TotalQuantity", LayoutOptions.EndAndExpand, "{0:0.###}"),
                    CreateValueLabel("QuantityUnit", LayoutOptions.End)));
                content.Children.Add(CreateRow(remarkLabel));
                content.Children.Add(CreateRow(memoLabel));
                content.Children.Add(buttonLayout);

                // Zero margin and padding make the rows' own 10-unit side padding the only inset
                // inside the shadowed frame.
                var frame = new Frame
                {
                    HasShadow = true,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Content = content
                };

                var frameLayout = new StackLayout
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(0)
                };
                frameLayout.Children.Add(frame);

                var cellLayout = new StackLayout { Orientation = StackOrientation.Vertical };
                cellLayout.Children.Add(frameLayout);

                // The frame is wrapped twice in stack layouts before becoming the ViewCell's view.
                return new ViewCell { View = cellLayout };
            });
        }

        /// <summary>
        /// The params array lets callers pass one to three views, which are added left to right in
        /// argument order. An empty call yields an empty padded row.
        /// </summary>
        private static StackLayout CreateRow(params View[] children)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 10, 0)
            };
            foreach (var child in children)
            {
                row.Children.Add(child);
            }
            return row;
        }

        /// <summary>
        /// Instance method because the binding source is the RootContent element; static value
        /// labels need no such reference.
        /// </summary>
        private Label CreateResourceLabel(string resourceKey, LayoutOptions horizontalOptions, bool bold)
        {
            var label = new Label
            {
                TextColor = Color.Gray,
                HorizontalOptions = horizontalOptions
            };
            // Only the trailing unit or count captions pass true; leading captions stay at normal
            // weight.
            if (bold)
            {
                label.FontAttributes = FontAttributes.Bold;
            }
            // The key is interpolated into the indexer path, so "Km" becomes
            // BindingContext.Resources[Km] evaluated on RootContent.
            label.SetBinding(Label.TextProperty, new Binding($"BindingContext.Resources[{resourceKey}]", source: RootContent));
            return label;
        }

        /// <summary>
        /// Binds to the cell's item directly. A null stringFormat leaves the bound value's text
        /// unformatted.
        /// </summary>
        private static Label CreateValueLabel(string path, LayoutOptions horizontalOptions, string stringFormat = null)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = horizontalOptions,
                TextColor = Color.Gray
            };
            label.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
            return label;
        }
    }
}
