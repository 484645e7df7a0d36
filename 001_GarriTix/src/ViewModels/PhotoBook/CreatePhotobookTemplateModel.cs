/*
 * Holds the progress state of a photobook-creation step (status text, sub-status and percent) plus
 * a preview and an image source, and names the step with template type 5 and its runtime class
 * name.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using EvriLia.Shared.ViewModels;
using GarriTix.Resources.Translations;

namespace GarriTix.ViewModels.PhotoBook;

public partial class CreatePhotobookTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    [ObservableProperty] private string progressStatus = "";
    [ObservableProperty] private string _progressSubStatus = "";
    [ObservableProperty] float _progressPercent = 0f;
    [ObservableProperty] private ImageSource? _previewSource;
    [ObservableProperty] private ImageSource? _image;
    
    public int TemplateType { get; set; }
    public string TemplateName { get; set; }
    
    public CreatePhotobookTemplateModel()
    {
        TemplateType = 5; 
        // GetType() returns the runtime type, so a subclass would report its own name here rather
        // than this class's.
        TemplateName = GetType().Name;
    }
}
