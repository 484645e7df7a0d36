/*
 * Backs the add and edit pregnancy screen. It holds a due date, an optional skin tone and an
 * optional profile image, revalidates the date whenever one of these properties is set, and saves
 * through the club app services. Without query data it stays in add mode with tomorrow as the
 * date, and ApplyQueryAttributes switches to edit mode when a Children object is passed in. Other
 * pages send results back through WeakReferenceMessenger: a calculated date, a chosen skin tone,
 * and cropped photo bytes tagged with the ChildPictureMessage token that TakePhoto and PickPhoto
 * give to the crop page. GoBack compares the date with its starting value and offers to save
 * through AddPregnancy before leaving.
 */
using CommunityToolkit.Mvvm.Messaging;
using EvriLia.Shared.Services.Interfaces;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.ApplicationModel;
using System.Windows.Input;
using EvriLia.Maui.Models;
using SkiaSharp;
using EvriLia.Maui.Messages;
using EvriLia.Shared.Helpers;
using Acr.UserDialogs;

namespace GarriTix.ViewModels.Settings;

public class PregnancyViewModel : EvriLia.Shared.ViewModels.BaseViewModel
{
    #region Services
    private readonly IClubAppMembers clubAppMembers;
    private readonly ISettingsService settingsService;
    private readonly IClubAppSettings clubAppSettings;
    private readonly IMemberService memberService;
    private readonly IMediaHelperService mediaHelperService;
    #endregion

    #region Members

    /// <summary>
    /// Result of the last camera or library pick; it is read only to test for cancellation and to
    /// build the PhotoCropModel.
    /// </summary>
    FileResult mediaFile;
    /// <summary>
    /// Cropped image bytes. AddPregnancy sends them as Base64, and UpdateBitMap clears
    /// ProfileImageSource when they arrive.
    /// </summary>
    byte[] _profileImageByteArray;
    bool _showConvertPregnancy;
    /// <summary>
    /// The child being edited, replaced in ApplyQueryAttributes; in add mode it stays an empty
    /// instance, so ChildDuplicate and RemovePregnancy read its default values.
    /// </summary>
    private Children child = new Children();
    private string _firstError = "";
    bool _isEditOptionsVisible;
    string _profileImageSource;
    /// <summary>
    /// Due date captured at construction; GoBack in add mode compares its date part with ChildDate
    /// to detect unsaved changes.
    /// </summary>
    public DateTime _date;
    DateTime _childDate;
    string _pageTitle = "";
    SkinTone? _selectedSkinTone;
    bool _showSelectSkinTone;
    #endregion

    #region Constructor
    public PregnancyViewModel(
        IClubAppMembers clubAppMembers,
        IClubAppSettings clubAppSettings,
        ISettingsService settingsService,
        IMemberService memberService,
        IMediaHelperService mediaHelperService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions)
    : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        IsLoading = true;
        IsLoading = true;
        ShowNavbarBackButton = true;
        // Tomorrow lies inside the window ValidateInput accepts, so a fresh page starts valid; the
        // ChildDate setter runs that validation straight away.
        ChildDate = DateTime.Now.AddDays(1);
        // Only the Kind label changes to Unspecified and the clock value stays local; AddPregnancy
        // later relabels it Utc without converting it.
        ChildDate = DateTime.SpecifyKind(ChildDate, DateTimeKind.Unspecified);
        _date = ChildDate;

        this.settingsService = settingsService;
        this.clubAppMembers = clubAppMembers;
        this.clubAppSettings = clubAppSettings;
        this.memberService = memberService;
        this.mediaHelperService = mediaHelperService;

        // The ChildDate setter revalidates before IsValid is read, so the toast shows either the
        // confirmation or the range error for the new date.
        WeakReferenceMessenger.Default.Register<CalculatedDateMessage>(this, (r, m) =>
                {
                    this.ChildDate = m.Value;
                    string message = this.IsValid == true ? AppResources.Your_Estimated_Due_Date_Is_Now_Added_This_Date_Can_Be_Changed_At_Anytime : this.FirstError;

                    this.DialogService.ShowToast(message, 3);
                });
        // SelectSkinToneTitle and SelectSkinToneImage are computed and have no backing fields, so
        // their change notifications must be raised by hand after the tone changes.
        WeakReferenceMessenger.Default.Register<SkinToneSelectedMessage>(this, (r, m) =>
        {
            SelectedSkinTone = m.Value;
            OnPropertyChanged(nameof(this.SelectSkinToneTitle));
            OnPropertyChanged(nameof(this.SelectSkinToneImage));
        });
        // Listens only under the ChildPictureMessage token, the same string TakePhoto and
        // PickPhoto put into CompletionMessageToken, so crop results sent under other tokens do
        // not reach this handler.
        WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(this, ImageCropMessageType.ChildPictureMessage.ToString(), (r, m) =>
        {
            // A crop result without bytes leaves the current image unchanged.
            if (m.Value.ByteArray != null)
            {
                UpdateBitMap(m.Value.ByteArray);
            }
        });

        IsEditOptionsVisible = false;
        PageTitle = AppResources.Add_Pregnancy;
        ProfileImageSource = "";
        IsLoading = false;
    }
    #endregion

    /// <summary>
    /// The crop handler must be unregistered with the same token string it was registered under.
    /// </summary>
    public override void CleanUp()
    {
        WeakReferenceMessenger.Default.Unregister<TmPhotoCropResultMessage, string>(this, ImageCropMessageType.ChildPictureMessage.ToString());
        WeakReferenceMessenger.Default.Unregister<CalculatedDateMessage>(this);
        WeakReferenceMessenger.Default.Unregister<SkinToneSelectedMessage>(this);
        base.CleanUp();
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // With an empty query the add-mode defaults set in the constructor stay in place.
        if (query.Count > 0)
        {
            var selectedChild = query[nameof(Children)] as Children;
            // A null value, or one that is not a Children object, gives add mode.
            if (selectedChild == null)
            {
                IsEditOptionsVisible = false;
                PageTitle = AppResources.Add_Pregnancy;
                ProfileImageSource = "";
                IsLoading = false;
                return;
            }

            // Edit mode: each of the following setters reruns ValidateInput against the loaded
            // birth date.
            IsEditOptionsVisible = true;
            child = selectedChild;
            ChildDate = child.BirthDate;
            // A child without a stored tone keeps whatever SelectedSkinTone already holds.
            if (child.SkinTone.HasValue)
            {
                SelectedSkinTone = child.SkinTone;
            }
            ProfileImageSource = child.ProfileImageUrl;
            PageTitle = child.ChildName;
            // Whether the convert option is shown depends on the member's details from
            // memberService, not on the fields of the passed child.
            if (memberService.GetUserDetails().HasPregnancyDateLessThanEightWeeksAway(memberService.GetUserDetails()))
            {
                ShowConvertPregnancy = true;
            }
            else
            {
                ShowConvertPregnancy = false;
            }
            IsLoading = false;
            // This overrides the result the setters just produced. AddPregnancy and the edit-mode
            // save prompt in GoBack stay inactive until a later change to ChildDate,
            // SelectedSkinTone or ProfileImageSource runs ValidateInput again.
            IsValid = false;
            base.ApplyQueryAttributes(query);
        }
    }

    #region ICommands

    /// <summary>
    /// Each getter access builds a new Command around the same method.
    /// </summary>
    public ICommand AddPregnancyCommand { get { return new Command(async () => await AddPregnancy()); } }

    public ICommand RemovePregnancyCommand { get { return new Command(async () => await RemovePregnancy()); } }

    public ICommand TakePhotoCommand { get { return new Command<object>(async (e) => await InitTakePhoto()); } }

    public ICommand HelpCalculateDueDateCommand { get { return new Command(async () => await HelpCalculateDueDate()); } }

    public ICommand MyChildIsBornCommand { get { return new Command(async () => await MyChildIsBornAsync()); } }

    public ICommand SelectSkinToneCommand { get { return new Command(async () => await SelectSkinToneAsync()); } }

    #endregion

    #region Properties

    public byte[]? ProfileImageByteArray
    {
        get { return _profileImageByteArray; }
        set { SetProperty(ref _profileImageByteArray, value, nameof(ProfileImageByteArray)); }
    }

    public bool ShowConvertPregnancy
    {
        get { return _showConvertPregnancy; }
        set { SetProperty(ref _showConvertPregnancy, value, nameof(ShowConvertPregnancy)); }
    }

    public string FirstError
    {
        get { return _firstError; }
        set { SetProperty(ref _firstError, value, nameof(FirstError)); }
    }

    public string ProfileImageSource
    {
        get { return _profileImageSource; }
        set
        {
            SetProperty(ref _profileImageSource, value, nameof(ProfileImageSource));
            this.ValidateInput();
        }
    }

    public DateTime ChildDate
    {
        get { return _childDate; }
        set
        {
            SetProperty(ref _childDate, value, nameof(ChildDate));
            this.ValidateInput();
        }
    }

    public SkinTone? SelectedSkinTone
    {
        get { return _selectedSkinTone; }
        set { SetProperty(ref _selectedSkinTone, value, nameof(SelectedSkinTone)); this.ValidateInput(); }
    }

    public bool IsEditOptionsVisible
    {
        get { return _isEditOptionsVisible; }
        set { SetProperty(ref _isEditOptionsVisible, value, nameof(IsEditOptionsVisible)); }
    }

    public string PageTitle
    {
        get { return _pageTitle; }
        set { SetProperty(ref _pageTitle, value, nameof(PageTitle)); }
    }

    public bool ShowSelectSkinTone
    {
        get { return _showSelectSkinTone; }
        set { SetProperty(ref _showSelectSkinTone, value, nameof(ShowSelectSkinTone)); }
    }

    public string SelectSkinToneTitle
    {
        get
        {
            var title = AppResources.Select_Skin_Tone;
            // Default and Light share the light title, and a null tone keeps the select prompt.
            if (this.SelectedSkinTone != null)
            {
                switch(this.SelectedSkinTone)
                {
                    case SkinTone.Default:
                    case SkinTone.Light:
                        title = AppResources.Light_Skin_Tone;
                        break;
                    case SkinTone.Medium:
                        title = AppResources.Medium_Skin_Tone;
                        break;
                    case SkinTone.Dark:
                        title = AppResources.Dark_Skin_Tone;
                        break;
                    case SkinTone.BlackWhite:
                        title = AppResources.Black_White_Skin_Tone;
                        break;
                }
            }
            return title;
        }
    }

    public string SelectSkinToneImage
    {
        get
        {
            // These strings are embedded resource names, not URLs; null, Default and Light all map
            // to the light image.
            var imageUrl = "GarriTix.Resources.EmbeddedImages.light_fetus.jpg";
            if (this.SelectedSkinTone != null)
            {
                switch(this.SelectedSkinTone)
                {
                    case SkinTone.Default:
                    case SkinTone.Light:
                        imageUrl = "GarriTix.Resources.EmbeddedImages.light_fetus.jpg";
                        break;
                    case SkinTone.Medium:
                        imageUrl = "GarriTix.Resources.EmbeddedImages.brown_fetus.jpg";
                        break;
                    case SkinTone.Dark:
                        imageUrl = "GarriTix.Resources.EmbeddedImages.dark_fetus.jpg";
                        break;
                    case SkinTone.BlackWhite:
                        imageUrl = "GarriTix.Resources.EmbeddedImages.black_white_fetus.jpg";
                        break;
                }
            }
            return imageUrl;
        }
    }

    #endregion

    #region ICommand async methods

    private async Task MyChildIsBornAsync()
    {
        // Goes one level up to ChildView with a copy that keeps the ids and image URL but has an
        // empty name and the current time as birth date, so the stored pregnancy object is not
        // changed.
        var child = ChildDuplicate();
        await this.GoToAsync($"../{nameof(Views.Settings.ChildView)}", new Dictionary<string, object>
        {
            { nameof(Children), child }
        });
    }

    private async Task SelectSkinToneAsync()
    {
        // The copy carries the stored child's tone, not SelectedSkinTone, so a tone picked but not
        // yet saved is not passed on; the empty-string entry is sent as an extra query parameter.
        var child = ChildDuplicate(true);
        await this.GoToAsync(nameof(Views.Settings.SelectSkinToneView), new Dictionary<string, object>
        {
            { nameof(Children), child },
            { "SkinToneSelectedMessage", ""}
        });
    }
    /// Child profile image should not change if we go from the settings > child view, 
    /// so we duplicate the child profile image here and modify it and then send it back to child view.
    private Children ChildDuplicate(bool isPregnancy = false)
    {
        // Only the ids and image URL are copied; when isPregnancy is false, BirthDate is the
        // current time and SkinTone keeps its default.
        var childDuplicate = new Children();
        childDuplicate.ChildId = child.ChildId;
        childDuplicate.FamilyMemberProfileId = child.FamilyMemberProfileId;
        childDuplicate.ProfileImageUrl = child.ProfileImageUrl;
        childDuplicate.ChildName = string.Empty;
        childDuplicate.BirthDate = DateTime.Now;
        if (isPregnancy)
        {
            childDuplicate.BirthDate = child.BirthDate;
            childDuplicate.SkinTone = child.SkinTone;
        }

        return childDuplicate;
    }

    private async Task InitTakePhoto()
    {
        string takePicture = AppResources.Take_Picture;
        string chooseFromLibrary = AppResources.Choose_From_Library;
        string title = AppResources.Change_Profile_Picture;

        // The first button is an empty string, and any result other than the two labelled choices,
        // cancel included, does nothing.
        var action = await DialogService.ShowActionSheetAsync(title, AppResources.Cancel, null, new[] { "", takePicture, chooseFromLibrary });

        if (action.Equals(takePicture))
        {
            await this.TakePhoto();
        }
        else if (action.Equals(chooseFromLibrary))
        {
            await this.PickPhoto();
        }

        await Task.FromResult(true);
    }

    private async Task TakePhoto()
    {
        // Only the exact empty string counts as no image. UpdateBitMap sets the source to null
        // after a crop, so later captures log the update event.
        if (ProfileImageSource == "")
        {
            this.AnalyticsService.LogEvent("YourProfilePregnancyAddProfileImage", "ImageSourceType", "TakePhoto");
        }
        else
        {
            this.AnalyticsService.LogEvent("YourProfilePregnancyUpdateProfileImage", "ImageSourceType", "TakePhoto");
        }

        // The camera runs on the main thread and its result goes into the field; null means
        // nothing was captured.
        await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                this.mediaFile = await this.mediaHelperService.TakePhoto(DialogService);
            });

        if (this.mediaFile == null)
        {
            return;
        }

        // Compression 80 and the avatar size limit go to the crop page, and the token sends the
        // cropped bytes back to the handler registered in the constructor.
        var photoCropModel = new PhotoCropModel
        {
            Media = this.mediaFile,
            Compression = 80,
            MaxHeightOrWith = mediaHelperService.MaxImageWidthOrHeight(ImageToScaleType.Avatar),
            CompletionMessageToken = ImageCropMessageType.ChildPictureMessage.ToString(),
            FilterQuality = SKSamplingOptions.Default
        };

        // Navigation returns before cropping finishes; the bytes arrive later through the
        // messenger.
        await this.GoToAsync(nameof(EvriLia.Maui.Views.PhotoCroppingView),
           new Dictionary<string, object> {
                { nameof(PhotoCropModel), photoCropModel }
            });
    }

    private bool UpdateBitMap(byte[] ba)
    {
        try
        {
            // Clearing the URL first leaves the new bytes as the only image, and the
            // ProfileImageSource setter also reruns ValidateInput.
            ProfileImageSource = null;
            ProfileImageByteArray = ba;

            return true;
        }
        catch (Exception ex)
        {
            LogService.ConsoleWriteLineDebug(ex.Message);
            return false;
        }
    }

    private async Task PickPhoto()
    {
        // The field is copied to a local, overwritten inside the main-thread lambda and then
        // stored back, so the field ends up holding this pick's result, null included.
        var mediaFile = this.mediaFile;

        if (ProfileImageSource == "")
        {
            this.AnalyticsService.LogEvent("YourProfilePregnancyAddProfileImage", "ImageSourceType", "FromLibary");
        }
        else
        {
            this.AnalyticsService.LogEvent("YourProfilePregnancyUpdateProfileImage", "ImageSourceType", "FromLibary");
        }

        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            mediaFile = await this.mediaHelperService.PickPhoto(DialogService);
        });

        this.mediaFile = mediaFile;

        if (this.mediaFile == null)
        {
            return;
        }

        // Same crop settings and token as in TakePhoto.
        var photoCropModel = new PhotoCropModel
        {
            Media = this.mediaFile,
            Compression = 80,
            MaxHeightOrWith = mediaHelperService.MaxImageWidthOrHeight(ImageToScaleType.Avatar),
            FilterQuality = SKSamplingOptions.Default,
            CompletionMessageToken = ImageCropMessageType.ChildPictureMessage.ToString()
        };

        await this.GoToAsync(nameof(EvriLia.Maui.Views.PhotoCroppingView),
           new Dictionary<string, object> {
                { nameof(PhotoCropModel), photoCropModel }
            });

    }


    #endregion

    /// <summary>
    /// Validates the due date: it must lie between one month before and ten months after today.
    /// </summary>
    public override bool ValidateInput()
    {
        // Compares full date-times with the current moment, and the lower bound is 30 days rather
        // than a calendar month. Example: a date 45 days ahead passes, while one 40 days back or
        // eleven months ahead fails and sets the localized range error.
        if (_childDate < DateTime.Now.AddDays(-30) || _childDate > DateTime.Now.AddMonths(10))
        {
            IsValid = false;
            FirstError = AppResources.The_Date_Must_Be_Between_One_Month_Earlier_And_Ten_Months_From_The_Date_Of_Today;
        }
        else
        {
            IsValid = true;
            FirstError = string.Empty;
        }

        return IsValid;
    }

    #region ICommand methods

    private async Task AddPregnancy()
    {
        // Does nothing unless there is internet access and the last validation passed.
        if (this.InternetConnectionHelper.InternetAccess(this.DialogService, true) && this.IsValid)
        {
            var image = string.Empty;
            var deleteImage = false;
            // Only freshly cropped bytes are uploaded; an existing image URL is not resent, so
            // image stays empty.
            if (_profileImageByteArray != null)
            {
                image = Convert.ToBase64String(_profileImageByteArray);
            }
            // deleteImage is true only when there is neither a URL nor new bytes, and only the
            // edit path uses it.
            if (string.IsNullOrEmpty(ProfileImageSource) && _profileImageByteArray == null)
            {
                deleteImage = true;
            }
            // The using block disposes the progress dialog on every exit, including the early
            // return after a failed verification.
            using (var progress = (ProgressDialog)this.DialogService.GetProgress(AppResources.Saving))
            {
                var success = false;
                var errorMessage = string.Empty;
                if (IsEditOptionsVisible)
                {
                    // SpecifyKind relabels the local value as Utc without converting it, and the
                    // stored name is resent unchanged.
                    var response = await clubAppSettings.UpdateFamilyProfile(child.FamilyMemberProfileId, child.ChildName, DateTime.SpecifyKind(_childDate, DateTimeKind.Utc), image, true, deleteImage, SelectedSkinTone);
                    success = response.WasSuccessful;
                    errorMessage = response.ErrorMessage;
                }
                else
                {
                    var addChildRequestList = new List<AddChildRequest>();
                    addChildRequestList.Add(new AddChildRequest { BirthDate = DateTime.SpecifyKind(_childDate, DateTimeKind.Utc), IsPregnancy = true, SkinTone = SelectedSkinTone });
                    // The request is verified without the image; the Base64 image is attached to
                    // the same request only after verification succeeds.
                    var verifyResult = await clubAppMembers.VerifyChildren(addChildRequestList);
                    if (!verifyResult.WasSuccessful)
                    {
                        await DialogService.ShowAlertAsync(verifyResult.ErrorMessage, null, AppResources.Ok);
                        return;
                    }
                    addChildRequestList[0].Image = image;
                    var response = await clubAppMembers.AddChildren(addChildRequestList);
                    success = response.WasSuccessful;
                    errorMessage = response.ErrorMessage;
                }
                if (success)
                {
                    // Member details are reloaded before the toast, so the family name in it comes
                    // from the reloaded data.
                    await memberService.ReloadMemberDetails(true);
                    if (IsEditOptionsVisible)
                    {
                        this.AnalyticsService.LogEvent("YourProfileUpdatePregnancy");
                    }
                    else
                    {
                        this.AnalyticsService.LogEvent("YourProfileAddPregnancy");
                        var message = string.Format(AppResources.Your_Pregnancy_Has_Been_Added_To_The_Family_Name, memberService.GetUserDetails().FamilyDetails.FamilyName);
                        this.DialogService.ShowToast(message, 3);
                    }
                    // base.GoBack bypasses this class's override, which would otherwise compare
                    // the dates and prompt again.
                    await base.GoBack();
                }
                else
                {
                    // On failure the page stays open and shows the server's message.
                    await DialogService.ShowAlertAsync(errorMessage, AppResources.Add_Pregnancy, AppResources.Ok);
                }
            }
        }

        await Task.FromResult(true);
    }

    private async Task RemovePregnancy()
    {
        // Marks the stored child itself rather than a copy and passes it to the event page.
        child.EventAction = Children.EventActionEnum.RemovePregnancy;
        await this.GoToAsync(nameof(Views.Settings.ChildProfileEventView), new Dictionary<string, object>
        {
            { nameof(Children), child }
        });
    }

    private async Task HelpCalculateDueDate()
    {
        await this.GoToAsync(nameof(Views.Settings.CalculateDueDateView));
    }

    /// <summary>
    /// Both modes offer to save before leaving. Save runs AddPregnancy, which goes back only on
    /// success, so a failed or skipped save leaves the user on the page.
    /// </summary>
    public override async Task GoBack()
    {
        if (IsEditOptionsVisible)
        {
            // Edit mode compares full date-times with the loaded birth date and prompts only while
            // the new date is valid.
            if (ChildDate != child.BirthDate && IsValid)
            {
                var alert = await DialogService.ConfirmAsync(AppResources.The_Information_You_Changed_Or_Added_May_Be_Lost_If_You_Do_Not_Save, AppResources.Do_You_Want_To_Save, AppResources.Save, AppResources.Cancel);
                if (alert)
                {
                    await AddPregnancy();
                }
                else
                {
                    await base.GoBack();
                }
            }
            else
            {
                await base.GoBack();
            }
        }
        else
        {
            // Add mode compares only date parts with the value from construction and prompts even
            // when the date is invalid; in that case AddPregnancy does nothing and the page stays
            // open.
            if (_date.Date != ChildDate.Date)
            {
                var alert = await DialogService.ConfirmAsync(AppResources.The_Information_You_Changed_Or_Added_May_Be_Lost_If_You_Do_Not_Save, AppResources.Do_You_Want_To_Save, AppResources.Save, AppResources.Cancel);
                if (alert)
                {
                    await AddPregnancy();
                }
                else
                {
                    await base.GoBack();
                }
            }
            else
            {
                await base.GoBack();
            }
        }
    }

    #endregion
}
