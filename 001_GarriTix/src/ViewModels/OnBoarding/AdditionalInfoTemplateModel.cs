/*
 * Collects optional address details during onboarding and copies them into the
 * `AdditionalInfoRequest` held in `brivanoUser`. The constructor fills the country picker from the
 * `UserCountry` setting. It then selects the first entry, which runs `ValidateInput` once straight
 * away. `ValidateInput` sets `EnableMoveOn` and copies the trimmed address, c/o address, postal
 * code and city into the request. Some setters also write to the request at once: `CoAddress`
 * always, and `City` when the new object's value is non-null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Shared.Validations;
using EvriLia.Shared.ViewModels;
using EvriLia.Shared.Helpers;
using GarriTix.Services.ApiService.Models;
using GarriTix.Services;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Maui.Services;
using Microsoft.Maui.Controls;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using System.Collections.ObjectModel;

namespace GarriTix.ViewModels.OnBoarding;

public class AdditionalInfoTemplateModel : ObservableObject, ITemplateBaseTemplateModel
{
    /// <summary>
    /// Request object that receives the entered values. It is created in the constructor and read
    /// through this public field.
    /// </summary>
    public readonly AdditionalInfoRequest brivanoUser;
    /// <summary>
    /// Read once from the settings service in the constructor. It picks both the picker entries and
    /// the postal code placeholder.
    /// </summary>
    private readonly CountryEnum userCountry;
    public int TemplateType { get; set; }
    public string TemplateName { get; set; }

    public AdditionalInfoTemplateModel()
    {
        TemplateType = (int)OnboardingTemplateTypeEnum.AdditionalInfo;
        TemplateName = GetType().Name;
        brivanoUser = new AdditionalInfoRequest();
        // These objects must exist before the picker selection below, because that selection calls
        // `ValidateInput`, which reads their `Value` properties.
        _address = new ValidatableObject<string>();
        _postalCode = new ValidatableObject<string>();
        _city = new ValidatableObject<string>();
        // Stays false until `ValidateInput` first runs. The picker selection at the end of this
        // constructor runs it whenever the country is one of the four listed.
        EnableMoveOn = false;
        AddValidations();

        MainTitle = AppResources.Please_Complete_Your_Profile;
        SubTitle = AppResources.Add_Your_Contact_And_Address_Information_To_The_Garritix_And_More;

        userCountry = ServiceHelper.GetService<ISettingsService>().UserCountry;
        PickerTitle = "";
        PickerItems = [];
        // Sweden, Norway and Finland each get one entry. Denmark gets three entries and is the
        // only case that sets `CountryIsEnabled`.
        if (userCountry == CountryEnum.Sweden)
        {
            PickerItems.Add(new Country { IsoCode = "se", Name = "Sverige" });
        }
        else if (userCountry == CountryEnum.Denmark)
        {
            PickerItems.Add(new Country { IsoCode = "dk", Name = "Danmark" });
            PickerItems.Add(new Country { IsoCode = "fo", Name = "Færøerne" });
            PickerItems.Add(new Country { IsoCode = "gl", Name = "Grønland" });
            CountryIsEnabled = true;
        }
        else if (userCountry == CountryEnum.Norway)
        {
            PickerItems.Add(new Country { IsoCode = "no", Name = "Norway" });
        }
        else if (userCountry == CountryEnum.Finland)
        {
            PickerItems.Add(new Country { IsoCode = "fi", Name = "Suomi" });
        }

        // Keeps the default selection if the country is none of the four listed, since the list is then empty.
        if (PickerItems.Count > 0) SelectedPickerItem = PickerItems[0];
    }

    #region Properties

    private string _subTitle = "";
    public string SubTitle
    {
        get => _subTitle;
        set => SetProperty(ref _subTitle, value);
    }

    private string _mainTitle = "";
    public string MainTitle
    {
        get => _mainTitle;
        set => SetProperty(ref _mainTitle, value);
    }

    public string AddressTitle => AppResources.Address_Optional;

    public string PostalCodeTitle => AppResources.Postal_Code_Optional;

    public string CityTitle => AppResources.City_Optional;

    private string _coAddress = "";
    public string CoAddress
    {
        get => _coAddress;
        set
        {
            SetProperty(ref _coAddress, value);
            brivanoUser.CoAddress = value;
        }
    }

    private ValidatableObject<string> _address;
    public ValidatableObject<string> Address
    {
        get => _address;
        set => SetProperty(ref _address, value);
    }

    private ValidatableObject<string> _postalCode;
    public ValidatableObject<string> PostalCode
    {
        get => _postalCode;
        set
        {
            // Trims the incoming object's `Value` in place before storing it. For example, " 12345
            // " is stored as "12345".
            if (value.Value != null) value.Value = value.Value.Trim();
            SetProperty(ref _postalCode, value);
        }
    }

    private bool _countryIsEnabled;
    public bool CountryIsEnabled
    {
        get => _countryIsEnabled;
        set => SetProperty(ref _countryIsEnabled, value);
    }

    private ObservableCollection<Country> _pickerItems = [];
    public ObservableCollection<Country> PickerItems
    {
        get => _pickerItems;
        set => SetProperty(ref _pickerItems, value);
    }

    private Country _selectedPickerItem = new();
    public Country SelectedPickerItem
    {
        get => _selectedPickerItem;
        set
        {
            SetProperty(ref _selectedPickerItem, value);
            // Every selection change re-runs `ValidateInput`, so the request is refreshed and
            // `EnableMoveOn` is set even when the selection is made from code.
            ValidateInput();
        }
    }

    private string _pickerTitle = "";
    public string PickerTitle
    {
        get => _pickerTitle;
        set => SetProperty(ref _pickerTitle, value);
    }

    /// <summary>
    /// Formats the `Numbers` resource with 4 for Denmark and Norway and with 5 for Finland, Sweden
    /// and any other country.
    /// </summary>
    public string PostalCodePlaceholder
    {
        get
        {
            switch (userCountry)
            {
                case CountryEnum.Denmark:
                    return string.Format(AppResources.Numbers, 4);
                case CountryEnum.Norway:
                    return string.Format(AppResources.Numbers, 4);
                case CountryEnum.Finland:
                    return string.Format(AppResources.Numbers, 5);
                case CountryEnum.Sweden:
                default:
                    return string.Format(AppResources.Numbers, 5);
            };
        }
    }

    private ValidatableObject<string> _city;
    public ValidatableObject<string> City
    {
        get => _city;
        set
        {
            SetProperty(ref _city, value);
            // Copies the value untrimmed and only when it is non-null. `ValidateInput` later
            // overwrites it with the trimmed value.
            if (value.Value != null) brivanoUser.City = value.Value;
        }
    }

    /// <summary>
    /// Each rule only carries a message. `ValidateInput` in this class never calls `Validate` on
    /// these objects, so the rules do not affect its result.
    /// </summary>
    private void AddValidations()
    {
        _address.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.Please_Enter_A_Address });
        _postalCode.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.Please_Enter_A_Postal_Code });
        _city.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = AppResources.Please_Enter_A_City });
    }

    private bool _enableMoveOn;
    public bool EnableMoveOn
    {
        get => _enableMoveOn;
        set => SetProperty(ref _enableMoveOn, value);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Never reports invalid input: it sets `EnableMoveOn`, copies each field into the request and
    /// returns true. Null address, postal code or city values leave the matching request field
    /// unchanged. The c/o address is always copied because its backing field starts as "" and is
    /// never null.
    /// </summary>
    public bool ValidateInput()
    {
        EnableMoveOn = true;

        if (_address.Value != null) brivanoUser.StreetAddress = _address.Value.Trim();
        brivanoUser.CoAddress = _coAddress.Trim();
        if (_postalCode.Value != null) brivanoUser.PostalCode = _postalCode.Value.Trim();
        if (_city.Value != null) brivanoUser.City = _city.Value.Trim();

        return true;
    }

    #endregion
}
