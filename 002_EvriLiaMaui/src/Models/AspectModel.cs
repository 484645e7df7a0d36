/*
 * Plain settings object holding one aspect ratio and four integer size values, none of which raise
 * change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using SkiaSharp;
using Microsoft.Maui.Storage;

namespace EvriLia.Maui.Models;
public class AspectModel : ObservableObject
{
    /// <summary>
    /// A ratio of 1 means equal width and height.
    /// </summary>
    public float AspectRatio { get; set; } = 1;
    public int MinWithSaveEnable { get; set; }
    public int MinHeightSaveEnable { get; set; }
    public int RecWithSaveEnable { get; set; }
    public int RecHeightSaveEnable { get; set; }
}
