using GarriTix.ViewModels.PhotoBook;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Handler;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;
using EvriLia.Shared.Resources;

namespace GarriTix.Views.PhotoBook;

/// <summary>
/// Represents the view for creating a photo book template.
/// </summary>
public partial class MyProductsCreateTemplateView : TemplateBaseContentPage
{
    /// <summary>
    /// The view model is injected, and both the page and the cancel button depend on this same
    /// instance.
    /// </summary>
    public MyProductsCreateTemplateView(CreatePhotobookTemplateModel vmHost)
    {
        // Initialize the component
        InitializeComponent();

        // Set the view model as the binding context
        BindingContext = vmHost;

        // set the title for color picker plugin items
        BramezoPopupPicker.Title = Translations.TmResources.Product_Color;

        // create header cancel button
        NavigateBackArrow = base.HeaderRightIcon(Icons.Cancel, async () =>
        {
            // Cancel is awaited inside the header callback, so any exception it throws surfaces on
            // this async lambda, not in the constructor.
            await vmHost.Cancel();
        });
    }

    /// <summary>
    /// Called when the page appears on the screen.
    /// </summary>
    protected override void OnAppearing()
    {
        // Call the base OnAppearing method
        base.OnAppearing();
    }

    /// <summary>
    /// Creates the template that shows the progress of the template creation.
    /// </summary>
    private DataTemplate CreateProgressTemplate() => new DataTemplate(CreateProgressContent);

    /// <summary>
    /// Builds the progress content: preview image, status texts, hint and progress bar.
    /// </summary>
    private View CreateProgressContent()
    {
        // Star columns on both sides of the Auto column center the 250x250 preview; the final Star
        // row takes the remaining height so the five Auto rows stay packed at the top.
        var grid = new Grid
        {
            Margin = new Thickness(16, 0),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };

        // preview image
        var image = new Image
        {
            HeightRequest = 250,
            WidthRequest = 250,
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        // Compiled lambda bindings resolve against the binding context, which is the
        // CreatePhotobookTemplateModel set in the constructor; another context type would leave
        // the image empty.
        image.SetBinding(Image.SourceProperty, static (CreatePhotobookTemplateModel vm) => vm.Image);

        var imageBorder = new Border
        {
            Margin = new Thickness(0, 16, 0, 0),
            Stroke = AppColors.PageBackgroundColor,
            Content = image
        };
        Grid.SetRow(imageBorder, 0);
        // Only the image sits in the middle Auto column; the texts and bar span all three columns
        // so they can use the full width.
        Grid.SetColumn(imageBorder, 1);
        grid.Children.Add(imageBorder);

        // status
        var statusLabel = new Label
        {
            Margin = new Thickness(0, 32, 0, 0),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = FindStyle("LabelStyleBoldLarge")
        };
        statusLabel.SetBinding(Label.TextProperty, static (CreatePhotobookTemplateModel vm) => vm.ProgressStatus);
        Grid.SetRow(statusLabel, 1);
        // Spanning all three columns centers the text across the page, not within the image
        // column.
        Grid.SetColumnSpan(statusLabel, 3);
        grid.Children.Add(statusLabel);

        // sub status
        var subStatusLabel = new Label
        {
            Margin = new Thickness(0, 16),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = FindStyle("LabelStyleBoldMedium")
        };
        subStatusLabel.SetBinding(Label.TextProperty, static (CreatePhotobookTemplateModel vm) => vm.ProgressSubStatus);
        Grid.SetRow(subStatusLabel, 2);
        Grid.SetColumnSpan(subStatusLabel, 3);
        grid.Children.Add(subStatusLabel);

        // keep the app open hint
        var hintLabel = new Label
        {
            Margin = new Thickness(0, 16),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = FindStyle("LabelStyleBoldMedium"),
            Text = Translations.TmResources.Please_Keep_The_App_Open_Until_The_Process_Is_Complete_and_More
        };
        Grid.SetRow(hintLabel, 3);
        Grid.SetColumnSpan(hintLabel, 3);
        grid.Children.Add(hintLabel);

        // progress bar
        var progressBar = new TmProgressBar
        {
            Margin = new Thickness(0, 16, 0, 16),
            HeightRequest = 20,
            Style = FindStyle("GradientProgressBarBaseStyle")
        };
        // Progress is driven by ProgressPercent on the view model; the bar shows whatever that
        // property reports.
        progressBar.SetBinding(TmProgressBar.PercentageProperty, static (CreatePhotobookTemplateModel vm) => vm.ProgressPercent);
        // Set directly rather than bound because the percentage text is always shown.
        progressBar.SetValue(TmProgressBar.ShowProcentTextProperty, true);
        Grid.SetRow(progressBar, 4);
        Grid.SetColumnSpan(progressBar, 3);
        grid.Children.Add(progressBar);

        return grid;
    }

    /// <summary>
    /// Looks up a style in the page resources and then in the application resources.
    /// </summary>
    private Style FindStyle(string key)
    {
        // Page resources are checked first, so a page-level style with the same key overrides the
        // application-wide one.
        if (Resources != null && Resources.TryGetValue(key, out var pageValue) && pageValue is Style pageStyle)
        {
            return pageStyle;
        }

        // Application.Current can be null outside a running app; the null-conditional keeps the
        // lookup from throwing in that case.
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue) && appValue is Style appStyle)
        {
            return appStyle;
        }

        // Returns null when neither the page nor the application defines a Style under the key, so
        // the label or bar keeps its default appearance instead of throwing.
        return null;
    }
}
