/*
 * Builds the cell template for one delivery note in this popup's list as a white card, constructed
 * entirely in code. The card holds a header with the delivery number, shipping-point and ship-to
 * rows, a seal number row and a goods-issue weight row with its unit. Captions bind through
 * RootContent's BindingContext.Resources so they follow the popup's resource strings. Values bind
 * to the cell's own BindingContext, the delivery note item. Each call builds a new, unshared view
 * tree.
 */
using System;
using Rg.Plugins.Popup.Pages;
using NORTALIX.Models;
using NORTALIX.Services;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;




namespace NORTALIX.Views.Popups
{
    public partial class DeliveryNoteDetailPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private object LoadDeliveryNoteTemplate()
        {
            var headerLabel = new Label { FontSize = 15, HorizontalOptions = LayoutOptions.Start };
            var headerText = new FormattedString();
            var captionSpan = new Span();
            // Because the source is RootContent, this path is resolved against the popup's root
            // element, not the list item, and the indexer is looked up with the literal key DN.
            captionSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.Resources[DN]", source: RootContent));
            headerText.Spans.Add(captionSpan);
            // The three spans put " : " between caption and number, so a caption "Note" and
            // DeliveryNo 4711 render as "Note : 4711".
            headerText.Spans.Add(new Span { Text = " " });
            headerText.Spans.Add(new Span { Text = ":" });
            headerText.Spans.Add(new Span { Text = " " });
            var deliveryNoSpan = new Span
            {
                FontSize = 20,
                TextColor = Color.FromHex("#2196F3"),
                FontAttributes = FontAttributes.Bold
            };
            // With no source given, this resolves against the BindingContext the label passes down
            // to its spans, which is the delivery note item of the cell.
            deliveryNoSpan.SetBinding(Span.TextProperty, new Binding("DeliveryNo"));
            headerText.Spans.Add(deliveryNoSpan);
            headerLabel.FormattedText = headerText;

            var headerRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            headerRow.Children.Add(headerLabel);

            var shippingGrid = new Grid();
            // Star widths 25 and 75 split the grid 1:3, so with 400 units of width the caption
            // column gets 100 and the name column 300.
            shippingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            shippingGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
            var shippingCaption = new Label { HorizontalOptions = LayoutOptions.Start, FontSize = 15 };
            Grid.SetColumn(shippingCaption, 0);
            shippingCaption.SetBinding(Label.TextProperty, new Binding("BindingContext.Resources[ShippingPoint]", source: RootContent));
            shippingGrid.Children.Add(shippingCaption);
            var shippingName = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(shippingName, 1);
            shippingName.SetBinding(Label.TextProperty, new Binding("ShippingName"));
            shippingGrid.Children.Add(shippingName);
            var shippingRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            shippingRow.Children.Add(shippingGrid);

            // Same two-column layout as the shipping grid, with the value bound to the item's
            // ShipToName.
            var shipToGrid = new Grid();
            shipToGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            shipToGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
            var shipToCaption = new Label { HorizontalOptions = LayoutOptions.Start, FontSize = 15 };
            Grid.SetColumn(shipToCaption, 0);
            shipToCaption.SetBinding(Label.TextProperty, new Binding("BindingContext.Resources[ShipTo]", source: RootContent));
            shipToGrid.Children.Add(shipToCaption);
            var shipToName = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 15,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(shipToName, 1);
            shipToName.SetBinding(Label.TextProperty, new Binding("ShipToName"));
            shipToGrid.Children.Add(shipToName);
            var shipToRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            shipToRow.Children.Add(shipToGrid);

            // The 5-unit left and right margin indents both party rows relative to the header and
            // the rows below.
            var partiesLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 0, 5, 0)
            };
            partiesLayout.Children.Add(shippingRow);
            partiesLayout.Children.Add(shipToRow);

            var sealCaption = new Label { FontSize = 15, HorizontalOptions = LayoutOptions.Start };
            sealCaption.SetBinding(Label.TextProperty, new Binding("BindingContext.Resources[SealNo]", source: RootContent));
            var sealValue = new Label
            {
                FontSize = 15,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            sealValue.SetBinding(Label.TextProperty, new Binding("SAPSealNo"));
            // The caption stays at Start while the value uses EndAndExpand, which pushes the seal
            // number to the right edge of the row.
            var sealRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            sealRow.Children.Add(sealCaption);
            sealRow.Children.Add(sealValue);

            var weightCaption = new Label { HorizontalOptions = LayoutOptions.Start, FontSize = 15 };
            // The format only changes numeric values; the caption is a string, so formatting
            // leaves it as it is.
            weightCaption.SetBinding(Label.TextProperty, new Binding("BindingContext.Resources[GIWeight]", stringFormat: "{0:0.##}", source: RootContent));
            var weightValue = new Label
            {
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // The "0.##" format keeps at most two decimals and drops trailing zeros, so 12.0 shows
            // as "12" and 3.456 as "3.46".
            weightValue.SetBinding(Label.TextProperty, new Binding("SAPGIWeight", stringFormat: "{0:0.##}"));
            var weightUnit = new Label
            {
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End
            };
            // The unit comes from the popup's resources, not from the item, so every cell shows
            // the same unit text.
            weightUnit.SetBinding(Label.TextProperty, new Binding("BindingContext.Resources[SAPGIWeightUnit]", source: RootContent));
            var weightRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            weightRow.Children.Add(weightCaption);
            weightRow.Children.Add(weightValue);
            weightRow.Children.Add(weightUnit);

            // The order in which children are added here sets the top-to-bottom order inside the
            // card.
            var contentLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            contentLayout.Children.Add(headerRow);
            contentLayout.Children.Add(partiesLayout);
            contentLayout.Children.Add(sealRow);
            contentLayout.Children.Add(weightRow);

            var cardLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Padding = new Thickness(10)
            };
            cardLayout.Children.Add(contentLayout);

            // ViewCell is the Cell type that hosts an arbitrary View, which lets the card serve as
            // a list row. The declared return type is object, so callers must cast before using it
            // as a Cell.
            return new ViewCell { View = cardLayout };
        }
    }
}
