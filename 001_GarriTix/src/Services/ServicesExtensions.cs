/*
 * Registers the app's services in the MAUI dependency-injection container as an extension on
 * MauiAppBuilder. It returns the same builder, so the call can be chained with other setup. Every
 * registration made directly here is a singleton, so each service resolves to one shared instance
 * for the app's lifetime. The logger and the platform objects are handed in as ready-made
 * instances. The other services are registered by type, and the container builds each one on first
 * request, filling its constructor from these same registrations. Game objects and scenes are
 * added through two further extension methods at the end.
 */
using GarriTix.DiaperGame;
using GarriTix.DiaperGame.Audio;
using GarriTix.DiaperGame.GameObjects;
using GarriTix.DiaperGame.Scenes;
using Plugin.Maui.Audio;
using EvriLia.Maui.Services;
using EvriLia.Maui.Services.FirebaseServices;
using EvriLia.Maui.Services.LogServices;
using EvriLia.Shared;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services
{
    public static class ServicesExtensions
    {
        public static MauiAppBuilder ConfigureServices(this MauiAppBuilder builder)
        {
            // The log service is constructed right here, so it keeps the
            // BramezoGlobals.AppSettings log values present when ConfigureServices runs. Because
            // an instance is registered rather than a type, the container never calls its
            // constructor.
            builder.Services.AddSingleton<ILogService>(new TmLogServiceNewRelic(new()
            {
                LogServiceProvider = LogServiceProviders.NewRelic,
                LogDebugErrors = false,
                AndroidKey = BramezoGlobals.AppSettings.LogSettings.AndroidKey,
                IosKey = BramezoGlobals.AppSettings.LogSettings.IosKey,
                Environment = BramezoGlobals.AppSettings.LogSettings.Environment
            }));
            // Each API area is keyed by its interface nested in ApiService, so consumers must ask
            // for the interface; asking for the concrete class would not resolve.
            builder.Services.AddSingleton<ApiService.IClubAppArticleLibrary, ApiService.ClubAppArticleLibrary>();
            builder.Services.AddSingleton<ApiService.IClubAppChecklist, ApiService.ClubAppChecklist>();
            builder.Services.AddSingleton<ApiService.IClubAppComponentLink, ApiService.ClubAppComponentLink>();
            builder.Services.AddSingleton<ApiService.IClubAppDevice, ApiService.ClubAppDevice>();
            builder.Services.AddSingleton<ApiService.IClubAppFriendsAndFollowers, ApiService.ClubAppFriendsAndFollowers>();
            builder.Services.AddSingleton<ApiService.IClubAppMeasurement, ApiService.ClubAppMeasurement>();
            builder.Services.AddSingleton<ApiService.IClubAppMembers, ApiService.ClubAppMembers>();
            builder.Services.AddSingleton<ApiService.IClubAppNotification, ApiService.ClubAppNotification>();
            builder.Services.AddSingleton<ApiService.IClubAppOffers, ApiService.ClubAppOffers>();
            builder.Services.AddSingleton<ApiService.IClubAppPhotoBooks, ApiService.ClubAppPhotoBooks>();
            builder.Services.AddSingleton<ApiService.IClubAppPointsShop, ApiService.ClubAppPointsShop>();
            builder.Services.AddSingleton<ApiService.IClubAppProductRecommendations, ApiService.ClubAppProductRecommendations>();
            builder.Services.AddSingleton<ApiService.IClubAppRelatedArticle, ApiService.ClubAppRelatedArticle>();
            builder.Services.AddSingleton<ApiService.IClubAppSettings, ApiService.ClubAppSettings>();
            builder.Services.AddSingleton<ApiService.IClubAppStage, ApiService.ClubAppStage>();
            builder.Services.AddSingleton<ApiService.IClubAppStart, ApiService.ClubAppStart>();
            builder.Services.AddSingleton<ApiService.IClubAppStory, ApiService.ClubAppStory>();
            builder.Services.AddSingleton<ApiService.IClubAppCart, ApiService.ClubAppCart>();


            // The generic client maps to a different class than IMyRestClient below, so the two
            // interfaces yield two separate instances.
            builder.Services.AddSingleton<IMyRestClientGeneric, ApiService.MyRestClientGeneric>();

            builder.Services.AddSingleton<IAnalyticsService, AnalyticsService>();
            builder.Services.AddSingleton<ICalculationDueDateService, CalculationDueDateService>();
            builder.Services.AddSingleton<IInAppNotificationService, InAppNotificationService>();
            builder.Services.AddSingleton<INotificationService, NotificationService>();
            builder.Services.AddSingleton<IPdfGeneratorService, PdfGeneratorService>();

            builder.Services.AddSingleton<ISettingsService, SettingsService>();
            builder.Services.AddSingleton<IMemberService, MemberService>();
            builder.Services.AddSingleton<IStageShareService, StageShareService>();
            builder.Services.AddSingleton<IBackendStatusService, BackendStatusService>();
            builder.Services.AddSingleton<IMyRestClient, MyRestClient>();
            builder.Services.AddSingleton<IMailClientService, MailClientService>();
            builder.Services.AddSingleton<IIpAddressManager, IpAddressManager>();
            builder.Services.AddSingleton<IImageService, ImageService>();

            // The generic AddSingleton call infers the service type from each property's declared
            // type, and injection then hands out these existing default objects.
            builder.Services.AddSingleton(HapticFeedback.Default);
            builder.Services.AddSingleton(Vibration.Default);
            builder.Services.AddSingleton(FileSystem.Current);

            builder.Services.AddSingleton<UserInputManager>();
            // The plugin's shared AudioManager.Current object is exposed under IAudioManager, so
            // consumers get that existing instance rather than a new one.
            builder.Services.AddSingleton<IAudioManager>(AudioManager.Current);
            builder.Services.AddSingleton<AudioService>();
            // Registration order does not matter for resolution, because services are built only
            // when first requested, after all registrations exist. The exception is a later
            // registration of the same service type, which replaces an earlier one for
            // single-service resolution.
            builder.Services.RegisterGameObjects();
            builder.Services.RegisterScenes();

            return builder;
        }
    }
}
