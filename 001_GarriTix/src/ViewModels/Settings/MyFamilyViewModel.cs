/*
 * Drives a family settings screen that shows a partner or pending invite, the children, a
 * pregnancy entry and a family cover image, all read from the member details held by
 * memberService. OnAppearingAsync fills the partner section every time. On the first appearance it
 * also force-reloads member details, then sets the cover image and the children. Later appearances
 * rebuild the children only when a ReloadMemberDetailsMessage has set the reload flag. Changing
 * the image takes two steps: an action sheet takes or picks a photo and opens the crop page with a
 * message token, and the cropped bytes come back through the messenger handler registered in the
 * constructor, which uploads them as base64. CleanUp drops both messenger registrations.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Acr.UserDialogs;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Story;
using EvriLia.Maui;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Models;
using EvriLia.Maui.Services;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using ImageSource = Microsoft.Maui.Controls.ImageSource;

namespace GarriTix.ViewModels.Settings;

public class MyFamilyViewModel : BaseViewModel
{
	private string _partnerImageSource = "";

	private bool _isPartnerDetailsAvailable;
	private bool _addPartnerDetailsAvailable;
	private string _partnerLine1 = "";

	private string _partnerLine2 = "";

	private double _imageWidth;
	private ImageSource? _familyImageSource;
	private bool _isFamilyImageAvailable;
	private bool _childrenExist;
	private bool _pregnancyExist;
	private bool _isSender;
	private bool _hasInvite;
	/// <summary>
	/// Holds the photo last taken or picked. It is assigned inside the main-thread callback and
	/// read after that call completes, so a null value stops the flow before the crop page.
	/// </summary>
	private FileResult? _mediaFile;
	private FamilyInviteDetails? _familyInviteDetails;
	/// <summary>
	/// The first in-app notification of invite or request type, captured by ShowPartnerInfo for a
	/// received invite. Accept and Deny hand it to NotificationsViewModel and skip that call while
	/// it is null.
	/// </summary>
	private NotificationModel? _notificationFamilyInvite;

	private ObservableCollection<Children> _children = [];
	/// <summary>
	/// The child entry whose birth date equals the pregnancy due date, or an empty Children when
	/// there is none, so bindings never see null.
	/// </summary>
	private Children _pregnancy = new();

	private readonly IClubAppSettings clubAppSettings;
	private readonly IClubAppMembers clubAppMembers;
	private readonly IInAppNotificationService inAppNotificationService;
	private readonly IMemberService memberService;
	private readonly IMediaHelperService mediaHelperService;

	public MyFamilyViewModel(IClubAppSettings clubAppSettings,
		IClubAppMembers clubAppMembers,
		IInAppNotificationService inAppNotificationService,
		IMemberService memberService,
		IMediaHelperService mediaHelperService,
		IDialogService dialogService,
		IAnalyticsService analyticsService,
		IInternetConnectionHelper internetConnectionHelper,
		ILogService logService,
		IPlatformFunctions platformFunctions) :
		base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
	{
		// Set here so the view shows loading until the first OnAppearingAsync clears it.
		IsLoading = true;
		ShowNavbarBackButton = true;
		this.clubAppSettings = clubAppSettings;
		this.clubAppMembers = clubAppMembers;
		this.inAppNotificationService = inAppNotificationService;

		this.memberService = memberService;
		this.mediaHelperService = mediaHelperService;
		// The flag is consumed only by OnAppearingAsync, so a message that arrives while the page
		// is hidden rebuilds the children list on the next appearance rather than at once.
		WeakReferenceMessenger.Default.Register<ReloadMemberDetailsMessage>(this, (_, _) => { ReloadNeededOnAppearing = true; });

		// Registered under the FamilyPictureMessage token, which both crop models pass as
		// CompletionMessageToken, so only crops started from this page reach this handler. A null
		// byte array ends it; otherwise the upload result decides whether the like-or-review
		// prompt follows.
		WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(this, ImageCropMessageType.FamilyPictureMessage.ToString(), async (_, m) =>
		{
			var bitMap = m.Value.ByteArray != null;

			if (bitMap)
			{
				bitMap = await UpdateBitMap(m.Value.ByteArray);
			}

			if (bitMap)
			{
				await memberService.AskForLikeOrReview();
			}
		});
	}

	public override void CleanUp()
	{
		// Uses the same token string as the registration in the constructor; a different string
		// would leave the token registration in place.
		WeakReferenceMessenger.Default.Unregister<TmPhotoCropResultMessage, string>(this, ImageCropMessageType.FamilyPictureMessage.ToString());
		WeakReferenceMessenger.Default.Unregister<ReloadMemberDetailsMessage>(this);
		base.CleanUp();
	}

	/// <summary>
	/// Each getter builds a new Command on every read; the commands hold no state of their own.
	/// </summary>
	public ICommand TakePhotoCommand => new Command(async () => await InitTakePhotoCommand());
	public ICommand PartnerMenuCommand => new Command(async () => await ShowPartnerMenu());
	public ICommand InvitePartnerCommand => new Command(async () => await GoToAsync("AddPartnerView"));
	public ICommand AddChildCommand => new Command(async () => await GoToAsync("ChildView"));
	/// <summary>
	/// Passes whatever object the binding supplies as the command parameter to ChildView under the
	/// "Children" key.
	/// </summary>
	public ICommand EditChildCommand => new Command(async e => await EditChild(e));
	public ICommand AddPregnancyCommand => new Command(async () => await GoToAsync("PregnancyView"));
	/// <summary>
	/// Opens PregnancyView with the current pregnancy entry under the same "Children" key ChildView
	/// uses, whereas AddPregnancyCommand opens it with no parameter.
	/// </summary>
	public ICommand EditPregnancyCommand => new Command(async () => await ChildIsBornAsync());
	public ICommand AcceptInviteCommand => new Command(async () => await AcceptInviteAsync());
	public ICommand DenyInviteCommand => new Command(async () => await DenyInviteAsync());

	private async Task EditChild(object child)
	{
		var navigationParameter = new Dictionary<string, object> { { "Children", child } };
		await GoToAsync("ChildView", navigationParameter);
	}

	/// <summary>
	/// Delegates to NotificationsViewModel resolved from the service container, then re-runs
	/// ShowPartnerInfo, which first resets HasInvite to false.
	/// </summary>
	private async Task AcceptInviteAsync()
	{
		var notificationsViewModel = ServiceHelper.GetService<NotificationsViewModel>();

		if (_notificationFamilyInvite != null)
		{
			await notificationsViewModel.InitAccetptCommand(_notificationFamilyInvite);
		}
		ShowPartnerInfo();
	}

	private async Task DenyInviteAsync()
	{
		var notificationsViewModel = ServiceHelper.GetService<NotificationsViewModel>();

		if (_notificationFamilyInvite != null)
		{
			await notificationsViewModel.InitIgnoreCommand(_notificationFamilyInvite);
		}
		ShowPartnerInfo();
	}

	private async Task ChildIsBornAsync()
	{
		var navigationParameter = new Dictionary<string, object> { { "Children", _pregnancy } };
		await GoToAsync("PregnancyView", navigationParameter);
	}

	public string PartnerImageSource
	{
		get => _partnerImageSource;
		set => SetProperty(ref _partnerImageSource, value);
	}

	public bool IsPartnerDetailsAvailable
	{
		get => _isPartnerDetailsAvailable;
		set => SetProperty(ref _isPartnerDetailsAvailable, value);
	}

	public bool AddPartnerDetailsAvailable
	{
		get => _addPartnerDetailsAvailable;
		set => SetProperty(ref _addPartnerDetailsAvailable, value);
	}

	public string PartnerLine1
	{
		get => _partnerLine1;
		set => SetProperty(ref _partnerLine1, value);
	}

	public string PartnerLine2
	{
		get => _partnerLine2;
		set => SetProperty(ref _partnerLine2, value);
	}

	public double ImageWidth
	{
		get => _imageWidth;
		set => SetProperty(ref _imageWidth, value);
	}

	public ImageSource? FamilyImageSource
	{
		get => _familyImageSource;
		set => SetProperty(ref _familyImageSource, value);
	}

	public bool IsFamilyImageAvailable
	{
		get => _isFamilyImageAvailable;
		set => SetProperty(ref _isFamilyImageAvailable, value);
	}

	public bool ChildrenExist
	{
		get => _childrenExist;
		set => SetProperty(ref _childrenExist, value);
	}
	public bool PregnancyExist
	{
		get => _pregnancyExist;
		set => SetProperty(ref _pregnancyExist, value);
	}
	bool IsSender
	{
		get => _isSender;
		set => SetProperty(ref _isSender, value);
	}

	public bool HasInvite
	{
		get => _hasInvite;
		set => SetProperty(ref _hasInvite, value);
	}

	public ObservableCollection<Children> Children
	{
		get => _children;
		set => SetProperty(ref _children, value);
	}

	public Children Pregnancy
	{
		get => _pregnancy;
		private set => SetProperty(ref _pregnancy, value);
	}

	/// <summary>
	/// Read from the current member details on every get; the null-forgiving operator assumes
	/// FamilyDetails is present.
	/// </summary>
	public string FamilyName => memberService.GetUserDetails().FamilyDetails!.FamilyName;

	/// <summary>
	/// Encodes the cropped bytes to base64 and returns SetFamilyBackground's result, which the
	/// constructor handler uses to gate the review prompt.
	/// </summary>
	private async Task<bool> UpdateBitMap(byte[] ba)
	{
		try
		{
			var imageBase64String = Convert.ToBase64String(ba);
			return await SetFamilyBackground(imageBase64String);
		}
		catch (Exception ex)
		{
			LogService.ConsoleWriteLineDebug(ex.Message);
			return true;
		}
	}

	private async Task InitTakePhotoCommand()
	{
		var takePicture = AppResources.Take_New_Picture;
		var chooseFromLibrary = AppResources.Choose_From_Library;

		string? destructive = null;
		var imageSource = FamilyImageSource?.ToString();
		// The remove option appears only when the current image source's string form contains
		// "?404="; otherwise destructive stays null and the sheet shows no destructive button.
		if (imageSource != null && imageSource.Contains("?404="))
		{
			destructive = AppResources.Remove_Image;
		}

		var button = await DialogService.ShowActionSheetAsync(AppResources.GarriTix, AppResources.Cancel,
			destructive, takePicture, chooseFromLibrary);

		// The chosen button is matched by its text against each label; Cancel matches none and the
		// method just ends.
		if (button.Equals(takePicture))
		{
			await TakePhoto();
		}
		else if (button.Equals(chooseFromLibrary))
		{
			await PickPhoto();
		}
		else if (button.Equals(destructive))
		{
			var answer = await DialogService.ConfirmAsync("", AppResources.Delete_Bkg_Image, AppResources.Yes, AppResources.Cancel);
			if (answer)
			{
				// Member details are force-reloaded after the delete, and the image source is
				// reset only when the reloaded details still carry a FamilyImageUrl.
				var deleteBgResult = await clubAppSettings.DeleteFamilyBackground();
				await memberService.ReloadMemberDetails(true);
				await ShowResult(deleteBgResult);

				if (!string.IsNullOrEmpty(memberService.GetUserDetails().FamilyDetails?.FamilyImageUrl))
				{
					SetFamilyImageSource();
				}
				AnalyticsService.LogEvent("FamilyRemoveConverImage");
			}
		}

		await Task.FromResult(true);
	}

	private async Task TakePhoto()
	{
		// Take picture
		await MainThread.InvokeOnMainThreadAsync(async () => { _mediaFile = await mediaHelperService.TakePhoto(DialogService); });

		if (_mediaFile == null)
		{
			return;
		}

		// Crop settings are compression 80, the landscape crop ratio and a longest side capped by
		// the family-picture limit; the token routes the cropped result back to the constructor
		// handler.
		var photoCropModel = new PhotoCropModel
		{
			Media = _mediaFile,
			Compression = 80,
			AspectRatio = MediaHelperService.LandscapeXxCropRatio,
			FilterQuality = SkiaSharp.SKSamplingOptions.Default,
			MaxHeightOrWith = mediaHelperService.MaxImageWidthOrHeight(ImageToScaleType.FamilyPicture),
			CompletionMessageToken = ImageCropMessageType.FamilyPictureMessage.ToString(),
		};

		var navigationParameter = new Dictionary<string, object> { { "PhotoCropModel", photoCropModel } };
		await GoToAsync("PhotoCroppingView", navigationParameter);

		// The event name is chosen by IsFamilyImageAvailable, and the source parameter records the
		// camera path.
		AnalyticsService.LogEvent(IsFamilyImageAvailable ? "FamilyUpdateConverImage" : "FamilyAddConverImage", "ImageSourceType", "TakePhoto");
	}

	private async Task PickPhoto()
	{
		await MainThread.InvokeOnMainThreadAsync(async () => { _mediaFile = await mediaHelperService.PickPhoto(DialogService); });
		if (_mediaFile is null)
		{
			return;
		}

		var photoCropModel = new PhotoCropModel
		{
			Media = _mediaFile,
			Compression = 80,
			AspectRatio = MediaHelperService.LandscapeXxCropRatio,
			CompletionMessageToken = ImageCropMessageType.FamilyPictureMessage.ToString(),
			FilterQuality = SkiaSharp.SKSamplingOptions.Default,
			MaxHeightOrWith = mediaHelperService.MaxImageWidthOrHeight(ImageToScaleType.FamilyPicture)
		};

		var navigationParameter = new Dictionary<string, object> { { "PhotoCropModel", photoCropModel } };
		await Shell.Current.GoToAsync("PhotoCroppingView", navigationParameter);

		AnalyticsService.LogEvent(IsFamilyImageAvailable ? "FamilyUpdateConverImage" : "FamilyAddConverImage", "ImageSourceType", "FromLibary");
	}

	/// <summary>
	/// Shows the new image from base64 before uploading, so it is visible during the save. On
	/// success, the returned family details replace the cached ones when present. On failure it
	/// clears FamilyImageSource instead of restoring the previous image, shows the server error and
	/// returns false. The progress dialog is disposed when the method exits.
	/// </summary>
	private async Task<bool> SetFamilyBackground(string base64ImageString)
	{
		IsLoading = true;

		using var _ = (ProgressDialog)DialogService.GetProgress(AppResources.Saving);
		SetFamilyImageSourceFromBase64(base64ImageString);

		var result = await clubAppSettings.SetFamilyBackground(base64ImageString);

		if (result.WasSuccessful)
		{
			if (result.Model != null)
				memberService.GetUserDetails().FamilyDetails = result.Model;

			IsLoading = false;
			return true;
		}

		FamilyImageSource = null;
		IsLoading = false;
		await DialogService.ShowAlertAsync((result.ErrorMessage), null, AppResources.Ok);
		return false;
	}

	private async Task ShowResult(Result<GenericResponse> result)
	{
		if (result.WasSuccessful)
		{
			await DialogService.ShowAlertAsync(AppResources.Successfully_Deleted_Family_Bg, null, AppResources.Ok);
		}
	}

	/// <summary>
	/// Checks three cases in order. A linked co-parent shows the partner's first name and photo.
	/// Otherwise the first pending invite is used: InviteType 1 or 2 counts as sent by this member
	/// and shows the recipient's email, and any other type looks for an invite or request
	/// notification to offer accept and deny. With neither, the add-partner prompt shows. Example:
	/// an invite with InviteType 3 and no matching notification leaves both partner lines at their
	/// earlier values and HasInvite false.
	/// </summary>
	private void ShowPartnerInfo()
	{
		HasInvite = false;
		if (memberService.GetUserDetails().CoParentDetails != null)
		{
			var partnerDetails = memberService.GetUserDetails().CoParentDetails;
			AddPartnerDetailsAvailable = false;
			IsPartnerDetailsAvailable = true;
			if (partnerDetails != null)
			{
				PartnerLine1 = partnerDetails.Firstname;
				PartnerImageSource = partnerDetails.ProfileImageUrl;
			}
			PartnerLine2 = AppResources.Partner;
			IsSender = true;
		}
		else if (memberService.GetUserDetails().FamilyInviteDetails.Count > 0)
		{
			_familyInviteDetails = memberService.GetUserDetails().FamilyInviteDetails[0];
			AddPartnerDetailsAvailable = false;
			IsPartnerDetailsAvailable = true;
			IsSender = _familyInviteDetails.InviteType == 1 || _familyInviteDetails.InviteType == 2;

			if (IsSender)
			{
				PartnerLine2 = _familyInviteDetails.ToEmail;
				PartnerLine1 = AppResources.Partner_Request_Sent;
				PartnerImageSource = "";
			}
			else
			{
				if (inAppNotificationService.Notifications.Count > 0)
				{
					// Any and FirstOrDefault use the same predicate, so once Any passes the
					// captured notification is the first matching one.
					if (inAppNotificationService.Notifications.Any(x => x.NotificationType == NotificationType.FamilyInvite || x.NotificationType == NotificationType.FamilyRequest))
					{
						HasInvite = true;
						_notificationFamilyInvite = inAppNotificationService.Notifications.FirstOrDefault(x => x.NotificationType == NotificationType.FamilyInvite || x.NotificationType == NotificationType.FamilyRequest);
						if (_notificationFamilyInvite != null)
						{
							PartnerLine2 = _notificationFamilyInvite.Title;
							PartnerLine1 = AppResources.Join_The_Family;
							PartnerImageSource = _notificationFamilyInvite.ImageSource;
						}
					}
				}

			}
		}
		else
		{
			AddPartnerDetailsAvailable = true;
			IsPartnerDetailsAvailable = false;
			PartnerImageSource = "";
		}
	}


	/// <summary>
	/// Acts only while the partner section is shown. Here invites are checked before the co-parent,
	/// the reverse of ShowPartnerInfo's order. The edit label becomes the sheet title and the
	/// remove or separate label the one extra button.
	/// </summary>
	private async Task ShowPartnerMenu()
	{
		if (IsPartnerDetailsAvailable)
		{
			string edit = string.Empty, option = string.Empty;

			if (memberService.GetUserDetails().FamilyInviteDetails.Count > 0)
			{
				edit = AppResources.Edit_Invite;
				option = AppResources.Remove_Invite;
			}
			else if (memberService.GetUserDetails().CoParentDetails != null)
			{
				edit = AppResources.Edit_Partner;
				option = AppResources.Separate_Accounts;
			}

			var button = await DialogService.ShowActionSheetAsync(edit, AppResources.Cancel, option);
			if (button.Equals(AppResources.Separate_Accounts))
			{
				await GoToAsync("SeparateAccountsView");
			}
			else if (button.Equals(AppResources.Remove_Invite))
			{
				IsLoading = true;
				using (var _ = (ProgressDialog)DialogService.GetProgress(AppResources.Saving))
				{
					// Cancels the first pending invite by its Id and InviteType. The cached user
					// details are replaced only on a successful result with a model, but the
					// partner section is refreshed in every case.
					var result = await clubAppMembers.CancelInvite(memberService.GetUserDetails().FamilyInviteDetails[0].Id, memberService.GetUserDetails().FamilyInviteDetails[0].InviteType);
					if (result != null && result.WasSuccessful && result.Model != null)
					{
						memberService.SetUserDetails(result.Model);
					}
					ShowPartnerInfo();
					IsLoading = false;
				}
			}
		}

		await Task.FromResult(true);
	}

	/// <summary>
	/// Splits the member's children by comparing BirthDate with PregnancyDueDate. The first match
	/// becomes the pregnancy, and the non-Hidden rest form the list. Example: children born on
	/// dates A and B with due date B give the list [A] and the pregnancy B. The Hidden filter
	/// applies only to the list.
	/// </summary>
	private void LoadChilds()
	{
		var bd = memberService.GetUserDetails().Children.Where(x => x.BirthDate != memberService.GetUserDetails().PregnancyDueDate && !x.Hidden).ToList();

		if (bd.Any())
		{
			Children = new ObservableCollection<Children>(bd);
			ChildrenExist = true;
		}
		else
		{
			Children = [];
			ChildrenExist = false;
		}

		var bdPregnancy = memberService.GetUserDetails().Children.FirstOrDefault(x => x.BirthDate == memberService.GetUserDetails().PregnancyDueDate);

		if (bdPregnancy != null)
		{
			Pregnancy = new Children();
			Pregnancy = bdPregnancy;
			PregnancyExist = true;
		}
		else
		{
			Pregnancy = new Children();

			PregnancyExist = false;
		}
	}

	public override async Task OnAppearingAsync()
	{
		// Converts pixel width to device-independent units, e.g. 1080 px at density 2.75 gives
		// about 392.7.
		ImageWidth = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density; ;
		using var _ = (ProgressDialog)DialogService.GetProgress("");
		IsLoading = true;

		// Runs before the reload below, so on the first appearance the partner section uses the
		// details cached before that reload.
		ShowPartnerInfo();

		if (FirstTimeAppearing)
		{
			// Forcing refresh data here to make sure the data is up-to-date
			// even if the used has connectivity issues.
			await memberService.ReloadMemberDetails(true);

			if (!string.IsNullOrEmpty(memberService.GetUserDetails().FamilyDetails!.FamilyImageUrl))
			{
				SetFamilyImageSource();
			}
			LoadChilds();
		}
		else if (ReloadNeededOnAppearing)
		{
			ReloadNeededOnAppearing = false;
			LoadChilds();
		}

		IsLoading = false;
		await base.OnAppearingAsync();
	}

	/// <summary>
	/// Values starting with "http", which includes "https", load from the network; any other
	/// non-empty value is treated as a file name in the private media folder. An empty string
	/// matches neither branch and leaves the source unchanged.
	/// </summary>
	private void SetFamilyImageSource()
	{

		var imageString = memberService.GetUserDetails().FamilyDetails!.FamilyImageUrl;

		if (imageString.StartsWith("http"))
		{
			FamilyImageSource = ImageSource.FromUri(new Uri(imageString));
		}
		else if (!string.IsNullOrEmpty(imageString))
		{
			var path = Path.Combine(BramezoGlobals.PrivMediaFolder(), imageString);
			FamilyImageSource = ImageSource.FromFile(path);
		}
	}

	/// <summary>
	/// The MemoryStream is created once and returned by the factory each time it is invoked.
	/// Malformed base64 throws FormatException, which is logged, and the previous image stays.
	/// </summary>
	private void SetFamilyImageSourceFromBase64(string? data)
	{
		if (string.IsNullOrEmpty(data))
		{
			return;
		}

		try
		{
			var bytes = Convert.FromBase64String(data);
			var stream = new MemoryStream(bytes);
			var imageSource = ImageSource.FromStream(() => stream);
			FamilyImageSource = imageSource;
		}
		catch (Exception ex)
		{
			LogService.ConsoleWriteLineDebug(ex.Message);
		}
	}

	/// <summary>
	/// Overridden with an empty body, so the base implementation does not run when the page
	/// disappears.
	/// </summary>
	public override void OnDisappearing() { }
}
