/*
 * Builds in code the row template for a delivery list on a tabbed page. Each row is a white card
 * showing a delivery number, the shipping point and ship-to names, a seal number and a goods-issue
 * weight. Data values bind to the row's own item (DeliveryNo, ShippingName, ShipToName, SAPSealNo,
 * SAPGIWeight). Every caption and the weight unit bind through ResourceBinding to a Resources
 * indexer on RootContent's binding context. RootContent is read inside the template factory, so it
 * must already be set when rows are built.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NORTALIX.ViewModels;

using System.Net.Http;
using Newtonsoft.Json;
using ZXing.Net.Mobile.Forms;
using XLabs.Forms.Controls;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace NORTALIX.Views
{
    public partial class DeliveryConfirm : TabbedPage
    {

        public DeliveryConfirm()
        {
            InitializeComponent();           
        }

        /// <summary>
        /// Sets RootContent as the binding source, so captions ignore the row item's context and
        /// follow the page-level Resources lookup. For example, key "DN" gives the path
        /// "BindingContext.Resources[DN]". A null format adds no StringFormat.
        /// </summary>
        private Binding ResourceBinding(string key, string format = null)
        {
            return new Binding("BindingContext.Resources[" + key + "]", stringFormat: format, source: RootContent);
        }

        private DataTemplate CreateDeliveryItemTemplate()
        {
            // The factory lambda runs for each cell the list builds, so every row gets its own
            // views and bindings.
            return new DataTemplate(() =>
            {
                // Delivery number line
                var captionSpan = new Span();
                captionSpan.SetBinding(Span.TextProperty, ResourceBinding("DN"));

                var numberSpan = new Span
                {
                    FontSize = 20,
                    TextColor = Color.FromHex("#2196F3"),
                    FontAttributes = FontAttributes.Bold
                };
                numberSpan.SetBinding(Span.TextProperty, "DeliveryNo");

                // The spans are the caption, a space, a colon, a space, then the number. If the
                // resource yields "Delivery" and DeliveryNo is 4711, the label reads "Delivery :
                // 4711".
                var formatted = new FormattedString();
                formatted.Spans.Add(captionSpan);
                formatted.Spans.Add(new Span { Text = " " });
                formatted.Spans.Add(new Span { Text = ":" });
                formatted.Spans.Add(new Span { Text = " " });
                formatted.Spans.Add(numberSpan);

                // FontSize 15 applies to the plain spans only; the number span overrides it with
                // its own 20, bold and blue.
                var numberLabel = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.Start,
                    FormattedText = formatted
                };

                var numberRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                numberRow.Children.Add(numberLabel);

                // Shipping point / ship-to grid
                var grid = new Grid { WidthRequest = 400 };
                // Both rows use 18*, so they split the grid height equally. Only the equal values
                // matter, not the 18 itself.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(18, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(18, GridUnitType.Star) });
                // Star widths 26 and 75 split the 400-unit request in proportion: 400×26/101 ≈ 103
                // units for captions and 400×75/101 ≈ 297 for names.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(26, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });

                var shippingPointCaption = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 14
                };
                shippingPointCaption.SetBinding(Label.TextProperty, ResourceBinding("ShippingPoint"));
                // The -5 left margin cancels the 5-unit left margin of addressBlock, so the
                // captions start flush with the card content above and below.
                var shippingPointCell = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(-5, 0, 0, 0)
                };
                shippingPointCell.Children.Add(shippingPointCaption);
                Grid.SetRow(shippingPointCell, 0);
                Grid.SetColumn(shippingPointCell, 0);
                grid.Children.Add(shippingPointCell);

                var shippingNameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End
                };
                shippingNameLabel.SetBinding(Label.TextProperty, "ShippingName");
                // End alignment in the wider column pushes the shipping-point name to the right
                // edge, matching the right-aligned text inside the label.
                var shippingNameCell = new StackLayout { HorizontalOptions = LayoutOptions.End };
                shippingNameCell.Children.Add(shippingNameLabel);
                Grid.SetRow(shippingNameCell, 0);
                Grid.SetColumn(shippingNameCell, 1);
                grid.Children.Add(shippingNameCell);

                var shipToCaption = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 14
                };
                shipToCaption.SetBinding(Label.TextProperty, ResourceBinding("ShipTo"));
                var shipToCell = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(-5, 0, 0, 0)
                };
                shipToCell.Children.Add(shipToCaption);
                Grid.SetRow(shipToCell, 1);
                Grid.SetColumn(shipToCell, 0);
                grid.Children.Add(shipToCell);

                var shipToNameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End
                };
                shipToNameLabel.SetBinding(Label.TextProperty, "ShipToName");
                // Mirrors the shipping-name cell on row 1, so both names share one right edge.
                var shipToNameCell = new StackLayout { HorizontalOptions = LayoutOptions.End };
                shipToNameCell.Children.Add(shipToNameLabel);
                Grid.SetRow(shipToNameCell, 1);
                Grid.SetColumn(shipToNameCell, 1);
                grid.Children.Add(shipToNameCell);

                var gridRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                gridRow.Children.Add(grid);

                // The 5-unit side margins inset the grid block; the caption cells undo the left
                // one with their negative margin.
                var addressBlock = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(5, 0, 5, 0)
                };
                addressBlock.Children.Add(gridRow);

                // Seal number line
                var sealCaption = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.Start
                };
                sealCaption.SetBinding(Label.TextProperty, ResourceBinding("SealNo"));

                // EndAndExpand takes the leftover width of the horizontal row, which pushes the
                // seal value to the right while the caption stays left.
                var sealLabel = new Label
                {
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontAttributes = FontAttributes.Bold
                };
                sealLabel.SetBinding(Label.TextProperty, "SAPSealNo");

                var sealRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                sealRow.Children.Add(sealCaption);
                sealRow.Children.Add(sealLabel);

                // Weight line
                var weightCaption = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    FontSize = 15
                };
                weightCaption.SetBinding(Label.TextProperty, ResourceBinding("GIWeight", "{0:0.##}"));

                var weightLabel = new Label
                {
                    FontSize = 15,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                // "0.##" prints at most two decimals and drops trailing zeros: 12.346 shows as
                // "12.35", 1250.5 as "1250.5" and 7.0 as "7".
                weightLabel.SetBinding(Label.TextProperty, new Binding("SAPGIWeight", stringFormat: "{0:0.##}"));

                // End, placed after the expanding weight label, keeps the unit just to the right
                // of the number.
                var weightUnitLabel = new Label
                {
                    FontSize = 15,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.End
                };
                // The unit comes from the page resources rather than the item, so every row shows
                // the same unit text whatever its weight.
                weightUnitLabel.SetBinding(Label.TextProperty, ResourceBinding("SAPGIWeightUnit"));

                var weightRow = new StackLayout { Orientation = StackOrientation.Horizontal };
                weightRow.Children.Add(weightCaption);
                weightRow.Children.Add(weightLabel);
                weightRow.Children.Add(weightUnitLabel);

                // Child order sets the top-to-bottom layout: number line, address grid, seal line,
                // then weight line.
                var content = new StackLayout { Orientation = StackOrientation.Vertical };
                content.Children.Add(numberRow);
                content.Children.Add(addressBlock);
                content.Children.Add(sealRow);
                content.Children.Add(weightRow);

                // The white background and 10-unit padding on all sides frame each row as a
                // separate card.
                var card = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10)
                };
                card.Children.Add(content);

                // A ListView-style template must return a Cell, so the card is wrapped as the View
                // of a ViewCell.
                return new ViewCell { View = card };
            });
        }
    }
}
