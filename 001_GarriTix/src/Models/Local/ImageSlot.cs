/*
 * Media slot state: visible with a delete button by default, and no file or thumbnail.
 */
using CommunityToolkit.Maui.Views;
using GarriTix.Resources.Translations;

namespace GarriTix.Models.Local;

public class ImageSlot
{
    public ImageSlot()
    {
        SlotVisible = true;
        MediaFile = null;
        ShowDeleteButton = true;
        Thumbnail = null;
    }

    public bool SlotVisible { get; set; }
    /// <summary>
    /// Get-only, so MediaFile stays null after construction.
    /// </summary>
    public FileResult MediaFile { get; }
    public bool ShowDeleteButton { get; set; }
    public Image Thumbnail { get; set; }
}
