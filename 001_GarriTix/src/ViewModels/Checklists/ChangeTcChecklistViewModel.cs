/*
 * Lets the user reset an existing checklist to its template after a confirmation dialog. The
 * checklist arrives through navigation query attributes under the "ChecklistResponse" key and is
 * kept in selectedList. ResetToTcChecklistCommand asks for confirmation and then calls
 * IClubAppChecklist.ResetChecklistTemplate with that checklist's id. On success it removes the
 * previous page and then navigates back.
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

public class ChangeTcChecklistViewModel : BaseViewModel
{
    private readonly IClubAppChecklist clubAppChecklist;
    private string _checklistName = "";
    private ChecklistResponse selectedList;

    public ChangeTcChecklistViewModel(IClubAppChecklist clubAppChecklist, IDialogService dialogService,
        IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper,
        logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.clubAppChecklist = clubAppChecklist;
    }


    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // An empty query leaves selectedList null, and the reset then does nothing. A non-empty
        // query must contain the "ChecklistResponse" key, or the dictionary indexer throws.
        if (query.Count > 0)
        {
            selectedList = (ChecklistResponse)query["ChecklistResponse"];
            base.ApplyQueryAttributes(query);
        }
    }

    /// <summary>
    ///     Command for reset checklist to original(TC)
    /// </summary>
    public ICommand ResetToTcChecklistCommand =>
        new Command(async () => await ResetToTcChecklistCommandAsync());

    public string ChecklistName
    {
        get => _checklistName;
        set => SetProperty(ref _checklistName, value);
    }

    private async Task ResetToTcChecklistCommandAsync()
    {
        // If ConfirmAsync returns false, the method ends here, before any connectivity check or
        // request.
        if (!await DialogService.ConfirmAsync(AppResources.The_List_Will_Reset_To_Its_Original_More,
                AppResources.Are_You_Sure_You_Want_To_Reset_The_List, AppResources.Ok, AppResources.Cancel))
        {
            return;
        }

        // When there is no internet, no checklist or an id of 0, the method returns without any
        // message after the user has confirmed.
        if (InternetConnectionHelper.InternetAccess(DialogService) && selectedList != null &&
            selectedList.Id != 0)
        {
            // The progress indicator is disposed only when the method exits, so it stays visible
            // during the navigation or the error alert.
            using var progress = DialogService.GetProgress();
            var result = await clubAppChecklist.ResetChecklistTemplate(selectedList.Id);
            if (result.WasSuccessful)
            {
                // ChecklistTasksViewModel opens this page, so the page below is that checklist's
                // task list. Removing it before GoBack keeps navigation from returning to the list
                // as it was before the reset.
                RemovePreviousPage();
                await GoBack();
            }
            else
            {
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
            }
        }
    }
}
