/*
 * Builds the item view for one stage section in code. A single-cell root grid holds two
 * overlapping parts: a text block with subtitle, title and body, and a card with a prompt and an
 * add button. Both parts are driven by the same AddPregnancyOrChildSection binding, so only one is
 * visible at a time. Every binding resolves against the item's own context, except the button
 * command, which is taken from the page's view model. Styles are looked up through FindResource.
 */
using CommunityToolkit.Maui.Converters;
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.Stage;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Views.Stage;

public partial class StagesViewV2 : EvriLia.Maui.Views.BaseContentPage
{
	private sealed partial class eo
	{
		internal object LoadDataTemplate()
		{
			var rootGrid = new Grid();

			var sectionGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto)
				}
			};
			// The top margin comes from the item, so each section can set its own spacing from the
			// section above it.
			sectionGrid.SetBinding(View.MarginProperty, new Binding("SectionTopMargin"));
			// The inverted converter shows this block when AddPregnancyOrChildSection is false.
			// The card at the border below shows in the opposite case.
			sectionGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("AddPregnancyOrChildSection", converter: (IValueConverter)FindResource("InvertedBoolConverter")));

			var subTitleLabel = new Label();
			subTitleLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleBoldSmall"));
			subTitleLabel.TextColor = AppColors.Primary500Color;
			subTitleLabel.SetBinding(Label.TextProperty, new Binding("SectionSubTitle"));
			sectionGrid.Children.Add(subTitleLabel);

			var titleLabel = new Label();
			Grid.SetRow(titleLabel, 1);
			titleLabel.Margin = new Thickness(0d);
			// When SectionTitle is null or empty, the label is hidden, so its Auto row collapses
			// and no gap is left between the subtitle and the body.
			titleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SectionTitle", converter: new IsStringNotNullOrEmptyConverter()));
			titleLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleBabyXLarge"));
			titleLabel.SetBinding(Label.TextProperty, new Binding("SectionTitle"));
			sectionGrid.Children.Add(titleLabel);

			var textLabel = new Label();
			Grid.SetRow(textLabel, 2);
			textLabel.TextColor = AppColors.Gray900Color;
			textLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleNormalMedium"));
			textLabel.SetBinding(Label.TextProperty, new Binding("SectionText"));
			sectionGrid.Children.Add(textLabel);

			rootGrid.Children.Add(sectionGrid);

			var addBorder = new Border();
			// Bound to the same flag as the text block, but not inverted. Both parts sit in the
			// root grid's only cell.
			addBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("AddPregnancyOrChildSection"));
			addBorder.SetValue(VisualElement.StyleProperty, FindResource("Primary200RoundCornerBorderStyle"));
			addBorder.Margin = new Thickness(0d, 16d, 0d, 0d);

			// The Star rows above and below the two Auto rows split the spare height of 210, which
			// centres the label and button vertically.
			var addGrid = new Grid
			{
				HeightRequest = 210d,
				RowDefinitions =
				{
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Star)
				}
			};

			var addInfoLabel = new Label();
			Grid.SetRow(addInfoLabel, 1);
			addInfoLabel.Margin = new Thickness(30d, 0d, 30d, 20d);
			addInfoLabel.HorizontalTextAlignment = TextAlignment.Center;
			addInfoLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleBoldMediumPrimary500"));
			// Fixed localized text, assigned once rather than bound.
			addInfoLabel.Text = AppResources.Add_Pregnancy_Or_Child_And_Get_Personalized_Content_In_The_GarriTix;
			addGrid.Children.Add(addInfoLabel);

			var addButton = new TmButton();
			Grid.SetRow(addButton, 2);
			addButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleLargePrimary"));
			// The command is not on the section item. The relative source walks up to the nearest
			// ancestor whose BindingContext is a StagesViewModelV2.
			addButton.SetBinding(TmButton.CommandProperty, new Binding(
				"AddPregnancyOrChildCommand",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StagesViewModelV2))));
			addButton.HorizontalOptions = LayoutOptions.Center;
			addButton.SetValue(TmButton.TitleTextProperty, AppResources.Add_Pregnancy_Or_Child);
			addButton.VerticalOptions = LayoutOptions.Start;
			addGrid.Children.Add(addButton);

			addBorder.Content = addGrid;
			rootGrid.Children.Add(addBorder);

			return rootGrid;
		}

		private object FindResource(string key)
		{
			// Parents are checked in the order of parentValues, and the first one that defines the
			// key wins.
			foreach (var parent in parentValues)
			{
				if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
				{
					return value;
				}
			}

			// Application-level resources are used only when no parent defines the key.
			return Application.Current.Resources[key];
		}
	}
}
