/*
 * Backs a modal page for adding or editing one weight and height measurement for a child. The
 * page's navigation query picks the mode: a single child with its measurements means edit, and a
 * collection of children means add. Both modes share the same validated weight and height text
 * fields, a date, and a kg/gram toggle. On save, the values are converted to metric and sent to
 * the measurement service. On success, every known parent view model is told to reload before the
 * modal closes.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Storage;
using EvriLia.Maui.Controls;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using EvriLia.Shared.Validations;

namespace GarriTix.ViewModels.WeightHeight;

public class WeightHeightAddEditViewModel : BaseViewModel
{
    private readonly IClubAppMeasurement clubAppMeasurement;
    private readonly ISettingsService settingsService;

    /// <summary>
    /// Set from the navigation query when present and used only after a successful save, to reload
    /// that parent's measurements for the saved child.
    /// </summary>
    private WeightHeightHistoryViewModel _historyParentViewModel;
    private WeightHeightViewModel _wHParentViewModel;

    private bool _enableSave;
    private List<string> _errors = new List<string>();
    private DateTime _date;
    private DateTime _currentDate;
    /// <summary>
    /// Zero means a new measurement is registered; any other value edits the measurement with this
    /// id.
    /// </summary>
    private int _measureId;
    private ValidatableObject<string> _weight;
    private ValidatableObject<string> _height;
    private ChildWhModel _selectedChild;
    private ObservableCollection<ChildWhModel> _childs = new ObservableCollection<ChildWhModel>();
    private string _headerTitle = "";
    private string _imageKgGramToggle = "";
    /// <summary>
    /// True only when the offered collection holds two or more children; in edit mode the
    /// collection always has exactly one, so the picker stays hidden.
    /// </summary>
    bool isChildPickerVisible;
    private bool _addMode;
    private bool weightInGrams;

    public bool WeightInGrams
    {
        get => weightInGrams;
        set => SetProperty(ref weightInGrams, value);
    }
    
    public WeightHeightAddEditViewModel(
        IClubAppMeasurement clubAppMeasurement,
        ISettingsService settingsService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.clubAppMeasurement = clubAppMeasurement;
        this.settingsService = settingsService;

        // Validators are attached once, right after the fields are created; replacing Weight or
        // Height later would drop them.
        _weight = new ValidatableObject<string>();
        _height = new ValidatableObject<string>();
        // Both dates start at today's midnight; only Date is later changed here, from the edited
        // measurement.
        _date = DateTime.Now.Date;
        _currentDate = DateTime.Now.Date;

        EnableSave = false;
        WeightInGrams = false;
        AddValidations();
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The image name also serves as the kg/gram state, because ChangeKgGramAsync compares
        // against this exact string.
        ImageKgGramToggle = "kg_gram_toggle_kg.png";

        if (query.Count > 0)
        {
            if (query.Any(x => x.Key == "WeightHeightHistoryViewModel"))
            {
                _historyParentViewModel = (WeightHeightHistoryViewModel)query["WeightHeightHistoryViewModel"];
            }

            if (query.Any(x => x.Key == "WeightHeightViewModel"))
            {
                _wHParentViewModel = (WeightHeightViewModel)query["WeightHeightViewModel"];
            }

            // Edit mode is checked first, so a query carrying both keys is treated as an edit.
            if (query.Any(x => x.Key == "ChildWhModel"))
            {
                AddMode = false;
                ChildWhModel ageSlot = (ChildWhModel)query["ChildWhModel"];
                // Takes the first entry of the measurement list as the one to edit.
                var lastMeasurement = ageSlot.Measurements.WeightHeightMeasurement.FirstOrDefault();

                HeaderTitle = AppResources.Edit_Weight_And_Height;

                Date = lastMeasurement.Date;

                // The text shows metric or imperial values according to the setting, formatted
                // with the invariant culture. ValueFromString parses them back the same way.
                Height.Value = settingsService.UseMetricSystem
                    ? lastMeasurement.Height.ToString(CultureInfo.InvariantCulture)
                    : lastMeasurement.ImperialHeight.ToString(CultureInfo.InvariantCulture);
                Weight.Value = settingsService.UseMetricSystem
                    ? lastMeasurement.Weight.ToString(CultureInfo.InvariantCulture)
                    : lastMeasurement.ImperialWeight.ToString(CultureInfo.InvariantCulture);
                MeasureId = lastMeasurement.MeasureId;
                // Only the measured child is offered, so the save always targets it.
                Childs = new ObservableCollection<ChildWhModel>() { ageSlot };
                SelectedChild = Childs.FirstOrDefault();

                IsChildPickerVisible = Childs.Count >= 2;
            }
            else if (query.Any(x => x.Key == "CollectionOfChildWHModel"))
            {
                AddMode = true;
                HeaderTitle = AppResources.Add_Weight_And_Height;
                MeasureId = 0;

                Childs = query["CollectionOfChildWHModel"] as ObservableCollection<ChildWhModel>;

                // Preselects the child whose IsSelected flag is set; if none is set, SelectedChild
                // stays null and saving does nothing.
                SelectedChild = Childs.FirstOrDefault(x => x.IsSelected);

                IsChildPickerVisible = Childs.Count >= 2;
            }

            // The base class only sees the query when it is non-empty.
            base.ApplyQueryAttributes(query);
        }
    }

    /// <summary>
    /// Each getter builds a new Command instance, so bindings get a fresh object on every read.
    /// </summary>
    public ICommand SelectChildChangeCommand => new Command(async e => await SelectChildChangeAsync());
    public ICommand SaveCommand => new Command(async () => await SaveCommandAsync());
    public ICommand ExitCommand => new Command(async () => await Exit());
    public ICommand DropDownTapped => new Command(async e => await ShowChildPicker(e));
    public ICommand ChangeKgGramCommand => new Command(async e => await ChangeKgGramAsync());
    public ICommand CalanderTappedCommand => new Command(() => ValidateInput());
    public ICommand CloseCommand => new Command(async () => await CloseAsync());

    public bool EnableSave
    {
        get => _enableSave;
        set => this.SetProperty(ref _enableSave, value);
    }

    public List<string> Errors
    {
        get => _errors;
        set => this.SetProperty(ref _errors, value);
    }

    public DateTime Date
    {
        get => _date;
        set => SetProperty(ref _date, value);
    }

    public DateTime CurrentDate
    {
        get => _currentDate;
        set => SetProperty(ref _currentDate, value);
    }

    public int MeasureId
    {
        get => _measureId;
        set => SetProperty(ref _measureId, value);
    }

    public ValidatableObject<string> Weight
    {
        get => _weight;
        set => SetProperty(ref _weight, value);
    }

    public ValidatableObject<string> Height
    {
        get => _height;
        set => SetProperty(ref _height, value);
    }

    public ChildWhModel SelectedChild
    {
        get => _selectedChild;
        set => this.SetProperty(ref _selectedChild, value);
    }

    public ObservableCollection<ChildWhModel> Childs
    {
        get => _childs;
        set => this.SetProperty(ref _childs, value);
    }

    public bool IsChildPickerVisible
    {
        get => isChildPickerVisible;
        set => SetProperty(ref isChildPickerVisible, value);
    }

    public string HeaderTitle
    {
        get => _headerTitle;
        set => this.SetProperty(ref _headerTitle, value);
    }

    public string ImageKgGramToggle
    {
        get => _imageKgGramToggle;
        set => this.SetProperty(ref _imageKgGramToggle, value);
    }

    public bool AddMode
    {
        get => _addMode;
        set => this.SetProperty(ref _addMode, value);
    }

    public string HeightUnit
    {
        get => settingsService.UseMetricSystem ? AppResources.Cm : AppResources.Inch;
    }

    public bool UseMetric
    {
        get => settingsService.UseMetricSystem;
    }

    /// <summary>
    /// Parses with the invariant culture, allowing only a decimal point; on failure it retries with
    /// the current culture's default number rules. Empty or null input, or text that fails both
    /// parses, gives 0. For example, "3,5" is rejected by the first parse and re-read under the
    /// device culture.
    /// </summary>
    double ValueFromString(string entry)
    {
        CultureInfo inch = CultureInfo.InvariantCulture;

        double val = 0;
        if (entry != null && entry.Length > 0)
        {
            if (!Double.TryParse(entry, NumberStyles.AllowDecimalPoint, inch, out val))
            {
                Double.TryParse(entry, out val);
            }
        }

        return val;
    }

    private async Task SaveCommandAsync()
    {
        if (SelectedChild == null)
        {
            return;
        }

        // Marks the picked local midnight as UTC without shifting its ticks, so the chosen
        // calendar day is what gets sent.
        DateTime saveDate = DateTime.SpecifyKind(_date, DateTimeKind.Utc);
        if (SelectedChild != null)
        {
            // When BirthDate is null, the lifted comparison is false and only the not-in-future
            // check applies. DateTime comparison ignores Kind, so ticks are compared directly with
            // local Now.
            if (saveDate.Date < SelectedChild.BirthDate?.Date || saveDate > DateTime.Now)
            {
                await DialogService.ShowAlertAsync(
                    AppResources.Date_Must_Be_Between_Date_Of_Birth_And_Today, "",
                    AppResources.Ok);
                return;
            }

            // A measurement on the birth day takes the full birth timestamp, so its time is not
            // earlier than the birth itself.
            if (saveDate.Date == SelectedChild.BirthDate?.Date)
            {
                saveDate = (DateTime)SelectedChild.BirthDate;
            }
        }
        else if (saveDate > DateTime.Now)
        {
            await DialogService.ShowAlertAsync(
                AppResources.Date_Must_Be_Between_Date_Of_Birth_And_Today, "",
                AppResources.Ok);
            return;
        }

        if (!InternetConnectionHelper.InternetAccess(DialogService, true))
        {
            return;
        }

        // The progress dialog is disposed when this block exits, including the early return after
        // a successful close.
        using (var dialog = DialogService.GetProgress(AppResources.Saving))
        {
            // At least one field must be both valid and non-empty; otherwise the dialog closes
            // silently and nothing is sent.
            if ((_height.Validate() && _height.Value != null && _height.Value.Length > 0) ||
                (_weight.Validate() && _weight.Value != null && _weight.Value.Length > 0))
            {
                Result<bool> result;
                bool Editmode = false;
                if (MeasureId == 0)
                {
                    Editmode = false;
                    var measurmentRegisterWeightAndHeight = new MeasurmentRegisterWeightAndHeight
                    {
                        ChildId = SelectedChild.Id,
                        Height = ValueFromString(_height.Value),
                        Weight = ValueFromString(_weight.Value),
                        Date = saveDate
                    };

                    // The grams toggle only affects metric input: 3500 g becomes 3.5 kg. In
                    // imperial mode the typed number is treated as pounds regardless of the
                    // toggle.
                    if (WeightInGrams)
                    {
                        if (settingsService.UseMetricSystem)
                        {
                            measurmentRegisterWeightAndHeight.Weight /= 1000;
                        }
                    }

                    // Imperial input is converted to the metric units the service receives: 10 lb
                    // becomes 4.5359237 kg and 20 in becomes 50.8 cm.
                    if (!settingsService.UseMetricSystem)
                    {
                        measurmentRegisterWeightAndHeight.Weight *= 0.453592370000000;
                        measurmentRegisterWeightAndHeight.Height *= 2.54;
                    }

                    result = await this.clubAppMeasurement.RegisterWeightAndHeight(measurmentRegisterWeightAndHeight);
                }
                else
                {
                    Editmode = true;
                    var measurmentEditWeightAndHeight = new MeasurmentEditWeightAndHeight
                    {
                        MeasureId = MeasureId,
                        ChildId = SelectedChild.Id,
                        Height = ValueFromString(_height.Value),
                        Weight = ValueFromString(_weight.Value),
                        Date = saveDate
                    };

                    if (WeightInGrams)
                    {
                        if (settingsService.UseMetricSystem)
                        {
                            measurmentEditWeightAndHeight.Weight /= 1000;
                        }
                    }

                    if (!settingsService.UseMetricSystem)
                    {
                        measurmentEditWeightAndHeight.Weight *= 0.453592370000000;
                        measurmentEditWeightAndHeight.Height *= 2.54;
                    }

                    result = await clubAppMeasurement.EditWeightAndHeight(measurmentEditWeightAndHeight);
                }

                // Fields are cleared before closing. The analytics event name distinguishes an
                // edit from an add.
                if (result.WasSuccessful)
                {
                    _height.Value = "";
                    _weight.Value = "";
                    if (Editmode)
                        AnalyticsService.LogEvent("WeightAndHeightUpdateMeasurement");
                    else
                        AnalyticsService.LogEvent("WeightAndHeightAddMeasurement");

                    // Listeners are notified through the weak-reference messenger, and any parent
                    // passed in the query is also reloaded directly and awaited before the modal
                    // is removed.
                    WeakReferenceMessenger.Default.Send(new ReloadWeightHeightHistoryMessage(true));
                    if (_historyParentViewModel != null && SelectedChild != null)
                    {
                        await _historyParentViewModel.ReloadMeasurements(SelectedChild.Id);
                    }

                    if (_wHParentViewModel != null && SelectedChild != null)
                    {
                        await _wHParentViewModel.ReloadMeasurements(SelectedChild.Id);
                    }

                    await this.CloseAsync();
                    return;
                }

                // On failure the page stays open with the entered values, so the user can retry.
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
            }
        }
    }

    private async Task Exit()
    {
        await GoBack();
    }

    async Task CloseAsync()
    {
        // Only iOS gets an explicit chart reload message for the selected child before the modal
        // is dismissed.
        if (DeviceInfo.Platform == DevicePlatform.iOS && _selectedChild != null)
        {
            WeakReferenceMessenger.Default.Send(new ReloadWeightHeightChartMessage(_selectedChild.Id));
        }

        await RemoveModalPageAsync();
    }

    /// <summary>
    /// Both Validate calls always run, so errors from both fields are collected together. Save is
    /// enabled only when both are valid, no load is in progress, and at least one field has text.
    /// Returns the resulting EnableSave value.
    /// </summary>
    public override bool ValidateInput()
    {
        Errors.Clear();
        List<string> validationErrors = new List<string>();
        bool isWeightValid = this._weight.Validate();
        if (this._weight.Errors.Count > 0)
        {
            validationErrors.AddRange(_weight.Errors);
        }

        bool isHeightValid = this._height.Validate();
        if (this._height.Errors.Count > 0)
        {
            validationErrors.AddRange(_height.Errors);
        }

        // Assigning a new list instance raises the property change for bound error displays, which
        // clearing the old list alone does not.
        Errors = validationErrors;
        
        if (isHeightValid && isWeightValid && !IsLoading)
        {
            if ((_weight.Value != null && _weight.Value.Length > 0) ||
                (_height.Value != null && _height.Value.Length > 0))
            {
                EnableSave = true;
            }
            else
            {
                EnableSave = false;
            }
        }
        else
        {
            EnableSave = false;
        }

        if (_height.Value != null && _weight.Value != null)
        {
            Errors = validationErrors;
        }

        return EnableSave;
    }

    private void AddValidations()
    {
        // Each field gets one validator whose message is specific to weight or height.
        this._weight.Validations.Add(new IsEmptyOrDoubleValidator<string>
        {
            ValidationMessage = AppResources.Please_Enter_A_Valid_Weight
        });

        this._height.Validations.Add(new IsEmptyOrDoubleValidator<string>
        {
            ValidationMessage = AppResources.Please_Enter_A_Valid_Height
        });
    }

    /// <summary>
    /// Completes immediately without any action when the child selection changes.
    /// </summary>
    private async Task SelectChildChangeAsync()
    {
        await Task.FromResult(true);
    }

    private async Task ChangeKgGramAsync()
    {
        // Flips between the kg and gram images and keeps WeightInGrams in step, which
        // SaveCommandAsync uses to scale metric weight.
        if (ImageKgGramToggle == "kg_gram_toggle_kg.png")
        {
            ImageKgGramToggle = "kg_gram_toggle_gram.png";
            WeightInGrams = true;
        }
        else
        {
            ImageKgGramToggle = "kg_gram_toggle_kg.png";
            WeightInGrams = false;
        }

        await Task.FromResult(true);
    }

    private async Task ShowChildPicker(object e)
    {
        // Ignored while loading, so the picker cannot open during a save or load.
        if (IsLoading)
        {
            return;
        }

        // The command parameter must be the picker control itself; focusing it opens its selection
        // list.
        var test = (TmPicker)e;
        test.Focus();
        await Task.FromResult(true);
    }
}
