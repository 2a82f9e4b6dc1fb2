/*
 * Builds the on-screen row for one delivery-note item. A static method returns a DataTemplate
 * whose factory lays out the item text on the left and the quantity with its unit on the right,
 * and CreateItemCell runs that factory. Every value comes from a binding, so the row stays empty
 * until its BindingContext supplies ItemText, UnitQuantity and QuantityUnit.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups {
    public partial class DeliveryNoteDetailPopup : PopupPage {
        /// <summary>
        /// One row of a note's items (CreateDeliveryNoteCell).
        /// </summary>
        private object CreateItemCell() {
            // CreateContent runs the factory lambda below, so each call returns a new, unshared
            // ViewCell.
            return CreateItemTemplate().CreateContent();
        }

        private static DataTemplate CreateItemTemplate() {
            return new DataTemplate(() => {
                var grid = new Grid { RowSpacing = 10 };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
                // Star widths are relative, so 80 and 20 split the row 4:1: on a 300-wide row the
                // item text gets 240 and the quantity 60.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

                var itemLabel = new Label {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                itemLabel.SetBinding(Label.TextProperty, "ItemText");
                Grid.SetColumn(itemLabel, 0);
                grid.Children.Add(itemLabel);

                var quantitySpan = new Span();
                // The format rounds to two decimals and drops trailing zeros: 3 shows "3", 2.5
                // shows "2.5" and 1.256 shows "1.26".
                quantitySpan.SetBinding(Span.TextProperty, "UnitQuantity", stringFormat: "{0:0.##}");
                var separatorSpan = new Span { Text = " " };
                var unitSpan = new Span();
                unitSpan.SetBinding(Span.TextProperty, "QuantityUnit");

                // Three spans in one label keep the quantity, space and unit on a single line.
                var formattedQuantity = new FormattedString();
                formattedQuantity.Spans.Add(quantitySpan);
                formattedQuantity.Spans.Add(separatorSpan);
                formattedQuantity.Spans.Add(unitSpan);

                var quantityLabel = new Label {
                    FontSize = 14,
                    FormattedText = formattedQuantity
                };

                var quantityLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                quantityLayout.Children.Add(quantityLabel);
                Grid.SetColumn(quantityLayout, 1);
                grid.Children.Add(quantityLayout);

                var container = new StackLayout();
                container.Children.Add(grid);

                return new ViewCell { View = container };
            });
        }
    }
}
