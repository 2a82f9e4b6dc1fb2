/*
 * Builds a Xamarin.Forms ViewCell entirely in code for a row on the DeliveryConfirm page.
 * CreateItemCell creates an ItemCellTemplate, sets its root to the page and calls
 * LoadDataTemplate. That method returns a new ViewCell: a horizontal row holding a vertical stack,
 * with the bound ItemText on top and a fixed-width stack below it showing UnitQuantity and
 * QuantityUnit. All text comes from bindings on the cell's BindingContext. Each control is also
 * registered with VisualDiagnostics against a position in Views\DeliveryConfirm.xaml.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace NORTALIX.Views
{
  using Xamarin.Forms.Xaml;

	public partial class DeliveryConfirm : TabbedPage
	{
        private sealed partial class DeliveryCellTemplates
        {
            /// <summary>
            /// Every LoadDataTemplate call builds fresh controls, so no two returned cells share a
            /// view.
            /// </summary>
            internal sealed class ItemCellTemplate
            {
                internal object[] parentValues;
                internal DeliveryConfirm root;
                public ItemCellTemplate()
                {
                }
                /// <summary>
                /// The return type is object, so callers must cast the result to ViewCell to use it
                /// as a cell.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var itemTextLabel = new global::Xamarin.Forms.Label();
                    var stackPOUnitQty = new global::Xamarin.Forms.StackLayout();
                    var stackOriginalQuantity = new global::Xamarin.Forms.StackLayout();
                    var rowLayout = new global::Xamarin.Forms.StackLayout();
                    var cellQuantity = new global::Xamarin.Forms.ViewCell();
                    // The name scope belongs to the cell, not the page, so "stackOriginalQuantity"
                    // can only be found by FindByName from inside this cell, and each cell has its
                    // own copy.
                    var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                    global::Xamarin.Forms.Internals.NameScope.SetNameScope(cellQuantity, nameScope);
                    ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("stackOriginalQuantity", stackOriginalQuantity);
                    // A new StackLayout has no StyleId yet, so this always sets it to the
                    // registered name.
                    stackOriginalQuantity.StyleId = stackOriginalQuantity.StyleId ?? "stackOriginalQuantity";
                    rowLayout.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
					// Thickness(0, 5) gives no horizontal margin and 5 units above and below,
					// spacing the rows apart.
					rowLayout.Margin = new global::Xamarin.Forms.Thickness(0, 5);
                    stackPOUnitQty.Orientation = global::Xamarin.Forms.StackOrientation.Vertical;
                    itemTextLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("ItemText"));
					itemTextLabel.FontSize = 15;
                    itemTextLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Start;
                    itemTextLabel.LineBreakMode = global::Xamarin.Forms.LineBreakMode.WordWrap;
                    stackPOUnitQty.Children.Add(itemTextLabel);
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(itemTextLabel, new global::System.Uri("Views\\DeliveryConfirm.xaml" + ";assembly=" + "NORTALIX", global::System.UriKind.RelativeOrAbsolute), 160, 78);
                    // The fixed 180-unit width keeps the quantity column the same size whatever
                    // the item text's length.
                    stackOriginalQuantity.WidthRequest = 180;
                    stackOriginalQuantity.ClassId = "OrnQty";
                    stackOriginalQuantity.Orientation = global::Xamarin.Forms.StackOrientation.Vertical;
                    stackOriginalQuantity.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.EndAndExpand;
					var poQtyLabel = new Label();
                    // The format drops trailing zeros and keeps at most three decimals: 2.50 shows
                    // as "2.5", 3 as "3", and 1.23456 rounds to "1.235". The decimal separator
                    // follows the current culture.
                    poQtyLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("UnitQuantity", stringFormat: "{0:0.###}"));
                    poQtyLabel.FontSize = 15;
					poQtyLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                    stackOriginalQuantity.Children.Add(poQtyLabel);
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(poQtyLabel, new global::System.Uri("Views\\DeliveryConfirm.xaml" + ";assembly=" + "NORTALIX", global::System.UriKind.RelativeOrAbsolute), 162, 82);
                    var unitLabel = new global::Xamarin.Forms.Label();
                    // The unit sits in a separate label under the quantity, because the stack is
                    // vertical.
                    unitLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("QuantityUnit"));
                    unitLabel.FontSize = 14;
                    unitLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
                    stackOriginalQuantity.Children.Add(unitLabel);
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(unitLabel, new global::System.Uri("Views\\DeliveryConfirm.xaml" + ";assembly=" + "NORTALIX", global::System.UriKind.RelativeOrAbsolute), 163, 82);
                    // The parent stack is vertical, so adding this after the label places the
                    // quantity block below the item text, not beside it.
                    stackPOUnitQty.Children.Add(stackOriginalQuantity);
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(stackOriginalQuantity, new global::System.Uri("Views\\DeliveryConfirm.xaml" + ";assembly=" + "NORTALIX", global::System.UriKind.RelativeOrAbsolute), 161, 78);
                    rowLayout.Children.Add(stackPOUnitQty);
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(stackPOUnitQty, new global::System.Uri("Views\\DeliveryConfirm.xaml" + ";assembly=" + "NORTALIX", global::System.UriKind.RelativeOrAbsolute), 159, 74);
                    // The row becomes the cell's only view. Nothing beyond its single child stack
                    // is added to it.
                    cellQuantity.View = rowLayout;
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(rowLayout, new global::System.Uri("Views\\DeliveryConfirm.xaml" + ";assembly=" + "NORTALIX", global::System.UriKind.RelativeOrAbsolute), 158, 70);
                    return cellQuantity;
                }
            }
        }
        /// <summary>
        /// One row of a delivery note's item list (CreateDeliveryCell): the row
        /// DeliveryCellTemplates.ItemCellTemplate builds.
        /// </summary>
        private object CreateItemCell()
        {
            // The object initializer sets root before LoadDataTemplate runs, so the page is
            // already attached when the cell is built.
            return new DeliveryCellTemplates.ItemCellTemplate { root = this }.LoadDataTemplate();
        }

        private sealed partial class UnusedTemplate
        {
            internal object[] parentValues;
            internal DeliveryConfirm root;
            public UnusedTemplate()
            {
            }
        }
    }
}
