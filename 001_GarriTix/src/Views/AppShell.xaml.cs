/*
 * Builds the app's main shell. The constructor loads the XAML, shows or hides two tabs based on
 * module flags in the backend status, and registers the Shell routes for pages that are pushed by
 * name. The order of these steps matters: the tab toggling sets IsVisible on the PointShop and
 * PhotoBook elements, which exist only after the XAML is loaded. NavigateToPage handles incoming
 * navigation requests. It can select the first tab and, for notifications, unwind to the root page
 * before pushing the notifications view. Each route key is the nameof the view type, so
 * GoToAsync(nameof(SomeView)) resolves to that type.
 */
using EvriLia.Maui.Views;
using GarriTix.Helpers;
using GarriTix.ViewModels.Story;
using EvriLia.Maui.Messages;
using EvriLia.Shared;
using GarriTix.Views.AppRating;
using GarriTix.Views.Article;
using GarriTix.Views.Checklists;
using GarriTix.Views.MyFriends;
using GarriTix.Views.OffersBenefits;
using GarriTix.Views.PhotoBook;
using GarriTix.Views.PointShop;
using GarriTix.Views.Settings;
using GarriTix.Views.Stage;
using GarriTix.Views.Story;
using GarriTix.Views.WeightHeight;
using EvriLia.Maui.Resources.Theming;
using GarriTix.Resources.Translations;
using GarriTix.DiaperGame;

namespace GarriTix.Views;

public partial class AppShell : BaseShell
{
    public AppShell()
    {
        // This must run first. The named elements PointShop, PhotoBook and MyTabBar are assigned
        // only by the generated XAML loader, so the two calls below would find them null if they
        // ran earlier.
        InitializeComponent();
        ShowModulesCheck();
        RegisterRoutes();
    }

    /// <summary>
    /// Because this override is sealed, no subclass can replace it. The call from the constructor
    /// therefore always runs this body. The two checks are independent, so each tab's visibility
    /// depends only on its own flag.
    /// </summary>
    public sealed override void ShowModulesCheck()
    {
        // With no backend status, both tabs end up hidden. Otherwise the stored value is cast to
        // the ModulesAndFunctions enum and tested bit by bit. For example, a value with only the
        // PhotobookView bit set hides PointShop here but shows PhotoBook below.
        if (BramezoGlobals.BackendStatus != null && ((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions.ScanningView))
        {
            PointShop.IsVisible = true;
        }
        else
        {
            PointShop.IsVisible = false;
        }

        // This uses the same null guard as above, so a missing status hides PhotoBook as well.
        if (BramezoGlobals.BackendStatus != null && ((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions.PhotobookView))
        {
            PhotoBook.IsVisible = true;
        }
        else
        {
            PhotoBook.IsVisible = false;
        }
    }

    /// <summary>
    /// The two checks below are not exclusive, so one request can both switch the tab and open
    /// notifications. The strings are compared exactly, and any other value for Tab or
    /// NavigateToPage does nothing.
    /// </summary>
    public override async Task NavigateToPage(TmAppShellNavigateData navData)
    {
        // Item 0 of the tab bar is taken to be the Flow page, so changing the tab order in the
        // XAML changes which tab "StoryFlow" selects.
        if (navData.Tab == "StoryFlow")
        {
            // Set the current tab as the Flow page.
            MyTabBar.CurrentItem = MyTabBar.Items[0];
        }

        // PopToRootAsync unwinds only the current tab's stack. If the tab was not switched to
        // StoryFlow and the user is on another tab, that tab's root is not bound to a
        // StoryViewModel, so the pop still happens but NotificationsView is not pushed.
        if (navData.NavigateToPage == "Notifications")
        {
            // Go to the Story root page
            await Shell.Current.Navigation.PopToRootAsync();

            // Verify if the current page is the Story page
            if (Shell.Current.CurrentPage.BindingContext is StoryViewModel)
            {
                // Go to the notifications page
                await Shell.Current.GoToAsync(nameof(NotificationsView));
            }
        }
    }

    /// <summary>
    /// This is sealed for the same reason as ShowModulesCheck, since the constructor calls it. Each
    /// route string is the view's class name, so two views sharing a simple name would collide on
    /// the same key.
    /// </summary>
    public sealed override void RegisterRoutes()
    {
        Routing.RegisterRoute(nameof(AppRatingPopup), typeof(AppRatingPopup));
        Routing.RegisterRoute(nameof(AppRatingThumbsDownPopup), typeof(AppRatingThumbsDownPopup));
        Routing.RegisterRoute(nameof(AppRatingThumbsUpPopup), typeof(AppRatingThumbsUpPopup));
        Routing.RegisterRoute(nameof(ArticleLibraryView), typeof(ArticleLibraryView));
        Routing.RegisterRoute(nameof(ArticleView), typeof(ArticleView));
        Routing.RegisterRoute(nameof(ChangeTcChecklistView), typeof(ChangeTcChecklistView));
        Routing.RegisterRoute(nameof(ChangeUcChecklistView), typeof(ChangeUcChecklistView));
        Routing.RegisterRoute(nameof(ChecklistsIntroView), typeof(ChecklistsIntroView));
        Routing.RegisterRoute(nameof(ChecklistsMainView), typeof(ChecklistsMainView));
        Routing.RegisterRoute(nameof(ChecklistTasksView), typeof(ChecklistTasksView));
        Routing.RegisterRoute(nameof(CreateUcChecklistView), typeof(CreateUcChecklistView));
        Routing.RegisterRoute(nameof(InviteFriendView), typeof(InviteFriendView));
        Routing.RegisterRoute(nameof(MyFriendsProfileView), typeof(MyFriendsProfileView));
        Routing.RegisterRoute(nameof(MyFriendsView), typeof(MyFriendsView));
        Routing.RegisterRoute(nameof(OffersAndBenefitsDetailsView), typeof(OffersAndBenefitsDetailsView));
        Routing.RegisterRoute(nameof(OffersAndBenefitsView), typeof(OffersAndBenefitsView));
        Routing.RegisterRoute(nameof(MyProductsEditView), typeof(MyProductsEditView));
        Routing.RegisterRoute(nameof(MyProductsCartView), typeof(MyProductsCartView));
        Routing.RegisterRoute(nameof(MyProductsCheckoutView), typeof(MyProductsCheckoutView));
        Routing.RegisterRoute(nameof(MyProductsProgressView), typeof(MyProductsProgressView));
        Routing.RegisterRoute(nameof(PhotoBookPageChangeTemplateView), typeof(PhotoBookPageChangeTemplateView));
        Routing.RegisterRoute(nameof(MyProductsPageEditView), typeof(MyProductsPageEditView));

        Routing.RegisterRoute(nameof(PhotoBookRemoveView), typeof(PhotoBookRemoveView));
        Routing.RegisterRoute(nameof(PhotoBooksIntroView), typeof(PhotoBooksIntroView));
        Routing.RegisterRoute(nameof(MyProductsOrderView), typeof(MyProductsOrderView));
        Routing.RegisterRoute(nameof(MyProductsCreateTemplateView), typeof(MyProductsCreateTemplateView));
        Routing.RegisterRoute(nameof(ScannerHistoryView), typeof(ScannerHistoryView));
        Routing.RegisterRoute(nameof(ScannerIntroView), typeof(ScannerIntroView));
        Routing.RegisterRoute(nameof(ScannerIntroCampaignView), typeof(ScannerIntroCampaignView));
        Routing.RegisterRoute(nameof(ConvertCampaignToPointsView), typeof(ConvertCampaignToPointsView));
        Routing.RegisterRoute(nameof(BarcodeView), typeof(BarcodeView));
        Routing.RegisterRoute(nameof(AddPartnerView), typeof(AddPartnerView));
        Routing.RegisterRoute(nameof(CalculateDueDateView), typeof(CalculateDueDateView));
        Routing.RegisterRoute(nameof(ChangePasswordView), typeof(ChangePasswordView));
        Routing.RegisterRoute(nameof(ChildProfileEventView), typeof(ChildProfileEventView));
        Routing.RegisterRoute(nameof(ChildView), typeof(ChildView));
        Routing.RegisterRoute(nameof(ContactDetailsView), typeof(ContactDetailsView));
        Routing.RegisterRoute(nameof(ManageAccountView), typeof(ManageAccountView));
        Routing.RegisterRoute(nameof(MyFamilyView), typeof(MyFamilyView));
        Routing.RegisterRoute(nameof(NotificationSettingsView), typeof(NotificationSettingsView));
        Routing.RegisterRoute(nameof(PregnancyView), typeof(PregnancyView));
        Routing.RegisterRoute(nameof(PrivacyView), typeof(PrivacyView));
        Routing.RegisterRoute(nameof(SeparateAccountsView), typeof(SeparateAccountsView));
        Routing.RegisterRoute(nameof(ShareAppLinkView), typeof(ShareAppLinkView));
        Routing.RegisterRoute(nameof(YourProfileView), typeof(YourProfileView));
        Routing.RegisterRoute(nameof(OpenAiView), typeof(OpenAiView));
        Routing.RegisterRoute(nameof(SelectSkinToneView), typeof(SelectSkinToneView));
        Routing.RegisterRoute(nameof(ComposeShareView), typeof(ComposeShareView));
        Routing.RegisterRoute(nameof(ContractionTimerView), typeof(ContractionTimerView));
        Routing.RegisterRoute(nameof(NotificationsView), typeof(NotificationsView));
        Routing.RegisterRoute(nameof(ReportView), typeof(ReportView));
        Routing.RegisterRoute(nameof(StoryFeedCommentView), typeof(StoryFeedCommentView));
        Routing.RegisterRoute(nameof(StoryFeedLikeView), typeof(StoryFeedLikeView));
        Routing.RegisterRoute(nameof(StoryPostView), typeof(StoryPostView));
        Routing.RegisterRoute(nameof(WeightHeightAddEditView), typeof(WeightHeightAddEditView));
        Routing.RegisterRoute(nameof(WeightHeightHistoryView), typeof(WeightHeightHistoryView));
        Routing.RegisterRoute(nameof(WeightHeightIntroNoKidsPregnantView), typeof(WeightHeightIntroNoKidsPregnantView));
        Routing.RegisterRoute(nameof(WeightHeightIntroNoKidsView), typeof(WeightHeightIntroNoKidsView));
        Routing.RegisterRoute(nameof(WeightHeightIntroView), typeof(WeightHeightIntroView));
        Routing.RegisterRoute(nameof(WeightHeightView), typeof(WeightHeightView));
        // GamePage comes from the GarriTix.DiaperGame namespace and is registered like the views
        // above.
        Routing.RegisterRoute(nameof(GamePage), typeof(GamePage));

        // These three are qualified to pick the EvriLia.Maui.Views types. Even so, nameof yields
        // only the final identifier, so the route strings are still just "PdfView" and
        // "SimpleWebView".
        Routing.RegisterRoute(nameof(EvriLia.Maui.Views.PdfView), typeof(EvriLia.Maui.Views.PdfView));
        Routing.RegisterRoute(nameof(PhotoCroppingView), typeof(PhotoCroppingView));
        Routing.RegisterRoute(nameof(EvriLia.Maui.Views.SimpleWebView), typeof(EvriLia.Maui.Views.SimpleWebView));
    }
}
