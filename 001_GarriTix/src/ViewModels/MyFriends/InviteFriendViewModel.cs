/*
 * Collects an email address, checks it against an email validator and sends an invite request
 * through the friends-and-followers API. The constructor attaches the validator and sets the
 * display texts before any input arrives. The invite command first runs ValidateInput, which
 * stores its result in IsValid, and only continues when that is true. On a successful response it
 * logs an analytics event, shows a confirmation alert and navigates back; on failure it only
 * clears the loading flag.
 */
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.MyFriends
{
    public class InviteFriendViewModel : BaseViewModel
    {
        private readonly IClubAppFriendsAndFollowers clubAppFriendsAndFollowers;
        /// <summary>
        /// The email rule is added only to the instance created in the constructor, so
        /// ValidateInput checks whatever rules that instance holds.
        /// </summary>
        private ValidatableObject<string> _email;
        private string _placeholderText = string.Empty;
        private string _inviteFriendText = string.Empty;

        public InviteFriendViewModel(
            IClubAppFriendsAndFollowers clubAppFriendsAndFollowers, 
            IDialogService dialogService,
            IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper,
            ILogService logService,
            IPlatformFunctions platformFunctions) 
            : base(
                dialogService,
                analyticsService,
                internetConnectionHelper,
                logService,
                platformFunctions)
        {
            ShowNavbarBackButton = true;
            this.clubAppFriendsAndFollowers = clubAppFriendsAndFollowers;
            _email = new ValidatableObject<string>();
            // Starts invalid so nothing counts as valid before the first call to ValidateInput.
            IsValid = false;
            AddValidations();
            PlaceholderText = AppResources.Enter_Email;
            InviteFriendText = AppResources.Invite_Friend;
        }
        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public ICommand InviteFriendCommand => new Command(async () => await InitInviteFriendCommand());

        public ValidatableObject<string> Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }
        
        public string PlaceholderText
        {
            get => _placeholderText;
            set => SetProperty(ref _placeholderText, value);
        }

        public string InviteFriendText
        {
            get => _inviteFriendText;
            set => SetProperty(ref _inviteFriendText, value);
        }

        private void AddValidations()
        {
            _email.Validations.Add(new EmailValidator<string>()
            {
                ValidationMessage = AppResources.Please_Enter_A_Valid_Email
            });
        }
        
        /// <summary>
        /// Writes the result into IsValid, which InitInviteFriendCommand reads right after calling
        /// this.
        /// </summary>
        public override bool ValidateInput()
        {
            var emailIsValid = _email.Validate();
            IsValid = emailIsValid;
            return IsValid;
        }

        private async Task InitInviteFriendCommand()
        {
            ValidateInput();
            if (!IsValid)
            {
                return;
            }
            IsLoading = true;
            // IsValid is cleared once the check has passed, and stays false until ValidateInput
            // runs again.
            IsValid = false;
            if (Email.Value is null) return;
            
            var response = await clubAppFriendsAndFollowers.SendInviteRequest(Email.Value);
            if (response.WasSuccessful)
            {
                AnalyticsService.LogEvent("FollowersInviteFriend");
                IsLoading = false;
                // GoBack runs only after the alert task completes, so navigation follows the
                // confirmation.
                await DialogService.ShowAlertAsync(AppResources.Invite_Email_Sent, AppResources.Invite_Friend, AppResources.Ok);
                await GoBack();
            }

            // Reached both after a failed response and after the success path has already
            // navigated back.
            IsLoading = false;
            await Task.FromResult(true);
        }
    }
}
