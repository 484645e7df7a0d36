/*
 * Builds, in code, the edit panel of a photo-book page: a six-row, three-column grid with buttons
 * to add a picture and change the template, a row of colour-theme swatches, and fields for moment,
 * heading and body text. CreateEditGrid puts each control in place and calls CreateColorOption
 * once per swatch. Both methods use ViewModelBinding to reach commands and properties on the
 * nearest MyProductsPageEditViewModel binding context up the visual tree. Both also use
 * GetStaticResource to look up styles, first in the page's resources and then in the application's
 * resources.
 */
using CommunityToolkit.Maui.Core;
using IPagesNavigationService = GarriTix.Services.PageNavigation.IPagesNavigationService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Services.HWMessagingCenter;
using GarriTix.ViewModels.PhotoBook;
using NativeMedia;
using GarriTix.Resources.Translations;
using Microsoft.Maui.Controls.Internals;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MyProductsPageEditView : BaseContentPage
{
    /// <summary>
    /// The grid uses two star columns with a 10-unit gap between them and six Auto rows. Only row 0
    /// uses separate columns, with one button at each edge; every later row spans all three
    /// columns.
    /// </summary>
    private Grid CreateEditGrid()
    {
        var editGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(10)),
                new ColumnDefinition(GridLength.Star)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        // The grid gets its own name scope with "EditGrid" registered, so looking up that name
        // within this scope finds the grid. StyleId is set only if nothing has assigned it yet.
        var nameScope = new NameScope();
        NameScope.SetNameScope(editGrid, nameScope);
        ((INameScope)nameScope).RegisterName("EditGrid", editGrid);
        if (editGrid.StyleId == null)
        {
            editGrid.StyleId = "EditGrid";
        }
        // A missing resource key makes GetStaticResource return null, and that null is what gets
        // assigned to the property.
        editGrid.SetValue(VisualElement.StyleProperty, GetStaticResource("PhotobookPageEditGrid"));

        // The button's command and title text are bound through the view model. It is pinned to
        // the start of column 0, and the template button below is pinned to the end of column 2.
        var addPictureButton = new TmButton { FontIcon = "\uEA04" };
        Grid.SetRow(addPictureButton, 0);
        Grid.SetColumn(addPictureButton, 0);
        addPictureButton.SetValue(TmButton.ControlStyleProperty, GetStaticResource("ButtonStyleSmallPrimaryTransparent"));
        addPictureButton.SetBinding(TmButton.CommandProperty, ViewModelBinding("AddPictureCommand"));
        addPictureButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
        addPictureButton.SetValue(TmButton.IconFontStyleProperty, GetStaticResource("LabelStyleIconFontSmall"));
        addPictureButton.SetValue(TmButton.IsValidProperty, true);
        addPictureButton.SetBinding(TmButton.TitleTextProperty, ViewModelBinding("TitleUploadEditImage"));
        editGrid.Children.Add(addPictureButton);

        var changeTemplateButton = new TmButton { FontIcon = "\uEA4D" };
        Grid.SetRow(changeTemplateButton, 0);
        Grid.SetColumn(changeTemplateButton, 2);
        changeTemplateButton.SetValue(TmButton.ControlStyleProperty, GetStaticResource("ButtonStyleSmallPrimaryTransparent"));
        changeTemplateButton.SetBinding(TmButton.CommandProperty, ViewModelBinding("ChangeTemplateCommand"));
        changeTemplateButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
        changeTemplateButton.SetValue(TmButton.IconFontStyleProperty, GetStaticResource("LabelStyleIconFontSmall"));
        changeTemplateButton.SetValue(TmButton.IsValidProperty, true);
        // This title is a fixed translated string, unlike the add-picture title, which is bound to
        // the view model.
        changeTemplateButton.SetValue(TmButton.TitleTextProperty, AppResources.Change_Template);
        editGrid.Children.Add(changeTemplateButton);

        // A margin set directly on the control takes precedence over any margin setter in the
        // style applied after it.
        var pickDesignLabel = new Label { Margin = new Thickness(0, 8, 0, 0) };
        Grid.SetRow(pickDesignLabel, 1);
        Grid.SetColumnSpan(pickDesignLabel, 3);
        pickDesignLabel.SetValue(VisualElement.StyleProperty, GetStaticResource("LabelStyleBoldMicro"));
        pickDesignLabel.Text = AppResources.Pick_Design;
        editGrid.Children.Add(pickDesignLabel);

        var colorThemeLayout = new HorizontalStackLayout
        {
            Spacing = 8,
            HorizontalOptions = LayoutOptions.Fill
        };
        Grid.SetRow(colorThemeLayout, 2);
        Grid.SetColumnSpan(colorThemeLayout, 3);
        // Only the white swatch passes an inner stroke (the beige colour). Each call binds the
        // outer border's stroke to the view-model property named in its first argument.
        colorThemeLayout.Children.Add(CreateColorOption("FrameWhiteColor", AppColors.WhiteColor, ColorThemeType.White, AppColors.Beige400Color));
        colorThemeLayout.Children.Add(CreateColorOption("FrameBeigeColor", AppColors.Beige400Color, ColorThemeType.Bege));
        colorThemeLayout.Children.Add(CreateColorOption("FramePurpleColor", AppColors.Primary200Color, ColorThemeType.Purple));
        colorThemeLayout.Children.Add(CreateColorOption("FrameBlackColor", AppColors.BlackColor, ColorThemeType.Black));
        editGrid.Children.Add(colorThemeLayout);

        var momentEntry = new TmEntry();
        Grid.SetRow(momentEntry, 3);
        Grid.SetColumn(momentEntry, 0);
        Grid.SetColumnSpan(momentEntry, 3);
        momentEntry.SetValue(TmEntry.EntryPlaceholderProperty, "");
        momentEntry.SetValue(TmEntry.ControlStyleProperty, GetStaticResource("EntryDefaultStyle"));
        momentEntry.SetValue(TmEntry.EntryTitleProperty, AppResources.Moment);
        momentEntry.SetValue(TmEntry.KeyboardProperty, Keyboard.Text);
        momentEntry.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
        // These text bindings have no source. They resolve against the inherited BindingContext,
        // while commands use ViewModelBinding. ValidateInputCommand runs on text changes in all
        // three fields.
        momentEntry.SetBinding(TmEntry.TextProperty, new Binding("Preamble", BindingMode.TwoWay));
        momentEntry.SetBinding(TmEntry.TextChangeCommandProperty, ViewModelBinding("ValidateInputCommand"));
        editGrid.Children.Add(momentEntry);

        var headingEntry = new TmEntry();
        Grid.SetRow(headingEntry, 4);
        Grid.SetColumnSpan(headingEntry, 3);
        headingEntry.SetValue(View.MarginProperty, new Thickness(0, 8));
        headingEntry.SetValue(TmEntry.EntryPlaceholderProperty, "");
        headingEntry.SetValue(TmEntry.ControlStyleProperty, GetStaticResource("EntryDefaultStyle"));
        headingEntry.SetValue(TmEntry.EntryTitleProperty, AppResources.Heading);
        headingEntry.SetValue(TmEntry.KeyboardProperty, Keyboard.Text);
        headingEntry.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Next);
        headingEntry.SetBinding(TmEntry.TextProperty, new Binding("Title", BindingMode.TwoWay));
        headingEntry.SetBinding(TmEntry.TextChangeCommandProperty, ViewModelBinding("ValidateInputCommand"));
        editGrid.Children.Add(headingEntry);

        var textEditor = new TmEditor();
        Grid.SetRow(textEditor, 5);
        Grid.SetColumnSpan(textEditor, 3);
        textEditor.SetValue(TmEditor.ControlStyleProperty, GetStaticResource("EditorDefaultStyle"));
        textEditor.SetValue(TmEditor.EntryPlaceholderProperty, "");
        textEditor.SetValue(TmEditor.EntryTitleProperty, AppResources.Text);
        // The d suffix makes the boxed value a double, which is the type of HeightRequest.
        textEditor.SetValue(VisualElement.HeightRequestProperty, 150d);
        textEditor.SetValue(TmEditor.KeyboardProperty, Keyboard.Text);
        textEditor.SetBinding(TmEditor.TextProperty, new Binding("Text", BindingMode.TwoWay));
        textEditor.SetBinding(TmEditor.TextChangeCommandProperty, ViewModelBinding("ValidateInputCommand"));
        editGrid.Children.Add(textEditor);

        return editGrid;
    }

    /// <summary>
    /// Returns an outer border whose stroke is bound to the view-model property named by
    /// strokeColorPath, wrapping an inner border filled with backgroundColor. Tapping the inner
    /// border runs ColorThemeChangeCommand with colorTheme as its parameter. For example, the
    /// purple swatch sends ColorThemeType.Purple.
    /// </summary>
    private Border CreateColorOption(string strokeColorPath, Color backgroundColor, ColorThemeType colorTheme, Color? innerStroke = null)
    {
        var selectedBorder = new Border();
        selectedBorder.SetBinding(Border.StrokeProperty, ViewModelBinding(strokeColorPath));
        selectedBorder.SetValue(VisualElement.StyleProperty, GetStaticResource("BrivanoPickPageColorSelectedBorder"));

        var colorBorder = new Border { BackgroundColor = backgroundColor };
        // When innerStroke is null, the inner border's stroke is left to its style.
        if (innerStroke != null)
        {
            colorBorder.Stroke = innerStroke;
        }
        colorBorder.SetValue(VisualElement.StyleProperty, GetStaticResource("BrivanoPickPageColorBorder"));

        // The tap recognizer sits on the inner border, so only taps that reach the inner border
        // fire the command.
        var tapGesture = new TapGestureRecognizer { CommandParameter = colorTheme };
        tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, ViewModelBinding("ColorThemeChangeCommand"));
        colorBorder.GestureRecognizers.Add(tapGesture);

        selectedBorder.Content = colorBorder;
        return selectedBorder;
    }

    /// <summary>
    /// FindAncestorBindingContext walks up the tree to the first ancestor whose BindingContext is a
    /// MyProductsPageEditViewModel and binds path against that context. It keeps resolving when a
    /// child's own BindingContext is different.
    /// </summary>
    private static Binding ViewModelBinding(string path) =>
        new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsPageEditViewModel)));

    /// <summary>
    /// Page-level resources take precedence over application-level resources with the same key. If
    /// neither has the key, or there is no current Application, the method returns null.
    /// </summary>
    private object GetStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }
        return null;
    }
}
