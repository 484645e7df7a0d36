/*
 * Drives a stage screen that shows, for one child or pregnancy, a menu of stages (weeks or months)
 * and the content page of the chosen stage, with an optional header video in a WebView.
 * OnAppearing builds the child menu from the member's stored details and picks a child;
 * ChildSelectedCommand then loads that child's stage ranges and sets RangeMenu.SelectedItem, and
 * WeekOrMonthSelectedCommand fetches the page for SelectedStageItem, then updates the video and
 * share state. The _goto fields, filled by ApplyQueryAttributes, carry a target child, stage type
 * and period across calls until OnAppearing and GetStageRanges consume them. The HTML player
 * inside the WebView reports its state by navigating to marker URLs, which Navigating intercepts.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Layouts;
using EvriLia.Maui.Services;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using AbsoluteLayout = Microsoft.Maui.Controls.AbsoluteLayout;
using Command = Microsoft.Maui.Controls.Command;
using WebView = Microsoft.Maui.Controls.WebView;

namespace GarriTix.ViewModels.Stage;

public class StagesViewModelV2 : BaseViewModel
{
    /// <summary>
    /// Child menu entries; AddChildsToMenu replaces the whole collection instead of editing it in
    /// place.
    /// </summary>
    private ObservableCollection<ChildModel> _children = new();

    private StagePage _stagePage = new();

    /// <summary>
    /// Starts as an empty placeholder so the SelectedChild setter can always call SetChildMenuColor
    /// on the previous value.
    /// </summary>
    private ChildModel _selectedChild = new();

    /// <summary>
    /// Placeholder for the same reason as _selectedChild; the SelectedStageItem setter restyles the
    /// old item before replacing it.
    /// </summary>
    private StageRangeItem _selectedStageItem = new();

    private StagesRange _stagesRange = new();

    private readonly IClubAppStage clubAppStage;

    private readonly IMemberService memberService;

    private readonly ISettingsService settingsService;

    /// <summary>
    /// Target child id from ApplyQueryAttributes; 0 means none, and OnAppearing resets it only
    /// after a matching menu entry is found.
    /// </summary>
    private int _gotoSelectedChildId;

    /// <summary>
    /// Target period from ApplyQueryAttributes; together with _gotoStage it is used once by
    /// GetStageRanges, then reset to 0.
    /// </summary>
    private int _gotoPeriod;

    private ChildStageType _gotoStage;

    private int _selectedStage;

    private float _currentStagePercent;

    private bool _rangeAndPageIsLoading;

    private bool _showSkinSelection;

    private bool _loopVideo;

    /// <summary>
    /// Assigned from outside; every use here checks it for null first, so the view model works
    /// without a player.
    /// </summary>
    public WebView VideoPlayerCurrent;

    public ScrollView ScrollView;

    /// <summary>
    /// Stays true until the first page load runs AllowStageShareOrNot.
    /// </summary>
    private bool _allowStageShare = true;

    /// <summary>
    /// Set on a videoError navigation and cleared on videoPlaying; while set, ShowPregnancyVideo is
    /// false.
    /// </summary>
    private bool videoStoppedOrFailed;

    public StagesViewModelV2(IClubAppStage clubAppStage, IMemberService memberService, IDialogService dialogService,
        IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService,
        IPlatformFunctions platformFunctions, ISettingsService settingsService) :
        base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.clubAppStage = clubAppStage;
        this.memberService = memberService;
        this.settingsService = settingsService;
        // Any ReloadMemberDetailsMessage only flags a reload; the child menu is rebuilt on the
        // next OnAppearing. CleanUp removes this registration.
        WeakReferenceMessenger.Default.Register<ReloadMemberDetailsMessage>(this, (_, _) => { ReloadNeededOnAppearing = true; });

        // Looping is on only on iOS and off on every other platform.
        LoopVideo = DeviceInfo.Platform == DevicePlatform.iOS;
    }

#region props

    /// <summary>
    /// Visible only when there are at least two entries to switch between; zero or one entry gives
    /// false. Because it is computed, AddChildsToMenu raises its change notification by hand.
    /// </summary>
    public bool TopMenuIsVisible
    {
        get
        {
            if (_children.Count == 0)
            {
                return false;
            }

            return _children.Count > 1;
        }
    }

    /// <summary>
    /// Computed from three sources, so code that changes StagePage or videoStoppedOrFailed must
    /// raise this property's change itself, as GetStagePageAsync and Navigating do.
    /// </summary>
    public bool ShowPregnancyVideo => SelectedStageItem.AllowsPregnancyVideos && StagePage.HeaderHasVideo && !videoStoppedOrFailed;

#endregion

#region commands

    /// <summary>
    /// Each read of a command property returns a new Command; the async lambda is not awaited by
    /// the Command, so execution returns before the loading finishes.
    /// </summary>
    public ICommand ChildSelectedCommand => new Command(async void () => { await ChildSelectedAsync(); });

    public ICommand WeekOrMonthSelectedCommand => new Command(async void () => { await GetStagePageAsync(); });

    public ICommand ShareStageCommand => new Command(async void (_) => { await ShowShareStage(); });

    public ICommand ShareArticleCommand => new Command(async void () => { await ShowShareStageArticle(); });

    public ICommand AddPregnancyOrChildCommand => new Command(async void () => { await AddPregnancyOrChild(); });

    public ICommand ShowArticleViewCommand => new Command<object>(async void (e) => { await ShowArticleViewAsync(e); });

    public ICommand SelectSkinToneCommand => new Command(async void () => { await SelectSkinToneAsync(); });

    public ICommand CloseSkinToneCommand => new Command(CloseSkinToneAsync);

    public ICommand NavigatingCommand => new Command(Navigating);

#endregion

#region props

    public ObservableCollection<ChildModel> Children
    {
        get => _children;
        set => SetProperty(ref _children, value);
    }

    public StagePage StagePage
    {
        get => _stagePage;
        private set => SetProperty(ref _stagePage, value);
    }

    /// <summary>
    /// Clears the highlight on the old child, then highlights and centres the new one in ChildMenu.
    /// If the same child is assigned again, it is turned off and then on again, so it stays
    /// highlighted. The setter does not load stage ranges.
    /// </summary>
    public ChildModel SelectedChild
    {
        get => _selectedChild;
        set
        {
            _selectedChild.SetChildMenuColor(false);
            SetProperty(ref _selectedChild, value);
            _selectedChild.SetChildMenuColor(true);
            ChildMenu.ScrollTo(_selectedChild, null, ScrollToPosition.Center);
        }
    }

    /// <summary>
    /// Passes StagesRange.CurrentStage to SetStageMenuColor so each item can style itself against
    /// the current stage; the new item is then centred in RangeMenu.
    /// </summary>
    public StageRangeItem SelectedStageItem
    {
        get => _selectedStageItem;
        set
        {
            _selectedStageItem.SetStageMenuColor(StagesRange.CurrentStage, false);
            SetProperty(ref _selectedStageItem, value);
            _selectedStageItem.SetStageMenuColor(StagesRange.CurrentStage, true);
            RangeMenu.ScrollTo(_selectedStageItem, null, ScrollToPosition.Center);
        }
    }

    public StagesRange StagesRange
    {
        get => _stagesRange;
        private set => SetProperty(ref _stagesRange, value);
    }

    public int SelectedStage
    {
        get => _selectedStage;
        set => SetProperty(ref _selectedStage, value);
    }

    public float CurrentStagePercent
    {
        get => _currentStagePercent;
        set => SetProperty(ref _currentStagePercent, value);
    }

    public bool RangeAndPageIsLoading
    {
        get => _rangeAndPageIsLoading;
        set => SetProperty(ref _rangeAndPageIsLoading, value);
    }

    public bool AllowStageShare
    {
        get => _allowStageShare;
        set => SetProperty(ref _allowStageShare, value);
    }

    public bool ShowSkinSelection
    {
        get => _showSkinSelection;
        set => SetProperty(ref _showSkinSelection, value);
    }

    public bool LoopVideo
    {
        get => _loopVideo;
        set => SetProperty(ref _loopVideo, value);
    }

#endregion

    /// <summary>
    /// ChildMenu and RangeMenu default to detached instances, so the setters' ScrollTo calls and
    /// GetStageRanges' SelectedItem writes have a target before the page supplies its own views.
    /// </summary>
    public CollectionView ChildMenu = new();

    public CollectionView RangeMenu = new();

#region methods

    private async Task AddPregnancyOrChild()
    {
        string? addPregnancy = AppResources.Add_Pregnancy;
        // The add-pregnancy option is hidden when a child already has a birth date equal to the
        // pregnancy due date, so only "Add child" remains and the sheet then offers only that option.
        if (memberService.GetUserDetails().PregnancyDueDate.HasValue &&
            memberService.GetUserDetails().Children.Count > 0 &&
            memberService.GetUserDetails().Children.Any(x => x.BirthDate.Equals(memberService.GetUserDetails().PregnancyDueDate)))
        {
            addPregnancy = null;
        }

        if (addPregnancy != null)
        {
            // Cancel or dismissal matches neither localized label, so no navigation happens; the
            // reply is compared with the same resource strings that were offered.
            string response = await DialogService.ShowActionSheetAsync(AppResources.Add_Family_Member, AppResources.Cancel, null, AppResources.Add_Child, addPregnancy);

            if (response.Equals(AppResources.Add_Child))
            {
                await GoToAsync("ChildView");
            }
            else if (response.Equals(AppResources.Add_Pregnancy))
            {
                await GoToAsync("PregnancyView");
            }
        }
        else
        {
            string response = await DialogService.ShowActionSheetAsync(AppResources.Add_Family_Member, AppResources.Cancel, null, AppResources.Add_Child);

            if (response.Equals(AppResources.Add_Child))
            {
                await GoToAsync("ChildView");
            }
        }

        await Task.FromResult(true);
    }

    /// <summary>
    /// Maps the stage type to the analytics label; None and any other value give "None".
    /// </summary>
    private string LegacyAnalyticParams(ChildStageType cst)
    {
        return cst switch
        {
            ChildStageType.Baby => "Baby",
            ChildStageType.Pregnancy => "Pregnant",
            ChildStageType.Toddler => "Toddler",
            _ => "None"
        };
    }

    private async Task GetStagePageAsync()
    {
        // -1 marks no stage, so the method returns before the busy state is shown.
        if (_selectedStageItem.StageNumber == -1)
        {
            return;
        }


        // Before the fetch, the video is hidden, the header image and progress are cleared, and a
        // 50 ms delay yields so the reset can render while the request runs.
        SetCurrentState(TsViewState.Busy);

        if (VideoPlayerCurrent != null)
        {
            VideoPlayerCurrent.Opacity = 0;
        }

        StagePage.StageHeader.ImageUrl = "";
        CurrentStagePercent = 0;
        await Task.Delay(50);

        Dictionary<string, object> parameters = new();
        // Also needs loaded ranges; with none, no request is made and only the scroll reset below
        // runs.
        if (SelectedStageItem.StageNumber != -1 && StagesRange.StageRanges.Count != 0)
        {
            Result<StagePage> stagePageResult = await clubAppStage.GetStage(StagesRange, SelectedStageItem, _selectedStageItem.StageNumber, SelectedChild);

            // StagePage is assigned before ToggleVideo and AllowStageShareOrNot because both read
            // it; CurrentStagePercent falls back to 0 when the header has no pregnancy percentage.
            if (stagePageResult != null && stagePageResult.WasSuccessful && stagePageResult.Model != null)
            {
                try
                {
                    parameters.Add("RangeNr", _selectedStageItem.StageNumber.ToString());
                    parameters.Add("ChildType", LegacyAnalyticParams(stagePageResult.Model.ChildStageType));
                    AnalyticsService.LogEvent("StageRangeViewed", parameters);

                    StagePage = stagePageResult.Model;
                    ToggleVideo();
                    AllowStageShareOrNot();
                    CurrentStagePercent = StagePage.StageHeader.PregnancyPassedPercentage ?? 0f;
                    SetCurrentState(TsViewState.Loaded);
                    RangeAndPageIsLoading = false;
                }
                catch (Exception ex)
                {
                    Dictionary<string, object> attributes = new() { { "Info", "Error in StageViewModel GetStagePageAsync" } };
                    LogService.ReportError(ex, attributes);
                    RangeAndPageIsLoading = false;
                    StateErrorMessage = AppResources.A_Server_Error_Occurred_Please_Try_Again_Later;
                    SetCurrentState(TsViewState.Error);
                }
            }
            else
            {
                // A failed result shows the service's own error text instead of the generic server
                // message used by the catch block.
                StateErrorMessage = stagePageResult.ErrorMessage;
                SetCurrentState(TsViewState.Error);
                RangeAndPageIsLoading = false;
            }

            // Raised after either branch, since both StagePage and the stage item feed
            // ShowPregnancyVideo.
            OnPropertyChanged(nameof(ShowPregnancyVideo));
        }

        if (ScrollView != null)
        {
            // Jumps to the top without animation, so a newly loaded page starts at its header.
            await ScrollView.ScrollToAsync(0, 0, false);
        }
    }

    private async Task ShowShareStage()
    {
        StageShareTypeHolder shareHolder = new();

        // The current pregnancy stage shares video, polaroid images and progress; missing URLs
        // become "" and missing numbers 0. The percentage is truncated, so 37.8 is shared as 37.
        if (SelectedStageItem.StageTypeIsPregnantIsCurrentStage)
        {
            shareHolder.VideoUrl = StagePage.StageHeader.VideoUrl ?? "";
            shareHolder.PolaroidUrlBlackAndWhite = StagePage.ShareImages.ImageUrlBlackAndWhite ?? "";
            shareHolder.PolaroidUrlColored = StagePage.ShareImages.ImageUrlColored ?? "";
            shareHolder.WeekDayText = StagePage.StageHeader.WeekDayText;
            shareHolder.WeeksPastText = StagePage.StageHeader.StageNumberText;
            int days = StagePage.StageHeader.PregnancyDaysLeft ?? 0;
            float percent = StagePage.StageHeader.PregnancyPassedPercentage ?? 0;
            shareHolder.DaysRemaining = days;
            shareHolder.PercentHasPassed = (int)percent;
            shareHolder.Type = StageType.Pregnancy;
        }
        else
        {
            // The child share uses the stage number as the month unless it is -1. Name and age are
            // added only for a real child, because Id 0 is the placeholder entry from
            // AddChildsToMenu.
            if (SelectedStageItem.StageNumber != -1)
            {
                shareHolder.CurrentMonth = SelectedStageItem.StageNumber;
            }

            shareHolder.Type = StageType.Child;
            if (SelectedChild.Id != 0)
            {
                shareHolder.ChildName = SelectedChild.Name;
                if (SelectedChild?.BirthDate != null)
                {
                    shareHolder.ChildAge = DateFunctions.CalculateYourAge(SelectedChild.BirthDate.Value);
                }
            }
        }

        AnalyticsService.LogEvent("StageSharePicture");
        await GoToAsync("ComposeShareView", new Dictionary<string, object> { { "StageShareTypeHolder", shareHolder } });
    }

    private async Task ShowShareStageArticle()
    {
        // Shares only a non-empty External_url; the share service is resolved at call time rather
        // than injected.
        if (StagePage.External_url.Length != 0)
        {
            IStageShareService shareFunctionality = ServiceHelper.GetService<IStageShareService>();
            await shareFunctionality.ShareUrl(StagePage.External_url);
        }
    }

    private async Task ShowArticleViewAsync(object e)
    {
        // Any command parameter that is not an Article is ignored.
        if (e is not GarriTix.Services.ApiService.Models.Article article)
        {
            return;
        }

        AnalyticsService.LogEvent("StageArticleRead", "ArticleName", article.ArticleTitle);
        await GoToAsync("ArticleView", new Dictionary<string, object> { { "Article", article } });
    }

    private async Task SelectSkinToneAsync()
    {
        // Precondition: the stored details must hold an entry with ChildId 1000, the id
        // AddChildsToMenu treats as the pregnancy. The skin tone page gets a new Children object
        // with five fields copied, not the stored instance.
        Children pregnant = memberService.GetUserDetails().Children.Where(x => x.ChildId == 1000).First();
        Children child = new()
        {
            ChildId = pregnant.ChildId,
            FamilyMemberProfileId = pregnant.FamilyMemberProfileId,
            ProfileImageUrl = pregnant.ProfileImageUrl,
            BirthDate = pregnant.BirthDate,
            SkinTone = pregnant.SkinTone
        };

        await GoToAsync("SelectSkinToneView", new Dictionary<string, object> { { "Children", child } });
    }

    private void CloseSkinToneAsync()
    {
        ShowSkinSelection = false;

        // Appends the selected child's id to a comma-separated setting: "5" becomes "5,7" when
        // child 7 is closed. Repeats are not checked, so closing child 5 again gives "5,5,7".
        if (!string.IsNullOrEmpty(settingsService.ChildIdsThatHaveClosedSkinSelectionPopup))
        {
            settingsService.ChildIdsThatHaveClosedSkinSelectionPopup += ","+_selectedChild.Id.ToString();
        }
        else
        {
            settingsService.ChildIdsThatHaveClosedSkinSelectionPopup += _selectedChild.Id.ToString();
        }
    }

    private void Navigating(object e)
    {
        // video.html signals its state by navigating to URLs that carry a marker. These
        // navigations are cancelled so the WebView stays on the player page.
        if (e is WebNavigatingEventArgs webView)
        {
            // "videoPlaying" clears the failure flag and shows the player.
            if (webView.Url != null && webView.Url.Contains("videoPlaying"))
            {
                if (VideoPlayerCurrent != null)
                {
                    videoStoppedOrFailed = false;
                    OnPropertyChanged(nameof(ShowPregnancyVideo));
                    VideoPlayerCurrent.Opacity = 1;
                }

                webView.Cancel = true;
                LogService.ConsoleWriteLineDebug("Video Player is playing!");
            }

            // Checked independently of the first marker, so a URL holding both markers ends with
            // the player hidden.
            if (webView.Url != null && webView.Url.Contains("videoError"))
            {
                LogService.ConsoleWriteLineDebug("Video Error!");
                videoStoppedOrFailed = true;
                if (VideoPlayerCurrent != null)
                {
                    VideoPlayerCurrent.Opacity = 0;
                }

                OnPropertyChanged(nameof(ShowPregnancyVideo));
                webView.Cancel = true;
            }
        }
    }

    private void AddChildsToMenu()
    {
        ObservableCollection<ChildModel> childList = new();
        if (memberService.GetUserDetails().Children.Count != 0)
        {
            // Only visible children, newest birth date first; a pregnancy whose birth date is a
            // future due date therefore sorts ahead of born children.
            List<Children> dbChildrens = memberService.GetUserDetails().Children.Where(x => x.Hidden == false).OrderByDescending(s => s.BirthDate).ToList();
            if (dbChildrens.Count == 0)
            {
                // If every child is hidden no entries are added here, so the placeholder below is
                // used.
            }

            if (dbChildrens.Count > 0)
            {
                foreach (Children children in dbChildrens)
                {
                    ChildStageType childStage;
                    // ChildId 1000 is the pregnancy entry. Any other child is a Baby below 18
                    // months and a Toddler from 18 on: 17.9 months gives Baby, 18.0 gives Toddler.
                    if (children.ChildId == 1000)
                    {
                        childStage = ChildStageType.Pregnancy;
                    }
                    else
                    {
                        childStage = DateFunctions.CalculateYourAgeInMonthsWithDecimals(children.BirthDate, DateTime.Now) < 18 ? ChildStageType.Baby : ChildStageType.Toddler;
                    }

                    childList.Add(new ChildModel
                    {
                        Id = children.ChildId,
                        Name = children.ChildName,
                        Image = children.ProfileImageUrl,
                        BirthDate = children.BirthDate,
                        ChildStageType = childStage,
                        SkinTone = children.SkinTone
                    });
                }
            }
        }

        // With no visible children, a single placeholder with Id 0 and the Pregnant label is
        // added, so Children is never empty after this method.
        if (childList.Count == 0)
        {
            childList.Add(new ChildModel
            {
                Id = 0,
                Name = AppResources.Pregnant,
                ChildStageType = ChildStageType.Pregnancy
            });
        }

        Children = new ObservableCollection<ChildModel>(childList);
        OnPropertyChanged(nameof(TopMenuIsVisible));
    }

    private async Task<bool> GetStageRanges()
    {
        try
        {
            // The loading flag is set on the main thread; it is cleared in GetStagePageAsync, not
            // here.
            MainThread.BeginInvokeOnMainThread(() => { RangeAndPageIsLoading = true; });

            Result<StagesRange> stagesRangeResult = await clubAppStage.GetStageRange(SelectedChild);
            // A failed call, a missing model or an empty range list puts the view in Error and
            // returns false; ChildSelectedAsync and RefreshAsync ignore that result.
            if (!stagesRangeResult.WasSuccessful || stagesRangeResult.Model == null)
            {
                StateErrorMessage = stagesRangeResult.ErrorMessage;
                SetCurrentState(TsViewState.Error);
                return false;
            }

            if (stagesRangeResult.Model.StageRanges.Count == 0)
            {
                StateErrorMessage = AppResources.A_Server_Error_Occurred_Please_Try_Again_Later;
                SetCurrentState(TsViewState.Error);
                return false;
            }

            // Each item gets the parent type and current stage number. IsCurrentStage needs both
            // number and type to match, so with Pregnancy stage 12 current, a Baby item numbered
            // 12 is not marked.
            foreach (StageRangeItem srv in stagesRangeResult.Model.StageRanges)
            {
                srv.ParentRangeStageType = stagesRangeResult.Model.ChildStageType;
                srv.CurrentStageNumber = stagesRangeResult.Model.CurrentStage;
                srv.IsCurrentStage = srv.CurrentStageNumber == srv.StageNumber && srv.ChildStageType == stagesRangeResult.Model.ChildStageType;
            }

            StagesRange = stagesRangeResult.Model;
            await Task.Delay(200);

            // A current stage of -1 selects the first item; otherwise a pending target is used
            // only when both period and type are set, and it is reset after one use.
            // FirstOrDefault leaves SelectedItem null when nothing matches.
            if (StagesRange.CurrentStage == -1)
            {
                RangeMenu.SelectedItem = StagesRange.StageRanges.First();
            }
            else
            {
                if (_gotoPeriod != 0 && _gotoStage != ChildStageType.None)
                {
                    RangeMenu.SelectedItem = StagesRange.StageRanges.FirstOrDefault(w => w.StageNumber == _gotoPeriod && w.ChildStageType == _gotoStage);

                    _gotoPeriod = 0;
                    _gotoStage = ChildStageType.None;
                }
                else
                {
                    RangeMenu.SelectedItem = StagesRange.StageRanges.FirstOrDefault(w => w.StageNumber == StagesRange.CurrentStage && w.ChildStageType == StagesRange.ChildStageType);
                }
            }
        }
        catch (Exception ex)
        {
            Dictionary<string, object> attributes = new() { { "Info", "Error in GetStageRanges" } };
            LogService.ReportError(ex, attributes);
        }

        return true;
    }

    private async Task ChildSelectedAsync()
    {
        // Shows the busy state, then reloads ranges for whatever SelectedChild holds.
        SetCurrentState(TsViewState.Busy);
        await GetStageRanges();
    }

    private void PlayVideo()
    {
        // Escapes backslashes before quotes so the URL fits inside a JavaScript string literal; in
        // the opposite order, the backslashes added for quotes would be doubled. a"b becomes a\"b.
        // A null URL concatenates as "", giving setAndPlayVid("").
        string videoSource = StagePage.StageHeader.VideoUrl?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        // The script runs on the main thread, while the opacity below changes right away on the
        // calling thread.
        MainThread.BeginInvokeOnMainThread(() => { VideoPlayerCurrent?.Eval("setAndPlayVid(\"" + videoSource + "\")"); });

        if (VideoPlayerCurrent != null)
        {
            VideoPlayerCurrent.Opacity = 1;
        }
    }

    private void PauseVideo()
    {
        // Pauses through the page script and hides the WebView.
        VideoPlayerCurrent?.Eval("pauseVid()");

        if (VideoPlayerCurrent != null)
        {
            VideoPlayerCurrent.Opacity = 0;
        }
    }

    private void ToggleVideo()
    {
        try
        {
            // Plays only when the loaded page has a header video and the selected stage allows
            // pregnancy videos; in every other case the player is paused.
            if (StagePage.HeaderHasVideo && (SelectedStageItem).AllowsPregnancyVideos)
            {
                if (VideoPlayerCurrent != null)
                {
                    PlayVideo();
                    LogService.ConsoleWriteLineDebug("------- VideoPlayerCurrent.Play(); for stage:" + StagePage.StageHeader.StageNumber.ToString());
                }
            }
            else
            {
                if (VideoPlayerCurrent != null)
                {
                    PauseVideo();
                    LogService.ConsoleWriteLineDebug("------- VideoPlayerCurrent.Stop(); for stage:" + StagePage.StageHeader.StageNumber.ToString());
                }
            }
        }
        catch (Exception ex)
        {
            Dictionary<string, object> attributes = new() { { "Info", "Error in StageViewModel PlayVideoOrNot" } };
            LogService.ReportError(ex, attributes);
        }
    }

    private void AllowStageShareOrNot()
    {
        try
        {
            // Sharing is allowed only for the current pregnancy stage past stage 3: 3 gives false,
            // 4 gives true. Every child stage gives false.
            if (SelectedStageItem.StageTypeIsPregnantIsCurrentStage)
            {
                AllowStageShare = StagePage.CurrentStageNumber > 3;
            }
            else
            {
                AllowStageShare = false;
            }
        }
        catch (Exception ex)
        {
            Dictionary<string, object> attributes = new() { { "Info", "Error in StageViewModel AllowStageShareOrNot" } };
            LogService.ReportError(ex, attributes);
        }
    }

#region File and video content

    /// <summary>
    /// Runs each time OnAppearingAsync runs. When the asset is empty, the existing Source is left
    /// unchanged.
    /// </summary>
    private async Task CreateWebViewAsync()
    {
        HtmlWebViewSource webViewSource = new();
        string html = await LoadMauiAsset();
        if (!string.IsNullOrEmpty(html))
        {
            string htmlSource = html;
            webViewSource.Html = htmlSource;
            if (VideoPlayerCurrent != null)
            {
                VideoPlayerCurrent.Source = webViewSource;
            }
        }
        else
        {
            LogService.ConsoleWriteLineDebug("------- Failed to load video html:");
        }
    }

    private async Task<string> LoadMauiAsset()
    {
        try
        {
            // Any failure opening or reading video.html returns "", which CreateWebViewAsync
            // treats as a load failure.
            await using Stream stream = await FileSystem.Current.OpenAppPackageFileAsync("video.html");
            using StreamReader reader = new(stream);
            return reader.ReadToEnd();
        }
        catch (Exception)
        {
            return "";
        }
    }

    #endregion

#endregion

#region overrides

    public override async Task RefreshAsync(TsViewState viewState = TsViewState.Refreshing, bool showProgress = true)
    {
        // Shows the caller's state, then reloads ranges for the current child.
        SetCurrentState(viewState);
        await GetStageRanges();
    }

    public override async Task OnAppearingAsync()
    {
        await base.OnAppearingAsync();
        await CreateWebViewAsync();
    }

    public override void OnAppearing()
    {
        // A full rebuild runs on the first appearance, after a reload message, or when a target
        // child is pending. Otherwise only the video, share state and header image are refreshed.
        if (FirstTimeAppearing || ReloadNeededOnAppearing || _gotoSelectedChildId != 0)
        {
            ReloadNeededOnAppearing = false;
            SetCurrentState(TsViewState.Busy);
            AddChildsToMenu();

            // If no entry matches the target id, the selection is left unchanged and the id stays
            // set, so the next appearance tries again.
            if (_gotoSelectedChildId != 0)
            {
                foreach (ChildModel c in Children)
                {
                    if (_gotoSelectedChildId == c.Id)
                    {
                        SelectedChild = c;
                        _gotoSelectedChildId = 0;
                        break;
                    }
                }
            }
            else
            {
                // Without a target, the first real child in menu order is chosen, which is the
                // newest by birth date; when none exists, the placeholder is chosen.
                if (Children.Any(x => x.Id != 0))
                {
                    foreach (ChildModel c in Children)
                    {
                        if (c.Id != 0)
                        {
                            SelectedChild = c;
                            break;
                        }
                    }
                }
                else
                {
                    SelectedChild = Children[0];
                }
            }
        }
        else
        {
            ToggleVideo();
            AllowStageShareOrNot();
            try
            {
                //Fix for android app issue where the image disappears
                string imageUrl = StagePage.StageHeader.ImageUrl;
                StagePage.StageHeader.ImageUrl = imageUrl;
            }
            catch (Exception ex)
            {
                Dictionary<string, object> attributes = new() { { "Info", "Error in OnAppearing Android fix" } };
                LogService.ReportError(ex, attributes);
            }
        }

        // The skin selection popup is hidden on every appearance, whichever branch ran.
        ShowSkinSelection = false;
        base.OnAppearing();
    }

    public override void OnDisappearing()
    {
        // Pausing when the page is left keeps the video from playing off screen.
        if (VideoPlayerCurrent != null)
        {
            PauseVideo();
        }

        base.OnDisappearing();
    }

    public override void CleanUp()
    {
        // Removes the registration made in the constructor.
        WeakReferenceMessenger.Default.Unregister<ReloadMemberDetailsMessage>(this);
        base.CleanUp();
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Values must be a boxed int or ChildStageType for these casts to succeed. They are only
        // stored here; OnAppearing and GetStageRanges act on them later.
        if (query.Count > 0)
        {
            if (query.Any(x => x.Key == "GoToSelectedChildId"))
            {
                _gotoSelectedChildId = (int)query["GoToSelectedChildId"];
            }

            if (query.Any(x => x.Key == "GoToStage"))
            {
                _gotoStage = (ChildStageType)query["GoToStage"];
            }

            if (query.Any(x => x.Key == "GoToPeriod"))
            {
                _gotoPeriod = (int)query["GoToPeriod"];
            }
        }

        base.ApplyQueryAttributes(query);
    }

#endregion
}
