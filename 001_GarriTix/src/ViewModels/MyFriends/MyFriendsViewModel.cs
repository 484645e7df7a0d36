/*
 * Lists the current user's friends and friend requests, searches other users, and changes
 * friendship state from each row. OnAppearingAsync reloads the list only while SearchQuery is
 * empty, so coming back to the page keeps an active search. The
 * FriendRequestSentShowFriendListMessage from the profile page clears SearchQuery, which makes the
 * next appearance reload. Every successful action goes through ShowResultAlert, which shows a
 * toast and calls ResetSearchAsync to clear the query and fetch again. IsRefreshing marks work in
 * progress and blocks row navigation, and the messenger registration made in the constructor is
 * removed in CleanUp.
 */
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.MyFriends;

using MyFriends = GarriTix.Services.ApiService.Models.MyFriends;

public class MyFriendsViewModel :
    BaseViewModel
{
    private readonly IClubAppFriendsAndFollowers clubAppFriendsAndFollowers;

    #region Constructor

    public MyFriendsViewModel(IClubAppFriendsAndFollowers clubAppFriendsAndFollowers, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.clubAppFriendsAndFollowers = clubAppFriendsAndFollowers;
        ShowNavbarBackButton = true;

        // WeakReferenceMessenger holds this recipient weakly. The handler only clears the query,
        // and the SearchQuery setter then hides the clear button.
        WeakReferenceMessenger.Default.Register<FriendRequestSentShowFriendListMessage>(this, (_, _) =>
        {
            SearchQuery = string.Empty;
        });
    }

    public override void CleanUp()
    {
        // Unregistering here stops the handler from running after the page is torn down.
        WeakReferenceMessenger.Default.Unregister<FriendRequestSentShowFriendListMessage>(this);
        base.CleanUp();
    }

    public override async Task OnAppearingAsync()
    {
        if (string.IsNullOrEmpty(SearchQuery))
        {
            await GetFriends();
        }

        await base.OnAppearingAsync();
    }

    #endregion

    #region Bindable Properties

    public ICommand SearchCommand { get { return new Command<object>(async (_) => await SearchAsync()); } }
    public ICommand ResetSearchCommand { get { return new Command<object>(async (_) => await ResetSearchAsync()); } }
    public ICommand ButtonActionCommand { get { return new Command<object>(async (e) => await ButtonActionAsync(e)); } }
    public ICommand ButtonAcceptCommand { get { return new Command<object>(async (e) => await ButtonAcceptAsync(e)); } }
    public ICommand ListItemSelectCommand { get { return new Command<object>(async (e) => await ListItemSelectAsync(e)); } }

    public ICommand ShowInviteFriend { get { return new Command(async () => await ShowInviteFriendViewAsync()); } }

    public MyFriends SelectedFriend
    {
        get => _selectedFriend;
        set => SetProperty(ref _selectedFriend, value);
    }
    MyFriends _selectedFriend;

    public bool ShowInviteFriendButton
    {
        get => _showInviteFriendButton;
        set => SetProperty(ref _showInviteFriendButton, value);
    }
    bool _showInviteFriendButton;

    public bool ShowIntroLabel
    {
        get => _showIntroLabel;
        set => SetProperty(ref _showIntroLabel, value);
    }
    bool _showIntroLabel;
    public string SearchQuery
    {
        get => _searchQuery;
        set
        {
            // ClearIsVisible follows the query: "ab" shows the clear button and an empty string
            // hides it.
            SetProperty(ref _searchQuery, value);
            ClearIsVisible = !string.IsNullOrEmpty(_searchQuery);
        }
    }
    string _searchQuery = string.Empty;

    public string TitleEmptyResult
    {
        get => _titleEmptyResult;
        set => SetProperty(ref _titleEmptyResult, value);
    }
    string _titleEmptyResult = string.Empty;

    public string SubTitleEmptyResult
    {
        get => _subTitleEmptyResult;
        set => SetProperty(ref _subTitleEmptyResult, value);
    }
    string _subTitleEmptyResult = string.Empty;

    public bool ClearIsVisible
    {
        get => _clearIsVisible;
        set => SetProperty(ref _clearIsVisible, value);
    }
    bool _clearIsVisible;

    public ObservableCollection<MyFriends> Friends
    {
        get => _friends;
        set => SetProperty(ref _friends, value);
    }
    ObservableCollection<MyFriends> _friends = new ObservableCollection<MyFriends>();
    #endregion

    async Task ListItemSelectAsync(object e)
    {
        if (e is MyFriends model)
        {
            if (IsRefreshing)
            {
                return;
            }

            this.SelectedFriend = null;

            // The "MyFriends" key must match the key that
            // MyFriendsProfileViewModel.ApplyQueryAttributes reads and casts.
            await GoToAsync("MyFriendsProfileView", new Dictionary<string, object>
            {
                {  "MyFriends", model }
            });
        }
    }

    /// <summary>
    /// The three-way branch matches the profile page, but this one stays on the list and refreshes
    /// it through ShowResultAlert. IsRefreshing is set for the whole run, including while the
    /// action sheet is open.
    /// </summary>
    async Task ButtonActionAsync(
        object e)
    {
        MyFriends model = (MyFriends)e;

        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            IsRefreshing = true;
            if (model.IsFriend)
            {
                var result = await DialogService.ShowActionSheetAsync(model.FullName ?? "", AppResources.Cancel, AppResources.Remove_As_Friend);

                if (result.Equals(AppResources.Remove_As_Friend))
                {
                    var response = await clubAppFriendsAndFollowers.RemoveFriend($"{model.GbwUserId}");
                    await ShowResultAlert(response.WasSuccessful, AppResources.Successfully_Removed, response.ErrorMessage);
                }
            }
            else if (model.HasPendingFriendRequest)
            {
                var cancelfriendRequest = await DialogService.ShowActionSheetAsync(" " + model.FullName, AppResources.Cancel, AppResources.Cancel_Friend_Request);

                if (cancelfriendRequest.Equals(AppResources.Cancel_Friend_Request))
                {
                    if (model.RequestCreatedByCurrentUser)
                    {
                        var response = await clubAppFriendsAndFollowers.CancelFriendRequest($"{model.FriendRequestId}");
                        await ShowResultAlert(response.WasSuccessful, AppResources.Friend_Request_Removed, response.ErrorMessage);
                    }
                    else
                    {
                        var response = await clubAppFriendsAndFollowers.DenyFriendRequest($"{model.FriendRequestId}");
                        await ShowResultAlert(response.WasSuccessful, AppResources.Friend_Request_Removed, response.ErrorMessage);
                    }
                }
            }
            else
            {
                var response = await clubAppFriendsAndFollowers.SendFriendRequest($"{model.GbwUserId}");
                await ShowResultAlert(response.WasSuccessful, AppResources.Successfully_Sent_Friend_Req, response.ErrorMessage);
            }
            IsRefreshing = false;
        }
        await Task.FromResult(true);
    }

    /// <summary>
    /// A null argument is ignored. Only requests not created by the current user are approved.
    /// </summary>
    async Task ButtonAcceptAsync(
        object e)
    {
        if (e == null)
        {
            return;
        }

        MyFriends model = (MyFriends)e;

        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            IsRefreshing = true;

            if (!model.RequestCreatedByCurrentUser && !model.RequestCreatedByCurrentUser)
            {
                var acceptFriendRequest = await clubAppFriendsAndFollowers.ApproveFriendRequest($"{model.FriendRequestId}");
                await ShowResultAlert(acceptFriendRequest.WasSuccessful, AppResources.Accepted_Friend, acceptFriendRequest.ErrorMessage);
            }
            IsRefreshing = false;
        }
        await Task.FromResult(true);
    }

    /// <summary>
    /// Success shows a toast and then reloads the list. Failure shows a modal alert with the
    /// server's error text.
    /// </summary>
    async Task ShowResultAlert(bool isSuccess, string message, string? errorMessage)
    {
        var cancel = AppResources.Ok;
        if (isSuccess)
        {
            DialogService.ShowToast(message, 3);
            await ResetSearchAsync();
        }
        else
        {
            await DialogService.ShowAlertAsync(errorMessage, null, cancel);
        }
    }

    async Task SearchAsync()
    {
        // The query must contain at least one non-whitespace character, so "   " triggers no
        // search.
        if (!string.IsNullOrEmpty(SearchQuery) && !string.IsNullOrWhiteSpace(SearchQuery))
        {
            await SearchUsers();
        }
        await Task.FromResult(true);
    }

    async Task ResetSearchAsync()
    {
        SearchQuery = string.Empty;
        // The list is emptied before the fetch, so old rows are not shown while the new data
        // loads.
        Friends = new ObservableCollection<MyFriends>();
        await GetFriends();
    }

    /// <summary>
    /// The result is true on success and false when offline or when the call fails; the failure
    /// also shows an alert.
    /// </summary>
    async Task<bool> GetFriends()
    {
        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            IsRefreshing = true;
            var userFriends = await clubAppFriendsAndFollowers.GetFriends();
            if (userFriends != null && userFriends.WasSuccessful && userFriends.Model != null)
            {
                if (userFriends.Model.Count > 0)
                {
                    // The flag is set on the last element in server order, before the sort below
                    // reorders the list.
                    userFriends.Model[userFriends.Model.Count - 1].IsLastItem = true;
                    ShowIntroLabel = false;
                    ShowInviteFriendButton = false;
                }
                else
                {
                    ShowIntroLabel = true;
                    ShowInviteFriendButton = false;
                    TitleEmptyResult = AppResources.The_GarriTix_Is_More_Fun_With_Friends;
                    SubTitleEmptyResult = AppResources.Use_The_Search_Field_To_Add_Friends;
                }

                // False sorts before true, so requests come before friends, and received requests
                // come before sent ones. For example: received (IsFriend false, created by me
                // false), then sent (false, true), then friends (true).
                Friends = new ObservableCollection<MyFriends>(userFriends.Model.OrderBy(x => x.IsFriend).ThenBy(y => y.RequestCreatedByCurrentUser).ToList());
                IsRefreshing = false;
                return await Task.FromResult(true);
            }
            else
            {
                IsRefreshing = false;
                await DialogService.ShowAlertAsync(
                    userFriends.ErrorMessage,
                    AppResources.Server_Error,
                    AppResources.Ok);
                return await Task.FromResult(false);
            }
        }
        return false;
    }

    async Task SearchUsers()
    {
        ShowIntroLabel = false;
        Friends = new ObservableCollection<MyFriends>();

        IsRefreshing = true;
        // The second argument is the string "1".
        var searchResult = await clubAppFriendsAndFollowers.SearchForFriends(SearchQuery, $"{1}");
        if (searchResult != null && searchResult.WasSuccessful && searchResult.Model != null)
        {
            // The server's collection is bound directly instead of being copied.
            Friends = searchResult.Model;
            if (searchResult.Model.Count > 0)
            {
                ShowIntroLabel = false;
                ShowInviteFriendButton = false;
            }
            else
            {
                TitleEmptyResult = AppResources.No_People_Match_Your_Search;
                SubTitleEmptyResult = AppResources.Invite_Friend_Desc;
                ShowIntroLabel = true;
                ShowInviteFriendButton = true;
            }
        }
        else
        {
            IsRefreshing = false;
            await DialogService.ShowAlertAsync(
                searchResult.ErrorMessage,
                AppResources.Server_Error,
                AppResources.Ok);
        }

        // IsRefreshing is cleared on both the success and failure paths.
        IsRefreshing = false;
    }

    async Task ShowInviteFriendViewAsync()
    {
        await GoToAsync("InviteFriendView");
    }
}
