/*
 * Builds the edit layout for a photobook page in code: a grid of eight auto-height rows with an
 * add-picture button in row 1 and a heading entry in row 2. The button takes its command and title
 * from the nearest ancestor MyProductsPageEditViewModel. The entry edits Title on its own binding
 * context and reports changes to that view model. Styles are found by key, first in the page and
 * then in the application.
 */
using System.Windows.Input;
using GarriTix.ViewModels.PhotoBook;
using GarriTix.Services.ApiService.Models;
using GarriTix.Resources.Translations;
using Microsoft.Maui.Converters;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsPageEditView : BaseContentPage
{
    /// <summary>
    /// Template for page Edit...
    /// </summary>
    public object LoadDataTemplate()
    {
        Grid EditGrid = new Grid { StyleId = "EditGrid" };
        EditGrid.RowDefinitions = new RowDefinitionCollection
        {
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Auto },
            new RowDefinition { Height = GridLength.Auto },
        };
        // Casting a null lookup result to Style gives null rather than throwing.
        EditGrid.Style = (Style)FindStyleResource("PhotobookPageEditGrid");

        var addButton = new EvriLia.Maui.Controls.TmButton();
        addButton.SetValue(Grid.RowProperty, 1);
        addButton.ControlStyle = (Style)FindStyleResource("ButtonStyleSmallPrimaryTransparent");

        // This walks up the tree to the nearest ancestor whose BindingContext is a
        // MyProductsPageEditViewModel, so the button reaches page-level commands even though the
        // grid's own context is a page item.
        addButton.SetBinding(EvriLia.Maui.Controls.TmButton.CommandProperty, new Binding
        {
            Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsPageEditViewModel)),
            Path = nameof(MyProductsPageEditViewModel.AddPictureCommand)
        });
        addButton.FontIcon = "\uEA04";
        addButton.HorizontalOptions = LayoutOptions.Start;
        addButton.IconFontStyle = (Style)FindStyleResource("LabelStyleIconFontSmall");
        addButton.IsValid = true;
        addButton.SetBinding(EvriLia.Maui.Controls.TmButton.TitleTextProperty, new Binding
        {
            Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsPageEditViewModel)),
            Path = nameof(MyProductsPageEditViewModel.TitleUploadEditImage)
        });

        EditGrid.Children.Add(addButton);

        EvriLia.Maui.Controls.TmEntry entry = new EvriLia.Maui.Controls.TmEntry();
        entry.SetValue(Grid.RowProperty, 2);
        entry.EntryPlaceholder = AppResources.Write_A_Text;
        entry.ControlStyle = (Style)FindStyleResource("EntryDefaultStyle");
        entry.EntryTitle = AppResources.Heading;
        // This converts the string "Text" through the keyboard type converter, as a XAML attribute
        // value would be.
        entry.Keyboard = (Keyboard)new KeyboardTypeConverter().ConvertFromInvariantString("Text");
        // No Source is set, so the path resolves against the entry's inherited BindingContext;
        // TwoWay writes typed text back to it.
        entry.SetBinding(EvriLia.Maui.Controls.TmEntry.TextProperty, new Binding
        {
            Mode = BindingMode.TwoWay,
            Path = nameof(PhotoBookPageV2.Title)
        });
        // Text changes go to ValidateInputCommand on the ancestor view model.
        entry.SetBinding(EvriLia.Maui.Controls.TmEntry.TextChangeCommandProperty, new Binding
        {
            Source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsPageEditViewModel)),
            Path = nameof(MyProductsPageEditViewModel.ValidateInputCommand)
        });
        EditGrid.Children.Add(entry);

        return EditGrid;
    }

    /// <summary>
    /// Page resources are checked first; if the key is missing there, the application dictionary is
    /// used, and null comes back when there is no current application.
    /// </summary>
    private object FindStyleResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current?.Resources[key];
    }
}
