/*
 * Handles the reconsent step of onboarding. When it is navigated to with a reconsent response, it
 * opens that response's URL externally, with UTM parameters tagged with this class name. While the
 * page is showing, it listens for app-resume messages. On each resume it asks the server whether
 * reconsent is still required: if not, it replaces the window's page with the app shell; if it is,
 * or the check cannot complete or fails, it logs the user out. The listener is registered in
 * OnAppearingAsync and removed in OnDisappearing, so the check runs only between those calls.
 */
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Helpers;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Services.FirebaseServices;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Messages;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.OnBoarding
{
    public class ReconsentViewModel : BaseViewModel
    {
        private IsReconsentRequiredResponse _modelReconsent = new ();
        private readonly IClubAppMembers clubAppMembers;
        private readonly IMemberService memberService;
        private readonly INotificationService notificationService;

        public ReconsentViewModel(
            INotificationService notificationService,
            IClubAppMembers clubAppMembers,
            IMemberService memberService,
            IDialogService dialogService,
            IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper,
            ILogService logService,
            IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            Title = "Brivano";
            this.notificationService = notificationService;
            this.memberService = memberService;
            this.clubAppMembers = clubAppMembers;
        }
        
        private IsReconsentRequiredResponse ModelReconsent
        {
            get => _modelReconsent;
            set => SetProperty(ref _modelReconsent, value);
        }

        public override async void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            if (0 < query.Count)
            {
                // Other queries skip the launch but are still passed to the base class.
                if (query.Any(x=>x.Key == "IsReconsentRequiredResponse"))
                {
                    ModelReconsent = (IsReconsentRequiredResponse)query["IsReconsentRequiredResponse"];
                    await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(ModelReconsent.ReconsentUrl, GetType().Name)));
                }
                base.ApplyQueryAttributes(query);
            }
        }

        private async Task CheckStatus()
        {
            try
            {
                //Check reconsent
                if (InternetConnectionHelper.InternetAccess(DialogService))
                {
                    var checkResponse = await clubAppMembers.IsReconsentRequired();
                    // No connection, an unsuccessful response, a null model or a required
                    // reconsent all fall through to the logout below.
                    if (checkResponse is { WasSuccessful: true })
                    {
                        var checkModel = checkResponse.Model;
                        if (checkModel is { IsReconsentRequired: false })
                        {
                            // Replaces the page of the first window only. When Application.Current
                            // is null the method still returns without logging out.
                            if (Application.Current != null) Application.Current.Windows[0].Page = new GarriTix.Views.AppShell();
                            return;
                        }
                    }
                }
                
                await memberService.LogoutCurrentUser();
                // Calls the base implementation directly, not this override, so the resume handler
                // is not registered a second time.
                await base.OnAppearingAsync();
            }
            catch (Exception)
            {
                // Any exception during the check logs the user out; an exception thrown by the
                // logout itself escapes this method.
                await memberService.LogoutCurrentUser();
            }
        }
        
        public override async Task OnAppearingAsync()
        {
            // WeakReferenceMessenger throws when the same recipient registers twice for a message
            // type, so each appearance needs the matching Unregister in OnDisappearing.
            WeakReferenceMessenger.Default.Register<TsAppResumeMessage>(this, async (_, _) =>
            {
                await CheckStatus();
            });
            await base.OnAppearingAsync();
        }
        
        public override void OnDisappearing()
        {
            WeakReferenceMessenger.Default.Unregister<TsAppResumeMessage>(this);
            base.OnDisappearing();
        }
    }
}
