/*
 * Builds the shipment tab in code: a ListView bound to QueueShipments, whose header shows the
 * active shipment's details and two command buttons, with a connection view above it. The
 * constructor builds the views first and then sets a HomeViewModel as binding context. Each queue
 * row comes from CreateShipmentTemplate through QueueTemplateLoader.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

using NORTALIX.Services;
using NORTALIX.ViewModels;
using NORTALIX.Models;

namespace NORTALIX.Views
{
    public partial class Shipment : ContentPage
    {
        INavigation _nav;

        public Shipment(INavigation navigation)
        {
            // The views are built before any binding context exists, so their bindings resolve
            // only once BindingContext is assigned below.
            InitializeComponent();
            this._nav = navigation;

            BindingContext = viewModel = new ViewModels.HomeViewModel();
            // OnAppearing splits the shipments through shipmentVM, the same view model.
            shipmentVM = viewModel;
            // A page that changes a shipment sends "OnRefreshShipment": the tab loads them again.
            MessagingCenter.Subscribe<App>(this, "OnRefreshShipment", (App sender) => BindingContext = shipmentVM = new ViewModels.HomeViewModel());
        }

        // The views InitializeComponent builds.
        ContentPage RootContent;
        StackLayout stkQueueX, stkActive, stkQueue;
        ListView tblQueueShipments;
        Label lblStatus;
        CheckConnection viewBadInternet;

        private void InitializeComponent()
        {
            RootContent = this;
            BackgroundColor = Color.FromHex("#F5F5F5");
            this.SetBinding(Page.TitleProperty, "Resources[Delivery]");

            stkQueueX = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = true,
                BackgroundColor = Color.FromHex("#F5F5F5"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            viewBadInternet = new CheckConnection();
            viewBadInternet.SetBinding(VisualElement.HeightRequestProperty, "DeviceHeight");
            viewBadInternet.SetBinding(VisualElement.WidthRequestProperty, "DeviceWidth");
            stkQueueX.Children.Add(viewBadInternet);

            tblQueueShipments = new ListView { HasUnevenRows = true };
            tblQueueShipments.SetBinding(ListView.ItemsSourceProperty, "QueueShipments");
            tblQueueShipments.SetBinding(VisualElement.IsVisibleProperty, "IsHideWhenNotConnected");

            var header = new StackLayout();

            // Active shipment
            stkActive = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = true,
                BackgroundColor = Color.FromHex("#F5F5F5")
            };

            var lblActive = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.None,
                TextColor = Color.Green
            };
            lblActive.SetBinding(Label.TextProperty, "Resources[Active]");
            stkActive.Children.Add(lblActive);

            var activeCard = new StackLayout { Padding = new Thickness(0), BackgroundColor = Color.White };
            var activeFrame = new Frame { HasShadow = true, Margin = new Thickness(0), Padding = new Thickness(0) };
            var activeDetails = new StackLayout { Orientation = StackOrientation.Vertical, BackgroundColor = Color.White };

            // Shipment number and status
            var rowShipmentNo = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0, 10, 0) };
            var lblShipmentNo = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                FontSize = 20,
                TextColor = Color.DarkSlateGray,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start
            };
            lblShipmentNo.SetBinding(Label.TextProperty, "ActiveShipment.ShipmentNo");
            rowShipmentNo.Children.Add(lblShipmentNo);

            var statusLayout = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };
            lblStatus = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.DarkRed
            };
            lblStatus.SetBinding(Label.TextProperty, "ActiveShipment.StatusDescription");
            statusLayout.Children.Add(lblStatus);
            rowShipmentNo.Children.Add(statusLayout);
            activeDetails.Children.Add(rowShipmentNo);

            // Origin
            var rowOrigin = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0, 10, 0) };
            var lblOrigin = new Label { TextColor = Color.Gray, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblOrigin.SetBinding(Label.TextProperty, "Resources[Origin]");
            rowOrigin.Children.Add(lblOrigin);
            var lblTotalWeight = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.EndAndExpand, TextColor = Color.Gray };
            lblTotalWeight.SetBinding(Label.TextProperty, "ActiveShipment.TotalWeight");
            rowOrigin.Children.Add(lblTotalWeight);
            var lblOriginCount = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End, TextColor = Color.Gray };
            lblOriginCount.SetBinding(Label.TextProperty, "Resources[OriginCount]");
            rowOrigin.Children.Add(lblOriginCount);
            activeDetails.Children.Add(rowOrigin);

            // Destination
            var rowDestination = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0, 10, 0) };
            var lblDestination = new Label { TextColor = Color.Gray, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblDestination.SetBinding(Label.TextProperty, "Resources[Destination]");
            rowDestination.Children.Add(lblDestination);
            var lblTotalVolume = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.EndAndExpand, TextColor = Color.Gray };
            lblTotalVolume.SetBinding(Label.TextProperty, "ActiveShipment.TotalVolume");
            rowDestination.Children.Add(lblTotalVolume);
            var lblDestinationCount = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End, TextColor = Color.Gray };
            lblDestinationCount.SetBinding(Label.TextProperty, "Resources[DestinationCount]");
            rowDestination.Children.Add(lblDestinationCount);
            activeDetails.Children.Add(rowDestination);

            // Distance
            var rowDistance = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0, 10, 0) };
            var lblDistance = new Label { TextColor = Color.Gray, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblDistance.SetBinding(Label.TextProperty, "Resources[Distance]");
            rowDistance.Children.Add(lblDistance);
            var lblEstDistance = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.EndAndExpand, TextColor = Color.Gray };
            lblEstDistance.SetBinding(Label.TextProperty, "ActiveShipment.EstDistance");
            rowDistance.Children.Add(lblEstDistance);
            var lblKm = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End, TextColor = Color.Gray };
            lblKm.SetBinding(Label.TextProperty, "Resources[Km]");
            rowDistance.Children.Add(lblKm);
            activeDetails.Children.Add(rowDistance);

            // Total delivery
            var rowTotalDelivery = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0, 10, 0) };
            var lblTotalDelivery = new Label { TextColor = Color.Gray, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblTotalDelivery.SetBinding(Label.TextProperty, "Resources[TotalDelivery]");
            rowTotalDelivery.Children.Add(lblTotalDelivery);
            var lblWeightUnit = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.EndAndExpand, TextColor = Color.Gray };
            lblWeightUnit.SetBinding(Label.TextProperty, "ActiveShipment.WeightUnit");
            rowTotalDelivery.Children.Add(lblWeightUnit);
            var lblAmount = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End, TextColor = Color.Gray };
            lblAmount.SetBinding(Label.TextProperty, "Resources[Amount]");
            rowTotalDelivery.Children.Add(lblAmount);
            activeDetails.Children.Add(rowTotalDelivery);

            // Weight
            var rowWeight = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0, 10, 0) };
            var lblWeight = new Label { TextColor = Color.Gray, HorizontalOptions = LayoutOptions.StartAndExpand };
            lblWeight.SetBinding(Label.TextProperty, "Resources[Weight]");
            rowWeight.Children.Add(lblWeight);
            var lblTotalQuantity = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.EndAndExpand, TextColor = Color.Gray };
            lblTotalQuantity.SetBinding(Label.TextProperty, "ActiveShipment.TotalQuantity");
            rowWeight.Children.Add(lblTotalQuantity);
            var lblQuantityUnit = new Label { FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End, TextColor = Color.Gray };
            lblQuantityUnit.SetBinding(Label.TextProperty, "ActiveShipment.QuantityUnit");
            rowWeight.Children.Add(lblQuantityUnit);
            activeDetails.Children.Add(rowWeight);

            // Remark
            var rowRemark = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0, 10, 0) };
            var lblRemark = new Label { TextColor = Color.FromHex("#778899"), HorizontalOptions = LayoutOptions.StartAndExpand };
            lblRemark.SetBinding(Label.TextProperty, "Resources[Remark]");
            rowRemark.Children.Add(lblRemark);
            activeDetails.Children.Add(rowRemark);

            var rowMemo = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 0, 10, 0) };
            var lblTmsMemo = new Label { HorizontalOptions = LayoutOptions.StartAndExpand, FontAttributes = FontAttributes.Bold, TextColor = Color.Gray };
            lblTmsMemo.SetBinding(Label.TextProperty, "ActiveShipment.TmsMemo");
            rowMemo.Children.Add(lblTmsMemo);
            activeDetails.Children.Add(rowMemo);

            // Buttons
            var rowButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5)
            };

            var eShipmentLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            var eShipmentTap = new TapGestureRecognizer();
            eShipmentTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewEShipmentCommand", source: this));
            eShipmentTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ActiveShipment.ShipmentNo");
            eShipmentLayout.GestureRecognizers.Add(eShipmentTap);

            var btnEShipment = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.Black,
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#2196F3"),
                WidthRequest = 150,
                BorderWidth = 1
            };
            btnEShipment.SetBinding(Button.TextProperty, new Binding("BindingContext.Resources[EShipment]", source: this));
            btnEShipment.SetBinding(Button.CommandProperty, new Binding("BindingContext.ViewEShipmentCommand", source: this));
            btnEShipment.SetBinding(Button.CommandParameterProperty, "ActiveShipment.ShipmentNo");
            eShipmentLayout.Children.Add(btnEShipment);
            rowButtons.Children.Add(eShipmentLayout);

            var moreDetailLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            var moreDetailTap = new TapGestureRecognizer();
            moreDetailTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.MoreDetailCommand", source: this));
            moreDetailTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ActiveShipment.ShipmentNo");
            moreDetailLayout.GestureRecognizers.Add(moreDetailTap);

            var btnMoreDetail = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.FromHex("#2196F3"),
                BackgroundColor = Color.Transparent,
                BorderColor = Color.FromHex("#2196F3"),
                WidthRequest = 150,
                BorderWidth = 1
            };
            btnMoreDetail.SetBinding(Button.TextProperty, new Binding("BindingContext.Resources[ShipmentDetailButton]", source: this));
            btnMoreDetail.SetBinding(Button.CommandProperty, new Binding("BindingContext.MoreDetailCommand", source: this));
            btnMoreDetail.SetBinding(Button.CommandParameterProperty, "ActiveShipment.ShipmentNo");
            moreDetailLayout.Children.Add(btnMoreDetail);
            rowButtons.Children.Add(moreDetailLayout);

            activeDetails.Children.Add(rowButtons);

            activeFrame.Content = activeDetails;
            activeCard.Children.Add(activeFrame);
            stkActive.Children.Add(activeCard);
            header.Children.Add(stkActive);

            // Queue
            stkQueue = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = true,
                BackgroundColor = Color.FromHex("#F5F5F5"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var lblQueue = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.None,
                TextColor = Color.Black
            };
            lblQueue.SetBinding(Label.TextProperty, "Resources[Queue]");
            stkQueue.Children.Add(lblQueue);
            header.Children.Add(stkQueue);

            tblQueueShipments.Header = header;

            var itemTemplate = new DataTemplate();
            var templateLoader = new QueueTemplateLoader
            {
                parentValues = new object[] { itemTemplate, tblQueueShipments, stkQueueX, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
            tblQueueShipments.ItemTemplate = itemTemplate;

            stkQueueX.Children.Add(tblQueueShipments);
            Content = stkQueueX;
        }

        /// <summary>
        /// Loads the queue's item template: a row of one shipment, as CreateShipmentTemplate
        /// builds it.
        /// </summary>
        class QueueTemplateLoader
        {
            public object[] parentValues;
            public Shipment root;

            /// <summary>
            /// The DataTemplate calls this when it needs a row's content; each call builds a new
            /// template and returns its content.
            /// </summary>
            public object LoadDataTemplate()
            {
                return root.CreateShipmentTemplate().CreateContent();
            }
        }
    }
}
