#if ANDROID
using Android.App;
using Android.Runtime;
using AndroidX.AppCompat.App;
#endif
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Graphics.Platform;
using EvriLia.Maui;
#if ANDROID
using EvriLia.Maui.Handlers;
#endif
using EvriLia.Maui.Resources.Theming;
using GarriTix.Messages;
using CommunityToolkit.Mvvm.Messaging;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Models;
using GarriTix.DiaperGame;
using GarriTix.Services;
using GarriTix.ViewModels;
using GarriTix.Views;

namespace GarriTix;

#if ANDROID
[Application]
#pragma warning disable CA2252 // This API requires opting into preview features
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
    {
        // Forces light mode regardless of the system setting, before any UI is created.
        AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
#pragma warning restore CA2252 // This API requires opting into preview features
#endif

[Microsoft.Maui.Controls.Xaml.XamlCompilation(Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public static partial class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        BramezoGlobals.AppSettings = JsonDataManger.GetAppSettings<BramezoAppSettings>("GarriTix.appsettings.json", typeof(MauiProgram).Assembly).Model;
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>()
            .UseEvriLiaMaui()
            .UseOrbitEngine()
            .ConfigureServices()
            .ConfigureViewModels()
            .ConfigureViews();
        SetupAppColors();
        var app = builder.Build();
        ServiceHelper.Initialize(app.Services);
        return app;
    }

    /// <summary>
    /// Maps each theme slot to a brand colour; several slots share one value on purpose of matching
    /// the palette.
    /// </summary>
    private static void SetupAppColors()
    {
        AppColors.Init(new()
        {
            [TmColors.Primary] = Color.FromArgb("#451C69"),
            [TmColors.PrimaryDarken10] = Color.FromArgb("#6E4B8C"),
            [TmColors.PrimaryLighten50] = Color.FromArgb("#C8AADC"),
            [TmColors.PrimaryLighten80] = Color.FromArgb("#DACFDE"),
            [TmColors.PrimaryLighten95] = Color.FromArgb("#F8F6FA"),
            [TmColors.Secondary] = Color.FromArgb("#C8BEB4"),
            [TmColors.SecondaryLighten50] = Color.FromArgb("#EEE9E3"),
            [TmColors.SecondaryLighten80] = Color.FromArgb("#F5F0EB"),
            [TmColors.SecondaryDark] = Color.FromArgb("#303030"),
            [TmColors.TextDefault] = Color.FromArgb("#303030"),
            [TmColors.Accent] = Color.FromArgb("#F5E500"),
            [TmColors.Positive] = Color.FromArgb("#2BDB8C"),
            [TmColors.YellowMain] = Color.FromArgb("#F5E500"),
            [TmColors.ErrorRed] = Color.FromArgb("#FF675C"),
            [TmColors.RacingBlue] = Color.FromArgb("#005EAB"),
            [TmColors.FactoryOrange] = Color.FromArgb("#F4A528"),
            [TmColors.TextDark] = Color.FromArgb("#000000"),
            [TmColors.BackgroundPage] = Color.FromArgb("#F5F0EB"),
            [TmColors.BackgroundHint] = Color.FromArgb("#303030"),
            [TmColors.BackgroundCard] = Color.FromArgb("#F5F0EB"),
            [TmColors.BackgroundCardDark] = Color.FromArgb("#303030"),
        });
    }
}
