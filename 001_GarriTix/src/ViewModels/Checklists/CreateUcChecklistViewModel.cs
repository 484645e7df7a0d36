/*
 * Backs a modal page where the member names and creates a new personal checklist. The opening page
 * passes itself in the navigation query as "ParentViewModel". ValidateInput cuts the title to 65
 * characters and enables the button only for a non-empty title. Creating the checklist calls the
 * checklist API and clears the title; on success it reloads the parent's checklists and closes the
 * modal, and on failure it shows the error and stays open.
 */
using System.Windows.Input;

using Acr.UserDialogs;

using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService;

using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Checklists;

public class CreateUcChecklistViewModel : BaseViewModel
{
    public override ICommand NavBackCommand => new Command(async () => await CloseAsync());

    public ICommand CreateNewUserChecklistCommand => new Command(async () => await CreateNewUserChecklist());

    public string NewChecklistTitle
    {
        get => _newChecklistName;
        set => SetProperty(ref _newChecklistName, value);
    }

    public bool IsButtonValid
    {
        get => _isButtonValid;
        set => SetProperty(ref _isButtonValid, value);
    }

    public const int ChecklistTitleMaxCharLength = 65;

    private readonly IClubAppChecklist clubAppChecklist;

    private bool _isButtonValid;
    private ChecklistsMainViewModel _parentViewModel;

    private string _newChecklistName = "";

    public CreateUcChecklistViewModel(IClubAppChecklist clubAppChecklist, IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.clubAppChecklist = clubAppChecklist;
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // An empty query leaves _parentViewModel null, so the parent list is not reloaded after a
        // create. A non-empty query must contain "ParentViewModel", or the indexer throws
        // KeyNotFoundException.
        if (query.Count > 0)
        {
            _parentViewModel = (ChecklistsMainViewModel)query["ParentViewModel"];

            base.ApplyQueryAttributes(query);
        }
    }

    public override bool ValidateInput()
    {
        // For example, a 70-character title is cut to its first 65 characters. Setting the
        // property raises change notification, so the entry shows the shortened text.
        if (NewChecklistTitle.Length > ChecklistTitleMaxCharLength)
        {
            NewChecklistTitle = NewChecklistTitle.Substring(0, ChecklistTitleMaxCharLength);
        }

        IsButtonValid = NewChecklistTitle.Length > 0;
        return IsButtonValid;
    }

    private async Task CloseAsync()
    {
        await RemoveModalPageAsync();
    }

    private async Task CreateNewUserChecklist()
    {
        if (InternetConnectionHelper.InternetAccess(DialogService, true))
        {
            using (ProgressDialog progressDialog = (ProgressDialog)DialogService.GetProgress(AppResources.Saving))
            {
                // The request sends the backing field, which holds the same value as
                // NewChecklistTitle.
                Result<GarriTix.Services.ApiService.Models.ChecklistResponse> response = await clubAppChecklist.CreateNewChecklist(_newChecklistName);

                // The title is cleared whether or not the request succeeded, so after a failure
                // the user must type it again.
                NewChecklistTitle = "";

                if (!response.WasSuccessful)
                {
                    await DialogService.ShowAlertAsync(response.ErrorMessage, null, AppResources.Ok);
                    return;
                }
                if (_parentViewModel != null)
                {
                    // The parent is reloaded before the modal closes, so the new checklist is
                    // already listed when the page underneath reappears.
                    await _parentViewModel.GetChecklists();
                }
                await CloseAsync();
            }
        }
    }
}
