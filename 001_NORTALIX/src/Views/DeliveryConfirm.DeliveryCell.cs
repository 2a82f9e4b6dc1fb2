using Xamarin.Forms;

namespace NORTALIX.Views
{
    public partial class DeliveryConfirm : TabbedPage
    {
        private ViewCell CreateDeliveryCell()
        {
            Binding ResourceBinding(string key, string stringFormat = null) =>
                new Binding("BindingContext.Resources[" + key + "]", stringFormat: stringFormat, source: RootContent);

            var captionColor = new Color(0.16078431904315948, 0.16078431904315948, 0.16078431904315948, 1.0);

            // Delivery number and selection
            var lblDeliveryNo = new Label
            {
                FontSize = 20,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = new Color(0.12941177189350128, 0.5882353186607361, 0.9529411792755127, 1.0),
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(5, 2, 0, 0)
            };
            lblDeliveryNo.SetBinding(Label.TextProperty, "DeliveryNo");

            var chkSelectOrder = new CheckBox { HorizontalOptions = LayoutOptions.EndAndExpand };
            chkSelectOrder.SetBinding(CheckBox.IsCheckedProperty, "IsChecked");
            chkSelectOrder.SetBinding(Element.AutomationIdProperty, "ReferenceDoc");
            chkSelectOrder.CheckedChanged += ChkSelectOrder_CheckedChanged;

            var deliveryNoLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { lblDeliveryNo, chkSelectOrder }
            };

            // Seal number
            var lblSealNoCaption = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold
            };
            lblSealNoCaption.SetBinding(Label.TextProperty, ResourceBinding("SealNo"));

            var lblSealNo = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.End
            };
            lblSealNo.SetBinding(Label.TextProperty, "SAPSealNo");

            var sealNoLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblSealNoCaption, lblSealNo }
            };

            // Goods issue weight
            var lblWeightCaption = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold
            };
            lblWeightCaption.SetBinding(Label.TextProperty, ResourceBinding("GIWeight", "{0:0.###}"));

            var lblWeight = new Label
            {
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End
            };
            lblWeight.SetBinding(Label.TextProperty, new Binding("SAPGIWeight", stringFormat: "{0:0.###}"));

            var lblWeightUnit = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End
            };
            lblWeightUnit.SetBinding(Label.TextProperty, ResourceBinding("SAPGIWeightUnit"));

            var weightLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblWeightCaption, lblWeight, lblWeightUnit }
            };

            // Shipping point
            var lblShippingPointCaption = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 14
            };
            lblShippingPointCaption.SetBinding(Label.TextProperty, ResourceBinding("ShippingPoint"));

            var lblShippingName = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            lblShippingName.SetBinding(Label.TextProperty, "ShippingName");

            var shippingGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) }
                }
            };
            Grid.SetColumn(lblShippingPointCaption, 0);
            shippingGrid.Children.Add(lblShippingPointCaption);
            Grid.SetColumn(lblShippingName, 1);
            shippingGrid.Children.Add(lblShippingName);

            var shippingLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { shippingGrid }
            };

            // Ship-to party
            var lblShipToCaption = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 14
            };
            lblShipToCaption.SetBinding(Label.TextProperty, ResourceBinding("ShipTo"));

            var lblShipToName = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            lblShipToName.SetBinding(Label.TextProperty, "ShipToName");

            var shipToGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) }
                }
            };
            Grid.SetColumn(lblShipToCaption, 0);
            shipToGrid.Children.Add(lblShipToCaption);
            Grid.SetColumn(lblShipToName, 1);
            shipToGrid.Children.Add(lblShipToName);

            var shipToLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { shipToGrid }
            };

            var partnerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 0, 5, 0),
                Children = { shippingLayout, shipToLayout }
            };

            // Memo
            var lblMemoCaption = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold
            };
            lblMemoCaption.SetBinding(Label.TextProperty, ResourceBinding("Memo"));

            var lblMemo = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.End
            };
            lblMemo.SetBinding(Label.TextProperty, "ShipmentMemo");

            var memoLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = false,
                Children = { lblMemoCaption, lblMemo }
            };

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = new Color(0.9098039269447327, 0.9490196108818054, 0.9882352948188782, 1.0),
                Margin = new Thickness(-10),
                Padding = new Thickness(10),
                Children = { deliveryNoLayout, sealNoLayout, weightLayout, partnerLayout, memoLayout }
            };

            var spacer = new BoxView { HeightRequest = 5 };

            // Item count
            var spanItemList = new Span { TextColor = captionColor };
            spanItemList.SetBinding(Span.TextProperty, ResourceBinding("ItemList"));

            var spanItemsCount = new Span { TextColor = captionColor };
            spanItemsCount.SetBinding(Span.TextProperty, new Binding("BindingContext.ItemsCount", source: RootContent));

            var spanUnitList = new Span { TextColor = captionColor };
            spanUnitList.SetBinding(Span.TextProperty, ResourceBinding("UnitList"));

            var formattedItemCount = new FormattedString();
            formattedItemCount.Spans.Add(spanItemList);
            formattedItemCount.Spans.Add(new Span { Text = " " });
            formattedItemCount.Spans.Add(spanItemsCount);
            formattedItemCount.Spans.Add(new Span { Text = " " });
            formattedItemCount.Spans.Add(spanUnitList);

            var lblItemCount = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 17,
                FormattedText = formattedItemCount
            };

            var itemCountLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { lblItemCount }
            };

            // Item actions
            var btnReturnItem = new Button
            {
                StyleId = "btnReturnItem",
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.White,
                BorderColor = Color.DarkOrange,
                BorderWidth = 1,
                HeightRequest = 40,
                TextColor = Color.DarkOrange,
                FontSize = 14,
                Padding = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.End
            };
            btnReturnItem.SetBinding(Button.TextProperty, ResourceBinding("ReturnProduct"));
            btnReturnItem.SetBinding(Button.CommandProperty, new Binding("BindingContext.ReturnQuantityCommand", source: RootContent));
            btnReturnItem.SetBinding(Button.CommandParameterProperty, ".");

            var returnItemLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children = { btnReturnItem }
                    }
                }
            };

            var btnEdit = new Button
            {
                StyleId = "btnEdit",
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Color.White,
                BorderColor = Color.DarkOrange,
                BorderWidth = 1,
                HeightRequest = 40,
                TextColor = Color.DarkOrange,
                FontSize = 14,
                Padding = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.End
            };
            btnEdit.SetBinding(Button.TextProperty, ResourceBinding("Damage"));
            btnEdit.SetBinding(Button.CommandProperty, new Binding("BindingContext.EditQuantityCommand", source: RootContent));
            btnEdit.SetBinding(Button.CommandParameterProperty, ".");

            var editLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children = { btnEdit }
                    }
                }
            };

            var actionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 0),
                Children = { returnItemLayout, editLayout }
            };

            // Items
            var lsvItem = new ListView
            {
                StyleId = "lsvItem",
                HasUnevenRows = true,
                Margin = new Thickness(5),
                SeparatorColor = new Color(0.7411764860153198, 0.7411764860153198, 0.7411764860153198, 1.0),
                ItemTemplate = new DataTemplate(CreateItemCell)
            };
            lsvItem.SetBinding(ListView.ItemsSourceProperty, "Items");

            var itemsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { actionsLayout, lsvItem }
            };
            itemsLayout.SetBinding(VisualElement.HeightRequestProperty, "ItemHeight");

            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                Children = { headerLayout, spacer, itemCountLayout, itemsLayout }
            };

            return new ViewCell
            {
                View = new ScrollView { Content = contentLayout }
            };
        }
    }
}
