/*
 * Chooses a template per item: an Article gets the library template when IsNavigateLocalItem is
 * true and the navigate template otherwise, while null or other items get an empty template.
 */
using GarriTix.Services.ApiService.Models;

namespace GarriTix.Controls
{
    public class ArticleTemplatesSelector : DataTemplateSelector
    {
        public DataTemplate ArticleNavigateTemplate { get; set; } = new DataTemplate();
        public DataTemplate ArticleLibraryNavigateTemplate { get; set; } = new DataTemplate();

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item != null)
            {
                // The check is an exact type match, so a subclass of Article also gets the empty
                // template.
                if (item.GetType() != typeof(Article))
                    return new DataTemplate();

                if (((Article)item).IsNavigateLocalItem)
                    return ArticleLibraryNavigateTemplate;

                return ArticleNavigateTemplate;
            }

            return new DataTemplate();
        }
    }
}
