/*
 * Shows one child's weight and height history as a date-sorted list of display rows, and lets the
 * user edit one entry, delete one, or delete all. Navigation hands in the child through
 * ApplyQueryAttributes, and MapMeasurementToLocalModel turns SelectedChild.Measurements into
 * WeightHeightData rows with an age and unit-formatted values. After a successful single delete,
 * after a delete-all that had no failure, and on later appearances of the page, ReloadMeasurements
 * fetches fresh data from the measurement API, replaces SelectedChild.Measurements and rebuilds
 * the rows. Edit opens the add/edit view modally with a one-measurement copy of the child and a
 * reference back to this view model.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Acr.UserDialogs;
using GarriTix.Helpers;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views.WeightHeight;
using Microsoft.Extensions.DependencyInjection;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.WeightHeight;

public class WeightHeightHistoryViewModel : BaseViewModel
{
    private readonly IClubAppMeasurement clubAppMeasurement;
    private readonly ISettingsService settingsService;
    private readonly IMemberService memberService;
    /// <summary>
    /// Set to true when ReloadMeasurements finishes, including when there is no internet, but not
    /// when the fetch fails; nothing here sets it back to false.
    /// </summary>
    private bool _queriedForData;
    /// <summary>
    /// Starts as an empty model so reads before navigation do not hit null; an Id of 0 means no
    /// child has been set, and the reload, delete and edit paths check for it.
    /// </summary>
    private ChildWhModel _selectedChild = new();
    private ObservableCollection<WeightHeightData> _weightHeightData = new();

    public WeightHeightHistoryViewModel(IClubAppMeasurement clubAppMeasurement,
        ISettingsService settingsService,
        IMemberService memberService,
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions)
        : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.clubAppMeasurement = clubAppMeasurement;
        this.settingsService = settingsService;
        this.memberService = memberService;
        // Goes through the property setter, so the binding gets a change notification even though
        // the field already held an empty collection.
        WeightHeightData = new ObservableCollection<WeightHeightData>();
    }

    /// <summary>
    /// Each read of these expression-bodied properties creates a new Command instance.
    /// </summary>
    public ICommand EditCommand => new Command(async e => await EditAsync(e));

    public ICommand DeleteCommand => new Command(async e => await DeleteCommandAsync(e));

    public ICommand DeleteAllCommand => new Command(async () => await DeleteAllCommandAsync());

    public ICommand ShowMenuCommand => new Command(async e => await ShowMenuAsync(e));

    public ChildWhModel SelectedChild
    {
        get => _selectedChild;
        private set => SetProperty(ref _selectedChild, value);
    }

    public ObservableCollection<WeightHeightData> WeightHeightData
    {
        get => _weightHeightData;
        set => SetProperty(ref _weightHeightData, value);
    }

    public bool QueriedForData
    {
        get => _queriedForData;
        set => SetProperty(ref _queriedForData, value);
    }

    /// <summary>
    /// The birth date comes from the member's user details, and First throws if no child there has
    /// this childId. Without internet access nothing is fetched, but QueriedForData is still set
    /// and loading ends.
    /// </summary>
    public async Task ReloadMeasurements(int childId)
    {
        IsLoading = true;
        if (InternetConnectionHelper.InternetAccess(DialogService, true))
        {
            var response = await clubAppMeasurement.GetMeasurement(childId,
                memberService.GetUserDetails().Children.First(x => x.ChildId == childId).BirthDate);
            // A null response also lands in the else branch, where response?.ErrorMessage passes
            // null to the alert; that early return leaves QueriedForData unchanged.
            if (response != null && response.WasSuccessful && response.Model != null)
            {
                SelectedChild.Measurements = response.Model;
            }
            else
            {
                IsLoading = false;
                await DialogService.ShowAlertAsync(response?.ErrorMessage, null,
                    AppResources.Ok);
                return;
            }

            await MapMeasurementToLocalModel();
        }

        QueriedForData = true;
        IsLoading = false;
    }

    /// <summary>
    /// Being async void, any exception here is not returned to the caller. An empty query does
    /// nothing. Otherwise the "ChildWhModel" key must be present, because the indexer throws if it
    /// is missing, and its value must be a ChildWhModel. The rows are mapped before the base
    /// implementation runs.
    /// </summary>
    public override async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count > 0)
        {
            SelectedChild = (ChildWhModel) query["ChildWhModel"];
            await MapMeasurementToLocalModel();
            base.ApplyQueryAttributes(query);
        }
    }

    private async Task MapMeasurementToLocalModel()
    {
        ObservableCollection<WeightHeightData> temp = new();

        // Measurements and its WeightHeightMeasurement list must be non-null here; an empty list
        // gives an empty row collection.
        if (SelectedChild.Measurements.WeightHeightMeasurement.Count > 0)
        {
            foreach (var obj in SelectedChild.Measurements.WeightHeightMeasurement)
            {
                var newObj = new WeightHeightData
                {
                    MeasureId = obj.MeasureId,
                    Date = obj.Date
                };

                // Without a birth date, AgeOnDate keeps its default value.
                if (_selectedChild.BirthDate.HasValue)
                {
                    newObj.AgeOnDate = DateFunctions.CalculateYourAge(_selectedChild.BirthDate.Value,
                        obj.Date);
                }

                // A height of zero or less leaves HeightValue unset, so that row shows no height;
                // weight is handled the same way below. With UseMetricSystem true, the row text is
                // HeightShort, a space, then the localized Cm text.
                if (obj.Height > 0)
                {
                    if (settingsService.UseMetricSystem)
                    {
                        newObj.HeightValue = $"{obj.HeightShort} {AppResources.Cm}";
                    }
                    else
                    {
                        newObj.HeightValue = $"{obj.ImperialHeightShort} {AppResources.Inch}";
                    }
                }

                if (obj.Weight > 0)
                {
                    if (settingsService.UseMetricSystem)
                    {
                        newObj.WeightValue = $"{obj.WeightShort} {AppResources.Kg}";
                    }
                    else
                    {
                        newObj.WeightValue = $"{obj.ImperialWeightShort} {AppResources.Lb}";
                    }
                }

                temp.Add(newObj);
            }
        }

        // Rows are sorted by ascending date. Assigning a new collection raises one property change
        // rather than one change per item.
        WeightHeightData = new ObservableCollection<WeightHeightData>(temp.OrderBy(x => x.Date).ToList());

        // Nothing here really awaits, so the method completes synchronously.
        await Task.FromResult(true);
    }

    /// <summary>
    /// On the first appearance the rows were already mapped in ApplyQueryAttributes, so only later
    /// appearances refetch, such as returning from the edit modal. Without a child Id there is
    /// nothing to load.
    /// </summary>
    public override async Task OnAppearingAsync()
    {
        if (!FirstTimeAppearing)
            if (SelectedChild.Id != 0)
                await ReloadMeasurements(SelectedChild.Id);

        await base.OnAppearingAsync();
    }

    private async Task ShowMenuAsync(object e)
    {
        var response = await DialogService.ShowActionSheetAsync(AppResources.Edit_Weight_And_Height,
            AppResources.Cancel, AppResources.Remove, AppResources.Edit);
        // Any answer other than Edit or Remove, including Cancel, does nothing; the tapped row is
        // passed on unchanged.
        if (response.Equals(AppResources.Edit)) await EditAsync(e);
        else if (response.Equals(AppResources.Remove)) await DeleteCommandAsync(e);
    }

    /// <summary>
    /// Removes the child's measurements one at a time, with no confirmation. On the first failure
    /// it shows the error and returns without reloading, so measurements already removed stay
    /// removed on the server.
    /// </summary>
    private async Task DeleteAllCommandAsync()
    {
        if (InternetConnectionHelper.InternetAccess(DialogService, true))
        {
            // Rows with a MeasureId of 0 are skipped.
            foreach (var weightHeightData in WeightHeightData)
                if (weightHeightData.MeasureId != 0 && SelectedChild != null)
                {
                    RemoveMeasurementRequest removeRequest = new()
                    {
                        ChildId = SelectedChild.Id,
                        MeasureId = weightHeightData.MeasureId
                    };
                    var result = await clubAppMeasurement.RemoveMeasurement(removeRequest);

                    if (!result.WasSuccessful)
                    {
                        await DialogService.ShowAlertAsync(result.ErrorMessage, null,
                            AppResources.Ok);
                        return;
                    }
                }

            // The reload runs only after the loop has finished. It assigns a new collection, so
            // the collection being enumerated is not changed during the loop.
            if (_selectedChild.Id != 0) await ReloadMeasurements(_selectedChild.Id);
        }
    }

    private async Task DeleteCommandAsync(object e)
    {
        var response = await DialogService.ShowActionSheetAsync(AppResources.Are_You_Sure_You_Want_To_Delete,
            AppResources.Cancel, AppResources.Delete);
        // Only the Delete choice gets past this check; Cancel or an empty answer ends here.
        if (response.Equals(AppResources.Cancel) || string.IsNullOrEmpty(response)) return;
        if (InternetConnectionHelper.InternetAccess(DialogService, true))
        {
            // Throws if the command parameter is not a WeightHeightData row.
            var model = (WeightHeightData) e;

            if (model.MeasureId != 0 && SelectedChild.Id != 0)
            {
                RemoveMeasurementRequest removeRequest = new()
                {
                    ChildId = SelectedChild.Id,
                    MeasureId = model.MeasureId
                };

                // The progress indicator stays up until the using block is disposed, which is
                // after the reload too.
                using (DialogService.GetProgress(AppResources.Saving))
                {
                    var result = await clubAppMeasurement.RemoveMeasurement(removeRequest);

                    if (result.WasSuccessful)
                    {
                        // The analytics event is logged only for a successful removal.
                        AnalyticsService.LogEvent("WeightAndHeightRemoveMeasurement");
                        await ReloadMeasurements(SelectedChild.Id);
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(result.ErrorMessage, null,
                            AppResources.Ok);
                    }
                }
            }
        }
    }

    private async Task EditAsync(object e)
    {
        if (SelectedChild.Id != 0)
        {
            if (e is WeightHeightData selectedItem)
            {
                // The edit view receives a new ChildWhModel holding a copy of this one
                // measurement, so SelectedChild's own list is not handed over.
                var out1 = SelectedChild.Measurements.WeightHeightMeasurement.FirstOrDefault(x =>
                    x.MeasureId == selectedItem.MeasureId);

                if (out1 != null)
                {
                    ChildWhModel childWhModel = new()
                    {
                        Name = SelectedChild.Name,
                        Id = SelectedChild.Id,
                        BirthDate = SelectedChild.BirthDate,
                        Measurements = new()
                    };
                    childWhModel.Measurements.WeightHeightMeasurement = new List<Measurement>
                    {
                        new()
                        {
                            Date = out1.Date,
                            Height = out1.Height,
                            Weight = out1.Weight,
                            MeasureId = out1.MeasureId
                        }
                    };

                    // The view is resolved from the service container, and its view model gets the
                    // query directly instead of through navigation. The cast assumes its
                    // BindingContext is a WeightHeightAddEditViewModel. Passing this gives the
                    // edit view model a reference back to the history.
                    var ii = ServiceHelper.GetService<WeightHeightAddEditView>();
                    ((WeightHeightAddEditViewModel) ii.BindingContext).ApplyQueryAttributes(
                        new Dictionary<string, object>
                        {
                            {"ChildWhModel", childWhModel},
                            {"WeightHeightHistoryViewModel", this}
                        });
                    await PushModal(ii);
                }
            }
        }
    }
}
