// Rules: which template the photo book selectors choose for the wizard steps, the product tiles and the pages.
using EvriLia.Shared.ViewModels;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.PhotoBook;
using Xunit;

namespace GarriTix.Tests.Rules;

public class PhotoBookTemplateSelectorTests
{
    /// <summary>
    /// A bare step model whose only content is its template type number, for wizard steps that are
    /// told apart by number alone.
    /// </summary>
    sealed class Step(int type) : ITemplateBaseTemplateModel
    {
        public int TemplateType => type;
        public string TemplateName { get; set; }
    }

    /// <summary>
    /// Returns whatever the selector picks, which the tests compare by reference with the
    /// selector's own template properties.
    /// </summary>
    static DataTemplate Chosen(DataTemplateSelector selector, object item) => selector.SelectTemplate(item, null);

    /// <summary>
    /// Reads a template property by name through reflection; a name the selector lacks ends in a
    /// null reference and fails the test.
    /// </summary>
    static DataTemplate Property(object selector, string name) => (DataTemplate)selector.GetType().GetProperty(name)!.GetValue(selector);

    /// <summary>
    /// The first three steps are told apart by type number, the rest by model class.
    /// </summary>
    public static TheoryData<object, string> WizardSteps => new()
    {
        { new Step((int)PrintProductTemplateTypeEnum.ProductType), nameof(PrintProductTemplateSelector.ProductTypeTemplate) },
        { new Step((int)PrintProductTemplateTypeEnum.PhotobookType), nameof(PrintProductTemplateSelector.PhotobookTypeTemplate) },
        { new Step((int)PrintProductTemplateTypeEnum.ProductName), nameof(PrintProductTemplateSelector.ProductNameTemplate) },
        { new SelectImagesTemplateModel(), nameof(PrintProductTemplateSelector.SelectImagesTemplate) },
        { new CreatePhotobookTemplateModel(), nameof(PrintProductTemplateSelector.CreatePhotobookTemplate) },
        { new CreateNameTagsTemplateModel(new PhotoBookV2()), nameof(PrintProductTemplateSelector.CreateNameTagsTemplate) },
    };

    [Theory]
    [MemberData(nameof(WizardSteps))]
    public void EachWizardStepGetsItsOwnTemplate(object step, string template)
    {
        var selector = new PrintProductTemplateSelector();
        Assert.Same(Property(selector, template), Chosen(selector, step));
    }

    [Fact]
    public void AProductTileWithoutAnIdOffersANewProduct()
    {
        var selector = new PrintProductOverviewTemplateSelector();
        // With no PhotoBookId set, the tile offers a new product whatever its book type.
        Assert.Same(selector.AddProductTemplate, Chosen(selector, new PhotoBookV2 { BookTemplateType = BookTemplateType.NameTagStandard }));
    }

    [Theory]
    [InlineData(BookTemplateType.PhotobookStandard, nameof(PrintProductOverviewTemplateSelector.PhotobookTemplate))]
    [InlineData(BookTemplateType.PhotobookGeneric, nameof(PrintProductOverviewTemplateSelector.PhotobookTemplate))]
    [InlineData(BookTemplateType.NameTagStandard, nameof(PrintProductOverviewTemplateSelector.NameTagTemplate))]
    public void SavedProductsShowAsPhotoBookOrNameTag(BookTemplateType type, string template)
    {
        var selector = new PrintProductOverviewTemplateSelector();
        // An id of 7 marks the product as saved, so its book type picks the layout; both photo
        // book types share one template.
        Assert.Same(Property(selector, template), Chosen(selector, new PhotoBookV2 { PhotoBookId = 7, BookTemplateType = type }));
    }

    [Theory]
    [InlineData(PageTemplateType.EmptyPage, nameof(PrintProductPageTemplateSelector.BlancPageProductTemplate))]
    [InlineData(PageTemplateType.CoverFront, nameof(PrintProductPageTemplateSelector.StandardPageTemplate))]
    [InlineData(PageTemplateType.StandardPhoto, nameof(PrintProductPageTemplateSelector.StandardPageTemplate))]
    public void OnlyTheBlankPageLooksBlankInTheBookOverview(PageTemplateType type, string template)
    {
        var selector = new PrintProductPageTemplateSelector();
        // Front covers and photo pages share the standard page template; only the empty page gets
        // the blank one.
        Assert.Same(Property(selector, template), Chosen(selector, new PhotoBookPageV2 { PageTemplateType = type }));
    }

    [Theory]
    [InlineData(PageTemplateType.CoverFront, nameof(PhotoBookPageInputTemplatesSelector.CoverFront_Template))]
    [InlineData(PageTemplateType.CoverBack, nameof(PhotoBookPageInputTemplatesSelector.CoverBack_Template))]
    [InlineData(PageTemplateType.WelcomeStandard, nameof(PhotoBookPageInputTemplatesSelector.WelcomeStandard_Template))]
    [InlineData(PageTemplateType.EmojiStandard, nameof(PhotoBookPageInputTemplatesSelector.EmojStandard_Template))]
    [InlineData(PageTemplateType.MyInfoStandard, nameof(PhotoBookPageInputTemplatesSelector.MyInfoStandard_Template))]
    [InlineData(PageTemplateType.StandardPhoto, nameof(PhotoBookPageInputTemplatesSelector.StandardPhoto_Template))]
    [InlineData(PageTemplateType.NameTag30X13, nameof(PhotoBookPageInputTemplatesSelector.StandardNameTag_Template))]
    public void EachPageTypeIsEditedWithItsOwnInputs(PageTemplateType type, string template)
    {
        var selector = new PhotoBookPageInputTemplatesSelector();
        // The 30 by 13 name tag page uses the standard name tag inputs.
        Assert.Same(Property(selector, template), Chosen(selector, new PhotoBookPageV2 { PageTemplateType = type }));
    }

    [Fact]
    public void TheBlankPageHasNoInputs()
    {
        var selector = new PhotoBookPageInputTemplatesSelector();
        var chosen = Chosen(selector, new PhotoBookPageV2 { PageTemplateType = PageTemplateType.EmptyPage });
        // The template chosen for a blank page must be none of the values the selector's
        // properties hold.
        Assert.DoesNotContain(chosen, selector.GetType().GetProperties().Select(p => p.GetValue(selector)));
    }
}
