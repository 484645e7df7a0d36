/*
 * Builds, in code, the item template for the cover-title step of a photo-book template page,
 * together with a helper that looks up styles and converters by key. Each time the template is
 * used, its factory creates a fresh five-row grid. The grid holds a Skia canvas in row 0, a hidden
 * image and an add-picture button that share row 1, and a cover-title entry in row 2. Most values
 * are bound to the item's binding context. The entry's text-change command instead reaches up to
 * the page's view model, so editing the title triggers step validation.
 */
using System.Runtime.CompilerServices;
using CommunityToolkit.Maui.Core.Extensions;
using GarriTix.Asset;
using GarriTix.BuildingBlocks.Navigation;
using GarriTix.Extensions;
using GarriTix.Models;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics.Platform;
using Newtonsoft.Json;
using Plugin.Firebase.CloudMessaging;
using PdfSharp.Drawing;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using EvriLia.Maui.Views;
using GarriTix.Resources.Translations;
using GarriTix.CustomElements.Step;
using EvriLia.Maui.Controls;
using EvriLia.Shared.Exceptions;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsCreateTemplateView : TemplateBaseContentPage
{
    /// <summary>
    /// The factory passed to DataTemplate runs once per realized item, so every instance gets its
    /// own grid, controls and bindings rather than sharing them.
    /// </summary>
    private DataTemplate CreateProductNameTemplate()
    {
        return new DataTemplate(() =>
        {
            var grid = new Grid();
            // A separate NameScope per grid lets each instance register the name "SkiaCanvasView"
            // for its own canvas without clashing with other instances of the template.
            var nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);

            grid.SetValue(VisualElement.StyleProperty, GetTemplateResource("GridOnboardingTemplateStyleBase"));
            grid.RowSpacing = 16;
            // Only rows 0 to 2 receive children here; the final star row absorbs any leftover
            // height below the entry.
            grid.RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star));

            var image = new Image();
            Grid.SetRow(image, 1);
            image.Margin = new Thickness(0, 0, 0, 0);
            image.SetBinding(Image.SourceProperty, new Binding("Image"));
            image.Aspect = Aspect.AspectFit;
            // The image starts hidden and nothing here binds its visibility; it also sits in the
            // same row as the add-picture button.
            image.IsVisible = false;
            // Both size bindings pass the whole binding context through the same converter and
            // parameter, so height and width get the same requested value.
            image.SetBinding(VisualElement.HeightRequestProperty,
                new Binding(".", converter: (IValueConverter)GetTemplateResource("TmImageHeightFromDisplayWidthConverter"), converterParameter: "Width_Margin_16"));
            image.SetBinding(VisualElement.WidthRequestProperty,
                new Binding(".", converter: (IValueConverter)GetTemplateResource("TmImageHeightFromDisplayWidthConverter"), converterParameter: "Width_Margin_16"));
            grid.Children.Add(image);

            var canvasView = new SKCanvasView();
            ((INameScope)nameScope).RegisterName("SkiaCanvasView", canvasView);
            // StyleId is filled only when empty, so the canvas can also be found by that
            // identifier alongside its registered name.
            if (canvasView.StyleId == null)
            {
                canvasView.StyleId = "SkiaCanvasView";
            }
            canvasView.Margin = new Thickness(0, 0);
            Grid.SetRow(canvasView, 0);
            // The canvas is sized like the image but with a different converter parameter string.
            canvasView.SetBinding(VisualElement.HeightRequestProperty,
                new Binding(".", converter: (IValueConverter)GetTemplateResource("TmImageHeightFromDisplayWidthConverter"), converterParameter: "Width_Margin_0"));
            canvasView.SetBinding(VisualElement.WidthRequestProperty,
                new Binding(".", converter: (IValueConverter)GetTemplateResource("TmImageHeightFromDisplayWidthConverter"), converterParameter: "Width_Margin_0"));
            grid.Children.Add(canvasView);

            var addPictureButton = new TmButton();
            Grid.SetRow(addPictureButton, 1);
            addPictureButton.Margin = new Thickness(0, 0);
            addPictureButton.SetValue(TmButton.ControlStyleProperty, GetTemplateResource("ButtonStyleSmallPrimaryTransparent"));
            addPictureButton.SetBinding(TmButton.CommandProperty, new Binding("AddPictureCommand"));
            addPictureButton.FontIcon = "\uEA04";
            addPictureButton.HorizontalOptions = LayoutOptions.Start;
            addPictureButton.SetValue(TmButton.IconFontStyleProperty, GetTemplateResource("LabelStyleIconFontSmall"));
            // IsValid is fixed to true rather than bound, so this button's valid state does not
            // follow any view-model value.
            addPictureButton.SetValue(TmButton.IsValidProperty, true);
            addPictureButton.SetBinding(TmButton.TitleTextProperty, new Binding("TitleUploadEditImage"));
            grid.Children.Add(addPictureButton);

            var coverTitleEntry = new TmEntry();
            Grid.SetRow(coverTitleEntry, 2);
            coverTitleEntry.Margin = new Thickness(0);
            coverTitleEntry.SetBinding(TmEntry.TextProperty, new Binding("PhotoBookPageCover.Title"));
            // FindAncestorBindingContext resolves the nearest ancestor whose context is a
            // MyProductsCreateTemplateViewModel. The entry's own context is the item, which is not
            // expected to expose TemplateValidateStepCommand.
            coverTitleEntry.SetBinding(TmEntry.TextChangeCommandProperty,
                new Binding("TemplateValidateStepCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsCreateTemplateViewModel))));
            coverTitleEntry.SetValue(TmEntry.EntryInfoTextProperty, AppResources.You_Can_Always_Change_This_At_A_Later_Time);
            coverTitleEntry.SetValue(TmEntry.ControlStyleProperty, GetTemplateResource("EntryDefaultStyle"));
            coverTitleEntry.SetValue(TmEntry.EntryTitleProperty, AppResources.Cover_Title);
            coverTitleEntry.SetValue(TmEntry.KeyboardProperty, Keyboard.Text);
            coverTitleEntry.SetValue(TmEntry.ReturnTypeProperty, ReturnType.Done);
            grid.Children.Add(coverTitleEntry);

            return grid;
        });
    }

    /// <summary>
    /// Looks in the page's own resources first, then in the application's resources, so a
    /// page-level key overrides an application-wide one. It returns null when neither has the key,
    /// and the casts at the call sites then pass null along as the converter or style.
    /// </summary>
    private object GetTemplateResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // The out variable declared in the first lookup is reused here for the application-level
        // result.
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }

        return null;
    }
}
