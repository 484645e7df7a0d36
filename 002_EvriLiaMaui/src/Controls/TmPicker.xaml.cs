using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
#if ANDROID
using Android.Views;
#endif
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using EvriLia.Maui.Resources.Theming;

namespace EvriLia.Maui.Controls
{
    [SuppressMessage("Usage", "CA1001:Types that own disposable fields should be disposable", Justification = "Parent class disposes.")]
    public partial class TmPicker : ContentView
    {
        public static readonly BindableProperty ControlStyleProperty = BindableProperty.Create(
            nameof(ControlStyle),
            typeof(Style),
            typeof(TmPicker),
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ControlStylePropertyChanged);

        public static readonly BindableProperty InfoLabelStyleProperty = BindableProperty.CreateAttached(
            nameof(InfoLabelStyle),
            typeof(Style),
            typeof(TmPicker),
            null,
            BindingMode.OneWayToSource,
            propertyChanged: InfoLabelStylePropertyChanged);

        public static readonly BindableProperty ImgErrorNotifyStyleProperty = BindableProperty.CreateAttached(
            nameof(ImgErrorNotifyStyle),
            typeof(Style),
            typeof(TmPicker),
            null,
            BindingMode.OneWayToSource,
            propertyChanged: ImgErrorNotifyStylePropertyChanged);

        public static readonly BindableProperty ImgOkNotifyStyleProperty = BindableProperty.CreateAttached(
            nameof(ImgOkNotifyStyle),
            typeof(Style),
            typeof(TmPicker),
            null,
            BindingMode.OneWayToSource,
            propertyChanged: ImgOkNotifyStylePropertyChanged);

        public static readonly BindableProperty ErrorLabelStyleProperty = BindableProperty.CreateAttached(
            nameof(ErrorLabelStyle),
            typeof(Style),
            typeof(TmPicker),
            null,
            BindingMode.OneWayToSource,
            propertyChanged: ErrorLabelStylePropertyChanged);

        public static readonly BindableProperty TitleLabelStyleProperty = BindableProperty.CreateAttached(
            nameof(TitleLabelStyle),
            typeof(Style),
            typeof(TmPicker),
            null,
            BindingMode.OneWay,
            propertyChanged: TitleLabelStylePropertyChanged);

        public static readonly BindableProperty BorderStyleProperty = BindableProperty.CreateAttached(
            nameof(BorderStyle),
            typeof(Style),
            typeof(TmPicker),
            null,
            BindingMode.OneWayToSource,
            propertyChanged: BorderStylePropertyChanged);

        public static readonly BindableProperty IconFontStyleProperty = BindableProperty.CreateAttached(
            nameof(IconFontStyle),
            typeof(Style),
            typeof(TmPicker),
            null,
            BindingMode.OneWayToSource,
            propertyChanged: IconFontStylePropertyChanged);

        public static readonly BindableProperty PickerEntryStyleProperty = BindableProperty.Create(
            nameof(PickerEntryStyle),
            typeof(Style),
            typeof(TmPicker),
            propertyChanged: PickerEntryStylePropertyChanged);

        public static BindableProperty EntryTitleProperty = BindableProperty.CreateAttached(
            nameof(EntryTitle),
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: HandleEntryTitlePropertyChanged);

        public static BindableProperty EntryTitleIsVisibleProperty = BindableProperty.CreateAttached(
            nameof(EntryTitleIsVisible),
            typeof(bool),
            typeof(ContentView),
            true,
            BindingMode.OneWayToSource,
            propertyChanged: HandleEntryTitleIsVisiblePropertyChanged);

        public static BindableProperty EntryErrorTextProperty = BindableProperty.CreateAttached(
            nameof(EntryErrorText),
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: HandleEntryErrorTextPropertyChanged);

        public static BindableProperty ShowValidationMessagesProperty = BindableProperty.Create(
            nameof(ShowValidationMessages),
            typeof(bool),
            typeof(ContentView),
            false,
            BindingMode.OneWay,
            propertyChanged: HandleShowValidationMessagesPropertyChanged);

        /// <summary>
        /// Changes are forwarded to the inner picker as they happen, and no copy is kept here.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(
                nameof(Placeholder),
                typeof(string),
                typeof(TmPicker),
                null,
                BindingMode.OneWay,
                propertyChanged: (bindable, _, newVal) => ((TmPicker)bindable).OnPlaceholderChanged((string)newVal));

        /// <summary>
        /// The list is handed to the inner picker as the same reference.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof(IList),
                typeof(TmPicker),
                null,
                BindingMode.OneWay,
                propertyChanged: (bindable, _, newVal) => ((TmPicker)bindable).OnItemsSourceChanged((IList)newVal));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(
                nameof(SelectedItem),
                typeof(object),
                typeof(TmPicker),
                null,
                BindingMode.TwoWay,
                propertyChanged: (bindable, _, newVal) => ((TmPicker)bindable).OnSelectedItemChanged(newVal));

        public static readonly BindableProperty ItemDisplayBindingProperty =
            BindableProperty.Create(
                nameof(ItemDisplayBinding),
                typeof(string),
                typeof(TmPicker),
                null,
                BindingMode.TwoWay,
                propertyChanged: (bindable, _, newVal) => ((TmPicker)bindable).OnItemDisplayBindingChanged((string)newVal));

        /// <summary>
        /// Entry info text property.
        /// </summary>
        public static BindableProperty EntryInfoTextProperty = BindableProperty.CreateAttached(
            nameof(TmPicker),
            typeof(string),
            typeof(ContentView),
            string.Empty,
            BindingMode.OneWay,
            propertyChanged: HandleEntryInfoTextPropertyChanged);

        /// <summary>
        /// Have focus property.
        /// </summary>
        public static BindableProperty HasFocusProperty = BindableProperty.CreateAttached(
            nameof(HasFocusProperty),
            typeof(bool),
            typeof(ContentView),
            false,
            BindingMode.OneWayToSource,
            propertyChanged: HandleHasFocusPropertyChanged);

        public static readonly BindableProperty SelectedItemChangeCommandProperty =
            BindableProperty.Create(
                nameof(SelectedItemChangeCommand),
                typeof(ICommand),
                typeof(TmPicker),
                null,
                propertyChanged: null);

        /// <summary>
        /// Starting border colours. The focused one is replaced whenever BorderStyle changes, while
        /// the unfocused one stays fixed.
        /// </summary>
        private Brush borderColorFocused = AppColors.Primary500Color;
        private Brush borderColorUnFocused = AppColors.Gray300Color;

        /// <summary>
        /// PickerCtl exists only after InitializeComponent, so the copies must come after it. At
        /// this point they carry the property defaults. Later values reach the picker through the
        /// property-changed callbacks.
        /// </summary>
        public TmPicker()
        {
            InitializeComponent();
            PickerCtl.ItemsSource = ItemsSource;
            PickerCtl.SelectedItem = SelectedItem;
        }

        public ICommand SelectedItemChangeCommand
        {
            get => (ICommand)GetValue(SelectedItemChangeCommandProperty);
            set => SetValue(SelectedItemChangeCommandProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string ItemDisplayBinding
        {
            get => (string)GetValue(ItemDisplayBindingProperty);
            set => SetValue(ItemDisplayBindingProperty, value);
        }

        public string EntryInfoText
        {
            get => (string)GetValue(EntryInfoTextProperty);
            set
            {
                // Equal values are not written again. A binding that sets the property directly
                // does not pass through this check.
                if (EntryInfoText != value)
                {
                    SetValue(EntryInfoTextProperty, value);
                }
            }
        }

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

        public bool ShowValidationMessages
        {
            get => (bool)GetValue(ShowValidationMessagesProperty);
            set
            {
                if (ShowValidationMessages != value)
                {
                    SetValue(ShowValidationMessagesProperty, value);
                }
            }
        }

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

        private void OnItemDisplayBindingChanged(string newValue)
        {
            // The string is used as a binding path evaluated against each item to produce its
            // displayed text.
            PickerCtl.ItemDisplayBinding = new Binding(newValue);
        }

        private void OnPlaceholderChanged(string newVal)
        {
            // The placeholder is shown through the inner picker's Title.
            PickerCtl.Title = newVal;
        }

        private void OnItemsSourceChanged(IList list)
        {
            PickerCtl.ItemsSource = list;
        }

        /// <summary>
        /// Runs for every change of SelectedItem, whether from the picker or from the binding
        /// source, including a change to null. The command always gets a null parameter, and
        /// CanExecute is asked with that same null.
        /// </summary>
        private void OnSelectedItemChanged(object obj)
        {
            PickerCtl.SelectedItem = obj;
            if (SelectedItemChangeCommand != null && SelectedItemChangeCommand.CanExecute(null))
                SelectedItemChangeCommand.Execute(null);
        }

        private static void HandleEntryInfoTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tmPicker = (TmPicker)bindable;

            // Null and empty text are treated alike: the info row is collapsed to zero height and
            // hidden, not just left blank.
            if (string.IsNullOrEmpty((string)newValue))
            {
                // The text is cleared as well as hidden, so showing the label later without new
                // text leaves it empty.
                tmPicker.EntryInfoLabel.Text = string.Empty;
                tmPicker.EntryInfoLabel.HeightRequest = 0;
                tmPicker.EntryInfoLabel.IsVisible = false;
            }
            else
            {
                tmPicker.EntryInfoLabel.Text = (string)newValue;
                // -1 restores automatic height, so long info text can wrap over several lines.
                tmPicker.EntryInfoLabel.HeightRequest = -1;
                tmPicker.EntryInfoLabel.IsVisible = true;
            }
        }

        private static void HandleEntryTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TmPicker)bindable).EntryTitleLabel.Text = (string)newValue;
        }

        private static void HandleEntryTitleIsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TmPicker)bindable).EntryTitleLabel.IsVisible = (bool)newValue;
        }

        private static void HandleEntryErrorTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

            ((TmPicker)bindable).EntryErrorLabel.Text = (string)newValue;
        }

        /// <summary>
        /// Switching off hides the message and both marks at once. Switching on shows nothing by
        /// itself, because the next unfocus decides what appears.
        /// </summary>
        private static void HandleShowValidationMessagesPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tmPicker = (TmPicker)bindable;
            if (!(bool)newValue)
            {
                tmPicker.EntryErrorLabel.HeightRequest = 0;
                tmPicker.EntryErrorLabel.IsVisible = false;
                tmPicker.ImgOkNotify.IsVisible = false;
                tmPicker.ImgErrorNotify.IsVisible = false;
            }
        }

        private void Picker_Focused(object sender, FocusEventArgs e)
        {
            BorderCtl.Stroke = borderColorFocused;
        }

        /// <summary>
        /// Leaving the picker restores the unfocused border and then refreshes the validation
        /// marks.
        /// </summary>
        private void Picker_Unfocused(object sender, FocusEventArgs e)
        {
            BorderCtl.Stroke = borderColorUnFocused;
            ShowErrorText();
        }

        /// <summary>
        /// Only Picker_Unfocused calls this, so a new error text or a switch of
        /// ShowValidationMessages to true changes nothing on screen until the next unfocus. It
        /// reads the label text, which HandleEntryErrorTextPropertyChanged keeps equal to
        /// EntryErrorText. There are three outcomes: everything hidden, the OK mark alone, or the
        /// error mark with its message.
        /// </summary>
        private void ShowErrorText()
        {
            if (ShowValidationMessages == false)
            {
                // HeightRequest 0 collapses the Auto row so that no gap is left under the border.
                EntryErrorLabel.HeightRequest = 0;
                EntryErrorLabel.IsVisible = false;
                ImgOkNotify.IsVisible = false;
                ImgErrorNotify.IsVisible = false;
                return;
            }
            if (string.IsNullOrEmpty(EntryErrorLabel.Text))
            {
                EntryErrorLabel.HeightRequest = 0;
                EntryErrorLabel.IsVisible = false;
                ImgOkNotify.IsVisible = true;
                ImgErrorNotify.IsVisible = false;
            }
            else
            {
                // A HeightRequest of -1 clears the fixed height so the label sizes to its wrapped
                // text.
                EntryErrorLabel.HeightRequest = -1;
                EntryErrorLabel.IsVisible = true;
                ImgOkNotify.IsVisible = false;
                ImgErrorNotify.IsVisible = true;
            }
        }

        /// <summary>
        /// The overlay labels are InputTransparent, so a tap anywhere in the bordered row lands
        /// here. When the picker already has focus, it is unfocused first so that Focus() opens it
        /// again. That Unfocus also raises Picker_Unfocused, which resets the border and runs the
        /// validation display before the focused colour returns.
        /// </summary>
        private void GridContainer_Tapped(object sender, EventArgs e)
        {
            if (PickerCtl.IsFocused == true)
            {
                PickerCtl.Unfocus();
            }
            PickerCtl.Focus();
        }

        /// <summary>
        /// A null selection, such as a cleared index after ItemsSource is replaced, is not pushed
        /// to SelectedItem. The bound value therefore keeps the last real choice.
        /// </summary>
        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (PickerCtl.SelectedItem == null)
            {
                return;
            }
            // This goes through the bindable property, so OnSelectedItemChanged runs and the
            // command fires. Re-selecting an equal item raises no property change and runs no
            // command.
            SelectedItem = PickerCtl.SelectedItem;
        }

        /// <summary>
        /// Only a change to true has an effect: it opens the native Android picker by simulating a
        /// click. A change to false does not close or unfocus it. Because the callback fires only
        /// on change, HasFocus must go back to false before a later true can open the picker again.
        /// </summary>
        private static void HandleHasFocusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tmPicker = (TmPicker)bindable;
            if ((bool)newValue)
            {
                // Before the platform handler is attached there is no native view, so the request
                // is dropped rather than queued.
                if (tmPicker.PickerCtl.Handler is not IPickerHandler pickerHandler)
                {
                    return;
                }

#if ANDROID
                pickerHandler.PlatformView.PerformClick();
#endif
            }
        }

        public Style ControlStyle
        {
            get => (Style)GetValue(ControlStyleProperty);
            set => SetValue(ControlStyleProperty, value);
        }

        private static void ControlStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = (TmPicker)bindable;
            // TmPickerCtl is the root ContentView, so this style applies to the whole control, not
            // only to the picker.
            instance.TmPickerCtl.Style = (Style)newValue;
        }

        public Style InfoLabelStyle
        {
            get => (Style)GetValue(InfoLabelStyleProperty);
            set
            {
                if (InfoLabelStyle != value)
                {
                    SetValue(InfoLabelStyleProperty, value);
                }
            }
        }

        private static void InfoLabelStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var picker = (TmPicker)bindable;
            picker.EntryInfoLabel.Style = (Style)newValue;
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
            var picker = (TmPicker)bindable;
            picker.ImgErrorNotify.Style = (Style)newValue;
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
            var picker = (TmPicker)bindable;
            picker.ImgOkNotify.Style = (Style)newValue;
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
            var picker = (TmPicker)bindable;
            picker.EntryErrorLabel.Style = (Style)newValue;
        }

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
            var picker = (TmPicker)bindable;
            picker.EntryTitleLabel.Style = (Style)newValue;
        }

        public Style BorderStyle
        {
            get => (Style)GetValue(BorderStyleProperty);
            set => SetValue(BorderStyleProperty, value);
        }

        private static void BorderStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = (TmPicker)bindable;
            // Does nothing until the templated Border exists. The unfocused colour is never taken
            // from the style.
            if (instance.BorderCtl != null)
            {
                instance.BorderCtl.Style = (Style)newValue;
                // The style is applied first so that its Stroke can be read back as the focused
                // border colour. If the style sets no Stroke, the focused colour falls back to
                // Primary500. The border is then reset to the unfocused colour, so the control
                // shows as unfocused until the picker gains focus. For example, a style with a red
                // Stroke gives a red border only while focused and Gray300 otherwise.
                instance.borderColorFocused = instance.BorderCtl.Stroke != null ? instance.BorderCtl.Stroke : AppColors.Primary500Color;
                instance.BorderCtl.Stroke = instance.borderColorUnFocused;
            }
        }

        public Style IconFontStyle
        {
            get => (Style)GetValue(IconFontStyleProperty);
            set => SetValue(IconFontStyleProperty, value);
        }

        private static void IconFontStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = (TmPicker)bindable;
            instance.IconLabelCtl.Style = (Style)newValue;
        }


        public Style PickerEntryStyle
        {
            set => SetValue(PickerEntryStyleProperty, value);
            get => (Style)GetValue(PickerEntryStyleProperty);
        }

        /// <summary>
        /// Replaces the whole style of the inner picker. The control's own other parts are styled
        /// separately.
        /// </summary>
        private static void PickerEntryStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var instance = (TmPicker)bindable;
            instance.PickerCtl.Style = (Style)newValue;
        }
    }
}
