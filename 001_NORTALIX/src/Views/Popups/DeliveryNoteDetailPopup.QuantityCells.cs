/*
 * Builds the list rows that show a delivery note's damaged and returned items. Both row kinds come
 * from one template factory and differ only in the quantity and unit properties they bind to. Each
 * row is a grid with the item text on the left and the formatted quantity and unit on the right.
 * The row's binding context must expose ItemText and the matching quantity and unit properties.
 */
namespace NORTALIX.Views.Popups
{
    using System;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class DeliveryNoteDetailPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private static DataTemplate CreateDamageItemTemplate()
        {
            return CreateQuantityItemTemplate("DamageQty", "DamageUnit");
        }

        private static DataTemplate CreateReturnItemTemplate()
        {
            return CreateQuantityItemTemplate("ReturnQty", "ReturnUnit");
        }

        /// <summary>
        /// One row of a note's damaged items (CreateDeliveryNoteCell).
        /// </summary>
        private object CreateDamageCell()
        {
            // A new template is built on every call and instantiated once, so nothing is cached
            // between rows; the result is the ViewCell made by the factory.
            return CreateDamageItemTemplate().CreateContent();
        }

        /// <summary>
        /// One row of a note's returned items (CreateDeliveryNoteCell).
        /// </summary>
        private object CreateReturnCell()
        {
            return CreateReturnItemTemplate().CreateContent();
        }

        /// <summary>
        /// The two paths are property names on the row's binding context, bound by name when the
        /// cell gets its context.
        /// </summary>
        private static DataTemplate CreateQuantityItemTemplate(string quantityPath, string unitPath)
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
                // The star widths split the row 80/20, so the item text gets four fifths of the
                // width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });

                var itemLabel = new Label
                {
                    FontSize = 14,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetColumn(itemLabel, 0);
                itemLabel.SetBinding(Label.TextProperty, "ItemText");
                grid.Children.Add(itemLabel);

                var quantityStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetColumn(quantityStack, 1);

                var quantitySpan = new Span();
                // "0.##" drops trailing zeros and keeps at most two decimals: 3 shows "3", 2.5
                // shows "2.5" and 1.234 shows "1.23".
                quantitySpan.SetBinding(Span.TextProperty, new Binding(quantityPath, stringFormat: "{0:0.##}"));
                // The fixed space keeps the quantity and unit apart, so 2.5 and "kg" render as
                // "2.5 kg".
                var separatorSpan = new Span { Text = " " };
                var unitSpan = new Span();
                unitSpan.SetBinding(Span.TextProperty, unitPath);

                var formattedText = new FormattedString();
                formattedText.Spans.Add(quantitySpan);
                formattedText.Spans.Add(separatorSpan);
                formattedText.Spans.Add(unitSpan);

                var quantityLabel = new Label
                {
                    FontSize = 14,
                    FormattedText = formattedText
                };
                quantityStack.Children.Add(quantityLabel);
                grid.Children.Add(quantityStack);

                return new ViewCell { View = grid };
            });
        }
    }
}
