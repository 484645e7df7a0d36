/*
 * Lets the user pick a due-date calculation method, a reference date and, for some methods, a
 * second argument, and recomputes an estimated due date whenever any of these changes. The
 * relevant setters send a CalculateDueDateRecalculateMessage, which this instance receives itself
 * through WeakReferenceMessenger and answers by running CalculateDueDate. The methods are loaded
 * on the first appearance only, and selecting one starts the first calculation. UpdateDateCommand
 * returns the computed date by navigating back and then sending a CalculatedDateMessage. CleanUp
 * removes the message registration.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarriTix.Messages;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using EvriLia.Maui.Models;
using EvriLia.Shared;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;
using Command = Microsoft.Maui.Controls.Command;

namespace GarriTix.ViewModels.Settings
{
    public class CalculateDueDateViewModel : BaseViewModel
    {
        private readonly ICalculationDueDateService calculationDueDateService;
        private ObservableCollection<DueDateCalculationMethod> _calculationMethods;
        private DueDateCalculationMethod _selectedCalculationMethod;
        private DateTime _calculateDate;
        private ObservableCollection<PickerItem> _calculationArgumentsTwoList;
        private PickerItem _selectedCalculateArgumentTwo;
        private bool _showArgumentTwo;
        private DateTime? _resultDate;
        private string _resultDateText;
        private string _infoText;
        /// <summary>
        /// True only while ResultDate holds a successfully calculated date; it gates the update
        /// action.
        /// </summary>
        private bool _updateIsValid;

        public CalculateDueDateViewModel(ICalculationDueDateService calculationDueDateService, IDialogService dialogService, IAnalyticsService analyticsService, 
            IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions) 
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            _calculationMethods = new ObservableCollection<DueDateCalculationMethod>();
            _calculationArgumentsTwoList = new ObservableCollection<PickerItem>();
            _resultDateText = "";
            _infoText = "";

            ShowNavbarBackButton = true;

            this.CalculationMethods = new ObservableCollection<DueDateCalculationMethod>();
            // Enables cross-thread access for this collection instance, handled by the inherited
            // ObservableCollectionCallback.
            BindingBase.EnableCollectionSynchronization(this.CalculationMethods, null, ObservableCollectionCallback);
            this.calculationDueDateService = calculationDueDateService;
            this._calculateDate = DateTime.Now;
            // The handler ignores the message contents and recalculates from the current fields.
            // It stays registered until CleanUp unregisters it.
            WeakReferenceMessenger.Default.Register<CalculateDueDateRecalculateMessage>(this,async(r,m) => await CalculateDueDate());
        }

        public override void CleanUp()
        {
            WeakReferenceMessenger.Default.Unregister<CalculateDueDateRecalculateMessage>(this);
            base.CleanUp();
        }

        public override async Task OnAppearingAsync()
        {
            // Methods load only on the first appearance, so returning from another page keeps the
            // current selection and result.
            if (FirstTimeAppearing)
            {
                await LoadMethods();
            }

            await base.OnAppearingAsync();
        }

        public ICommand UpdateDateCommand
        {
            get
            {
                return new Command<object>(async(e) => await UpdateDateAsync());
            }
        }
        public ObservableCollection<DueDateCalculationMethod> CalculationMethods
        {
            get
            {
                return _calculationMethods;
            }
            set
            {
                SetProperty(ref _calculationMethods, value);
            }
        }

        public DueDateCalculationMethod SelectedCalculationMethod
        {
            get
            {
                return _selectedCalculationMethod;
            }
            set
            {
                SetProperty(ref _selectedCalculationMethod, value);
                // The new value is read straight after it is stored, so it must not be null. A
                // method with a second-argument list shows the picker and gets a fresh list, and
                // that list's setter picks the selection. Otherwise the picker is hidden and the
                // existing list is emptied in place.
                if (_selectedCalculationMethod.CalculateArgumentTwoList.Any())
                {
                    ShowArgumentTwo = true;
                    CalculationArgumentsTwoList = new ObservableCollection<PickerItem>(_selectedCalculationMethod.CalculateArgumentTwoList);
                }
                else
                {
                    ShowArgumentTwo = false;
                    CalculationArgumentsTwoList.Clear();
                }
                // When a list was just assigned, SelectedCalculateArgumentTwo has already sent a
                // message, so one method change can trigger two recalculations. Each one reruns
                // CalculateDueDate from the current fields.
                WeakReferenceMessenger.Default.Send(new CalculateDueDateRecalculateMessage(true));
            }
        }

        public DateTime CalculateDate
        {
            get
            {
                return _calculateDate;
            }
            set
            {
                SetProperty(ref _calculateDate, value);
                WeakReferenceMessenger.Default.Send(new CalculateDueDateRecalculateMessage(true));
            }
        }

        public ObservableCollection<PickerItem> CalculationArgumentsTwoList
        {
            get
            {
                return _calculationArgumentsTwoList;
            }
            set
            {
                SetProperty(ref _calculationArgumentsTwoList, value);
                // An empty list leaves the previous selection untouched. Otherwise the entry
                // flagged IsDefaultValue is chosen, or failing that the first one: for [A,
                // B(default)] B is selected, and for [A, B] A is.
                if (_calculationArgumentsTwoList.Any())
                {
                    if (_calculationArgumentsTwoList.Any(x => x.IsDefaultValue))
                    {
                        SelectedCalculateArgumentTwo = _calculationArgumentsTwoList.First(x => x.IsDefaultValue);
                    }
                    else
                    {
                        SelectedCalculateArgumentTwo = _calculationArgumentsTwoList[0];
                    }
                }
            }
        }
        public PickerItem SelectedCalculateArgumentTwo
        {
            get
            {
                return _selectedCalculateArgumentTwo;
            }
            set
            {
                SetProperty(ref _selectedCalculateArgumentTwo, value);
                WeakReferenceMessenger.Default.Send(new CalculateDueDateRecalculateMessage(true));
            }
        }

        public bool ShowArgumentTwo
        {
            get
            {
                return _showArgumentTwo;
            }
            set
            {
                SetProperty(ref _showArgumentTwo, value);
            }
        }

        public DateTime? ResultDate
        {
            get
            {
                return _resultDate;
            }
            set
            {
                SetProperty(ref _resultDate, value);
            }
        }

        public string ResultDateText
        {
            get
            {
                return _resultDateText;
            }
            set
            {
                SetProperty(ref _resultDateText, value);
            }
        }

        public string InfoText
        {
            get
            {
                return _infoText;
            }
            set
            {
                SetProperty(ref _infoText, value);
            }
        }

        public bool UpdateIsValid
        {
            get
            {
                return _updateIsValid;
            }
            set
            {
                SetProperty(ref _updateIsValid, value);
            }
        }
        private async Task<bool> LoadMethods()
        {
            // The service call is synchronous, and IsLoading is cleared right after it whatever
            // the outcome.
            var result = calculationDueDateService.GetCalculateDueDateMethods();
            IsLoading = false;
            if (!result.WasSuccessful || result.Model == null)
            {
                await DialogService.ShowAlertAsync(result.ErrorMessage, null, AppResources.Ok);
                return false;
            }
            // The default-flagged method is selected, or else the first one, and that setter fills
            // the second-argument picker and starts the first calculation.
            CalculationMethods = new ObservableCollection<DueDateCalculationMethod>(result?.Model);
            if (CalculationMethods.Any(x => x.CalculationMethod.IsDefaultValue))
            {
                SelectedCalculationMethod = CalculationMethods.First(x => x.CalculationMethod.IsDefaultValue);
            }
            else
            {
                SelectedCalculationMethod = CalculationMethods[0];
            }
            
            return true;
        }

        private async Task CalculateDueDate()
        {
            // The result is cleared and the fill-out hint shown first, so every early return below
            // leaves the page in its empty state with the update action disabled.
            var calculationRequest = new PregnancyInfo();
            ResultDate = null;
            ResultDateText = string.Empty;
            InfoText = AppResources.Fill_Out_The_Form_Above_To_Calculate_The_Date_Of_Birth;
            UpdateIsValid = false;
            if (_selectedCalculationMethod == null) return;
            calculationRequest.CalculationMethod = _selectedCalculationMethod.CalculationMethod;
            calculationRequest.CalculateDate = _calculateDate;
            // The second argument is attached only when one is selected; without it the request
            // goes out with just the method and the date.
            if (_selectedCalculateArgumentTwo != null)
            {
                calculationRequest.CalculateArgumentTwo = _selectedCalculateArgumentTwo;
                if ((DueDateCalculationTypeMethod)_selectedCalculationMethod.CalculationMethod.ItemValue ==
                    DueDateCalculationTypeMethod.FirstDayLastMenstrualPeriod
                    || (DueDateCalculationTypeMethod)_selectedCalculationMethod.CalculationMethod.ItemValue ==
                    DueDateCalculationTypeMethod.Ivf)
                {
                    if(_selectedCalculateArgumentTwo == null) return;
                }
            }

            // IsLoading brackets the synchronous service call.
            IsLoading = true;
            var calculateDueDateResult = calculationDueDateService.CalculateDueDate(calculationRequest);
            IsLoading = false;
            if (!calculateDueDateResult.WasSuccessful)
            {
                await DialogService.ShowAlertAsync(calculateDueDateResult.ErrorMessage, null, AppResources.Ok);
                return;
            }

            InfoText = AppResources.Please_Note_Due_Date_Is_Only_An_Estimate_And_More;
            ResultDate = calculateDueDateResult.Model;
            // The text uses the current culture's short date pattern.
            ResultDateText = ResultDate.Value.ToShortDateString();
            UpdateIsValid = true;
        }

        private async Task UpdateDateAsync()
        {
            // Without a calculated date there's nothing to return, so the command does nothing.
            if (!ResultDate.HasValue)
                return;
            // Sent after going back: Shell gives the previous page its query again on the way back,
            // which would overwrite a date received before.
            await GoBack();
            WeakReferenceMessenger.Default.Send(new CalculatedDateMessage(ResultDate.Value));

        }
    }
}
