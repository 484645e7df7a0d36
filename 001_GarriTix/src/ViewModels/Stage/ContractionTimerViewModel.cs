/*
 * Backs a contraction-timer screen: one command toggles a one-second timer that shows elapsed
 * time, and stopping it records a contraction at the top of a newest-first list. Each recorded
 * contraction stores its start, its duration and the gap since the previous contraction ended. The
 * list is loaded from a JSON setting in the constructor, filtered to the current member and to
 * entries with no member id. Every add or delete rewrites that setting with this member's list
 * plus the other members' entries that were left out on load.
 */
using GarriTix.Helpers;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Services.Interfaces;
using IAnalyticsService = EvriLia.Shared.Services.Interfaces.IAnalyticsService;
using IDialogService = EvriLia.Shared.Services.Interfaces.IDialogService;

namespace GarriTix.ViewModels.Stage;

public class ContractionTimerViewModel : EvriLia.Shared.ViewModels.BaseViewModel
{
    private readonly ISettingsService settingsService;
    private readonly IMemberService memberService;
    private DateTime startDateTime;
    private readonly ContractionTimer contractionTimer;
    private bool isTimerStarted;

    public ContractionTimerViewModel(
        ISettingsService settingsService,
        IMemberService memberService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions
    )
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.settingsService = settingsService;
        this.memberService = memberService;

        _contractionTime = AppResources.Start;
        _startStopButtonColor = AppColors.Primary500Color;

        // Each tick calls UpdateContractionTime, which refreshes the display and keeps _duration
        // current; StopTimer reads _duration, so the duration recorded is the last whole second a
        // tick reported.
        contractionTimer = new ContractionTimer(TimeSpan.FromSeconds(1), UpdateContractionTime);

        _contractionItems = new ObservableCollection<ContractionModel>();
        // Loading happens before the view binds, so replacing the backing field here needs no
        // change notification.
        GetSavedContractionItems();
    }

    public ICommand TimerCommand
    {
        get
        {
            // A new Command is built on each get; the toggle state lives in isTimerStarted, not in
            // the command.
            return new Command(async () =>
            {
                await InitTimerCommand();
            });
        }
    }

    public ICommand DeleteCommand => new Command(async (e) => await ShowMenuAsync(e));

    private string _editMenu = AppResources.Edit;

    public string EditMenu
    {
        get { return _editMenu; }
        set { SetProperty(ref _editMenu, value); }
    }

    private Color _startButtonColor = AppColors.WhiteColor;

    public Color StartButtonColor
    {
        get { return _startButtonColor; }
        set { SetProperty(ref _startButtonColor, value); }
    }

    private string _contractionTime;

    public string ContractionTime
    {
        get { return _contractionTime; }
        set { SetProperty(ref _contractionTime, value); }
    }

    private ObservableCollection<ContractionModel> _contractionItems;

    public ObservableCollection<ContractionModel> ContractionItems
    {
        get { return _contractionItems; }
        set { SetProperty(ref _contractionItems, value); }
    }

    private ContractionModel _selectedContractionItem;

    public ContractionModel SelectedContractionItem
    {
        get => _selectedContractionItem;
        set
        {
            // Reset the outgoing item's background before swapping, so only one row stays
            // highlighted.
            if (SelectedContractionItem != null)
            {
                SelectedContractionItem.BackgroundColorCell = AppColors.WhiteColor;
            }

            SetProperty(ref _selectedContractionItem, value);

            if (SelectedContractionItem != null)
            {
                SelectedContractionItem.BackgroundColorCell = AppColors.Gray200Color;
            }
        }
    }

    private Thickness _margin = new Thickness(15, 0, 0, 0);

    public Thickness Margin
    {
        get { return _margin; }
        set { SetProperty(ref _margin, value); }
    }
    
    public ContractionModel SelectedItem
    {
        get => _selectedIem;
        set
        {
            SetProperty(ref _selectedIem, value);
        }
    }
    
    private ContractionModel _selectedIem;

    private string _timerButtonHeader = "";

    public string TimerButtonHeader
    {
        get { return _timerButtonHeader; }
        set { SetProperty(ref _timerButtonHeader, value); }
    }

    private Color _startStopButtonColor;

    public Color StartStopButtonColor
    {
        get { return _startStopButtonColor; }
        set { SetProperty(ref _startStopButtonColor, value); }
    }

    private async Task InitTimerCommand()
    {
        if (!isTimerStarted)
        {
            StartTimer();
        }
        else
        {
            StopTimer();
        }

        await Task.FromResult(true);
    }

    private void StartTimer()
    {
        startDateTime = DateTime.Now;
        _duration = "";
        StartStopButtonColor = AppColors.SignalRedColor;
        ContractionTime = AppResources.Stop + "\n00:00:00";
        isTimerStarted = true;
        contractionTimer.Start();
    }

    private string IntervalString(DateTime start, DateTime end)
    {
        // Positive when start is after end; the list is newest-first, so callers pass the newer
        // item's start and the older item's stop. For example, 125 seconds gives 2 and Min, then 5
        // and S, while exactly 60 stays as 60 and S because the test is strictly greater.
        int intervalSec = (int)(start - end).TotalSeconds;
        if (intervalSec > 60)
        {
            return (intervalSec / 60)
                + AppResources.Min +
                (intervalSec % 60)
                + AppResources.S;
        }
        return intervalSec + AppResources.S;
    }

    private string _duration = "";

    private void StopTimer()
    {
        isTimerStarted = false;
        contractionTimer.Stop();
        StartStopButtonColor = AppColors.Primary500Color;
        ContractionTime = AppResources.Start;

        var interval = AppResources.Dash;
        // Index 0 is the most recent contraction, so the interval runs from its stop to this
        // start; the first ever entry gets a dash instead.
        if (_contractionItems.Count > 0)
        {
            var prev = _contractionItems.First();
            interval = IntervalString(startDateTime, prev.StopDateTime);
        }

        var gbwUserId = memberService.GetUserDetails().GbwUserId;

        var startTime = $"{startDateTime.Hour:D2}:{startDateTime.Minute:D2}:{startDateTime.Second:D2}";

        var contraction = new ContractionModel()
        {
            StartTime = startTime,
            Duration = _duration + AppResources.S,
            Interval = interval,
            StartDateTime = startDateTime,
            StopDateTime = DateTime.Now,
            ImageColoumnWidth = new GridLength(0),
            GbwUserId = gbwUserId
        };

        UpdateContractionItems(contraction);
    }

    private void UpdateContractionTime()
    {
        var interval = (DateTime.Now - startDateTime).TotalSeconds;
        // Truncating to whole seconds means 4.9 seconds is stored as 4.
        _duration = ((int)interval).ToString() ?? "";

        // Hours is the 0 to 23 component, so 3725 seconds shows as 01:02:05.
        var timeSpan = TimeSpan.FromSeconds(interval);
        ContractionTime = AppResources.Stop + "\n" +
                          $"{timeSpan.Hours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
    }

    private void UpdateContractionItems(ContractionModel contraction)
    {
        // Turns a suffix-only duration, from a stop before the first tick, into an explicit zero.
        if (contraction.Duration == "s")
        {
            contraction.Duration = "0s";
        }

        // Inserting at 0 keeps the list newest-first, which the interval logic in StopTimer and
        // DeleteCommandAsync relies on.
        _contractionItems.Insert(0, contraction);
        SaveContractionListItems();
    }

    /// <summary>
    /// Writes the whole visible list, together with other members' saved entries, to settings as
    /// JSON after every change.
    /// </summary>
    private void SaveContractionListItems()
    {
        var userId = memberService.GetUserDetails().GbwUserId;
        var savedJson = settingsService.SavedContractionItems;
        // Entries with id 0 are left out here because loading already pulled them into
        // _contractionItems, so keeping them again would save them twice.
        var otherItems = string.IsNullOrEmpty(savedJson)
            ? Enumerable.Empty<ContractionModel>()
            : JsonSerializer.Deserialize<ObservableCollection<ContractionModel>>(savedJson)
                .Where(item => item.GbwUserId != 0 && item.GbwUserId != userId);

        // The current member's list comes first, followed by the retained entries of other
        // members.
        var jsonString = JsonSerializer.Serialize(_contractionItems.Concat(otherItems).ToList());

        settingsService.SavedContractionItems = jsonString;
    }

    private async Task DeleteCommandAsync(object e)
    {
        ContractionItems.Remove((ContractionModel)e);
        ContractionModel previousItem = null;
        // Walks from the oldest entry (last index) to the newest, giving each item the gap since
        // the stop of the next-older item. For example, with C, B, A newest-first and B removed,
        // C's interval becomes C's start minus A's stop.
        for (var i = _contractionItems.Count - 1; i >= 0; i--)
        {
            var currentItem = _contractionItems[i];
            if (previousItem != null)
                currentItem.Interval = IntervalString(currentItem.StartDateTime, previousItem.StopDateTime);
            previousItem = currentItem;
        }

        // The oldest remaining entry has no predecessor, so its interval reverts to a dash.
        if (ContractionItems.Count > 0)
            ContractionItems[ContractionItems.Count - 1].Interval = AppResources.Dash;

        SaveContractionListItems();

        await Task.FromResult(true);
    }

    private async Task ShowMenuAsync(object e)
    {
        string actionCommandName = AppResources.Remove_Entry;
        string destructive = AppResources.Remove;
        var response = await DialogService.ShowActionSheetAsync(actionCommandName,
            AppResources.Cancel,
            destructive);

        // Only choosing the destructive Remove option deletes; Cancel or any other response leaves
        // the list unchanged.
        if (response.Equals(destructive))
            await DeleteCommandAsync(e);
    }

    private void GetSavedContractionItems()
    {
        var jsonString = settingsService.SavedContractionItems;
        if (!string.IsNullOrEmpty(jsonString))
        {
            _contractionItems = new ObservableCollection<ContractionModel>();
            var savedContractionItems = JsonSerializer.Deserialize<ObservableCollection<ContractionModel>>(jsonString);

            foreach (var item in savedContractionItems)
            {
                // Entries with member id 0 are shown to whoever is signed in, alongside the
                // current member's own entries.
                if (item.GbwUserId == 0 || item.GbwUserId == memberService.GetUserDetails().GbwUserId)
                {
                    // Loaded items get the same zero-width column as newly recorded ones in
                    // StopTimer.
                    item.ImageColoumnWidth = new GridLength(0);
                    _contractionItems.Add(item);
                }
            }
        }
    }
}
