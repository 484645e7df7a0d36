/*
 * Wraps a MAUI Editor in a ContentView and adds a title, a border whose colour follows focus, a
 * character counter, validation icons with an error label, and an optional speech-to-text button.
 * Most bindable properties have a change callback that pushes the new value onto one named child
 * from the XAML. Typed text flows from the inner Editor into Text through Editor_TextChanged,
 * which also refreshes the counter and runs TextChangeCommand. Losing focus runs
 * ShowValidationAndErrorInfo, which chooses the visible validation elements from
 * ShowValidationMessagesMode and from whether the error label has text. Tapping the microphone
 * toggles recognition: the tap handler and OnUnloaded share the micIsOn flag and the cancellation
 * source. Recognition events write into the inner Editor, and that text flows back into Text the
 * same way typing does.
 */
using System.Windows.Input;
using Acr.UserDialogs;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Media;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using System.Globalization;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using Color = Microsoft.Maui.Graphics.Color;

namespace EvriLia.Maui.Controls;

/// <summary>
/// Multiline textbox for data entry with modern and simple design. Has build in validation, copy and paste and more
/// </summary>
public partial class TmEditor : ContentView
{
    /// <summary>
    /// Resolved once in the constructor and used for subscribing, starting and stopping
    /// recognition.
    /// </summary>
    private readonly ISpeechToText speechToText;
    /// <summary>
    /// Toggle state shared by SpeakToText_Tapped and OnUnloaded; true between a successful start
    /// tap and the next stop tap or unload.
    /// </summary>
    private bool micIsOn = false;

    #region Style bindable properties
#pragma warning disable CS1591 // Ignore missing xml comments
    /// <summary>
    /// Each property's change callback runs only when the stored value actually changes, so a
    /// default value is never pushed to the child control until something assigns a different one.
    /// </summary>
    public static readonly BindableProperty ControlStyleProperty = BindableProperty.Create(nameof(ControlStyle), typeof(Style), typeof(TmEditor), null, BindingMode.OneWayToSource, propertyChanged: ControlStylePropertyChanged);
    public static readonly BindableProperty MaxCharsLabelStyleProperty = BindableProperty.CreateAttached(nameof(MaxCharsLabelStyle), typeof(Style), typeof(TmEditor), null, BindingMode.OneWayToSource, propertyChanged: MaxCharsLabelStylePropertyChanged);
    public static readonly BindableProperty ImgErrorNotifyStyleProperty = BindableProperty.CreateAttached(nameof(ImgErrorNotifyStyle), typeof(Style), typeof(TmEditor), null, BindingMode.OneWayToSource, propertyChanged: ImgErrorNotifyStylePropertyChanged);
    public static readonly BindableProperty ImgOkNotifyStyleProperty = BindableProperty.CreateAttached(nameof(ImgOkNotifyStyle), typeof(Style), typeof(TmEditor), null, BindingMode.OneWayToSource, propertyChanged: ImgOkNotifyStylePropertyChanged);
    public static readonly BindableProperty ErrorLabelStyleProperty = BindableProperty.CreateAttached(nameof(ErrorLabelStyle), typeof(Style), typeof(TmEditor), null, BindingMode.OneWayToSource, propertyChanged: ErrorLabelStylePropertyChanged);
    public static readonly BindableProperty TitleLabelStyleProperty = BindableProperty.CreateAttached(nameof(TitleLabelStyle), typeof(Style), typeof(TmEditor), null, BindingMode.OneWay, propertyChanged: TitleLabelStylePropertyChanged);
    public static readonly BindableProperty BorderStyleProperty = BindableProperty.CreateAttached(nameof(BorderStyle), typeof(Style), typeof(TmEditor), null, BindingMode.OneWayToSource, propertyChanged: BorderStylePropertyChanged);
    public static readonly BindableProperty EntryStyleProperty = BindableProperty.Create(nameof(EntryStyle), typeof(Style), typeof(TmEditor), null, BindingMode.OneWay, propertyChanged: EntryStylePropertyChanged);
    /// <summary>
    /// This property and TextChangeCommandProperty are registered under the same name string; each
    /// is still a distinct BindableProperty object, and its CLR wrapper reads and writes that
    /// object.
    /// </summary>
    public static readonly BindableProperty CompleteCommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TmEditor), null, BindingMode.OneWay);
    public static readonly BindableProperty TextChangeCommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(TmEditor), null, BindingMode.OneWay);
    /// <summary>
    /// Keyboard.Default is the starting value, and the callback copies any later value onto the
    /// inner Editor.
    /// </summary>
    public static BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(ContentView), Keyboard.Default, BindingMode.OneWayToSource, propertyChanged: HandleKeyboardPropertyChanged);
    /// <summary>
    /// Changes to Text are copied into the inner Editor, and Editor_TextChanged copies the editor's
    /// text back; the inequality check in the Text setter stops that round trip after one pass.
    /// </summary>
    public static BindableProperty TextProperty = BindableProperty.CreateAttached(nameof(Text), typeof(string), typeof(ContentView), string.Empty, BindingMode.TwoWay, propertyChanged: HandleTextPropertyChanged);
    public static BindableProperty CtlAutomationIdProperty = BindableProperty.CreateAttached(nameof(CtlAutomationId), typeof(string), typeof(ContentView), string.Empty, BindingMode.OneWayToSource, propertyChanged: HandleCtlAutomationIdPropertyChanged);
    public static BindableProperty EntryTitleProperty = BindableProperty.CreateAttached(nameof(EntryTitle), typeof(string), typeof(ContentView), string.Empty, BindingMode.OneWay, propertyChanged: HandleEntryTitlePropertyChanged);
    public static BindableProperty EntryErrorTextProperty = BindableProperty.CreateAttached(nameof(EntryErrorText), typeof(string), typeof(ContentView), string.Empty, BindingMode.OneWay, propertyChanged: HandleEntryErrorTextPropertyChanged);
    public static BindableProperty AutoSizeProperty = BindableProperty.CreateAttached(nameof(AutoSize), typeof(EditorAutoSizeOption), typeof(ContentView), EditorAutoSizeOption.Disabled, BindingMode.OneWay, propertyChanged: HandleAutoSizePropertyChanged);
    public static readonly BindableProperty EntryPlaceholderProperty = BindableProperty.Create(nameof(EntryPlaceholder), typeof(string), typeof(TmEditor), "", BindingMode.TwoWay, propertyChanged: EntryPlaceholderPropertyChanged);
    public static BindableProperty EntryTitleIsVisibleProperty = BindableProperty.Create(nameof(EntryTitleIsVisible), typeof(bool), typeof(ContentView), true, BindingMode.OneWayToSource, propertyChanged: HandleEntryTitleIsVisiblePropertyChanged);
    public static BindableProperty ShowValidationMessagesModeProperty = BindableProperty.Create(nameof(ShowValidationMessagesMode), typeof(int), typeof(ContentView), 0, BindingMode.OneWayToSource, propertyChanged: HandleShowValidationMessagesModePropertyChanged);
    public static BindableProperty ValidationOnTextChangeProperty = BindableProperty.Create(nameof(ValidationOnTextChange), typeof(bool), typeof(ContentView), false, BindingMode.OneWayToSource, propertyChanged: HandleValidationOnTextChangePropertyChanged);
    /// <summary>
    /// With the default int.MaxValue the callback never runs, so the counter label keeps its XAML
    /// text until a different limit is set.
    /// </summary>
    public static BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(ContentView), int.MaxValue, BindingMode.OneWayToSource, propertyChanged: HandleMaxLengthPropertyChanged);
    /// <summary>
    /// Only a change to true has an effect (it focuses the inner Editor); setting it back to false
    /// does not unfocus anything.
    /// </summary>
    public static BindableProperty HasFocusProperty = BindableProperty.CreateAttached("HasFocusProperty", typeof(bool), typeof(ContentView), false, BindingMode.OneWayToSource, propertyChanged: HandleHasFocusPropertyChanged);
    public static BindableProperty SpeakToTextIsVisibleProperty = BindableProperty.Create(nameof(SpeakToTextIsVisible), typeof(bool), typeof(ContentView), false, BindingMode.OneWayToSource, propertyChanged: SpeakToTextIsVisiblePropertyChanged);
    
    public Style MaxCharsLabelStyle
    {
        get => (Style)GetValue(MaxCharsLabelStyleProperty);
        set
        {
            if (MaxCharsLabelStyle != value)
            {
                SetValue(MaxCharsLabelStyleProperty, value);
            }
        }
    }

    /// <summary>
    /// Forwards the style onto the counter label; the ImgErrorNotify, ImgOkNotify and ErrorLabel
    /// callbacks below do the same for their own child controls.
    /// </summary>
    private static void MaxCharsLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor control = (TmEditor)bindable;
        control.MaxCharLabel.Style = (Style)newValue;
    }
    public Style ImgErrorNotifyStyle
    {
        get => (Style)GetValue(ImgErrorNotifyStyleProperty);
        set
        {
            if (ImgErrorNotifyStyle != value)
            {
                SetValue(ImgErrorNotifyStyleProperty, value);
            }
        }
    }

    private static void ImgErrorNotifyStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor control = (TmEditor)bindable;
        control.ImgErrorNotify.Style = (Style)newValue;
    }
    public Style ImgOkNotifyStyle
    {
        get => (Style)GetValue(ImgOkNotifyStyleProperty);
        set
        {
            if (ImgOkNotifyStyle != value)
            {
                SetValue(ImgOkNotifyStyleProperty, value);
            }
        }
    }
    private static void ImgOkNotifyStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor control = (TmEditor)bindable;
        control.ImgOkNotify.Style = (Style)newValue;
    }
    public Style ErrorLabelStyle
    {
        get => (Style)GetValue(ErrorLabelStyleProperty);
        set
        {
            if (ErrorLabelStyle != value)
            {
                SetValue(ErrorLabelStyleProperty, value);
            }
        }
    }
    private static void ErrorLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor control = (TmEditor)bindable;
        control.EntryErrorLabel.Style = (Style)newValue;
    }
#pragma warning restore CS1591 // Ignore missing xml comments
    #endregion

    public bool HasFocus
    {
        get => (bool)GetValue(HasFocusProperty);
        set
        {
            if (HasFocus != value)
            {
                SetValue(HasFocusProperty, value);
            }
        }
    }
    /// <summary>
    /// Focus is requested only on a change from false to true, so a second focus request needs the
    /// value to pass through false first.
    /// </summary>
    private static void HandleHasFocusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor control = (TmEditor)bindable;
        if ((bool)newValue)
            control.EditorCtrl.Focus();
    }

    #region umodified     

    /// <summary>
    /// The 'Focused' border color
    /// </summary>
    private Brush borderColorFocused = AppColors.Primary500Color;
    /// <summary>
    /// The normal 'Unfocused' border color
    /// </summary>
    private Brush borderColorUnFocused = AppColors.Gray300Color;
    
    /// <summary>
    /// For internal use. Set automaticly.
    /// </summary>
    public string EntryPlaceholder { get; set; } = "";

    /// <summary>
    /// Its token is passed to the permission request and to every start and stop call, so all
    /// speech calls share one cancellation scope for the life of this control.
    /// </summary>
    private readonly CancellationTokenSource source = new();

    /// <summary>
    /// Default constructor for TmEditor
    /// </summary>
    public TmEditor()
    {
        InitializeComponent();
        // ServiceHelper resolves the platform speech service from the app's service container.
        speechToText = ServiceHelper.GetService<ISpeechToText>();
        // Unloaded is the only point where an active recording is stopped without a tap.
        Unloaded += OnUnloaded;
    }
    
    /// <summary>
    /// Puts the microphone back into its off state if the page goes away while recording, so
    /// recognition events no longer write into this editor.
    /// </summary>
    private void OnUnloaded(object? sender, EventArgs e)
    {
        // Detaches itself first so the handler runs at most once for this subscription.
        Unloaded -= OnUnloaded;
        if (micIsOn)
        {
            micIsOn = false;
            // The same glyph and colour the stop branch of SpeakToText_Tapped sets, so the button
            // looks off if the control is shown again.
            SpeakToTextCtl.Text = "\uEA14";
            SpeakToTextCtl.TextColor = AppColors.Gray500Color;
            SpeechToText.Default.RecognitionResultUpdated -= OnRecognitionTextUpdated;
            SpeechToText.Default.RecognitionResultCompleted -= OnRecognitionTextCompleted;
            // The returned task is not awaited here, so unloading continues while the stop request
            // runs.
            speechToText.StopListenAsync(source.Token);
        }
    }

    /// <summary>
    /// Exposes the inner Editor so callers can reach members this wrapper does not forward.
    /// </summary>
    public Editor EditorControl
    {
        get => EditorCtrl;
        set => EditorCtrl = value;
    }

    /// <summary>
    /// Bind CompleteCommand to command or define a method to be executed when enter or search
    /// is clicked on the Editor. Have to do this of not using Shell
    /// </summary>
    public ICommand CompleteCommand
    {
        get => (ICommand)this.GetValue(CompleteCommandProperty); 
        set => this.SetValue(CompleteCommandProperty, value);
    }

    /// <summary>
    /// Bind TextChangeCommand to command or define a method to be executed when the text has changed on the Entry
    /// </summary>
    public ICommand TextChangeCommand
    {
        get => (ICommand)this.GetValue(TextChangeCommandProperty);
        set => this.SetValue(TextChangeCommandProperty, value);
    }

    /// <summary>
    /// Automation id
    /// </summary>
    public string CtlAutomationId
    {
        get => (string)GetValue(CtlAutomationIdProperty);
        set
        {
            if (CtlAutomationId != value)
            {
                SetValue(CtlAutomationIdProperty, value);
            }
        }
    }

    /// <summary>
    /// Text to be presented on the user interface. 
    /// </summary>
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            if (Text != value)
            {
                // SetValue raises HandleTextPropertyChanged, which copies the value into the inner
                // Editor.
                SetValue(TextProperty, value);
                // Bindings and XAML assign through SetValue rather than this setter, so validation
                // here runs when the setter is used directly, as Editor_TextChanged does on every
                // keystroke.
                if (ValidationOnTextChange)
                {
                    ShowValidationAndErrorInfo();
                }
            }
        }
    }

    /// <summary>
    /// Max allowed characters allowed to type. Maxlenght. 
    /// </summary>
    public int MaxLength
    {
        get => (int)GetValue(MaxLengthProperty);
        set
        {
            if (MaxLength != value)
            {
                SetValue(MaxLengthProperty, value);
            }
        }
    }

    /// <summary>
    /// Auto size option of the Editor. Whatever value is set, the Editor uses
    /// EditorAutoSizeOption.TextChanges
    /// </summary>
    public EditorAutoSizeOption AutoSize
    {
        get => (EditorAutoSizeOption)GetValue(AutoSizeProperty);
        set
        {
            if (AutoSize != value)
            {
                SetValue(AutoSizeProperty, value);
            }
        }
    }

    /// <summary>
    /// The error text that are being used when doing validation
    /// </summary>
    public string EntryErrorText
    {
        get => (string)GetValue(EntryErrorTextProperty);
        set
        {
            if (EntryErrorText != value)
            {
                SetValue(EntryErrorTextProperty, value);
            }
        }
    }

    /// <summary>
    /// The title above the Entry
    /// </summary>
    public string EntryTitle
    {
        get => (string)GetValue(EntryTitleProperty);
        set
        {
            if (EntryTitle != value)
            {
                SetValue(EntryTitleProperty, value);
            }
        }
    }

    /// <summary>
    /// Give the option to hide the Title of the Editor control
    /// </summary>
    public bool EntryTitleIsVisible
    {
        get => (bool)GetValue(EntryTitleIsVisibleProperty);
        set
        {
            if (EntryTitleIsVisible != value)
            {
                SetValue(EntryTitleIsVisibleProperty, value);
            }
        }
    }

    /// <summary>
    /// Validation on text change
    /// </summary>
    public bool ValidationOnTextChange
    {
        get => (bool)GetValue(ValidationOnTextChangeProperty);
        set
        {
            if (ValidationOnTextChange != value)
            {
                SetValue(ValidationOnTextChangeProperty, value);
            }
        }
    }

    /// <summary>
    /// This control can shopw validation-ok or validation-error info when using validation.
    /// Set this property to do so
    /// 0 = No information is shown (default)
    /// 1 = The ok-validation is shown when there is no error text, otherwise the error-validation
    /// 2 = Only the error-validation is shown
    /// </summary>
    public int ShowValidationMessagesMode
    {
        get => (int)GetValue(ShowValidationMessagesModeProperty);
        set
        {
            if (ShowValidationMessagesMode != value)
            {
                SetValue(ShowValidationMessagesModeProperty, value);
            }
        }
    }

    /// <summary>
    /// Changes the Keyboard
    /// </summary>
    public Keyboard Keyboard
    {
        get => (Keyboard)GetValue(KeyboardProperty);
        set
        {
            if (Keyboard != value)
            {
                SetValue(KeyboardProperty, value);
            }
        }
    }

    /// <summary>
    /// The Completed event
    /// </summary>
    public event EventHandler? Completed;

    /// <summary>
    /// normal Execute command stuff
    /// </summary>
    /// <param name="command"></param>
    public static void Execute(ICommand command)
    {
        // Same guard as the command calls in the handlers below: a null command or one whose
        // CanExecute returns false is skipped.
        if (command is not null && command.CanExecute(null))
            command.Execute(null);
    }

    private static void HandleKeyboardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
         TmEditor control = (TmEditor)bindable;
         control.EditorCtrl.Keyboard = (Keyboard)newValue;
    }

    private static void HandleValidationOnTextChangePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    /// <summary>
    /// Applies the new mode straight away only for modes 0 and 2; for mode 1 the visible state
    /// stays as it was until ShowValidationAndErrorInfo next runs.
    /// </summary>
    private static void HandleShowValidationMessagesModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;
        switch ((int)newValue)
        {
            case 0:
                entryCustom.EntryErrorLabel.HeightRequest = 0;
                entryCustom.EntryErrorLabel.IsVisible = false;

                entryCustom.ImgOkNotify.IsVisible = false;
                entryCustom.ImgErrorNotify.IsVisible = false;
                break;
                
            // Mode 2 never shows the ok icon, so it is hidden now; the error elements keep their
            // current state until the next validation.
            case 2:
                entryCustom.ImgOkNotify.IsVisible = false;
                break;
        }

    }

    private static void HandleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor control = (TmEditor)bindable;
        control.EditorCtrl.Text = (string)newValue;
    }
    
    /// <summary>
    /// Copies the limit into the inner Editor and resets the counter to zero used, e.g. a limit of
    /// 200 gives "(0/200)".
    /// </summary>
    private static void HandleMaxLengthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor control = (TmEditor)bindable;

        control.EditorCtrl.MaxLength = (int)newValue;
        // A limit of zero or below leaves the counter label unchanged.
        if (control.EditorCtrl.MaxLength > 0)
        {
            control.MaxCharLabel.Text = "(0/" + control.EditorCtrl.MaxLength.ToString() + ")";
        }
    }

    private static void HandleCtlAutomationIdPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;
        entryCustom.EditorCtrl.AutomationId = (string)newValue;
    }

    private static void HandleEntryTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;
        entryCustom.EntryTitleLabel.Text = (string)newValue;
    }

    private static void HandleEntryErrorTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;
        entryCustom.EntryErrorLabel.Text = (string)newValue;
    }

    private static void HandleAutoSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;
        entryCustom.EditorCtrl.AutoSize = EditorAutoSizeOption.TextChanges; // Always this value
    }
    
    private static void EntryTitleStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor control = (TmEditor)bindable;
        control.EntryTitleLabel.Style = (Style)newValue;
    }

    private static void HandleEntryTitleIsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;
        entryCustom.EntryTitleLabel.IsVisible = (bool)newValue;
    }

#pragma warning restore CS1591 // Ignore missing XML comments 

    /// <summary>
    /// The focused brush comes from the field, which BorderStylePropertyChanged may have replaced
    /// with the style's stroke.
    /// </summary>
    private void Entry_Focused(object sender, FocusEventArgs e)
    {
        BorderCtl.Stroke = borderColorFocused;
    }

    /// <summary>
    /// Leaving the editor is the normal point where validation feedback is refreshed.
    /// </summary>
    private void Entry_Unfocused(object sender, FocusEventArgs e)
    {
        BorderCtl.Stroke = borderColorUnFocused;
        ShowValidationAndErrorInfo();
    }

    /// <summary>
    /// Decides visibility from the error label's text, which EntryErrorText fills, so a caller
    /// shows an error by setting EntryErrorText before focus leaves or before Text changes with
    /// ValidationOnTextChange on.
    /// </summary>
    private void ShowValidationAndErrorInfo()
    {
        switch (ShowValidationMessagesMode)
        {
            case 0:
                EntryErrorLabel.HeightRequest = 0;
                EntryErrorLabel.IsVisible = false;

                ImgOkNotify.IsVisible = false;
                ImgErrorNotify.IsVisible = false;
                break;

            case 1:                // Valid or error info

                // An empty error text counts as valid; in mode 1 that shows the ok icon and
                // collapses the error label.
                if (string.IsNullOrEmpty(EntryErrorLabel.Text))
                {
                    // Have not shown any error info so go ahead and show valid sign
                    EntryErrorLabel.HeightRequest = 0;
                    EntryErrorLabel.IsVisible = false;

                    ImgOkNotify.IsVisible = true;
                    ImgErrorNotify.IsVisible = false;
                }
                else
                {
                    // A HeightRequest of -1 lets the label size to its text again after the 0 set
                    // in the valid branches.
                    EntryErrorLabel.HeightRequest = -1;
                    EntryErrorLabel.IsVisible = true;

                    ImgOkNotify.IsVisible = false;
                    ImgErrorNotify.IsVisible = true;
                }
                    
                break;

            case 2:                // Error info only

                // Mode 2 behaves like mode 1 except the ok icon stays hidden when there is no
                // error text.
                if (string.IsNullOrEmpty(EntryErrorLabel.Text))
                {
                    EntryErrorLabel.HeightRequest = 0;
                    EntryErrorLabel.IsVisible = false;

                    ImgOkNotify.IsVisible = false;
                    ImgErrorNotify.IsVisible = false;
                }
                else
                {
                    EntryErrorLabel.HeightRequest = -1;
                    EntryErrorLabel.IsVisible = true;

                    ImgOkNotify.IsVisible = false;
                    ImgErrorNotify.IsVisible = true;
                }

                break;
        }
    }

    /// <summary>
    /// Raised for typing and also when code sets EditorCtrl.Text, including the speech handlers, so
    /// all text changes funnel through here.
    /// </summary>
    private void Editor_TextChanged(object? sender, TextChangedEventArgs e)
    {
        // Going through the Text setter keeps the bindable Text in step with the Editor, and may
        // run validation when ValidationOnTextChange is true.
        Text = EditorCtrl.Text;
        var mLength = EditorCtrl.MaxLength;
        // The counter is refreshed only for limits from 1 to 999; with a limit of 1000 or more the
        // label keeps the text set when the limit was applied.
        if (mLength > 0 && mLength < 1000)
        {
            // For example, 12 characters with a limit of 200 shows "(12/200)"; a null Text counts
            // as 0.
            MaxCharLabel.Text = "(" + (Text?.Length ?? 0).ToString() + "/" + EditorCtrl.MaxLength.ToString() + ")";
        }

        // The command runs after Text has been updated, so a command that reads Text sees the new
        // value.
        if (TextChangeCommand is not null && TextChangeCommand.CanExecute(null))
            TextChangeCommand.Execute(null);
    }

    /// <summary>
    /// Runs the bound command first, then raises Completed for code that subscribed to the event
    /// instead.
    /// </summary>
    private void Editor_Completed(object? sender, EventArgs e)
    {
        if (CompleteCommand is not null && CompleteCommand.CanExecute(null))
            CompleteCommand.Execute(null);

        // The original sender, the inner Editor, is passed on rather than this control.
        if (this.Completed is not null)
            Completed(sender, e);
    }

    /// <summary>
    /// Lets a tap anywhere in the container focus the editor.
    /// </summary>
    private void GridContainer_Tapped(object sender, EventArgs e)
    {
        // Unfocusing first makes a tap on an already focused editor pass through Entry_Unfocused
        // and Entry_Focused again, which refreshes validation and the border.
        if (EditorCtrl.IsFocused)
            EditorCtrl.Unfocus();

        EditorCtrl.Focus();
    }

    #endregion

    #region Style changes
    /// <summary>
    /// All-in-one style definition
    /// </summary>
    public Style ControlStyle
    {
        get => (Style)GetValue(ControlStyleProperty);
        set => SetValue(ControlStyleProperty, value);
    }
    /// <summary>
    /// The null check covers the callback firing before InitializeComponent has created the named
    /// child.
    /// </summary>
    private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;

        if (entryCustom.TmEditorCtl is not null)
            entryCustom.TmEditorCtl.Style = (Style)newValue;
    }

    /// <summary>
    /// Set Style of the label above the Editor
    /// </summary>
    public Style TitleLabelStyle
    {
        get => (Style)GetValue(TitleLabelStyleProperty);
        set
        {
            if (TitleLabelStyle != value)
            {
                SetValue(TitleLabelStyleProperty, value);
            }
        }
    }
    private static void TitleLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;

        if (entryCustom.EntryTitleLabel is not null)
            entryCustom.EntryTitleLabel.Style = (Style)newValue;
    }

    /// <summary>
    /// Set Style of the border above the Editor
    /// </summary>
    public Style BorderStyle
    {
        get => (Style)GetValue(BorderStyleProperty);
        set => SetValue(BorderStyleProperty, value);
    }
    /// <summary>
    /// Applies the style and then takes the stroke it sets as the focused colour, falling back to
    /// Primary500Color when it sets none.
    /// </summary>
    private static void BorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;

        if (entryCustom.BorderCtl is not null)
        {
            entryCustom.BorderCtl.Style = (Style)newValue;
            // For example, a style with a green stroke makes green the focused colour while the
            // border itself shows the unfocused grey.
            entryCustom.borderColorFocused = (entryCustom.BorderCtl.Stroke is not null) ? entryCustom.BorderCtl.Stroke : AppColors.Primary500Color;
            // The border is reset to the unfocused brush so that the style's stroke appears only
            // while the editor has focus.
            entryCustom.BorderCtl.Stroke = entryCustom.borderColorUnFocused;
        }
    }

    /// <summary>
    /// Set style of the Editor
    /// </summary>
    public Style EntryStyle
    {
        get => (Style)GetValue(EntryStyleProperty);
        set
        {
            if (EntryStyle != value)
            {
                SetValue(EntryStyleProperty, value);
            }
        }
    }
    private static void EntryStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;

        if (entryCustom.EditorCtrl is not null)
            entryCustom.EditorCtrl.Style = (Style)newValue;
    }

    private static void EntryPlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;
        entryCustom.EditorCtrl.Placeholder = (string)newValue;
    }

    #endregion style changes

    /// <summary>
    /// Set to true to view speak to text control. If you are using this
    /// control and need the app to have the permission to microphone. Then
    /// add it to Info.plist for the iOS app and Android/Manifest.xml for Android
    /// </summary>
    public bool SpeakToTextIsVisible
    {
        get => (bool)GetValue(SpeakToTextIsVisibleProperty);
        set
        {
            if (SpeakToTextIsVisible != value)
            {
                SetValue(SpeakToTextIsVisibleProperty, value);
            }
        }
    }
    
    /// <summary>
    /// Each tap first rechecks microphone permission, then either starts or stops recognition
    /// depending on micIsOn.
    /// </summary>
    private async void SpeakToText_Tapped(object sender, TappedEventArgs e)
    {
        // Without permission the method shows a toast and returns before micIsOn or any
        // subscription changes.
        var isGranted = await SpeechToText.RequestPermissions(source.Token);
        if (!isGranted)
        {
            await Toast.Make(Shared.Resources.Translations.TmResources.You_Need_To_Give_The_App_Permission_To_The_Microphone_To_Use_This_Feature).Show();
            return;
        }
        
        // Start branch: the flag is set before the awaits below, so a second tap during start goes
        // to the stop branch.
        if (!micIsOn)
        {
            micIsOn = true;
            SpeakToTextCtl.Text = "\uEA13";
            SpeakToTextCtl.TextColor = AppColors.PrimaryAccentColor; 
            // Partial results append to the editor and the final result replaces its text; see the
            // two handlers at the end of the class.
            speechToText.RecognitionResultUpdated  += OnRecognitionTextUpdated;
            speechToText.RecognitionResultCompleted += OnRecognitionTextCompleted;
            // The recognition culture comes from BramezoGlobals.LanguageCode. GetCultureInfo
            // throws CultureNotFoundException for a name it does not know.
            var culture = CultureInfo.GetCultureInfo(BramezoGlobals.LanguageCode);
            var recognitionOptions = new SpeechToTextOptions { Culture = culture };            
            // The toast is shown only after StartListenAsync completes.
            await speechToText.StartListenAsync(recognitionOptions, source.Token);        
            await Toast.Make(Shared.Resources.Translations.TmResources.Click_The_Microphone_Again_To_Stop_Recording).Show();
            return;
        }

        // Stop branch: resets the button to its off glyph and colour, and detaches the result
        // handlers before stopping the recognizer.
        micIsOn = false;
        SpeakToTextCtl.Text = "\uEA14";
        SpeakToTextCtl.TextColor = AppColors.Gray500Color;
        // Handlers are removed through SpeechToText.Default, while they were added through the
        // injected speechToText instance.
        SpeechToText.Default.RecognitionResultUpdated -= OnRecognitionTextUpdated;
        SpeechToText.Default.RecognitionResultCompleted -= OnRecognitionTextCompleted;
        await speechToText.StopListenAsync(source.Token);        
        await Toast.Make(Shared.Resources.Translations.TmResources.The_Recording_From_The_Microphone_Has_Stoped).Show();
    }

    /// <summary>
    /// Shows or hides the whole microphone area; recognition is started only from a tap on it.
    /// </summary>
    private static void SpeakToTextIsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEditor entryCustom = (TmEditor)bindable;
        entryCustom.SpeakToTextGrid.IsVisible = (bool)newValue;
    }
    
    /// <summary>
    /// Appends each partial result plus a trailing space to the inner Editor; that change then
    /// reaches Text through Editor_TextChanged.
    /// </summary>
    private void OnRecognitionTextUpdated(object? sender, SpeechToTextRecognitionResultUpdatedEventArgs args)
    {
        // Ensures Length can be read below without a null check.
        if (EditorCtrl.Text is null)
        {
          EditorCtrl.Text = string.Empty;
        }        
        var mLength = EditorCtrl.MaxLength;
        // The fit check runs only for limits from 1 to 999, matching the range the counter uses in
        // Editor_TextChanged.
        if (mLength > 0 && mLength < 1000)
        {         
            // A result is added whole or not at all: with limit 20 and 10 characters present, "hi"
            // needs 10+2+1=13 and is added, while an 11-character result needs 22 and is dropped.
            EditorCtrl.Text += (EditorCtrl.Text.Length + args.RecognitionResult.Length + 1) > EditorCtrl.MaxLength ? string.Empty : args.RecognitionResult + " ";
        }
        else
        {
            // With no limit in that range the result is appended unchecked, and the Editor's own
            // MaxLength applies.
            EditorCtrl.Text += args.RecognitionResult + " ";
        }
    }
    
    /// <summary>
    /// The completed result replaces the whole editor text, including anything typed or appended
    /// from partial results before it.
    /// </summary>
    private void OnRecognitionTextCompleted(object? sender, SpeechToTextRecognitionResultCompletedEventArgs args)
    {
        // A null final text leaves the editor as the partial results left it.
        if (args.RecognitionResult.Text is not null)
            EditorCtrl.Text = args.RecognitionResult.Text;
        
    }
}
