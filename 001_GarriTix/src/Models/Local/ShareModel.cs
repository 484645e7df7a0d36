/*
 * Holds a picked photo and share text; neither property raises change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace GarriTix.Models.Local;

public class ShareModel : ObservableObject
{
    public FileResult LastPhoto { get; set; }
    public string ShareText { get; set; } = "";
}
