/*
 * Makes app pages reachable in two ways: StartupShell maps a few onboarding and settings page
 * types to Shell route names when it is constructed, and ConfigureViews adds a much larger set of
 * pages and popups to the app's service collection as transient services. Every type given a route
 * in RegisterRoutes also appears in ConfigureViews, so a routed page is both navigable by name and
 * constructible by the container.
 */
using GarriTix.DiaperGame;
using GarriTix.Views.AppRating;
using GarriTix.Views.Article;
using GarriTix.Views.Checklists;
using GarriTix.Views.MyFriends;
using GarriTix.Views.OffersBenefits;
using GarriTix.Views.OnBoarding;
using GarriTix.Views.PhotoBook;
using GarriTix.Views.PointShop;
using GarriTix.Views.Settings;
using GarriTix.Views.Stage;
using GarriTix.Views.Story;
using GarriTix.Views.WeightHeight;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

using EvriLia.Maui.Views;

namespace GarriTix.Views;

/// <summary>
/// Interaction logic for StartupShell.xaml.
/// </summary>
public partial class StartupShell
{
	/// <summary>
	/// Constructor for the StartupShell class.
	/// </summary>
	public StartupShell()
	{
		// Loads the shell's XAML-defined content before any routes are added.
		InitializeComponent();
		// Routing.RegisterRoute is a static, app-wide registry, so each construction of a
		// StartupShell registers the same route names again.
		RegisterRoutes();
	}

	/// <inheritdoc />
	public sealed override void RegisterRoutes()
	{
		// On boarding
		Routing.RegisterRoute(nameof(WelcomeView), typeof(WelcomeView));
		// Each route name is the class name taken through nameof, so navigating to "LoginView"
		// shows a LoginView; renaming a class also renames its route, and any navigation string
		// still using the old name will no longer match.
		Routing.RegisterRoute(nameof(LoginView), typeof(LoginView));
		Routing.RegisterRoute(nameof(ReconsentView), typeof(ReconsentView));
		Routing.RegisterRoute(nameof(ForgotPasswordView), typeof(ForgotPasswordView));
		Routing.RegisterRoute(nameof(OnboardingTemplateView), typeof(OnboardingTemplateView));
		Routing.RegisterRoute(nameof(TermsView), typeof(TermsView));

		// Settings screens
		Routing.RegisterRoute(nameof(CalculateDueDateView), typeof(CalculateDueDateView));
	}
}

/// <summary>
/// Extensions methods for the MauiAppBuilder to register various garritix views.
/// </summary>
public static class ViewsExtensions
{
	/// <summary>
	/// Configures the MauiAppBuilder with the required GarriTix views.
	/// </summary>
	/// <param name="builder">The MauiAppBuilder instance.</param>
	/// <returns>The modified MauiAppBuilder instance.</returns>
	public static MauiAppBuilder ConfigureViews(this MauiAppBuilder builder)
    {
        // AddTransient means every resolution creates a new instance, so a popup or page is never
        // reused between openings and carries no state over from an earlier visit.
        builder.Services.AddTransient<AppRatingPopup>();
        builder.Services.AddTransient<AppRatingThumbsDownPopup>();
        builder.Services.AddTransient<AppRatingThumbsUpPopup>();

        // Article
        builder.Services.AddTransient<ArticleLibraryView>();
        builder.Services.AddTransient<ArticleView>();

        // Checklists
        builder.Services.AddTransient<ChangeTcChecklistView>();
        builder.Services.AddTransient<ChangeUcChecklistView>();
        builder.Services.AddTransient<ChecklistsIntroView>();
        builder.Services.AddTransient<ChecklistsMainView>();
        builder.Services.AddTransient<ChecklistTasksView>();
        builder.Services.AddTransient<CreateUcChecklistView>();

        // My Friends
        builder.Services.AddTransient<InviteFriendView>();
        builder.Services.AddTransient<MyFriendsProfileView>();
        builder.Services.AddTransient<MyFriendsView>();

        // Offers and benefits
        builder.Services.AddTransient<OffersAndBenefitsDetailsView>();
        builder.Services.AddTransient<OffersAndBenefitsView>();

        // On boarding
        builder.Services.AddTransient<CountrySelectionView>();
        // WelcomeView, LoginView, ForgotPasswordView, ReconsentView, TermsView and
        // OnboardingTemplateView are the onboarding pages that also have Shell routes;
        // CountrySelectionView is registered only with the container.
        builder.Services.AddTransient<WelcomeView>();
        builder.Services.AddTransient<LoginView>();
        builder.Services.AddTransient<ForgotPasswordView>();
        builder.Services.AddTransient<ReconsentView>();
        builder.Services.AddTransient<TermsView>();
        builder.Services.AddTransient<OnboardingTemplateView>();

        // Photo book
        builder.Services.AddTransient<MyProductsView>();
        builder.Services.AddTransient<MyProductsEditView>();
        builder.Services.AddTransient<MyProductsPageEditView>();
        builder.Services.AddTransient<MyProductsCreateTemplateView>();
        builder.Services.AddTransient<PhotoBookPageChangeTemplateView>();
        builder.Services.AddTransient<MyProductsCartView>();
        builder.Services.AddTransient<MyProductsCheckoutView>();
        builder.Services.AddTransient<MyProductsProgressView>();
        builder.Services.AddTransient<PhotoBookRemoveView>();
        builder.Services.AddTransient<PhotoBooksIntroView>();
        builder.Services.AddTransient<MyProductsOrderView>();

        // Point shop
        builder.Services.AddTransient<ScannerHistoryView>();
        builder.Services.AddTransient<ScannerIntroView>();
        builder.Services.AddTransient<ScannerIntroCampaignView>();
        builder.Services.AddTransient<ScannerView>();
        builder.Services.AddTransient<ConvertCampaignToPointsView>();
        builder.Services.AddTransient<BarcodeView>();

        // Settings screens
        builder.Services.AddTransient<AddPartnerView>();
        // CalculateDueDateView is the only settings screen here that is also given a Shell route
        // in StartupShell; the other settings views are registered with the container only.
        builder.Services.AddTransient<CalculateDueDateView>();
        builder.Services.AddTransient<ChangePasswordView>();
        builder.Services.AddTransient<ChildProfileEventView>();
        builder.Services.AddTransient<ChildView>();
        builder.Services.AddTransient<ContactDetailsView>();
        builder.Services.AddTransient<HamburgerMenuView>();
        builder.Services.AddTransient<ManageAccountView>();
        builder.Services.AddTransient<MyFamilyView>();
        builder.Services.AddTransient<NotificationSettingsView>();
        builder.Services.AddTransient<PregnancyView>();
        builder.Services.AddTransient<PrivacyView>();
        builder.Services.AddTransient<SeparateAccountsView>();
        builder.Services.AddTransient<ShareAppLinkView>();
        builder.Services.AddTransient<YourProfileView>();
        builder.Services.AddTransient<OpenAiView>();
        builder.Services.AddTransient<SelectSkinToneView>();

        // Pregnancy stage screens
        builder.Services.AddTransient<ComposeShareView>();
        builder.Services.AddTransient<ContractionTimerView>();
        builder.Services.AddTransient<StagesView>();
        // StagesView and StagesViewV2 are separate types registered side by side, so each resolves
        // on its own and neither replaces the other.
        builder.Services.AddTransient<StagesViewV2>();

        // Story screens
        builder.Services.AddTransient<NotificationsView>();
        builder.Services.AddTransient<ReportView>();
        builder.Services.AddTransient<StoryFeedCommentView>();
        builder.Services.AddTransient<StoryFeedLikeView>();
        builder.Services.AddTransient<StoryPostView>();
        builder.Services.AddTransient<StoryView>();

        // Weight height screens
        builder.Services.AddTransient<WeightHeightAddEditView>();
        builder.Services.AddTransient<WeightHeightHistoryView>();
        builder.Services.AddTransient<WeightHeightIntroNoKidsPregnantView>();
        builder.Services.AddTransient<WeightHeightIntroNoKidsView>();
        builder.Services.AddTransient<WeightHeightIntroView>();
        builder.Services.AddTransient<WeightHeightView>();
        
        // Diaper Game
        builder.Services.AddTransient<GamePage>();
		
		// other
        builder.Services.AddTransient<PhotoCroppingView>();

        // Returning the same builder lets this call chain with other builder configuration; it
        // must run before the app is built, because the service collection can no longer be
        // changed after that point.
        return builder;
    }
}
