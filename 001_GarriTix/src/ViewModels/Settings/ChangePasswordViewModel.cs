/*
 * Changes the logged-in user's password using three validated fields: the current password, the
 * new one and its repeat. ValidateInput runs every validator, gathers their messages plus a
 * mismatch message into Errors and sets IsValid. ChangePasswordCommand calls the server only when
 * IsValid is already true. On success the new password replaces the stored login password in
 * settingsService and the page navigates back. On failure the server's error message is shown.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using Microsoft.Maui.Controls;
using EvriLia.Shared;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;
using Command = Microsoft.Maui.Controls.Command;

namespace GarriTix.ViewModels.Settings
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        private readonly IClubAppSettings clubAppSettings;
        private readonly ISettingsService settingsService;
        private ValidatableObject<string> _currentPassword;
        private ValidatableObject<string> _passwordRepeat;
        private ValidatableObject<string> _password;
        /// <summary>
        /// Holds messages for the view in this order: current password, new password, repeat, then
        /// mismatch.
        /// </summary>
        private List<string> _errors = new List<string>();

        public ChangePasswordViewModel(IClubAppSettings clubAppSettings, ISettingsService settingsService,
            IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper,
            ILogService logService, IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            ShowNavbarBackButton = true;
            _currentPassword = new ValidatableObject<string>();
            _passwordRepeat = new ValidatableObject<string>();
            _password = new ValidatableObject<string>();
            this.clubAppSettings = clubAppSettings;
            this.settingsService = settingsService;
            IsValid = false;
            AddValidations();
        }

        /// <summary>
        /// A new Command is built on each read.
        /// </summary>
        public ICommand ChangePasswordCommand
        {
            get
            {
                return new Command(async () => await SendChangePwdRequest());
            }
        }

        public ValidatableObject<string> CurrentPassword
        {
            get
            {
                return _currentPassword;
            }
            set
            {
                SetProperty(ref _currentPassword, value);
            }
        }

        public ValidatableObject<string> PasswordRepeat
        {
            get
            {
                return _passwordRepeat;
            }
            set
            {
                SetProperty(ref _passwordRepeat, value);
            }
        }

        public ValidatableObject<string> Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref _password, value);
            }
        }

        public List<string> Errors
        {
            get
            {
                return _errors;
            }
            set
            {
                SetProperty(ref _errors, value);
            }
        }

        private async Task SendChangePwdRequest()
        {
            if (IsValid)
            {
                // A missing current or new password stops the request before any progress dialog
                // appears. The repeat isn't checked here because IsValid is only true when it
                // equalled the new password.
                if (_currentPassword.Value == null || _password.Value == null)
                    return;
                using (DialogService.GetProgress(AppResources.Saving))
                {
                    var result = await clubAppSettings.ChangePassword(_currentPassword.Value, _password.Value);
                    if (result.WasSuccessful)
                    {
                        // The stored login password is updated only after the server confirms the
                        // change, so a failed request keeps the old one.
                        settingsService.LoginUserPassword = _password.Value;
                        await this.GoBack();
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                    }
                }
            }
            await Task.FromResult(true);
        }

        public override bool ValidateInput()
        {
            // clear previous errors
            Errors.Clear();
            // A fresh list is built and assigned at the end, so the view gets a new reference
            // through SetProperty. Changing a List<string> in place raises no change events.
            var errors = new List<string>();
            var currentValid = _currentPassword.Validate();
            if (_currentPassword.Errors.Count > 0)
            {
                errors.AddRange(_currentPassword.Errors);
            }
            // validrepeatpassword holds the result for _password and validpassword the one for
            // _passwordRepeat. Both are required below, so this pairing doesn't affect the
            // outcome.
            var validrepeatpassword = _password.Validate();
            if (_password.Errors.Count > 0)
            {
                errors.AddRange(_password.Errors);
            }

            var validpassword = _passwordRepeat.Validate();
            if (_passwordRepeat.Errors.Count > 0)
            {
                errors.AddRange(_passwordRepeat.Errors);
            }

            // The values are compared even when a field failed its own validator, so one field can
            // produce two messages. Example: two values that each pass the validator but differ
            // add only Password_Not_Match and make IsValid false.
            if (_password.Value != _passwordRepeat.Value)
            {
                errors.Add(AppResources.Password_Not_Match);
            }
            Errors = errors;

            if (currentValid && validpassword && validrepeatpassword && _passwordRepeat.Value == _password.Value)
            {
                IsValid = true;
            }
            else
            {
                IsValid = false;
            }

            return IsValid;
        }

        /// <summary>
        /// All three fields use the same validator and message, so the repeat field is checked for
        /// format as well as for matching.
        /// </summary>
        private void AddValidations()
        {
            _currentPassword.Validations.Add(new PasswordValidator<string> { ValidationMessage = AppResources.Please_Enter_A_Valid_Password });
            _passwordRepeat.Validations.Add(new PasswordValidator<string> { ValidationMessage = AppResources.Please_Enter_A_Valid_Password });
            _password.Validations.Add(new PasswordValidator<string> { ValidationMessage = AppResources.Please_Enter_A_Valid_Password });
        }
    }
}
