/*
 * Builds, in code, the item template for products: a two-row grid with the centred name on top and
 * a packshot image in the second row, overlaid by a small intro image. Styles and converters are
 * looked up by key, first in the page's resources and then in the application's, and a missing key
 * gives null.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Views;
using EvriLia.Maui.Utilities.Localization;
using GarriTix.ViewModels.ComponentItemViewModel;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Utilities;
using EvriLia.Maui.Converters;
using GarriTix.Services.ApiService.Models;

namespace GarriTix.Views.WeightHeight;

public partial class WeightHeightView : BaseContentPage
{
	public WeightHeightView()
	{
		InitializeComponent();
	}

	private DataTemplate CreateProductTemplate()
	{
		// The factory runs once per displayed item, so each item gets its own controls, and the
		// bindings resolve against that item's ProductsItem context.
		return new DataTemplate(() =>
		{
			var grid = new Grid
			{
				Margin = new Thickness(0d, 0d, 0d, 0d),
				ColumnDefinitions = { new ColumnDefinition(GridLength.Star) },
				RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) }
			};

			var nameLabel = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = AppColors.Primary500Color,
				HorizontalTextAlignment = TextAlignment.Center,
				Style = GetStaticResource("LabelStyleBabyLarge") as Style
			};
			Grid.SetRow(nameLabel, 0);
			nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(ProductsItem.Name)));
			grid.Children.Add(nameLabel);

			var packshotImage = new Image
			{
				Aspect = Aspect.AspectFit,
				HeightRequest = 250d
			};
			Grid.SetRow(packshotImage, 1);
			packshotImage.SetBinding(Image.SourceProperty, new Binding(nameof(ProductsItem.PackshotImage)));
			// Binding to "." passes the whole item, not a single property, to the converter
			// together with the parameter string.
			packshotImage.SetBinding(VisualElement.WidthRequestProperty, new Binding(
				".",
				converter: GetStaticResource("TmImageHeightFromDisplayWidthConverter") as IValueConverter,
				converterParameter: "Width_Margin_16"));
			grid.Children.Add(packshotImage);

			var introImage = new Image
			{
				Margin = new Thickness(0d, 16d),
				Aspect = Aspect.AspectFit,
				HeightRequest = 100d,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.End,
				WidthRequest = 30d
			};
			// It shares row 1 and is added later, so it is drawn over the packshot, and its End
			// alignment pins it to the bottom-right corner.
			Grid.SetRow(introImage, 1);
			introImage.SetBinding(Image.SourceProperty, new Binding(
				nameof(ProductsItem.IntroImage),
				converter: GetStaticResource("TmStringToImageSourceConverter") as IValueConverter));
			grid.Children.Add(introImage);

			return grid;
		});
	}

	private object GetStaticResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;

		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;

		return null;
	}
}
