using GarriTix.Services.ApiService.Models;

namespace GarriTix.ViewModels.PhotoBook
{
    /// <summary>
    /// Picks the card template for each item in the print product overview.
    /// </summary>
    public class PrintProductOverviewTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template defaults to an empty one, so a template left unset in markup gives a blank
        /// cell rather than null.
        /// </summary>
        public DataTemplate AddProductTemplate { get; set; } = new DataTemplate();
        public DataTemplate PhotobookTemplate { get; set; } = new DataTemplate();
        public DataTemplate NameTagTemplate { get; set; } = new DataTemplate();

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Null check
            if (item == null)
            {
                // Return an empty DataTemplate
                return new DataTemplate();
            }
            // This means the item is not of type V2 at all, so it can't be Add NEW
            if (item is not PhotoBookV2 photoBookV2)
            {
                // If it's not of type PhotoBook, return an empty DataTemplate
                return new DataTemplate();
            }

            // VERY IMPORTANT that this check comes after the is type check above, otherwise the template selector will choose only this template.
            if (photoBookV2.PhotoBookId == 0)
            {
                // An id of 0 marks the placeholder entry for adding a new product rather than a
                // saved book.
                return AddProductTemplate;
            }

            // Book types not listed here get an empty template and render as nothing instead of
            // throwing.
            return photoBookV2.BookTemplateType switch
            {
                BookTemplateType.PhotobookStandard => PhotobookTemplate,
                BookTemplateType.PhotobookGeneric => PhotobookTemplate,
                BookTemplateType.NameTagStandard => NameTagTemplate,
                _ => new DataTemplate(),
            };
        }
    }
}
