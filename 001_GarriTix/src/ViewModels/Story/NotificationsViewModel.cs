/*
 * Backs the in-app notifications screen, whose list is the notification service's own
 * Notifications collection rather than a copy kept here. OnAppearing and RefreshAsync both ask the
 * service to update. They then choose the Main or Empty state from whether that collection has
 * items, and raise a change for NotificationItems so bindings read it again. The accept and ignore
 * commands act on friend requests, family invites and family requests through the friends service
 * or the notification service, then refresh the list on success. Leaving the page calls
 * MarkAllNotificationsAsRead on the service.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Story
{

    public class NotificationsViewModel : BaseViewModel
    {
        /// <summary>
        /// Used for approving and denying friend requests; RefreshAsync also does nothing unless
        /// this is non-null.
        /// </summary>
        private readonly IClubAppFriendsAndFollowers _clubAppFriendsAndFollowers;
        private readonly ISettingsService _settingsService;
        private readonly IClubAppMembers _clubAppMembers;
        /// <summary>
        /// Holds the shared notification collection, the update-running flag and the family invite
        /// and request calls.
        /// </summary>
        private readonly IInAppNotificationService inAppNotificationService;
        private readonly IMemberService memberService;
        /// <summary>
        /// Kept here as well as passed to the base, and used to write failure messages from the
        /// accept and ignore paths.
        /// </summary>
        private readonly ILogService logService;

        public NotificationsViewModel(ISettingsService settingsService,
            IClubAppMembers clubAppMembers, IClubAppFriendsAndFollowers clubAppFriendsAndFollowers,
            IInAppNotificationService inAppNotificationService, IMemberService memberService,
            IDialogService dialogService, IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions) : base(dialogService,
            analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            StateEmptyMessage = AppResources.No_Notifications;
            _settingsService = settingsService;
            _clubAppMembers = clubAppMembers;
            _clubAppFriendsAndFollowers = clubAppFriendsAndFollowers;
            this.inAppNotificationService = inAppNotificationService;
            this.memberService = memberService;
            this.logService = logService;
            ShowNavbarBackButton = true;
            StateSavingMessage = AppResources.Saving;
            // The page starts in the main state; the Empty state is only chosen after OnAppearing
            // or RefreshAsync has checked the collection.
            SetCurrentState(TsViewState.MainView);
        }

        /// <summary>
        /// Reloads only when there is internet access, no update is already running in the service,
        /// and the friends service exists; in every other case it returns without changing the
        /// state. The requested viewState, Loading from the accept and ignore handlers, is shown
        /// while the update runs.
        /// </summary>
        public override async System.Threading.Tasks.Task RefreshAsync(TsViewState viewState, bool showProgress = true)
        {
            if (InternetConnectionHelper.InternetAccess(DialogService, true))
            {
                // Skipping while the service reports a running update keeps two updates from
                // overlapping.
                if(inAppNotificationService.UpdateNotificationRunning == false)
                {
                    if (_clubAppFriendsAndFollowers != null)
                    {
                        SetCurrentState(viewState);
                        Result<bool> retApiResult = await inAppNotificationService.UpdateNotifications();
                        if (retApiResult.WasSuccessful)
                        {
                            if (inAppNotificationService.Notifications != null && inAppNotificationService.Notifications.Count > 0)
                            {
                                SetCurrentState(TsViewState.MainView);
                            }
                            else
                            {
                                SetCurrentState(TsViewState.Empty);
                            }
                            // NotificationItems has no backing field, so this change notification
                            // is how bindings pick up the updated collection.
                            OnPropertyChanged(nameof(NotificationItems));
                        }
                        else
                        {
                            // An error message of exactly "Running" is not shown as an error; the
                            // state stays at the viewState set on entry, for example Loading.
                            if (retApiResult.ErrorMessage != "Running")
                            {
                                StateErrorMessage = retApiResult.ErrorMessage;
                                SetCurrentState(TsViewState.Error);
                            }
                        }
                    }
                }
            }
        }

        #region List member or Tag command

        /// <summary>
        /// Each getter builds a new Command on every read. The accept and ignore commands take the
        /// bound NotificationModel as their parameter, while the select command reads SelectedItem
        /// instead.
        /// </summary>
        public ICommand IgnoreCommand => new Command(async (e) => { await InitIgnoreCommand(e); });
        public ICommand ListItemSelectCommand => new Command(async () => { await InitListItemSelectCommand(); });
        public ICommand AcceptCommand => new Command(async (e) => { await InitAccetptCommand(e); });
        #endregion

        #region Services load data after tap selected search item
        /// <summary>
        /// Always returns whatever collection the service holds at the moment of the read; the
        /// count checks elsewhere treat a null collection the same as an empty one.
        /// </summary>
        public ObservableCollection<NotificationModel> NotificationItems
        {
            get
            {
                return inAppNotificationService.Notifications;
            }
        }
        private NotificationModel _selectedItem;
        /// <summary>
        /// Set by the list selection binding; InitListItemSelectCommand reads the backing field
        /// when the select command runs.
        /// </summary>
        public NotificationModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                SetProperty(ref _selectedItem, value);
            }
        }
        #endregion


        /// <summary>
        /// Navigates from the selected notification. A clickable comment notification with a post
        /// id opens the comment view for that post, passed as StoryId. A stage change opens the
        /// Stages route, passing child, stage and period only when all three are non-zero: Id 12,
        /// Stage 3, Period 2 passes all three, while Period 0 opens Stages with no parameters. A
        /// null selection or any other type does nothing.
        /// </summary>
        private async System.Threading.Tasks.Task InitListItemSelectCommand()
        {
            if(_selectedItem != null)
            {
                if (_selectedItem.NotificationType == NotificationType.CommentOnPost)
                {
                    if (_selectedItem.Clickable)
                    {
                        if (_selectedItem.PostId.HasValue)
                        {
                            await GoToAsync("StoryFeedCommentView", new System.Collections.Generic.Dictionary<string, object> { { "StoryId", _selectedItem.PostId } });
                        }
                    }
                }
                else if(_selectedItem.NotificationType == NotificationType.ChangeStage)
                {
                    if (_selectedItem.Id != 0 && _selectedItem.Stage != 0 && _selectedItem.Period != 0)
                    {
                        await GoToAsync("//Stages", new System.Collections.Generic.Dictionary<string, object> {
                            { "GoToSelectedChildId", _selectedItem.Id },
                            { "GoToStage", _selectedItem.Stage },
                            { "GoToPeriod", _selectedItem.Period }
                        });
                    }
                    else
                    {
                        // The leading // makes this an absolute Shell route rather than one pushed
                        // onto the current page.
                        await GoToAsync("//Stages");
                    }

                    
                }
            }
            await System.Threading.Tasks.Task.FromResult(true);
        }

        /// <summary>
        /// Accepts the notification given as the command parameter, sending its numeric Id as a
        /// string. Friend requests go to the friends service, while family invites and family
        /// requests go to the notification service. Each branch switches to Saving and waits 200 ms
        /// before the call. On success the friend path reloads member details and then refreshes;
        /// the family paths show a toast, refresh, and then reload member details. Parameters that
        /// are not a NotificationModel, and other notification types, are ignored.
        /// </summary>
        public async System.Threading.Tasks.Task InitAccetptCommand(object e)
        {
            if (e is NotificationModel model)
            {
                if ((model != null) && (model.NotificationType == NotificationType.FriendRequest))
                {
                    var tempNotification = model;
                    string id = tempNotification.Id.ToString();
                    if (id != null)
                    {
                        SetCurrentState(TsViewState.Saving);
                        await System.Threading.Tasks.Task.Delay(200);
                        Result<bool> retApiResult = await _clubAppFriendsAndFollowers.ApproveFriendRequest(id);
                        var message = "";
                        if (retApiResult.WasSuccessful)
                        {
                            // Member details are reloaded with true before the list refresh on
                            // this path, the reverse of the order used on the family paths.
                            await memberService.ReloadMemberDetails(true);
                            message = AppResources.Accepted_Friend;
                            // RefreshAsync moves the view from Saving to Loading and then to Main
                            // or Empty; if it returns early because there is no internet or an
                            // update is already running, the view remains in Saving.
                            await RefreshAsync(TsViewState.Loading);

                        }
                        else
                        {
                            // For a failed friend accept the message is shown as a toast and
                            // logged, and the view returns to the main state.
                            message = retApiResult.ErrorMessage ?? string.Empty;
                            DialogService.ShowToast(message);
                            SetCurrentState(TsViewState.MainView);
                            logService.ConsoleWriteLineDebug(message);
                        }
                        await System.Threading.Tasks.Task.FromResult(true);


                    }
                }
                else if ((model != null) && (model.NotificationType == NotificationType.FamilyInvite))
                {
                    var tempNotification = model;
                    string id = tempNotification.Id.ToString();
                    if (id != null)
                    {
                        SetCurrentState(TsViewState.Saving);
                        await System.Threading.Tasks.Task.Delay(200);
                        Result<FamilyRequestResponse> retApiResult = await inAppNotificationService.ApproveFamilyInvite(id);
                        var message = "";
                        // Success needs a non-null result, the success flag and a returned model,
                        // because the toast appends Model.FamilyName to the Accepted_Family text.
                        if (retApiResult is not null && retApiResult.WasSuccessful && retApiResult.Model is not null)
                        {
                            message = $"{AppResources.Accepted_Family} {retApiResult.Model.FamilyName}";
                            DialogService.ShowToast(message);
                            // The toast is shown before the refresh starts, so it appears while
                            // the list reloads.
                            await RefreshAsync(TsViewState.Loading);
                            await memberService.ReloadMemberDetails(true);
                        }
                        else
                        {
                            message = retApiResult.ErrorMessage ?? string.Empty;
                            DialogService.ShowToast(message);
                            SetCurrentState(TsViewState.MainView);
                            logService.ConsoleWriteLineDebug(message);
                        }
                        await System.Threading.Tasks.Task.FromResult(true);


                    }
                }
                else if ((model != null) && (model.NotificationType == NotificationType.FamilyRequest))
                {
                    var tempNotification = model;
                    string id = tempNotification.Id.ToString();
                    if (id != null)
                    {
                        SetCurrentState(TsViewState.Saving);
                        await System.Threading.Tasks.Task.Delay(200);
                        // Family requests use a separate service call from family invites but
                        // share the same success and failure handling.
                        Result<FamilyRequestResponse> retApiResult = await inAppNotificationService.ApproveFamilyRequest(id);
                        var message = "";
                        if (retApiResult.WasSuccessful && retApiResult.Model is not null)
                        {
                            message = $"{AppResources.Accepted_Family} {retApiResult.Model.FamilyName}";
                            DialogService.ShowToast(message);
                            await RefreshAsync(TsViewState.Loading);
                            await memberService.ReloadMemberDetails(true);
                        }
                        else
                        {
                            message = retApiResult.ErrorMessage ?? string.Empty;
                            DialogService.ShowToast(message);
                            SetCurrentState(TsViewState.MainView);
                            logService.ConsoleWriteLineDebug(retApiResult.ErrorMessage ?? string.Empty);
                        }
                        await System.Threading.Tasks.Task.FromResult(true);


                    }
                }
            }

        }
        /// <summary>
        /// Declines a friend request, family invite or family request. An alert is always shown
        /// afterwards. On failure it carries the error message and the view returns to the main
        /// state.
        /// </summary>
        public async System.Threading.Tasks.Task InitIgnoreCommand(object e)
        {
            if(e is NotificationModel model)
            {
                if ((model != null) && (model.NotificationType == NotificationType.FriendRequest))
                {
                    var tempNotification = model;
                    string id = tempNotification.Id.ToString();
                    if (id != null)
                    {
                        SetCurrentState(TsViewState.Saving);
                        await System.Threading.Tasks.Task.Delay(200);
                        // Declines with the same string id form used by the accept path.
                        var retApiResult = await _clubAppFriendsAndFollowers.DenyFriendRequest(id);
                        var message = "";
                        if (retApiResult.WasSuccessful)
                        {
                            message = AppResources.Deny_Friend_Request;
                            // On success the alert is shown only after the refresh has finished,
                            // so the declined item is already gone from the list behind it.
                            await RefreshAsync(TsViewState.Loading);

                        }
                        else
                        {
                            message = retApiResult.ErrorMessage ?? string.Empty;
                            SetCurrentState(TsViewState.MainView);
                            logService.ConsoleWriteLineDebug(retApiResult.ErrorMessage ?? string.Empty);
                        }
                        // The alert is awaited, so the command does not complete until the user
                        // dismisses it.
                        await DialogService.ShowAlertAsync(message, AppResources.Friend_request, AppResources.Ok);
                        await System.Threading.Tasks.Task.FromResult(true);


                    }
                }
                else if ((model != null) && (model.NotificationType == NotificationType.FamilyInvite))
                {
                    var tempNotification = model;
                    string id = tempNotification.Id.ToString();
                    if (id != null)
                    {
                        SetCurrentState(TsViewState.Saving);
                        await System.Threading.Tasks.Task.Delay(200);
                        var retApiResult = await inAppNotificationService.DenyFamilyInvite(id);
                        var message = "";
                        if (retApiResult.WasSuccessful)
                        {
                            // Family invites and family requests both use the Deny_Family_Request
                            // text and the Family_request title.
                            message = AppResources.Deny_Family_Request;
                            await RefreshAsync(TsViewState.Loading);

                        }
                        else
                        {
                            message = retApiResult.ErrorMessage ?? string.Empty;
                            SetCurrentState(TsViewState.MainView);
                            logService.ConsoleWriteLineDebug(retApiResult.ErrorMessage ?? string.Empty);
                        }
                        await DialogService.ShowAlertAsync(message, AppResources.Family_request, AppResources.Ok);
                        await System.Threading.Tasks.Task.FromResult(true);


                    }
                }
                else if ((model != null) && (model.NotificationType == NotificationType.FamilyRequest))
                {
                    var tempNotification = model;
                    string id = tempNotification.Id.ToString();
                    if (id != null)
                    {
                        SetCurrentState(TsViewState.Saving);
                        await System.Threading.Tasks.Task.Delay(200);
                        var retApiResult = await inAppNotificationService.DenyFamilyRequest(id);
                        var message = "";
                        if (retApiResult.WasSuccessful)
                        {
                            message = AppResources.Deny_Family_Request;
                            await RefreshAsync(TsViewState.Loading);

                        }
                        else
                        {
                            message = retApiResult.ErrorMessage ?? string.Empty;
                            SetCurrentState(TsViewState.MainView);
                            logService.ConsoleWriteLineDebug(retApiResult.ErrorMessage ?? string.Empty);
                        }
                        await DialogService.ShowAlertAsync(message, AppResources.Family_request, AppResources.Ok);
                        await System.Threading.Tasks.Task.FromResult(true);

                    }
                }


            }
            await System.Threading.Tasks.Task.FromResult(true);
        }

        /// <summary>
        /// Unlike RefreshAsync, this updates without checking internet access or the running flag,
        /// and ignores the returned result; the state follows only whether the collection has
        /// items. It is async void, so the caller cannot await it, and base.OnAppearing runs only
        /// after the update completes.
        /// </summary>
        public override async void OnAppearing()
        {
            await inAppNotificationService.UpdateNotifications();
            OnPropertyChanged(nameof(NotificationItems));
            if (inAppNotificationService.Notifications != null && inAppNotificationService.Notifications.Count > 0)
            {
                SetCurrentState(TsViewState.MainView);
            }
            else
            {
                SetCurrentState(TsViewState.Empty);
            }
            base.OnAppearing();
        }

        public override async System.Threading.Tasks.Task OnDisappearingAsync()
        {
            // Marks notifications read when leaving, before the base handler runs.
            await inAppNotificationService.MarkAllNotificationsAsRead();
            await base.OnDisappearingAsync();
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }



    }
}
