/*
 * Tracks which media files the user picked for a photobook and keeps a translated "n of max
 * selected" status text in step with the selection and the limit. The step is identified by
 * template type 3 and its class name.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using NativeMedia;
using EvriLia.Shared.ViewModels;
using GarriTix.Resources.Translations;

namespace GarriTix.ViewModels.PhotoBook;

public partial class SelectImagesTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    [ObservableProperty] private int maxImagesCount;
    [ObservableProperty] private string imagesStatus = "";

    public int TemplateType { get; set; }
    public string TemplateName { get; set; }
    public ObservableCollection<IMediaFile> SelectedItems
    {
        get => selectedItems;
        // The status is recomputed only when the whole collection is replaced, not when items are
        // added or removed inside it.
        set
        {
            SetProperty(ref selectedItems, value);
            ImagesStatus = string.Format(AppResources.Nr_Photos_Selected_Of_Nr, selectedItems.Count, MaxImagesCount);
        }
    }
    private ObservableCollection<IMediaFile> selectedItems = new();
    public SelectImagesTemplateModel()
    {
        TemplateType = 3; 
        TemplateName = GetType().Name;
    }

    /// <summary>
    /// Uses the new limit directly. For example, 3 selected with the limit changed to 20 formats
    /// the status with 3 and 20.
    /// </summary>
    partial void OnMaxImagesCountChanged(int value)
    {
        ImagesStatus = string.Format(AppResources.Nr_Photos_Selected_Of_Nr, selectedItems.Count, value);
    } 
}
