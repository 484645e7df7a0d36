/*
 * Lets the signed-in member view and edit their contact details on a settings page. The
 * constructor builds the country picker list from the user's country setting and attaches
 * validation rules to the field wrappers. When the page appears, the member's stored details are
 * loaded into the bindable fields, reloading them first if none are held, and the matching country
 * is selected. ValidateInput checks first name, surname and email, publishes their messages in
 * Errors and sets EnableSaveButton, which the save command requires. Saving sends every field to
 * the club settings service, reports a failure in an alert, starts a separate email update when
 * the address changed, then reloads the member details and navigates back.
 */
using GarriTix.Models.Local;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Controls;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace GarriTix.ViewModels.Settings
{
    public class ContactDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Supplies the user's country, which decides which entries the country picker gets.
        /// </summary>
        private readonly ISettingsService settingsService;
        /// <summary>
        /// Sends both the contact details update and the separate email change request.
        /// </summary>
        private readonly IClubAppSettings clubAppSettings;
        /// <summary>
        /// Holds the member details that are read on load and compared against when saving.
        /// </summary>
        private readonly IMemberService memberService;
        ValidatableObject<string> _firstName;
        ValidatableObject<string> _surName;
        ValidatableObject<string> _email;
        /// <summary>
        /// Unlike the other fields, the c/o address is a plain string with no validation rules
        /// attached.
        /// </summary>
        string _coAddress = "";
        ValidatableObject<string> _address;
        ValidatableObject<string> _postalCode;
        ValidatableObject<string> _cellPhone;
        ValidatableObject<string> _city;
        List<string> _errors = new List<string>();
        /// <summary>
        /// Set to true only in the Denmark branch of the constructor, the only case with more than
        /// one country to choose from.
        /// </summary>
        bool _countryIsEnabled;
        /// <summary>
        /// Written only by ValidateInput; UpdateContactDetails does nothing while it is false.
        /// </summary>
        bool _enableSaveButton;
        ObservableCollection<Country> _pickerItems;
        /// <summary>
        /// Stays null when the member's stored country code is not among PickerItems, and is then
        /// saved as a null country code.
        /// </summary>
        Country _SelectedPickerItem;
        string _pickerTitle = "";

        public ContactDetailsViewModel(ISettingsService settingsService, IClubAppSettings clubAppSettings, IMemberService memberService,
            IDialogService dialogService, IAnalyticsService analyticsService, IInternetConnectionHelper internetConnectionHelper, ILogService logService,
            IPlatformFunctions platformFunctions) : base(
            dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            ShowNavbarBackButton = true;
            this.clubAppSettings = clubAppSettings;
            this.settingsService = settingsService;
            this.memberService = memberService;
            // The wrappers must exist before AddValidations runs, since the rules are added to
            // these particular instances; an object assigned later through a property setter keeps
            // only whatever rules it already has.
            _email = new ValidatableObject<string>();
            _address = new ValidatableObject<string>();
            _postalCode = new ValidatableObject<string>();
            _city = new ValidatableObject<string>();
            _cellPhone = new ValidatableObject<string>();
            _firstName = new ValidatableObject<string>();
            _surName = new ValidatableObject<string>();
            PickerTitle = "";
            _pickerItems = new ObservableCollection<Country>();
            // Denmark gets three entries and an enabled picker, Sweden, Norway and Finland get one
            // entry each, and any other country leaves the list empty so no stored code can match.
            if (this.settingsService.UserCountry == CountryEnum.Sweden)
            {
                PickerItems.Add(new Country() { IsoCode = "se", Name = "Sverige" });
            }
            else if (this.settingsService.UserCountry == CountryEnum.Denmark)
            {
                PickerItems.Add(new Country() { IsoCode = "dk", Name = "Danmark" });
                PickerItems.Add(new Country() { IsoCode = "fo", Name = "Færøerne" });
                PickerItems.Add(new Country() { IsoCode = "gl", Name = "Grønland" });
                CountryIsEnabled = true;
            }
            else if (this.settingsService.UserCountry == CountryEnum.Norway)
            {
                PickerItems.Add(new Country() { IsoCode = "no", Name = "Norway" });
            }
            else if (this.settingsService.UserCountry == CountryEnum.Finland)
            {
                PickerItems.Add(new Country() { IsoCode = "fi", Name = "Suomi" });
            }
            AddValidations();
        }

        /// <summary>
        /// GetUserData is awaited first, so base.OnAppearing runs only after the fields have been
        /// filled.
        /// </summary>
        public override async void OnAppearing()
        {
            await GetUserData();
            base.OnAppearing();
        }

        /// <summary>
        /// A new Command is created on each read; its parameter is expected to be the picker
        /// control itself.
        /// </summary>
        public ICommand DropDownTapped
        {
            get
            {
                return new Command(async (e) =>
                {
                    await ShowLandPicker(e);
                });
            }
        }

        /// <summary>
        /// Slå upp länder i Alert Dialogen
        /// </summary>
        private async Task ShowLandPicker(object e)
        {
            // A null parameter, or a tap while details are still loading, is ignored; otherwise
            // the parameter is cast to TmPicker and focused.
            if (e == null)
                return;
            if (IsLoading)
                return;
            ((TmPicker)e).Focus();
            // Returns an already completed task, so the method never actually waits on anything.
            await Task.FromResult(true);
        }

        /// <summary>
        /// Runs UpdateContactDetails, which returns at once unless the last validation enabled
        /// saving.
        /// </summary>
        public ICommand UpdateContactDetailsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await UpdateContactDetails();
                });
            }
        }

        public ICommand SelectIndexChangeCommand
        {
            get
            {
                return new Command(async (e) =>
                {
                    await OnPickerIndexChange();
                });
            }
        }

        public ValidatableObject<string> FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }

        public ValidatableObject<string> SurName
        {
            get => _surName;
            set => SetProperty(ref _surName, value);
        }

        public ValidatableObject<string> Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string CoAddress
        {
            get => _coAddress;
            set => SetProperty(ref _coAddress, value);
        }

        public ValidatableObject<string> Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public ValidatableObject<string> PostalCode
        {
            get => _postalCode;
            set => SetProperty(ref _postalCode, value);
        }

        /// <summary>
        /// These titles are read from the translation resources each time they are read.
        /// </summary>
        public string TitleCellPhone { get => Resources.Translations.AppResources.Cell_Phone_Optional; }
        public string TitleAddress { get => Resources.Translations.AppResources.Address_Optional; }
        public string TitlePostalcode { get => Resources.Translations.AppResources.Postal_Code_Optional; }
        public string TitleCity { get => Resources.Translations.AppResources.City_Optional; }

        public ValidatableObject<string> CellPhone
        {
            get => _cellPhone;
            set => SetProperty(ref _cellPhone, value);
        }

        public ValidatableObject<string> City
        {
            get => _city;
            set => SetProperty(ref _city, value);
        }

        /// <summary>
        /// ValidateInput clears the current list and then replaces it with a new instance, raising
        /// a change notification.
        /// </summary>
        public List<string> Errors
        {
            get => _errors;
            set => SetProperty(ref _errors, value);
        }

        public bool CountryIsEnabled
        {
            get => _countryIsEnabled;
            set => SetProperty(ref _countryIsEnabled, value);
        }

        public bool EnableSaveButton
        {
            get => _enableSaveButton;
            set => SetProperty(ref _enableSaveButton, value);
        }

        public ObservableCollection<Country> PickerItems
        {
            get => _pickerItems;
            set => SetProperty(ref _pickerItems, value);
        }

        public Country SelectedPickerItem
        {
            get => _SelectedPickerItem;
            set => SetProperty(ref _SelectedPickerItem, value);
        }

        public string PickerTitle
        {
            get => _pickerTitle;
            set => SetProperty(ref _pickerTitle, value);
        }

        /// <summary>
        /// Only first name, surname and email decide the result. For example, first name "Anna", an
        /// empty surname and a valid email make the surname's Validate return false, so Errors
        /// holds the surname message and EnableSaveButton and the return value are both false.
        /// </summary>
        public override bool ValidateInput()
        {
            Errors.Clear();
            List<string> errors = new List<string>();
            // The Validate result decides the save button, while the wrapper's Errors collection
            // supplies the messages shown.
            var firstnameValidate = _firstName.Validate();
            if (_firstName.Errors.Count > 0)
            {
                errors.AddRange(_firstName.Errors);
            }
            var surnameValidate = _surName.Validate();
            if (_surName.Errors.Count > 0)
            {
                errors.AddRange(_surName.Errors);
            }
            var emailValidate = _email.Validate();
            if (_email.Errors.Count > 0)
            {
                errors.AddRange(_email.Errors);
            }
            Errors = errors;
            if (surnameValidate && firstnameValidate && emailValidate)
                EnableSaveButton = true;
            else
                EnableSaveButton = false;
            if (_firstName.Value != null &&
               _surName.Value != null &&
               _email.Value != null &&
               _address.Value != null &&
               _postalCode.Value != null &&
               _city.Value != null &&
               _firstName.Value.Length > 0 &&
               _surName.Value.Length > 0 &&
               _email.Value.Length > 0 &&
               _address.Value.Length > 0 &&
               _postalCode.Value.Length > 0 &&
               _city.Value.Length > 0)
            {
                Errors = errors;
            }
            return EnableSaveButton;
        }

        /// <summary>
        /// Address, postal code, city and cell phone also get rules, but ValidateInput never
        /// validates them, so they do not block saving.
        /// </summary>
        private void AddValidations()
        {
            _firstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Resources.Translations.AppResources.Please_Enter_A_First_Name });
            _surName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Resources.Translations.AppResources.Please_Enter_A_Last_Name });
            _email.Validations.Add(new EmailValidator<string> { ValidationMessage = Resources.Translations.AppResources.Please_Enter_A_Valid_Email });
            _address.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Resources.Translations.AppResources.Please_Enter_A_Address });
            _postalCode.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Resources.Translations.AppResources.Please_Enter_A_Postal_Code });
            _city.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Resources.Translations.AppResources.Please_Enter_A_City });
            _cellPhone.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = Resources.Translations.AppResources.Please_Enter_A_Cell_Phone });
        }

        private async Task OnPickerIndexChange()
        {
             await Task.FromResult<bool>(true);
        }

        /// <summary>
        /// Hämta kontaktuppgifter
        /// </summary>
        private async Task GetUserData()
        {
            // While this is true, ShowLandPicker ignores taps on the country picker.
            IsLoading = true;
            // Om inte kontaktuppgifter finns in lagrade i minnet länge vi ber om att läsa in dem på nytt.
            if(memberService.GetUserDetails() == null)
            {
                await memberService.ReloadMemberDetails(true);
            }
            // Values go into the existing wrappers' Value, so the validation rules stay attached.
            FirstName.Value = memberService.GetUserDetails().Firstname;
            SurName.Value = memberService.GetUserDetails().Lastname;
            Email.Value = memberService.GetUserDetails().Email;
            // Address fields come from the nested AddressForm of the member details.
            CoAddress = memberService.GetUserDetails().AddressForm.CoAddress;
            CellPhone.Value = memberService.GetUserDetails().AddressForm.CellPhone;
            PostalCode.Value = memberService.GetUserDetails().AddressForm.PostalCode;
            City.Value = memberService.GetUserDetails().AddressForm.City;
            Address.Value = memberService.GetUserDetails().AddressForm.StreetAddress1;
            // The member's stored country code is looked up among the picker items built for the
            // user's country; when it is not among them, no country is selected.
            SelectedPickerItem = PickerItems.FirstOrDefault(x => x.IsoCode == memberService.GetUserDetails().CountryIsoCode);
            // Raises a change notification for PickerTitle so bound views read it again after the
            // selection has been set.
            OnPropertyChanged(nameof(PickerTitle));
            IsLoading = false;
        }

        /// <summary>
        /// Spara ändringar
        /// </summary>
        private async Task UpdateContactDetails()
        {
            try
            {
                // Nothing is saved or shown unless the most recent ValidateInput call succeeded.
                if (EnableSaveButton)
                {
                    // The progress dialog is disposed when the using block ends, including on the
                    // early return after a failed update.
                    using (var dialog = (Acr.UserDialogs.ProgressDialog)DialogService.GetProgress(Resources.Translations.AppResources.Saving))
                    {
                        // Null field values are sent as empty strings, the c/o address is sent as
                        // it is, and the country code is null when no country is selected.
                        var contactDetails = new ContactDetails
                        {
                            Firstname = FirstName.Value ?? "",
                            Lastname = SurName.Value ?? "",
                            Email = Email.Value ?? "",
                            CoAddress = CoAddress,
                            StreetAddress1 = Address.Value ?? "",
                            PostalCode = PostalCode.Value ?? "",
                            City = City.Value ?? "",
                            CellPhone = CellPhone.Value ?? "",
                            CountryIsoCode = SelectedPickerItem?.IsoCode
                        };
                        var updateContactDetailsResult = await clubAppSettings.UpdateContactDetails(contactDetails);
                        // On failure the server's message is shown and the page stays open,
                        // without reloading the cached details.
                        if (!updateContactDetailsResult.WasSuccessful)
                        {
                            await DialogService.ShowAlertAsync(updateContactDetailsResult.ErrorMessage, string.Empty, Resources.Translations.AppResources.Ok);
                            return;
                        }
                        if (!string.Equals(Email.Value, memberService.GetUserDetails().Email, StringComparison.OrdinalIgnoreCase))
                            await UpdateEmailValue();
                        // Uppdatera kontaktuppgifter i minnet
                        await memberService.ReloadMemberDetails(true);
                        // Navigation back happens only after the cached member details have been
                        // reloaded.
                        await GoBack();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the save flow is logged with a label identifying this method,
                // and no alert is shown.
                var properties = new Dictionary<string, object>();
                properties.Add("Info", "Error in ContactDetailsViewModel UpdateContactDetails");
                LogService.ReportError(ex, properties);
            }
        }

        private async Task<bool> UpdateEmailValue()
        {
            // With no email entered, no request is sent.
            if (Email.Value == null)
                return false;
            // The new address and the cached old address are both passed to the email update
            // request.
            var emailResult = await clubAppSettings.UpdateEmailDetails(Email.Value, memberService.GetUserDetails().Email);
            // On success the message, followed by the details after a blank line when there are
            // any, is shown with the status as the alert title.
            if (emailResult != null && emailResult.WasSuccessful == true && emailResult.Model != null)
            {
                var message = emailResult.Model.Message;
                if (!string.IsNullOrEmpty(emailResult.Model.Details))
                {
                    message += "\n\n" + emailResult.Model.Details;
                }
                await DialogService.ShowAlertAsync(message, emailResult.Model.Status, Resources.Translations.AppResources.Ok);
                return false;
            }
            else
            {
                // Otherwise the error message is shown as the alert title with an empty body; the
                // caller does not use the returned value.
                await DialogService.ShowAlertAsync(string.Empty, emailResult.ErrorMessage, Resources.Translations.AppResources.Ok);
                return false;
            }
        }
    }
}
