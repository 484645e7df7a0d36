/*
 * Holds the bindable state for the create-name-tags step: the photo book, a progress percentage
 * with sub-status text, and two image sources, each made change-notifying by [ObservableProperty].
 * The constructor stamps TemplateType with CreateNameTags, which is the value
 * PrintProductTemplateSelector maps to CreateNameTagsTemplate.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Controls;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PhotoBook
{
    public partial class CreateNameTagsTemplateModel : ObservableObject, ITemplateBaseTemplateModel
    {
        [ObservableProperty]
        PhotoBookV2 photoBook;

        [ObservableProperty]
        float _progressPercent;

        [ObservableProperty]
        string _progressSubStatus = "";

        [ObservableProperty]
        ImageSource previewSource;

        [ObservableProperty]
        ImageSource image;

        public CreateNameTagsTemplateModel(PhotoBookV2 photoBook)
        {
            TemplateType = (int)PrintProductTemplateTypeEnum.CreateNameTags;
            // TemplateName is the runtime class name, so a subclass reports its own name here.
            TemplateName = GetType().Name;
            PhotoBook = photoBook;
        }

        public int TemplateType { get; set; }
        public string TemplateName { get; set; }
    }
}
