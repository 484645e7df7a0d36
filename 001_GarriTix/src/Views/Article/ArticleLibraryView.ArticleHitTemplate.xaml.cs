/*
 * Builds the row template for article hits in code and gives the page its own
 * ArticleLibraryViewModel. Each row is a grid with a fixed 120-wide image column and a star column
 * holding the category and title labels. A tap anywhere on the row runs the view model's
 * ShowArticleCommand with that row's item. The child views are input-transparent, so the touch
 * reaches the grid's tap recognizer. Styles come from FindStyle, which checks the page's resources
 * first and then the application's.
 */
using GarriTix.ViewModels.Article;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Resources.Helpers.Markup;
using EvriLia.Maui.Resources.Theming.Extensions;
using EvriLia.Maui.Resources.Styles.Default;
using GarriTix.Resources.Theming;
using GarriTix.Resources.Styles.Default;
using CommunityToolkit.Maui.Views;
using Sharpnado.CollectionView;
using Sharpnado.CollectionView.Enums;
using Microsoft.Maui.Controls.Shapes;
using static EvriLia.Maui.Resources.Definitions.Styling.Spacing;
using static EvriLia.Maui.Resources.Definitions.Styling.Radius;
using static EvriLia.Maui.Resources.Definitions.Styling.BorderThickness;
using static EvriLia.Maui.Resources.Definitions.Styling.Shadow;
using static GarriTix.Resources.Definitions.Styling.Shadow;
using Microsoft.Maui.Graphics.Text;
using Sharpnado.CollectionView.Caching;
using SkiaSharp.Views.Maui.Controls;
using SkiaSharp;
using EvriLia.Maui.Views.Dependencies;
using Sharpnado.CollectionView.Enums.Virtualization;
using EvriLia.Maui.Resources.Theming.Fonts;
using GarriTix.Views.Controls.News;
using Acr.UserDialogs;
using EvriLia.Maui.Resources.Definitions.Styling;
using static EvriLia.Maui.Resources.Definitions.Styling.FontType;
using Plugin.StoreReview;
using CommunityToolkit.Maui.Extensions;
using EvriLia.Shared.Services;
using GarriTix.Services.Languages;
using GarriTix.Services.PushNotificationService;
using static GarriTix.Resources.Definitions.Styling.FontType;
using GarriTix.Resources.Theming.Themes;
using EvriLia.Shared.Extensions;

namespace GarriTix.Views.Article;

public partial class ArticleLibraryView : BaseContentPage
{
    public ArticleLibraryView()
    {
        // The view model is set before InitializeComponent, so it is already the page's context
        // when the XAML content is built.
        this.BindingContext = new ArticleLibraryViewModel();
        InitializeComponent();
    }

    /// <summary>
    /// The factory lambda runs once for each row the list realizes, so every row gets its own views
    /// and bindings. Those bindings resolve against the item's Image, Category and Title.
    /// </summary>
    private DataTemplate CreateArticleHitTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Microsoft.Maui.Controls.Grid
            {
                Margin = new Thickness(8),
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(120)),
                    new ColumnDefinition(GridLength.Star)
                },
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(80))
                }
            };

            var tapGesture = new TapGestureRecognizer();
            // A row's binding context is its item, not the page's view model. The command binding
            // therefore walks up to the nearest ancestor whose context is an
            // ArticleLibraryViewModel.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("ShowArticleCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ArticleLibraryViewModel))));
            // The path "." passes the row's item itself as the command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(tapGesture);

            var frameImage = new Microsoft.Maui.Controls.Border
            {
                StyleId = "FrameImage",
                InputTransparent = true,
                Style = FindStyle("StandardBorderJustRundCornerStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };

            var articleImageSource = new Microsoft.Maui.Controls.Image
            {
                StyleId = "ArticleImageSource",
                InputTransparent = true,
                Aspect = Aspect.AspectFill
            };
            articleImageSource.SetBinding(Microsoft.Maui.Controls.Image.SourceProperty, new Binding("Image"));
            frameImage.Content = articleImageSource;
            grid.Children.Add(frameImage);

            var textStack = new StackLayout
            {
                Margin = new Thickness(8, 0, 8, 0),
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Start
            };
            // Column 1 is the star column, so the text gets the width left over after the 120-wide
            // image column and the 8-wide margins.
            Microsoft.Maui.Controls.Grid.SetColumn(textStack, 1);

            var categoryLabel = new Microsoft.Maui.Controls.Label
            {
                InputTransparent = true,
                Style = FindStyle("LabelStyleBoldMicro"),
                TextColor = AppColors.Gray700Color,
                LineHeight = 1
            };
            categoryLabel.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Binding("Category"));
            textStack.Children.Add(categoryLabel);

            var titleLabel = new Microsoft.Maui.Controls.Label
            {
                InputTransparent = true,
                Margin = new Thickness(0),
                Style = FindStyle("LabelStyleBoldMedium"),
                MaxLines = 2
            };
            titleLabel.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Binding("Title"));
            textStack.Children.Add(titleLabel);

            grid.Children.Add(textStack);
            return grid;
        });
    }

    private Microsoft.Maui.Controls.Style? FindStyle(string key)
    {
        // The page's own resources are checked before the application's, so a page-level key
        // overrides an app-wide one. The application is skipped when Application.Current is null.
        if (Resources.TryGetValue(key, out var value)
            || (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)))
        {
            // The method returns null when a key is found but holds something other than a Style.
            return value as Microsoft.Maui.Controls.Style;
        }

        return null;
    }
}
