/*
 * Holds a crop rectangle, an image format and a changed flag as observable properties generated
 * from the private fields, so bound views update when they change. The byte array, file result and
 * response target are plain properties that raise no notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Storage;

namespace EvriLia.Maui.Models;

public partial class PhotoCropResult : ObservableObject
{
    [ObservableProperty]
    private float width;
    [ObservableProperty]
    private float height;
    [ObservableProperty]
    private float left;
    [ObservableProperty]
    private float top;
    [ObservableProperty]
    private float right;
    [ObservableProperty]
    private float bottom;
    [ObservableProperty]
    private ImageFormatType imageFormat;
    [ObservableProperty]
    private bool imageChanged;

    public string ResponseTarget { get; set; } = "";
    public byte[] ByteArray { get; set; }
    public FileResult FileResult { get; set; }
}
