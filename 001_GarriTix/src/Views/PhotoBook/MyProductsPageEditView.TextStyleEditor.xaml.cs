/*
 * Builds the photo book edit grid in code, with an add-picture button and a title entry. Commands
 * and the button title bind to the nearest ancestor MyProductsPageEditViewModel, and the title
 * text binds to the grid's own binding context. Styles are looked up in the page's resources
 * first, then in the application's.
 */
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.PhotoBook;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsPageEditView : BaseContentPage
{
    private Grid EditGrid()
    {
        // This walks up the visual tree to the first ancestor whose BindingContext is a
        // MyProductsPageEditViewModel, so these bindings reach the view model even when the grid's
        // own context is another object.
        var viewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsPageEditViewModel));

        var addPictureButton = new TmButton
        {
            FontIcon = "\uEA04",
            HorizontalOptions = LayoutOptions.Start,
            IconFontStyle = (Style)FindStaticResource("LabelStyleIconFontSmall"),
            IsValid = true,
            ControlStyle = (Style)FindStaticResource("ButtonStyleSmallPrimaryTransparent")
        };
        addPictureButton.SetBinding(TmButton.CommandProperty, new Binding(nameof(MyProductsPageEditViewModel.AddPictureCommand), source: viewModelSource));
        addPictureButton.SetBinding(TmButton.TitleTextProperty, new Binding(nameof(MyProductsPageEditViewModel.TitleUploadEditImage), source: viewModelSource));
        Grid.SetRow(addPictureButton, 0);

        var titleEntry = new TmEntry()
        {
            EntryPlaceholder = AppResources.Please_Enter_A_Name,
            EntryTitle = AppResources.Cover_Title,
            Keyboard = Keyboard.Text,
            Margin = new Thickness(0, 8),
            ReturnType = ReturnType.Done,
            ControlStyle = (Style)FindStaticResource("EntryDefaultStyle")
        };
        // With no source given, Title binds against the grid's inherited binding context. TwoWay
        // writes each edit back to it.
        titleEntry.SetBinding(TmEntry.TextProperty, new Binding(nameof(PhotoBookPageV2.Title), BindingMode.TwoWay));
        // Every text change runs the view model's validation command.
        titleEntry.SetBinding(TmEntry.TextChangeCommandProperty, new Binding(nameof(MyProductsPageEditViewModel.ValidateInputCommand), source: viewModelSource));
        Grid.SetRow(titleEntry, 1);

        // Only rows 0 and 1 are filled here, and the 30-unit row and the star row stay empty.
        return new Grid
        {
            StyleId = "EditGrid",
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(30),
                new RowDefinition(GridLength.Star)
            ),
            Style = (Style)FindStaticResource("PhotobookPageEditGrid"),
            Children =
            {
                addPictureButton,
                titleEntry,
            }
        };
    }

    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // If Application.Current is null this returns null, and the (Style) casts above then yield
        // null.
        return Application.Current?.Resources[key];
    }
}
