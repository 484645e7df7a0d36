/*
 * Builds, in code, a list cell that shows one story item's result: its text, the options that were
 * answered, and when it was published, above a separator line. The private property creates a
 * fresh grid and cell on every read, so each access yields a separate view tree whose bindings
 * resolve against whatever BindingContext the cell later receives. Every style is fetched from the
 * page's Resources by key, so those keys must exist when the property is read.
 */
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
    public StoryView()
    {
        // Loads the page's XAML part; the property reads Resources, so it should only be used
        // after this has run.
        InitializeComponent();
    }

    /// <summary>
    /// Four rows top to bottom: text, answered options, a fixed 35-unit row for the publish label,
    /// and the separator.
    /// </summary>
    private ViewCell _storyItem16X0
    {
        get
        {
            var grid = new Grid
            {
                Style = (Style)Resources["StoryItemGrid16X0Style"],
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(35) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var textLabel = new Label
            {
                Margin = 0,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Resources["LabelStyleBabyXxMedium"]
            };
            textLabel.SetBinding(Label.TextProperty, new Binding("Text"));
            grid.Add(textLabel, 0, 0);

            var optionsLayout = new VerticalStackLayout
            {
                Margin = new Thickness(0, 16, 0, 16),
                Spacing = 10
            };
            // OneTime means the option list is read once when the context is set; replacing
            // AnsweredOptions later does not refresh it.
            optionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AnsweredOptions", BindingMode.OneTime));
            // Each option gets the same "answer_x" image next to its Header, whatever the option's
            // value.
            BindableLayout.SetItemTemplate(optionsLayout, new DataTemplate(() =>
            {
                var headerLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Style = (Style)Resources["LabelStyleBabyLarge"],
                    Margin = new Thickness(15, 5, 0, 0)
                };
                headerLabel.SetBinding(Label.TextProperty, new Binding("Header"));

                var answerImage = new Image
                {
                    Style = (Style)Resources["CircleImageStyle"],
                    Source = "answer_x"
                };

                var optionGrid = new Grid
                {
                    Style = (Style)Resources["StoryItemGridStyleTrue"]
                };
                optionGrid.Add(headerLabel, 0, 0);
                optionGrid.Add(answerImage, 1, 0);
                return optionGrid;
            }));
            grid.Add(optionsLayout, 0, 1);

            var publishedLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 5),
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)Resources["LabelStyleNormalMicro"]
            };
            // Also OneTime, so later changes to Published are not shown.
            publishedLabel.SetBinding(Label.TextProperty, new Binding("Published", BindingMode.OneTime));
            grid.Add(publishedLabel, 0, 2);

            var separator = new BoxView
            {
                Style = (Style)Resources["StoryItemSeparatorLineTopStyle"]
            };
            grid.Add(separator, 0, 3);

            return new ViewCell { View = grid };
        }
    }
}
