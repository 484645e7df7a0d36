/*
 * Runs a points screen with three tabs (overview, point history, external shop), a carousel of
 * balance cards, and registration of codes that are typed in or come back from a barcode page. The
 * constructor builds the tab menu and subscribes to two messenger messages, and CleanUp
 * unsubscribes them. Each time the page appears, OnAppearingAsync fetches points, campaign codes
 * and membership level in parallel and rebuilds the carousel, unless ApplyQueryAttributes has
 * flagged a return from the barcode page. A scanned code goes into BrivanoCode, and
 * _analyseScanningDone records that it came from the scanner, so RegisterBrivanoCode can tag its
 * analytics event as scan or manual input. After a successful registration, balances from before
 * and after a refresh are compared to choose the toast.
 */
#nullable disable
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views.PointShop;
using EvriLia.Maui.Messages;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.PointShop;

public class ScannerViewModel : BaseViewModel
{
	private readonly IClubAppMembers clubAppMembers;
	private readonly IClubAppPointsShop clubAppPointsShop;
	private readonly IDialogService dialogService;
	private readonly IMediaHelperService mediaHelperService;
	private readonly IMemberService memberService;
	private readonly ISettingsService settingsService;
	/// <summary>
	/// True only after ApplyQueryAttributes stores a scanned code. ValidateInput and every
	/// registration attempt reset it to false, so the next registration counts as manual input
	/// unless another scan arrives.
	/// </summary>
	private bool _analyseScanningDone;
	private ValidatableObject<string> _brivanoCode = new ValidatableObject<string>();

	public string PointShopImage { get; set; } = "GarriTix.Resources.EmbeddedImages.pointshop.png";

	/// <summary>
	/// Assigned from outside this class. SelectedMenuOption scrolls it only when it is non-null.
	/// </summary>
	public CollectionView TopMenu;
	/// <summary>
	/// Starts as an empty response so UpdatePointsAndCodes can read ValidForStampcard before any
	/// fetch succeeds. A failed fetch keeps the last successful value.
	/// </summary>
	private MembershipLevelResponse membershipLevel = new MembershipLevelResponse();
	/// <summary>
	/// codes and points hold the last fetched balances as plain fields with no change notification.
	/// The UI sees them through carousel item texts and the tuple sent to the convert page. A
	/// failed fetch leaves the previous value in place.
	/// </summary>
	private int codes;
	private int points;
	private bool showMembershipLevel;
	public ScrollView ScrollView;
	private bool showTransferPointsButton;
	private int stamps;
	private int stampsSlots;
	private bool showConvertCampaignCodesMenu;
	private bool overviewVisible;
	private bool yourPointsVisible;
	private bool pointShopVisible;
	private bool isFluidUp;
	private bool queriedForData;
	/// <summary>
	/// Grows by 33 for each carousel card that UpdatePointsAndCodes shows.
	/// </summary>
	private float indicatorWidthRequest;
	/// <summary>
	/// showScanError and showScanInfo are set by ApplyQueryAttributes. OnAppearingAsync uses each
	/// one once and then clears it.
	/// </summary>
	private bool showScanError = false;
	private bool showScanInfo = false;
	/// <summary>
	/// Set by ApplyQueryAttributes for any of the four scanner result keys. OnAppearingAsync skips
	/// the balance reload while it is set and clears it at the end.
	/// </summary>
	private bool cameBackFromBarcodeView = false;
	private ObservableCollection<ScannerMenuOptionModel> menuOptions = new ObservableCollection<ScannerMenuOptionModel>();
	private ObservableCollection<ScannerCarouselItem> carouselItems = new ObservableCollection<ScannerCarouselItem>();
	private ScannerMenuOptionModel selectedMenuOption = new ScannerMenuOptionModel();
	private string stampsSubtitle = "";
	private ScannerCarouselItem currentCarouselItem = new ScannerCarouselItem();
	private ObservableCollection<PointHistoryResponse> history = new ObservableCollection<PointHistoryResponse>();

	public ScannerViewModel(
		IClubAppPointsShop clubAppPointsShop,
		ISettingsService settingsService,
		IClubAppMembers clubAppMembers,
		IMemberService memberService,
		IMediaHelperService mediaHelperService,
		IDialogService dialogService,
		IAnalyticsService analyticsService,
		IInternetConnectionHelper internetConnectionHelper,
		ILogService logService,
		IPlatformFunctions platformFunctions
		) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
	{
		this.settingsService = settingsService;
		this.clubAppMembers = clubAppMembers;
		this.clubAppPointsShop = clubAppPointsShop;
		this.dialogService = dialogService;
		this.memberService = memberService;
		this.mediaHelperService = mediaHelperService;
		// The command parameter is ignored. The tab shown follows SelectedMenuOption as it stands
		// when the command runs.
		ItemSelectCommand = new Command<ChildWhModel>(async _ => { await ItemSelectAsync(); });
		IsFluidUp = true;
		AddValidations();
		// ScanningEnabled is computed from BramezoGlobals on every read, so a status change only
		// needs to re-raise its notification.
		WeakReferenceMessenger.Default.Register<TmServerStatusUpdateMessage>(this, (_, _) =>
		{
			OnPropertyChanged("ScanningEnabled");
		});
		// Re-evaluates whether the current user has a partner whenever member details are
		// reloaded.
		WeakReferenceMessenger.Default.Register<ReloadMemberDetailsMessage>(this, (_, _) =>
		{
			ShowTransferPointsButton = this.memberService.GetUserDetails().HasPartner();
		});
		// Selects the Overview tab, which also sets its highlight and makes OverviewVisible true.
		SetupTopMenu();
	}

	public ICommand ItemSelectCommand { get; set; }

	/// <summary>
	/// This property and the command properties below build a new Command on every read.
	/// </summary>
	public ICommand ShowPointHistoryCommand => new Command(async () => await ShowHistoryPage());

	public ICommand RegisterBrivanoCodeCommand => new Command(async () => await RegisterBrivanoCode());

	public ICommand ShowPointShopViewCommand => new Command(async () => await ShowPointShopView());

	public ICommand StartScanCommand => new Command(async () => await ScanNative());

	public ICommand ShowConvertCampaignCodesCommand => new Command(async () => await ShowConvertCampaignCodes());

	public ICommand ShowTransferPointsAndCampaignCodesCommand => new Command(async () => await 
		ShowTransferPointsAndCampaignCodes());

	public ObservableCollection<ScannerMenuOptionModel> MenuOptions
	{
		get
		{
			return menuOptions;
		}
		set
		{
			SetProperty(ref menuOptions, value, "MenuOptions");
		}
	}

	public ObservableCollection<ScannerCarouselItem> CarouselItems
	{
		get
		{
			return carouselItems;
		}
		set
		{
			SetProperty(ref carouselItems, value, "CarouselItems");
		}
	}

	public ScannerMenuOptionModel SelectedMenuOption
	{
		get
		{
			return selectedMenuOption;
		}
		set
		{
			// The old option is un-highlighted before the swap and the new one highlighted after
			// it, so only one tab is marked. The field starts as a placeholder instance, so the
			// first assignment has something to clear.
			selectedMenuOption.SetMenuColor(false);
			SetProperty(ref selectedMenuOption, value, nameof(SelectedMenuOption));
			SelectedMenuOption.SetMenuColor(true);
			// TopMenu can be null before the view assigns it, and then no scroll happens.
			TopMenu?.ScrollTo(selectedMenuOption, null, ScrollToPosition.Center, true);
		}
	}

	public bool ShowTransferPointsButton
	{
		get
		{
			return showTransferPointsButton;
		}
		set
		{
			SetProperty(ref showTransferPointsButton, value, "ShowTransferPointsButton");
		}
	}

	public int Stamps
	{
		get
		{
			return stamps;
		}
		set
		{
			SetProperty(ref stamps, value, "Stamps");
		}
	}

	public int StampsSlots
	{
		get
		{
			return stampsSlots;
		}
		set
		{
			SetProperty(ref stampsSlots, value, "StampsSlots");
		}
	}

	public string StampsSubtitle
	{
		get
		{
			return stampsSubtitle;
		}
		set
		{
			SetProperty(ref stampsSubtitle, value, "StampsSubtitle");
		}
	}

	public bool ShowConvertCampaignCodesMenu
	{
		get
		{
			return showConvertCampaignCodesMenu;
		}
		set
		{
			SetProperty(ref showConvertCampaignCodesMenu, value, "ShowConvertCampaignCodesMenu");
		}
	}

	public ValidatableObject<string> BrivanoCode
	{
		get
		{
			return _brivanoCode;
		}
		set
		{
			SetProperty(ref _brivanoCode, value, "BrivanoCode");
		}
	}

	public bool OverviewVisible
	{
		get
		{
			return overviewVisible;
		}
		set
		{
			SetProperty(ref overviewVisible, value, "OverviewVisible");
		}
	}

	public bool YourPointsVisible
	{
		get
		{
			return yourPointsVisible;
		}
		set
		{
			SetProperty(ref yourPointsVisible, value, "YourPointsVisible");
		}
	}

	public bool PointShopVisible
	{
		get
		{
			return pointShopVisible;
		}
		set
		{
			SetProperty(ref pointShopVisible, value, "PointShopVisible");
		}
	}

	public ScannerCarouselItem CurrentCarouselItem
	{
		get
		{
			return currentCarouselItem;
		}
		set
		{
			SetProperty(ref currentCarouselItem, value, "CurrentCarouselItem");
		}
	}

	public ObservableCollection<PointHistoryResponse> History
	{
		get
		{
			return history;
		}
		set
		{
			SetProperty(ref history, value, "History");
		}
	}

	public bool IsFluidUp
	{
		get
		{
			return isFluidUp;
		}
		set
		{
			SetProperty(ref isFluidUp, value, "IsFluidUp");
		}
	}

	public bool QueriedForData
	{
		get
		{
			return queriedForData;
		}
		set
		{
			SetProperty(ref queriedForData, value, "QueriedForData");
		}
	}

	public float IndicatorWidthRequest
	{
		get
		{
			return indicatorWidthRequest;
		}
		set
		{
			SetProperty(ref indicatorWidthRequest, value, "IndicatorWidthRequest");
		}
	}

	public bool ScanningEnabled
	{
		get
		{
			// ModulesAndFunctions is read as bit flags. A missing backend status returns false, as
			// does a status without the CodeRegistrationFunction bit.
			if (BramezoGlobals.BackendStatus != null && ((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions.CodeRegistrationFunction))
			{
				return true;
			}
			return false;
		}
	}

	public override void CleanUp()
	{
		// Removes both registrations made in the constructor before the base cleanup runs.
		WeakReferenceMessenger.Default.Unregister<TmServerStatusUpdateMessage>((object)this);
		WeakReferenceMessenger.Default.Unregister<ReloadMemberDetailsMessage>((object)this);
		base.CleanUp();
	}

	private async Task<bool> ItemSelectAsync()
	{
		// Only the three shown menu types change visibility. The method returns true in every
		// path.
		switch (SelectedMenuOption.MenuOption)
		{
		case ScannerMenuOptionType.Overview:
			OverviewVisible = true;
			YourPointsVisible = false;
			PointShopVisible = false;
			break;
		case ScannerMenuOptionType.MyPoints:
		{
			OverviewVisible = false;
			YourPointsVisible = true;
			PointShopVisible = false;
			// The loading indicator covers only the history request.
			base.IsLoading = true;
			Result<List<PointHistoryResponse>> result = await clubAppPointsShop.GetPointsHistory();
			base.IsLoading = false;
			// History is replaced only on success with a non-null list. Otherwise the previous
			// entries stay.
			if (result.WasSuccessful)
			{
				List<PointHistoryResponse> model = result.Model;
				if (model != null)
				{
					History = new ObservableCollection<PointHistoryResponse>(model);
				}
			}
			// Set even when the request failed, so it marks that an attempt was made, not that
			// data arrived.
			QueriedForData = true;
			break;
		}
		case ScannerMenuOptionType.PointShop:
			OverviewVisible = false;
			YourPointsVisible = false;
			PointShopVisible = true;
			break;
		}
		return true;
	}

	private async Task ShowPointShopView()
	{
		base.IsLoading = true;
		// Single sign-on for the "pointshop" target returns a redirect URL. A failure or a missing
		// model shows the server's error message instead.
		Result<SingleSignOnResponse> result = await clubAppMembers.SingleSignOn("pointshop");
		if (!result.WasSuccessful || result.Model == null)
		{
			await base.DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
		}
		else
		{
			base.AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "PointShopWeb");
			// UTM parameters are appended to the redirect URL, with this class name passed as the
			// source.
			await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(result.Model.RedirectUrl, GetType().Name)));
		}
		base.IsLoading = false;
	}

	private void AddValidations()
	{
		// The only rule is that the code is not null or empty. IsValid is derived from it in
		// ValidateInput.
		_brivanoCode.Validations.Add(new IsNotNullOrEmptyRule<string>());
	}

	private async Task ShowConvertCampaignCodes()
	{
		// The tuple is (points, codes, transfer flag). For example, 120 points and 3 codes give
		// (120, 3, false) here, while the transfer command below sends the same page (120, 3,
		// true).
		await GoToAsync("ConvertCampaignToPointsView", new Dictionary<string, object> {
		{
			"Tuple",
			new Tuple<int, int, bool>(points, codes, false)
		} });
	}

	private async Task ShowTransferPointsAndCampaignCodes()
	{
		await GoToAsync("ConvertCampaignToPointsView", new Dictionary<string, object> {
		{
			"Tuple",
			new Tuple<int, int, bool>(points, codes, true)
		} });
	}

	private async Task<bool> RegisterBrivanoCode()
	{
		// Three guards: a request already running, a null code, or an IsValid set to false by the
		// last ValidateInput. Any of them makes the call do nothing.
		if (base.IsLoading)
		{
			return false;
		}
		if (BrivanoCode.Value == null)
		{
			return false;
		}
		if (!base.IsValid)
		{
			return false;
		}
		try
		{
			base.IsLoading = true;
			// Clearing IsValid refuses repeated taps until ValidateInput runs again. It stays
			// false on the failure paths too.
			base.IsValid = false;
			Result<RedeemCodeResponse> result = await clubAppPointsShop.RedeemCode(BrivanoCode.Value);
			// InputType depends on whether the current value came from the scanner. The code
			// itself is logged in both the success event and the error event.
			Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{
				"InputType",
				_analyseScanningDone ? "ScanInput" : "ManualInput"
			},
			{ "Code", BrivanoCode.Value }
		};
			// Reset right after the request, so a failed scanned code retyped by hand logs as
			// manual input.
			_analyseScanningDone = false;
			base.IsLoading = false;
			if (result != null && (result.WasSuccessful && result.Model != null))
			{
				if (result.Model != null)
				{
					parameters.Add("CampaignCodes", result.Model.CampaignCodes.ToString());
					parameters.Add("MaterialId", result.Model.Details.MaterialId.ToString());
					parameters.Add("ProductName", result.Model.Details.ProductName);
				}
				base.AnalyticsService.LogEvent("PointShopRegistration", parameters);
				// Clears the field only on success. A rejected code stays visible for correction.
				BrivanoCode.Value = "";
				// Balances are snapshotted before the refresh. Example: points 100 becoming 150
				// gives a points toast of 50. If points did not rise but codes went from 2 to 3, a
				// codes toast of 1 is shown. If neither rose, the server's description is shown.
				// Points are checked first, so when both rise only the points toast appears.
				int privPoints = points;
				int privvCampaignCodes = codes;
				// Refreshes without clearing, so existing carousel cards are updated in place.
				await UpdatePointsAndCodes();
				if (privPoints < points)
				{
					dialogService.ShowToast(string.Format(AppResources.Your_Balance_Has_Been_Updated_With_Amount_BrivanoPoints, (points - privPoints).ToString()));
				}
				else if (privvCampaignCodes < codes)
				{
					dialogService.ShowToast(string.Format(AppResources.Your_Balance_Has_Been_Updated_With_Amount_Brivano_Promo_Code, (codes - privvCampaignCodes).ToString()));
				}
				else if (result.Model != null)
				{
					dialogService.ShowToast(result.Model.Description);
				}
				await memberService.AskForLikeOrReview();
				return true;
			}
			base.AnalyticsService.LogEvent("PointShopRegistrationError", parameters);
			string resultErrorMessage = result.ErrorMessage;
			await base.DialogService.ShowAlertAsync(resultErrorMessage, AppResources.Code_Not_Registered, AppResources.Ok);
			return false;
		}
		catch (Exception)
		{
			base.IsLoading = false;
			await base.DialogService.ShowAlertAsync(AppResources.Error, AppResources.Code_Not_Registered, AppResources.Ok);
			return false;
		}
	}

	private async Task GetBrivanoPointsAsync()
	{
		try
		{
			// On failure the previous points value is kept and the error is reported with a tag
			// naming this method.
			points = await clubAppPointsShop.GetCurrentPoints();
		}
		catch (Exception ex)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>
		{
			{
				"Info",
				"Error in GetBrivanoPointsAsync ScannerViewModel"
			}
		};
			base.LogService.ReportError(ex, properties);
		}
	}

	private void SetupTopMenu()
	{
		OverviewVisible = true;
		ScannerMenuOptionModel scannerMenuOptionModel = new ScannerMenuOptionModel();
		scannerMenuOptionModel.MenuOption = ScannerMenuOptionType.Overview;
		ScannerMenuOptionModel scannerMenuOptionModel2 = new ScannerMenuOptionModel();
		scannerMenuOptionModel2.MenuOption = ScannerMenuOptionType.MyPoints;
		ScannerMenuOptionModel scannerMenuOptionModel3 = new ScannerMenuOptionModel();
		scannerMenuOptionModel3.MenuOption = ScannerMenuOptionType.PointShop;
		MenuOptions = new ObservableCollection<ScannerMenuOptionModel> { scannerMenuOptionModel, scannerMenuOptionModel2, scannerMenuOptionModel3 };
		SelectedMenuOption = scannerMenuOptionModel;
	}

	private async Task GetMembershipLevelAsync()
	{
		try
		{
			Result<MembershipLevelResponse> result = await clubAppPointsShop.GetMembershipLevel();
			// A null result, an unsuccessful result and a null model all hide the membership
			// level. membershipLevel keeps its last value.
			if (result != null && result.WasSuccessful && result.Model != null)
			{
				membershipLevel = result.Model;
				showMembershipLevel = true;
			}
			else
			{
				showMembershipLevel = false;
			}
		}
		catch (Exception ex)
		{
			showMembershipLevel = false;
			Dictionary<string, object> properties = new Dictionary<string, object>
		{
			{
				"Info",
				"Error in GetMembershipLevelAsync ScannerViewModel"
			}
		};
			base.LogService.ReportError(ex, properties);
		}
	}

	private async Task GetCampaignCodesAsync()
	{
		try
		{
			codes = await clubAppPointsShop.GetCurrentCampaignCodes();
			// The convert menu appears only with at least one code. A failure hides it even though
			// codes keeps its previous value.
			ShowConvertCampaignCodesMenu = codes > 0;
		}
		catch (Exception ex)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>
		{
			{
				"Info",
				"Error in GetCampaignCodesAsync ScannerViewModel"
			}
		};
			base.LogService.ReportError(ex, properties);
			ShowConvertCampaignCodesMenu = false;
		}
	}

	private async Task UpdatePointsAndCodes(bool clearCarousel = false)
	{
		base.IsLoading = true;
		// Each fetch catches its own exceptions, so WhenAll completes normally and the fields hold
		// either new or previous values.
		await Task.WhenAll(new List<Task> { GetBrivanoPointsAsync(), GetCampaignCodesAsync(), GetMembershipLevelAsync() });
		// True only when both balances are non-negative. OnAppearingAsync sets it to true again
		// right after this call.
		IsFluidUp = points >= 0 && !(codes < 0);
		base.IsLoading = false;
		// The points card is always shown, giving 33. A campaign code card and a stamp card add 33
		// each. For example, 2 codes plus a stamp-card level give 99.
		float indicatorWidthRequest = 33f;
		// OnAppearingAsync passes true to rebuild from scratch. Registration passes false, so
		// cards found below are patched rather than re-added.
		if (clearCarousel)
		{
			CarouselItems.Clear();
		}
		// The codes card is built only when codes is positive.
		if (codes > 0)
		{
			ScannerCarouselItem scannerCarouselItem = new ScannerCarouselItem
			{
				Carouseltem = ScannerCarouselItemType.CampaignCodes,
				CampaignCodesText = codes.ToString()
			};
			// If a codes card already exists, only its text is copied. This avoids adding a
			// duplicate card of the same type.
			ScannerCarouselItem scannerCarouselItem2 = CarouselItems.FirstOrDefault((ScannerCarouselItem p) => p.Carouseltem == ScannerCarouselItemType.CampaignCodes);
			if (scannerCarouselItem2 != null)
			{
				int num = CarouselItems.IndexOf(scannerCarouselItem2);
				CarouselItems[num].CampaignCodesText = scannerCarouselItem.CampaignCodesText;
			}
			else
			{
				CarouselItems.Add(scannerCarouselItem);
			}
			indicatorWidthRequest += 33f;
		}
		ScannerCarouselItem scannerCarouselItem3 = new ScannerCarouselItem
		{
			Carouseltem = ScannerCarouselItemType.Points,
			PointsText = points.ToString(),
			ShowMemberShipLevel = showMembershipLevel,
			MemberShipLevel = membershipLevel
		};
		ScannerCarouselItem scannerCarouselItem4 = CarouselItems.FirstOrDefault((ScannerCarouselItem p) => p.Carouseltem == ScannerCarouselItemType.Points);
		if (scannerCarouselItem4 != null)
		{
			int num2 = CarouselItems.IndexOf(scannerCarouselItem4);
			// Only PointsText is copied to an existing points card. Its membership fields keep the
			// values set when it was first added.
			CarouselItems[num2].PointsText = scannerCarouselItem3.PointsText;
		}
		else
		{
			CarouselItems.Add(scannerCarouselItem3);
		}
		// Stamp width is added whenever the level allows stamp cards, even if the stamp details
		// below come back without a model.
		if (membershipLevel.ValidForStampcard)
		{
			indicatorWidthRequest += 33f;
			Result<StampCardDetails> result = await clubAppMembers.GetMemberStampcardDetails();
			// Without a model the stamp card is not built or updated, and the subtitle below uses
			// the previous Stamps and StampsSlots.
			if (result.Model != null)
			{
				Stamps = result.Model.numberOfStamps;
				StampsSlots = result.Model.numberOfSlots;
				List<ScannerStampItem> list = new List<ScannerStampItem>();
				// Slots are numbered from 1, and the first Stamps slots are marked selected. For
				// example, 10 slots with 3 stamps give 3 selected items and 7 unselected ones.
				for (int i = 1; i <= StampsSlots; i++)
				{
					List<ScannerStampItem> list2 = list;
					ScannerStampItem item;
					if (i > Stamps)
					{
						item = new ScannerStampItem
						{
							IsSelected = false,
							IsNotSelected = true
						};
					}
					else
					{
						item = new ScannerStampItem
						{
							IsSelected = true,
							IsNotSelected = false
						};
					}
					list2.Add(item);
				}
				string text = AppResources.You_Recieve_A_Stamp_For_Every_Tenth_Diaper_Package_That_You_Purchase;
				// Silver members get a different explanation text for how stamps are earned.
				if (membershipLevel.IsSilverLevel)
				{
					text = AppResources.You_Recieve_A_Stamp_For_Every_Tenth_Diaper_Package_That_You_Purchase_Silver;
				}
				ScannerCarouselItem scannerCarouselItem5 = new ScannerCarouselItem
				{
					Carouseltem = ScannerCarouselItemType.StampCard,
					StampItems = new ObservableCollection<ScannerStampItem>(list),
					StampCodesLabelText = text
				};
				ScannerCarouselItem scannerCarouselItem6 = CarouselItems.FirstOrDefault((ScannerCarouselItem p) => p.Carouseltem == ScannerCarouselItemType.StampCard);
				if (scannerCarouselItem6 != null)
				{
					// An existing stamp card gets a new StampItems collection rather than edits to
					// its old items.
					int num3 = CarouselItems.IndexOf(scannerCarouselItem6);
					CarouselItems[num3].StampCodesLabelText = scannerCarouselItem5.StampCodesLabelText;
					CarouselItems[num3].StampItems = scannerCarouselItem5.StampItems;
				}
				else
				{
					CarouselItems.Add(scannerCarouselItem5);
				}
			}
			// Raised explicitly because the collection instance is unchanged while its items were
			// edited in place.
			OnPropertyChanged("CarouselItems");
			// Formatted with the stamp count and slot count, for example 3 and 10.
			StampsSubtitle = string.Format(AppResources.Stamp_Card_Subtitle, Stamps, StampsSlots);
		}
		// Assigned once, after all awaits, so the indicator width changes in a single update.
		IndicatorWidthRequest = indicatorWidthRequest;
	}

	private async Task ShowHistoryPage()
	{
		await GoToAsync("ScannerHistoryView");
	}

	/// <summary>
	/// This always returns true. The actual result is stored in IsValid, which RegisterBrivanoCode
	/// checks.
	/// </summary>
	public override bool ValidateInput()
	{
		// Also clears the scan marker, so once validation has run the code is treated as manual
		// input.
		base.IsValid = _brivanoCode.Validate();
		_analyseScanningDone = false;
		return true;
	}

	private async Task ScanNative()
	{
		bool allowCamera = false;
		// The camera check runs on the main thread. Its result is captured into allowCamera from
		// inside the delegate.
		await MainThread.InvokeOnMainThreadAsync(async delegate
		{
			allowCamera = await mediaHelperService.CheckCamera(base.DialogService, false);
		});
		if (allowCamera)
		{
			// The barcode page is resolved from the service container and shown modally.
			await PushModal(ServiceHelper.GetService<BarcodeView>());
		}
		else
		{
			await base.DialogService.ShowAlertAsync(AppResources.Camera_Usage_Text, null, AppResources.Ok);
		}
	}

	public override async Task OnAppearingAsync()
	{
		await base.OnAppearingAsync();
		// After a return from the barcode page the balances are not reloaded, so the carousel
		// keeps its current state.
		if(!cameBackFromBarcodeView)
			await UpdatePointsAndCodes(true);
		ShowTransferPointsButton = memberService.GetUserDetails().HasPartner();
		IsFluidUp = true;
		// Only one prompt is shown per appearance. The campaign intro has first priority and
		// appears once. Next comes the scanner intro, when its flag is set and scanning is enabled
		// or a scan info request arrived. Last is the scan error alert. The last two wait one
		// second before showing.
		if (settingsService.ShowScannerCampaignIntro)
		{
			settingsService.ShowScannerCampaignIntro = false;
			ScannerIntroCampaignView service = ServiceHelper.GetService<ScannerIntroCampaignView>();
			await PushModal(service);
		}
		else if (settingsService.ShowScannerIntro && ScanningEnabled || showScanInfo)
		{
			settingsService.ShowScannerIntro = false;
			showScanInfo = false;
			await Task.Delay(1000);
			ScannerIntroView service2 = ServiceHelper.GetService<ScannerIntroView>();
			await PushModal(service2);
		}
		else if (showScanError)
		{
			showScanError = false;
			await Task.Delay(1000);
			await dialogService.ShowAlertAsync(AppResources.Incorrect_Scan, AppResources.Error, AppResources.Ok);
		}
		// Cleared at the end, so the next ordinary appearance reloads the balances again.
		cameBackFromBarcodeView = false;
	}

	public override void ApplyQueryAttributes(IDictionary<string, object> query)
	{
		// Keys are tested in a fixed order, and only the first match is handled: ScannerError,
		// ScannerCodeFound, ScannerInfo, then ScannerClosed. Other keys leave every flag
		// unchanged.
		if (query.Count > 0)
		{
			if (query.Any((KeyValuePair<string, object> x) => x.Key == "ScannerError"))
			{
				showScanError = true;
				cameBackFromBarcodeView = true;
			}
			else if (query.Any((KeyValuePair<string, object> x) => x.Key == "ScannerCodeFound"))
			{
				try
				{
					// A non-string value throws here. The exception is logged to the console, and
					// the return flag is still set.
					string text = (string)query["ScannerCodeFound"];
					// Clearing the value first means a scan of the code already in the field still
					// changes Value twice.
					BrivanoCode.Value = "";
					// Null or whitespace becomes an empty string. Any other value is trimmed, so "
					// AB12 " becomes "AB12".
					BrivanoCode.Value = (string.IsNullOrWhiteSpace(text) ? string.Empty : text.Trim());
					_analyseScanningDone = true;
				}
				catch (Exception ex)
				{
					base.LogService.ConsoleWriteLineDebug(ex);
				}
				cameBackFromBarcodeView = true;
			}
			else if (query.Any((KeyValuePair<string, object> x) => x.Key == "ScannerInfo"))
			{
				showScanInfo = true;
				cameBackFromBarcodeView = true;
			}
			else if (query.Any((KeyValuePair<string, object> x) => x.Key == "ScannerClosed"))
			{
				cameBackFromBarcodeView = true;
			}
		}
		base.ApplyQueryAttributes(query);
	}
}
