/*
 * Builds parts of the photo book page editor in code. The constructor attaches a shared
 * stylesheet, and CreateEditGrid assembles a one-row grid holding a change-template button. The
 * grid and button styles resolve through FindStaticResource, which falls back from page resources
 * to application-wide resources.
 */
using System;
using GarriTix.Extensions;
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using System.Threading.Tasks;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Views;
using Task = System.Threading.Tasks.Task;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsPageEditView : BaseContentPage
{
    private int textBoxTextChanged = 0;
    public MyProductsPageEditView()
    {
        // Any exception during the lookup or add is swallowed, so the page still constructs, just
        // without the photobook styles.
        try
        {
            Microsoft.Maui.Controls.StyleSheets.StyleSheet styleSheet = null; object styleSheetResult;
            // The cached entry is used only if it is a StyleSheet; a missing key or a value of
            // another type leaves styleSheet null, so nothing is added.
            if (ExtensionMethods.StyleDictionary.TryGetValue("photobook.css", out styleSheetResult) && styleSheetResult is Microsoft.Maui.Controls.StyleSheets.StyleSheet) styleSheet = (Microsoft.Maui.Controls.StyleSheets.StyleSheet)styleSheetResult;
;
            if (styleSheet != null)
                StyleSheets.Add(styleSheet);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Page resources win over application resources; a key found in neither yields null, and
    /// callers pass that null straight to SetValue.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    private Grid CreateEditGrid()
    {
        var editGrid = new Grid
        {
            StyleId = "EditGrid",
            RowDefinitions = { new RowDefinition(new GridLength(40d)) },
        };
        // The grid gets its own name scope, so the name EditGrid is registered there and not in
        // the page's scope.
        var nameScope = new NameScope();
        NameScope.SetNameScope(editGrid, nameScope);
        ((INameScope)nameScope).RegisterName("EditGrid", editGrid);
        editGrid.SetValue(VisualElement.StyleProperty, FindStaticResource("PhotobookPageEditGrid"));

        var changeTemplateButton = new TmButton();
        Grid.SetRow(changeTemplateButton, 0);
        changeTemplateButton.SetValue(TmButton.ControlStyleProperty, FindStaticResource("ButtonStyleSmallPrimaryTransparent"));
        // The command binds to the nearest ancestor whose BindingContext is a
        // MyProductsPageEditViewModel, not to the button's own BindingContext, so it resolves only
        // once the grid sits under such a context.
        changeTemplateButton.SetBinding(TmButton.CommandProperty, new Binding(
            "ChangeTemplateCommand",
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsPageEditViewModel))));
        changeTemplateButton.FontIcon = "\uEA4D";
        changeTemplateButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
        changeTemplateButton.SetValue(TmButton.IconFontStyleProperty, FindStaticResource("LabelStyleIconFontSmall"));
        changeTemplateButton.SetValue(TmButton.IsValidProperty, true);
        changeTemplateButton.SetValue(TmButton.TitleTextProperty, AppResources.Change_Template);

        editGrid.Children.Add(changeTemplateButton);
        return editGrid;
    }
}
