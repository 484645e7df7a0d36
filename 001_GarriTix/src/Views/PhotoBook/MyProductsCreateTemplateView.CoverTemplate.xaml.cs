/*
 * Builds the cover part of the page in code: a data template that stacks a tappable image, an
 * upload caption and an editable title, and a button whose command comes from the binding context.
 * Bindings are given by property name, so they resolve against whatever binding context each
 * control receives.
 */
namespace GarriTix.Views.PhotoBook;


using GarriTix.Resources.Culture;
using GarriTix.ViewModels.PhotoBook;

using Microsoft.Maui.Controls;

using EvriLia.Maui.Views;

public partial class MyProductsCreateTemplateView : TemplateBaseContentPage
{
    private static DataTemplate CreateCoverTemplate()
    {
        // The factory runs for each item the template realizes, so every item gets its own
        // controls and gesture recognizer.
        return new DataTemplate(() =>
        {
            var image = new Image();
            image.SetBinding(Image.SourceProperty, nameof(ProductNameTemplateModel.Image));

            var addPicture = new TapGestureRecognizer();
            addPicture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ProductNameTemplateModel.AddPictureCommand));
            // "." passes the bound item itself, so the command knows which item's image was
            // tapped.
            addPicture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            image.GestureRecognizers.Add(addPicture);

            var uploadLabel = new Label();
            uploadLabel.SetBinding(Label.TextProperty, nameof(ProductNameTemplateModel.TitleUploadEditImage));

            var titleEntry = new Entry();
            // TwoWay writes typed text back to the nested Title property.
            titleEntry.SetBinding(Entry.TextProperty, "PhotoBookPageCover.Title", BindingMode.TwoWay);

            return new VerticalStackLayout
            {
                Children = { image, uploadLabel, titleEntry }
            };
        });
    }

    private static Button CreateValidateButton()
    {
        var button = new Button();
        button.SetBinding(Button.CommandProperty, nameof(MyProductsCreateTemplateViewModel.TemplateValidateStepCommand));
        return button;
    }
}
