using GarriTix.Endpoints;
using GarriTix.Services.ApiService.Models;
using GarriTix.Uc;
using GarriTix.Utils;
using GarriTix.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Media;
using NativeMedia;
using System.Timers;
using Microsoft.Maui.Platform;
using System.Collections.Concurrent;
using BarcodeScanning;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Languages;
using Point = Microsoft.Maui.Graphics.Point;
using Microsoft.Extensions.DependencyInjection;
using EvriLia.Maui.Providers;
using EvriLia.Maui.Views;
using Size = Microsoft.Maui.Graphics.Size;

namespace GarriTix.Views.Story
{
    public partial class StoryView : BaseContentPage
    {

        
    }
}
