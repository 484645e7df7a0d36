/*
 * Defines the view model contract: injected services, navigation and lifecycle calls, commands,
 * and state flags and messages for views to bind to. It extends INotifyPropertyChanged, so bound
 * views can observe changes to these properties. Several navigation methods share names with
 * IPlatformFunctions but differ in return type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Shared.ViewModels;

public interface IBaseViewModel : INotifyPropertyChanged
{
    IDialogService DialogService { get; set; }
    IAnalyticsService AnalyticsService { get; set; }
    IInternetConnectionHelper InternetConnectionHelper { get; set; }
    ILogService LogService { get; set; }
    IPlatformFunctions PlatformFunctions { get; set; }

    ICommand NavBackCommand { get; }

    ICommand RefreshCommand { get; }
    ICommand ValidateInputCommand { get; }

    bool FirstTimeAppearing { get; set; }

    bool FirstTimeNavigatingTo { get; set; }

    bool ShowNavbarBackButton { get; set; }

    bool ReloadNeededOnAppearing { get; set; }

    string Title { get; set; }

    /// <summary>
    /// Has the same shape as IValidity.IsValid, but this interface does not extend IValidity.
    /// </summary>
    bool IsValid { get; set; }

    bool IsSuccess { get; set; }
    bool IsRefreshing { get; set; }

    bool IsLoading { get; set; }

    bool IsLoadingMore { get; set; }

    bool IsError { get; set; }

    bool IsEmpty { get; set; }

    bool IsSaving { get; set; }

    string StateEmptyMessage { get; set; }

    string StateSavingMessage { get; set; }

    bool CleanupPerformed { get; set; }


    string StateErrorMessage { get; set; }

    /// <summary>
    /// Returns Task rather than IPlatformFunctions' Task&lt;bool&gt;, so callers here get no
    /// success flag.
    /// </summary>
    Task GoBack();

    void RemovePreviousPage();

    Task RemoveModalPageAsync();

    void OnNavigatedTo(object args);

    Task PushModal(object page);

    Task GoToAsync(string page);

    Task GoToAsync(string page, Dictionary<string, object> dic);

    Task GoToAsync(string page, bool animated, Dictionary<string, object> dic);

    /// <summary>
    /// Returns void, unlike IPlatformFunctions.GoToRootViewAsync, which returns bool.
    /// </summary>
    void GoToRootViewAsync(string page);

    bool ValidateInput();

    Task OnDisappearingAsync();

    Task OnAppearingAsync();

    void KeepScreenOn(bool keepScreenOn);

    Task OnInitializedAsync();

    Task Loaded();

    /// <summary>
    /// showProgress defaults to true when omitted; Refresh has the same optional parameter.
    /// </summary>
    Task RefreshAsync(TsViewState layoutState, bool showProgress = true);

    void Refresh(TsViewState layoutState, bool showProgress = true);

    bool NavBackIsAllowed();

    void CleanUp();

    void OnDisappearing();

    void RefreshTranslations();
    void ApplyQueryAttributes(IDictionary<string, object> query);
}
