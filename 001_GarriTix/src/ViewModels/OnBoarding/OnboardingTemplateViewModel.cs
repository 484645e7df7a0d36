/*
 * Runs the multi-step onboarding wizard. The constructor builds eight step models in a fixed order
 * in Templates. The base view model then asks this class for button visibility, titles, validation
 * and the Next or Skip action of the current step, and each of those switches on the step type.
 * Most actions call the member API and move on with FakeNavigationForward only when the call
 * succeeds. The account data and the registration request are passed by ref to the step models.
 * After an account is created, a 7-second timer polls the server until the email is confirmed. The
 * final step replaces the window's page with AppShell.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using BarcodeScanning.Native.Maui;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views;
using GarriTix.Views.OnBoarding;
using EvriLia.Maui.Services;
using EvriLia.Maui.Services.FirebaseServices;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Messages;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;
using GarriTix.Messages;


namespace GarriTix.ViewModels.OnBoarding;

public partial class OnboardingTemplateViewModel : TemplateBaseViewModel
{
    private readonly IMemberService memberService;
    private readonly IClubAppStart clubAppStart;
    private readonly IClubAppMembers clubAppMembers;
    /// <summary>
    /// Also passed to the base constructor; kept here to write the "local_user_status" preference
    /// as the user finishes each milestone.
    /// </summary>
    private readonly IPlatformFunctions platformFunctions;
    private readonly INotificationService notificationService;
    private readonly ISettingsService settingsService;
    
    [ObservableProperty] bool nextAndSkipTowRowsIsVisible;

    // The summary validation messagetext
    [ObservableProperty]
    string emailValidateErrorText;

    /// <summary>
    /// Each read of this property builds a new Command that wraps the async terms lookup.
    /// </summary>
    public ICommand ShowTermsCommand => new Command(async () => await ShowTermsAsync());

    public ICommand ResendCorrectMailAddressCommand => new Command(async () => await ResendCorrectMailAddressAsync());

    /// <summary>
    /// Opens the membership terms page for the user's country in the system browser.
    /// </summary>
    public ICommand TapMembersCommand => new Command(async () => await ShowMembersAsync());
    /// <summary>
    /// These two commands open the country-specific privacy policy pages through
    /// ShowBrivanoPrivacyAsync and ShowBraritraPrivacyAsync.
    /// </summary>
    public ICommand TapBrivanoPrivacyCommand => new Command(async () => await ShowBrivanoPrivacyAsync());
    public ICommand TapBraritraPrivacyCommand => new Command(async () => await ShowBraritraPrivacyAsync());
    
    /// <summary>
    /// Collects the pregnancy date, the carry-the-baby flag and the children across the Pregnancy
    /// and Children steps. SkipPregnancy, CreateChildren and CompleteRegister read it, and
    /// CompleteRegister sends the result to the server.
    /// </summary>
    CompleteRegisterRequest completeRegisterRequest;
    /// <summary>
    /// Polls whether the registration email has been confirmed. It is created disabled and starts
    /// only through StartTimer. Each tick turns it off while WaitForConfirmedMail runs, and that
    /// method turns it back on unless the account is activated.
    /// </summary>
    System.Timers.Timer checkIfEmailValidated;

    private readonly IInAppNotificationService inAppNotificationService;

    /// <summary>
    /// The registration form data. CreateAccount sends it, and ResendCorrectMailAddressAsync reads
    /// and updates its Email.
    /// </summary>
    [ObservableProperty] RegisterRequest brivanoUser = new();
    public string NotificationImage => "SolnoliaClub.Resources.EmbeddedImages.notification_onboarding.png";

    /// <summary>
    /// The pregnancy and children models get completeRegisterRequest by ref, and the create-account
    /// model gets brivanoUser by ref. Both fields must be set before those calls.
    /// </summary>
    public OnboardingTemplateViewModel(INotificationService notificationService,IInAppNotificationService inAppNotificationService, IClubAppMembers clubAppMembers, IClubAppStart clubAppStart, IMemberService memberService,
        IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper,
        ILogService logService, IPlatformFunctions platformFunctions , ISettingsService settingsService) 
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.inAppNotificationService = inAppNotificationService;
        this.clubAppStart = clubAppStart;
        this.memberService = memberService;
        this.clubAppMembers = clubAppMembers;
        this.platformFunctions = platformFunctions;
        this.notificationService = notificationService;
        this.settingsService = settingsService;

        // Created before the step models so that the Pregnancy and Children models receive a
        // non-null request through their ref parameters.
        completeRegisterRequest = new CompleteRegisterRequest();
        EventTemplateFlowName = "Onboarding";
        
        // Steps are added in the order the wizard shows them. Lookups elsewhere use GetTemplate
        // and RemoveTemplateIfExists with the enum value cast to int.
        Templates.Add(new TemplateObject(new CreateAccountTemplateModel(ref brivanoUser)));
        Templates.Add(new TemplateObject(new VerifyAccountTemplateModel()));
        Templates.Add(new TemplateObject(new CreatedJoinFamilyTemplateModel()));
        Templates.Add(new TemplateObject(new PregnancyTemplateModel(ref completeRegisterRequest)));
        Templates.Add(new TemplateObject(new ChildrenTemplateModel(ref completeRegisterRequest)));
        Templates.Add(new TemplateObject(new InvitePartnerTemplateModel()));
        Templates.Add(new TemplateObject(new AdditionalInfoTemplateModel()));
        Templates.Add(new TemplateObject(new NotificationsTemplateModel()));
        
        // The wizard starts on the first step, CreateAccount, unless ApplyQueryAttributes jumps
        // ahead.
        CurrentIndex = 0;
        emailValidateErrorText = "";

        // Interval is 7000 ms, so a confirmed email is noticed at most about seven seconds later
        // plus the server round trip.
        checkIfEmailValidated = new System.Timers.Timer(7000);
        checkIfEmailValidated.Enabled = false;

        // Polling stops while the app sleeps. On resume the timer is enabled again; before
        // StartTimer has attached the handler, those ticks have no subscriber.
        WeakReferenceMessenger.Default.Register<TsAppSleepMessage>(this, (r, m) =>
        {
            checkIfEmailValidated.Enabled = false;
        });
        WeakReferenceMessenger.Default.Register<TsAppResumeMessage>(this, (r, m) =>
        {
            checkIfEmailValidated.Enabled = true;
        });

        // WeakReferenceMessenger throws if the same recipient registers twice for one message
        // type, so the registration is guarded.
        if (!WeakReferenceMessenger.Default.IsRegistered<CalculatedDateMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<CalculatedDateMessage>(this, (r, m) =>
            {
                // The Pregnancy step can be missing because JoinFamilyAsync removes it; a date
                // message that arrives after that is ignored.
                var pregnancyTemplateModel = GetTemplate((int)OnboardingTemplateTypeEnum.Pregnancy)?.Item as PregnancyTemplateModel;
                if (pregnancyTemplateModel == null)
                    return;

                pregnancyTemplateModel.ChildDate = m.Value;
            });
        }
    }

    /// <summary>
    /// Undoes the constructor's registrations and detaches the timer handler, so later ticks call
    /// nothing, then drops the step models before base cleanup.
    /// </summary>
    public override void CleanUp()
    {
        WeakReferenceMessenger.Default.Unregister<TsAppSleepMessage>(this);
        WeakReferenceMessenger.Default.Unregister<TsAppResumeMessage>(this);
        WeakReferenceMessenger.Default.Unregister<CalculatedDateMessage>(this);
        checkIfEmailValidated.Elapsed -= OnTimerEventCheckIfEmailValidated;
        Templates.Clear();
        base.CleanUp();
    }

    /// <summary>
    /// The Next button is hidden only on VerifyAccount, where moving on comes from the confirmation
    /// poll instead of a tap.
    /// </summary>
    public override bool ShowNextButton
    {
        get
        {
            if (SelectedTemplateType != null &&
                (OnboardingTemplateTypeEnum)SelectedTemplateType.TemplateType == OnboardingTemplateTypeEnum.VerifyAccount)
                return false;

            return true;
        }
    }

    /// <summary>
    /// On CreatedJoinFamily, Skip is shown only when the step model has ShowJoinFamily set; Skip
    /// then serves as the "create new family" choice. CreateAccount, unknown steps and no selection
    /// all give false.
    /// </summary>
    public override bool ShowSkipButton
    {
        get
        {
            if (SelectedTemplateType != null)
            {
                switch ((OnboardingTemplateTypeEnum)SelectedTemplateType.TemplateType)
                {
                    case OnboardingTemplateTypeEnum.CreatedJoinFamily:
                        var templateObject = GetTemplate((int)OnboardingTemplateTypeEnum.CreatedJoinFamily);
                        var model = templateObject?.Item as CreatedJoinFamilyTemplateModel;
                        return model is { ShowJoinFamily: true };
                    case OnboardingTemplateTypeEnum.VerifyAccount:
                    case OnboardingTemplateTypeEnum.Pregnancy:
                    case OnboardingTemplateTypeEnum.Children:
                    case OnboardingTemplateTypeEnum.InvitePartner:
                    case OnboardingTemplateTypeEnum.AdditionalInfo:
                    case OnboardingTemplateTypeEnum.Notification:
                        return true;
                }
            }

            return false;
        }
    }
    
    /// <summary>
    /// Returns true for every step and when nothing is selected.
    /// </summary>
    public override bool ShowProgressIndicator
    {
        get
        {
            if (SelectedTemplateType != null)
            {
                switch ((OnboardingTemplateTypeEnum)SelectedTemplateType.TemplateType)
                {
                    default:
                        return true;
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Back is hidden on VerifyAccount, Pregnancy, AdditionalInfo and Notification, and shown on
    /// every other step and when no step is selected.
    /// </summary>
    public override bool ShowBackButton
    {
        get
        {
            if (SelectedTemplateType != null)
            {
                switch ((OnboardingTemplateTypeEnum)SelectedTemplateType.TemplateType)
                {
                    case OnboardingTemplateTypeEnum.VerifyAccount:
                    case OnboardingTemplateTypeEnum.Pregnancy:
                    case OnboardingTemplateTypeEnum.AdditionalInfo:
                    case OnboardingTemplateTypeEnum.Notification:
                        return false;
                    default:
                        return true;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Sets IsValid from the current step model's own ValidateInput and returns false at once if
    /// that model is not in Templates. CreatedJoinFamily and Notification leave IsValid unchanged.
    /// The final answer comes from the base implementation.
    /// </summary>
    protected override bool TemplateValidateStep()
    {
        if (SelectedTemplateType == null)
            return base.TemplateValidateStep();

        switch ((OnboardingTemplateTypeEnum)SelectedTemplateType.TemplateType)
        {
            case OnboardingTemplateTypeEnum.CreateAccount:
                var createAccTemplateObject = GetTemplate((int)OnboardingTemplateTypeEnum.CreateAccount)?.Item as CreateAccountTemplateModel;
                if (createAccTemplateObject == null)
                    return false;
                IsValid = createAccTemplateObject.ValidateInput();
                break;
            case OnboardingTemplateTypeEnum.VerifyAccount:
                IsValid = true;
                break;
            case OnboardingTemplateTypeEnum.Pregnancy:
                var pregnancyTemplateObject = GetTemplate((int)OnboardingTemplateTypeEnum.Pregnancy)?.Item as PregnancyTemplateModel;
                if (pregnancyTemplateObject == null)
                    return false;
                IsValid = pregnancyTemplateObject.ValidateInput();
                break;
            case OnboardingTemplateTypeEnum.Children:
                var childTemplateObject = GetTemplate((int)OnboardingTemplateTypeEnum.Children)?.Item as ChildrenTemplateModel;
                if (childTemplateObject == null)
                    return false;
                IsValid = childTemplateObject.ValidateInput();
                break;
            case OnboardingTemplateTypeEnum.InvitePartner:
                var inviteTemplateObject = GetTemplate((int)OnboardingTemplateTypeEnum.InvitePartner)?.Item as InvitePartnerTemplateModel;
                if (inviteTemplateObject == null)
                    return false;
                IsValid = inviteTemplateObject.ValidateInput();
                break;
            case OnboardingTemplateTypeEnum.AdditionalInfo:
                var additionalTemplateObject = GetTemplate((int)OnboardingTemplateTypeEnum.AdditionalInfo)?.Item as AdditionalInfoTemplateModel;
                if (additionalTemplateObject == null)
                    return false;

                IsValid = additionalTemplateObject.ValidateInput();
                break;
        }
        return base.TemplateValidateStep();
    }

    /// <summary>
    /// TemplateNext compares this title with the resource strings to choose between creating and
    /// joining a family. Changing which string a case returns also changes what Next does on that
    /// step.
    /// </summary>
    public override string NextButtonTitle
    {
        get
        {
            if (SelectedTemplateType != null)
            {
                switch ((OnboardingTemplateTypeEnum)SelectedTemplateType.TemplateType)
                {
                    case OnboardingTemplateTypeEnum.VerifyAccount:
                        return AppResources.Open_Your_Email;
                    case OnboardingTemplateTypeEnum.CreatedJoinFamily:
                        var templateObject = GetTemplate((int)OnboardingTemplateTypeEnum.CreatedJoinFamily);
                        var model = templateObject?.Item as CreatedJoinFamilyTemplateModel;
                        // The property pattern also fails when model is null, so a missing model
                        // falls through to Continue.
                        if(model is { ShowJoinFamily: true })
                            return AppResources.Join_The_Family;
                        return AppResources.Continue;
                    case OnboardingTemplateTypeEnum.Notification:
                        return AppResources.Turn_On_Notifications;
                }
            }
            return AppResources.Continue;
        }
    }
    
    /// <summary>
    /// On CreatedJoinFamily without a join offer the title is Continue, but ShowSkipButton hides
    /// the button in that case.
    /// </summary>
    public override string SkipButtonTitle
    {
        get
        {
            if (SelectedTemplateType != null)
            {
                switch ((OnboardingTemplateTypeEnum)SelectedTemplateType.TemplateType)
                {
                    case OnboardingTemplateTypeEnum.VerifyAccount:
                        return AppResources.I_Did_Not_Receive_An_Email;
                    case OnboardingTemplateTypeEnum.CreatedJoinFamily:
                        var templateObject = GetTemplate((int)OnboardingTemplateTypeEnum.CreatedJoinFamily);
                        var model = templateObject?.Item as CreatedJoinFamilyTemplateModel;
                        if(model is { ShowJoinFamily: true })
                            return AppResources.Create_New_Family;
                        return AppResources.Continue;
                }
            }
            return AppResources.Skip;
        }
    }

    /// <summary>
    /// Only the CreateAccount step turns alignment off; every other step and no selection return
    /// true.
    /// </summary>
    public override bool AlignedScrollView
    {
        get
        {
            if (SelectedTemplateType is { TemplateType: (int)OnboardingTemplateTypeEnum.CreateAccount })
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Lets a caller open the wizard at a later step. Nothing happens for an empty query. Otherwise
    /// the query must hold "StartTemplate" as an OnboardingTemplateTypeEnum. A missing key or a
    /// value of another type throws, and because the method is async void, that exception is not
    /// returned to any caller.
    /// </summary>
    public override async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count > 0)
        {
            IsLoading = true;
            using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
            {
               // Only VerifyAccount, CreatedJoinFamily, Pregnancy and AdditionalInfo cause a jump;
               // other values stay on the current step and go straight to the base call.
               OnboardingTemplateTypeEnum startTemplate = (OnboardingTemplateTypeEnum)query["StartTemplate"];
               switch (startTemplate)
               {
                case OnboardingTemplateTypeEnum.VerifyAccount:
                     // Restores the stored address so the resend prompt and
                     // RegistrationChangeEmail have the old email to replace.
                     if (!string.IsNullOrEmpty(memberService.GetUserDetails().Email))
                          BrivanoUser = new RegisterRequest { Email = memberService.GetUserDetails().Email };
                        
                     await FakeNavigationForward((int)startTemplate);
                     // The account already exists on this path, so the confirmation poll starts
                     // right after jumping to VerifyAccount.
                     StartTimer();

                  break;
                  
                  case OnboardingTemplateTypeEnum.CreatedJoinFamily:

                      var templateObject = GetTemplate((int)OnboardingTemplateTypeEnum.CreatedJoinFamily);
                      var model = templateObject?.Item as CreatedJoinFamilyTemplateModel;
                      if (model == null)
                          return;

                      // The family step model loads its data from the in-app notification service
                      // before it is shown.
                      await model.CreatedJoinFamilyOnAppearingAsync(inAppNotificationService);

                      await FakeNavigationForward((int)startTemplate);
                      // IsValid is set here because TemplateValidateStep does not handle
                      // CreatedJoinFamily.
                      IsValid = true;
                  break;
                  
                  case OnboardingTemplateTypeEnum.Pregnancy:
                  case OnboardingTemplateTypeEnum.AdditionalInfo:
                        await FakeNavigationForward((int)startTemplate);
                    break;
               }
               IsLoading = false;
               base.ApplyQueryAttributes(query);
            }
        }
    }

    /// <summary>
    /// Runs the Next action for the current step. Every step except Notification and VerifyAccount
    /// moves forward only when its helper returns true, so a failed server call leaves the user on
    /// the same step.
    /// </summary>
    protected override async Task TemplateNext()
    {
        if (SelectedTemplateType != null)
        {
            switch ((OnboardingTemplateTypeEnum)SelectedTemplateType.TemplateType)
            {
                case OnboardingTemplateTypeEnum.CreateAccount:
                    // Polling starts only after the account is registered, because IsActivated
                    // needs the user details stored by CreateAccount.
                    if (await CreateAccount())
                    {
                        await FakeNavigationForward();
                        StartTimer();
                    }
                    break;
                case OnboardingTemplateTypeEnum.VerifyAccount:
                    // Only opens the mail app. The step advances when WaitForConfirmedMail sees
                    // the confirmation.
                    await ServiceHelper.GetService<IMailClientService>().OpenMail();
                     break;
                case OnboardingTemplateTypeEnum.CreatedJoinFamily:
                    var createJoin = false;
                    // The two title checks are exclusive, so at most one of CreateFamily or
                    // JoinFamilyAsync runs.
                    if (NextButtonTitle == AppResources.Continue)
                        createJoin = await CreateFamily();
                    if (NextButtonTitle == AppResources.Join_The_Family)
                        createJoin = await JoinFamilyAsync();
                    if (createJoin)
                        await FakeNavigationForward();
                    break;
                case OnboardingTemplateTypeEnum.Pregnancy:
                    if (await CreatePregnancy())
                        await FakeNavigationForward();
                    break;
                case OnboardingTemplateTypeEnum.Children:
                    if (await CreateChildren())
                        await FakeNavigationForward();
                    break;
                case OnboardingTemplateTypeEnum.InvitePartner:
                    if (await CreateInvitePartner())
                        await FakeNavigationForward();
                        break;
                case OnboardingTemplateTypeEnum.AdditionalInfo:
                    if (await CreateAdditionalInfo())
                        await FakeNavigationForward();
                    break;
                // Ends onboarding with notifications allowed. The FCM token is registered only
                // when ValidateNotificationConfig reports success in Item1, using Item2 and the
                // stored email. Any exception is logged and shown, and the user stays on this
                // step.
                case OnboardingTemplateTypeEnum.Notification:
                {
                    try
                    {
                        IsLoading = true;
                        using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
                        {
                            notificationService.SetOptOutForNotifications(NotificationServiceBase.OptOutForNotificationsEnum.Allowed);
                            var configResult = await notificationService.ValidateNotificationConfig();
                            if (configResult.Item1)
                                await notificationService.RegisterFcmTokenIfNeeded(configResult.Item2, memberService.GetUserDetails().Email);
                            if (Application.Current is not null)
                                Application.Current.Windows[0].Page = new AppShell();
                            IsLoading = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        var properties = new Dictionary<string, object> { { "Info", "Error in RegisterFcmTokenIfNeeded" } };
                        LogService.ReportError(ex, properties);
                        IsLoading = false;
                        await DialogService.ShowAlertAsync(ex.Message, null, AppResources.Ok);
                    }

                }
                    break;
                default:
                    // CreateAccount has no case here and shares this branch with unknown steps.
                    // The message argument is a literal text, not a resource lookup.
                    await DialogService.ShowAlertAsync("Feature_Not_implemented_Message", AppResources.GarriTix, AppResources.Ok);
                    break;
            }
        }
    }

    /// <summary>
    /// Runs the Skip action. On VerifyAccount, skipping means entering a corrected email. On
    /// Notification, it opts out and still leaves for AppShell. CreateAccount and unlisted steps do
    /// nothing.
    /// </summary>
    protected override async Task TemplateSkip()
    {
        if (SelectedTemplateType != null)
        {
            switch ((OnboardingTemplateTypeEnum)SelectedTemplateType.TemplateType)
            {
                case OnboardingTemplateTypeEnum.VerifyAccount:
                    await ResendCorrectMailAddressAsync();
                    break;
                case OnboardingTemplateTypeEnum.CreatedJoinFamily:
                    if (await SkipFamilyInvite())
                        await FakeNavigationForward();
                    break;
                case OnboardingTemplateTypeEnum.Pregnancy:
                    if (SkipPregnancy())
                        await FakeNavigationForward();
                    break;
                case OnboardingTemplateTypeEnum.Children:
                    if (SkipChildren()) 
                        await FakeNavigationForward();
                    break;
                case OnboardingTemplateTypeEnum.InvitePartner:
                    if(await SkipInvitePartner())
                        await FakeNavigationForward();
                    break;
                case OnboardingTemplateTypeEnum.AdditionalInfo:
                    if(await SkipAdditionalInfo())
                        await FakeNavigationForward();
                    break;
                case OnboardingTemplateTypeEnum.Notification:
                    notificationService.SetOptOutForNotifications(NotificationServiceBase.OptOutForNotificationsEnum.NotAllowed);
                    if (Application.Current is not null)
                        Application.Current.Windows[0].Page = new AppShell();
                    break;
            }
        }
    }

    /// <summary>
    /// Loads the content item keyed "terms" and shows the first entry in TermsView. A successful
    /// but empty result does nothing, and a failed call shows its error message.
    /// </summary>
    private async Task ShowTermsAsync()
    {
        IsLoading = true;
        using (ProgressDialog dlg = (ProgressDialog)DialogService.GetProgress(""))
        {
            Result<List<EpiContentlItem>> result = await clubAppStart.EpiContent("terms");

            if (result.WasSuccessful)
            {
                if (result?.Model is { Count: > 0 })
                {
                    HtmlData htmlData = new()
                    {
                        HtmlText = result.Model[0].ContentText,
                        ContentUrl = result.Model[0].ContentUrl,
                    };

                    await GoToAsync("TermsView", new Dictionary<string, object>() { { "HtmlData", htmlData } });
                }
            }
            else
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);

            IsLoading = false;
        }
    }

    /// <summary>
    /// Picks the membership terms page by UserCountry. Sweden and every unlisted country share the
    /// default branch, so the url is never empty when the guard is reached.
    /// </summary>
    private async Task ShowMembersAsync()
    {
        string url = "";

        switch (settingsService.UserCountry)
        {
            case CountryEnum.Sweden:
            default:
                url = "https://www.brand-se.example/footer/terms/";
                break;
            case CountryEnum.Norway:
                url = "https://www.brand-no.example/footer/terms/";
                break;
            case CountryEnum.Denmark:
                url = "https://www.brand-dk.example/footer/terms/";
                break;
            case CountryEnum.Finland:
                url = "https://www.brand-fi.example/footer/membership-terms/";
                break;
        }

        if (!string.IsNullOrEmpty(url))
            await Launcher.OpenAsync(new Uri(url));
    }

    /// <summary>
    /// Same country mapping as ShowMembersAsync, for the club privacy policy.
    /// </summary>
    private async Task ShowBrivanoPrivacyAsync()
    {
        string url = "";

        switch (settingsService.UserCountry)
        {
            case CountryEnum.Sweden:
            default:
                url = "https://www.brand-se.example/footer/club-privacy-policy/";
                break;
            case CountryEnum.Norway:
                url = "https://www.brand-no.example/footer/club-privacy-policy/";
                break;
            case CountryEnum.Denmark:
                url = "https://www.brand-dk.example/footer/club-privacy-policy/";
                break;
            case CountryEnum.Finland:
                url = "https://www.brand-fi.example/footer/club-privacy-policy/";
                break;
        }

        if (!string.IsNullOrEmpty(url))
            await Launcher.OpenAsync(new Uri(url));
    }

    /// <summary>
    /// Same country mapping again, for the general privacy policy page.
    /// </summary>
    private async Task ShowBraritraPrivacyAsync()
    {
        string url = "";

        switch (settingsService.UserCountry)
        {
            case CountryEnum.Sweden:
            default:
                url = "https://www.brand-se.example/footer/privacy-policy/";
                break;
            case CountryEnum.Norway:
                url = "https://www.brand-no.example/footer/privacy-policy/";
                break;
            case CountryEnum.Denmark:
                url = "https://www.brand-dk.example/footer/privacy-policy/";
                break;
            case CountryEnum.Finland:
                url = "https://www.brand-fi.example/footer/privacy-policy/";
                break;
        }

        if (!string.IsNullOrEmpty(url))
            await Launcher.OpenAsync(new Uri(url));
    }

    /// <summary>
    /// Registers BrivanoUser with the server. It returns false without a call when InternetAccess
    /// fails. On success it stores the returned user details, which later steps such as
    /// WaitForConfirmedMail read.
    /// </summary>
    private async Task<bool> CreateAccount()
    {
        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            IsLoading = true;
            using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
            {
                // Strips spaces and hyphens before sending, so "12 34-56" becomes "123456".
                if(!string.IsNullOrEmpty(BrivanoUser.CellPhone))
                    BrivanoUser.CellPhone = BrivanoUser.CellPhone.Replace(" ", "").Replace("-","");

                AnalyticsService.LogEvent("RegisterAndLogin",
                    "ActionName",
                    $"TryCreatedAccount");

                var result = await clubAppMembers.Register(BrivanoUser);
                IsLoading = false;

                // A null result or a missing Model counts as failure and shows
                // result.ErrorMessage.
                if (result != null && result.WasSuccessful && result.Model != null)
                {
                    memberService.SetUserDetails(result.Model);

                    AnalyticsService.LogEvent("RegisterAndLogin",
                        "ActionName",
                        $"CreatedAccount");
                }
                else
                {
                    AnalyticsService.LogEvent("RegisterAndLogin",
                        "ActionName",
                        $"CreatedAccountServerError");

                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                    return false;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Prompts for a corrected address, checks it with an EmailValidator and, if valid, asks the
    /// server to move the registration from the current email to the new one. A cancelled or empty
    /// prompt does nothing. Exceptions are logged and not shown.
    /// </summary>
    async Task ResendCorrectMailAddressAsync()
    {
        try
        {
            var result = await DialogService.ShowPromptAsync(AppResources.Register_With_A_New_Email_address, AppResources.Enter_Your_Correct_Email_Address, AppResources.Save, AppResources.Cancel);
            if (!string.IsNullOrEmpty(result))
            {
                var email = new ValidatableObject<string>
                {
                    Validations =
                    {
                        new EmailValidator<string>
                        {
                            ValidationMessage = AppResources.Please_Enter_A_Valid_Email
                        }
                    }
                };
                email.Value = result;
                email.Validate();

                if (email.Errors.Count > 0)
                {
                    // Only the first validation error is shown.
                    await DialogService.ShowAlertAsync(email.Errors.First(), null, AppResources.Cancel);
                }
                else
                {
                    var callResult = await clubAppMembers.RegistrationChangeEmail(BrivanoUser.Email, email.Value);
                    if (callResult.WasSuccessful)
                    {
                        // The Email property changes on the same object, so BrivanoUser change
                        // notification is raised by hand so the bound view refreshes.
                        BrivanoUser.Email = result;
                        OnPropertyChanged(nameof(BrivanoUser));
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(callResult.ErrorMessage, null, AppResources.Ok);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            var properties = new Dictionary<string, object> { { "Info", "Error in ResendCorrectMailAddressAsync" } };
            LogService.ReportError(ex, properties);
        }
    }

    /// <summary>
    /// One poll of the confirmation state, with the timer disabled by the caller. When the server
    /// returns an activated user, it stores the details and marks the status as ConfirmedMail. It
    /// then prepares the family step and moves on. In every other case, exceptions included, the
    /// timer is re-enabled for another try.
    /// </summary>
    async Task WaitForConfirmedMail()
    {
        if(InternetConnectionHelper.InternetAccess(DialogService, false))
        {
            try
            {
                var result = await clubAppMembers.IsActivated(memberService.GetUserDetails());
                if (result != null && result.WasSuccessful && result.Model != null)
                { 
                    checkIfEmailValidated.Enabled = false;

                    memberService.SetUserDetails(result.Model);
                    platformFunctions.SetPreferences("local_user_status", (int)BdpLocalUserStatus.ConfirmedMail);

                    AnalyticsService.LogEvent("RegisterAndLogin",
                        "ActionName",
                        $"ConfirmedEmail");

                     await inAppNotificationService.UpdateNotifications();
                        
                    // After confirmation, a later app resume must not restart polling, so the
                    // resume handler is removed.
                    WeakReferenceMessenger.Default.Unregister<TsAppResumeMessage>(this);
                    
                    var templateObject = GetTemplate((int)OnboardingTemplateTypeEnum.CreatedJoinFamily);
                    var model = templateObject?.Item as CreatedJoinFamilyTemplateModel;
                    // If the family step is missing, polling has already stopped and the wizard
                    // stays on VerifyAccount.
                    if (model == null)
                        return;

                    await model.CreatedJoinFamilyOnAppearingAsync(inAppNotificationService);

                    await FakeNavigationForward();
                }
                else
                {
                    checkIfEmailValidated.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                checkIfEmailValidated.Enabled = true;
                var properties = new Dictionary<string, object> { { "Info", "Error in WaitForConfirmedMail" } };
                LogService.ReportError(ex, properties);
            }
        }
    }
    
    /// <summary>
    /// Attaches the tick handler, makes the timer repeat and starts it. Each call adds one more
    /// subscription, and CleanUp removes one.
    /// </summary>
    void StartTimer()
    {
        checkIfEmailValidated.Elapsed += OnTimerEventCheckIfEmailValidated;
        checkIfEmailValidated.AutoReset = true;
        checkIfEmailValidated.Enabled = true;
    }

    /// <summary>
    /// Elapsed is raised on a thread pool thread. The work is posted to the main thread because
    /// WaitForConfirmedMail changes bound properties and navigates. Disabling the timer first keeps
    /// new ticks away while the server check is awaited.
    /// </summary>
    void OnTimerEventCheckIfEmailValidated(Object source, System.Timers.ElapsedEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            checkIfEmailValidated.Enabled = false;
            await WaitForConfirmedMail();
        });
    }
    public ICommand JoinFamilyCommand => new Command(async () => await JoinFamilyAsync());

    /// <summary>
    /// Accepts the pending family notification held by the CreatedJoinFamily step. FamilyInvite and
    /// FamilyRequest call different approve endpoints. Any other type keeps the preset failed
    /// result and shows its error. On success the user's status becomes CreatJoinedFamilyDone.
    /// Notifications are then refreshed, and the Pregnancy, Children and InvitePartner steps are
    /// removed so the wizard skips them.
    /// </summary>
    private async Task<bool> JoinFamilyAsync()
    {
        IsLoading = true;
        using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
        {
            var templateObject = GetTemplate((int)OnboardingTemplateTypeEnum.CreatedJoinFamily);
            var model = templateObject?.Item as CreatedJoinFamilyTemplateModel;
            if (model == null)
                return false;

            if (model._notificationFamilyInvite != null)
            {
                var strId = model._notificationFamilyInvite.Id.ToString();
                if (!string.IsNullOrEmpty(strId))
                {
                    // Starts as a failed result carrying "Error", so an unmatched notification
                    // type is reported as a failure instead of leaving result null.
                    Result<FamilyRequestResponse> result = new Result<FamilyRequestResponse>("Error");

                    if (model._notificationFamilyInvite.NotificationType == NotificationType.FamilyInvite)
                        result = await inAppNotificationService.ApproveFamilyInvite(strId);
                    else if (model._notificationFamilyInvite.NotificationType == NotificationType.FamilyRequest)
                        result = await inAppNotificationService.ApproveFamilyRequest(strId);

                    IsLoading = false;

                    if (!result.WasSuccessful || result.Model == null)
                    {
                        string message = result.ErrorMessage;
                        await DialogService.ShowAlertAsync(message, AppResources.Family_request, AppResources.Ok);
                        return false;
                    }

                    platformFunctions.SetPreferences("local_user_status", (int)BdpLocalUserStatus.CreatJoinedFamilyDone);

                    await inAppNotificationService.UpdateNotifications();

                    RemoveTemplateIfExists((int)OnboardingTemplateTypeEnum.Pregnancy);
                    RemoveTemplateIfExists((int)OnboardingTemplateTypeEnum.Children);
                    RemoveTemplateIfExists((int)OnboardingTemplateTypeEnum.InvitePartner);
                    return true;
                }
            }

            // Reached when there is no pending notification or its id string is empty; the step
            // does not advance.
            IsLoading = false;
            return false;
        }
    }

    /// <summary>
    /// Creating a new family declines any pending invite or request through SkipFamilyInvite, then
    /// records the family step as done. It returns true whatever SkipFamilyInvite returned.
    /// </summary>
    private async Task<bool> CreateFamily()
    {
        IsLoading = true;
        using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
        {
            await SkipFamilyInvite();
            platformFunctions.SetPreferences("local_user_status", (int)BdpLocalUserStatus.CreatJoinedFamilyDone);
            IsLoading = false;
            return true;
        }
    }
    /// <summary>
    /// Declines the pending invite or request if there is one and refreshes notifications. It then
    /// marks the family step done and returns true whether or not a notification existed. It fails
    /// only when the step model is missing.
    /// </summary>
    private async Task<bool> SkipFamilyInvite()
    {
        var model = GetTemplate((int)OnboardingTemplateTypeEnum.CreatedJoinFamily)?.Item as CreatedJoinFamilyTemplateModel;
        if (model == null)
            return false;

        var strId = model._notificationFamilyInvite?.Id.ToString();
        if (strId != null)
        {
            if (model._notificationFamilyInvite?.NotificationType == NotificationType.FamilyInvite)
                await inAppNotificationService.DenyFamilyInvite(strId);
            else if (model._notificationFamilyInvite?.NotificationType == NotificationType.FamilyRequest)
                await inAppNotificationService.DenyFamilyRequest(strId);

            await inAppNotificationService.UpdateNotifications();
        }

        platformFunctions.SetPreferences("local_user_status", (int)BdpLocalUserStatus.CreatJoinedFamilyDone);
        return true;
    }

    /// <summary>
    /// Sends the chosen due date to VerifyChildren as a single pregnancy entry. Only when the
    /// server accepts it are the date and the ICarryTheBaby flag copied into the request the
    /// Pregnancy model was given. CompleteRegister later reads that request. A rejected date shows
    /// the server message and keeps the step.
    /// </summary>
    private async Task<bool> CreatePregnancy()
    {
        IsLoading = true;
        using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
        {
            if (InternetConnectionHelper.InternetAccess(DialogService))
            {
                var model = GetTemplate((int)OnboardingTemplateTypeEnum.Pregnancy)?.Item as PregnancyTemplateModel;
                if (model == null)
                    return false;

                List<AddChildRequest> listChildsAndPregnancy = new();
                listChildsAndPregnancy.Add(new AddChildRequest { BirthDate = model.ChildDate, IsPregnancy = true });

                var totalResult = await clubAppMembers.VerifyChildren(listChildsAndPregnancy);
                if(totalResult.WasSuccessful)
                {
                    AnalyticsService.LogEvent("RegisterAndLogin",
                        "ActionName",
                        $"AddPregnancy");
                    model.CompleteRegisterRequest.PregnencyDate = model.ChildDate;
                    model.CompleteRegisterRequest.ICarryTheBaby = model.ICarryTheBaby;
                    IsLoading = false;
                    return true;
                }
                IsLoading = false;
                await DialogService.ShowAlertAsync(totalResult.ErrorMessage, null, AppResources.Ok); 
            }
            IsLoading = false;
            return false;
        }
    }
    /// <summary>
    /// Returns false only when InternetAccess fails, which keeps the user on the Pregnancy step.
    /// </summary>
    private bool SkipPregnancy()
    {
        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            // Skipping clears the pregnancy date on the shared request. The pregnancy and
            // children templates keep the same instance, so entries made on them later are
            // seen by CompleteRegister.
            completeRegisterRequest.PregnencyDate = null;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Verifies the children entered so far, together with any pregnancy date, before moving on.
    /// Rows without a ChildName are dropped. The server is called only when the Childs list has at
    /// least one row. Other paths reach the final true and let the wizard advance without a server
    /// call.
    /// </summary>
    private async Task<bool> CreateChildren()
    {
        if (!ValidateInput())
            return false;

        var model = GetTemplate((int)OnboardingTemplateTypeEnum.Children)?.Item as ChildrenTemplateModel;
        if (model == null)
            return false;

        IsLoading = true;
        using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
        {
            if (InternetConnectionHelper.InternetAccess(DialogService))
            {
                List<AddChildRequest> listChildsAndPregnancy = new();

                if (completeRegisterRequest.PregnencyDate.HasValue)
                {
                    listChildsAndPregnancy.Add(new AddChildRequest { BirthDate = completeRegisterRequest.PregnencyDate.Value, IsPregnancy = true });
                }

                // For example, a pregnancy date plus rows "Anna" and an unnamed row send two
                // entries: the pregnancy first, then Anna.
                if (model.CompleteRegisterRequest.Childs.Count > 0)
                {
                    foreach (var child in model.CompleteRegisterRequest.Childs)
                    {
                        if (!string.IsNullOrEmpty(child.ChildName))
                            listChildsAndPregnancy.Add(child);
                    }

                    var result = await clubAppMembers.VerifyChildren(listChildsAndPregnancy);
                    if (result.WasSuccessful)
                    {
                        // The list can be empty if every row is unnamed and no pregnancy date is
                        // set; the call still runs, but AddChild is not logged.
                        if (listChildsAndPregnancy.Count > 0)
                        {
                            AnalyticsService.LogEvent("RegisterAndLogin",
                               "ActionName",
                               $"AddChild");
                        }
                        IsLoading = false;
                        return true;
                    }
                    IsLoading = false;
                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                    return false;
                }
            }
            IsLoading = false;
            return true;
        }
    }
    /// <summary>
    /// Skipping removes entered children but keeps pregnancy entries, so a pregnancy chosen earlier
    /// still reaches CompleteRegister. When InternetAccess fails, nothing is removed, yet true is
    /// still returned.
    /// </summary>
    private bool SkipChildren()
    {
        var model = GetTemplate((int)OnboardingTemplateTypeEnum.Children)?.Item as ChildrenTemplateModel;
        if (model == null)
            return false;

        IsLoading = true;

        if(InternetConnectionHelper.InternetAccess(DialogService) && model.CompleteRegisterRequest.Childs.Count > 0)
        {
            // Walks backward so RemoveAt does not shift entries not yet visited. For example,
            // [child, pregnancy, child] checks index 2 (removed), then 1 (kept), then 0 (removed),
            // leaving [pregnancy].
            for (int i = model.CompleteRegisterRequest.Childs.Count - 1; i >= 0; i--)
            {
                if (!model.CompleteRegisterRequest.Childs[i].IsPregnancy)
                {
                    model.CompleteRegisterRequest.Childs.RemoveAt(i);
                }
            }
        }

        IsLoading = false;
        
        return true;

    }
    /// <summary>
    /// Sends the partner invite, by email or by phone as InviteMail selects, and then finishes
    /// registration with CompleteRegister.
    /// </summary>
    private async Task<bool> CreateInvitePartner()
    {
        var model = GetTemplate((int)OnboardingTemplateTypeEnum.InvitePartner)?.Item as InvitePartnerTemplateModel;
        if (model == null)
            return false;

        if (!ValidateInput())
            return false;

        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            // InviteDone stays true after a successful invite, so a retry after a failed
            // CompleteRegister does not send a second invite.
            if (!model.InviteDone)
            {
                //Invite partnerRequest
                var request = new InviteRequest();
                if (model.InviteMail)
                {
                    if (model.Email.Value != null)
                    {
                        request.InviteEmail = model.Email.Value;
                    }
                }
                else
                {
                    if (model.CellPhone.Value != null)
                    {
                        request.InvitePhoneNumber = model.CellPhone.Value;
                    }
                }

                // Stops only when both fields are null. A null value on the chosen channel alone
                // still sends a request with that field unset.
                if (model.Email.Value == null && model.CellPhone.Value == null)
                {
                    return false;
                }
                IsLoading = true;
                using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
                {
                    var inviteResult = await clubAppMembers.Invite(request);
                    IsLoading = false;
                    if (inviteResult.WasSuccessful)
                    {
                        model.InviteDone = true;
                        AnalyticsService.LogEvent("RegisterAndLogin",
                            "ActionName",
                            $"InvitePartner");
                    }
                    else
                    {
                        AnalyticsService.LogEvent("RegisterAndLogin",
                            "ActionName",
                            $"InvitePartnerServerError");
                        await DialogService.ShowAlertAsync(inviteResult.ErrorMessage, null, AppResources.Ok);
                        return false;
                    }
                }
            }

            if (await CompleteRegister())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Sends the final child list and completes the registration. The InvitePartner model must
    /// exist even though only the shared request is read. A pregnancy date becomes a pregnancy
    /// entry: the partner is marked pregnant exactly when ICarryTheBaby is false. Named children
    /// follow it. The returned user details replace the stored ones.
    /// </summary>
    async Task<bool> CompleteRegister()
    {
        var model = GetTemplate((int)OnboardingTemplateTypeEnum.InvitePartner)?.Item as InvitePartnerTemplateModel;
        if (model == null)
            return false;

        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            List<AddChildRequest> childs = new();

            if (completeRegisterRequest.PregnencyDate.HasValue)
            {
                childs.Add(new AddChildRequest 
                    { 
                        BirthDate = DateTime.SpecifyKind(completeRegisterRequest.PregnencyDate.Value, DateTimeKind.Utc), 
                        IsPregnancy = true, 
                        IsPartnerPregnant = !completeRegisterRequest.ICarryTheBaby 
                    });
            }

            foreach (var child in completeRegisterRequest.Childs)
            {
                if (!string.IsNullOrEmpty(child.ChildName))
                    childs.Add(child);
            }

            IsLoading = true;
            using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
            {
                // Complete registration
                Result<UserDetails> completeResult = await clubAppMembers.CompleteRegister(childs);
                IsLoading = false;
                if (completeResult != null && completeResult.WasSuccessful && completeResult.Model != null)
                {
                    memberService.SetUserDetails(completeResult.Model);
                    AnalyticsService.LogEvent("RegisterAndLogin",
                        "ActionName",
                        $"CompleateRegistration");
                }
                else
                {
                    AnalyticsService.LogEvent("RegisterAndLogin",
                        "ActionName",
                        $"CompleateRegistrationServerError");
                    await DialogService.ShowAlertAsync(completeResult.ErrorMessage, null, AppResources.Ok);
                    return false;
                }
                return true;
            }
        }
        return false;

    }

    
    /// <summary>
    /// While IsLoading is set it returns true at once, and the caller advances without calling
    /// CompleteRegister. Otherwise skipping the invite still completes the registration, and a
    /// failure keeps the step.
    /// </summary>
    async Task<bool> SkipInvitePartner()
    {
        if (IsLoading)
            return true;

        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            if(!await CompleteRegister())
                return false;
            
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sends whatever address fields were filled in, with Skip set to true, and stores the returned
    /// details. It returns false while another operation is loading, when the model is missing,
    /// when offline or when the server fails. SelectedPickerItem must not be null here, because its
    /// IsoCode is read without a check.
    /// </summary>
    private async Task<bool> SkipAdditionalInfo()
    {
        if (IsLoading)
            return false;

        var model = GetTemplate((int)OnboardingTemplateTypeEnum.AdditionalInfo)?.Item as AdditionalInfoTemplateModel;
        if (model == null)
            return false;

        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            IsLoading = true;
            using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
            {
                var additionalInfoResult = await clubAppMembers.RegisterAdditionalInfo(new AdditionalInfoRequest
                {
                    StreetAddress = model.brivanoUser.StreetAddress,
                    CoAddress = model.brivanoUser.CoAddress,
                    City = model.brivanoUser.City,
                    CountryIsoCode = model.SelectedPickerItem.IsoCode,
                    PostalCode = model.brivanoUser.PostalCode,
                    Skip = true
                });
                IsLoading = false;
                if (additionalInfoResult != null && additionalInfoResult.WasSuccessful && additionalInfoResult.Model != null)
                {
                    memberService.SetUserDetails(additionalInfoResult.Model);
                    return true;
                }
                else
                {
                    await DialogService.ShowAlertAsync(additionalInfoResult.ErrorMessage, null, AppResources.Ok);
                }
            }
        }
        IsLoading = false;
        return false;

    }
 
    /// <summary>
    /// Same request as SkipAdditionalInfo but with Skip set to false, plus analytics for success
    /// and failure. The result of ValidateInput is not used to stop the call. Any failure returns
    /// false and keeps the user on the step.
    /// </summary>
    private async Task<bool> CreateAdditionalInfo()
    {
        ValidateInput();
        var model = GetTemplate((int)OnboardingTemplateTypeEnum.AdditionalInfo)?.Item as AdditionalInfoTemplateModel;
        if (model == null)
            return false;

        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            IsLoading = true;
            using (var dlg = (ProgressDialog)DialogService.GetProgress(""))
            {
                var additionalInfoResult = await clubAppMembers.RegisterAdditionalInfo(new AdditionalInfoRequest
                {
                    StreetAddress = model.brivanoUser.StreetAddress,
                    CoAddress = model.brivanoUser.CoAddress,
                    City = model.brivanoUser.City,
                    PostalCode = model.brivanoUser.PostalCode,
                    CountryIsoCode = model.SelectedPickerItem.IsoCode,
                    Skip = false
                });
                IsLoading = false;
                if (additionalInfoResult != null && additionalInfoResult.WasSuccessful && additionalInfoResult.Model != null)
                {
                    memberService.SetUserDetails(additionalInfoResult.Model);
                    AnalyticsService.LogEvent("RegisterAndLogin",
                        "ActionName",
                        $"RegisterAdditionalInfo");
                    return true;
                }
                else
                {
                    AnalyticsService.LogEvent("RegisterAndLogin",
                        "ActionName",
                        $"RegisterAdditionalInfoServerError");
                    await DialogService.ShowAlertAsync(additionalInfoResult!.ErrorMessage, null, AppResources.Ok);
                }
            }
        }
        IsLoading = false;
        return false;
    }

}
