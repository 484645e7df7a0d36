/*
 * Drives a stages screen for a member's children and pregnancy. OnAppearing builds the child menu
 * from stored member details and selects a child. GetStageRanges then loads that child's stage
 * ranges and picks one item in RangeMenu, and GetStagePageAsync loads the page for the selected
 * range item, starts or stops the header video and decides whether sharing is allowed. The view
 * model only sets selections on ChildMenu and RangeMenu and never calls the loaders from those
 * setters, so each next load runs through ChildSelectedCommand and WeekOrMonthSelectedCommand.
 * Navigation query values are kept in the _goto fields until OnAppearing or GetStageRanges uses
 * them.
 */
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Messages;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace GarriTix.ViewModels.Stage;

public class StagesViewModel : BaseViewModel
{
    private readonly IClubAppStage clubAppStage;
    private readonly IMemberService memberService;
    private readonly ISettingsService settingsService;

    /// <summary>
    /// Every use of this player in this class is null-checked, so the view model keeps working when
    /// no player has been assigned.
    /// </summary>
    public MediaElement VideoPlayerCurrent;
    /// <summary>
    /// Both menus start as empty CollectionViews, so the selection setters and GetStageRanges can
    /// call ScrollTo and set SelectedItem before any other control is assigned.
    /// </summary>
    public CollectionView ChildMenu = new ();
    public CollectionView RangeMenu = new ();
    public ScrollView ScrollView;
    private ObservableCollection<ChildModel> _children = new ();
    private StagePage _stagePage = new ();
    private ChildModel _selectedChild = new ();
    private StageRangeItem _selectedStageItem = new ();
    private StagesRange _stagesRange = new ();
    /// <summary>
    /// Set true when the player reports None, Failed or Stopped, and false again on Playing; it
    /// hides the video through ShowPregnancyVideo.
    /// </summary>
    private bool videoStoppedOrFailed = false;
    private bool _allowStageShare = true;
    /// <summary>
    /// The three _goto fields hold a pending navigation request from ApplyQueryAttributes; zero or
    /// ChildStageType.None means nothing is pending, and each is reset once it has been applied.
    /// </summary>
    private int _gotoSelectedChildId;
    private int _gotoPeriod;
    private ChildStageType _gotoStage;
    private int _selectedStage;
    private float _currentStagePercent;
    private bool _rangeAndPageIsLoading;
    private bool _showSkinSelection;
    private bool _loopVideo;

    public StagesViewModel(
        IClubAppStage clubAppStage,
        IMemberService memberService,
        IDialogService dialogService, 
        IAnalyticsService analyticsService, 
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions,
        ISettingsService settingsService)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.clubAppStage = clubAppStage;
        this.memberService = memberService;
        this.settingsService = settingsService;

        // The handler only sets a flag, so the reload happens on the next OnAppearing and not
        // while the page is hidden.
        WeakReferenceMessenger.Default.Register<ReloadMemberDetailsMessage>(
            this,
            (_, _) =>
            {
                ReloadNeededOnAppearing = true;
            });
        
        // Looping is switched on only when running on iOS.
        LoopVideo = DeviceInfo.Platform == DevicePlatform.iOS;

        // WeakReferenceMessenger throws if the same recipient registers the same message type
        // twice, so any earlier sleep registration is removed first.
        WeakReferenceMessenger.Default.Unregister<TsAppSleepMessage>(this);
        
        WeakReferenceMessenger.Default.Register<TsAppSleepMessage>(
            this, 
            (_,_) =>
            {
                VideoPlayerCurrent?.Stop();
            });

    }

    public bool TopMenuIsVisible
    {
        get
        {
            // The menu shows only with two or more entries, so a single child or the lone fallback
            // pregnancy entry hides it.
            if (_children.Count == 0)
                return false;

            return _children.Count > 1;
        }
    }

    /// <summary>
    /// This is a computed value with no setter of its own, so GetStagePageAsync and
    /// VideoStateChangedAsync raise its change notification by hand.
    /// </summary>
    public bool ShowPregnancyVideo => SelectedStageItem.AllowsPregnancyVideos && StagePage.HeaderHasVideo && !videoStoppedOrFailed;


    #region Commands

    /// <summary>
    /// Each read of a command property builds a new Command instance.
    /// </summary>
    public ICommand ChildSelectedCommand => new Command(async () =>
    {
        await ChildSelectedAsync();
    });

    public ICommand WeekOrMonthSelectedCommand => new Command(async () =>
    {
        await GetStagePageAsync();
    });

    /// <summary>
    /// The command parameter is accepted but ignored.
    /// </summary>
    public ICommand ShareStageCommand => new Command(async _ =>
    {
        await ShowShareStage();
    });

    public ICommand ShareArticleCommand => new Command(async () =>
    {
        await ShowShareStageArticle();
    });

    public ICommand AddPregnancyOrChildCommand => new Command(async () =>
    {
        await AddPregnancyOrChild();
    });

    public ICommand ShowArticleViewCommand => new Command<object>(async e =>
    {
        await ShowArticleViewAsync(e);
    });

    public ICommand VideoStateChangedCommand => new Command<object>(async e =>
    {
        await VideoStateChangedAsync(e);
    });

    public ICommand SelectSkinToneCommand => new Command(async () => { await SelectSkinToneAsync(); });

    /// <summary>
    /// This command runs synchronously, despite the method's name.
    /// </summary>
    public ICommand CloseSkinToneCommand =>
        new Command(CloseSkinToneAsync);
    #endregion


    #region Properties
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

    public ChildModel SelectedChild
    {
        get
        {
            return _selectedChild;
        }
        // The old child is unmarked before the swap and the new one marked after it, so exactly
        // the selected entry is coloured. A null value would throw at SetChildMenuColor. The
        // colour calls still run when the same child is set again, even though SetProperty then
        // raises no change.
        set
        {
            _selectedChild.SetChildMenuColor(false);
            SetProperty(ref _selectedChild, value);
            SelectedChild.SetChildMenuColor(true);
            ChildMenu.ScrollTo(_selectedChild, position: ScrollToPosition.Center, animate: true);
        }
    }

    public StageRangeItem SelectedStageItem
    {
        get => _selectedStageItem;
        // Colouring uses StagesRange.CurrentStage, so the item being set should belong to the
        // StagesRange currently loaded.
        set
        {
            SelectedStageItem.SetStageMenuColor(StagesRange.CurrentStage, false);
            SetProperty(ref _selectedStageItem, value);
            SelectedStageItem.SetStageMenuColor(StagesRange.CurrentStage, true);
            RangeMenu.ScrollTo(_selectedStageItem, position: ScrollToPosition.Center, animate: true);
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

    #region Methods


    private async Task AddPregnancyOrChild()
    {
        // The pregnancy choice is offered by default.
        var childOrPregnancyText = AppResources.Add_Pregnancy; ;

        // When any stored child's birth date equals the pregnancy due date, the text is emptied,
        // so the action sheet offers only "Add child".
        if(memberService.GetUserDetails().PregnancyDueDate != null &&  memberService.GetUserDetails().Children.Count > 0
            &&  memberService.GetUserDetails().Children.Any(x => x.BirthDate.Equals(memberService.GetUserDetails().PregnancyDueDate)))
        {
            childOrPregnancyText = "";
        }
        //no pregnancy, point where given to add child
        if (childOrPregnancyText != null)
        {
            // Cancel or any other answer that matches neither option leads to no navigation.
            var result = await DialogService.ShowActionSheetAsync(AppResources.Add_Family_Member, AppResources.Cancel, null, AppResources.Add_Child, childOrPregnancyText);

            if (result.Equals(AppResources.Add_Child))
            {
                await GoToAsync("ChildView");
            }
            else if (result.Equals(AppResources.Add_Pregnancy))
            {
               await GoToAsync("PregnancyView");
            }

        }



        await Task.FromResult(true);
    }

    /// <summary>
    /// Maps the stage type to the analytics value; for example Pregnancy gives "Pregnant", and any
    /// value not listed falls back to "None".
    /// </summary>
    private string LegacyAnalyticParams(ChildStageType cst)
    {
        switch (cst)
        {
            case ChildStageType.None:
                return "None";
            case ChildStageType.Pregnancy:
                return "Pregnant";
            case ChildStageType.Baby:
                return "Baby";
            case ChildStageType.Toddler:
                return "Toddler";
        }

        return "None";

    }
    private async Task GetStagePageAsync()
    {
        // A stage number of -1 means no range item has been chosen, so nothing is loaded.
        if (_selectedStageItem.StageNumber == -1)
            return;
        
        // PreserveOld keeps the previous page on screen while the new one loads.
        SetCurrentState(TsViewState.PreserveOld);

        //Clear pregnancy video while waiting for thumbi and such
        if (VideoPlayerCurrent != null)
        {
            // The video is made invisible and the header image cleared before the request, so the
            // old stage's media does not show beside the new stage's content.
            VideoPlayerCurrent.Opacity = 0;
        }
        StagePage.StageHeader.ImageUrl = "";
        

        //Take the time for the splash screen to disappear.
        CurrentStagePercent = 0;
        await Task.Delay(50);

        Dictionary<string, object> parameters = [];

        // The stage number is checked again, and the request also needs at least one loaded range.
        if (SelectedStageItem.StageNumber != -1 && StagesRange.StageRanges.Count != 0)
        {
            var response = await clubAppStage.GetStage(StagesRange, SelectedStageItem,_selectedStageItem.StageNumber, SelectedChild);

            if (response != null && response.WasSuccessful && response.Model != null)
            {
                // Analytics, video toggling and share checks all run inside this try, so an
                // exception in any of them turns the whole load into the error state.
                try
                {
                    parameters.Add("RangeNr", _selectedStageItem.StageNumber.ToString());
                    parameters.Add("ChildType",LegacyAnalyticParams(response.Model.ChildStageType));
                    AnalyticsService.LogEvent("StageRangeViewed", parameters);

                    // The new page is assigned before ToggleVideo and AllowStageShareOrNot,
                    // because both of them read StagePage.
                    StagePage = response.Model;
                    ToggleVideo();
                    AllowStageShareOrNot();

                    // A null percentage shows as 0; for example 42.5 stays 42.5.
                    CurrentStagePercent = StagePage.StageHeader.PregnancyPassedPercentage ?? 0;
                    SetCurrentState(TsViewState.Normal);
                    // RangeAndPageIsLoading is set true in GetStageRanges and cleared only after a
                    // stage response here.
                    RangeAndPageIsLoading = false;

                }
                catch (Exception e)
                {
                    var data = new Dictionary<string, object> { { "Info", "Error in StageViewModel GetStagePageAsync" } };
                    LogService.ReportError(e, data);
                    
                    RangeAndPageIsLoading = false;
                    StateErrorMessage = AppResources.A_Server_Error_Occurred_Please_Try_Again_Later;
                    SetCurrentState(TsViewState.Error);

                }
            }
            else
            {
                // A failed response shows the message the server returned.
                StateErrorMessage = response.ErrorMessage;
                SetCurrentState(TsViewState.Error);
                RangeAndPageIsLoading = false;
            }

            // Raised after every response, because StagePage and the selected item both feed
            // ShowPregnancyVideo.
            OnPropertyChanged(nameof(ShowPregnancyVideo));

        }


        // Scrolls back to the top after each load attempt, whether it succeeded or failed.
        if (ScrollView != null)
        {
            await ScrollView.ScrollToAsync(0, 0, false); //Work around og Scrollview bug.
        }
    }

    private async Task ShowShareStage()
    {
        StageShareTypeHolder holder = new StageShareTypeHolder();

        // For the current pregnancy stage, the holder gets the header's video, images and texts,
        // with null URLs turned into empty strings and null numbers into 0.
        if (SelectedStageItem.StageTypeIsPregnantIsCurrentStage)
        {
            holder.VideoUrl = StagePage.StageHeader.VideoUrl ?? "";
            holder.PolaroidUrlBlackAndWhite = StagePage.ShareImages.ImageUrlBlackAndWhite ?? "";
            holder.PolaroidUrlColored = StagePage.ShareImages.ImageUrlColored ?? "";
            holder.WeekDayText = StagePage.StageHeader.WeekDayText;
            holder.WeeksPastText = StagePage.StageHeader.StageNumberText;
            
            int daysLeft = StagePage.StageHeader.PregnancyDaysLeft ?? 0;
            float percentageLeft = StagePage.StageHeader.PregnancyPassedPercentage ?? 0;
            holder.DaysRemaining = daysLeft;
            // The percentage is truncated, not rounded; for example 37.8 becomes 37.
            holder.PercentHasPassed = (int)percentageLeft;

            holder.Type = StageType.Pregnancy;
        }
        else
        {
            // For a child stage, the month is taken from the selected item unless no item is
            // chosen (-1).
            if (SelectedStageItem.StageNumber != -1)
                holder.CurrentMonth = SelectedStageItem.StageNumber;

            holder.Type = StageType.Child;
            
            // The fallback pregnancy entry has Id 0, so name and age are filled in only for a
            // stored child.
            if (SelectedChild.Id != 0)
            {
                holder.ChildName = SelectedChild.Name;
                
                if(SelectedChild?.BirthDate != null)
                {
                    holder.ChildAge = DateFunctions.CalculateYourAge(SelectedChild.BirthDate!.Value);
                }
            }


        }

        AnalyticsService.LogEvent("StageSharePicture");

        await GoToAsync("ComposeShareView", new Dictionary<string, object>
        {
            
            { "StageShareTypeHolder", holder }
        });
    }
    private async Task ShowShareStageArticle()
    {
        // Sharing happens only when the page has a non-empty external URL; the share service is
        // resolved at the time of the call.
        if (!string.IsNullOrEmpty(StagePage.External_url))
        {
            await ServiceHelper.GetService<IStageShareService>().ShareUrl(StagePage.External_url);
        }
    }
    private async Task ShowArticleViewAsync(object e)
    {
        // Any parameter that is not an Article is ignored.
        if (e is not GarriTix.Services.ApiService.Models.Article article)
            return;

        AnalyticsService.LogEvent("StageArticleRead", "ArticleName", article.ArticleTitle);

        await GoToAsync("ArticleView", new Dictionary<string, object> { { "Article", article } });
    }

    private async Task SelectSkinToneAsync()
    {
        // ChildId 1000 is the same id that AddChildsToMenu treats as the pregnancy entry. First()
        // throws InvalidOperationException when no stored child has that id.
        var infantChild = memberService.GetUserDetails().Children.Where(x => x.ChildId == 1000).First(); //get Thumbi!
        // The selection page receives a new object holding five copied fields, not the stored
        // child itself.
        var infantChildClone = new Children()
        {
            ChildId = infantChild.ChildId,
            FamilyMemberProfileId = infantChild.FamilyMemberProfileId,
            ProfileImageUrl = infantChild.ProfileImageUrl,
            BirthDate = infantChild.BirthDate,
            SkinTone = infantChild.SkinTone
        };

        await GoToAsync("SelectSkinToneView", new Dictionary<string, object>
        {

            { "Children", infantChildClone }

        });
    }

    private void CloseSkinToneAsync()
    {
        ShowSkinSelection = false;
        // Appends the selected child's id to the comma-separated setting; for example "3" becomes
        // "3,5" when child 5 is selected.
        if(settingsService.ChildIdsThatHaveClosedSkinSelectionPopup.Split(',').Length > 0)
            settingsService.ChildIdsThatHaveClosedSkinSelectionPopup += "," + _selectedChild.Id;
        else
            settingsService.ChildIdsThatHaveClosedSkinSelectionPopup += _selectedChild.Id;
    }
    
    private Task VideoStateChangedAsync(object e)
    {
        if (e is MediaStateChangedEventArgs mediaStateChangedEventArgs)
        {
            // Playing makes the player visible and clears the stopped flag; any other real state
            // change hides the player.
            if (mediaStateChangedEventArgs.NewState == MediaElementState.Playing)
            {
                if (VideoPlayerCurrent != null)
                {
                    videoStoppedOrFailed = false;
                    OnPropertyChanged(nameof(ShowPregnancyVideo));
                    VideoPlayerCurrent.Opacity = 1;
                }
              
            }
            else if (mediaStateChangedEventArgs.NewState != mediaStateChangedEventArgs.PreviousState)
            {
                if (VideoPlayerCurrent != null)
                {
                    VideoPlayerCurrent.Opacity = 0;
                }
                
            }

            // Only None, Failed and Stopped set the flag. For example, Playing to Paused hides the
            // player but leaves ShowPregnancyVideo true, while Playing to Stopped hides it and
            // turns ShowPregnancyVideo false.
            if (mediaStateChangedEventArgs.NewState == MediaElementState.None
                ||
                mediaStateChangedEventArgs.NewState == MediaElementState.Failed
                ||
                mediaStateChangedEventArgs.NewState == MediaElementState.Stopped
                )
            {
                videoStoppedOrFailed = true;
                OnPropertyChanged(nameof(ShowPregnancyVideo));
            }
        }

        return Task.CompletedTask;
    }

    private void AddChildsToMenu()
    {
        ObservableCollection<ChildModel> childModels = [];

        if (memberService.GetUserDetails().Children.Count != 0)
        {
            // Hidden children are skipped, and the rest are ordered by birth date with the newest
            // first.
            var children = memberService.GetUserDetails().Children.Where(x=> x.Hidden == false).OrderByDescending(s => s.BirthDate).ToList();

            if (children.Count > 0)
            {
                foreach (var child in children)
                {

                    ChildStageType childType;

                    if (child.ChildId == 1000)
                    {
                        childType = ChildStageType.Pregnancy;
                    }
                    else
                    {
                        // Age is measured in fractional months; for example 17.9 months gives Baby
                        // and 18.0 gives Toddler.
                        childType = DateFunctions.CalculateYourAgeInMonthsWithDecimals(child.BirthDate, DateTime.Now) < 18 ? ChildStageType.Baby : ChildStageType.Toddler;
                    }

                    childModels.Add(new ChildModel
                    {
                        Id = child.ChildId,
                        Name = child.ChildName,
                        Image = child.ProfileImageUrl,
                        BirthDate = child.BirthDate,
                        ChildStageType = childType,
                        SkinTone = child.SkinTone
                    });
                }
            }
        }

        // With no visible children, one pregnancy entry with Id 0 is added, so Children is never
        // empty after this method.
        if (childModels.Count == 0)
        {
            childModels.Add(new ChildModel
            {
                Id = 0,
                Name = AppResources.Pregnant,
                ChildStageType = ChildStageType.Pregnancy
            });
        }

        Children = new ObservableCollection<ChildModel>(childModels);
        // TopMenuIsVisible is computed from Children, so its change is raised by hand.
        OnPropertyChanged(nameof(TopMenuIsVisible));
    }

    private async Task<bool> GetStageRanges()
    {
        try
        {
            // The loading flag is set on the main thread because this method can continue off it
            // after awaits.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                RangeAndPageIsLoading = true;
            });

            var response = await clubAppStage.GetStageRange(SelectedChild);

            // A failed or empty response shows the error state and returns false; the loading flag
            // is left as it was.
            if (!response.WasSuccessful || response.Model == null)
            {
                StateErrorMessage = response.ErrorMessage;
                SetCurrentState(TsViewState.Error);


                return false;
            }

            if (response.Model.StageRanges.Count == 0)
            {
                StateErrorMessage = AppResources.A_Server_Error_Occurred_Please_Try_Again_Later;
                SetCurrentState(TsViewState.Error);

                return false;
            }
            
            
            // Each range gets its parent's type and current stage number. It is marked current
            // only when stage number, stage type and unit all match the response's current stage.
            foreach (var stageRange in response.Model.StageRanges)
            {
                stageRange.ParentRangeStageType = response.Model.ChildStageType;
                stageRange.CurrentStageNumber = response.Model.CurrentStage;
                stageRange.IsCurrentStage = stageRange.CurrentStageNumber == stageRange.StageNumber
                                            && stageRange.ChildStageType == response.Model.ChildStageType
                                            && stageRange.StageUnitType == response.Model.CurrentStageUnit;
            }
            
            StagesRange = response.Model;

            await Task.Delay(200); //Wait for UI!

            //If current stage has not been established
            if (StagesRange.CurrentStage == -1)
            {
                // With no current stage known (-1), the first range is selected.
                RangeMenu.SelectedItem = StagesRange.StageRanges.First();
            }
            else
            {
                //We got prestage here, after the switch
                if (_gotoPeriod != 0 && _gotoStage != ChildStageType.None)
                {
                    // Both the period and the stage type must be set for the request to apply. If
                    // no range matches, SelectedItem becomes null. The request is reset so it is
                    // applied only once.
                    RangeMenu.SelectedItem = StagesRange.StageRanges.FirstOrDefault(w =>
                        w.StageNumber == _gotoPeriod && w.ChildStageType == _gotoStage);
                    _gotoPeriod = 0;
                    _gotoStage = ChildStageType.None;
                }
                else
                {
                    bool currentStageFound = false;

                    // Checks whether any range matches the current stage by type, number and unit.
                    foreach (var z in StagesRange.StageRanges)
                    {
                        if (z.ChildStageType == StagesRange.ChildStageType && z.StageNumber == StagesRange.CurrentStage
                                                                           && z.StageUnitType ==
                                                                           StagesRange.CurrentStageUnit)
                        {
                            currentStageFound = true;
                        }
                    }

                    if (currentStageFound)
                    {
                        //Focus the CurrentStage
                        RangeMenu.SelectedItem = StagesRange.StageRanges.FirstOrDefault(w =>
                            w.StageNumber == StagesRange.CurrentStage &&
                            w.ChildStageType == StagesRange.ChildStageType &&
                            w.StageUnitType == StagesRange.CurrentStageUnit);
                    }
                    else
                    {
                        //Focus the ChildStage
                        RangeMenu.SelectedItem = StagesRange.StageRanges.FirstOrDefault(w =>
                            w.ChildStageType == StagesRange.ChildStageType && w.StageUnitType == StagesRange.CurrentStageUnit);
                      
                    }
                }
            }

        }
        catch (Exception e)
        {
            // A caught exception shows the generic server error, but the method still returns
            // true.
            StateErrorMessage = AppResources.A_Server_Error_Occurred_Please_Try_Again_Later;
            SetCurrentState(TsViewState.Error);

            var data = new Dictionary<string, object> { { "Info", "Error in GetStageRanges" } };
            LogService.ReportError(e, data);
        }

        return true;
    }
       

    private async Task ChildSelectedAsync()
    {
        // Reloads the ranges for the newly selected child while keeping the old content visible.
        SetCurrentState(TsViewState.PreserveOld);
        await GetStageRanges();
    }
     
    private void ToggleVideo()
    {
        try
        {
            // These are the same two conditions ShowPregnancyVideo uses, without the
            // stopped-or-failed flag.
            if (StagePage.HeaderHasVideo && SelectedStageItem.AllowsPregnancyVideos)
            {
                if(VideoPlayerCurrent != null)
                {
                    VideoPlayerCurrent.Play();
                    LogService.ConsoleWriteLineDebug("------- VideoPlayerCurrent.Play(); for stage:" + StagePage.StageHeader.StageNumber.ToString());
                }
                
            }
            else
            {
                if(VideoPlayerCurrent != null)
                {
                    VideoPlayerCurrent.Stop();
                    LogService.ConsoleWriteLineDebug("------- VideoPlayerCurrent.Stop(); for stage:" + StagePage.StageHeader.StageNumber.ToString());

                }
                
            }
        }
        catch (Exception e)
        {
            var data = new Dictionary<string, object>
            {
                { "Info", "Error in StageViewModel PlayVideoOrNot" }
            };

            LogService.ReportError(e, data);
        }
    }


    private void AllowStageShareOrNot()
    {
        try
        {
            if(SelectedStageItem.StageTypeIsPregnantIsCurrentStage)
            {
                // Sharing is allowed only for the current pregnancy stage after stage 3; for
                // example stage 3 gives false and stage 4 gives true.
                AllowStageShare = StagePage.CurrentStageNumber > 3;
            }
            else
            {
                AllowStageShare = false;
            }
        }
        catch (Exception e)
        {
            var data = new Dictionary<string, object>
            {
                { "Info", "Error in StageViewModel AllowStageShareOrNot" }
            };

            LogService.ReportError(e, data);
        }
    }

    #endregion

    /// <summary>
    /// Applies the requested state and reloads the ranges for the current child; the page itself
    /// reloads again only through a range selection.
    /// </summary>
    public override async Task RefreshAsync(TsViewState viewState = TsViewState.Loading, bool showProgress = true)
    {
        SetCurrentState(viewState);
        await GetStageRanges();
    }

    public override void OnAppearing()
    {
        // The menu is rebuilt on the first appearance, after a member-details reload message, or
        // when a child was requested through navigation; otherwise the current page is only
        // resumed.
        if (FirstTimeAppearing || ReloadNeededOnAppearing || _gotoSelectedChildId != 0)
        {
            ReloadNeededOnAppearing = false;

            SetCurrentState(TsViewState.PreserveOld);

            AddChildsToMenu();

            //When ny member moved to new screen
            if (_gotoSelectedChildId != 0)
            {
                // The pending id is cleared only when a matching child is found. With no match it
                // stays set, SelectedChild is unchanged, and the next appearance rebuilds the menu
                // again.
                foreach (var child in Children)
                {
                    if (_gotoSelectedChildId == child.Id)
                    {
                        SelectedChild = child;
                        _gotoSelectedChildId = 0;
                        break;
                    }
                }
            }
            else
            {
                //First time GetStageRanges will be called when ChildMenu SelectedChild is set.
                if (Children.Any(x => x.Id != 0))
                {
                    // Picks the first entry with a nonzero Id in menu order, so the one with the
                    // newest birth date is preferred.
                    foreach (var child in Children)
                    {
                        if (child.Id != 0)
                        {
                            SelectedChild = child;
                            break;
                        }
                    }
                }
                else
                {
                    //Pregnancy , select it.
                    SelectedChild = Children[0];
                }
            }
        }
        else
        {
            // On a plain return to the page, the video and the share flag are brought back in line
            // with the page already loaded.
            ToggleVideo();
            AllowStageShareOrNot();
            
            //Workaround for Android Image bug. Reload original src.
            try
            {
                var oldImage = StagePage.StageHeader.ImageUrl;
                StagePage.StageHeader.ImageUrl = oldImage;
            }
            catch (Exception e)
            {
                var data = new Dictionary<string, object> { { "Info", "Error in OnAppearing Android fix" } };
                LogService.ReportError(e, data);
            }
        }

        // The skin tone popup is hidden on every appearance.
        ShowSkinSelection = false;
        base.OnAppearing();
    }
    public override void OnDisappearing()
    {
        if (VideoPlayerCurrent != null)
        {
            // Stops the video whenever the page is left, so playback does not go on behind another
            // page.
            VideoPlayerCurrent.Stop();
        }
        

        base.OnDisappearing();
    }
    public override void CleanUp()
    {
        // Both registrations made in the constructor are removed here.
        WeakReferenceMessenger.Default.Unregister<TsAppSleepMessage>(this);
        WeakReferenceMessenger.Default.Unregister<ReloadMemberDetailsMessage>(this);
        base.CleanUp();
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Each key is optional. The casts throw if a value has a different type. OnAppearing
        // consumes the child id, and GetStageRanges consumes the period and stage.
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
}
