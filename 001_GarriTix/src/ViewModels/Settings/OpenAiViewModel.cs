/*
 * Holds the chat page's question input and its message log. ChatCommand runs Chat, which moves the
 * trimmed question into MessagesLog, clears the input and scrolls the page's ScrollView to the end
 * when the page has set one. IsValid follows the question text.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Settings
{
    /// <summary>
    /// The chat page: a question is added to the message log, which the page lists and scrolls to.
    /// </summary>
    public partial class OpenAiViewModel : BaseViewModel
    {
        [ObservableProperty] private string question = "";
        [ObservableProperty] private bool onlyBrivanoData = true;
        [ObservableProperty] private bool showLog;
        [ObservableProperty] private string rankscoreText = "";
        [ObservableProperty] private string semanticAnswer = "";

        public OpenAiViewModel(IDialogService dialogService, IAnalyticsService analyticsService,
            IInternetConnectionHelper internetConnectionHelper, ILogService logService, IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
        {
            ShowNavbarBackButton = true;
        }

        public ScrollView ScrollView { get; set; }

        public ObservableCollection<ChatLog> MessagesLog { get; } = new();

        /// <summary>
        /// Builds a new command object each time the property is read.
        /// </summary>
        public ICommand ChatCommand => new AsyncRelayCommand(Chat);

        /// <summary>
        /// The source generator calls this after Question changes. IsValid is true only for text
        /// that is not whitespace, so clearing Question in Chat sets it back to false.
        /// </summary>
        partial void OnQuestionChanged(string value) => IsValid = !string.IsNullOrWhiteSpace(value);

        private async Task Chat()
        {
            // A blank or whitespace question adds nothing to the log.
            if (string.IsNullOrWhiteSpace(Question))
                return;
            // Each entry keeps the trimmed text, the default text colour and a 40-unit left
            // margin.
            var log = new ChatLog { Message = Question.Trim(), TextColor = AppColors.DefaultTextColor, MarginTyp = new Thickness(40, 4, 0, 4) };
            MessagesLog.Add(log);
            Question = "";
            // ScrollView is set by the page, and null skips scrolling. Asking for the largest
            // possible y offset lands the view at the bottom, where the new message is.
            if (ScrollView != null)
                await ScrollView.ScrollToAsync(0, double.MaxValue, true);
        }
    }

    /// <summary>
    /// One log entry: the text with the colour and margin the page uses to show it.
    /// </summary>
    public class ChatLog
    {
        public string Message { get; set; }

        public Color TextColor { get; set; }

        public Thickness MarginTyp { get; set; }
    }
}
