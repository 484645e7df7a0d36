/*
 * Builds, in code, the list cell for a true-or-false story item: a five-row, two-column grid
 * holding a fixed prompt, the item's text, a pair of answer buttons and its published label, above
 * a separator line. The item is the cell's binding context, so the labels read its Text and
 * Published properties. Each button binds its command to the nearest ancestor StoryViewModel and
 * passes the whole item as the parameter. Styles are dynamic resources looked up by key, so they
 * follow resource changes at runtime.
 */
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Story;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
    private sealed partial class dt
    {
        /// <summary>
        /// Returns the ViewCell typed as object; each call builds a new tree, so no two cells share
        /// controls.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var rootCell = new ViewCell();

            // Rows are, in order: prompt (50), item text (auto), buttons (80), published label
            // (35), separator (auto). The two equal star columns let the buttons sit side by side
            // and meet at the center.
            var root = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(50)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(80)),
                    new RowDefinition(new GridLength(35)),
                    new RowDefinition(GridLength.Auto)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                }
            };
            root.SetDynamicResource(VisualElement.StyleProperty, "StoryItemGrid16X0Style");

            var trueOrFalseLabel = new Label
            {
                Margin = new Thickness(25, 10, 25, 0),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = AppResources.True_Or_False,
                VerticalOptions = LayoutOptions.Center
            };
            // Spanning both columns centers the prompt across the full width instead of only the
            // left half.
            Grid.SetColumnSpan(trueOrFalseLabel, 2);
            trueOrFalseLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleBabySmall");
            root.Children.Add(trueOrFalseLabel);

            var titleTextLabel = new Label
            {
                Margin = new Thickness(25, 0, 25, 0),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(titleTextLabel, 1);
            Grid.SetColumnSpan(titleTextLabel, 2);
            titleTextLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleBabyXxMedium");
            // The path is resolved against the cell's binding context, the StoryItem shown in this
            // row.
            titleTextLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Text)));
            root.Children.Add(titleTextLabel);

            // Left column, aligned End, with a right margin of 4; the false button mirrors this
            // with Start and a left margin of 4, leaving an 8-unit gap on the center line.
            var trueButton = new TmButton
            {
                Margin = new Thickness(0, 16, 4, 0),
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetRow(trueButton, 2);
            trueButton.SetDynamicResource(TmButton.ControlStyleProperty, "ButtonStyleSmallPrimary");
            // The command lives on the page's view model, not on the item, so the binding walks up
            // the tree to the first ancestor whose BindingContext is a StoryViewModel.
            trueButton.SetBinding(TmButton.CommandProperty, new Binding(
                nameof(StoryViewModel.TappedOnTrueCommand),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
            // "." makes the parameter the StoryItem itself, so the command receives the item that
            // was answered.
            trueButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
            trueButton.IsValid = true;
            trueButton.TitleText = AppResources.True;
            root.Children.Add(trueButton);

            var falseButton = new TmButton
            {
                Margin = new Thickness(4, 16, 0, 0),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(falseButton, 2);
            // Column 1 puts this button in the right half; without it, it would lie over the true
            // button in column 0.
            Grid.SetColumn(falseButton, 1);
            falseButton.SetDynamicResource(TmButton.ControlStyleProperty, "ButtonStyleSmallPrimary");
            falseButton.SetBinding(TmButton.CommandProperty, new Binding(
                nameof(StoryViewModel.TappedOnFalseCommand),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
            falseButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
            falseButton.IsValid = true;
            falseButton.TitleText = AppResources.False;
            root.Children.Add(falseButton);

            var publishedLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(publishedLabel, 3);
            Grid.SetColumnSpan(publishedLabel, 2);
            publishedLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleNormalMicro");
            publishedLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Published)));
            root.Children.Add(publishedLabel);

            // Row 4 is auto-sized, so the separator's height comes from its style.
            var lineTop = new BoxView();
            Grid.SetRow(lineTop, 4);
            Grid.SetColumnSpan(lineTop, 2);
            lineTop.SetDynamicResource(VisualElement.StyleProperty, "StoryItemSeparatorLineTopStyle");
            root.Children.Add(lineTop);

            rootCell.View = root;
            return rootCell;
        }
    }
}
