/*
 * Builds, in code, a list cell card that suggests switching a pregnancy to a child, with a button
 * to change the pregnancy settings and a "do not show again" link. The button and link bind their
 * commands to the StoryViewModel found up the binding-context chain, not to the cell's own item,
 * so the card works inside a templated list. Styles are looked up in the page's resources first,
 * then in the application's, so a page-level key overrides an app-wide one.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.Base;
using GarriTix.ViewModels.Story;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
public StoryView()
{
	// Loads the page's XAML, which also fills the page-level Resources that FindStaticResource
	// searches before the application's.
	InitializeComponent();
    }

    /// <summary>
    /// Six auto-height rows stack the card from top to bottom: icon, title, description, button,
    /// hide link, separator. The circle and the icon glyph share row 0, so the glyph is drawn
    /// centred over the circle.
    /// </summary>
    private ViewCell CreateMyChildIsBornCell()
    {
        var grid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            BackgroundColor = AppColors.PageBackgroundColor
        };

        // A 50 by 50 ellipse with zero stroke draws a plain filled circle behind the icon.
        var iconBackground = new Ellipse
        {
            Margin = new Thickness(10, 0),
            Fill = new SolidColorBrush(Color.FromArgb("#F1EEF4")),
            HeightRequest = 50,
            HorizontalOptions = LayoutOptions.Center,
            StrokeThickness = 0,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 50
        };
        Grid.SetRow(iconBackground, 0);
        grid.Children.Add(iconBackground);

        var iconLabel = new Label
        {
            Margin = new Thickness(10, 0),
            HorizontalOptions = LayoutOptions.Center,
            Style = (Style)FindStaticResource("LabelStyleIconFontLarge"),
            Text = "\uEA41",
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(iconLabel, 0);
        grid.Children.Add(iconLabel);

        var titleLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            Style = (Style)FindStaticResource("LabelStyleBabyXxMedium"),
            Text = AppResources.It_Is_Approaching,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(titleLabel, 1);
        grid.Children.Add(titleLabel);

        var descriptionLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            Style = (Style)FindStaticResource("LabelStyleNormalMedium"),
            Text = AppResources.You_Know_That_You_Can_Change_Your_Pregnancy_To_A_Child_When_And_More,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(descriptionLabel, 2);
        grid.Children.Add(descriptionLabel);

        var changeButton = new TmButton
        {
            Margin = new Thickness(0, 16, 0, 0),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(changeButton, 3);
        changeButton.SetValue(TmButton.ControlStyleProperty, FindStaticResource("ButtonStyleSmallPrimary"));
        // Binding to the ancestor view model means the command still resolves even though the
        // cell's own BindingContext is its list item.
        changeButton.SetBinding(TmButton.CommandProperty, CreateStoryViewModelBinding("MyChildIsBornCommand"));
        changeButton.SetValue(TmButton.TitleTextProperty, AppResources.Change_Pregnancy_Settings);
        grid.Children.Add(changeButton);

        var hideLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            Style = (Style)FindStaticResource("LabelStyleBoldSmall"),
            TextColor = AppColors.Primary500Color,
            Text = AppResources.Do_Not_Show_Again,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(hideLabel, 4);
        // Gives the plain label button-like behaviour; tapping it runs the hide command.
        var hideTap = new TapGestureRecognizer();
        hideTap.SetBinding(TapGestureRecognizer.CommandProperty, CreateStoryViewModelBinding("HideMyChildIsBornCommand"));
        hideLabel.GestureRecognizers.Add(hideTap);
        grid.Children.Add(hideLabel);

        var separator = new BoxView
        {
            Style = (Style)FindStaticResource("StoryItemSeparatorLineTopStyle")
        };
        Grid.SetRow(separator, 5);
        grid.Children.Add(separator);

        return new ViewCell { View = grid };
    }

    /// <summary>
    /// The binding's source is the nearest ancestor whose BindingContext is a StoryViewModel, so it
    /// resolves only once the cell is attached under such an ancestor.
    /// </summary>
    private static Binding CreateStoryViewModelBinding(string path)
    {
        return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel)));
    }

    /// <summary>
    /// Checks the page's Resources first, then the application's if an application exists. Returns
    /// null when neither holds the key.
    /// </summary>
    private object? FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
