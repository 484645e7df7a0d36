/*
 * Builds a page template in code: one root grid that holds two overlapping grids, a welcome screen
 * and a join-family screen. Each screen's visibility is bound to its own flag on the binding
 * context. Styles and the image converter are found by key, first in the resources of the elements
 * in parentValues and then in the application resources. Elements go into rows by index, and the
 * star rows above and below them center the content vertically.
 */
#pragma warning disable
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using GarriTix.Resources.Translations;

namespace GarriTix.Views.OnBoarding {
    public partial class OnboardingTemplateView : global::EvriLia.Maui.Views.TemplateBaseContentPage {

        private sealed partial class gc {
            /// <summary>
            /// Each call creates a new element tree. The tree expects the binding context to supply
            /// ShowWelcomeFamily, WelcomeImageString, ShowJoinFamily, MainTitle and SubTitle.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new Grid();
                // If the key is not found, FindResource returns null and the cast gives a null
                // style, so the element keeps its default look instead of throwing.
                root.Style = (Style)FindResource("GridOnboardingTemplateStyleBase");

                // There are seven rows: a star row, three auto rows for the image, title and
                // subtitle, another star row, an empty auto row, and a fixed 10-unit bottom row.
                // The two star rows split the spare height equally, which centers rows 1 to 3.
                var welcomeGrid = new Grid {
                    RowDefinitions = {
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(new GridLength(10d))
                    },
                    VerticalOptions = LayoutOptions.Fill
                };
                // No converter is set on this binding, so ShowWelcomeFamily must already be a
                // boolean for IsVisible to follow it.
                welcomeGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowWelcomeFamily"));

                var welcomeImage = new Image {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 188d,
                    WidthRequest = 188d
                };
                Grid.SetRow(welcomeImage, 1);
                // The image source is a string that the resource converter turns into an
                // ImageSource. The 188 by 188 size request and AspectFit keep the image inside
                // that square.
                welcomeImage.SetBinding(Image.SourceProperty, new Binding("WelcomeImageString") {
                    Converter = (IValueConverter)FindResource("TmStringToImageSourceConverter")
                });
                welcomeGrid.Children.Add(welcomeImage);

                var welcomeTitle = new Label {
                    Margin = new Thickness(0d, 15d, 0d, 16d),
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("LabelStyleBabyLarge"),
                    Text = AppResources.Hello_And_Welcome_To_The_GarriTix
                };
                Grid.SetRow(welcomeTitle, 2);
                welcomeGrid.Children.Add(welcomeTitle);

                var welcomeSubTitle = new Label {
                    Margin = new Thickness(0d, 0d, 0d, 20d),
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("LabelStyleNormalMedium"),
                    Text = AppResources.Now_We_Only_Have_A_Few_More_Questions_For_You_To_Get_Started_Faster,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(welcomeSubTitle, 3);
                welcomeGrid.Children.Add(welcomeSubTitle);

                // The welcome grid is added first, and both grids share the root's only cell.
                // Their visibility flags decide which one can be seen.
                root.Children.Add(welcomeGrid);

                // The row layout matches the welcome grid, except that the last row is auto-sized
                // instead of fixed at 10.
                var joinFamilyGrid = new Grid {
                    RowDefinitions = {
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Star),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    },
                    VerticalOptions = LayoutOptions.Fill
                };
                joinFamilyGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowJoinFamily"));

                // The color channels are fractions from 0 to 1. The 152-unit circle is centered in
                // row 1.
                var iconBackground = new Ellipse {
                    Fill = new SolidColorBrush(new Microsoft.Maui.Graphics.Color(0.94509804f, 0.93333334f, 0.95686275f, 1f)),
                    HeightRequest = 152d,
                    HorizontalOptions = LayoutOptions.Center,
                    StrokeThickness = 0d,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 152d
                };
                Grid.SetRow(iconBackground, 1);
                joinFamilyGrid.Children.Add(iconBackground);

                var iconLabel = new Label {
                    FontSize = 90d,
                    Style = (Style)FindResource("LabelStyleIconFontXxxLarge"),
                    Text = "\uEA29"
                };
                // The glyph shares row 1 with the ellipse. Because it is added after the ellipse,
                // it is drawn on top of the circle.
                Grid.SetRow(iconLabel, 1);
                joinFamilyGrid.Children.Add(iconLabel);

                // With TextType.Html, the bound MainTitle text is parsed as HTML markup rather
                // than shown as plain text.
                var mainTitle = new Label {
                    Margin = new Thickness(20d, 5d, 20d, 20d),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("LabelStyleBoldLarge"),
                    TextType = TextType.Html,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(mainTitle, 2);
                mainTitle.SetBinding(Label.TextProperty, new Binding("MainTitle"));
                joinFamilyGrid.Children.Add(mainTitle);

                var subTitle = new Label {
                    Margin = new Thickness(20d, 5d, 20d, 20d),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Style = (Style)FindResource("LabelStyleNormalMedium"),
                    TextType = TextType.Html,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(subTitle, 3);
                subTitle.SetBinding(Label.TextProperty, new Binding("SubTitle"));
                joinFamilyGrid.Children.Add(subTitle);

                var activityIndicator = new ActivityIndicator();
                // Spanning all seven rows puts the indicator over the whole join-family area
                // rather than inside a single row.
                Grid.SetRowSpan(activityIndicator, 7);
                joinFamilyGrid.Children.Add(activityIndicator);

                root.Children.Add(joinFamilyGrid);
                return root;
            }

            /// <summary>
            /// The parents are checked in enumeration order, and the first VisualElement whose
            /// Resources contains the key wins. For example, if a parent page and the application
            /// both define "LabelStyleBoldLarge", the page's style is returned. Entries that are
            /// not VisualElements are skipped.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                // If no parent has the key, or parentValues is null, the application resources are
                // the fallback. The method returns null when the key appears nowhere.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;
                return null;
            }
        }
    }
}
#pragma warning restore
