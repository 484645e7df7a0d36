/*
 * Bundles the settings for one photo crop: the picked file, output format and compression, size
 * limits and four preset aspects. Only AspectRatio notifies bindings when it changes, and every
 * other property is a plain auto-property.
 */
using System.Text.Json.Serialization;
using SkiaSharp;
using Microsoft.Maui.Storage;
using CommunityToolkit.Mvvm.ComponentModel;

namespace EvriLia.Maui.Models;
public class PhotoCropModel : ObservableObject
{
    private float aspectRatio = 1;
    public float AspectRatio 
    { 
        get
        {
            return aspectRatio;
        }
        set
        {
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            SetProperty(ref aspectRatio, value);
        }
    }
    public bool SetImageChanged { get; set; }
    public FileResult Media { get; set; }
    public bool ReturnCoordinates { get; set; } 
    public bool ReturnByteCropedArea { get; set; } 
    public ImageFormatType ImageFormat { get; set; }
    public bool ShowImageFormatPickers { get; set; }
    public bool ShowSizeLabels { get; set; }
    public SKRect RectSelected { get; set; }
    public string CompletionMessageToken { get; set; } = "";
    /// <summary>
    /// Defaults to 80, and nothing here checks its range.
    /// </summary>
    public int Compression { get; set; } = 80;
    public float MaxHeightOrWith { get; set; }
    public SKSamplingOptions FilterQuality { get; set; }
    public int MinWithSaveEnable { get; set; }
    public int MinHeightSaveEnable { get; set; }
    public int RecWithSaveEnable { get; set; }
    public int RecHeightSaveEnable { get; set; }
    /// <summary>
    /// These four stay null until assigned, because no constructor fills them.
    /// </summary>
    public AspectModel AspectSquare { get; set; }
    public AspectModel AspectPortrait { get; set; }
    public AspectModel AspectLandscape { get; set; }

    public AspectModel AspectFullScreen { get; set; }
}
