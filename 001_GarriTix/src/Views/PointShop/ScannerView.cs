/*
 * Builds in code a bordered card with a large points figure, its unit label and a membership level
 * strip, all bound to ScannerCarouselItem properties on the card's binding context.
 * LoadDataTemplate creates the elements and sets their layout and colors. It gets each named style
 * through FindStaticResource, which looks in the parent elements' resources before the
 * application's.
 */
using GarriTix.Behaviors;
using GarriTix.Controls;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PointShop
{
	public partial class ScannerView : BaseContentPage
	{
		private sealed partial class ev
		{
			internal object LoadDataTemplate()
			{
				Border border = new Border();
				Grid grid = new Grid();
				Label pointsLabel = new Label();
				Label pointsUnitLabel = new Label();
				MebershipLevelsView membershipLevelsView = new MebershipLevelsView();
				// Gives each created card its own name scope rather than sharing the page's.
				NameScope.SetNameScope(border, new NameScope());

				border.SetValue(VisualElement.StyleProperty, FindStaticResource("StandardBorderJustRundCornerStyle"));
				border.HeightRequest = 291;

				grid.BackgroundColor = AppColors.Primary200Color;
				// Four rows and two columns: the points label sits in the first row and column,
				// and the membership view fills the last row across both columns.
				grid.RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto));
				grid.ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Auto),
					new ColumnDefinition(GridLength.Star));

				pointsLabel.Margin = new Thickness(16, 16, 6, 0);
				pointsLabel.FontSize = 60;
				pointsLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelStyleBabyLarge"));
				pointsLabel.TextColor = AppColors.Primary500Color;
				pointsLabel.VerticalOptions = LayoutOptions.End;
				pointsLabel.VerticalTextAlignment = TextAlignment.End;

				// The points label has no Text binding; PointsText is bound to this behavior's
				// Value instead, with a Duration of 1000.
				NumericTextAnimationBehavior pointsAnimation = new NumericTextAnimationBehavior();
				pointsAnimation.SetBinding(NumericTextAnimationBehavior.ValueProperty, new Binding(nameof(ScannerCarouselItem.PointsText)));
				pointsAnimation.SetValue(NumericTextAnimationBehavior.DurationProperty, 1000);
				pointsLabel.Behaviors.Add(pointsAnimation);
				grid.Children.Add(pointsLabel);

				Grid.SetColumn(pointsUnitLabel, 2);
				pointsUnitLabel.Text = AppResources.Brivano_Points;
				pointsUnitLabel.Margin = new Thickness(0, 0, 0, 8);
				pointsUnitLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelStyleNormalMedium"));
				pointsUnitLabel.TextColor = AppColors.Primary500Color;
				pointsUnitLabel.VerticalOptions = LayoutOptions.End;
				pointsUnitLabel.VerticalTextAlignment = TextAlignment.End;
				grid.Children.Add(pointsUnitLabel);

				membershipLevelsView.Margin = new Thickness(0, 16, 0, 36);
				Grid.SetRow(membershipLevelsView, 3);
				Grid.SetColumnSpan(membershipLevelsView, 2);
				// The item controls both whether the strip shows and which level it displays.
				membershipLevelsView.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(ScannerCarouselItem.ShowMemberShipLevel)));
				membershipLevelsView.SetBinding(MebershipLevelsView.MembershipLevelProperty, new Binding(nameof(ScannerCarouselItem.MemberShipLevel)));
				grid.Children.Add(membershipLevelsView);

				border.Content = grid;
				return border;
			}

			/// <summary>
			/// Checks each parentValues entry in order and returns the first VisualElement resource
			/// match, then falls back to application resources.
			/// </summary>
			private object FindStaticResource(string key)
			{
				if (parentValues != null)
				{
					foreach (object parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
						{
							return value;
						}
					}
				}

				// Stays null when there is no current Application, no resource dictionary or no
				// matching key, so callers get null for an unknown key.
				object appValue = null;
				Application.Current?.Resources?.TryGetValue(key, out appValue);
				return appValue;
			}
		}
	}
}
