/*
 * Lists every checklist of the user's family and lets the user open them or create new ones. On
 * each appearance and on refresh, GetChecklists asks IClubAppChecklist for the family's checklists
 * and refills CheckLists in place. Selecting a checklist navigates to ChecklistTasksView with that
 * item as its query attribute. Adding one shows CreateUcChecklistView modally, with this view
 * model handed over as its parent. IsRefreshing is set before the load on appearing, and every
 * exit from GetChecklists clears it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views.Checklists;
using Microsoft.Maui.Controls;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Checklists;

public class ChecklistsMainViewModel : BaseViewModel
{
    private readonly IClubAppChecklist clubAppChecklist;

    private readonly IMemberService memberService;

    private ObservableCollection<ChecklistResponse> _checkLists;

    public ChecklistsMainViewModel(IClubAppChecklist clubAppChecklist,
        IMemberService memberService, IDialogService dialogService, IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper, ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper,
        logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.clubAppChecklist = clubAppChecklist;
        this.memberService = memberService;
        // The collection is created once and afterwards only cleared and refilled, so any view
        // bound to it keeps the same instance.
        _checkLists = new ObservableCollection<ChecklistResponse>();
    }

    public ICommand OpenChecklistCommand =>
        new Command<object>(async e => await OpenChecklist(e));

    public ICommand AddChecklistCommand =>
        new Command<object>(async _ => await AddChecklist());

    public ObservableCollection<ChecklistResponse> CheckLists
    {
        get => _checkLists;
        set => SetProperty(ref _checkLists, value);
    }

    public override async Task OnAppearingAsync()
    {
        await base.OnAppearingAsync();
        // The busy flag is set before loading so the refresh indicator shows while the checklists
        // are fetched again on each appearance.
        IsRefreshing = true;
        await GetChecklists();
    }

    public override async Task RefreshAsync(TsViewState layoutState = TsViewState.Content, bool showProgress = true)
    {
        await GetChecklists();
    }

    private async Task OpenChecklist(object e)
    {
        // The command parameter is passed on unchanged. ChecklistTasksViewModel casts it to
        // ChecklistResponse, so the bound item must be one.
        await GoToAsync("ChecklistTasksView", new Dictionary<string, object>
        {
            { "ChecklistResponse", e }
        });
    }

    private async Task AddChecklist()
    {
        // The view is resolved from the service container, and its view model is set up by calling
        // ApplyQueryAttributes directly rather than through navigation. The "ParentViewModel"
        // entry hands this instance to it.
        CreateUcChecklistView view = ServiceHelper.GetService<CreateUcChecklistView>();
        ((CreateUcChecklistViewModel)view.BindingContext).ApplyQueryAttributes(new Dictionary<string, object>
        {
            { "ParentViewModel", this }
        });
        await PushModal(view);
    }

    /// <summary>
    /// Lists are stored per family, so a FamilyId of 0 means no family and no request; IsRefreshing
    /// is then cleared without loading.
    /// </summary>
    public async Task GetChecklists()
    {
        int num = memberService.GetUserDetails().FamilyDetails.FamilyId;
        if (num == 0)
        {
            IsRefreshing = false;
            return;
        }

        if (InternetConnectionHelper.InternetAccess(DialogService))
        {
            try
            {
                var result =
                    await clubAppChecklist.GetChecklists(num);
                if (result.WasSuccessful)
                {
                    // A successful result with no model leaves the current list as it is; it does
                    // not empty it.
                    if (result.Model != null)
                    {
                        // Clearing and re-adding items in the same collection updates bound lists
                        // through its change events. The extra CheckLists notification is raised
                        // after the refill.
                        CheckLists.Clear();
                        foreach (var item in result.Model)
                        {
                            CheckLists.Add(item);
                        }

                        OnPropertyChanged("CheckLists");
                    }
                }
                else
                {
                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                    IsRefreshing = false;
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
        else
        {
            IsRefreshing = false;
        }
    }
}
