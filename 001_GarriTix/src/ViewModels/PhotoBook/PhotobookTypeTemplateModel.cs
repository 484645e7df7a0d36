/*
 * Offers the choice of photobook kind. The constructor fills BookTemplates with two options, both
 * labelled from translation resources and both sized from the same backend flag. It then
 * preselects the second option and sets MyFirstYearPhotobook. The view binds SelectedBookTemplate,
 * and each BookTemplate carries the settings a later step reads: its type, how many images the
 * book takes and whether image selection is shown.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Shared;
using EvriLia.Shared.ViewModels;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
namespace GarriTix.ViewModels.PhotoBook;

/// <summary>
/// One selectable photobook option with the values that drive the next steps.
/// </summary>
public class BookTemplate
{
    public BookTemplateType BookTemplateType { get; set; } = BookTemplateType.PhotobookStandard;
    public string Name { get; set; } = "";
    public string Info { get; set; } = "";
    public int ImagesCountInBook { get; set; } = 0;
    public bool ShowSelectImages { get; set; } = false;
}

public partial class PhotobookTypeTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    public int TemplateType { get; set; }
    public string TemplateName { get; set; }
    
    [ObservableProperty] private ObservableCollection<BookTemplate>? _bookTemplates = new();
    [ObservableProperty] private BookTemplate? _selectedBookTemplate;
    [ObservableProperty] private bool _emptyPhotobook;
    [ObservableProperty] private bool _myFirstYearPhotobook;

    public PhotobookTypeTemplateModel()
    {
        TemplateType = 2;
        TemplateName = GetType().Name;

        // ImagesCountInBook is 20 when
        // BramezoGlobals.BackendStatus.LatestAppVersionIsLaterThen4_0_12 is true and 27 otherwise.
        // Both entries use the same rule.
        BookTemplates?.Add(new BookTemplate() {BookTemplateType = BookTemplateType.PhotobookGeneric, ShowSelectImages = true, 
            Name = AppResources.Create_From_Scratch, ImagesCountInBook = BramezoGlobals.BackendStatus.LatestAppVersionIsLaterThen4_0_12? 20:27,
            Info = AppResources.Generic_Photobook_Intro_Text});
        BookTemplates?.Add(new BookTemplate() {BookTemplateType = BookTemplateType.PhotobookStandard, ShowSelectImages = false, 
            Name = AppResources.Use_The_My_First_Year_Template, ImagesCountInBook = BramezoGlobals.BackendStatus.LatestAppVersionIsLaterThen4_0_12? 20:27,
            Info = AppResources.My_First_Year_Photobook_Intro_Text});
        
        MyFirstYearPhotobook = true;
        // Last() picks the second entry added, the PhotobookStandard option, which matches
        // MyFirstYearPhotobook being set just above.
        SelectedBookTemplate = BookTemplates.Last();
    }

    partial void OnEmptyPhotobookChanged(bool value)
    {
    } 
}
