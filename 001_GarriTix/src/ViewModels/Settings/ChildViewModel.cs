/*
 * Edits an existing child profile or adds a new child, depending on whether navigation supplies a
 * "Children" entry. With one, ApplyQueryAttributes loads the child and turns on edit mode
 * (IsEditOptionsVisible); without one, OnAppearing sets up an empty add form on the first
 * appearance. The name, birth date and image setters re-run ValidateInput. AddChildCommand either
 * verifies and adds a new child through IClubAppMembers or updates the existing one through
 * IClubAppSettings, then reloads member details and navigates back. A new picture goes to the
 * cropping page and returns as bytes through a WeakReferenceMessenger message, which the
 * constructor registers and CleanUp unregisters.
 */
#region

using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using static GarriTix.Services.ApiService.Models.Children;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Models;
using EvriLia.Maui.ViewModels;
using EvriLia.Maui.Views;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

#endregion

namespace GarriTix.ViewModels.Settings;

public class ChildViewModel : BaseViewModel
{
    private readonly IClubAppMembers clubAppMembers;
    private readonly IClubAppSettings clubAppSettings;
    private readonly IMemberService memberService;
    private readonly ISettingsService settingsService;
    private readonly IMediaHelperService mediaHelperService;

    /// <summary>
    /// Last file returned by the camera or picker; null when nothing was taken, which stops the
    /// crop step.
    /// </summary>
    private FileResult? mediaFile;

    /// <summary>
    /// Null in add mode; set from the query in edit mode and then used for its id, its original
    /// birth date and the remove flow.
    /// </summary>
    private Children? child;

    /// <summary>
    /// Birth date at construction time, the baseline BackAsync compares against in add mode to
    /// decide whether to ask about unsaved changes.
    /// </summary>
    private readonly DateTime _date;
    private string _name = "";
    private DateTime _childDate;
    private DateTime _childDateMax;
    /// <summary>
    /// Cropped image bytes from the message handler; when present they are sent base64-encoded on
    /// save.
    /// </summary>
    private byte[] _profileImageByteArray;
    private string _profileImageSource;
    private bool _isEditOptionsVisible;
    private string _pageTitle = "";
    private string _inActivateProfile = "";
    private string _removeProfile = "";
    private bool _isChildActive;
    private bool _isChildInActive;
    private double _normalImageOpacity;
    private string _toolbarItemText = "";
    
    public ChildViewModel(IClubAppMembers clubAppMembers
        , IClubAppSettings clubAppSettings
        , ISettingsService settingsService
        , IMemberService memberService
        , IMediaHelperService mediaHelperService
        , IDialogService dialogService
        , IAnalyticsService analyticsService
        , IInternetConnectionHelper internetConnectionHelper
        , ILogService logService
        , IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
          
        ShowNavbarBackButton = true;
          
        // Loading stays on until ApplyQueryAttributes or the add-mode branch of OnAppearing clears
        // it.
        IsLoading = true;

        // Setting ChildDate runs ValidateInput, which here sees an empty name and leaves IsValid
        // false.
        ChildDate = DateTime.Now;
        _date = ChildDate;

        this.clubAppMembers = clubAppMembers;
        this.clubAppSettings = clubAppSettings;
        this.memberService = memberService;
        this.settingsService = settingsService;
        this.mediaHelperService = mediaHelperService;

        NormalImageOpacity = 1;

        // Handles crop results tagged with the ChildPictureMessage token, the same token TakePhoto
        // and PickPhoto put in the PhotoCropModel; a result without bytes is ignored.
        WeakReferenceMessenger.Default.Register<TmPhotoCropResultMessage, string>(this
            , ImageCropMessageType.ChildPictureMessage.ToString()
            , (r, m) =>
            {
                if (m.Value.ByteArray != null) 
                    UpdateBitMap(m.Value.ByteArray);
            });
    }

    #region Commands

    public override void CleanUp()
    {
        // Unregisters with the same token so the messenger stops delivering crop results to this
        // instance.
        WeakReferenceMessenger.Default.Unregister<TmPhotoCropResultMessage, string>(this
            , ImageCropMessageType.ChildPictureMessage.ToString());

        base.CleanUp();
    }
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count > 0)
        {
            IsLoading = true;

            // A non-empty query must contain "Children", otherwise the indexer throws
            // KeyNotFoundException.
            child = (Children)query["Children"];
                
            RemoveProfile = AppResources.Remove + " " + AppResources.Profile;
            // A hidden child is shown as inactive: the button reads Activate instead of Inactivate
            // and the toolbar text becomes empty.
            IsChildActive = !child.Hidden;
            IsEditOptionsVisible = true;
            IsChildInActive = !IsChildActive;
            // Edit mode lowers the image opacity from the constructor's 1 to 0.6.
            NormalImageOpacity = 0.6;

            var inActivateText = IsChildActive ? AppResources.Inactivate : AppResources.Activate;
            InActivateProfile = inActivateText + " " + AppResources.Profile;

            ToolbarItemText = IsChildActive ? AppResources.Save : string.Empty;

            // Each of these setters runs ValidateInput, and IsValid is then forced back to false
            // below, so a freshly loaded profile starts invalid until a validated field changes.
            ProfileImageSource = child.ProfileImageUrl;
            Name = child.ChildName;

            ChildDate = child.BirthDate;

            // A child whose birth date equals the member's pregnancy due date gets the add-child
            // title instead of the change-profile title.
            if (child.BirthDate == memberService.GetUserDetails().PregnancyDueDate)
                PageTitle = AppResources.Add_Child;
            else
                PageTitle = AppResources.Change + " " + AppResources.Profile;

            IsValid = false;
            IsLoading = false;

            base.ApplyQueryAttributes(query);
        }
    }
    public ICommand AddChildCommand => new Command(async _ => await InitAddChild());
    public ICommand RemoveProfileCommand => new Command(async () => await InitRemoveProfile());
    public ICommand TakePhotoCommand => new Command(async () => await InitTakePhotoAsync());
    /// <summary>
    /// Overrides back navigation so BackAsync can offer to save first.
    /// </summary>
    public override ICommand NavBackCommand => new Command(async () => await BackAsync());

    #endregion

    #region Getters and Setters

    public DateTime ChildDate
    {
        get => _childDate;
        set
        {
            SetProperty(ref _childDate, value);
            ValidateInput();
        }
    }
    public DateTime ChildDateMax
    {
        get => _childDateMax;
        set => SetProperty(ref _childDateMax, value);
    }
    public string Name
    {
        get => _name;
        set
        {
            SetProperty(ref _name, value);
            ValidateInput();
        }
    }
    public byte[] ProfileImageByteArray
    {
        get => _profileImageByteArray;
        set => SetProperty(ref _profileImageByteArray, value);
    }
    public string ProfileImageSource
    {
        get => _profileImageSource;
        set
        {
            SetProperty(ref _profileImageSource, value);
            ValidateInput();
        }
    }
    public bool IsEditOptionsVisible
    {
        get => _isEditOptionsVisible;
        set => SetProperty(ref _isEditOptionsVisible, value);
    }
    public string PageTitle
    {
        get => _pageTitle;
        set => SetProperty(ref _pageTitle, value);
    }
    public string InActivateProfile
    {
        get => _inActivateProfile;
        set => SetProperty(ref _inActivateProfile, value);
    }
    public string RemoveProfile
    {
        get => _removeProfile;
        set => SetProperty(ref _removeProfile, value);
    }
    public bool IsChildActive
    {
        get => _isChildActive;
        set => SetProperty(ref _isChildActive, value);
    }
    public bool IsChildInActive
    {
        get => _isChildInActive;
        set => SetProperty(ref _isChildInActive, value);
    }
    public string ToolbarItemText
    {
        get => _toolbarItemText;
        set => SetProperty(ref _toolbarItemText, value);
    }
    public double NormalImageOpacity
    {
        get => _normalImageOpacity;
        set => SetProperty(ref _normalImageOpacity, value);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Valid only when the birth date is strictly before the current moment and the name is
    /// non-empty; for example, "Ana" with yesterday's date passes, while an empty name or a date at
    /// or after now fails.
    /// </summary>
    public override bool ValidateInput()
    {
        if (_childDate < DateTime.Now && !string.IsNullOrEmpty(_name)) 
            IsValid = true;
        else
            IsValid = false;
        return IsValid;
    }
    private async Task InitAddChild()
    {
        // media stays empty unless cropped bytes exist.
        var media = string.Empty;
        var removeProfileImage = false;
        if (_profileImageByteArray != null) 
            media = Convert.ToBase64String(_profileImageByteArray);
        // True only when there is neither an image URL nor new bytes; UpdateBitMap clears the URL
        // but sets the bytes, so a freshly cropped image leaves it false. Only the update path
        // uses it.
        if (string.IsNullOrEmpty(ProfileImageSource) && _profileImageByteArray == null)
            removeProfileImage = true;
        // Adding a child
        if (!IsEditOptionsVisible && ValidateInput())
        {
            using (var dlg = DialogService.GetProgress(AppResources.Saving))
            {
                var childList = new List<AddChildRequest>();
                    
                childList.Add(new AddChildRequest()
                {
                    ChildName = Name,
                    BirthDate = DateTime.SpecifyKind(_childDate, DateTimeKind.Utc),
                    IsPregnancy = false
                });

                // The child is verified as a one-item list before anything is added; on failure
                // the server's message is shown and nothing is saved.
                var verify = await clubAppMembers.VerifyChildren(childList);
                if (!verify.WasSuccessful)
                {
                    await DialogService.ShowAlertAsync(verify.ErrorMessage, null, AppResources.Ok);
                    return;
                }
                    
                // The image is attached only after verification passes, so the verify call carries
                // no image data.
                childList[0].Image = media;
                childList[0].BirthDate = DateTime.SpecifyKind(_childDate, DateTimeKind.Utc);
                // Writing back through the property stores the UTC-kind value and re-runs
                // ValidateInput.
                ChildDate = childList[0].BirthDate;
                    
                var result = await clubAppMembers.AddChildren(childList);
                    
                if (result.WasSuccessful)
                {
                    await memberService.ReloadMemberDetails(true);
                        
                    AnalyticsService.LogEvent("YourProfileAddChild");
                    // Navigates back before the toast, whose text uses the family name from the
                    // member details just reloaded.
                    await GoBack();

                    DialogService.ShowToast(string.Format(AppResources.Child_Name_Has_Been_Added_To_The_Family_Family_Name, Name, memberService.GetUserDetails().FamilyDetails.FamilyName));
                }
                else
                    await DialogService.ShowAlertAsync(result.ErrorMessage, AppResources.Add_Child, AppResources.Ok);
            }
                
            // With valid input, add mode always returns here, whether the server call succeeded or
            // not.
            return;
        }

        // Reached in edit mode, or in add mode with invalid input, and these checks name the
        // failing rule. The update that follows runs only in edit mode, where child is non-null
        // because IsEditOptionsVisible is set true only in ApplyQueryAttributes after child is
        // assigned.
        if (string.IsNullOrEmpty(_name))
        {
            await DialogService.ShowAlertAsync(AppResources.Please_Add_Name_For_Child, AppResources.Name_Missing, AppResources.Ok);
            return;
        }

        // A date exactly equal to now passes this check but fails ValidateInput, so neither an
        // alert nor a save happens.
        if (_childDate > DateTime.Now)
        {
            await DialogService.ShowAlertAsync(AppResources.Please_Change_Date_Of_Birth, AppResources.Date_Error, AppResources.Ok);
            return;
        }

        // Updating a child
        if (IsEditOptionsVisible && ValidateInput()) await UpdateChildProfile(child.FamilyMemberProfileId, media, removeProfileImage);

        await Task.FromResult(true);
    }
    private async Task UpdateChildProfile(int familyMemberProfileId, string media, bool isRemoveImage = false)
    {
        using (var dlg = DialogService.GetProgress(AppResources.Saving))
        {
            // Name, UTC-kind birth date, optional base64 image and the remove-image flag are sent
            // together; isPregnancy is always false from this page.
            var result = await clubAppSettings.UpdateFamilyProfile(
                            familyMemberProfileId,
                            Name,
                            DateTime.SpecifyKind(_childDate, DateTimeKind.Utc),
                            media,
                            isPregnancy: false,
                            removeProfileImage: isRemoveImage);

            if (result.WasSuccessful)
            {
                AnalyticsService.LogEvent("YourProfileUpdateChild");

                await memberService.ReloadMemberDetails(true);
                await GoBack();
            }
            else
                await DialogService.ShowAlertAsync(result.ErrorMessage, AppResources.Change, AppResources.Ok);
        }
    }
    private async Task InitRemoveProfile()
    {

        // Marks the shared child object for removal; ChildProfileEventViewModel reads EventAction
        // from it to choose its texts and action.
        child.EventAction = EventActionEnum.Remove;

        var param = new Dictionary<string, object>
        {
            {"Children", child}
        };

        await GoToAsync("ChildProfileEventView", param);
    }
    private async Task InitTakePhotoAsync()
    {
        var takePicture = AppResources.Take_Picture;
        var chooseFromLibrary = AppResources.Choose_From_Library;
        var title = AppResources.Change_Profile_Picture;

        // Returns the chosen button text, which is compared with the two localized labels; any
        // other choice, such as cancel, does nothing.
        var action = await DialogService.ShowActionSheetAsync(title, AppResources.Cancel, null, "", takePicture, chooseFromLibrary);

        if (action.Equals(takePicture))
            await TakePhoto();
        else if (action.Equals(chooseFromLibrary)) await PickPhoto();

        await Task.FromResult(true);
    }
    private async Task TakePhoto()
    {
        // An empty ProfileImageSource is logged as adding an image; any other value, including the
        // null left by UpdateBitMap, is logged as an update.
        if (ProfileImageSource == "")
            AnalyticsService.LogEvent("YourProfileChildAddProfileImage", "ImageSourceType", "TakePhoto");
        else
            AnalyticsService.LogEvent("YourProfileChildUpdateProfileImage", "ImageSourceType", "TakePhoto");

        // The camera call runs on the main thread, and mediaFile is assigned inside the lambda.
        await MainThread.InvokeOnMainThreadAsync(async () 
            => mediaFile = await mediaHelperService.TakePhoto(DialogService));


        if (mediaFile == null) return;
        
            // Compression 80 and the avatar size limit go to the cropper, and the token routes the
            // result back to this view model's message handler.
            var photoCropModel = new PhotoCropModel
            {
                Media = mediaFile,
                Compression = 80,
                CompletionMessageToken = ImageCropMessageType.ChildPictureMessage.ToString(),
                FilterQuality = SkiaSharp.SKSamplingOptions.Default,
                MaxHeightOrWith = mediaHelperService.MaxImageWidthOrHeight(
                    ImageToScaleType.Avatar)
            };

            // The camera path resolves the cropping page from the service container and pushes it
            // modally, handing it the model directly; the library path navigates by route instead.
            var pageCrop = (PhotoCroppingView)ServiceHelper.GetService<PhotoCroppingView>();
            ((PhotoCroppingViewModel)pageCrop.BindingContext).ApplyQueryAttributes(
                new Dictionary<string, object> { { "PhotoCropModel", photoCropModel } });

            await PushModal(pageCrop);
    }
    private bool UpdateBitMap(byte[] ba)
    {
        try
        {
            // Clearing the URL first means ProfileImageSource no longer points at the previous
            // image; this setter also re-runs ValidateInput.
            ProfileImageSource = null;
            ProfileImageByteArray = ba;
            return true;
        }
        catch (Exception ex)
        {
            // Failures are only written to the debug console and reported through the return
            // value, which the message handler does not read.
            LogService.ConsoleWriteLineDebug(ex.Message);
            return false;
        }
    }
    private async Task PickPhoto()
    {
        if (ProfileImageSource == "")
            AnalyticsService.LogEvent("YourProfileChildAddProfileImage", "ImageSourceType", "FromLibary");
        else
            AnalyticsService.LogEvent("YourProfileChildUpdateProfileImage", "ImageSourceType", "FromLibary");

        await MainThread.InvokeOnMainThreadAsync(async () => mediaFile = await mediaHelperService.PickPhoto(DialogService));

        if (mediaFile == null) return;
        
            var photoCropModel = new PhotoCropModel
            {
                Media = mediaFile,
                Compression = 80,
                CompletionMessageToken = ImageCropMessageType.ChildPictureMessage.ToString(),
                FilterQuality = SkiaSharp.SKSamplingOptions.Default,
                MaxHeightOrWith = mediaHelperService.MaxImageWidthOrHeight(ImageToScaleType.Avatar)
            };

            var param = new Dictionary<string, object> { { "PhotoCropModel", photoCropModel } };
            await GoToAsync(nameof(PhotoCroppingView), param);
    }

    public override void OnAppearing()
    {
        // Add-mode setup runs only on the first appearance and only when no child arrived from the
        // query; base.OnAppearing runs on every appearance.
        if (FirstTimeAppearing)
            if (child == null)
            {
                // ChildDateMax gets the current moment as an upper bound for the birth date.
                ChildDateMax = DateTime.Now;
                ChildDate = DateTime.Now;
                IsEditOptionsVisible = false;
                PageTitle = AppResources.Add_Child;
                ToolbarItemText = AppResources.Save;
                IsChildActive = true;
                IsChildInActive = false;
                IsLoading = false;
            }
        
            base.OnAppearing();
    }

    private async Task BackAsync()
    {
        // In edit mode a prompt appears only when the birth date differs from the loaded one and
        // the input is valid; a changed name or image alone goes straight back.
        if (IsEditOptionsVisible)
        {
            if (ChildDate != child.BirthDate)
            {
                if (IsValid)
                {
                    if (await DialogService.ConfirmAsync(
                            AppResources.The_Information_You_Changed_Or_Added_May_Be_Lost_If_You_Do_Not_Save,
                            AppResources.Do_You_Want_To_Save, AppResources.Save, AppResources.Cancel))
                    {
                        await InitAddChild();
                        return;
                    }
                }
            }
        }
        else
        {
            // In add mode the calendar date is compared with the construction-time baseline, so
            // picking any other day prompts even with an empty name; saving then stops at
            // InitAddChild's alerts and stays on the page.
            if (_date.Date != ChildDate.Date)
            {
                if (await DialogService.ConfirmAsync(
                        AppResources.The_Information_You_Changed_Or_Added_May_Be_Lost_If_You_Do_Not_Save,
                        AppResources.Do_You_Want_To_Save, AppResources.Save, AppResources.Cancel))
                {
                    await InitAddChild();
                    return;
                }
            }
        }

        // Reached when no prompt appeared or the user declined, in which case changes are
        // discarded.
        await GoBack();
    }

    #endregion
}
