/*
 * Builds the visual tree for a library tile: a fixed-size panel on the page background holds an
 * icon, a translated caption and a "show more" button. Styles come by key from the application's
 * resources through FindResource, which yields null for a missing key. The caption is registered
 * by name in a name scope on the root grid. Each call to LoadDataTemplate builds and returns a
 * fresh tree.
 */
namespace GarriTix.Views.Story;

public partial class StoryView
{
    private sealed partial class ArticleLibraryTemplate
    {
        internal object LoadDataTemplate()
        {
            // Colors and strings are read once per call, so each tile built uses the values
            // current at that moment.
            Microsoft.Maui.Graphics.Color PageBackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor;
            Microsoft.Maui.Graphics.Color Primary500Color = EvriLia.Maui.Resources.Theming.AppColors.Primary500Color;
            Microsoft.Maui.Graphics.Color WhiteColor = EvriLia.Maui.Resources.Theming.AppColors.WhiteColor;
            string Show_More = GarriTix.Resources.Translations.AppResources.Show_More;

            // If the style key is missing, or the resource is not a Style, the cast gives null and
            // the label keeps its default styling.
            var iconLabel = new Microsoft.Maui.Controls.Label
            {
                Margin = new Microsoft.Maui.Thickness(0),
                LineHeight = 1,
                TextColor = WhiteColor,
                Style = FindResource("LabelStyleIconFontXxxLarge") as Microsoft.Maui.Controls.Style,
                Text = "\uea0c",
            };
            // Rows 0 and 4 are star rows, so the three auto rows (1 to 3) sit centered vertically
            // between equal flexible space.
            Microsoft.Maui.Controls.Grid.SetRow(iconLabel, 1);

            var titleLabel = new Microsoft.Maui.Controls.Label
            {
                Margin = new Microsoft.Maui.Thickness(0),
                LineHeight = 1,
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill,
                HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                LineBreakMode = Microsoft.Maui.LineBreakMode.WordWrap,
                TextColor = WhiteColor,
                Style = FindResource("LabelStyleNormalMedium") as Microsoft.Maui.Controls.Style,
                Text = GarriTix.Resources.Translations.AppResources.See_More_Articles_In_The_Article_Library,
            };
            Microsoft.Maui.Controls.Grid.SetRow(titleLabel, 2);

            // InputTransparent makes the button ignore input, so taps go to the elements beneath
            // it and the button only shows its title.
            var openButton = new EvriLia.Maui.Controls.TmButton
            {
                Margin = new Microsoft.Maui.Thickness(0, 0, 0, 0),
                InputTransparent = true,
            };
            Microsoft.Maui.Controls.Grid.SetRow(openButton, 3);
            // SetValue passes the raw resource object with no cast, so a missing key sets the
            // style to null.
            openButton.SetValue(EvriLia.Maui.Controls.TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallSecondary"));
            openButton.SetValue(EvriLia.Maui.Controls.TmButton.IsValidProperty, true);
            openButton.SetValue(EvriLia.Maui.Controls.TmButton.TitleTextProperty, Show_More);

            // With five rows there are four gaps of 16, taking 64 units of the grid's height
            // before the star rows share what remains.
            var contentGrid = new Microsoft.Maui.Controls.Grid
            {
                RowDefinitions = { new Microsoft.Maui.Controls.RowDefinition(Microsoft.Maui.GridLength.Star), new Microsoft.Maui.Controls.RowDefinition(Microsoft.Maui.GridLength.Auto), new Microsoft.Maui.Controls.RowDefinition(Microsoft.Maui.GridLength.Auto), new Microsoft.Maui.Controls.RowDefinition(Microsoft.Maui.GridLength.Auto), new Microsoft.Maui.Controls.RowDefinition(Microsoft.Maui.GridLength.Star) },
                RowSpacing = 16,
                Children = { iconLabel, titleLabel, openButton },
            };

            // VerticalOptions Start pins the 180 by 180 tile to the top of the outer grid instead
            // of stretching it, and the left margin of 10 insets it.
            var border = new Microsoft.Maui.Controls.Border
            {
                Margin = new Microsoft.Maui.Thickness(10, 0, 0, 0),
                HeightRequest = 180,
                WidthRequest = 180,
                BackgroundColor = Primary500Color,
                Style = FindResource("StandardBorderJustRundCornerStyle") as Microsoft.Maui.Controls.Style,
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Start,
                Content = contentGrid,
            };

            var Grid = new Microsoft.Maui.Controls.Grid
            {
                BackgroundColor = PageBackgroundColor,
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill,
                Children = { border },
            };

            // The scope on the root grid lets a name lookup for "TitleLabel" on the returned tree
            // find the caption label.
            var nameScope = new Microsoft.Maui.Controls.Internals.NameScope();
            Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(Grid, nameScope);
            ((Microsoft.Maui.Controls.Internals.INameScope)nameScope).RegisterName("TitleLabel", titleLabel);
            // A StyleId that is already set is kept.
            if (titleLabel.StyleId == null)
            {
                titleLabel.StyleId = "TitleLabel";
            }

            return Grid;
        }

        private static object FindResource(string key)
        {
            // Returns null both when there is no current application and when the key is not in
            // its resources.
            var application = Microsoft.Maui.Controls.Application.Current;
            if (application != null && application.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return null;
        }
    }
}
