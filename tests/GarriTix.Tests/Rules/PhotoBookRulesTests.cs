// Rules the photo book jobs rest on: when a page is done (ordering needs every page done) and which crops print without distortion.
using EvriLia.Maui.Models;
using GarriTix.Services;
using GarriTix.Services.ApiService.Models;
using Xunit;

namespace GarriTix.Tests.Rules;

public class PhotoBookRulesTests
{
    /// <summary>
    /// A front cover needs both image and title, and a welcome page needs title and text. A
    /// standard photo page without an image is not done even with title and text. Emoji and blank
    /// pages count as done with nothing filled.
    /// </summary>
    [Theory]
    [InlineData(PageTemplateType.CoverFront, "m1.jpg", "Our year", "", true)]
    [InlineData(PageTemplateType.CoverFront, "", "Our year", "", false)]
    [InlineData(PageTemplateType.CoverFront, "m1.jpg", "", "", false)]
    [InlineData(PageTemplateType.WelcomeStandard, "", "Welcome", "Hello", true)]
    [InlineData(PageTemplateType.WelcomeStandard, "", "Welcome", "", false)]
    [InlineData(PageTemplateType.StandardPhoto, "", "Beach", "Sun", false)]
    [InlineData(PageTemplateType.EmojiStandard, "", "", "", true)]
    [InlineData(PageTemplateType.EmptyPage, "", "", "", true)]
    public void APageIsDoneWhenItsTemplatesFieldsAreFilled(PageTemplateType type, string image, string title, string text, bool done)
    {
        var page = new PhotoBookPageV2 { PageTemplateType = type, ImageCacheName = image, Title = title, Text = text };
        Assert.Equal(done, page.IsValid);
    }

    /// <summary>
    /// Worked cases: 1050 by 1000 is a ratio of 1.05 and passes, while 1200 by 1000 is 1.2 and
    /// fails. A size of 0 by 0 passes, and with no image any size passes.
    /// </summary>
    [Theory]
    [InlineData(0, 0, "http://x/m1.jpg", true)]
    [InlineData(1050, 1000, "http://x/m1.jpg", true)]
    [InlineData(1200, 1000, "http://x/m1.jpg", false)]
    [InlineData(1200, 1000, "", true)]
    public void ASquarePhotoMustBeCroppedNearlySquare(float width, float height, string image, bool valid)
    {
        var page = new PhotoBookPageV2 { PageTemplateType = PageTemplateType.StandardPhoto, ImageFormatType = ImageFormatType.Square, BaseImageWidth = width, BaseImageHeight = height, Image = image };
        // Checked against the metadata for a standard-size photo book.
        Assert.Equal(valid, PdfGeneratorService.ValidateAspectImageRate(page, new BookTemplateTypeMetaData(ProductType.Photobook, PrintSize.Standard)));
    }
}
