/*
 * Builds in code the list cell that shows one delivery note in the detail popup. The cell has a
 * bold delivery number, a header with seal, goods-issue weight, shipping point and ship-to, and
 * then damage, return and item sections, each with a count row above a nested list. Value labels
 * and lists bind to the cell's own BindingContext. Caption text is looked up by key in the
 * Resources indexer of RootContent's BindingContext.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
	public partial class DeliveryNoteDetailPopup : PopupPage
	{
		/// <summary>
		/// Creates a new view tree on each call, so no views are shared between cells.
		/// </summary>
		private ViewCell CreateDeliveryNoteCell()
		{
			var deliveryNoLabel = new Label
			{
				FontSize = 20,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				TextColor = Color.FromHex("#2196F3"),
				FontAttributes = FontAttributes.Bold,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			deliveryNoLabel.SetBinding(Label.TextProperty, "DeliveryNo");

			var sealRow = new StackLayout { Orientation = StackOrientation.Horizontal };
			sealRow.Children.Add(CreateCaptionLabel("SealNo", 15, LayoutOptions.Start));
			sealRow.Children.Add(CreateValueLabel("SAPSealNo", 15, LayoutOptions.EndAndExpand));

			// The unit text goes through CreateCaptionLabel, so it comes from the Resources lookup
			// under the key SAPGIWeightUnit and not from the delivery note itself.
			var weightUnitLabel = CreateCaptionLabel("SAPGIWeightUnit", 15, LayoutOptions.End);
			weightUnitLabel.FontAttributes = FontAttributes.Bold;

			var weightRow = new StackLayout { Orientation = StackOrientation.Horizontal };
			weightRow.Children.Add(CreateCaptionLabel("GIWeight", 15, LayoutOptions.Start));
			// The custom format keeps at most two decimals and drops trailing zeros: 12.0 shows as
			// 12, 12.5 as 12.5 and 12.346 as 12.35.
			weightRow.Children.Add(CreateValueLabel("SAPGIWeight", 15, LayoutOptions.EndAndExpand, "{0:0.##}"));
			weightRow.Children.Add(weightUnitLabel);

			var shippingRow = new StackLayout { Orientation = StackOrientation.Vertical };
			shippingRow.Children.Add(CreateNameGrid("ShippingPoint", "ShippingName"));

			var shipToRow = new StackLayout { Orientation = StackOrientation.Vertical };
			shipToRow.Children.Add(CreateNameGrid("ShipTo", "ShipToName"));

			var headerLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Margin = new Thickness(5, 0, 5, 0),
				Children = { sealRow, weightRow, shippingRow, shipToRow }
			};

			var damageSection = new StackLayout
			{
				Children =
				{
					CreateSummaryRow("DamageSummary", "DamageCount", Color.DarkRed),
					CreateDetailList("Damages", new DataTemplate(CreateDamageCell))
				}
			};
			// Height comes from the bound DamageHeight value rather than from measuring the nested
			// list. A false IsVisibleDM hides the whole damage block, summary row included.
			damageSection.SetBinding(VisualElement.HeightRequestProperty, "DamageHeight");
			damageSection.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleDM");

			var returnSection = new StackLayout
			{
				BackgroundColor = Color.White,
				Children =
				{
					CreateSummaryRow("ReturnSummary", "ReturnCount", Color.DarkRed),
					CreateDetailList("Returns", new DataTemplate(CreateReturnCell))
				}
			};
			returnSection.SetBinding(VisualElement.HeightRequestProperty, "ReturnHeight");
			returnSection.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleRT");

			var itemListLayout = new StackLayout
			{
				Children = { CreateDetailList("Items", new DataTemplate(CreateItemCell)) }
			};

			var itemSection = new StackLayout
			{
				BackgroundColor = Color.White,
				Children =
				{
					CreateSummaryRow("ItemSummay", "ItemCount", Color.FromHex("#171717")),
					itemListLayout
				}
			};
			// Unlike the damage and return sections, the item section has no IsVisible binding, so
			// only its height follows the bound ItemHeight.
			itemSection.SetBinding(VisualElement.HeightRequestProperty, "ItemHeight");

			var detailLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(5, 15, 0, 0),
				BackgroundColor = Color.White,
				Children = { damageSection, returnSection, itemSection }
			};

			var rootLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				Padding = new Thickness(5),
				Children = { deliveryNoLabel, headerLayout, detailLayout }
			};

			return new ViewCell { View = rootLayout };
		}

		private Label CreateCaptionLabel(string resourceKey, double fontSize, LayoutOptions horizontalOptions)
		{
			var label = new Label { FontSize = fontSize, HorizontalOptions = horizontalOptions };
			// The source is set explicitly to RootContent, so the caption ignores the cell's own
			// BindingContext and reads the Resources entry named by resourceKey.
			label.SetBinding(Label.TextProperty, new Binding("BindingContext.Resources[" + resourceKey + "]", source: RootContent));
			return label;
		}

		private static Label CreateValueLabel(string path, double fontSize, LayoutOptions horizontalOptions, string stringFormat = null)
		{
			var label = new Label
			{
				FontSize = fontSize,
				HorizontalOptions = horizontalOptions,
				FontAttributes = FontAttributes.Bold
			};
			// When stringFormat is null, the bound value is shown without extra formatting.
			label.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
			return label;
		}

		private Grid CreateNameGrid(string captionKey, string namePath)
		{
			var grid = new Grid();
			// Star widths of 25 and 75 give the caption one quarter of the row and the name three
			// quarters, with the name aligned to the end of its column.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
			grid.Children.Add(CreateCaptionLabel(captionKey, 13, LayoutOptions.Start), 0, 0);
			grid.Children.Add(CreateValueLabel(namePath, 13, LayoutOptions.End), 1, 0);
			return grid;
		}

		private StackLayout CreateSummaryRow(string summaryKey, string countPath, Color textColor)
		{
			var summaryLabel = CreateCaptionLabel(summaryKey, 16, LayoutOptions.StartAndExpand);
			summaryLabel.TextColor = textColor;
			summaryLabel.FontAttributes = FontAttributes.Bold;

			var countSpan = new Span();
			countSpan.SetBinding(Span.TextProperty, countPath);
			var listSpan = new Span();
			listSpan.SetBinding(Span.TextProperty, new Binding("BindingContext.Resources[List]", source: RootContent));

			// The spans join into "(count List)". For example, a DamageCount of 3 and a List
			// resource of "items" give "(3 items)". The parentheses and the space are fixed text.
			var countLabel = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				FontSize = 16,
				TextColor = textColor,
				FontAttributes = FontAttributes.Bold,
				FormattedText = new FormattedString
				{
					Spans =
					{
						new Span { Text = "(" },
						countSpan,
						new Span { Text = " " },
						listSpan,
						new Span { Text = ")" }
					}
				}
			};

			return new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children = { summaryLabel, countLabel }
			};
		}

		private static ListView CreateDetailList(string itemsPath, DataTemplate itemTemplate)
		{
			var list = new ListView
			{
				HasUnevenRows = true,
				Margin = new Thickness(0),
				BackgroundColor = Color.White,
				SeparatorColor = Color.Transparent,
				IsTabStop = true,
				IsEnabled = false,
				ItemTemplate = itemTemplate
			};
			list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
			return list;
		}
	}
}
