/*
 * Collects a partner's email and cell phone number, checks them against the chosen invite channel
 * and sends an invite through clubAppMembers. ValidateInput sets IsValid, and InvitePartnerCommand
 * sends only when IsValid is already true, so validation has to run before the command does
 * anything. A successful invite logs an analytics event, reloads the member details and navigates
 * back. A failed invite shows the returned error message and leaves the page open.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Models;
using EvriLia.Shared;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;
using Command = Microsoft.Maui.Controls.Command;

namespace GarriTix.ViewModels.Settings
{
    public class AddPartnerViewModel : BaseViewModel
    {
        private readonly IClubAppMembers clubAppMembers;
        private readonly IMemberService memberService;
        private bool _inviteMail;
        private bool _inviteSms;
        private ValidatableObject<string> _email;
        private ValidatableObject<string> _cellPhone;
        private string _placeholderText = "";

        public AddPartnerViewModel(IClubAppMembers clubAppMembers, IMemberService memberService,
            IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper,
            ILogService logService, IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            ShowNavbarBackButton = true;
            _email = new ValidatableObject<string>();
            IsValid = false;
            _email = new ValidatableObject<string>();
            _cellPhone = new ValidatableObject<string>();
            // Email is the preselected channel and SMS starts off, so a valid phone number alone
            // doesn't make the form valid until InviteSMS is switched on.
            InviteMail = true;
            IsValid = false;
            this.clubAppMembers = clubAppMembers;
            this.memberService = memberService;
            AddValidations();
        }

        /// <summary>
        /// Each read builds a new Command that wraps InvitePartner, and no state is kept between
        /// executions.
        /// </summary>
        public ICommand InvitePartnerCommand
        {
            get
            {
                return new Command(async () => await InvitePartner());
            }
        }

        private void AddValidations()
        {
            _email.Validations.Add(new EmailValidator<string> { ValidationMessage = AppResources.Please_Enter_A_Valid_Email });
            _cellPhone.Validations.Add(new CellPhoneValidator<string> { ValidationMessage = AppResources.Please_Enter_A_Cell_Phone });
        }
        public bool InviteMail
        {
            get { return _inviteMail; }
            set
            {
                SetProperty(ref _inviteMail, value);
            }
        }
        public bool InviteSMS
        {
            get { return _inviteSms; }
            set
            {
                SetProperty(ref _inviteSms, value);
            }
        }

        public ValidatableObject<string> Email
        {
            get
            {
                return _email;
            }
            set
            {
                SetProperty(ref _email, value);
            }
        }

        public ValidatableObject<string> CellPhone
        {
            get
            {
                return _cellPhone;
            }
            set
            {
                SetProperty(ref _cellPhone, value);
            }
        }

        public string PlaceholderText
        {
            get
            {
                return this._placeholderText;
            }
            set
            {
                SetProperty(ref _placeholderText, value);
            }
        }

        private async Task InvitePartner()
        {
            if (IsValid)
            {
                // When neither field holds a value there is nothing to send, so no connectivity
                // check, progress dialog or request is started.
                if (Email.Value == null && CellPhone.Value == null)
                    return;

                // InternetAccess is called with the dialog service and true, and when it returns
                // false the invite is skipped entirely.
                if (InternetConnectionHelper.InternetAccess(DialogService, true))
                {
                    using (DialogService.GetProgress(""))
                    {
                        InviteRequest request = new InviteRequest();
                        // Each field is copied whenever it holds a value, whatever the InviteMail
                        // and InviteSMS toggles say, so a filled-in phone number is sent even when
                        // only email is chosen.
                        if (Email.Value != null)
                        {
                            request.InviteEmail = Email.Value;
                        }

                        if (CellPhone.Value != null)
                        {
                            request.InvitePhoneNumber = CellPhone.Value;
                        }

                        var invite = await clubAppMembers.Invite(request);

                        if (invite.WasSuccessful)
                        {
                            AnalyticsService.LogEvent("YourProfileAddParner");
                            // The reload is awaited before GoBack, so it finishes while this page
                            // is still shown.
                            await memberService.ReloadMemberDetails(true);
                            await this.GoBack();
                        }
                        else
                        {
                            await DialogService.ShowAlertAsync(invite.ErrorMessage, null, AppResources.Ok);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both fields are validated on every call, including the one whose channel is switched
        /// off. Email is checked first: a valid email with InviteMail on is enough. Otherwise a
        /// valid phone number needs InviteSMS on. Example: an invalid email and a valid phone
        /// number with InviteSMS off gives false.
        /// </summary>
        public override bool ValidateInput()
        {
            var isValidEmail = Email.Validate();
            var isValidPhone = CellPhone.Validate();

            if (isValidEmail && InviteMail)
            {
                IsValid = true;
            }
            else if (isValidPhone && InviteSMS)
            {
                IsValid = true;
            }
            else
            {
                IsValid = false;
            }
            return IsValid;
        }
    }
}
