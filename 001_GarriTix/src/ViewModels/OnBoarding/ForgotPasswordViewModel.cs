/*
 * Backs the forgot-password page. An email field with one email-format rule is validated before
 * the address goes to the member API's password reset call. The outcome is shown in an alert, and
 * after success the page returns to the previous one.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using EvriLia.Shared.Validations;

namespace GarriTix.ViewModels.OnBoarding
{
    public class ForgotPasswordViewModel : BaseViewModel
    {
        private readonly IClubAppMembers clubAppMembers;
        /// <summary>
        /// Holds the entered address and its validation rules. The Email property exposes this same
        /// object for binding, and AddValidations attaches its rule once in the constructor.
        /// </summary>
        private ValidatableObject<string> _email;
        public ForgotPasswordViewModel(IClubAppMembers clubAppMembers, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            ShowNavbarBackButton = true;
            this.clubAppMembers = clubAppMembers;
            _email = new ValidatableObject<string>();
            IsValid = false;
            AddValidations();
        }

        public ICommand SendResetPasswordRequestCommand => new Command(async () => await SendResetPasswordRequestAsync());

        public ValidatableObject<string> Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        private void AddValidations()
        {
            _email.Validations.Add(new EmailValidator<string> { ValidationMessage = AppResources.Please_Enter_A_Valid_Email });
        }

        private async Task SendResetPasswordRequestAsync()
        {
            IsLoading = true;
            // An invalid address clears the loading flag and shows the format message instead of
            // calling the API.
            if (!_email.Validate())
            {
                IsLoading = false;
                await DialogService.ShowAlertAsync(AppResources.Please_Enter_A_Valid_Email, null, AppResources.Ok);
                return;
            }

            if (_email.Value == null)
                return;

            var result = await clubAppMembers.ForgotPassword(_email.Value);

            IsLoading = false;

            // On failure the API's own error message is shown, and the user stays on the page so
            // the address can be corrected.
            if (!result.WasSuccessful)
            {
                AnalyticsService.LogEvent("RegisterAndLogin", "ActionName", "ResetPasswordRequest");
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                return;
            }

            await DialogService.ShowAlertAsync(AppResources.Please_Check_You_Email, null, AppResources.Ok);
            await GoBack();
        }

        /// <summary>
        /// Keeps IsValid in step with the email rule; the send command runs its own validation and
        /// does not read IsValid.
        /// </summary>
        public override bool ValidateInput()
        {
            var isEmailValid = _email.Validate();

            IsValid = isEmailValid;

            return IsValid;
        }
    }
}
