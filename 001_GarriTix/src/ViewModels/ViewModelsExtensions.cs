/*
 * Registers the app's view models, plus one view, with the MAUI dependency-injection container so
 * pages and popups can be resolved with their constructor dependencies filled in. A single
 * extension method adds each type as transient on builder.Services and hands the same builder
 * back, so it can sit in a fluent chain at startup. It has to run before the app is built, because
 * the service provider is created from the collection at build time.
 */
using GarriTix.DiaperGame;
using GarriTix.ViewModels.AppRating;
using GarriTix.ViewModels.Article;
using GarriTix.ViewModels.Checklists;
using GarriTix.ViewModels.MyFriends;
using GarriTix.ViewModels.OffersBenefits;
using GarriTix.ViewModels.OnBoarding;
using GarriTix.ViewModels.PhotoBook;
using GarriTix.ViewModels.PointShop;
using GarriTix.ViewModels.Settings;
using GarriTix.ViewModels.Stage;
using GarriTix.ViewModels.Story;
using GarriTix.ViewModels.WeightHeight;
using GarriTix.Views.Settings;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using EvriLia.Maui.ViewModels;

namespace GarriTix.ViewModels
{
    /// <summary>
    /// Static because C# extension methods must be declared in a non-generic static class.
    /// </summary>
    public static class ViewModelsExtensions
    {
        /// <summary>
        /// Adds registrations only and resolves nothing, so a view model whose own constructor
        /// dependency is missing from the container fails when it is first requested, not here.
        /// </summary>
        public static MauiAppBuilder ConfigureViewModels(this MauiAppBuilder builder)
        {
            // Transient lifetime gives every resolve a new instance, so asking for this popup's
            // view model twice yields two separate objects and no state carries over from one
            // showing to the next.
            builder.Services.AddTransient<AppRatingPopupViewModel>();
            builder.Services.AddTransient<AppRatingThumbsDownPopupViewModel>();
            builder.Services.AddTransient<AppRatingThumbsUpPopupViewModel>();

            builder.Services.AddTransient<ArticleLibraryViewModel>();
            builder.Services.AddTransient<ArticleViewModel>();

            // Each type is registered as itself with no interface, so consumers must request the
            // concrete class to get it from the container.
            builder.Services.AddTransient<ChangeTcChecklistViewModel>();
            builder.Services.AddTransient<ChangeUcChecklistViewModel>();
            builder.Services.AddTransient<ChecklistsIntroViewModel>();
            builder.Services.AddTransient<ChecklistsMainViewModel>();
            builder.Services.AddTransient<ChecklistTasksViewModel>();
            builder.Services.AddTransient<CreateUcChecklistViewModel>();

            builder.Services.AddTransient<InviteFriendViewModel>();
            builder.Services.AddTransient<MyFriendsProfileViewModel>();
            builder.Services.AddTransient<MyFriendsViewModel>();

            builder.Services.AddTransient<OffersAndBenefitsDetailsViewModel>();
            builder.Services.AddTransient<OffersAndBenefitsViewModel>();

            // The lines run in groups by feature, but order has no effect on resolution; each type
            // stands as its own registration.
            builder.Services.AddTransient<CountrySelectionViewModel>();
            builder.Services.AddTransient<WelcomeViewModel>();
            builder.Services.AddTransient<LoginViewModel>();
            builder.Services.AddTransient<ForgotPasswordViewModel>();
            builder.Services.AddTransient<ReconsentViewModel>();
            builder.Services.AddTransient<TermsViewModel>();
            builder.Services.AddTransient<OnboardingTemplateViewModel>();

            // This group mixes MyProducts and PhotoBook view models; both sets are registered the
            // same way, as transient.
            builder.Services.AddTransient<MyProductsViewModel>();
            builder.Services.AddTransient<MyProductsEditViewModel>();
            builder.Services.AddTransient<MyProductsCreateTemplateViewModel>();
            builder.Services.AddTransient<MyProductsPageEditViewModel>();
            builder.Services.AddTransient<MyProductsCartViewModel>();
            builder.Services.AddTransient<MyProductsCheckoutViewModel>();
            builder.Services.AddTransient<MyProductsProgressViewModel>();
            builder.Services.AddTransient<PhotoBookPageChangeTemplateViewModel>();
            builder.Services.AddTransient<PhotoBookRemoveViewModel>();
            builder.Services.AddTransient<PhotoBooksIntroViewModel>();
            builder.Services.AddTransient<MyProductsOrderViewModel>();

            // Whatever the barcode and scanner screens need gets built fresh for each resolve,
            // since none of these types is a singleton here.
            builder.Services.AddTransient<ScannerHistoryViewModel>();
            builder.Services.AddTransient<ScannerIntroViewModel>();
            builder.Services.AddTransient<ScannerIntroCampaignViewModel>();
            builder.Services.AddTransient<ScannerViewModel>();
            builder.Services.AddTransient<ConvertCampaignToPointsViewModel>();
            builder.Services.AddTransient<BarcodeViewModel>();

            builder.Services.AddTransient<AddPartnerViewModel>();
            builder.Services.AddTransient<CalculateDueDateViewModel>();
            builder.Services.AddTransient<ChangePasswordViewModel>();
            builder.Services.AddTransient<ChildProfileEventViewModel>();
            builder.Services.AddTransient<ChildViewModel>();
            builder.Services.AddTransient<ContactDetailsViewModel>();
            builder.Services.AddTransient<HamburgerMenuViewModel>();
            builder.Services.AddTransient<ManageAccountViewModel>();
            builder.Services.AddTransient<MyFamilyViewModel>();
            builder.Services.AddTransient<NotificationSettingsViewModel>();
            builder.Services.AddTransient<PregnancyViewModel>();
            builder.Services.AddTransient<PrivacyViewModel>();
            builder.Services.AddTransient<SeparateAccountsViewModel>();
            builder.Services.AddTransient<ShareAppLinkViewModel>();
            builder.Services.AddTransient<YourProfileViewModel>();
            builder.Services.AddTransient<OpenAiViewModel>();
            builder.Services.AddTransient<SelectSkinToneViewModel>();

            builder.Services.AddTransient<ComposeShareViewModel>();
            builder.Services.AddTransient<ContractionTimerViewModel>();
            builder.Services.AddTransient<StagesViewModel>();
            // The two stages view models are separate types, so both can be resolved
            // independently, side by side.
            builder.Services.AddTransient<StagesViewModelV2>();

            // A view, not a view model, registered among the view models; it is also transient, so
            // each resolve builds a new instance of it.
            builder.Services.AddTransient<HamburgerMenuView>();

            // Story, comment, like and notification view models follow the same transient pattern
            // as the rest.
            builder.Services.AddTransient<NotificationsViewModel>();
            builder.Services.AddTransient<ReportViewModel>();
            builder.Services.AddTransient<StoryFeedCommentViewModel>();
            builder.Services.AddTransient<StoryFeedLikeViewModel>();
            builder.Services.AddTransient<StoryPostViewModel>();
            builder.Services.AddTransient<StoryViewModel>();

            builder.Services.AddTransient<WeightHeightAddEditViewModel>();
            builder.Services.AddTransient<WeightHeightHistoryViewModel>();
            builder.Services.AddTransient<WeightHeightIntroNoKidsPregnantViewModel>();
            builder.Services.AddTransient<WeightHeightIntroNoKidsViewModel>();
            builder.Services.AddTransient<WeightHeightIntroViewModel>();
            builder.Services.AddTransient<WeightHeightViewModel>();

            // A single registration for the game page's view model.
            builder.Services.AddTransient<GamePageViewModel>();

            builder.Services.AddTransient<PhotoCroppingViewModel>();

            // Returns the builder it was given so the caller can chain further Configure calls
            // onto it.
            return builder;
        }
    }
}
