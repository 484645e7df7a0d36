/*
 * Builds in code the cell for an image campaign story item: a ViewCell holding a six-row grid with
 * a bordered image, title, campaign button, published label and separator. Texts and the image
 * bind to the item the cell shows. The button's command comes from the StoryViewModel found up the
 * tree and receives the item itself. Styles and converters come from application resources through
 * GetResource.
 */
using GarriTix.ViewModels.Story;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using EvriLia.Maui.Controls;

namespace GarriTix.Views.Story
{
	public partial class StoryView : EvriLia.Maui.Views.BaseContentPage
	{
		private sealed partial class StoryItemTemplate
		{
			internal object LoadDataTemplate()
			{
				var image = new Image();
				var border = new Border();
				var titleLabel = new Label();
				var campaignButton = new TmButton();
				var publishedLabel = new Label();
				var separator = new BoxView();
				var grid = new Grid();
				var cell = new ViewCell();

				// Each call makes a new name scope on its own cell, so every cell resolves its own
				// CampaignButton; the same name fills StyleId when none is set.
				var nameScope = new NameScope();
				NameScope.SetNameScope(cell, nameScope);
				((INameScope)nameScope).RegisterName("CampaignButton", campaignButton);
				if (campaignButton.StyleId == null)
					campaignButton.StyleId = "CampaignButton";

				grid.Style = (Style)GetResource("StoryItemGrid16X0Style");
				// Nothing is placed in row 2, so this Auto row has no content to size it.
				grid.RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto));

				border.Style = (Style)GetResource("StandardBorderJustRundCornerStyle");
				image.Aspect = Aspect.AspectFit;
				image.SetBinding(Image.SourceProperty, new Binding("ImageUrl"));
				// Width and height both bind to the item itself through one converter; only the
				// parameter string selects which value it returns.
				image.SetBinding(VisualElement.WidthRequestProperty, new Binding(".",
					converter: (IValueConverter)GetResource("TmImageHeightFromDisplayWidthConverter"),
					converterParameter: "Width_Margin_16"));
				image.SetBinding(VisualElement.HeightRequestProperty, new Binding(".",
					converter: (IValueConverter)GetResource("TmImageHeightFromDisplayWidthConverter"),
					converterParameter: "Height_LandscapeXXXX_Margin_16"));
				border.Content = image;
				// The border gets no row, so it lands in row 0.
				grid.Children.Add(border);

				Grid.SetRow(titleLabel, 1);
				titleLabel.HorizontalOptions = LayoutOptions.Center;
				titleLabel.HorizontalTextAlignment = TextAlignment.Center;
				titleLabel.Style = (Style)GetResource("LabelStyleBabyXxMedium");
				titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
				titleLabel.VerticalOptions = LayoutOptions.Center;
				grid.Children.Add(titleLabel);

				Grid.SetRow(campaignButton, 3);
				campaignButton.Margin = new Thickness(0, 16, 0, 0);
				campaignButton.SetValue(TmButton.ControlStyleProperty, GetResource("ButtonStyleSmallPrimary"));
				// FindAncestorBindingContext uses the first ancestor whose BindingContext is a
				// StoryViewModel, so taps run that page-level command while the next binding
				// passes this cell's item.
				campaignButton.SetBinding(TmButton.CommandProperty, new Binding("CampaignTappedCommand",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
				campaignButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
				campaignButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
				campaignButton.SetValue(TmButton.IsValidProperty, true);
				campaignButton.ScaleX = 1d;
				campaignButton.SetBinding(TmButton.TitleTextProperty, new Binding("CampaignButtonText"));
				campaignButton.VerticalOptions = LayoutOptions.CenterAndExpand;
				grid.Children.Add(campaignButton);

				Grid.SetRow(publishedLabel, 4);
				publishedLabel.HorizontalOptions = LayoutOptions.Center;
				publishedLabel.Style = (Style)GetResource("LabelStyleNormalMicro");
				publishedLabel.SetBinding(Label.TextProperty, new Binding("Published"));
				grid.Children.Add(publishedLabel);

				Grid.SetRow(separator, 5);
				separator.Style = (Style)GetResource("StoryItemSeparatorLineTopStyle");
				grid.Children.Add(separator);

				cell.View = grid;
				return cell;
			}

			/// <summary>
			/// Yields null without a current application or for a missing key; the casts above then
			/// give a null style or converter.
			/// </summary>
			private static object GetResource(string key)
			{
				object value = null;
				Application.Current?.Resources.TryGetValue(key, out value);
				return value;
			}
		}
	}
}
