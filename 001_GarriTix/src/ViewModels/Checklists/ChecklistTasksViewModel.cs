/*
 * Shows the tasks of one checklist and lets the user tick, add and delete them. The checklist
 * arrives through navigation query attributes. Ticking an item changes that item in place; adding,
 * deleting and refreshing fetch every checklist of the family again and pick this one by Id.
 * Progress figures are computed from CurrentChecklist.CheckListItem each time they are read, and
 * UpdateProgressUi pushes them to the UI. IsRefreshing also serves as a busy flag: the constructor
 * sets it, ApplyQueryAttributes clears it, and item taps are ignored while it is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Controls;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Checklists;

public class ChecklistTasksViewModel : BaseViewModel
{
    private const int TaskItemMaxCharLength = 110;

    private readonly IClubAppChecklist clubAppChecklist;

    private readonly IMemberService memberService;

    private ObservableCollection<CheckListItem> _checklistItems;

    private ChecklistResponse _currentChecklist = new();

    private string _imageUrl = "";

    private bool _isTChecklist;

    private string _newTask = "";

    private bool _showProgress;

    private bool _emptyList;

    private string _subTitle = "";

    public ChecklistTasksViewModel(IClubAppChecklist clubAppChecklist,
        IMemberService memberService, IDialogService dialogService, IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper, ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper,
        logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.clubAppChecklist = clubAppChecklist;
        this.memberService = memberService;
        _emptyList = false;
        _checklistItems = new ObservableCollection<CheckListItem>();
        // The view model starts busy, so item toggles are ignored until ApplyQueryAttributes has
        // loaded the checklist and cleared the flag.
        IsRefreshing = true;
        // Toggles sent as UpdateChecklistItemMessage go to the same handler as
        // ChecklistItemSelectCommand. The handler casts the message value to CheckListItem, so it
        // must be one.
        WeakReferenceMessenger.Default.Register<UpdateChecklistItemMessage>(this,
            async (_, m) => await InitChecklistItemSelectCommand(m.Value));
    }

    public ChecklistResponse CurrentChecklist
    {
        get => _currentChecklist;
        set => SetProperty(ref _currentChecklist, value);
    }

    public string SubTitle
    {
        get => _subTitle;
        set => SetProperty(ref _subTitle, value);
    }

    public ObservableCollection<CheckListItem> ChecklistItems
    {
        get => _checklistItems;
        set => SetProperty(ref _checklistItems, value);
    }

    public string NewTask
    {
        get => _newTask;
        set => SetProperty(ref _newTask, value);
    }

    public string ImageUrl
    {
        get => _imageUrl;
        set => SetProperty(ref _imageUrl, value);
    }

    public int CompletedChecklistItems
    {
        get
        {
            int num = 0;
            // When the checklist Id is 0, no items count as completed even if some are done.
            // TotalChecklistItems counts the items whatever the Id.
            if (CurrentChecklist.Id != 0)
            {
                foreach (CheckListItem item in CurrentChecklist.CheckListItem)
                {
                    if (item.Done)
                    {
                        num++;
                    }
                }
            }

            return num;
        }
    }

    public int TotalChecklistItems => CurrentChecklist.CheckListItem.Count;

    public string ChecklistTaskDoneStatus =>
        string.Format(AppResources.Number_Of_Number_Tasks_Completed, CompletedChecklistItems,
            TotalChecklistItems);

    public string ChecklistProgress => $"{CompletedChecklistItems}/{TotalChecklistItems}";

    public float ProgressPercent
    {
        get
        {
            // This guard prevents division by zero. With 3 of 4 items done, the result is 3f / 4 *
            // 100f = 75.
            if (CompletedChecklistItems == 0 || TotalChecklistItems == 0)
            {
                return 0f;
            }

            // Casting to float before dividing avoids integer division, which would turn 3 / 4
            // into 0.
            return (float)CompletedChecklistItems / TotalChecklistItems * 100f;
        }
    }

    public bool EmptyList
    {
        get => _emptyList;
        set
        {
            SetProperty(ref _emptyList, value);
            // ShowSubtitle is computed from EmptyList and IsTChecklist and has no backing field,
            // so each of those two setters raises its change notification by hand.
            OnPropertyChanged("ShowSubtitle");
            LogService.ConsoleWriteLineDebug($"EmptyList = {EmptyList}");
        }
    }

    public bool ShowProgress
    {
        get => _showProgress;
        set => SetProperty(ref _showProgress, value);
    }

    public bool ShowSubtitle
    {
        get
        {
            LogService.ConsoleWriteLineDebug($"ShowSubtitle = {IsTChecklist && !EmptyList}");
            return IsTChecklist && !EmptyList;
        }
    }

    public bool IsTChecklist
    {
        get => _isTChecklist;
        set
        {
            SetProperty(ref _isTChecklist, value);
            OnPropertyChanged("ShowSubtitle");
            LogService.ConsoleWriteLineDebug($"IsTChecklist = {IsTChecklist}");
        }
    }

    public string PlaceholderText => AppResources.Add_New_Item;

    public override void CleanUp()
    {
        // Unregistering stops the messenger from calling InitChecklistItemSelectCommand on this
        // instance after cleanup.
        WeakReferenceMessenger.Default.Unregister<UpdateChecklistItemMessage>(this);
        base.CleanUp();
    }

    private async Task InitChecklistItemSelectCommand(object e)
    {
        // Taps that arrive while a load or save is running are dropped, not queued.
        if (IsRefreshing)
        {
            return;
        }

        CheckListItem modelObj = (CheckListItem)e;
        // Done is flipped on the shared item object before the request, so the bound checkbox and
        // the counts computed from CurrentChecklist change at once. The request then saves the new
        // state.
        modelObj.Done = !modelObj.Done;
        try
        {
            // The request sends the item's existing id, title, creation time and checklist id
            // together with the new Done value.
            Result<ChecklistResponse>
                result = await clubAppChecklist.SaveChecklistItem(modelObj.ChecklistItemId, modelObj.Title,
                    modelObj.CreatedDateTime, modelObj.Checklistid, modelObj.Done);
            if (result.WasSuccessful)
            {
                // On success the item records the current user's first name as the person who
                // changed it. ChecklistItems and the progress properties are then re-raised so the
                // list and the counters redraw.
                modelObj.ChangeByUserName = memberService.GetUserDetails().Firstname;
                OnPropertyChanged("ChecklistItems");
                UpdateProgressUi();
            }
            else
            {
                IsRefreshing = false;
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
            }
        }
        catch (Exception ex)
        {
            IsRefreshing = false;
            LogService.ConsoleWriteLineDebug(ex);
        }
        finally
        {
            // This runs on every path, success included, so the busy flag is clear once the save
            // has finished.
            IsRefreshing = false;
        }
    }

    private void UpdateProgressUi()
    {
        OnPropertyChanged("ChecklistProgress");
        OnPropertyChanged("CompletedChecklistItems");
        OnPropertyChanged("TotalChecklistItems");
        OnPropertyChanged("ProgressPercent");
        OnPropertyChanged("ChecklistTaskDoneStatus");
    }

    private async Task MakeChangesToChecklistCommandAsync()
    {
        try
        {
            // A nonzero template id opens ChangeTcChecklistView, which only resets. A zero id
            // opens ChangeUcChecklistView, which saves or deletes. Both pages receive
            // CurrentChecklist under the key their ApplyQueryAttributes reads.
            if (CurrentChecklist.Fk_checklistTemplateId != 0)
            {
                await GoToAsync("ChangeTcChecklistView", new Dictionary<string, object>
                {
                    { "ChecklistResponse", CurrentChecklist }
                });
            }
            else
            {
                await GoToAsync("ChangeUcChecklistView", new Dictionary<string, object>
                {
                    { "ChecklistResponse", CurrentChecklist }
                });
            }
        }
        catch (Exception e)
        {
            LogService.ConsoleWriteLineDebug(e);
        }
    }

    public override bool ValidateInput()
    {
        // Long input is trimmed, not rejected: a 150-character entry is cut to its first 110
        // characters and the method still returns true.
        if (NewTask.Length > TaskItemMaxCharLength)
        {
            NewTask = NewTask.Substring(0, TaskItemMaxCharLength);
        }

        return true;
    }

    private async Task CreateNewTaskCommandAsync()
    {
        try
        {
            // Adding needs internet, a loaded checklist and text that is not blank. Input of three
            // spaces passes the length check but fails IsNullOrWhiteSpace.
            if (InternetConnectionHelper.InternetAccess(DialogService) && CurrentChecklist.Id != 0 &&
                NewTask.Length != 0 && !string.IsNullOrWhiteSpace(NewTask))
            {
                IsRefreshing = true;
                // Item id 0 and Done false are sent, with the current local time as creation time
                // and this checklist's id.
                Result<ChecklistResponse> result = await clubAppChecklist.SaveChecklistItem(0, NewTask,
                    DateTime.Now, CurrentChecklist.Id, false);
                if (result != null && result.WasSuccessful && result.Model != null)
                {
                    // The list is fetched again instead of inserting the item locally, so the new
                    // item comes back with its server id and in newest-first order. GetChecklists
                    // also clears NewTask.
                    await GetChecklists();
                    // A count of one after the reload means this was the first item of the list,
                    // and only then is InvalidateChecklistMessage sent.
                    if (ChecklistItems.Count == 1)
                    {
                        WeakReferenceMessenger.Default.Send(new InvalidateChecklistMessage(true));
                    }
                }
                else
                {
                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                }
            }
        }
        catch (Exception ex)
        {
            IsRefreshing = false;
            LogService.ConsoleWriteLineDebug(ex);
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    private async Task ShowMenuAsync(object e)
    {
        string title = AppResources.Remove_Entry;
        string destructive = AppResources.Remove;
        string action = await DialogService.ShowActionSheetAsync(title, AppResources.Cancel, destructive);
        // Only the destructive choice deletes the item; any other choice leaves it in place.
        if (action.Equals(destructive))
        {
            await DeleteCommandAsync(e);
        }
    }

    private async Task DeleteCommandAsync(object e)
    {
        try
        {
            // The command parameter must be a CheckListItem with a nonzero id; anything else is
            // ignored without a message.
            if (InternetConnectionHelper.InternetAccess(DialogService) && e is CheckListItem model &&
                model.ChecklistItemId != 0)
            {
                IsRefreshing = true;
                Result<ChecklistResponse>
                    result = await clubAppChecklist.RemoveChecklistItem(model.ChecklistItemId);
                if (result.WasSuccessful)
                {
                    // Nothing is removed locally. The reload replaces ChecklistItems with the list
                    // as the server now returns it.
                    await GetChecklists();
                }
                else
                {
                    IsRefreshing = false;
                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                }
            }
        }
        catch (Exception ex)
        {
            IsRefreshing = false;
            LogService.ConsoleWriteLineDebug(ex);
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    public override async Task RefreshAsync(TsViewState layoutState = TsViewState.Content, bool showProgress = true)
    {
        await GetChecklists();
    }

    private async Task GetChecklists()
    {
        // FamilyId is the key for the checklist request. A value of 0 means there is nothing to
        // load, so only the busy flag is cleared.
        int memberId = memberService.GetUserDetails().FamilyDetails.FamilyId;
        if (memberId == 0)
        {
            IsRefreshing = false;
            return;
        }

        if (!InternetConnectionHelper.InternetAccess(DialogService))
        {
            IsRefreshing = false;
            return;
        }

        try
        {
            var result = await clubAppChecklist.GetChecklists(memberId);
            if (result.WasSuccessful)
            {
                if (result.Model != null)
                {
                    // The server returns every checklist of the family, so the one with the
                    // current Id is picked out. If none matches, the shown checklist keeps its old
                    // data, and the progress notifications are still raised.
                    int checklistId = CurrentChecklist.Id;
                    foreach (ChecklistResponse item in result.Model)
                    {
                        if (item.Id != checklistId)
                        {
                            continue;
                        }

                        CurrentChecklist = item;
                        ImageUrl = CurrentChecklist.ImageUrl;
                        // Here the items are sorted newest first by CreatedDateTime.
                        // ApplyQueryAttributes keeps them in the order they arrived.
                        ChecklistItems =
                            new ObservableCollection<CheckListItem>(CurrentChecklist.CheckListItem
                                .OrderByDescending(x => x.CreatedDateTime).ToList());
                        NewTask = "";
                        // EmptyList decides both ShowSubtitle and ShowProgress, and ShowProgress
                        // is simply its inverse.
                        EmptyList = CurrentChecklist.CheckListItem.Count == 0;
                        ShowProgress = !EmptyList;
                        break;
                    }
                }

                UpdateProgressUi();
            }
            else
            {
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
            }
        }
        catch (Exception ex)
        {
            IsRefreshing = false;
            LogService.ConsoleWriteLineDebug(ex);
        }
        finally
        {
            LogService.ConsoleWriteLineDebug(IsRefreshing.ToString());
            IsRefreshing = false;
        }
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count <= 0)
        {
            return;
        }

        // A non-empty query must contain the "ChecklistResponse" key holding a ChecklistResponse.
        // ChecklistsMainViewModel.OpenChecklist supplies it under that key.
        CurrentChecklist = (ChecklistResponse)query["ChecklistResponse"];
        ImageUrl = CurrentChecklist.ImageUrl;
        Title = CurrentChecklist.Title;
        SubTitle = CurrentChecklist.Description;
        // A nonzero template id shows the subtitle unless the list is empty. It also sends
        // MakeChangesToChecklistCommand to ChangeTcChecklistView.
        IsTChecklist = CurrentChecklist.Fk_checklistTemplateId != 0;
        // The items go into a new collection but remain the same objects. Toggling Done on one of
        // them therefore also changes the counts read from CurrentChecklist.
        ChecklistItems = new ObservableCollection<CheckListItem>(CurrentChecklist.CheckListItem.ToList());
        EmptyList = CurrentChecklist.CheckListItem.Count == 0;
        ShowProgress = !EmptyList;
        UpdateProgressUi();
        // InvalidateChecklistMessage is sent every time a checklist arrives here, not only when
        // its items have changed.
        WeakReferenceMessenger.Default.Send(new InvalidateChecklistMessage(true));
        // Clearing the busy flag here is what first allows item toggles.
        IsRefreshing = false;
        base.ApplyQueryAttributes(query);
    }

    public ICommand ChecklistItemSelectCommand =>
        new Command<object>(async e => await InitChecklistItemSelectCommand(e));

    public ICommand DeleteCommand => new Command<object>(async e => await ShowMenuAsync(e));

    public ICommand CreateNewTaskCommand => new Command(async () => await CreateNewTaskCommandAsync());

    public ICommand MakeChangesToChecklistCommand => new Command(async () => await MakeChangesToChecklistCommandAsync());
}
