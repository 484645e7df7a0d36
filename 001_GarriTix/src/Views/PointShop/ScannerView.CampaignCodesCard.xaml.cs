/*
 * Builds the campaign-codes card for the scanner page in code and wires the page to a
 * ScannerViewModel taken from the IoC container. The card shows an animated count beside a text
 * label, a description and a point-shop button. The count and label bind by path to whatever
 * binding context the card inherits. The button searches up the tree for the page's view model
 * instead. Styles come from GetResource, which checks page resources before application resources.
 */
using GarriTix.Behaviors;
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.PointShop;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Helpers;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PointShop;

public partial class ScannerView : BaseContentPage
{
	public ScannerView()
	{
		InitializeComponent();

        // The view model is resolved after InitializeComponent and then assigned as
        // BindingContext, so XAML bindings resolve against it once it is set.
        viewModel = IoCHelper.GetInstance<ScannerViewModel>();
        BindingContext = viewModel;
	}

	private View CreateCampaignCodesItemView()
	{
		var campaignCodesCountLabel = new Label
		{
			TextColor = AppColors.Primary500Color,
			HorizontalOptions = LayoutOptions.End,
			Margin = new Thickness(0),
			Style = GetResource("LabelStyleBabyXLarge") as Style
		};

		var numericAnimation = new NumericTextAnimationBehavior();
		// CampaignCodesText is bound to the behavior rather than to the label's Text, so the
		// behavior produces the displayed number and is given a duration of 1000.
		numericAnimation.SetBinding(NumericTextAnimationBehavior.ValueProperty, new Binding("CampaignCodesText"));
		numericAnimation.SetValue(NumericTextAnimationBehavior.DurationProperty, 1000);
		campaignCodesCountLabel.Behaviors.Add(numericAnimation);

		var campaignCodesLabel = new Label
		{
			TextColor = AppColors.Primary500Color,
			HorizontalOptions = LayoutOptions.Start,
			Margin = new Thickness(4, 0, 0, 0),
			Style = GetResource("LabelStyleBabyXLarge") as Style
		};
		// Column 1 puts the text to the right of the count, which stays in the default column 0;
		// both columns are Auto, so the centered pair is only as wide as its text.
		Grid.SetColumn(campaignCodesLabel, 1);
		campaignCodesLabel.SetBinding(Label.TextProperty, new Binding("CampaignCodesLabelText"));

		var campaignCodesGrid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Auto)
			},
			HorizontalOptions = LayoutOptions.Center,
			Margin = new Thickness(0, 0, 0, 8)
		};
		campaignCodesGrid.Children.Add(campaignCodesCountLabel);
		campaignCodesGrid.Children.Add(campaignCodesLabel);

		var descriptionLabel = new Label
		{
			Text = AppResources.Collect_Campaign_Codes_And_More,
			HorizontalOptions = LayoutOptions.Center,
			Margin = new Thickness(16, 0, 16, 16),
			Style = GetResource("LabelStyleNormalMicro") as Style,
			HorizontalTextAlignment = TextAlignment.Center
		};

		var pointShopButton = new TmButton
		{
			Margin = new Thickness(0, 16, 0, 0),
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.End
		};
		pointShopButton.SetValue(TmButton.ControlStyleProperty, GetResource("ButtonStyleSmallPrimary"));
		// FindAncestorBindingContext binds to the nearest ancestor whose BindingContext is a
		// ScannerViewModel, so the command still resolves when the card's own context is a
		// different object.
		pointShopButton.SetBinding(TmButton.CommandProperty, new Binding(
			"ShowPointShopViewCommand",
			source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ScannerViewModel))));
		pointShopButton.SetValue(TmButton.TitleTextProperty, AppResources.Visit_Point_Shop);

		var contentLayout = new StackLayout
		{
			VerticalOptions = LayoutOptions.Center
		};
		contentLayout.Children.Add(campaignCodesGrid);
		contentLayout.Children.Add(descriptionLabel);
		contentLayout.Children.Add(pointShopButton);

		var contentGrid = new Grid
		{
			VerticalOptions = LayoutOptions.Fill
		};
		contentGrid.Children.Add(contentLayout);

		return new Border
		{
			Style = GetResource("Primary200RoundCornerBorderStyle") as Style,
			HeightRequest = 291,
			Content = contentGrid
		};
	}

	/// <summary>
	/// Page resources win over application resources with the same key. A miss in both returns
	/// null, and the "as Style" casts then leave that element unstyled instead of throwing.
	/// </summary>
	private object GetResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;

		if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
			return appValue;

		return null;
	}
}
