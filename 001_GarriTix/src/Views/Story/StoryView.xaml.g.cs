namespace GarriTix.Views.Story {

    public partial class StoryView : global::EvriLia.Maui.Views.BaseContentPage {

        private global::Microsoft.Maui.Controls.DataTemplate CreateArticleTemplate() {
            return new global::Microsoft.Maui.Controls.DataTemplate(() => {
                var grid = new global::Microsoft.Maui.Controls.Grid {
                    Padding = new global::Microsoft.Maui.Thickness(0d, 0d, 10d, 0d),
                    WidthRequest = 189d,
                    RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection(
                        new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto),
                        new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto)),
                    BackgroundColor = global::EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor
                };

                var thumbnailBorder = new global::Microsoft.Maui.Controls.Border {
                    HeightRequest = 126d,
                    Style = FindTemplateResource("StandardBorderJustRundCornerStyle") as global::Microsoft.Maui.Controls.Style
                };
                var thumbnail = new global::GarriTix.Controls.MonthlyCachedImage {
                    Aspect = global::Microsoft.Maui.Aspect.AspectFill
                };
                thumbnail.SetBinding(global::GarriTix.Controls.MonthlyCachedImage.CachedSourceProperty, new global::Microsoft.Maui.Controls.Binding("Thumbnail"));
                thumbnailBorder.Content = thumbnail;
                grid.Children.Add(thumbnailBorder);

                var popularArticleBorder = new global::Microsoft.Maui.Controls.Border {
                    StyleId = "FrmPopularArticle",
                    Padding = new global::Microsoft.Maui.Thickness(8d, 4d),
                    Margin = new global::Microsoft.Maui.Thickness(8d),
                    BackgroundColor = global::EvriLia.Maui.Resources.Theming.AppColors.Primary500Color,
                    Stroke = global::Microsoft.Maui.Controls.Brush.Transparent,
                    HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.End,
                    Style = FindTemplateResource("StandardBorderJustRundCorner4Style") as global::Microsoft.Maui.Controls.Style,
                    VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Start
                };
                popularArticleBorder.SetBinding(global::Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new global::Microsoft.Maui.Controls.Binding("PopularArticle"));
                popularArticleBorder.Content = new global::Microsoft.Maui.Controls.Label {
                    HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center,
                    Margin = new global::Microsoft.Maui.Thickness(0d),
                    LineHeight = 1d,
                    Style = FindTemplateResource("LabelStyleNormalSmall") as global::Microsoft.Maui.Controls.Style,
                    TextColor = global::EvriLia.Maui.Resources.Theming.AppColors.WhiteColor,
                    Text = global::GarriTix.Resources.Translations.AppResources.Tips_For_You,
                    VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center,
                    VerticalTextAlignment = global::Microsoft.Maui.TextAlignment.Center
                };
                grid.Children.Add(popularArticleBorder);

                var titleLabel = new global::Microsoft.Maui.Controls.Label {
                    StyleId = "TitleLabel",
                    HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Fill,
                    LineBreakMode = global::Microsoft.Maui.LineBreakMode.WordWrap,
                    MaxLines = 2,
                    Style = FindTemplateResource("LabelStyleBoldMedium") as global::Microsoft.Maui.Controls.Style,
                    VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Start
                };
                global::Microsoft.Maui.Controls.Grid.SetRow(titleLabel, 1);
                titleLabel.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("ArticleTitle"));
                grid.Children.Add(titleLabel);

                return grid;
            });
        }

        private object FindTemplateResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var pageValue)) {
                return pageValue;
            }
            var application = global::Microsoft.Maui.Controls.Application.Current;
            if (application != null && application.Resources.TryGetValue(key, out var appValue)) {
                return appValue;
            }
            return null;
        }
    }
}
