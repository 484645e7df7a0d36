using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvriLia.Shared.Resources.Translations;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Shared.ViewModels
{
    /// <summary>
    /// Innehåller funktioner för att hantera mallvyer
    /// </summary>
    public partial class TemplateBaseViewModel : BaseViewModel, ITemplateBaseViewModel
    {
        /// <summary>
        /// Det mallobjekt som är aktivt och visas på skärmen
        /// </summary>
        [ObservableProperty]
        TemplateObject selectedTemplateType;

        /// <summary>
        /// Håller rätt mallobjektkoll på vilket mallobjekt vi är på
        /// </summary>
        private int currentIndex = 0;

        /// <summary>
        /// Lista med mallobjekt som används för att navigera mellan mallvyer
        /// </summary>
        [ObservableProperty]
        ObservableCollection<TemplateObject> templates = new();

        /// <summary>
        /// Namn på mallflödet som ska loggas i analytics
        /// </summary>
        private string eventTemplateFlowName = "";

        protected TemplateBaseViewModel(IDialogService dialogService, IAnalyticsService analyticsService,
                                        IInternetConnectionHelper internetConnectionHelper, ILogService logService,
                                        IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
        }

        /// <inheritdoc />
        public override ICommand NavBackCommand => new RelayCommand(async () => { await TemplateGoBack(false); });

        /// <inheritdoc />
        public ICommand TemplateNextCommand => new RelayCommand(async () => { await TemplateNext(); });

        /// <inheritdoc />
        public ICommand TemplateValidateStepCommand => new RelayCommand(() => { TemplateValidateStep(); });

        /// <inheritdoc />
        public ICommand CancelCommand => new RelayCommand(async () => { await TemplateCancel(); });

        /// <inheritdoc />
        public ICommand TemplateSwipeBackCommand => new RelayCommand<bool?>(async (swipe) => { await TemplateGoBack(swipe ?? true); }); // a swipe recognizer sends no parameter

        /// <inheritdoc />
        public ICommand TemplateSkipCommand => new RelayCommand(async () => { await TemplateSkip(); });

        /// <summary>
        /// Hämtar mallobjektet som motsvarar angiven mallåtgärd
        /// </summary>
        /// <param name="templateType">Mallåtgärd som ska hämtas</param>
        public TemplateObject GetTemplate(int templateType) => Templates.FirstOrDefault(t => t.TemplateType == templateType);

        /// <summary>
        /// Skapar en illusion att det går att navigera till en annan mallvy
        /// </summary>
        /// <param name="templateType">Mallåtgärden som mallvyn ska navigeras till</param>
        public async Task FakeNavigationForward(int? templateType = null)
        {
            // The Forward animation is sent first and the step is swapped only after the 150 ms
            // pause, so the outgoing view animates out before the new template is bound and faded
            // in.
            WeakReferenceMessenger.Default.Send(new TmTemplateNavigateMessage(AnimationAction.Forward));
            await Task.Delay(150);
            WeakReferenceMessenger.Default.Send(new TmTemplateNavigateMessage(AnimationAction.FadeIn));

            // With a template type, the first template with that type becomes current; if none
            // matches, the index and selected template stay unchanged.
            if (templateType.HasValue)
            {
                for (int t = 0; t < Templates.Count; t++)
                {
                    if (Templates[t].TemplateType == templateType)
                    {
                        CurrentIndex = t;
                        SelectedTemplateType = Templates[CurrentIndex];
                        break;
                    }
                }
            }
            else
                SelectedTemplateType = MoveNext;
            await Task.FromResult(true);
        }

        /// <summary>
        /// Skapar en illusion att det går att navigera till en annan mallvy
        /// </summary>
        public async Task FakeNavigationPrevious()
        {
            // Same ordering as the forward case: animate out, wait 150 ms, fade in, then swap the
            // selected template.
            WeakReferenceMessenger.Default.Send(new TmTemplateNavigateMessage(AnimationAction.Back));
            await Task.Delay(150);
            WeakReferenceMessenger.Default.Send(new TmTemplateNavigateMessage(AnimationAction.FadeIn));
            //Sätt rätt mallobjekt att visa
            SelectedTemplateType = MovePrevious;

            await Task.FromResult(true);
        }

        /// <summary>
        /// Meddelar att de mallberoende egenskaperna har ändrats och validerar steget
        /// </summary>
        partial void OnSelectedTemplateTypeChanged(TemplateObject value)
        {
            // Every listed property is derived from the selected template or the index, so all of
            // them must be raised here or the bound buttons and titles keep showing the previous
            // step.
            OnPropertyChanged(nameof(StepTitle));
            OnPropertyChanged(nameof(ShowSkipButton));
            OnPropertyChanged(nameof(AlignedScrollView));
            OnPropertyChanged(nameof(NextButtonTitle));
            OnPropertyChanged(nameof(SkipButtonTitle));
            OnPropertyChanged(nameof(ShowProgressIndicator));
            OnPropertyChanged(nameof(ShowBackButton));
            OnPropertyChanged(nameof(ShowNextButton));
            OnPropertyChanged(nameof(NextAndSkipIsVisible));
            OnPropertyChanged(nameof(OnlyNextButtonIsVisible));
            // Validation runs on every step change, so a subclass override is called each time a
            // template becomes selected.
            TemplateValidateStep();
        }

        /// <summary>
        /// Meddelar att stegtiteln har ändrats när mallistan byts ut
        /// </summary>
        partial void OnTemplatesChanged(ObservableCollection<TemplateObject> value)
        {
            OnPropertyChanged(nameof(StepTitle));
        }

        #region TemplateBaseViewModel methods
        /// <summary>
        /// Ta bort en mall om den finns med i mallobjektlistans
        /// </summary>
        /// <param name="templateRemove">mall att kolla om den finns och ta bort</param>
        protected virtual void RemoveTemplateIfExists(int templateRemove)
        {
            for (int t = 0; t < Templates.Count; t++)
            {
                //Om mallen finns med i listan så ta bort mallen, den behövs inte
                if (Templates[t].TemplateType == templateRemove)
                {
                    // Only the first matching template is removed; a duplicate later in the list
                    // would remain.
                    Templates.RemoveAt(t);
                    return;
                }
            }
        }

        /// <summary>
        /// Insert a template to templalist if not exists
        /// </summary>
        /// <param name="templateInsert">template to be insert to templatelist</param>
        /// <param name="templateAfter">template to insert templateInsert after</param>
        protected virtual void InsertTemplateIfNotExists(TemplateObject templateInsert, TemplateObject templateAfter)
        {
            //Om mallen inte finns med i listan så lägg till den
            if (Templates.All(x => x.TemplateType != templateInsert.TemplateType))
                Templates.Insert(Templates.IndexOf(templateAfter) + 1, templateInsert);
        }

        /// <summary>
        /// Funktion för att gå till nästa mallvy, vid slutet av listan av mallobjekt så kommer skapa nytt ärende
        /// </summary>
        protected virtual async Task TemplateSkip()
        {
            //Logga i analytics vilket klick som gjorts i mallflödet
            if (!string.IsNullOrEmpty(eventTemplateFlowName))
                AnalyticsService.LogEvent(eventTemplateFlowName, Current.TemplateName, "ClickSkip");
            // Skip logs the click before navigating, so Current.TemplateName is the step being
            // skipped.
            await FakeNavigationForward();
        }

        /// <summary>
        /// Funktion för att gå till nästa mallvy, vid slutet av listan av mallobjekt så kommer skapa nytt ärende
        /// </summary>
        protected virtual async Task TemplateNext()
        {
            // Next navigates before logging, so Current.TemplateName here is the step arrived at,
            // not the one left.
            await FakeNavigationForward();
            //Logga i analytics vilket klick som gjorts i mallflödet
            if (!string.IsNullOrEmpty(eventTemplateFlowName))
                AnalyticsService.LogEvent(eventTemplateFlowName, Current.TemplateName, "ClickNext");
        }

        /// <summary>
        /// Validera steget som vi är på, är det ok tillåt att gå vidare till nästa mallvy, om inte visa valideringsfel
        /// </summary>
        protected virtual bool TemplateValidateStep()
        {
            return true;
        }

        /// <summary>
        /// Funktion för att gå till föregående mallvy eller lämna ett ärende
        /// </summary>
        protected virtual async Task<bool> TemplateGoBack(bool swipe)
        {
            //Vi är ej på första iden i mallobjektslistan föliktilgen vill vi gå bakåt
            if (CurrentIndex > 0)
            {
                WeakReferenceMessenger.Default.Send(new TmTemplateNavigateMessage(AnimationAction.Back));
                await Task.Delay(150);
                WeakReferenceMessenger.Default.Send(new TmTemplateNavigateMessage(AnimationAction.FadeIn));
                //Sätt rätt mallobjekt att visa
                SelectedTemplateType = MovePrevious;
            }
            else
                await GoBack();
            return true;
        }

        /// <summary>
        /// Funktion för att gå till gå tillbaks till förgående vy
        /// </summary>
        protected virtual async Task TemplateCancel()
        {
            await Task.FromResult(true);
        }
        #endregion

        /// <summary>
        /// Håller koll på vilken plats i mallobjektlista vi är på, vid sätter så visar vi den aktuella
        /// templateobjekten
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                //Kolla om indexet är för stort i förhållande till mallistan
                if (currentIndex > Templates.Count - 1)
                    currentIndex = (Templates.Count - 1);
                //Kollar om indexet är för litet i förhållande till mallistan
                if (currentIndex < 0)
                    currentIndex = 0;
                return currentIndex;
            }
            set
            {
                // Setting the index always reselects the template at the clamped index, so
                // assigning past either end lands on the first or last step.
                SetProperty(ref currentIndex, value);
                SelectedTemplateType = Templates[CurrentIndex];
                OnPropertyChanged("StepTitle");
            }
        }

        /// <summary>
        /// Returnera nästa template objekt i mallobjektlistan
        /// </summary>
        private TemplateObject MoveNext
        {
            get
            {
                // Increment goes through the clamping getter and setter, so moving past the last
                // template stays on it; e.g. with 3 templates at index 2, the index remains 2.
                CurrentIndex++;
                return Templates[CurrentIndex];
            }
        }

        /// <summary>
        /// Returnera föregående template objekt i mallobjektlistan
        /// </summary>
        private TemplateObject MovePrevious
        {
            get
            {
                // Decrement is clamped to 0 by the getter, so calling this on the first step stays
                // on the first template.
                CurrentIndex--;
                return Templates[CurrentIndex];
            }
        }

        /// <summary>
        /// Returnera det nuvarande templateobjektet vi på
        /// </summary>
        public TemplateObject Current => Templates[CurrentIndex];

        #region ITemplateBaseViewModel

        /// <summary>
        /// Shown as a one-based position; e.g. index 1 of 4 templates gives the values 2 and 4 to
        /// the format string.
        /// </summary>
        public virtual string StepTitle => string.Format(TmResources.Step_Title, (CurrentIndex + 1), Templates.Count);
        public virtual string NextButtonTitle
        {
            get
            {
                // The last step shows Save instead of Next; e.g. with 4 templates this is index 3.
                if ((CurrentIndex + 1) == Templates.Count)
                    return TmResources.Save;
                return TmResources.Next;
            }
        }
        public virtual string SkipButtonTitle
        {
            get
            {
                int index = CurrentIndex + 1;
                int totalTemplateCount = Templates.Count;

                return TmResources.Not_Right_Now;
            }
        }

        /// <summary>
        /// Hämta och sätt vilken eventtemplateFlowName vi vill ska skickas med till analytics i Log Event
        /// m.m om användaren har tryckt på next/skip etc
        /// </summary>
        public virtual string EventTemplateFlowName
        {
            get => eventTemplateFlowName;
            set => SetProperty(ref eventTemplateFlowName, value);
        }
        public virtual bool ShowSkipButton => false;
        public virtual bool AlignedScrollView => false;
        public virtual bool ShowProgressIndicator => true;
        public virtual bool ShowBackButton => true;
        public virtual bool ShowNextButton => true;

        /// <summary>
        /// Bool to Indicate wheather NextStepButton and Step must be visible or not.
        /// </summary>
        public virtual bool NextAndSkipIsVisible => ShowSkipButton;

        /// <summary>
        /// Bool to Indicate wheather NextStepButton and Step must be visible or not.
        /// </summary>
        public virtual bool OnlyNextButtonIsVisible => !ShowSkipButton;
        #endregion
    }

    /// <summary>
    /// Klass som beskriver meddelandet som skickas via messengern för att styra hur mallvyerna
    /// navigeras i mallviewsen
    /// </summary>
    public class TmTemplateNavigateMessage : ValueChangedMessage<AnimationAction>
    {
        public TmTemplateNavigateMessage(AnimationAction animationAction) : base(animationAction)
        {
        }
    }
}
