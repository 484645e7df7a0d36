/*
 * Holds one thumbnail's image, media identifiers, types and visibility as bindable observable
 * state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Services.ApiService.Models;

namespace GarriTix.ViewModels.Story;

public  partial class Thumbnail : ObservableObject
{
    /// <summary>
    /// The toolkit's source generator turns each field into a public property that raises change
    /// notifications, so the class must stay partial.
    /// </summary>
    [ObservableProperty] private ImageSource imageSource;
    [ObservableProperty] private string imageStreamString;
    [ObservableProperty] private string mediaFileId;
    [ObservableProperty] private MediaType mediaType;
    [ObservableProperty] private ThumbnailType thumbnailType;
    [ObservableProperty] private string videoPathString;
    [ObservableProperty] private bool visible;
}
