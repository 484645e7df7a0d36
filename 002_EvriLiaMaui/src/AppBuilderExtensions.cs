/*
 * Registers this library's services, view models, views and touch effect on a MAUI app builder,
 * and offers a startup routine that logs a one-time analytics event. UseEvriLiaMaui has to run
 * during builder setup so that RunEvriLiaMauiDefault can later resolve IPlatformFunctions through
 * ServiceHelper.
 */
using CommunityToolkit.Maui.Media;
using EvriLia.Maui.Helpers.TouchTracking;
using EvriLia.Maui.Services;
using EvriLia.Maui.ViewModels;
using EvriLia.Maui.Views;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace EvriLia.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseEvriLiaMaui(this MauiAppBuilder builder)
    {
        // The single shared SpeechToText.Default instance is registered rather than a type, so
        // every consumer gets that same object.
        builder.Services.AddSingleton<ISpeechToText>(SpeechToText.Default);
        builder.Services.AddSingleton<IDialogService, DialogService>();
        builder.Services.AddSingleton<IInternetConnectionHelper, InternetConnectionHelper>();
        builder.Services.AddSingleton<IMediaHelperService, MediaHelperService>();
        builder.Services.AddSingleton<IPlatformFunctions, PlatformFunctions>();

        // Transient registrations give each resolution a fresh instance, so page and view-model
        // state isn't shared between navigations.
        builder.Services.AddTransient<PhotoCroppingViewModel>();
        builder.Services.AddTransient<PdfViewModel>();
        builder.Services.AddTransient<SimpleWebViewModel>();

        builder.Services.AddTransient<BackendServicePromptView>();
        builder.Services.AddTransient<ForceUpdateAppPromptView>();
        builder.Services.AddTransient<PdfView>();
        builder.Services.AddTransient<PhotoCroppingView>();
        builder.Services.AddTransient<SimpleWebView>();

        builder.ConfigureEffects(effects =>
        {
            // Maps the cross-platform TouchEffect to its platform implementation.
            effects.Add<TouchEffect, TouchPlatformEffect>();
        });

        builder.ConfigureMauiHandlers(h =>
        {
        });

        return builder;
    }

    public static Result<BoolModel> RunEvriLiaMauiDefault()
    {
        try
        {
            IPlatformFunctions platformFunctions = ServiceHelper.GetService<IPlatformFunctions>();

            // Track initial launch on device.
            if (!platformFunctions.GetPreferences("app_first_time_run_for_analytics", false))
            {
                IAnalyticsService analyticsService = ServiceHelper.GetService<IAnalyticsService>();
                analyticsService.LogEvent("AppFirstTimeRunOnDevice");
                // The flag is set only after LogEvent returns, so if logging throws, the event is
                // tried again on the next launch.
                platformFunctions.SetPreferences("app_first_time_run_for_analytics", true);
            }

            return new Result<BoolModel>(new BoolModel { ApiResponse = true }, true);
        }
        catch (Exception ex)
        {
            // Exceptions are not rethrown; callers get a failed Result carrying only the message.
            return new Result<BoolModel>(ex.Message);
        }
    }
}
