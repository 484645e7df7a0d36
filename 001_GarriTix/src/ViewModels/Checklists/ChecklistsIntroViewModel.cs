/*
 * Shows an introduction to checklists, with a title and subtitle taken from localized resources in
 * the constructor, and one command that moves on to the main checklist page. MoveOnAsync navigates
 * first and then calls RemovePreviousPage, so the page it removes is the one beneath the newly
 * shown main page.
 */
using System.Windows.Input;
using GarriTix.Resources.Translations;
using Microsoft.Maui.Controls;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Checklists;

public class ChecklistsIntroViewModel : BaseViewModel
{
    private string _mainTitle = "";

    private string _subTitle = "";

    public ChecklistsIntroViewModel(IDialogService dialogService, IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper, ILogService logService,
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper,
        logService, platformFunctions)
    {
        MainTitle = AppResources.Smart_List_For_You_And_More;
        SubTitle = AppResources.The_Lists_Are_Automatically_Shared_And_More;
    }

    public ICommand MoveOnCommand => new Command(async () => await MoveOnAsync());

    private async Task MoveOnAsync()
    {
        await GoToAsync("ChecklistsMainView");
        RemovePreviousPage();
    }

    public string MainTitle
    {
        get => _mainTitle;
        set => SetProperty(ref _mainTitle, value);
    }

    public string SubTitle
    {
        get => _subTitle;
        set => SetProperty(ref _subTitle, value);
    }
}
