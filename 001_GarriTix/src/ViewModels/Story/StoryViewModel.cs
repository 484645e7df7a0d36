/*
 * Runs a MAUI story feed page: it loads pages of story items from IClubAppStory into
 * StoryItemsList, appends the next page when the list is scrolled near its end, and rewrites
 * single entries in place after likes, poll votes and true/false answers. Bound commands forward
 * their parameter, usually a StoryItem, to private methods that navigate with query dictionaries,
 * show dialogs, or call the story API and then swap the affected item. Filter state lives in
 * ISettingsService (FilterRequest, SavedFilterRequest, IsFilterApplied, IsFilterDataAvailable),
 * and _dontClearFilter, set before navigations that return here, stops OnDisappearing from
 * clearing the date filter. Messenger handlers registered in the constructor write back an edited
 * item, force a refresh, or flag a reload for the next OnAppearingAsync, and CleanUp unregisters
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using GarriTix.DiaperGame;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Models.Local;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views.Story;
using GarriTix.Helpers;
using EvriLia.Maui.Resources.Theming;
using System.Text.Json;
using EvriLia.Shared;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using EvriLia.Shared.Helpers;

namespace GarriTix.ViewModels.Story
{
    using Article = GarriTix.Services.ApiService.Models.Article;
    /// <summary>
    /// DialogService, AnalyticsService, LogService, InternetConnectionHelper, IsLoading,
    /// IsLoadingMore, IsRefreshing, FirstTimeAppearing, ReloadNeededOnAppearing and the navigation
    /// helpers used below are not declared here and come from BaseViewModel.
    /// </summary>
    public class StoryViewModel : BaseViewModel
    {
        private readonly ISettingsService _settingsService;
        private readonly IClubAppStory _clubAppStory;

        private readonly IInAppNotificationService inAppNotificationService;

        private readonly IClubAppArticleLibrary _clubAppArticleLibrary;

        private readonly IMemberService memberService;

        /// <summary>
        /// Holds the last item in the list when a load-more is triggered; its CreateDate becomes
        /// the FromDate of the next page request.
        /// </summary>
        private StoryItem _requestStoryItem;

        public StoryViewModel(ISettingsService settingsService, IClubAppStory clubAppStory,
            IClubAppOffers clubAppOffers, IInAppNotificationService inAppNotificationService,
            IClubAppArticleLibrary clubAppArticleLibrary, IClubAppMembers clubAppMembers,
            IMemberService memberService, IDialogService dialogService, IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            StoryItemsList = new ObservableCollection<StoryItem>();
            _settingsService = settingsService;
            _clubAppStory = clubAppStory;
            this.inAppNotificationService = inAppNotificationService;
            _clubAppArticleLibrary = clubAppArticleLibrary;
            this.memberService = memberService;

            // Runs on every construction, so any filter left in settings is replaced by a default
            // FilterRequest before the first feed load.
            ResetFilterObject();

            // Another view sends back a changed StoryItem; UpdateSelectedCell puts it at
            // _selectedIndex, which was recorded when that view was opened from here.
            WeakReferenceMessenger.Default.Register<StoryFeedBackToStoryViewMessage>(this, (r, m) => { UpdateSelectedCell(m.Value); });

            WeakReferenceMessenger.Default.Register<RefreshStoryViewMessage>(this, async (r, m) =>
            {
                // Cleared before reloading so anything bound to it sees the feed as not loaded
                // until RefreshAsync sets it true again at its end.
                InitiallyLoadedStoryfeed = false;

                await RefreshAsync(TsViewState.Refreshing);
            });

            WeakReferenceMessenger.Default.Register<ReloadMemberDetailsMessage>(this, (r, m) =>
            {
                // On the first appearance OnAppearingAsync refreshes anyway, so the flag is only
                // needed later; the reload is deferred until the page shows again instead of
                // running while hidden.
                if (!FirstTimeAppearing)
                {
                    ReloadNeededOnAppearing = true;
                }

            });
        }

        /// <summary>
        /// Each command property builds a new Command on every read; the lambda only forwards the
        /// command parameter to the matching private method.
        /// </summary>
        public ICommand AddStoryCommand => new Command(async () => { await InitAddStoryCommand(); });

        public ICommand ListItemAppearingCommand => new Command(async (e) =>
        {
            await InitListItemAppearingCommand(e);
        });

        public ICommand TappedOnTrueCommand => new Command(async (e) => { await InitTrueCommand(e); });

        public ICommand VoteTappedCommand => new Command(async (e) =>
        {
            await InitVoteTappedCommand(e);
        });

        public ICommand TappedOnFalseCommand => new Command(async (e) => { await InitFalseCommand(e); });

        public ICommand ShowNotificationsCommand => new Command(async () => { await InitShowNotifications(); });

        public ICommand ShowFilterViewCommand => new Command(() => { InitShowFilterView(); });

        public ICommand ListItemSelectCommand => new Command(async (e) => { await InitListItemSelectCommand(e); });

        public ICommand PlayCommand => new Command(async (e) => { await InitPlayCommand(e); });

        public ICommand CampaignTappedCommand => new Command(async (e) => { await InitCampaignTappedCommand(e); });

        public ICommand MoreCommand => new Command(async (e) =>
        {
            await InitMoreCommand(e);
        });

        public ICommand LikesCommand => new Command(async (e) =>
        {
            await InitLikesCommand(e);
        });

        public ICommand AddPregnancyOrChildCommand => new Command(async () =>
        {
            await AddPregnancyOrChild();
        });

        public ICommand StoryFeedLikeViewCommand => new Command(async (e) =>
        {
            await InitStoryFeedLikeViewCommand(e);
        });

        /// <summary>
        /// RefreshAsync and filtered reloads replace the whole collection, which SetProperty
        /// announces, while load-more and in-place edits change the existing collection.
        /// </summary>
        public ObservableCollection<StoryItem> StoryItemsList
        {
            get => _storyItemsList;
            set => SetProperty(ref _storyItemsList, value);
        }

        public bool EnableFilterButton
        {
            get => _enableFilterButton;
            set { SetProperty(ref _enableFilterButton, value); }
        }

        public bool HasChildBelowAgeOfFourOrPregnancy
        {
            get => _hasChildBelowAgeOfFourOrPregnancy;
            set { SetProperty(ref _hasChildBelowAgeOfFourOrPregnancy, value); }
        }
        /// <summary>
        /// Set to 182 when the article strip is shown and to 0 when it is hidden, both in
        /// RefreshAsync.
        /// </summary>
        public int ArticleListHeight
        {
            get => _articleListHeight;
            set { SetProperty(ref _articleListHeight, value); }
        }

        public Article SelectedArticle
        {
            get => _selectedArticle;
            set
            {
                SetProperty(ref _selectedArticle, value);
            }
        }

        public ObservableCollection<Article> ArticlesList
        {
            get => _articlesList;
            set
            {
                SetProperty(ref _articlesList, value);
            }
        }

        /// <summary>
        /// Starts at -1 and stays there until UpdateNotificationCount gets a successful result.
        /// </summary>
        public int NotificationCount
        {
            get => _notificationCount;
            set { SetProperty(ref _notificationCount, value); }
        }

        /// <summary>
        /// False while a messenger-triggered refresh or a post deletion reloads the feed; true at
        /// the end of each RefreshAsync.
        /// </summary>
        public bool InitiallyLoadedStoryfeed
        {
            get => _initiallyLoadedStoryfeed;
            set { SetProperty(ref _initiallyLoadedStoryfeed, value); }
        }

        public ICommand HideMyChildIsBornCommand => new Command(() =>
        {
            // Called without await because HideMyChildIsBornAsync is a synchronous method.
            HideMyChildIsBornAsync();
        });

        public ICommand MyChildIsBornCommand => new Command(async () =>
        {
            await MyChildIsBornAsync();
        });


        public ICommand GoToStageCommand => new Command(async (e) => { await GoToStageAsync(e); });

        public ICommand ShowArticleCommand => new Command<object>(async (e) => { await ShowArticleAsync(e); });

        public ICommand ViewItemsDetailsCommand => new Command(async (e) => { await PerformViewItemsDetailsCommand(e); });

        public ICommand LeftSwipeImageCommand => new Command(async (e) => { await PerformLeftSwipeImageCommand(e); });

        public ICommand RightSwipeImageCommand => new Command(async (e) => { await PerformRightSwipeImageCommand(e); });

        public ICommand DirectEditCommand => new Command(async (e) => { await InitDirectEditCommand(e); });


        /// <summary>
        /// Falls back to id 0, ChildStageType.None and period 0 when the parameter is not a
        /// StoryItem or has no children; otherwise it sends the first child's Id with the item's
        /// own Stage and Period to the absolute Stages route.
        /// </summary>
        private async Task GoToStageAsync(object e)
        {
            int id = 0;
            ChildStageType type = ChildStageType.None;
            int period = 0;

            StoryItem storyItem = e as StoryItem;

            if (storyItem != null && storyItem.ChildList != null && storyItem.ChildList.Count > 0)
            {
                id = storyItem.ChildList[0].Id;
                type = storyItem.Stage;
                period = storyItem.Period;
            }

            await GoToAsync($"//Stages", new Dictionary<string, object>
            {
                { "GoToSelectedChildId", id },
                { "GoToStage", type },
                { "GoToPeriod", period },
            });
        }

        /// <summary>
        /// Picks the child record whose BirthDate equals the member's PregnancyDueDate and opens
        /// PregnancyView with it; with no such child nothing happens, and any exception is reported
        /// rather than thrown.
        /// </summary>
        private async Task MyChildIsBornAsync()
        {
            try
            {
                var child = memberService.GetUserDetails().Children.FirstOrDefault(x => x.BirthDate == memberService.GetUserDetails().PregnancyDueDate);

                if (child != null)
                {
                    await GoToAsync("PregnancyView", new Dictionary<string, object>
                    {
                        { "Children", child },
                    });
                }
            }
            catch (Exception ex)
            {
                LogService.ReportError(ex, new Dictionary<string, object> { { "Info", "Error in MyChildIsBornAsync" } });
            }
        }

        private void HideMyChildIsBornAsync()
        {
            // Persisting the flag first keeps RefreshAsync from inserting the convert-pregnancy
            // card again; the card already on screen is then removed by its StoryType.
            _settingsService.HideConvertPregnancyInStoryFeed = true;

            StoryItemsList.Remove(StoryItemsList.First(x => x.StoryType == "local_convert_pregnancy_to_child"));
        }

        /// <summary>
        /// Left swipe moves forward through MediaList, stopping at the last entry: with 3 media,
        /// index 1 becomes 2 and index 2 stays 2. The awaited completed task only satisfies the
        /// async signature.
        /// </summary>
        private async Task PerformLeftSwipeImageCommand(object e)
        {
            StoryItem selectModel = e as StoryItem;

            if (selectModel != null)
            {
                if ((selectModel.MediaList.Count - 1) > selectModel.SelectedMediaIndex)
                {
                    selectModel.SelectedMediaIndex += 1;
                }
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Right swipe moves back one media entry and stops at index 0.
        /// </summary>
        private async Task PerformRightSwipeImageCommand(object e)
        {
            StoryItem selectModel = e as StoryItem;

            if (selectModel != null)
            {
                if (selectModel.SelectedMediaIndex > 0)
                {
                    selectModel.SelectedMediaIndex -= 1;
                }
            }

            await Task.FromResult(true);
        }

        private async Task PerformViewItemsDetailsCommand(object e)
        {
            StoryItem model = null;

            // For a MediaList parameter every item is scanned and each match overwrites model, so
            // when several items hold the same MediaFileId the last one in the list is opened.
            if (e is MediaList i)
            {
                foreach (StoryItem item in StoryItemsList)
                {
                    foreach (var media in item.MediaList)
                    {
                        if (media.MediaFileId == i.MediaFileId)
                            model = item;
                    }
                }
            }
            else if (e is StoryItem storyItem)
            {
                model = storyItem;
            }

            if (model != null)
            {
                await NavigateToOtherView(model);
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Writes the returned item back into the slot recorded by NavigateToOtherView or
        /// InitDirectEditCommand; if the list has since become shorter than that index the
        /// replacement is skipped, and the property change is raised either way.
        /// </summary>
        private void UpdateSelectedCell(object item)
        {
            if (item is StoryItem itemModel)
            {
                if (_selectedIndex < StoryItemsList.Count)
                {
                    StoryItemsList[_selectedIndex] = itemModel;
                }
                OnPropertyChanged(nameof(StoryItemsList));
            }
        }

        /// <summary>
        /// Adds a placeholder Article with IsNavigateLocalItem set to the end of the first
        /// category's items before copying them into ArticlesList; ShowArticleAsync opens the
        /// article library when that placeholder is picked. Returns true even when the API result
        /// is unsuccessful, leaving ArticlesList unchanged, and false only when an exception is
        /// caught.
        /// </summary>
        public async Task<bool> GetArticlesAsync()
        {
            try
            {
                var articleLibraryResult = await _clubAppArticleLibrary.GetStoryFeedArticles();

                if (articleLibraryResult is { WasSuccessful: true, Model: not null })
                {
                    var myChildrenArticle = new Article()
                    {
                        ID = 0,
                        ArticleTitle = "",
                        CategoryTitle = "",
                        Thumbnail = "",
                        IsNavigateLocalItem = true
                    };

                    articleLibraryResult.Model.articlesInCategory.FirstOrDefault().ArticleItems.Add(myChildrenArticle);

                    var articleItems = articleLibraryResult.Model.articlesInCategory.FirstOrDefault().ArticleItems;

                    var templist = articleItems;

                    ArticlesList = new ObservableCollection<Article>(templist);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogService.ConsoleWriteLineDebug(ex);

                return false;
            }
        }

        private async Task InitListItemSelectCommand(object e)
        {
            await NavigateToOtherView(e);
        }

        private async Task NavigateToOtherView(object e)
        {
            if (e == null) return;

            if (IsLoading) return;

            // The exact type is compared, so a subclass of StoryItem is not navigated.
            if (e.GetType() != typeof(StoryItem)) return;

            var selectedItemModel = (StoryItem)e;

            // The local convert-pregnancy card has no detail view.
            if (selectedItemModel.StoryType == "local_convert_pregnancy_to_child")
            {
                return;
            }

            // The index and the filter flag are recorded for every other type, even when none of
            // the branches below navigates.
            _selectedIndex = StoryItemsList.IndexOf(selectedItemModel);

            _dontClearFilter = true;

            if (selectedItemModel.StoryType == "userpost" ||
                selectedItemModel.StoryType == "user_post_no_image")
            {
                // User posts open the comment view by StoryId; the empty FromStory value is passed
                // as is.
                await GoToAsync("StoryFeedCommentView", new Dictionary<string, object> { { "StoryId", selectedItemModel.StoryId }, { "FromStory", "" } });
            }
            else if (
                selectedItemModel.StoryType == "articlepost" ||
                selectedItemModel.StoryType == "articleposts"
            )
            {
                // Both article story types open ArticleView by StoryId after logging the item's
                // Text as the article name.
                AnalyticsService.LogEvent("StoryArticleRead","ArticleName",selectedItemModel.Text);
                if (Application.Current is not null)
                {
                    await GoToAsync("ArticleView", new Dictionary<string, object>
                {
                    { "ArticleId",       selectedItemModel.StoryId }
                });
                }
            }
        }

        /// <summary>
        /// Opening the notifications view is skipped while the notification service reports an
        /// update in progress.
        /// </summary>
        private async Task InitShowNotifications()
        {
            if (!inAppNotificationService.UpdateNotificationRunning)
            {
                await GoToAsync("NotificationsView");
            }
        }

        /// <summary>
        /// IsLoading blocks repeated taps while the likes are fetched; when the call fails the
        /// likes view still opens, with an empty list.
        /// </summary>
        private async Task InitStoryFeedLikeViewCommand(object e)
        {
            if (IsLoading) return;

            if (e is StoryItem selectModel)
            {
                IsLoading = true;

                List<StoryLikes> _storyLikesData = new List<StoryLikes>();

                var json = await _clubAppStory.GetLikes($"{selectModel.StoryId}");

                if (json is { WasSuccessful: true, Model: not null })
                {
                    _storyLikesData.Clear();
                     _storyLikesData.AddRange(json.Model);
                }

                IsLoading = false;

                await GoToAsync("StoryFeedLikeView", new Dictionary<string, object> { { "List", _storyLikesData } });
            }
            else
            {
                await Task.FromResult(false);
            }
        }

        /// <summary>
        /// Only sets the flag, so leaving the page after this command keeps the saved date filter
        /// in OnDisappearing.
        /// </summary>
        private void InitShowFilterView()
        {
            _dontClearFilter = true;
        }

        /// <summary>
        /// True answers are sent as 1 and False answers as 0; an item already answered is ignored.
        /// </summary>
        private async Task InitTrueCommand(object e)
        {
            var selectedItemModel = (StoryItem)e;
            if (selectedItemModel.Answered)
            {
                return;
            }

            IsLoading = true;
            await HandleTrueFalseAnswer(selectedItemModel, 1);
            IsLoading = false;
        }

        private async Task InitFalseCommand(object e)
        {
            var selectedItemModel = (StoryItem)e;
            if (selectedItemModel.Answered)
            {
                return;
            }

            IsLoading = true;
            await HandleTrueFalseAnswer(selectedItemModel, 0);
            IsLoading = false;
        }

        /// <summary>
        /// Answered is set before the API call so a second tap during the await returns early.
        /// Answer 0 takes the first option's text and 1 the last option's text; the card at the
        /// same position is then replaced by a locally built snackable_true_false_result item that
        /// carries over the identifying and display fields.
        /// </summary>
        private async Task HandleTrueFalseAnswer(StoryItem selectedItemModel, int answer)
        {
            selectedItemModel.Answered = true;

            var position = StoryItemsList.IndexOf(selectedItemModel);

            var options = selectedItemModel.Options;

            var yourAnswerText = answer == 0 ? options.First().Text : options.Last().Text;

            // The AddVote result is not read; the result card depends only on the chosen answer.
            await _clubAppStory.AddVote(selectedItemModel.StoryId.ToString() ?? "", answer.ToString() ?? "");

            StoryItemsList.RemoveAt(position);

            var statistics = new Statistics
            {
                YourAnswerText = yourAnswerText,
                YourAnswer = answer,


            };
            StoryItemsList.Insert(position,
                new StoryItem { Statistics = statistics, Text = selectedItemModel.Text, StoryType = "snackable_true_false_result",
                    Answered = true, StoryId = selectedItemModel.StoryId, Options = options, CursorId = selectedItemModel.CursorId, CreateDate = selectedItemModel.CreateDate, Published = selectedItemModel.Published });
        }

        /// <summary>
        /// Only video_campaign items open their VideoUrl in SimpleWebView; a parameter of any other
        /// type is written to the debug log.
        /// </summary>
        private async Task InitPlayCommand(object e)
        {
            if (e is StoryItem)
            {
                var storyItem = (StoryItem)e;

                if (storyItem.StoryType == "video_campaign")
                {
                    AnalyticsService.LogEvent("StoryShowVideoCampaign","VideoName",storyItem.Text);

                    await GoToAsync("SimpleWebView", new Dictionary<string, object> { { "Url", storyItem.VideoUrl } });
                }
            }
            else
            {
                LogService.ConsoleWriteLineDebug(e.ToString() ?? string.Empty);
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Offers open their detail view by StoryId. Campaigns open TargetUrl: the one literal
        /// target checked below opens the game page modally; a URL starting with "/" is joined to
        /// the backend SiteUrl, so "/a/1" becomes SiteUrl + "/a/1"; anything else is used as is.
        /// UTM parameters with this class name are added before the launcher opens it, and
        /// exceptions such as a malformed Uri are logged.
        /// </summary>
        private async Task InitCampaignTappedCommand(object e)
        {

            if (e is not StoryItem)
            {
                return;
            }

            var storyItem = ((StoryItem)e);

            if (storyItem != null && storyItem.StoryType == "offer")
            {
                try
                {
                    await GoToAsync("OffersAndBenefitsDetailsView", new Dictionary<string, object>
                    {
                        { "OfferId", storyItem.StoryId }
                    });
                }
                catch (Exception ex)
                {
                    LogService.ConsoleWriteLineDebug(ex);
                }
            }
            else if ((storyItem != null && storyItem.StoryType == "campaign"))
            {
                try
                {
                    if (storyItem.TargetUrl != null)
                    {
                        string url = string.Empty;

                        if (storyItem.TargetUrl == "https:poopgame")
                        {
                            GamePage navToGamePage = ServiceHelper.GetService<GamePage>();

                            await PushModal(navToGamePage);

                            return;
                        }

                        if (storyItem.TargetUrl.Substring(0, 1) == "/")
                        {
                            url = BramezoGlobals.BackendStatus?.SiteUrl + storyItem.TargetUrl;

                        }
                        else
                        {
                            url = storyItem.TargetUrl;
                        }

                        await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(url, this.GetType().Name)));
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync("The offer missing http-link contact Brivano support", "Brivano", "Ok");
                    }
                }
                catch (Exception ex)
                {
                    LogService.ConsoleWriteLineDebug(ex);
                }
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Own posts and other members' posts get different action sheets; ownership is decided by
        /// IsSelfPost.
        /// </summary>
        private async Task InitMoreCommand(object e)
        {
            if (e == null) return;

            StoryItem selectedItemModel = (StoryItem)e;

            if (IsSelfPost(selectedItemModel))
            {
                ShowContextMenuForOwnPost(selectedItemModel);
            }
            else
            {
                ShowContextMenuForFriendPost(selectedItemModel);
            }

            await Task.FromResult(true);
        }

        private bool IsSelfPost(StoryItem storyItem)
        {
            // A post is the user's own when its author Id equals the member's GbwUserId.
            return storyItem.Author.Id == memberService.GetUserDetails().GbwUserId;
        }

        /// <summary>
        /// Declared async void, so InitMoreCommand returns without waiting for the user's choice.
        /// </summary>
        private async void ShowContextMenuForFriendPost(StoryItem storyItem)
        {
            string cancel = AppResources.Cancel;

            string hidePost = AppResources.Hide_Post;
            string title = AppResources.Hide_Or_Report_Post;
            string report = AppResources.Report;

            // The action sheet returns the chosen button's text, which is compared with the same
            // localized strings that were passed in.
            var actionSheet = await DialogService.ShowActionSheetAsync(title, cancel, null, report, hidePost);

            if (actionSheet.Equals(hidePost))
            {
                HidePost(storyItem);
            }

            if (actionSheet.Equals(report))
            {
                await GoToReportView(storyItem);
            }
        }

        private async Task GoToReportView(StoryItem selectModel)
        {
            await GoToAsync("ReportView", new Dictionary<string, object>
            {
                    { "StoryItem", selectModel }
            });
        }

        /// <summary>
        /// Hides the post on the server, then offers an undo: ConfirmAsync yields true for Ok, so
        /// undo is true when the Undo button is chosen, and the post is unhidden by the Id in the
        /// hide response, not by StoryId. Keeping the hide refreshes the feed so the post drops
        /// out.
        /// </summary>
        private async void HidePost(StoryItem storyItem)
        {
            Result<HiddenPostResponse> result = null!;

            result = await _clubAppStory.HidePost($"{storyItem.StoryId}");

            if (result != null && result.WasSuccessful && result.Model != null)
            {
                var undo = !await DialogService.ConfirmAsync("", AppResources.Post_Hidden, AppResources.Ok, AppResources.Undo);
                if (undo)
                {
                    await _clubAppStory.UnHidePost($"{result.Model.Id}");
                }
                else
                {
                    await RefreshAsync(TsViewState.Refreshing);
                }
            }
            else
            {
                LogService.ConsoleWriteLineDebug("Failed to hide");
            }
        }
        /// <summary>
        /// Edit resolves StoryPostView from the service container and gives its view model the item
        /// through ApplyQueryAttributes, because PushModal is given only the page and no
        /// parameters.
        /// </summary>
        private async void ShowContextMenuForOwnPost(StoryItem storyItem)
        {
            string cancel = AppResources.Cancel;

            string deletePost = AppResources.Delete_Post;
            string edit = AppResources.Edit;
            string title = AppResources.GarriTix;

            var actionSheet = await DialogService.ShowActionSheetAsync(title, cancel, null, edit, deletePost);

            if (actionSheet.Equals(deletePost))
            {
                await DeletePost(storyItem);
            }
            else if (actionSheet.Equals(edit))
            {
                StoryPostView navToPostStoryView = ServiceHelper.GetService<StoryPostView>();

                ((StoryPostViewModel)navToPostStoryView.BindingContext).ApplyQueryAttributes(new Dictionary<string, object>
                {
                    { "StoryItem", storyItem }
                });

                await PushModal(navToPostStoryView);
            }
        }

        /// <summary>
        /// Asks for confirmation first; on success it shows a toast, marks the feed as not loaded
        /// and reloads it from the first page, and on failure it shows the server's error message.
        /// </summary>
        private async Task DeletePost(StoryItem storyItem)
        {
            string deletePost = AppResources.Remove_Child_Alert_Desc;
            string title = AppResources.Delete_Post;
            string remove = AppResources.Remove;
            string cancel = AppResources.Cancel;

            var result = await DialogService.ConfirmAsync(deletePost, title, remove, cancel);

            if (result)
            {
                var resultRemove = await _clubAppStory.RemovePost($"{storyItem.StoryId}");

                if (resultRemove.WasSuccessful)
                {
                    DialogService.ShowToast(AppResources.Your_Post_Has_Been_Deleted, 3);
                    InitiallyLoadedStoryfeed = false;

                    await RefreshAsync(TsViewState.Refreshing);
                }
                else
                {
                    string ok = AppResources.Ok;
                    await DialogService.ShowAlertAsync(resultRemove.ErrorMessage, AppResources.Delete_Post, ok);
                }
            }
        }

        /// <summary>
        /// Own posts open the editor through shell navigation and other posts open the comment
        /// view, both with the whole StoryItem instead of only its StoryId.
        /// </summary>
        private async Task InitDirectEditCommand(object e)
        {
            if (e is StoryItem storyItem)
            {
                // As in NavigateToOtherView: the item's position for UpdateSelectedCell, and the filter kept.
                _selectedIndex = StoryItemsList.IndexOf(storyItem);
                _dontClearFilter = true;

                if (IsSelfPost(storyItem))
                {
                    await GoToAsync("StoryPostView", new Dictionary<string, object>
                    {
                            { "StoryItem", storyItem }
                    });
                }
                else
                {
                    await GoToAsync("StoryFeedCommentView", new Dictionary<string, object> { { "StoryItem", storyItem } });
                }
            }
        }

        /// <summary>
        /// Opens a fresh StoryPostView modally with no item, so the editor starts a new post.
        /// </summary>
        private async Task InitAddStoryCommand()
        {
            AnalyticsService.LogEvent("StoryCreatePostButtonClicked");

            StoryPostView navToPostStoryView = ServiceHelper.GetService<StoryPostView>();

            await PushModal(navToPostStoryView);
        }

        /// <summary>
        /// Triggers load-more; nothing happens while any load, load-more or refresh is running. The
        /// trigger item is the third from the end when there are more than 3 items, so with 20
        /// items it is index 17, and index 0 otherwise. When the appearing item's CursorId matches
        /// that item's, the next page is requested from the last item's CreateDate and appended.
        /// </summary>
        private async Task InitListItemAppearingCommand(object e)
        {
            if (e == null) return;

            if (IsLoading) return;

            if (IsLoadingMore) return;

            if ((IsRefreshing)) return;

            if (e is ItemVisibilityEventArgs eventArgs)
            {
                var storyItem = (StoryItem)eventArgs.Item;

                int positionForLoadMore = 0;
                int itemCount = StoryItemsList.Count;

                if (itemCount > 3)
                {
                    positionForLoadMore = (itemCount - 1) - 2;
                }

                if (storyItem.CursorId != null && itemCount > 0 && positionForLoadMore < itemCount && positionForLoadMore >= 0 && storyItem.CursorId.Equals(StoryItemsList[positionForLoadMore].CursorId))
                {
                    _requestStoryItem = StoryItemsList[(itemCount - 1)];

                    // Sets CursorId on the object returned by _settingsService.FilterRequest and
                    // returns that same object, so FromDate is set on that object here.
                    FilterRequest filterRequest = GetDefaultFilterRequestObj("");

                    filterRequest.FromDate = _requestStoryItem.CreateDate;

                    IsLoadingMore = true;

                    SetupMyFlowFeed(await GetStoryFeedResponse(filterRequest));

                    IsLoadingMore = false;
                }
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Callers always pass an empty cursor; paging relies on FromDate instead.
        /// </summary>
        private FilterRequest GetDefaultFilterRequestObj(string cursorId)
        {
            FilterRequest obj = _settingsService.FilterRequest;

            obj.CursorId = cursorId;

            return obj;
        }

        /// <summary>
        /// A vote needs at least one selected option and uses the first selected one. Server
        /// percentages are copied onto the local options by Id and options missing from the
        /// response get 0: local A, B, C with response A 60 and B 40 leave C at 0. The local option
        /// list then replaces the response's, and text and publish state come from the local item.
        /// </summary>
        private async Task InitVoteTappedCommand(object e)
        {
            var item = (StoryItem)e;

            if (item == null || item.Answered || !item.Options.Any(x => x.IsSelected)) { return; }

            var chosenOption = item.Options.First(x => x.IsSelected);

            IsLoading = true;

            var answer = await _clubAppStory.AddVote($"{item.StoryId}", $"{chosenOption.Id}");

            IsLoading = false;

            if (answer != null && answer.WasSuccessful && answer.Model != null)
            {
                int position = StoryItemsList.IndexOf(item);

                var responseModel = answer.Model;

                responseModel.Text = item.Text;
                responseModel.Published = item.Published;

                if (responseModel.Statistics != null && responseModel.Statistics.Options != null)
                {
                    var tempPercentage = item.Options;
                    foreach (var optItem in tempPercentage)
                    {
                        var findSame = responseModel.Statistics.Options.FirstOrDefault(x => x.Id == optItem.Id);
                        if (findSame == null)
                        {
                            optItem.Vote_percentage = 0;
                        }
                        else
                        {
                            optItem.Vote_percentage = findSame.Vote_percentage;
                        }
                    }

                    responseModel.Statistics.Options = tempPercentage;
                }

                await ShowPollResultView(responseModel, position);
            }
            else
            {
                // Reached also when the call succeeded but returned no model, in which case the
                // error message shown comes from that result.
                await DialogService.ShowAlertAsync(answer.ErrorMessage, string.Empty, AppResources.Ok);
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Builds a snackable_poll_result card, taking options from Statistics when present, marks
        /// every option answered and puts the card where the poll was. If the poll left the list
        /// during the vote call, IndexOf gives -1, RemoveAt throws and the catch only logs it.
        /// </summary>
        private async Task ShowPollResultView(StoryItem storyItem, int position)
        {
            try
            {
                StoryItem mCont = new StoryItem
                {
                    Text = storyItem.Text,
                    Answered = storyItem.Answered,
                    CursorId = storyItem.CursorId,
                    Title = storyItem.Title,
                    CreateDate = storyItem.CreateDate,
                    StoryType = "snackable_poll_result",
                    Options = storyItem.Statistics != null ? storyItem.Statistics.Options : storyItem.Options,
                    Published = storyItem.Published
                };

                if (storyItem.Statistics != null)
                {
                    mCont.Statistics = storyItem.Statistics;
                }

                foreach (var opt in mCont.Options)
                {
                    opt.IsAnswered = true;
                }

                StoryItemsList.RemoveAt(position);
                StoryItemsList.Insert(position, mCont);
            }
            catch (Exception ex)
            {
                LogService.ConsoleWriteLineDebug(ex);
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Looks for the first visible child whose birthday is not verified and whose BirthDate
        /// differs from the pregnancy due date, then alerts, clears that child's name locally and
        /// opens ChildView; the return means at most one child is handled per appearance.
        /// </summary>
        private async Task CheckIfPregnancyHasBeenConvertedToChild()
        {
            // CHECK IF.. PREGNANCY HAS BECOME CHILD BECAUSE OF CHILD BIRTH

            if (memberService.GetUserDetails() == null || memberService.GetUserDetails().Children == null)
            {
                return;
            }

            foreach (var child in memberService.GetUserDetails().Children)
            {
                if (child != null && child.BirthDate != memberService.GetUserDetails().PregnancyDueDate && child.BirthdayVerified == false && child.Hidden == false)
                {
                    await DialogService.ShowAlertAsync(AppResources.You_Can_Now_Add_A_Name_And_Date_Of_Birth_To_Your_Child_And_Continue_To_Follow_Your_And_More, AppResources.Your_Pregnancy_Has_Been_Transformed_Into_A_Child_In_The_GarriTix, AppResources.Continue);

                    child.ChildName = string.Empty;

                    await GoToAsync("ChildView", new Dictionary<string, object>
                    {
                        { "Children", child }
                    });

                    return;
                }
            }
        }

        /// <summary>
        /// isLiking blocks a second like tap until the first finishes. The item is updated after
        /// the API call and rolled back when the call fails: Likes 5 and LikedByMe false become 6
        /// and true after LikePost, and return to 5 and false on failure before the error alert.
        /// </summary>
        private async Task InitLikesCommand(object e)
        {
            if (IsLoading) return;

            if (isLiking) return;

            var storyItem = (StoryItem)e;

            isLiking = true;

            try
            {
                var oldLikesCount = storyItem.Likes;
                var oldLikedByMe = storyItem.LikedByMe;

                Result<bool> result = null!;
                int newLikeCount;
                if (storyItem.LikedByMe)
                {
                    result = await _clubAppStory.UnlikePost($"{storyItem.StoryId}");
                    newLikeCount = storyItem.Likes - 1;
                }
                else
                {
                    result = await _clubAppStory.LikePost($"{storyItem.StoryId}");
                    newLikeCount = storyItem.Likes + 1;
                }

                storyItem.LikedByMe = !storyItem.LikedByMe;
                storyItem.Likes = newLikeCount;

                //Because of DiffUtil binding wont work
                var position = StoryItemsList.IndexOf(storyItem);

                if (StoryItemsList.Count > position)
                {
                    StoryItemsList[position] = storyItem;
                }

                if (result.WasSuccessful)
                {
                    AnalyticsService.LogEvent("StoryLikePost", "YesNo", storyItem.LikedByMe ? "yes" : "no");
                }
                else
                {
                    storyItem.LikedByMe = oldLikedByMe;
                    storyItem.Likes = oldLikesCount;
                    if (StoryItemsList.Count > position)
                    {
                        StoryItemsList[position] = storyItem;
                    }
                    await DialogService.ShowAlertAsync(result.ErrorMessage, string.Empty, AppResources.Ok);
                }
                isLiking = false;
            }
            catch (Exception ex)
            {
                LogService.ReportError(ex, new Dictionary<string, object> { { "Info", "Error when Like a Post in StoryFeed" } });

                IsLoading = false;
                isLiking = false;
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// With no user details the page goes to the Error state. Otherwise the list is replaced
        /// and the first page fetched with an empty cursor; at most one local card goes on top, the
        /// convert-pregnancy card taking precedence over the add-family card. The article strip is
        /// loaded or emptied to match the member's pregnancy and children, and the state ends at
        /// Ready.
        /// </summary>
        public override async Task RefreshAsync(TsViewState viewState, bool showProgress = true)
        {
            if (memberService.GetUserDetails() == null)
            {
                SetCurrentState(TsViewState.Error);
                return;
            }
            SetCurrentState(viewState);

            FilterRequest obj = GetDefaultFilterRequestObj("");

            StoryItemsList = new ObservableCollection<StoryItem>();

            var result = await GetStoryFeedResponse(obj);

            if (!_settingsService.HideConvertPregnancyInStoryFeed && memberService.GetUserDetails().HasPregnancyDateLessThanFourWeeksAway(memberService.GetUserDetails()))
            {
                result.StoryItems.Insert(0, new StoryItem { StoryId = 0, StoryType = "local_convert_pregnancy_to_child" });
            }
            else
            if (memberService.GetUserDetails().HasNoActiveChildrenOrPregnancy())
            {
                result.StoryItems.Insert(0, new StoryItem { StoryId = 0, StoryType = "local_add_pregnancy_or_child" });
            }

            SetupMyFlowFeed(result);

            if (memberService.GetUserDetails().HasPregnancyAndChildLessThanFourYears(memberService.GetUserDetails()))
            {
                await GetArticlesAsync();

                ArticleListHeight = 182;
                HasChildBelowAgeOfFourOrPregnancy = true;
            }
            else
            {
                ArticlesList = new ObservableCollection<Article>();

                ArticleListHeight = 0;
                HasChildBelowAgeOfFourOrPregnancy = false;
            }

            InitiallyLoadedStoryfeed = true;
            SetCurrentState(TsViewState.Ready);
        }

        /// <summary>
        /// The command parameter is not used; the bound SelectedArticle decides. The placeholder
        /// opens the article library and any other article opens ArticleView with the primary color
        /// and the TitleViewLightStyle resource.
        /// </summary>
        private async Task ShowArticleAsync(object e)
        {
            if (SelectedArticle != null)
            {
                if (SelectedArticle.IsNavigateLocalItem)
                {

                    await GoToAsync("ArticleLibraryView");
                }
                else if (Application.Current is not null)
                {
                    await GoToAsync("ArticleView", new Dictionary<string, object>
                    {
                        { "Article",         SelectedArticle},
                        { "Color",           AppColors.Primary500Color },
                        { "Style",           (Style)Application.Current.Resources["TitleViewLightStyle"] }
                    });
                }
            }
        }

        private async Task AddPregnancyOrChild()
        {
            string addPregnancy = AppResources.Add_Pregnancy;

            // When a child's BirthDate equals the pregnancy due date the pregnancy is already
            // recorded, so the pregnancy label is replaced before the sheet is shown.
            if (memberService.GetUserDetails().PregnancyDueDate.HasValue && memberService.GetUserDetails().Children.Count > 0 && memberService.GetUserDetails().Children.Any(x => x.BirthDate.Equals(memberService.GetUserDetails().PregnancyDueDate)))
            {
                addPregnancy = "";
            }

            string cancel = AppResources.Cancel;
            string title = AppResources.Add_Family_Member;
            string addChild = AppResources.Add_Child;

            var result = await DialogService.ShowActionSheetAsync(title, cancel, null, addChild, addPregnancy);

            if (result.Equals(addChild))
            {
                await GoToAsync("ChildView");
            }
            else if (result.Equals(AppResources.Add_Pregnancy))
            {
                await GoToAsync("PregnancyView");
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Stores a default FilterRequest as JSON in SavedFilterRequest and marks no filter as
        /// applied.
        /// </summary>
        private void ResetFilterObject()
        {
            FilterRequest obj = new FilterRequest();
            _settingsService.SavedFilterRequest = JsonSerializer.Serialize<FilterRequest>(obj);
            _settingsService.IsFilterApplied = false;
        }

        /// <summary>
        /// Returns an empty StoryFeedResponse when there is no connection or the call fails;
        /// EnableFilterButton only becomes true after a successful call and is never set back to
        /// false here.
        /// </summary>
        private async Task<StoryFeedResponse> GetStoryFeedResponse(FilterRequest obj)
        {
            if (InternetConnectionHelper.InternetAccess(DialogService, true))
            {
                var result = await _clubAppStory.StoryFeed(obj);

                if (result.WasSuccessful && result.Model != null)
                {
                    EnableFilterButton = true;

                    return result.Model;
                }
            }

            return new StoryFeedResponse();
        }

        /// <summary>
        /// Appends the response's items in order after whatever the list already holds; it returns
        /// true in every case and reports exceptions instead of throwing them.
        /// </summary>
        private bool SetupMyFlowFeed(StoryFeedResponse storyFeedResponse)
        {
            try
            {
                if (storyFeedResponse.StoryItems.Count > 0)
                {
                    foreach (var friendPostsItems in storyFeedResponse.StoryItems)
                    {
                        StoryItemsList.Add(friendPostsItems);
                    }
                }
            }
            catch (Exception ex)
            {
                Dictionary<string, object> errorParams = new Dictionary<string, object> { { "Info", "Error in SetupMyFlowFeed" } };

                LogService.ReportError(ex, errorParams);
            }

            return true;
        }

        /// <summary>
        /// A FromDate equal to default(DateTime) means no date filter is set.
        /// </summary>
        private bool IsFilterDataNotAvailable()
        {
            var filterRequestObj = GetDefaultFilterRequestObj("");

            if (filterRequestObj.FromDate == new DateTime())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears FromDate, stores the request as JSON and sets IsFilterApplied, so the next
        /// OnAppearingAsync reloads the list with the cleared request.
        /// </summary>
        private void ResetFilterRequestObj()
        {
            FilterRequest obj = _settingsService.FilterRequest;

            obj.FromDate = new DateTime();

            _settingsService.SavedFilterRequest = JsonSerializer.Serialize<FilterRequest>(obj);
            _settingsService.IsFilterApplied = true;
        }

        /// <summary>
        /// True while a like or unlike call is running.
        /// </summary>
        private bool isLiking;
        private ObservableCollection<StoryItem> _storyItemsList = new ObservableCollection<StoryItem>();

        private Article _selectedArticle = new Article();

        private ObservableCollection<Article> _articlesList = new ObservableCollection<Article>();

        private int _notificationCount = -1;

        /// <summary>
        /// Set by navigations that come back here and cleared at the end of each OnAppearingAsync
        /// handling.
        /// </summary>
        private bool _dontClearFilter;

        /// <summary>
        /// Position of the item last opened from the list, used by UpdateSelectedCell.
        /// </summary>
        private int _selectedIndex;

        private bool _enableFilterButton;

        private bool _hasChildBelowAgeOfFourOrPregnancy;

        private int _articleListHeight;

        private bool _initiallyLoadedStoryfeed;

        /// <summary>
        /// Unregisters the three handlers registered in the constructor before the base cleanup.
        /// </summary>
        public override void CleanUp()
        {
            WeakReferenceMessenger.Default.Unregister<StoryFeedBackToStoryViewMessage>(this);
            WeakReferenceMessenger.Default.Unregister<RefreshStoryViewMessage>(this);
            WeakReferenceMessenger.Default.Unregister<ReloadMemberDetailsMessage>(this);
            base.CleanUp();
        }

        /// <summary>
        /// A full refresh runs on the first appearance or after a member-details reload; a set
        /// IsFilterApplied then rebuilds the list with the current filter, even right after that
        /// refresh. The flag is cleared only after the filtered load.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            if (FirstTimeAppearing || ReloadNeededOnAppearing)
            {
                ReloadNeededOnAppearing = false;

                await RefreshAsync(TsViewState.Loading);
            }

            if (_settingsService.IsFilterApplied)
            {
                FilterRequest obj = GetDefaultFilterRequestObj("");

                StoryItemsList = new ObservableCollection<StoryItem>();

                SetupMyFlowFeed(await GetStoryFeedResponse(obj));
                _settingsService.IsFilterApplied = false;
            }

            _dontClearFilter = false;

            await CheckIfPregnancyHasBeenConvertedToChild();

            await UpdateNotificationCount();
            await UpdateNotificationCount();

            await base.OnAppearingAsync();
        }

        /// <summary>
        /// NotificationCount is set to 0 before the real value so a change is raised even when the
        /// count is unchanged: previous 3 and new 3 goes 3 to 0 to 3.
        /// </summary>
        public async Task UpdateNotificationCount()
        {
            var result = await inAppNotificationService.GetUnreadNotifications();

            if (result != null && result.WasSuccessful)
            {
                NotificationCount = 0;
                NotificationCount = result.Model;
            }
        }

        /// <summary>
        /// Records whether a date filter exists; when one does and the page is not being left
        /// through a flagged navigation, the filter's FromDate is cleared.
        /// </summary>
        public override void OnDisappearing()
        {
            _settingsService.IsFilterDataAvailable = !IsFilterDataNotAvailable();

            if (_settingsService.IsFilterDataAvailable && !_dontClearFilter)
            {
                ResetFilterRequestObj();
            }

            base.OnDisappearing();
        }
    }
}
