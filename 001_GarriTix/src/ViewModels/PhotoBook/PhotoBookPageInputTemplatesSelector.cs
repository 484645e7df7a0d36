/*
 * Chooses the DataTemplate used to display each photo book page. It switches on the page's
 * PageTemplateType and returns one of seven settable template properties, which are usually
 * assigned in XAML. A null item, an item of any other type, or an unmapped template type gets a
 * fresh empty DataTemplate, so such items render blank instead of throwing.
 */
using GarriTix.Services.ApiService.Models;

namespace GarriTix.ViewModels.PhotoBook
{
    public class PhotoBookPageInputTemplatesSelector : DataTemplateSelector
    {

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item != null)
            {
                // Exact type comparison, so an instance of a class derived from PhotoBookPageV2
                // also falls to the empty template.
                if (item.GetType() != typeof(PhotoBookPageV2))
                {
                    return new DataTemplate();
                }
                else
                {
                    switch (((PhotoBookPageV2)item).PageTemplateType)
                    {
                        case PageTemplateType.CoverFront: return CoverFront_Template;
                        case PageTemplateType.EmojiStandard:
                            return EmojStandard_Template;
                        case PageTemplateType.WelcomeStandard:
                            return WelcomeStandard_Template;
                        case PageTemplateType.MyInfoStandard:
                            return MyInfoStandard_Template;
                        case PageTemplateType.StandardPhoto:
                            return StandardPhoto_Template;
                        case PageTemplateType.CoverBack:
                            return CoverBack_Template;
                        case PageTemplateType.NameTag30X13:
                            return StandardNameTag_Template;
                        default:
                            return new DataTemplate();
                    }
                }
            }
            else
            {
                return new DataTemplate();
            }
        }



        /// <summary>
        /// Each property starts as an empty template, so a page type whose template is never
        /// assigned renders blank.
        /// </summary>
        public DataTemplate CoverFront_Template { get; set; } = new DataTemplate();
        public DataTemplate EmojStandard_Template { get; set; } = new DataTemplate();
        public DataTemplate WelcomeStandard_Template { get; set; } = new DataTemplate();
        public DataTemplate MyInfoStandard_Template { get; set; } = new DataTemplate();
        public DataTemplate StandardPhoto_Template { get; set; } = new DataTemplate();
        public DataTemplate CoverBack_Template { get; set; } = new DataTemplate();
        public DataTemplate StandardNameTag_Template { get; set; } = new DataTemplate();
    }
}
