// Picks the article library card: a search hit or a category of popular articles.
using GarriTix.Services.ApiService.Models;
using Sharpnado.CollectionView;

namespace GarriTix.Controls;

public class ArticleCarouselDataTemplateSelector : DataTemplateSelector
{
    public SizedDataTemplate ArticleDataTemplate { get; set; }
    public SizedDataTemplate ArticlePopularDataTemplate { get; set; }

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        return item is ArticlesInCategory ? ArticlePopularDataTemplate.Template : ArticleDataTemplate.Template;
    }
}
