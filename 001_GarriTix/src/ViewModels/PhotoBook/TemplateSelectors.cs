/*
 * Two DataTemplateSelectors choose list item templates. PrintProductTemplateSelector maps an
 * ITemplateBaseTemplateModel's integer TemplateType to one of six assignable templates.
 * PrintProductPageTemplateSelector shows EmptyPage pages with a blank-page template and every
 * other page with the standard template. Null items, items of an unexpected type and unknown type
 * values all get a new empty DataTemplate.
 */
#region Using directives

using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Controls;
using EvriLia.Shared.ViewModels;
using MyProductTemplateType = GarriTix.ViewModels.PhotoBook.PrintProductTemplateTypeEnum;

#endregion

namespace GarriTix.ViewModels.PhotoBook
{
    #region PrintProductTemplateSelector

    public class PrintProductTemplateSelector : DataTemplateSelector
    {
        public PrintProductTemplateSelector()
            : base()
        {
        }

        #region propeties

        /// <summary>
        /// Each template defaults to an empty DataTemplate, so an unassigned property never returns
        /// null.
        /// </summary>
        public DataTemplate ProductTypeTemplate { get; set; } = new DataTemplate();
        public DataTemplate PhotobookTypeTemplate { get; set; } = new DataTemplate();
        public DataTemplate SelectImagesTemplate { get; set; } = new DataTemplate();
        public DataTemplate ProductNameTemplate { get; set; } = new DataTemplate();
        public DataTemplate CreatePhotobookTemplate { get; set; } = new DataTemplate();
        public DataTemplate CreateNameTagsTemplate { get; set; } = new DataTemplate();
        #endregion propeties

        #region methods

        /// <summary>
        /// Handles null items and items that are not ITemplateBaseTemplateModel before the switch.
        /// For example, CreateNameTagsTemplateModel carries TemplateType CreateNameTags, so it gets
        /// CreateNameTagsTemplate.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null)
                return new DataTemplate();

            var templateViewModel = item as ITemplateBaseTemplateModel;

            if (templateViewModel == null)
                return new DataTemplate();

            // TemplateType is an int, so each case casts the enum member to compare against it.
            switch (templateViewModel.TemplateType)
            {
                case (int)MyProductTemplateType.ProductType:
                    return ProductTypeTemplate;
                case (int)MyProductTemplateType.PhotobookType:
                    return PhotobookTypeTemplate;
                case (int)MyProductTemplateType.SelectImages:
                    return SelectImagesTemplate;
                case (int)MyProductTemplateType.ProductName:
                    return ProductNameTemplate;
                case (int)MyProductTemplateType.CreatePhotobook:
                    return CreatePhotobookTemplate;
                case (int)MyProductTemplateType.CreateNameTags:
                    return CreateNameTagsTemplate;
                // An unmatched type value gets a new empty template instead of throwing.
                default:
                    return new DataTemplate();
            }
        }
        #endregion methods
    }

    #endregion PrintProductTemplateSelector

    #region PrintProductPageTemplateSelector   

    public class PrintProductPageTemplateSelector : DataTemplateSelector
    {
        public PrintProductPageTemplateSelector()
            : base()
        {
        }

        #region propeties

        public DataTemplate BlancPageProductTemplate { get; set; } = new DataTemplate();
        public DataTemplate StandardPageTemplate { get; set; } = new DataTemplate();
        #endregion propeties

        #region methods

        /// <summary>
        /// Non-page items fall back to an empty template.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item == null)
                return new DataTemplate();

            var templateViewModel = item as PhotoBookPageV2;

            if (templateViewModel == null)
                return new DataTemplate();

            // EmptyPage pages are also the ones MyProductsEditViewModel refuses to open for
            // editing.
            if (templateViewModel.PageTemplateType == PageTemplateType.EmptyPage)
                return BlancPageProductTemplate;

            return StandardPageTemplate;
        }
        #endregion methods
    }

    #endregion PrintProductPageTemplateSelector
}
