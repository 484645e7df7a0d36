namespace GarriTix.Views.Story {
    using global::Microsoft.Maui;
    using global::Microsoft.Maui.Controls;
    using global::Microsoft.Maui.Controls.Internals;
    using global::GarriTix.Resources.Translations;
    using global::GarriTix.Services.ApiService.Models;
    using global::GarriTix.ViewModels.Story;
    using global::EvriLia.Maui.Controls;

    public partial class StoryView : global::EvriLia.Maui.Views.BaseContentPage {

        private ViewCell CreateStoryItemCell() {
            var cell = new ViewCell();
            var grid = new Grid();

            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);

            var titleLabel = new Label();
            nameScope.RegisterName("TitleLabel", titleLabel);
            if (titleLabel.StyleId == null) {
                titleLabel.StyleId = "TitleLabel";
            }

            grid.SetValue(VisualElement.StyleProperty, GetResource("StoryItemGrid16X0Style"));
            grid.ColumnDefinitions = new ColumnDefinitionCollection {
                new ColumnDefinition(GridLength.Star)
            };
            grid.RowDefinitions = new RowDefinitionCollection {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(60D)),
                new RowDefinition(new GridLength(35D)),
                new RowDefinition(GridLength.Auto)
            };

            titleLabel.HorizontalOptions = LayoutOptions.Center;
            titleLabel.HorizontalTextAlignment = TextAlignment.Center;
            titleLabel.LineBreakMode = LineBreakMode.WordWrap;
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Text)));
            titleLabel.SetValue(VisualElement.StyleProperty, GetResource("LabelStyleBabyXxMedium"));
            titleLabel.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(titleLabel);

            var optionsLayout = new VerticalStackLayout {
                Margin = new Thickness(0D, 16D, 0D, 0D),
                Spacing = 16D
            };
            Grid.SetRow(optionsLayout, 1);
            optionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(StoryItem.Options)));
            BindableLayout.SetItemTemplate(optionsLayout, new DataTemplate(CreateOptionView));
            grid.Children.Add(optionsLayout);

            var voteButton = new TmButton();
            Grid.SetRow(voteButton, 2);
            voteButton.Margin = new Thickness(0D, 16D, 0D, 0D);
            voteButton.SetValue(TmButton.ControlStyleProperty, GetResource("ButtonStyleSmallPrimary"));
            voteButton.SetBinding(TmButton.CommandProperty, new Binding(
                nameof(StoryViewModel.VoteTappedCommand),
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
            voteButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
            voteButton.HorizontalOptions = LayoutOptions.Center;
            voteButton.SetValue(TmButton.IsValidProperty, true);
            voteButton.SetValue(TmButton.TitleTextProperty, AppResources.Vote);
            grid.Children.Add(voteButton);

            var publishedLabel = new Label();
            Grid.SetRow(publishedLabel, 3);
            publishedLabel.HorizontalOptions = LayoutOptions.Center;
            publishedLabel.SetValue(VisualElement.StyleProperty, GetResource("LabelStyleNormalMicro"));
            publishedLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Published)));
            grid.Children.Add(publishedLabel);

            var separator = new BoxView();
            Grid.SetRow(separator, 4);
            separator.SetValue(VisualElement.StyleProperty, GetResource("StoryItemSeparatorLineTopStyle"));
            grid.Children.Add(separator);

            cell.View = grid;
            return cell;
        }

        private object GetResource(string key) {
            if (Resources.TryGetValue(key, out var value)) {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            return null;
        }
    }
}
