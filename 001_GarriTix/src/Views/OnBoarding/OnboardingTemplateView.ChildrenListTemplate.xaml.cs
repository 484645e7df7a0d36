/*
 * Builds in code the view for an onboarding step that lists children. It is a single-column grid
 * whose first four auto-height rows hold a title, a subtitle, a bound list of children and an add
 * button. Styles are fetched by key through a local helper, texts come from localized resources,
 * and the list and button bind to members of the inherited binding context.
 */
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.OnBoarding;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;

namespace GarriTix.Views.OnBoarding;

public partial class OnboardingTemplateView : global::EvriLia.Maui.Views.TemplateBaseContentPage
{
	private sealed partial class ge
	{
		internal object LoadDataTemplate()
		{
			// Checks root's own resource dictionary first and falls back to the application's
			// dictionary, whose indexer throws if the key exists in neither.
			object Resource(string key) =>
				root.Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

			// Seven rows are declared and rows 0 to 3 are filled below, so the star row at index 4
			// takes any leftover height.
			var grid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Star)),
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Star),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto))
			};
			grid.SetValue(VisualElement.StyleProperty, Resource("GridOnboardingTemplateStyleBase"));

			var title = new Label
			{
				Margin = new Thickness(0),
				HorizontalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(title, 0);
			title.SetValue(VisualElement.StyleProperty, Resource("LabelStyleBabyLarge"));
			title.Text = AppResources.Do_You_Have_Kids;
			grid.Children.Add(title);

			var subtitle = new Label
			{
				Margin = new Thickness(0, 0, 0, 16),
				HorizontalTextAlignment = TextAlignment.Center
			};
			Grid.SetRow(subtitle, 1);
			subtitle.SetValue(VisualElement.StyleProperty, Resource("LabelStyleNormalMedium"));
			subtitle.Text = AppResources.Add_Your_Children_and_You_Can_Follow_Their_Development_And_More;
			grid.Children.Add(subtitle);

			var childrenList = new VerticalStackLayout
			{
				Spacing = 8
			};
			Grid.SetRow(childrenList, 2);
			// The path is relative to the inherited BindingContext, and BindableLayout adds one
			// child view per item in Children.
			childrenList.SetBinding(BindableLayout.ItemsSourceProperty, nameof(ChildrenTemplateModel.Children));
			// Each item view comes from the LoadDataTemplate of a new gf that is handed the same
			// root.
			BindableLayout.SetItemTemplate(childrenList, new DataTemplate(new gf { root = root }.LoadDataTemplate));
			grid.Children.Add(childrenList);

			var addChildButton = new TmButton
			{
				Margin = new Thickness(0, 16)
			};
			Grid.SetRow(addChildButton, 3);
			// TmButton takes its style through ControlStyleProperty, not
			// VisualElement.StyleProperty as the labels do.
			addChildButton.SetValue(TmButton.ControlStyleProperty, Resource("ButtonStyleSmallPrimary"));
			addChildButton.SetBinding(TmButton.CommandProperty, nameof(ChildrenTemplateModel.AddChildCommand));
			addChildButton.SetValue(TmButton.TitleTextProperty, AppResources.Plus_Add_More_Children);
			grid.Children.Add(addChildButton);

			return grid;
		}
	}
}
