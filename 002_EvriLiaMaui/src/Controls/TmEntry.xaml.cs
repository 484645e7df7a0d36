#if ANDROID
using Android.Views;
using Android.Widget;
#endif
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using System.Windows.Input;
using System.ComponentModel;

namespace EvriLia.Maui.Controls;

public partial class TmEntry : ContentView
{
    #region Styles

    public static readonly BindableProperty ControlStyleProperty = BindableProperty.Create(
        nameof(ControlStyle),
        typeof(Style),
        typeof(TmEntry),
        null,
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: ControlStylePropertyChanged);

    public Style ControlStyle
    {
        get => (Style)GetValue(ControlStyleProperty);
        set => SetValue(ControlStyleProperty, value);
    }

    static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        // TmEntryCtl is the x:Name of this ContentView, so this styles the control itself rather
        // than a child.
        control.TmEntryCtl.Style = (Style)newValue;
    }

    public static readonly BindableProperty BaseGridStyleProperty = BindableProperty.CreateAttached
       (
            "BaseGridStyle",
            typeof(Style),
            typeof(Grid),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: BaseGridStylePropertyChanged
        );

    public Style BaseGridStyle
    {
        get => (Style)GetValue(BaseGridStyleProperty);
        set
        {
            if (BaseGridStyle != value) SetValue(BaseGridStyleProperty, value);
        }
    }

    static void BaseGridStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        control.BaseGrid.Style = (Style)newValue;
    }

    public static readonly BindableProperty TitleLabelStyleProperty = BindableProperty.CreateAttached
       (
            "TitleLabelStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: TitleLabelStylePropertyChanged
        );

    public Style TitleLabelStyle
    {
        get => (Style)GetValue(TitleLabelStyleProperty);
        set
        {
            if (TitleLabelStyle != value) SetValue(TitleLabelStyleProperty, value);
        }
    }

    static void TitleLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        control.EntryTitleLabel.Style = (Style)newValue;
    }

    public static readonly BindableProperty MaxCharsLabelStyleProperty = BindableProperty.CreateAttached
       (
            "MaxCharsLabelStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: MaxCharsLabelStylePropertyChanged
        );

    public Style MaxCharsLabelStyle
    {
        get => (Style)GetValue(MaxCharsLabelStyleProperty);
        set
        {
            if (MaxCharsLabelStyle != value) SetValue(MaxCharsLabelStyleProperty, value);
        }
    }

    static void MaxCharsLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        control.MaxCharLabel.Style = (Style)newValue;
    }

    public static readonly BindableProperty InfoLabelStyleProperty = BindableProperty.CreateAttached
       (
            "InfoLabelStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: InfoLabelStylePropertyChanged
        );

    public Style InfoLabelStyle
    {
        get => (Style)GetValue(InfoLabelStyleProperty);
        set
        {
            if (InfoLabelStyle != value) SetValue(InfoLabelStyleProperty, value);
        }
    }

    static void InfoLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        control.EntryInfoLabel.Style = (Style)newValue;
    }

    public static readonly BindableProperty TextUnitLabelStyleProperty = BindableProperty.CreateAttached
       (
            "TextUnitLabelStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: TextUnitLabelStylePropertyChanged
        );

    public Style TextUnitLabelStyle
    {
        get => (Style)GetValue(TextUnitLabelStyleProperty);
        set
        {
            if (TextUnitLabelStyle != value) SetValue(TextUnitLabelStyleProperty, value);
        }
    }

    static void TextUnitLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        control.TextUnit.Style = (Style)newValue;
    }

    public static readonly BindableProperty BorderStyleProperty = BindableProperty.CreateAttached
       (
            "BorderStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: BorderStylePropertyChanged
        );

    public Style BorderStyle
    {
        get => (Style)GetValue(BorderStyleProperty);
        set => SetValue(BorderStyleProperty, value);
    }


    static void BorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        if (control.BorderCtl != null)
        {
            control.BorderCtl.Style = (Style)newValue;
            control.borderColorFocused = control.BorderCtl.Stroke ?? EvriLia.Maui.Resources.Theming.AppColors.Primary500Color;
            control.BorderCtl.Stroke = control.borderColorUnFocused;
        }
    }

    public static readonly BindableProperty UnitBorderStyleProperty = BindableProperty.CreateAttached
       (
            "UnitBorderStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: UnitBorderStylePropertyChanged
        );

    public Style UnitBorderStyle
    {
        get => (Style)GetValue(UnitBorderStyleProperty);
        set => SetValue(UnitBorderStyleProperty, value);
    }

    static void UnitBorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        if (control.FrameUnit != null)
        {
            control.FrameUnit.Style = (Style)newValue;
        }
    }

    /// <summary>
    /// This and ImgToggleShowPasswordStyle both style ImgToggleShowPassword, so whichever is set
    /// last wins.
    /// </summary>
    static readonly BindableProperty ShowPasswordLabelStyleProperty = BindableProperty.Create(
        nameof(ShowPasswordLabelStyle),
        typeof(Style),
        typeof(Label),
        null,
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: ShowPasswordLabelStylePropertyChanged);

    public Style ShowPasswordLabelStyle
    {
        get => (Style)GetValue(ShowPasswordLabelStyleProperty);
        set
        {
            if (ShowPasswordLabelStyle != value) SetValue(ShowPasswordLabelStyleProperty, value);
        }
    }

    static void ShowPasswordLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        if (control.ImgToggleShowPassword != null)
        {
            control.ImgToggleShowPassword.Style = (Style)newValue;
        }
    }

    public static readonly BindableProperty EntryStyleProperty = BindableProperty.Create(
        nameof(EntryStyle),
        typeof(Style),
        typeof(TmEntry),
        null,
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: EntryStylePropertyChanged);

    public Style EntryStyle
    {
        get => (Style)GetValue(EntryStyleProperty);
        set
        {
            if (EntryStyle != value) SetValue(EntryStyleProperty, value);
        }
    }

    static void EntryStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        if (control.EntryCtl != null)
        {
            control.EntryCtl.Style = (Style)newValue;
        }
    }



    public static readonly BindableProperty ImgErrorNotifyStyleProperty = BindableProperty.CreateAttached
       (
            "ImgErrorNotifyStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ImgErrorNotifyStylePropertyChanged
        );

    public Style ImgErrorNotifyStyle
    {
        get => (Style)GetValue(ImgErrorNotifyStyleProperty);
        set
        {
            if (ImgErrorNotifyStyle != value) SetValue(ImgErrorNotifyStyleProperty, value);
        }
    }

    static void ImgErrorNotifyStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        control.ImgErrorNotify.Style = (Style)newValue;
    }

    public static readonly BindableProperty ImgOkNotifyStyleProperty = BindableProperty.CreateAttached
       (
            "ImgOkNotifyStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ImgOkNotifyStylePropertyChanged
        );

    public Style ImgOkNotifyStyle
    {
        get => (Style)GetValue(ImgOkNotifyStyleProperty);
        set
        {
            if (ImgOkNotifyStyle != value) SetValue(ImgOkNotifyStyleProperty, value);
        }
    }

    static void ImgOkNotifyStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        control.ImgOkNotify.Style = (Style)newValue;
    }

    public static readonly BindableProperty ImgToggleShowPasswordStyleProperty = BindableProperty.CreateAttached
       (
            "ImgToggleShowPasswordStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ImgToggleShowPasswordStylePropertyChanged
        );

    public Style ImgToggleShowPasswordStyle
    {
        get => (Style)GetValue(ImgToggleShowPasswordStyleProperty);
        set
        {
            if (ImgToggleShowPasswordStyle != value) SetValue(ImgToggleShowPasswordStyleProperty, value);
        }
    }

    static void ImgToggleShowPasswordStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        control.ImgToggleShowPassword.Style = (Style)newValue;
    }

    public static readonly BindableProperty ErrorLabelStyleProperty = BindableProperty.CreateAttached
       (
            "ErrorLabelStyle",
            typeof(Style),
            typeof(TmEntry),
            default(Style),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ErrorLabelStylePropertyChanged
        );

    public Style ErrorLabelStyle
    {
        get => (Style)GetValue(ErrorLabelStyleProperty);
        set
        {
            if (ErrorLabelStyle != value) SetValue(ErrorLabelStyleProperty, value);
        }
    }

    static void ErrorLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = (TmEntry)bindable;
        control.EntryErrorLabel.Style = (Style)newValue;
    }

    #endregion Styles

    #region Bindable properties

    public static BindableProperty HasFocusProperty = BindableProperty.CreateAttached
    (
        "HasFocusProperty",
        typeof(bool),
        typeof(ContentView),
        false,
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: HandleHasFocusPropertyChanged
    );

    public bool HasFocus
    {
        get => (bool)GetValue(HasFocusProperty);
        set
        {
            if (HasFocus != value) SetValue(HasFocusProperty, value);
        }
    }

    static void HandleHasFocusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmEntry)bindable;
        // Only true acts; setting false does not unfocus. The setter ignores equal values and
        // focus events never clear this property, so focusing a second time needs a false before
        // the next true.
        if ((bool)newValue)
            ctl.EntryCtl.Focus();
    }

    public static readonly BindableProperty CompleteCommandProperty = BindableProperty.Create(
    nameof(CompleteCommand),
    typeof(ICommand),
    typeof(TmEntry),
    defaultBindingMode: BindingMode.OneWay);
    public ICommand CompleteCommand
    {
        get => (ICommand)GetValue(CompleteCommandProperty);
        set => SetValue(CompleteCommandProperty, value);
    }


    public static readonly BindableProperty TextChangeCommandProperty = BindableProperty.Create(
    nameof(TextChangeCommand),
    typeof(ICommand),
    typeof(TmEntry),
    defaultBindingMode: BindingMode.OneWay);
    public ICommand TextChangeCommand
    {
        get => (ICommand)GetValue(TextChangeCommandProperty);
        set => SetValue(TextChangeCommandProperty, value);
    }

    public static BindableProperty KeyboardProperty = BindableProperty.Create(
        "Keyboard",
        typeof(Keyboard),
        typeof(ContentView),
        Keyboard.Default,
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: HandleKeyboardPropertyChanged
    );

    public Keyboard Keyboard
    {
        get => (Keyboard)GetValue(KeyboardProperty);
        set
        {
            if (Keyboard != value) SetValue(KeyboardProperty, value);
        }
    }

    static void HandleKeyboardPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = ((TmEntry)bindable);
        ctl.EntryCtl.Keyboard = (Keyboard)newValue;
    }

    /// <summary>
    /// Two-way by default, so typed text flows back to a bound source through TmEntry_TextChanged.
    /// </summary>
    public static BindableProperty TextProperty = BindableProperty.CreateAttached
       (
            "Text",
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.TwoWay,
            propertyChanged: HandleTextPropertyChanged
       );

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set
        {
            if (Text != value)
            {
                SetValue(TextProperty, value);
                // Bindings write through SetValue and never reach this wrapper. This validation
                // therefore runs only for assignments through the property, such as the one in
                // TmEntry_TextChanged while the user types.
                if (ValidationOnTextChange)
                    ShowValidationAndErrorInfo();
            }
        }
    }

    static void HandleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmEntry)bindable).EntryCtl.Text = (string)newValue;
    }

    public static BindableProperty UnitTextProperty = BindableProperty.CreateAttached
    (
        "UnitText",
        typeof(string),
        typeof(ContentView),
        string.Empty,
        propertyChanged: HandleUnitTextPropertyChanged,
        defaultBindingMode: BindingMode.OneWay);

    public string UnitText
    {
        get => (string)GetValue(UnitTextProperty);
        set
        {
            if (UnitText != value) SetValue(UnitTextProperty, value);
        }
    }

    static void HandleUnitTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = ((TmEntry)bindable);
        // Null is treated as empty, and empty text hides the unit badge while clearing its label.
        string unitText = newValue == null ? "" : (string)newValue;

        if (string.IsNullOrEmpty(unitText))
        {
            ctl.FrameUnit.IsVisible = false;
            ctl.TextUnit.Text = unitText;
            return;
        }

        ctl.TextUnit.Text = unitText;
        ctl.FrameUnit.IsVisible = true;
    }

    public static BindableProperty CtlAutomationIdProperty = BindableProperty.CreateAttached
       (
            "CtlAutomationId",
            typeof(string),
            typeof(ContentView),
            string.Empty,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: HandleCtlAutomationIdPropertyChanged
       );

    public string CtlAutomationId
    {
        get => (string)GetValue(CtlAutomationIdProperty);
        set
        {
            if (CtlAutomationId != value) SetValue(CtlAutomationIdProperty, value);
        }
    }

    static void HandleCtlAutomationIdPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmEntry)bindable).EntryCtl.AutomationId = (string)newValue;
    }

    public static BindableProperty EntryTitleProperty = BindableProperty.CreateAttached
       (
            "EntryTitle",
            typeof(string),
            typeof(ContentView),
            string.Empty,
            propertyChanged: HandleEntryTitlePropertyChanged,
            defaultBindingMode: BindingMode.OneWay
       );

    public string EntryTitle
    {
        get => (string)GetValue(EntryTitleProperty);
        set
        {
            if (EntryTitle != value) SetValue(EntryTitleProperty, value);
        }
    }

    static void HandleEntryTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmEntry)bindable).EntryTitleLabel.Text = (string)newValue;
    }

    public static BindableProperty TextContentTypeProperty = BindableProperty.CreateAttached
       (
            "TextContentType",
            typeof(TextContentTypeEnum),
            typeof(ContentView),
            TextContentTypeEnum.None,
            propertyChanged: HandleTextContentTypePropertyChanged,
            defaultBindingMode: BindingMode.TwoWay
       );

    public TextContentTypeEnum TextContentType
    {
        get => (TextContentTypeEnum)GetValue(TextContentTypeProperty);
        set
        {
            if (TextContentType != value) SetValue(TextContentTypeProperty, value);
        }
    }

    static void HandleTextContentTypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEntry ctl = (TmEntry)bindable;

        var parseresult = Enum.TryParse<TextContentTypeEnum>(newValue.ToString(), true, out var result);
        if (parseresult == true)
        {
            // Assigning the same value back is a no-op because the setter compares first, so this
            // does not re-enter the handler.
            ctl.TextContentType = result;
            SetTextContentType(ctl.EntryCtl, result);
        }
    }

    static void SetTextContentType(Microsoft.Maui.Controls.Entry entryCtl, TextContentTypeEnum type)
    {
        // Autofill hints live on the native EditText, which exists only once a handler is
        // attached. Until then this returns, and OnHandlerChanged applies the current value later.
        if (entryCtl.Handler == null)
            // handler not yet created
            return;

#if ANDROID
        var entry = entryCtl.Handler.PlatformView as EditText;
        if (entry == null)
            return;

        switch (type)
        {
            case TextContentTypeEnum.None:
                entry.SetAutofillHints("none");
                break;

            case TextContentTypeEnum.EmailAddress:
                entry.SetAutofillHints("emailAddress");
                break;

            case TextContentTypeEnum.GivenName:
                entry.SetAutofillHints("personGivenName");
                break;

            case TextContentTypeEnum.FamilyName:
                entry.SetAutofillHints("personFamilyName");
                break;

            case TextContentTypeEnum.Phone:
                entry.SetAutofillHints("phone");
                break;

            case TextContentTypeEnum.AddressStreet:
                entry.SetAutofillHints("streetAddress");
                break;

            case TextContentTypeEnum.City:
                entry.SetAutofillHints("addressLocality");
                break;

            case TextContentTypeEnum.PostalCode:
                entry.SetAutofillHints("postalCode");
                break;

            // No hint is set for these cases, so whatever hint was applied earlier stays on the
            // view.
            case TextContentTypeEnum.Username:
            case TextContentTypeEnum.Password:
                break;
        }
#endif
    }

    public static BindableProperty EntryErrorTextProperty = BindableProperty.CreateAttached
       (
            "EntryErrorText",
            typeof(string),
            typeof(ContentView),
            string.Empty,
            propertyChanged: HandleEntryErrorTextPropertyChanged,
            defaultBindingMode: BindingMode.OneWay
       );

    public string EntryErrorText
    {
        get => (string)GetValue(EntryErrorTextProperty);
        set
        {
            if (EntryErrorText != value) SetValue(EntryErrorTextProperty, value);
        }
    }

    static void HandleEntryErrorTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEntry ctl = ((TmEntry)bindable);
        // The label text is updated every time. The icons and label visibility follow immediately
        // only with ValidationOnTextChange; otherwise they wait until focus leaves.
        ctl.EntryErrorLabel.Text = (string)newValue;

        if (ctl.ValidationOnTextChange)
        {
            ctl.ShowValidationAndErrorInfo();
        }
    }

    public static BindableProperty EntryInfoTextProperty = BindableProperty.CreateAttached
       (
            "EntryInfoText",
            typeof(string),
            typeof(ContentView),
            string.Empty,
            propertyChanged: HandleEntryInfoTextPropertyChanged,
            defaultBindingMode: BindingMode.OneWay
       );

    public string EntryInfoText
    {
        get => (string)GetValue(EntryInfoTextProperty);
        set
        {
            if (EntryInfoText != value) SetValue(EntryInfoTextProperty, value);
        }
    }

    static void HandleEntryInfoTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEntry ctl = ((TmEntry)bindable);

        // An empty text collapses the info row with height 0 and hides it.
        if (string.IsNullOrEmpty((string)newValue))
        {
            ctl.EntryInfoLabel.Text = string.Empty;
            ctl.EntryInfoLabel.HeightRequest = 0;
            ctl.EntryInfoLabel.IsVisible = false;
        }
        else
        {
            ctl.EntryInfoLabel.Text = (string)newValue;
            // -1 drops the explicit height so the label sizes to its wrapped text. The XAML starts
            // it at 0.
            ctl.EntryInfoLabel.HeightRequest = -1;
            ctl.EntryInfoLabel.IsVisible = true;
        }
    }

    public static BindableProperty ReturnTypeProperty = BindableProperty.Create(
    nameof(ReturnType),
    typeof(ReturnType),
    typeof(ContentView),
    ReturnType.Default,
    defaultBindingMode: BindingMode.OneWayToSource,
    propertyChanged: HandleReturnTypePropertyChanged);


    public ReturnType ReturnType
    {
        get => (ReturnType)GetValue(ReturnTypeProperty);
        set
        {
            if (ReturnType != value) SetValue(ReturnTypeProperty, value);
        }
    }

    static void HandleReturnTypePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEntry ctl = ((TmEntry)bindable);
        ctl.EntryCtl.ReturnType = (ReturnType)newValue;
        FixReturnTypeOnKeyboardNumericAndPhone(ctl.EntryCtl, (ReturnType)newValue);
    }

    static void FixReturnTypeOnKeyboardNumericAndPhone(Microsoft.Maui.Controls.Entry entry, ReturnType returnType)
    {
    }

    public static BindableProperty EntryPlaceholderProperty = BindableProperty.Create
    (
        nameof(EntryPlaceholder),
        typeof(string),
        typeof(TmEntry),
        null,
        BindingMode.TwoWay,
        propertyChanged: EntryPlaceholderPropertyChanged
    );

    public string EntryPlaceholder
    {
        get => (string)GetValue(EntryPlaceholderProperty);
        set
        {
            if (EntryPlaceholder != value) SetValue(EntryPlaceholderProperty, value);
        }
    }

    static void EntryPlaceholderPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmEntry)bindable).EntryCtl.Placeholder = (string)newValue;
    }

    public static BindableProperty EntryTitleIsVisibleProperty = BindableProperty.Create
    (
        nameof(EntryTitleIsVisible),
        typeof(bool),
        typeof(ContentView),
        true,
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: HandleEntryTitleIsVisiblePropertyChanged
    );

    public bool EntryTitleIsVisible
    {
        get => (bool)GetValue(EntryTitleIsVisibleProperty);
        set
        {
            if (EntryTitleIsVisible != value) SetValue(EntryTitleIsVisibleProperty, value);
        }
    }

    static void HandleEntryTitleIsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((TmEntry)bindable).EntryTitleLabel.IsVisible = (bool)newValue;
    }

    public static BindableProperty IsPasswordProperty = BindableProperty.Create
    (
        nameof(IsPassword),
        typeof(bool),
        typeof(ContentView),
        false,
        BindingMode.TwoWay,
        propertyChanged: HandleIsPasswordPropertyChanged
    );

    public bool IsPassword
    {
        get => (bool)GetValue(IsPasswordProperty);
        set
        {
            if (IsPassword != value) SetValue(IsPasswordProperty, value);
        }
    }

    static void HandleIsPasswordPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        TmEntry ctl = ((TmEntry)bindable);
        // The caret position is captured before IsPassword changes and restored afterwards, so it
        // stays in place across the show/hide toggle.
        var cursorPosition = ctl.EntryCtl.CursorPosition;

        ctl.EntryCtl.IsPassword = (bool)newValue;

        if (ctl.EntryCtl.IsPassword)
        {
            // Spell check and prediction are turned off so the keyboard neither suggests nor
            // learns the hidden text. They are not turned back on when IsPassword becomes false.
            ctl.EntryCtl.IsSpellCheckEnabled = false;
            ctl.EntryCtl.IsTextPredictionEnabled = false;
        }

        ctl.EntryCtl.CursorPosition = cursorPosition;
    }

    public static BindableProperty ShowPasswordToggleProperty = BindableProperty.Create(
        nameof(ShowPasswordToggle),
        typeof(bool),
        typeof(ContentView),
        false,
        defaultBindingMode: BindingMode.OneWayToSource,
        propertyChanged: HandleShowPasswordTogglePropertyChanged
        );

    public bool ShowPasswordToggle
    {
        get => (bool)GetValue(ShowPasswordToggleProperty);
        set
        {
            if (ShowPasswordToggle != value) SetValue(ShowPasswordToggleProperty, value);
        }
    }

    static void HandleShowPasswordTogglePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmEntry)bindable;

        if ((bool)newValue)
        {
            ctl.ImgToggleShowPassword.IsVisible = true;
        }
        else
        {
            ctl.ImgToggleShowPassword.IsVisible = false;
        }
    }


    /// <summary>
    /// Accepted values are 0, 1 and 2. Others are accepted but have no effect on the display.
    /// </summary>
    public static BindableProperty ShowValidationMessagesModeProperty = BindableProperty.Create(
    nameof(ShowValidationMessagesMode),
    typeof(int),
    typeof(ContentView),
    0,
    defaultBindingMode: BindingMode.OneWayToSource,
    propertyChanged: HandleShowValidationMessagesModePropertyChanged
    );

    public int ShowValidationMessagesMode
    {
        get => (int)GetValue(ShowValidationMessagesModeProperty);
        set
        {
            if (ShowValidationMessagesMode != value) SetValue(ShowValidationMessagesModeProperty, value);
        }
    }

    /// <summary>
    /// Mode 0 clears the label and icons at once. Mode 2 hides only the ok icon. Mode 1 and other
    /// values change nothing until ShowValidationAndErrorInfo next runs.
    /// </summary>
    static void HandleShowValidationMessagesModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (TmEntry)bindable;

        switch ((int)newValue)
        {
            case 0:
                ctl.EntryErrorLabel.HeightRequest = 0;
                ctl.EntryErrorLabel.IsVisible = false;
                ctl.ImgOkNotify.IsVisible = false;
                ctl.ImgErrorNotify.IsVisible = false;
                break;
            case 1:
                break;
            case 2:
                ctl.ImgOkNotify.IsVisible = false;
                break;
            default:
                break;
        }
    }

    public static BindableProperty ValidationOnTextChangeProperty = BindableProperty.Create(
    nameof(ValidationOnTextChange),
    typeof(bool),
    typeof(ContentView),
    false,
    defaultBindingMode: BindingMode.OneWayToSource,
    propertyChanged: HandleValidationOnTextChangePropertyChanged
    );

    public bool ValidationOnTextChange
    {
        get => (bool)GetValue(ValidationOnTextChangeProperty);
        set
        {
            if (ValidationOnTextChange != value) SetValue(ValidationOnTextChangeProperty, value);
        }
    }

    static void HandleValidationOnTextChangePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Currently nothing to do...
    }

    /// <summary>
    /// The default int.MaxValue leaves input unlimited and keeps the character counter hidden.
    /// </summary>
    public static BindableProperty MaxLengthProperty = BindableProperty.Create(
    "MaxLength",
    typeof(int),
    typeof(ContentView),
    int.MaxValue,
    defaultBindingMode: BindingMode.OneWayToSource,
    propertyChanged: HandleMaxLengthPropertyChanged
    );

    public int MaxLength
    {
        get => (int)GetValue(MaxLengthProperty);
        set
        {
            if (MaxLength != value) SetValue(MaxLengthProperty, value);
        }
    }

    static void HandleMaxLengthPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var entry = ((TmEntry)bindable).EntryCtl;
        // EntryCtl.MaxLength is what the counter in TmEntry_TextChanged reads.
        entry.MaxLength = (int)newValue;
    }
    #endregion Bindable properties

    public event EventHandler Completed;
    /// <summary>
    /// Defaults used until BorderStyle is applied. BorderStylePropertyChanged replaces only the
    /// focused colour, never the unfocused one.
    /// </summary>
    private Brush borderColorFocused = EvriLia.Maui.Resources.Theming.AppColors.Primary500Color;
    private Brush borderColorUnFocused = EvriLia.Maui.Resources.Theming.AppColors.Gray300Color;

    public TmEntry()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Assigning replaces only the field the handlers here use. The Entry in the visual tree does
    /// not change.
    /// </summary>
    public Entry EntryControl { get => EntryCtl; set => EntryCtl = value; }

    /// <summary>
    /// Values that need the native view are reapplied here, because their change handlers may have
    /// run before a handler existed.
    /// </summary>
    protected override void OnHandlerChanged()
    {
        if (EntryCtl.Handler != null)
        {
            SetTextContentType(EntryCtl, TextContentType);
            FixReturnTypeOnKeyboardNumericAndPhone(EntryCtl, ReturnType);
        }

        base.OnHandlerChanged();
    }

    /// <summary>
    /// A null command, or one whose CanExecute(null) is false, is skipped without error.
    /// </summary>
    public static void Execute(ICommand command)
    {
        if (command != null && command.CanExecute(null))
            command.Execute(null);
    }

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
    }

    private void TmEntry_Focused(object sender, FocusEventArgs e)
    {
        // The focus colour is the one captured from BorderStyle, or the default set below.
        BorderCtl.Stroke = this.borderColorFocused;
    }

    private void TmEntry_Unfocused(object sender, FocusEventArgs e)
    {
        BorderCtl.Stroke = this.borderColorUnFocused;

        // Validation always runs when focus leaves, whether or not ValidationOnTextChange is set.
        ShowValidationAndErrorInfo();
    }

    /// <summary>
    /// Updates the error label and the ok/error icons from ShowValidationMessagesMode. Validity is
    /// read only from EntryErrorLabel.Text: null or empty means valid, and any other text means
    /// invalid. Mode 0 hides everything. Mode 1 shows the ok icon when valid and the label plus
    /// error icon when invalid. Mode 2 shows nothing when valid. Any other value leaves the current
    /// state untouched.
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

            case 1:
                if (string.IsNullOrEmpty(this.EntryErrorLabel.Text))
                {
                    EntryErrorLabel.HeightRequest = 0;
                    EntryErrorLabel.IsVisible = false;
                    ImgOkNotify.IsVisible = true;
                    ImgErrorNotify.IsVisible = false;
                }
                else
                {
                    // A fixed 20 opens the Auto row for the message, and 0 collapses it again.
                    EntryErrorLabel.HeightRequest = 20;
                    EntryErrorLabel.IsVisible = true;
                    ImgOkNotify.IsVisible = false;
                    ImgErrorNotify.IsVisible = true;
                }
                break;

            case 2:
                if (string.IsNullOrEmpty(this.EntryErrorLabel.Text))
                {
                    EntryErrorLabel.HeightRequest = 0;
                    EntryErrorLabel.IsVisible = false;
                    ImgOkNotify.IsVisible = false;
                    ImgErrorNotify.IsVisible = false;
                }
                else
                {
                    EntryErrorLabel.HeightRequest = 20;
                    EntryErrorLabel.IsVisible = true;
                    ImgOkNotify.IsVisible = false;
                    ImgErrorNotify.IsVisible = true;
                }
                break;

            default:
                break;
        }
    }

    private void TmEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The native text is pushed into the bindable Text. The Text setter returns early when the
        // value is equal, and MAUI raises no change for an equal value, so writing it back to
        // EntryCtl.Text does not loop into this handler again.
        Text = EntryCtl.Text;

        int maxLength = EntryCtl.MaxLength;

        // The counter is written only for a limit from 1 to 999, so the default int.MaxValue shows
        // none. For example, MaxLength 50 with "abc" typed shows "(3/50)". Length counts UTF-16
        // code units.
        if (maxLength > 0 && maxLength < 1000)
        {
            MaxCharLabel.Text = $"({(Text?.Length ?? 0)}/{EntryCtl.MaxLength})";
        }

        // Execute textchange command
        if (TextChangeCommand != null && TextChangeCommand.CanExecute(null))
            TextChangeCommand.Execute(null);
    }

    private void TmEntry_Completed(object sender, EventArgs e)
    {
        // The command runs before the Completed event. The event's sender is the inner Entry, not
        // this TmEntry.
        if (CompleteCommand != null && CompleteCommand.CanExecute(null))
            CompleteCommand?.Execute(null);

        Completed?.Invoke(sender, e);
    }

    private void GridContainer_Tapped(object sender, EventArgs e)
    {
        // On an already focused field, Focus() alone would change nothing, so it is unfocused
        // first. That raises Unfocused, which resets the stroke and runs validation before Focused
        // sets the stroke again.
        if (this.EntryCtl.IsFocused)
        {
            this.EntryCtl.Unfocus();
        }

        this.EntryCtl.Focus();
    }

    private void ImgToggleShowPassword_Tapped(object sender, EventArgs e)
    {
        IsPassword = !IsPassword;
        // The glyph follows the state after the flip. The IsPassword-true glyph is the same one
        // the XAML starts with.
        this.ImgToggleShowPassword.Text = !IsPassword ? "\uEA04" : "\uEA05";
    }
}
