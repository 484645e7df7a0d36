/*
 * Drives a screen that charts a child's weight or height against age in months. OnAppearingAsync
 * builds the child menu from the member's details, picks a child and calls ReloadMeasurements.
 * ReloadMeasurements fetches that child's measurements, sorts them by date, finds the latest
 * values and fills the chart entries through ApplySelectedMeasurements. CalculateScrollViewWidth
 * and DoScroll then size the scrollable chart and scroll to its newest point. The view has to
 * supply the chart width and margin and assign the ChildMenu, ChartScrollView and ChartView fields
 * before sizing and scrolling can take effect. Product recommendations are loaded only when a
 * backend flag allows them and the child has measurements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Controls.Charts;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using GarriTix.Views.WeightHeight;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using EvriLia.Maui.Messages;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Messages;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using BrivanoChart = GarriTix.Controls.Charts.BrivanoChartView;

namespace GarriTix.ViewModels.WeightHeight;

public class WeightHeightViewModel : BaseViewModel
{
    private readonly IClubAppMeasurement clubAppMeasurement;
    private readonly IClubAppProductRecommendations clubAppProductRecommendations;
    private readonly ISettingsService settingsService;
    private readonly IMemberService memberService;
    /// <summary>
    /// These three controls are assigned from outside the class and may stay null. The
    /// SelectedChild setter and DoScroll check for null before they use them.
    /// </summary>
    public CollectionView ChildMenu;
    public ScrollView ChartScrollView;
    public BrivanoChart ChartView;
    private ObservableCollection<ProductsItem> _carouselItems = new();
    private ProductsItem _selectedCarouselItem = new();
    private int _selectedCarouselPosition;
    private ObservableCollection<ChildWhModel> children = new();
    private ChildWhModel _selectedChild = new();
    /// <summary>
    /// Read once at construction. The unit properties, ApplySelectedMeasurements and
    /// ReloadMeasurements read settingsService.UseMetricSystem again on each call instead.
    /// </summary>
    public readonly bool UseMetric;
    private double _latestRegisteredWeight;
    private double _latestRegisteredHeight;
    private bool _heightButtonIsSelected;
    private float _mainChartWidth;
    private float _mainChartMargin;
    /// <summary>
    /// Placeholder width used until CalculateScrollViewWidth has a chart width to work with.
    /// </summary>
    private float _scrollViewWidth = 500;
    private DateTime _selectedBirthDate;
    private List<BrivanoEntry> _selectedMeasurements = new();
    private BrivanoEntryValueType _valueType;
    private bool _showIntro;
    private bool _weightButtonIsSelected;
    private double _topMenuHeight;
    private bool _showTopMenu;
    private bool _showProductRecommendation;
    private bool _initiallyLoaded;
    private ObservableCollection<ProductsItem> _recommendedProducts = new();

    public WeightHeightViewModel(
        IClubAppMeasurement clubAppMeasurement,
        IClubAppProductRecommendations clubAppProductRecommendations,
        ISettingsService settingsService,
        IMemberService memberService, 
        IDialogService dialogService, 
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper, 
        ILogService logService, 
        IPlatformFunctions platformFunctions) : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        this.clubAppProductRecommendations = clubAppProductRecommendations;
        this.clubAppMeasurement = clubAppMeasurement;
        this.settingsService = settingsService;
        this.memberService = memberService;
        
        UseMetric = settingsService.UseMetricSystem;
        ShowNavbarBackButton = true;
        // The command ignores its parameter and acts on whatever SelectedChild the binding has
        // already set.
        ChildSelectCommand = new Command<ChildWhModel>(async _ => await ChildSelectAsync());
        ShowWeightCommand = new Command(ShowWeightAsync);
        ShowHeightCommand = new Command(ShowHeightAsync);
        ViewHistoryCommand = new Command(async () => await ViewHistoryAsync());
        AddWeightAndHeightCommand = new Command(async () => await AddWeightAndHeightAsync());
        // The message value is a child id. The matching child becomes SelectedChild, every other
        // child is deselected, and the appearing logic reruns. If no id matches, SelectedChild
        // stays as it was, but the flags of all children are still cleared.
        WeakReferenceMessenger.Default.Register<ReloadWeightHeightChartMessage>(this,async (_, m) =>
        {
            foreach (ChildWhModel model in Children)
            {
                if (model.Id == m.Value)
                {
                    SelectedChild = model;
                    model.IsSelected = true;
                }
                else
                {
                    model.IsSelected = false;
                }
            }
            await OnAppearingAsync();
        });
        // Only re-raises the change notification so that bindings read ShowProductRecommendation
        // again. The stored value does not change here.
        WeakReferenceMessenger.Default.Register<TmServerStatusUpdateMessage>(this, (_, _) =>
        {
            OnPropertyChanged("ShowProductRecommendation");
        });

    }

    public override void CleanUp()
    {
        WeakReferenceMessenger.Default.Unregister<ReloadWeightHeightChartMessage>(this);
        base.CleanUp();
    }

    public ObservableCollection<ProductsItem> CarouselItems
    {
        get => _carouselItems;
        set => SetProperty(ref _carouselItems, value);
    }

    public ProductsItem SelectedCarouselItem
    {
        get => _selectedCarouselItem;
        set => SetProperty(ref _selectedCarouselItem, value);
    }

    public int SelectedCarouselPosition
    {
        get => _selectedCarouselPosition;
        set => SetProperty(ref _selectedCarouselPosition, value);
    }
    /// <summary>
    /// Each read of this property creates a new Command instance.
    /// </summary>
    public ICommand GoToDiaperWebCommand => new Command(async () => await GoToDiaperWebAsync());

    public ICommand ChildSelectCommand { get; set; }

    public ICommand ShowWeightCommand { get; set; }

    public ICommand ShowHeightCommand { get; set; }

    public ICommand ViewHistoryCommand { get; set; }
    public ICommand AddWeightAndHeightCommand { get; set; }

    public ObservableCollection<ChildWhModel> Children
    {
        get => children;
        set => SetProperty(ref children, value);
    }

    /// <summary>
    /// The old child's menu colour has to be reset before SetProperty replaces the field, otherwise
    /// the reset would reach the new child. Assigning the same child resets it and then colours it
    /// again, so it ends up highlighted.
    /// </summary>
    public ChildWhModel SelectedChild
    {
        get => _selectedChild;
        set
        {
            // Deselect the previous item
            _selectedChild.SetChildMenuColor(false);
            
            SetProperty(ref _selectedChild, value);
            
            // Select the new item
            SelectedChild.SetChildMenuColor(true);
            
            ChildMenu?.ScrollTo(_selectedChild, position: ScrollToPosition.Center);
        }
    }

    public double LatestRegisteredWeight
    {
        get => _latestRegisteredWeight;
        set => SetProperty(ref _latestRegisteredWeight, value);
    }

    public double LatestRegisteredHeight
    {
        get => _latestRegisteredHeight;
        set => SetProperty(ref _latestRegisteredHeight, value);
    }

    /// <summary>
    /// Setting this also raises the two colour properties derived from it, so the button restyles
    /// itself. WeightButtonIsSelected works the same way.
    /// </summary>
    public bool HeightButtonIsSelected
    {
        get => _heightButtonIsSelected;
        set
        {
            SetProperty(ref _heightButtonIsSelected, value);
            OnPropertyChanged(nameof(HeightButtonTextColor));
            OnPropertyChanged(nameof(HeightButtonBackgroundColor));
        }
    }

    public float MainChartWidth
    {
        get => _mainChartWidth;
        set => SetProperty(ref _mainChartWidth, value);
    }

    private float MainChartMargin
    {
        get => _mainChartMargin;
        set => SetProperty(ref _mainChartMargin, value);
    }

    public DateTime SelectedBirthDate
    {
        get => _selectedBirthDate;
        set => SetProperty(ref _selectedBirthDate, value);
    }

    public List<BrivanoEntry> SelectedMeasurements
    {
        get => _selectedMeasurements;
        set => SetProperty(ref _selectedMeasurements, value);
    }

    public BrivanoEntryValueType ValueType
    {
        get => _valueType;
        set => SetProperty(ref _valueType, value);
    }

    public float ScrollViewWidth
    {
        get => _scrollViewWidth;
        set => SetProperty(ref _scrollViewWidth, value);
    }

    /// <summary>
    /// Fixed width reserved for the chart's Y axis.
    /// </summary>
    public float YAxisChartWidth => 40f;

    public string AgeTitle => AppResources.Age_Months;

    public bool ShowIntro
    {
        get => _showIntro;
        set => SetProperty(ref _showIntro, value);
    }

    /// <summary>
    /// A selected button shows white text on Primary500. An unselected one shows Primary500 text on
    /// Beige300. The weight button's colours follow the same rule.
    /// </summary>
    public Color HeightButtonTextColor
    {
        get
        {
            if (_heightButtonIsSelected)
                return AppColors.WhiteColor;
            return AppColors.Primary500Color;
        }
    }

    public Color HeightButtonBackgroundColor
    {
        get
        {
            if (_heightButtonIsSelected)
                return AppColors.Primary500Color;
            return AppColors.Beige300Color;
        }
    }

    public Color WeightButtonTextColor
    {
        get
        {
            if (_weightButtonIsSelected)
                return AppColors.WhiteColor;
            return AppColors.Primary500Color;
        }
    }

    public Color WeightButtonBackgroundColor
    {
        get
        {
            if (_weightButtonIsSelected)
                return AppColors.Primary500Color;
            return AppColors.Beige300Color;
        }
    }

    /// <summary>
    /// Unit labels follow the current metric setting on every read, so they match the values that
    /// ApplySelectedMeasurements chooses.
    /// </summary>
    public string HeightUnit
    {
        get
        {
            var text = settingsService.UseMetricSystem ? AppResources.Cm : AppResources.Inch;
            return text;
        }
    }

    public string WeightUnit
    {
        get
        {
            var text = settingsService.UseMetricSystem ? AppResources.Kg : AppResources.Lb;
            return text;
        }
    }

    private bool WeightButtonIsSelected
    {
        get => _weightButtonIsSelected;
        set
        {
            SetProperty(ref _weightButtonIsSelected, value);
            OnPropertyChanged(nameof(WeightButtonTextColor));
            OnPropertyChanged(nameof(WeightButtonBackgroundColor));
        }
    }

    public double TopMenuHeight
    {
        get => _topMenuHeight;
        set => SetProperty(ref _topMenuHeight, value);
    }

    public bool ShowTopMenu
    {
        get => _showTopMenu;
        set => SetProperty(ref _showTopMenu, value);
    }

    public bool ShowProductRecommendation
    {
        get => _showProductRecommendation;
        set => SetProperty(ref _showProductRecommendation, value);
    }

    public bool InitiallyLoaded
    {
        get => _initiallyLoaded;
        set => SetProperty(ref _initiallyLoaded, value);
    }

    public ObservableCollection<ProductsItem> RecommendedProducts
    {
        get => _recommendedProducts;
        set => SetProperty(ref _recommendedProducts, value);
    }

    /// <summary>
    /// Treats ModulesAndFunctions as a flags value and checks for the diaper recommendation bit.
    /// The result is false while BramezoGlobals.BackendStatus is null.
    /// </summary>
    private bool ShowDiaperRecommendationFunction
    {
        get
        {
            if (BramezoGlobals.BackendStatus != null)
            {
                var backendStatus = (ModulesAndFunctions) BramezoGlobals.BackendStatus.ModulesAndFunctions;

                if (backendStatus.HasFlag(ModulesAndFunctions.DiaperRecommendationFunction))
                {
                    return true;
                }

                return false;
            }
            return false;
        }
    }

    /// <summary>
    /// Only children born before now, not hidden, and whose birth date differs from the pregnancy
    /// due date are listed. With none, the menu is hidden. With one, the menu stays hidden but that
    /// child is selected. With two or more, a 49-high menu is shown and the first child is
    /// selected.
    /// </summary>
    private void AddChildrenToMenu()
    {
        var childWhModels = new ObservableCollection<ChildWhModel>();

        foreach (var child in memberService.GetUserDetails().Children)
        {
            if (child.BirthDate < DateTime.Now && !child.Hidden && memberService.GetUserDetails().PregnancyDueDate != child.BirthDate)
            {
                childWhModels.Add(new ChildWhModel
                {
                    Id = child.ChildId,
                    Name = child.ChildName,
                    BirthDate = child.BirthDate,
                    IsSelected = false,
                    ProfileImageUrl = child.ProfileImageUrl,
                    ChildAge = child.ChildAge
                });
            }
        }

        // Measurements is not set on these new models here, so the ShowWeightAsync calls below
        // only switch the buttons until ReloadMeasurements fills the data, because
        // ApplySelectedMeasurements skips a child without Measurements.
        Children = childWhModels;

        if (Children.Count == 0)
        {
            TopMenuHeight = 0;
            ShowTopMenu = false;
        }
        else if (Children.Count == 1)
        {
            TopMenuHeight = 0;
            ShowTopMenu = false;
            Children[0].IsSelected = true;

            SelectedChild = Children[0];
            ShowWeightAsync();
        }
        else
        {
            TopMenuHeight = 49;
            ShowTopMenu = true;

            Children[0].IsSelected = true;

            SelectedChild = Children[0];
            ShowWeightAsync();
        }
    }

    /// <summary>
    /// Clears the weight flag before setting the height flag, because ApplySelectedMeasurements
    /// reads WeightButtonIsSelected to decide which value to chart.
    /// </summary>
    private void ShowHeightAsync()
    {
        WeightButtonIsSelected = false;
        HeightButtonIsSelected = true;
        ApplySelectedMeasurements();
    }

    private void ShowWeightAsync()
    {
        HeightButtonIsSelected = false;
        WeightButtonIsSelected = true;
        ApplySelectedMeasurements();
    }

    /// <summary>
    /// Returns false when SelectedChild still has Id 0, which is the id of the empty model assigned
    /// at construction. Otherwise it marks only that child as selected, switches back to the weight
    /// view and reloads its data.
    /// </summary>
    private async Task<bool> ChildSelectAsync()
    {
        if (SelectedChild.Id == 0) return false;

        SelectedChild.IsSelected = true;
        foreach (ChildWhModel model in Children)
        {
            if (model.Id != SelectedChild.Id)
                model.IsSelected = false;
        }

        WeightButtonIsSelected = true;
        HeightButtonIsSelected = false;
        await ReloadMeasurements(SelectedChild.Id);
        return true;
    }

    /// <summary>
    /// Does nothing unless the selected child has both a birth date and Measurements, so any
    /// earlier entries stay in place. Each measurement becomes an entry whose X is age in months
    /// with decimals since birth and whose Y is the metric or imperial value. Values of zero or
    /// less are skipped, so a record holding only a weight adds no point to the height chart.
    /// </summary>
    private void ApplySelectedMeasurements()
    {
        ChildWhModel? selected = SelectedChild;
        if (selected is {BirthDate: not null, Measurements: not null})
        {
            SelectedBirthDate = SelectedChild.BirthDate.Value;
            ValueType = WeightButtonIsSelected ? BrivanoEntryValueType.Weight : BrivanoEntryValueType.Height;

            var entries = new List<BrivanoEntry>();

            // SelectedMeasurements is reset to empty before the new list is assigned, so bindings
            // see two changes.
            SelectedMeasurements = [];

            // The entries keep the order of WeightHeightMeasurement. ReloadMeasurements sorts that
            // list by date, which makes the last entry the oldest age, and
            // CalculateScrollViewWidth relies on that.
            foreach (Measurement measruement in SelectedChild.Measurements.WeightHeightMeasurement)
            {
                if (ValueType == BrivanoEntryValueType.Height)
                {
                    var age = DateFunctions.CalculateYourAgeInMonthsWithDecimals(SelectedBirthDate, measruement.Date);
                    float height = (float) (settingsService.UseMetricSystem ? measruement.Height : measruement.ImperialHeight);
                    if (height > 0)
                    {
                        BrivanoEntry LE = new BrivanoEntry(age, measruement.Date.ToShortDateString(), height);

                        entries.Add(LE);
                    }
                }
                else
                {
                    var age = DateFunctions.CalculateYourAgeInMonthsWithDecimals(SelectedBirthDate, measruement.Date);
                    float height = (float) (settingsService.UseMetricSystem ? measruement.Weight : measruement.ImperialWeight);
                    if (height > 0)
                    {
                        BrivanoEntry LE = new BrivanoEntry(age, measruement.Date.ToShortDateString(), height);

                        entries.Add(LE);
                    }
                }
            }

            SelectedMeasurements = entries;

            CalculateScrollViewWidth(SelectedChild);
        }
    }

    /// <summary>
    /// This is async void, so callers do not wait for the scroll to finish.
    /// </summary>
    private async void CalculateScrollViewWidth(ChildWhModel selectItem)
    {
        // Returns early without a child id, without measurements, or while the chart width has not
        // been reported yet (0.1 or less).
        if (selectItem.Id == 0)
            return;

        if (selectItem.Measurements.WeightHeightMeasurement.Count == 0)
            return;

        if (MainChartWidth <= 0.1f)
            return;

        // One twelfth of the visible width per month, so twelve months fill the view. For example,
        // a width of 360 and a margin of 40 give (360 - 20) / 12 = 28.33 per month.
        var width = ((MainChartWidth - MainChartMargin / 2f) / 12f);

        float months = 1;

        if (SelectedMeasurements.Count > 0)
        {
            // The age of the last entry sets the span. With no entries, or an age of 12 or less,
            // twelve months are used.
            months = SelectedMeasurements.Last().Age;
        }

        if (months <= 12)
            months = 12f;

        // Continuing the example, an age of 18 gives 28.33 * 18 + 20 = 530 as the scroll content
        // width.
        ScrollViewWidth = (width * months) + MainChartMargin / 2f;
        await DoScroll();
    }

    /// <summary>
    /// Jumps to the start without animation, waits 250 ms, and then animates to the right end when
    /// the content is wider than the view. In the example above the offset is 530 - 360 = 170.
    /// After another 250 ms it selects the chart's last entry and redraws.
    /// </summary>
    private async Task DoScroll()
    {
        // Wait for everything to render;
        if (ChartScrollView != null)
        {
            await ChartScrollView.ScrollToAsync(0, 0, false);

            await Task.Delay(250);

            if (MainChartWidth < ScrollViewWidth)
            {
                await ChartScrollView.ScrollToAsync(ScrollViewWidth - MainChartWidth, 0, true);
            }
        }

        await Task.Delay(250);

        BrivanoLineChart? chart = ChartView?.Chart;
        chart?.SelectLastEntry();

        ChartView?.InvalidateSurface();
    }

    /// <summary>
    /// IsLoading stays true while the work runs. When InternetAccess returns false nothing is
    /// fetched and IsLoading is cleared at the end.
    /// </summary>
    public async Task ReloadMeasurements(int childId)
    {
        IsLoading = true;

        if (InternetConnectionHelper.InternetAccess(DialogService, true))
        {
            // The birth date comes from the member's stored children. First throws if childId is
            // not among them.
            var measurementResult = await clubAppMeasurement.GetMeasurement(childId,
                    memberService.GetUserDetails().Children.First(x => x.ChildId == childId).BirthDate);

            if (measurementResult != null && measurementResult.WasSuccessful && measurementResult.Model != null)
            {
                SelectedChild.Measurements = measurementResult.Model;
            }
            else
            {
                // An unsuccessful result shows its error message, clears IsLoading and stops, so
                // the chart and recommendations keep their previous state.
                await DialogService.ShowAlertAsync(measurementResult.ErrorMessage, null, AppResources.Ok);
                IsLoading = false;
                return;
            }

            if (SelectedChild.Measurements?.WeightHeightMeasurement is {Count: > 0})
            {
                // Sorts in place, from oldest to newest, so the chart entries run in date order
                // and the loops below finish on the newest values.
                SelectedChild.Measurements.WeightHeightMeasurement.Sort((s1, s2) => s1.Date.CompareTo(s2.Date));

                double latestRegisteredHeight = 0;
                double latestRegisteredWeight = 0;

                // Each loop keeps overwriting, so the last measurement with a positive value wins.
                // For example, with January (height 60, weight 6) and March (height 0, weight 7),
                // height is 60 and weight is 7. The positive check uses the metric field even when
                // the imperial short value is shown.
                foreach (Measurement measurement in SelectedChild.Measurements.WeightHeightMeasurement)
                {
                    if (measurement.Height > 0)
                    {
                        latestRegisteredHeight = settingsService.UseMetricSystem ? measurement.HeightShort : measurement.ImperialHeightShort;
                    }
                }

                foreach (Measurement measurement in SelectedChild.Measurements.WeightHeightMeasurement)
                {
                    if (measurement.Weight > 0)
                    {
                        latestRegisteredWeight = settingsService.UseMetricSystem ? measurement.WeightShort : measurement.ImperialWeightShort;
                    }
                }

                LatestRegisteredHeight = latestRegisteredHeight;
                LatestRegisteredWeight = latestRegisteredWeight;
            }
            else
            {
                LatestRegisteredWeight = 0;
                LatestRegisteredHeight = 0;
            }

            // Rebuilds the chart entries from the data just loaded. The current weight or height
            // button choice is kept.
            ApplySelectedMeasurements();

            if (!InitiallyLoaded)
            {
                InitiallyLoaded = true;
            }

            if (SelectedChild.Measurements != null)
            {
                // The intro is shown when the child has no measurements at all.
                ShowIntro = SelectedChild.Measurements.WeightHeightMeasurement.Count == 0;
            }

            // Recommendations are requested only when the backend flag is set and the child has
            // measurements. Any other case hides the section.
            if (ShowDiaperRecommendationFunction && !ShowIntro)
            {
                var recommendations = await clubAppProductRecommendations.Products(childId);

                if (recommendations is { WasSuccessful: true, Model.Count: > 0 })
                {
                    ShowProductRecommendation = true;
                    // The section is made visible first, and the carousel is filled 250 ms later.
                    // The first product becomes the selected item that GoToDiaperWebAsync opens.
                    await Task.Delay(250);
                    CarouselItems = new ObservableCollection<ProductsItem>(recommendations.Model);
                    SelectedCarouselItem = CarouselItems[0];
                }
                else
                {
                    ShowProductRecommendation = false;
                }

            }
            else
            {
                ShowProductRecommendation = false;
            }
        }

        IsLoading = false;
    }

    private async Task AddWeightAndHeightAsync()
    {
        // Resolves the add/edit view from the service container. It passes the children collection
        // and this view model as query attributes before pushing the view modally.
        WeightHeightAddEditView view = ServiceHelper.GetService<WeightHeightAddEditView>();
        ((WeightHeightAddEditViewModel)view.BindingContext).ApplyQueryAttributes(new Dictionary<string, object>
        {
            {
                "CollectionOfChildWHModel", Children
            },
            {
                "WeightHeightViewModel", this
            }
        });

        await PushModal(view);

    }

    private async Task ViewHistoryAsync()
    {
        // Without a selected child (Id 0) there is no history to open, so navigation is skipped.
        if (SelectedChild.Id == 0)
        {
            return;
        }

        await GoToAsync("WeightHeightHistoryView", new Dictionary<string, object>
        {
            {
                "ChildWhModel", SelectedChild
            }
        });
    }

    private async Task GoToDiaperWebAsync()
    {
        // The analytics event is logged on every call, even when the selected product has no URL.
        AnalyticsService.LogEvent("GoToExternalBrowser", "TargetName", "ProductInfoWeb");

        if (!string.IsNullOrEmpty(SelectedCarouselItem.PageUrl))
        {
            // Opens the product page in the external browser, with parameters appended by
            // AppendUtmParams, which receives this class name.
            await Launcher.OpenAsync(new Uri(FireBaseAnalyticsEvents.AppendUtmParams(SelectedCarouselItem.PageUrl, GetType().Name)));
        }

        await Task.FromResult(true);
    }


    /// <summary>
    /// Called by the view once the chart is laid out. CalculateScrollViewWidth stays a no-op until
    /// this width is above 0.1.
    /// </summary>
    public void SetScrollableChartWidth(float chartWidth)
    {
        MainChartWidth = chartWidth;
    }

    /// <summary>
    /// Half of this margin is subtracted from the visible width and added back to the scroll width
    /// in CalculateScrollViewWidth.
    /// </summary>
    public void SetScrollableChartMargin(float chartMargin)
    {
        MainChartMargin = chartMargin;
    }

    /// <summary>
    /// The menu is rebuilt only on first appearance or when a reload is flagged.
    /// </summary>
    public override async Task OnAppearingAsync()
    {
        if (FirstTimeAppearing || ReloadNeededOnAppearing)
        {
            AddChildrenToMenu();
        }

        // Covers the case where no child has been picked yet. After AddChildrenToMenu has run with
        // children, SelectedChild is already the first child, so the else branch reloads it and
        // resets the view to weight.
        if (SelectedChild.Id == 0 && Children.Count > 0)
        {
            Children[0].IsSelected = true;
            SelectedChild = Children[0];
            await ReloadMeasurements(Children[0].Id);
        }
        else
        {
            if (Children.Count > 0)
            {
                WeightButtonIsSelected = true;
                HeightButtonIsSelected = false;

                if (SelectedChild.Id != 0)
                {
                    await ReloadMeasurements(SelectedChild.Id);
                }
            }
        }

        await base.OnAppearingAsync();
    }
}
