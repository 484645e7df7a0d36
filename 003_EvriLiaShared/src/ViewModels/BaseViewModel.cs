/*
 * Gives each screen's view model shared services, Shell navigation helpers, lifecycle hooks and
 * observable view-state flags. On the first appearance OnAppearingAsync runs OnInitializedAsync,
 * which by default calls RefreshAsync in the Loading state. Later appearances refresh only when
 * ReloadNeededOnAppearing is set. Subclasses override RefreshAsync to load data and call Refresh
 * or SetCurrentState to switch the flags. Query values reach the overridable ApplyQueryAttributes
 * through the explicit IQueryAttributable implementation, as a private copy.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvriLia.Shared.Services.Interfaces;
using Microsoft.Maui.Controls;

namespace EvriLia.Shared.ViewModels;

/// <summary>
/// Base of every screen's view model: injected services, Shell navigation, lifecycle hooks and view state.
/// </summary>
public partial class BaseViewModel : ObservableObject, IBaseViewModel, IQueryAttributable
{
	/// <summary>
	/// The MVVM Toolkit generates notifying public properties (Title, IsLoading and so on) from
	/// these fields; set those properties, not the fields.
	/// </summary>
	[ObservableProperty] private string title = "";
	[ObservableProperty] private bool isValid;
	[ObservableProperty] private bool isSuccess;
	[ObservableProperty] private bool isRefreshing;
	[ObservableProperty] private bool isLoading;
	[ObservableProperty] private bool isLoadingMore;
	[ObservableProperty] private bool isError;
	[ObservableProperty] private bool isEmpty;
	[ObservableProperty] private bool isSaving;
	[ObservableProperty] private bool showNavbarBackButton = true;
	[ObservableProperty] private string stateEmptyMessage = "";
	[ObservableProperty] private string stateSavingMessage = "";
	[ObservableProperty] private string stateErrorMessage = "";

	public BaseViewModel()
	{
	}

	/// <summary>
	/// The parameterless constructor leaves these services null until they are assigned through the
	/// properties.
	/// </summary>
	public BaseViewModel(IDialogService dialogService, IAnalyticsService analyticsService,
		IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
	{
		DialogService = dialogService;
		AnalyticsService = analyticsService;
		InternetConnectionHelper = internetConnectionHelper;
		LogService = logService;
		PlatformFunctions = platformFunctions;
	}

	public IDialogService DialogService { get; set; }
	public IAnalyticsService AnalyticsService { get; set; }
	public IInternetConnectionHelper InternetConnectionHelper { get; set; }
	public ILogService LogService { get; set; }
	public IPlatformFunctions PlatformFunctions { get; set; }

	/// <summary>
	/// Each get creates a new command, so two reads return different instances.
	/// </summary>
	public virtual ICommand NavBackCommand => new AsyncRelayCommand(GoBack);
	public virtual ICommand RefreshCommand => new AsyncRelayCommand(() => RefreshAsync(TsViewState.Refreshing));
	public virtual ICommand ValidateInputCommand => new RelayCommand(() => IsValid = ValidateInput());

	public bool FirstTimeAppearing { get; set; } = true;
	public bool FirstTimeNavigatingTo { get; set; } = true;
	public bool ReloadNeededOnAppearing { get; set; }
	public bool CleanupPerformed { get; set; }

	/// <summary>
	/// Uses Shell's navigation when there is a Shell, otherwise the first window's page. It is null
	/// when neither exists.
	/// </summary>
	private static INavigation Navigation =>
		Shell.Current?.Navigation ?? Application.Current?.Windows.FirstOrDefault()?.Page?.Navigation;

	public virtual async Task GoBack()
	{
		// Subclasses block back navigation by overriding NavBackIsAllowed. An open modal is popped
		// first; only when the modal stack is empty does PlatformFunctions handle going back.
		if (!NavBackIsAllowed())
			return;
		if (Navigation?.ModalStack.Count > 0)
			await Navigation.PopModalAsync();
		else
			await PlatformFunctions.GoBack();
	}

	public void RemovePreviousPage()
	{
		// Removes the page just below the current one, so going back skips it. Example: [A, B, C]
		// becomes [A, C]. With one page or none, nothing changes.
		var stack = Navigation?.NavigationStack;
		if (stack?.Count > 1)
			Navigation.RemovePage(stack[stack.Count - 2]);
	}

	public async Task RemoveModalPageAsync()
	{
		if (Navigation?.ModalStack.Count > 0)
			await Navigation.PopModalAsync();
	}

	public virtual void OnNavigatedTo(object args)
	{
		FirstTimeNavigatingTo = false;
	}

	public async Task PushModal(object page) => await Navigation.PushModalAsync((Page)page);

	public async Task GoToAsync(string page) => await Shell.Current.GoToAsync(page);

	public async Task GoToAsync(string page, Dictionary<string, object> dic) => await Shell.Current.GoToAsync(page, dic);

	public async Task GoToAsync(string page, bool animated, Dictionary<string, object> dic) =>
		await Shell.Current.GoToAsync(page, animated, dic);

	/// <summary>
	/// Being async void, this cannot be awaited and its exceptions do not reach the caller. The //
	/// prefix is Shell's absolute route, which replaces the navigation stack.
	/// </summary>
	public async void GoToRootViewAsync(string page) => await Shell.Current.GoToAsync($"//{page}");

	public virtual bool ValidateInput() => true;

	public virtual Task OnDisappearingAsync() => Task.CompletedTask;

	public virtual async Task OnAppearingAsync()
	{
		// Only OnAppearing clears FirstTimeAppearing, so until it runs, every call here
		// initializes again.
		if (FirstTimeAppearing)
		{
			await OnInitializedAsync();
		}
		else if (ReloadNeededOnAppearing)
		{
			// showProgress is false, so a reload never sets IsLoading.
			await RefreshAsync(TsViewState.Refreshing, false);
		}
	}

	public virtual void OnAppearing()
	{
		FirstTimeAppearing = false; // after the page's sync hook, which view models read it in
	}

	public virtual void OnDisappearing()
	{
	}

	public void KeepScreenOn(bool keepScreenOn = true) => PlatformFunctions?.KeepScreenOn(keepScreenOn);

	public virtual Task OnInitializedAsync() => RefreshAsync(TsViewState.Loading);

	public virtual Task Loaded() => Task.CompletedTask;

	public virtual Task RefreshAsync(TsViewState layoutState, bool showProgress = true) => Task.CompletedTask;

	/// <summary>
	/// Sets all six flags from one state, so only the matching ones are true, and IsLoading also
	/// needs showProgress. Example: Refresh(Loading, false) clears every flag, and Refresh(Content)
	/// sets only IsSuccess.
	/// </summary>
	public virtual void Refresh(TsViewState layoutState, bool showProgress = true)
	{
		IsLoading = showProgress && layoutState == TsViewState.Loading;
		IsRefreshing = layoutState == TsViewState.Refreshing;
		IsEmpty = layoutState == TsViewState.Empty;
		// The code names the shown content Success, Ok, Normal, Content, Loaded, MainView or Ready.
		IsSuccess = layoutState is TsViewState.Success or TsViewState.Ok or TsViewState.Normal or TsViewState.Content or TsViewState.Loaded or TsViewState.MainView or TsViewState.Ready;
		IsError = layoutState == TsViewState.Error;
		IsSaving = layoutState == TsViewState.Saving;
	}

	public void SetCurrentState(TsViewState layoutState) => Refresh(layoutState);

	/// <summary>
	/// This has the shape of MAUI's collection synchronization callback. Each access runs under a
	/// lock on the collection itself, so it is serialized with any other code that locks the same
	/// object.
	/// </summary>
	protected void ObservableCollectionCallback(System.Collections.IEnumerable collection, object context, Action accessMethod, bool writeAccess)
	{
		lock (collection)
			accessMethod();
	}

	public virtual bool NavBackIsAllowed() => true;

	public virtual void CleanUp()
	{
		CleanupPerformed = true;
	}

	public virtual void RefreshTranslations()
	{
	}

	public virtual void ApplyQueryAttributes(IDictionary<string, object> query)
	{
	}

	// Shell keeps the dictionary a page was opened with and sends it again on every return to the page:
	// the view model gets its own copy (whole for readers after an await) and Shell's is emptied.
	void IQueryAttributable.ApplyQueryAttributes(IDictionary<string, object> query)
	{
		var values = new Dictionary<string, object>(query);
		// A read-only dictionary is copied but not cleared.
		if (!query.IsReadOnly)
			query.Clear();
		ApplyQueryAttributes(values);
	}
}
