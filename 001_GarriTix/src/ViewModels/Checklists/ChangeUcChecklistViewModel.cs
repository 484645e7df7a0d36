/*
 * Lets the user save changes to a checklist or delete it; the checklist arrives through navigation
 * query attributes. The incoming ChecklistResponse is held in Checklist. SaveCommand sends its
 * current fields through IClubAppChecklist.SaveChecklist. RemoveChecklistCommand asks for
 * confirmation in an action sheet before calling IClubAppChecklist.RemoveChecklist. Both
 * operations need internet access and a nonzero Id, and any exception they raise is only written
 * to the debug log.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Controls;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Checklists;

public class ChangeUcChecklistViewModel : BaseViewModel
{
    private readonly IClubAppChecklist clubAppChecklist;
    /// <summary>
    /// Checklist starts as an empty instance, so Checklist.Id reads 0 until a query arrives, and
    /// save and delete send nothing before then.
    /// </summary>
    private ChecklistResponse _checklist = new();

    public ChangeUcChecklistViewModel(IClubAppChecklist clubAppChecklist, IDialogService dialogService,
        IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper,
        logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.clubAppChecklist = clubAppChecklist;
    }


    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A non-empty query must carry the "ChecklistResponse" key. The cast replaces Checklist
        // and raises its change notification through SetProperty.
        if (query.Count > 0)
        {
            Checklist = (ChecklistResponse)query["ChecklistResponse"];
            base.ApplyQueryAttributes(query);
        }
    }

    /// <summary>
    ///     Command for removal of checklist
    /// </summary>
    public ICommand RemoveChecklistCommand => new Command(async () => await RemoveChecklistAsync());

    public ICommand SaveCommand => new Command(async () => await SaveCommandAsync());

    public ChecklistResponse Checklist
    {
        get => _checklist;
        set => SetProperty(ref _checklist, value);
    }

    private async Task SaveCommandAsync()
    {
        try
        {
            if (InternetConnectionHelper.InternetAccess(DialogService) && Checklist.Id != 0)
            {
                using var progress = DialogService.GetProgress(AppResources.Saving);
                // Every argument except the third comes from Checklist as it stands now, so edits
                // bound to it are what gets saved. The third argument is always an empty string.
                var result = await clubAppChecklist.SaveChecklist(Checklist.Id, Checklist.Title, "",
                    Checklist.ImageUrl, Checklist.Fk_checklistTemplateId, Checklist.UserModified);
                if (result.WasSuccessful)
                {
                    // On success a toast confirms the new title and the page goes back one step.
                    // Unlike deletion, no other page is removed.
                    DialogService.ShowToast(AppResources.The_New_Title_Of_The_List_Has_Been_Saved, 3);
                    await GoBack();
                }
                else
                {
                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                }
            }
        }
        catch (Exception e)
        {
            LogService.ConsoleWriteLineDebug(e);
        }
    }

    /// <summary>
    ///     Remove checklist after confirm with user
    /// </summary>
    private async Task RemoveChecklistAsync()
    {
        try
        {
            var action = await DialogService.ShowActionSheetAsync(AppResources.Are_You_Sure_You_Want_To_Delete,
                AppResources.Cancel, AppResources.Delete);
            // Only Cancel or an empty result stops here. Any other choice from the sheet counts as
            // confirming the delete.
            if (action.Equals(AppResources.Cancel) || string.IsNullOrEmpty(action))
            {
                return;
            }

            if (InternetConnectionHelper.InternetAccess(DialogService) && Checklist.Id != 0)
            {
                using var progress = DialogService.GetProgress();
                var result = await clubAppChecklist.RemoveChecklist(Checklist.Id);
                if (result.WasSuccessful)
                {
                    // ChecklistTasksViewModel opens this page, so the page below is the deleted
                    // checklist's task list. Removing it before GoBack stops navigation from
                    // landing on a checklist that no longer exists.
                    RemovePreviousPage();
                    await GoBack();
                }
                else
                {
                    await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                }
            }
        }
        catch (Exception e)
        {
            // Failures from the dialog, the request or the navigation are only logged. The user
            // sees nothing beyond any alert already shown.
            LogService.ConsoleWriteLineDebug(e);
        }
    }
}
