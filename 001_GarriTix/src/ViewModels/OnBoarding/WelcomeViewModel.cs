/*
 * Drives the welcome screen, which offers two actions: start registration through the onboarding
 * template view, or log in through the login view. Each action runs only when the internet check
 * passes, and after navigation completes it swaps which of the two visibility flags is set. The
 * query can set ShowBackButton. The constructor starts with the join flag on and calls the
 * library's default MAUI setup.
 */
using GarriTix.Resources.Translations;
using EvriLia.Maui;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.OnBoarding;
public class WelcomeViewModel : BaseViewModel
{
    /// <summary>
    /// Default logo offset of 15 units from the top.
    /// </summary>
    private Thickness _logoMargin = new (0,15,0,0);
    private bool _joinGarriTixIsVisible;
    private bool _loginIsVisible;
    private bool _showBackButton;

    public WelcomeViewModel(
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions) : base(
            dialogService,
            analyticsService,
            internetConnectionHelper,
            logService,
            platformFunctions)
    {
        _joinGarriTixIsVisible = true;
        _loginIsVisible = false;
        // Runs on every construction of this view model.
        AppBuilderExtensions.RunEvriLiaMauiDefault();
    }

    public string BkgImage => "GarriTix.Resources.EmbeddedImages.welcome_background_v2.jpg";

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (0 < query.Count)
        {
            // A non-empty query must contain "ShowBackButton" as a boxed bool, or the cast throws.
            ShowBackButton = (bool)query["ShowBackButton"];
            base.ApplyQueryAttributes(query);
        }
    }

    public ICommand JoinGarriTixCommand => new Command(async () => await JoinGarriTix());

    public ICommand LoginCommand => new Command(async () => await LoginAsync());

    private async Task JoinGarriTix()
    {
        // Without a connection nothing is logged, no navigation happens and the flags keep their
        // values.
        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            AnalyticsService.LogEvent("RegisterAndLogin", "ActionName", "StartRegistration");
            await GoToAsync(nameof(GarriTix.Views.OnBoarding.OnboardingTemplateView));
            // Set only after GoToAsync completes, so the flags change once navigation has
            // returned.
            LoginIsVisible = false;
            JoinGarriTixIsVisible = true;
        }
    }

    private async Task LoginAsync()
    {
        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            // Unlike registration, logging in sends no analytics event.
            await GoToAsync(nameof(GarriTix.Views.OnBoarding.LoginView));
            LoginIsVisible = true;
            JoinGarriTixIsVisible = false;
        }
    }

    public Thickness LogoMargin
    {
        get => _logoMargin;
        set => SetProperty(ref _logoMargin, value);
    }

    public bool JoinGarriTixIsVisible
    {
        get => _joinGarriTixIsVisible;
        set => SetProperty(ref _joinGarriTixIsVisible, value);
    }

    public bool LoginIsVisible
    {
        get => _loginIsVisible;
        set => SetProperty(ref _loginIsVisible, value);
    }

    public bool ShowBackButton
    {
        get => _showBackButton;
        set => SetProperty(ref _showBackButton, value);
    }
}
