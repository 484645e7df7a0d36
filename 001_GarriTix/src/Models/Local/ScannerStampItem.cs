/*
 * Two independent plain flags; neither updates the other or raises change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Resources.Translations;
using EvriLia.Maui.Resources.Theming;

#nullable disable
namespace GarriTix.Models.Local;


public class ScannerStampItem
{
    public bool IsSelected { get; set; }

    public bool IsNotSelected { get; set; }
}
