/*
 * Implements a reusable title bar built from named child controls: a back area, a centered title,
 * one left action, two right actions, a notification badge and a separator line. Nearly every
 * bindable property has a change callback that copies the new value onto one or more of those
 * children, so the children hold the visible state and the properties are how pages configure
 * them. Callbacks that change what a side area shows call SetTitleTextMargin, which reads the side
 * widths and gives the title equal left and right margins. Taps on the three actions run their
 * bound commands through a one-second guard that also disables the whole view until a dispatcher
 * timer turns it back on.
 */
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.ViewModels;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace EvriLia.Maui.Controls
{
    public partial class TmTitleView : ContentView
    {
        #region StyleProperties

        /// <summary>
        /// Style for the root control TmTitleViewCtl. Its default binding mode is OneWayToSource,
        /// so a binding that names no mode pushes this property's value to the source instead of
        /// reading from it. Set it directly, or give the binding an explicit mode. Every other
        /// style property in this region uses the same default.
        /// </summary>
        public static readonly BindableProperty ControlStyleProperty =
            BindableProperty.Create(
                propertyName: "ControlStyle",
                returnType: typeof(Style),
                declaringType: typeof(TmTitleView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWayToSource,
                propertyChanged: ControlStylePropertyChanged);

        public Style ControlStyle
        {
            get => (Style)GetValue(ControlStyleProperty);
            set => SetValue(ControlStyleProperty, value);
        }

        /// <summary>
        /// Runs only when the stored value actually changes, so the default null never reaches the
        /// child. Assigning null later clears TmTitleViewCtl's style.
        /// </summary>
        private static void ControlStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var control = (TmTitleView)bindable;
            control.TmTitleViewCtl.Style = (Style?)newValue;
        }

        #region Grid Style

        /// <summary>
        /// Style for MainGrid. Like most style properties here, it is registered with
        /// CreateAttached but is read and written on the instance through the wrapper below. The
        /// callback casts the target to TmTitleView, so it must only be set on a TmTitleView.
        /// </summary>
        public static readonly BindableProperty GridStyleProperty = BindableProperty.CreateAttached(
            "GridStyle",
            typeof(Style), 
            typeof(TmTitleView),
            null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: GridStylePropertyChanged);

        public Style GridStyle
        {
            get => (Style)GetValue(GridStyleProperty);
            set => SetValue(GridStyleProperty, value);
        }

        static void GridStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            // This is the only style forwarder that checks its child for null. When MainGrid is
            // null, the value stays on this property but is not applied, and nothing in this class
            // applies it later.
            if (titleView.MainGrid != null) titleView.MainGrid.Style = (Style?)newValue;
        }

        #endregion

        #region Title Style

        public static readonly BindableProperty TitleStyleProperty = BindableProperty.CreateAttached(
            "TitleStyle",
            typeof(Style), 
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: TitleStylePropertyChanged);

        public Style TitleStyle
        {
            get => (Style)GetValue(TitleStyleProperty);
            set => SetValue(TitleStyleProperty, value);
        }

        /// <summary>
        /// One Style instance goes to two children, EmptyHeightControl and TitleTextCtrl, in that
        /// order. Clearing it with null clears both.
        /// </summary>
        static void TitleStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.EmptyHeightControl.Style = (Style?)newValue;
            titleView.TitleTextCtrl.Style = (Style?)newValue;
        }

        #endregion

        #region Navigation Back Style

        /// <summary>
        /// Style for NavigateBackImageCtrl, which also receives NavigationBackText and
        /// NavigateBackTextColor. Once NavigateBackTextColor has changed, the TextColor it writes
        /// is a local value on the child and takes precedence over a TextColor setter in this
        /// style.
        /// </summary>
        public static readonly BindableProperty BackbuttonIconFontStyleProperty = BindableProperty.CreateAttached(
            "BackbuttonIconFontStyle",
            typeof(Style),
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: BackbuttonIconFontStylePropertyChanged);

        public Style BackbuttonIconFontStyle
        {
            get => (Style)GetValue(BackbuttonIconFontStyleProperty);
            set => SetValue(BackbuttonIconFontStyleProperty, value);
        }

        static void BackbuttonIconFontStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.NavigateBackImageCtrl.Style = (Style?)newValue;
        }

        #endregion

        #region ActionLeft Style

        /// <summary>
        /// Style for ActionLeftImageCtrl. ActionLeftTextColor and ActionLeftCanExecute also write
        /// TextColor on this child directly, and those local values win over a TextColor setter in
        /// the style.
        /// </summary>
        public static readonly BindableProperty ActionLeftIconFontStyleProperty = BindableProperty.CreateAttached(
            "ActionLeftIconFontStyle",
            typeof(Style),
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ActionLeftIconFontStylePropertyChanged);

        public Style ActionLeftIconFontStyle
        {
            get => (Style)GetValue(ActionLeftIconFontStyleProperty);
            set => SetValue(ActionLeftIconFontStyleProperty, value);
        }

        static void ActionLeftIconFontStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionLeftImageCtrl.Style = (Style?)newValue;
        }

        /// <summary>
        /// Style for ActionLeftLabelCtrl, the label filled from ActionLeftText and recolored by
        /// ActionLeftTextColor and ActionLeftCanExecute.
        /// </summary>
        public static readonly BindableProperty ActionLeftLabelStyleProperty = BindableProperty.CreateAttached(
            "ActionLeftLabelStyle",
            typeof(Style),
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ActionLeftLabelStylePropertyChanged);

        public Style ActionLeftLabelStyle
        {
            get => (Style)GetValue(ActionLeftLabelStyleProperty);
            set => SetValue(ActionLeftLabelStyleProperty, value);
        }

        static void ActionLeftLabelStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionLeftLabelCtrl.Style = (Style?)newValue;
        }

        #endregion

        #region ActionRight Style

        /// <summary>
        /// Style for ActionRightImageCtrl, the child whose Text and FontFamily come from
        /// ActionRightIconSource and ActionRightIconFamily.
        /// </summary>
        public static readonly BindableProperty ActionRightIconFontStyleProperty = BindableProperty.CreateAttached(
            "ActionRightIconFontStyle",
            typeof(Style),
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ActionRightIconFontStylePropertyChanged);

        public Style ActionRightIconFontStyle
        {
            get => (Style)GetValue(ActionRightIconFontStyleProperty);
            set => SetValue(ActionRightIconFontStyleProperty, value);
        }

        static void ActionRightIconFontStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionRightImageCtrl.Style = (Style?)newValue;
        }

        /// <summary>
        /// Style for ActionRightLabelCtrl, the label filled from ActionRightText.
        /// </summary>
        public static readonly BindableProperty ActionRightLabelStyleProperty = BindableProperty.CreateAttached(
            "ActionRightLabelStyle",
            typeof(Style),
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ActionRightLabelStylePropertyChanged);

        public Style ActionRightLabelStyle
        {
            get => (Style)GetValue(ActionRightLabelStyleProperty);
            set => SetValue(ActionRightLabelStyleProperty, value);
        }

        static void ActionRightLabelStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionRightLabelCtrl.Style = (Style?)newValue;
        }

        /// <summary>
        /// Style for ActionRightTwoImageCtrl. Unlike the other two actions, its TextColor is
        /// written only by ActionRightTwoCanExecute, as either white or gray.
        /// </summary>
        public static readonly BindableProperty ActionRightTwoIconFontStyleProperty = BindableProperty.CreateAttached(
            "ActionRightTwoIconFontStyle",
            typeof(Style),
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ActionRightTwoIconFontStylePropertyChanged);

        public Style ActionRightTwoIconFontStyle
        {
            get => (Style)GetValue(ActionRightTwoIconFontStyleProperty);
            set => SetValue(ActionRightTwoIconFontStyleProperty, value);
        }

        static void ActionRightTwoIconFontStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionRightTwoImageCtrl.Style = (Style?)newValue;
        }

        /// <summary>
        /// Style for ActionRightTwoLabelCtrl. Nothing in this class sets this label's Text; only
        /// its Style, TextColor and IsEnabled are written here.
        /// </summary>
        public static readonly BindableProperty ActionRightTwoLabelStyleProperty = BindableProperty.CreateAttached(
            "ActionRightTwoLabelStyle",
            typeof(Style),
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: ActionRightTwoLabelStylePropertyChanged);

        public Style ActionRightTwoLabelStyle
        {
            get => (Style)GetValue(ActionRightTwoLabelStyleProperty);
            set => SetValue(ActionRightTwoLabelStyleProperty, value);
        }

        static void ActionRightTwoLabelStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionRightTwoLabelCtrl.Style = (Style?)newValue;
        }

        #endregion

        #region Notification Count Style

        /// <summary>
        /// Style for NotificationCountFrameCtrl, the badge container whose IsVisible is set by
        /// NotificationCount. After the count first changes, that local IsVisible overrides any
        /// IsVisible setter in this style.
        /// </summary>
        public static readonly BindableProperty NotificationCountFrameStyleProperty = BindableProperty.CreateAttached(
            "NotificationCountFrameStyle",
            typeof(Style),
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: NotificationCountFrameStylePropertyChanged);

        public Style NotificationCountFrameStyle
        {
            get => (Style)GetValue(NotificationCountFrameStyleProperty);
            set => SetValue(NotificationCountFrameStyleProperty, value);
        }
        
        /// <summary>
        /// Style for NotificationCountLabelCtrl, the label that shows the count text.
        /// </summary>
        public static readonly BindableProperty NotificationCountLabelStyleProperty = BindableProperty.CreateAttached(
            "NotificationCountLabelStyle",
            typeof(Style),
            typeof(TmTitleView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWayToSource,
            propertyChanged: NotificationCountLabelStylePropertyChanged);

        public Style NotificationCountLabelStyle
        {
            get => (Style)GetValue(NotificationCountLabelStyleProperty);
            set => SetValue(NotificationCountLabelStyleProperty, value);
        }

        static void NotificationCountFrameStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.NotificationCountFrameCtrl.Style = (Style?)newValue;
        }

        static void NotificationCountLabelStylePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.NotificationCountLabelCtrl.Style = (Style?)newValue;
        }

        #endregion

        #endregion

        #region Bindable properties

        /// <summary>
        /// Shows or hides SeparatorLine. The default is false, and the callback fires only on an
        /// actual change. Leaving the property at false, or setting false first, therefore leaves
        /// SeparatorLine at the visibility it was created with.
        /// </summary>
        public static BindableProperty SeparatorLineIsVisibleProperty = BindableProperty.Create(propertyName: "SeparatorLineIsVisible",
            returnType: typeof(bool),
            declaringType: typeof(ContentView),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleSeparatorLineIsVisiblePropertyChanged);

        public bool SeparatorLineIsVisible
        {
            get => (bool)GetValue(SeparatorLineIsVisibleProperty);
            set => SetValue(SeparatorLineIsVisibleProperty, value);
        }

        static void HandleSeparatorLineIsVisiblePropertyChanged(BindableObject bindable, object? oldValue,
            object? newValue)
        {
            var control = (TmTitleView)bindable;
            var newBoolValue = (bool)newValue;
            control.SeparatorLine.IsVisible = newBoolValue;
        }

        

        /// <summary>
        /// Shows or hides NavigationBackStackLayout. As with SeparatorLineIsVisible, the default
        /// false is not pushed to the child; only a real change reaches the callback.
        /// </summary>
        public static BindableProperty NavigateBackIsVisibleProperty = BindableProperty.Create(propertyName: "NavigateBackIsVisible",
            returnType: typeof(bool),
            declaringType: typeof(ContentView),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleNavigateBackIsVisiblePropertyChanged);

        public bool NavigateBackIsVisible
        {
            get => (bool)GetValue(NavigateBackIsVisibleProperty);
            set => SetValue(NavigateBackIsVisibleProperty, value);
        }

        /// <summary>
        /// Text color of the back control. The default AppColors.WhiteColor is never applied by the
        /// callback. A color reaches NavigateBackImageCtrl only when the value changes to something
        /// else.
        /// </summary>
        public static readonly BindableProperty NavigateBackTextColorProperty = BindableProperty.Create(propertyName: "NavigateBackTextColor",
            returnType: typeof(Color),
            declaringType: typeof(TmTitleView),
            defaultValue: AppColors.WhiteColor,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: NavigateBackTextColorPropertyChanged);

        public Color NavigateBackTextColor
        {
            get => (Color)GetValue(NavigateBackTextColorProperty);
            set => SetValue(NavigateBackTextColorProperty, value);
        }

        static void NavigateBackTextColorPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.NavigateBackImageCtrl.TextColor = (Color)newValue;
        }

        static void HandleNavigateBackIsVisiblePropertyChanged(BindableObject bindable, object? oldValue,
            object? newValue)
        {
            var control = (TmTitleView)bindable;
            var newBoolValue = (bool)newValue;
            // The back area's width is the left term of SetTitleTextMargin, so a visibility change
            // is followed by a margin recompute. The widths read there come from the last layout
            // pass, so they may not yet reflect this change.
            control.NavigationBackStackLayout.IsVisible = newBoolValue;
            control.SetTitleTextMargin();
        }

        /// <summary>
        /// Text for the back control. It is written into NavigateBackImageCtrl.Text, the same child
        /// the back icon style targets, so this string is what that control renders rather than a
        /// separate caption. The default binding mode is two-way.
        /// </summary>
        public static readonly BindableProperty NavigationBackTextProperty =
            BindableProperty.Create(propertyName: nameof(NavigationBackText),
                returnType: typeof(string),
                declaringType: typeof(TmTitleView),
                defaultValue: "",
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: NavigationBackTextPropertyChanged);

        public string NavigationBackText
        {
            get => (string)GetValue(NavigationBackTextProperty);
            set => SetValue(NavigationBackTextProperty, value);
        }

        static void NavigationBackTextPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            // Null is stored on the child as an empty string rather than null.
            titleView.NavigateBackImageCtrl.Text = newValue?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Title shown in TitleTextCtrl. The default mode is two-way, so a binding with no mode
        /// also writes back when TitleText is set from code.
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(propertyName: nameof(TitleText),
            returnType: typeof(string),
            declaringType: typeof(TmTitleView),
            defaultValue: "",
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: TitleTextPropertyChanged);

        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        static void TitleTextPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.TitleTextCtrl.Text = newValue?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Color for TitleTextCtrl. As with the other color properties, the default is never pushed
        /// to the child; only changed values are.
        /// </summary>
        public static readonly BindableProperty TitleTextColorProperty = BindableProperty.Create(propertyName: "TitleTextColor",
            returnType: typeof(Color),
            declaringType: typeof(TmTitleView),
            defaultValue: AppColors.WhiteColor,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: TitleTextColorPropertyChanged);

        public Color TitleTextColor
        {
            get => (Color)GetValue(TitleTextColorProperty);
            set => SetValue(TitleTextColorProperty, value);
        }

        static void TitleTextColorPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.TitleTextCtrl.TextColor = (Color)newValue;
        }

        public static BindableProperty InsideTitleViewProperty = BindableProperty.Create(propertyName: "InsideTitleView", 
            returnType: typeof(bool), 
            declaringType: typeof(ContentView), 
            defaultValue: true, 
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleInsideTitleViewPropertyChanged);

        public bool InsideTitleView
        {
            get => (bool)GetValue(InsideTitleViewProperty);
            set => SetValue(InsideTitleViewProperty, value);
        }

        static void HandleInsideTitleViewPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
        }

        #endregion

        #region BindableProperties

        /// <summary>
        /// Command for the left action. It has no change callback and is read only when the left
        /// action is tapped, so replacing it takes effect on the next tap. Its CanExecute and
        /// Execute are both called with null.
        /// </summary>
        public static readonly BindableProperty ActionLeftCommandProperty =
            BindableProperty.Create(nameof(ActionLeftCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(TmTitleView))
            ;

        public System.Windows.Input.ICommand ActionLeftCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ActionLeftCommandProperty);
            set => SetValue(ActionLeftCommandProperty, value);
        }
        
        /// <summary>
        /// Command for the first right action. It is the only one of the three that receives a
        /// parameter: ActionRightCommandParameter is passed to both CanExecute and Execute.
        /// </summary>
        public static readonly BindableProperty ActionRightCommandProperty =
            BindableProperty.Create(nameof(ActionRightCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(TmTitleView))
            ;

        public System.Windows.Input.ICommand ActionRightCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ActionRightCommandProperty);
            set => SetValue(ActionRightCommandProperty, value);
        }

        /// <summary>
        /// Parameter for ActionRightCommand. It is read at tap time, so it can change at any point
        /// before a tap.
        /// </summary>
        public static readonly BindableProperty ActionRightCommandParameterProperty =
            BindableProperty.Create(nameof(ActionRightCommandParameter),
                typeof(object),
                typeof(TmTitleView));

        public object ActionRightCommandParameter
        {
            get => GetValue(ActionRightCommandParameterProperty);
            set => SetValue(ActionRightCommandParameterProperty, value);
        }

        /// <summary>
        /// Command for the second right action. Like the left command, it is called with a null
        /// parameter.
        /// </summary>
        public static readonly BindableProperty ActionRightTwoCommandProperty =
            BindableProperty.Create(nameof(ActionRightTwoCommand),
                typeof(System.Windows.Input.ICommand),
                typeof(TmTitleView));

        public System.Windows.Input.ICommand ActionRightTwoCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(ActionRightTwoCommandProperty);
            set => SetValue(ActionRightTwoCommandProperty, value);
        }
        
        /// <summary>
        /// Font family for the first right icon, copied to ActionRightImageCtrl.FontFamily. The
        /// default null is never pushed. It can be set before or after ActionRightIconSource,
        /// because the two write different properties of the same child.
        /// </summary>
        public static readonly BindableProperty ActionRightIconFamilyProperty =
            BindableProperty.CreateAttached(
                propertyName: nameof(ActionRightIconFamily),
                returnType: typeof(string),
                declaringType: typeof(TmTitleView),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: ActionRightIconFamilyPropertyChanged);

        public string ActionRightIconFamily
        {
            get => (string)GetValue(ActionRightIconFamilyProperty);
            set => SetValue(ActionRightIconFamilyProperty, value);
        }

        static void ActionRightIconFamilyPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionRightImageCtrl.FontFamily = (string)newValue;
        }

        /// <summary>
        /// Glyph text for the left action. The value is written into ActionLeftImageCtrl.Text, and
        /// whether it is empty decides if the whole left action area is shown.
        /// </summary>
        public static readonly BindableProperty ActionLeftIconSourceProperty =
            BindableProperty.Create(
                propertyName: nameof(ActionLeftIconSource),
                returnType: typeof(string),
                declaringType: typeof(TmTitleView),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: ActionLeftIconSourcePropertyChanged);

        public string ActionLeftIconSource
        {
            get => (string)GetValue(ActionLeftIconSourceProperty);
            set => SetValue(ActionLeftIconSourceProperty, value);
        }

        public static readonly BindableProperty ActionRightIconSourceProperty =
            BindableProperty.Create(
                propertyName: nameof(ActionRightIconSource),
                returnType: typeof(string),
                declaringType: typeof(TmTitleView),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: ActionRightIconSourcePropertyChanged);

        public string ActionRightIconSource
        {
            get => (string)GetValue(ActionRightIconSourceProperty);
            set => SetValue(ActionRightIconSourceProperty, value);
        }

        public static readonly BindableProperty ActionRightTwoIconSourceProperty =
            BindableProperty.Create(
                propertyName: nameof(ActionRightTwoIconSource),
                returnType: typeof(string),
                declaringType: typeof(TmTitleView),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: ActionRightTwoIconSourcePropertyChanged);

        public string ActionRightTwoIconSource
        {
            get => (string)GetValue(ActionRightTwoIconSourceProperty);
            set => SetValue(ActionRightTwoIconSourceProperty, value);
        }

        /// <summary>
        /// The three IconSource callbacks share one pattern: set visibility first, then the text,
        /// then recompute the margins. All of it runs inside a try, so a failure is reported
        /// instead of escaping the property setter.
        /// </summary>
        static void ActionLeftIconSourcePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var c = (TmTitleView)bindable;
            try
            {
                // Example: "" or null hides ActionLeftStackLayout and writes that value to the
                // icon's Text; any non-empty string shows the area.
                var webViewVisible = !string.IsNullOrEmpty((string)newValue);
                c.ActionLeftStackLayout.IsVisible = webViewVisible;
                c.ActionLeftImageCtrl.Text = (string)newValue;
                c.SetTitleTextMargin();
            }
            catch (Exception e)
            {
                // Errors go to the ILogService resolved through ServiceHelper, with the callback's
                // name as context. Steps completed before the failure stay applied.
                ServiceHelper.GetService<ILogService>().ReportError(e, "ActionLeftIconSourcePropertyChanged");
            }
        }

        /// <summary>
        /// Same as the left callback, but for ActionRightStackLayout and ActionRightImageCtrl. This
        /// area's width is part of the right term of SetTitleTextMargin, so the recompute here
        /// affects centering.
        /// </summary>
        static void ActionRightIconSourcePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var c = (TmTitleView)bindable;
            try
            {
                var webViewVisible = !string.IsNullOrEmpty((string)newValue);
                c.ActionRightStackLayout.IsVisible = webViewVisible;
                c.ActionRightImageCtrl.Text = (string)newValue;
                c.SetTitleTextMargin();
            }
            catch (Exception e)
            {
                ServiceHelper.GetService<ILogService>().ReportError(e, "ActionRightIconSourcePropertyChanged");
            }
        }

        /// <summary>
        /// For the second right action. ActionRightTwoStackLayout's width is added to the first
        /// right area's width in SetTitleTextMargin's right term.
        /// </summary>
        static void ActionRightTwoIconSourcePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var c = (TmTitleView)bindable;
            try
            {
                var webViewVisible = !string.IsNullOrEmpty((string)newValue);
                c.ActionRightTwoStackLayout.IsVisible = webViewVisible;
                c.ActionRightTwoImageCtrl.Text = (string)newValue;
                c.SetTitleTextMargin();
            }
            catch (Exception e)
            {
                ServiceHelper.GetService<ILogService>().ReportError(e, "ActionRightTwoIconSourcePropertyChanged");
            }
        }

        /// <summary>
        /// Font family for ActionRightTwoImageCtrl. The left icon has no matching property in this
        /// class.
        /// </summary>
        public static readonly BindableProperty ActionRightTwoIconFamilyProperty =
            BindableProperty.CreateAttached(
                propertyName: nameof(ActionRightTwoIconFamily),
                returnType: typeof(string),
                declaringType: typeof(TmTitleView),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: ActionRightTwoIconFamilyPropertyChanged);

        public string ActionRightTwoIconFamily
        {
            get => (string)GetValue(ActionRightTwoIconFamilyProperty);
            set => SetValue(ActionRightTwoIconFamilyProperty, value);
        }

        static void ActionRightTwoIconFamilyPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionRightTwoImageCtrl.FontFamily = (string)newValue;
        }

        /// <summary>
        /// Label text for the left action, written to ActionLeftLabelCtrl; two-way by default.
        /// </summary>
        public static readonly BindableProperty ActionLeftTextProperty =
            BindableProperty.Create(nameof(ActionLeftText),
                typeof(string),
                typeof(TmTitleView),
                string.Empty,
                BindingMode.TwoWay,
                propertyChanged: ActionLeftTextPropertyChanged)
            ;

        public string ActionLeftText
        {
            get => (string)GetValue(ActionLeftTextProperty);
            set => SetValue(ActionLeftTextProperty, value);
        }

        /// <summary>
        /// Label text for the first right action, written to ActionRightLabelCtrl.
        /// </summary>
        public static readonly BindableProperty ActionRightTextProperty =
            BindableProperty.Create(nameof(ActionRightText),
                typeof(string),
                typeof(TmTitleView),
                string.Empty,
                BindingMode.TwoWay,
                propertyChanged: ActionRightTextPropertyChanged)
            ;

        public string ActionRightText
        {
            get => (string)GetValue(ActionRightTextProperty);
            set => SetValue(ActionRightTextProperty, value);
        }
        
        /// <summary>
        /// The stored value is an int with a default of -1, even though the CLR wrapper below
        /// exposes it as a string. Bindings and SetValue work with the int directly; only code that
        /// goes through NotificationCount uses the string conversion.
        /// </summary>
        public static readonly BindableProperty NotificationCountProperty =
            BindableProperty.Create(nameof(NotificationCount),
                typeof(int),
                typeof(TmTitleView),
                -1,
                BindingMode.TwoWay,
                propertyChanged: NotificationCountPropertyChanged);

        /// <summary>
        /// Decides the badge. A count above zero shows NotificationCountFrameCtrl with the number
        /// as text. Zero, negatives and null hide it and reset the text to "0". The default -1 is
        /// not passed here, so the badge starts as it was created.
        /// </summary>
        static void NotificationCountPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var control = (TmTitleView)bindable;

            if (newValue != null)
            {
                // Example: 5 shows the badge with the text "5"; 0 or -1 hides it.
                if(Convert.ToInt32(newValue) > 0)
                {
                    control.NotificationCountFrameCtrl.IsVisible = true;
                    control.NotificationCountLabelCtrl.Text = newValue.ToString() ?? string.Empty;
                }
                else
                {
                    control.NotificationCountFrameCtrl.IsVisible = false;
                    control.NotificationCountLabelCtrl.Text = "0";
                }
            }
            else
            {
                control.NotificationCountFrameCtrl.IsVisible = false;
                control.NotificationCountLabelCtrl.Text = "0";
            }
        }

        /// <summary>
        /// String view of the int property. The getter returns the stored int as text, for example
        /// "-1" when the value was never set, and never returns null.
        /// </summary>
        public string NotificationCount
        {
            get => GetValue(NotificationCountProperty)?.ToString() ?? string.Empty;
            // Text that does not parse as an int, including null and "", is stored as -1, which
            // the callback treats as no badge. "12" stores 12 and shows "12".
            set => SetValue(NotificationCountProperty, int.TryParse(value, out var count) ? count : -1);
        }

        /// <summary>
        /// Color for the left action's label and icon. ActionLeftCanExecute reads this value when
        /// it turns the action on, so it is also the enabled color of both children.
        /// </summary>
        public static readonly BindableProperty ActionLeftTextColorProperty =
            BindableProperty.Create(
                "ActionLeftTextColor",
                typeof(Color),
                typeof(TmTitleView),
                AppColors.WhiteColor,
                BindingMode.TwoWay,
                propertyChanged: ActionLeftTextColorPropertyChanged);

        public Color ActionLeftTextColor
        {
            get => (Color)GetValue(ActionLeftTextColorProperty);
            set => SetValue(ActionLeftTextColorProperty, value);
        }

        /// <summary>
        /// Color for the first right action's label and icon, and its enabled color in
        /// HandleActionRightCanExecutePropertyChanged.
        /// </summary>
        public static readonly BindableProperty ActionRightTextColorProperty =
            BindableProperty.Create(
                "ActionRightTextColor",
                typeof(Color),
                typeof(TmTitleView),
                AppColors.WhiteColor,
                BindingMode.TwoWay,
                propertyChanged: ActionRightTextColorPropertyChanged);

        public Color ActionRightTextColor
        {
            get => (Color)GetValue(ActionRightTextColorProperty);
            set => SetValue(ActionRightTextColorProperty, value);
        }

        /// <summary>
        /// Every change shows ActionLeftStackLayout, whatever the new text, including an empty
        /// string. The only setter in this class that can hide that area is ActionLeftIconSource
        /// with an empty value.
        /// </summary>
        static void ActionLeftTextPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionLeftStackLayout.IsVisible = true;
            titleView.ActionLeftLabelCtrl.Text = newValue?.ToString() ?? string.Empty;
            titleView.SetTitleTextMargin();
        }

        /// <summary>
        /// Same for the right label. ActionRightStackLayout can also be hidden by
        /// ActionRightIsVisible or an empty ActionRightIconSource, and whichever of these runs last
        /// decides its visibility.
        /// </summary>
        static void ActionRightTextPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            titleView.ActionRightStackLayout.IsVisible = true;
            titleView.ActionRightLabelCtrl.Text = newValue?.ToString() ?? string.Empty;
            titleView.SetTitleTextMargin();
        }

        static void ActionLeftTextColorPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var control = (TmTitleView)bindable;

            // The color is written regardless of ActionLeftCanExecute. While that property is
            // false, this replaces the gray it set, until ActionLeftCanExecute changes again.
            control.ActionLeftLabelCtrl.TextColor = (Color)newValue;
            control.ActionLeftImageCtrl.TextColor = (Color)newValue;
        }
        
        static void ActionRightTextColorPropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var control = (TmTitleView)bindable;

            control.ActionRightLabelCtrl.TextColor = (Color)newValue;
            control.ActionRightImageCtrl.TextColor = (Color)newValue;
        }

        /// <summary>
        /// Enables or grays out the left action. This is separate from
        /// ActionLeftCommand.CanExecute: the tap handler still checks the command itself, and this
        /// property only changes colors and IsEnabled on the children.
        /// </summary>
        public static BindableProperty ActionLeftCanExecuteProperty = BindableProperty.Create(propertyName: "ActionLeftCanExecute",
            returnType: typeof(bool),
            declaringType: typeof(ContentView),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleActionLeftCanExecutePropertyChanged);

        public bool ActionLeftCanExecute
        {
            get => (bool)GetValue(ActionLeftCanExecuteProperty);
            set => SetValue(ActionLeftCanExecuteProperty, value);
        }

        /// <summary>
        /// Right counterpart of ActionLeftCanExecute, using ActionRightTextColor as the enabled
        /// color.
        /// </summary>
        public static BindableProperty ActionRightCanExecuteProperty = BindableProperty.Create(propertyName: "ActionRightCanExecute",
            returnType: typeof(bool),
            declaringType: typeof(ContentView),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleActionRightCanExecutePropertyChanged);

        public bool ActionRightCanExecute
        {
            get => (bool)GetValue(ActionRightCanExecuteProperty);
            set => SetValue(ActionRightCanExecuteProperty, value);
        }

        /// <summary>
        /// For the second right action. Its enabled color is fixed at white, since there is no
        /// color property for this action.
        /// </summary>
        public static BindableProperty ActionRightTwoCanExecuteProperty = BindableProperty.Create(propertyName: "ActionRightTwoCanExecute",
            returnType: typeof(bool),
            declaringType: typeof(ContentView),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleActionRightTwoCanExecutePropertyChanged);

        public bool ActionRightTwoCanExecute
        {
            get => (bool)GetValue(ActionRightTwoCanExecuteProperty);
            set => SetValue(ActionRightTwoCanExecuteProperty, value);
        }
        
        /// <summary>
        /// Shows or hides ActionRightStackLayout directly, without reading ActionRightText or
        /// ActionRightIconSource. The default true is not pushed to the child.
        /// </summary>
        public static BindableProperty ActionRightIsVisibleProperty = BindableProperty.Create(propertyName: "ActionRightIsVisible",
            returnType: typeof(bool),
            declaringType: typeof(ContentView),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleActionRightIsVisiblePropertyChanged);

        public bool ActionRightIsVisible
        {
            get => (bool)GetValue(ActionRightIsVisibleProperty);
            set => SetValue(ActionRightIsVisibleProperty, value);
        }

        /// <summary>
        /// Shows or hides ActionRightTwoStackLayout. Apart from an empty ActionRightTwoIconSource,
        /// it is the only setter in this class that can hide that area.
        /// </summary>
        public static BindableProperty ActionRightTwoIsVisibleProperty = BindableProperty.Create(propertyName: "ActionRightTwoIsVisible",
            returnType: typeof(bool),
            declaringType: typeof(ContentView),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: HandleActionRightTwoIsVisiblePropertyChanged);

        public bool ActionRightTwoIsVisible
        {
            get => (bool)GetValue(ActionRightTwoIsVisibleProperty);
            set => SetValue(ActionRightTwoIsVisibleProperty, value);
        }

        static void HandleActionLeftCanExecutePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            var newBoolValue = (bool)newValue;
            // Example: with ActionLeftTextColor set to red, true paints the icon and label red and
            // enables them. False paints both AppColors.Gray200Color and disables the icon, the
            // label and their stack layout.
            titleView.ActionLeftImageCtrl.TextColor = newBoolValue ? titleView.ActionLeftTextColor : AppColors.Gray200Color;
            titleView.ActionLeftLabelCtrl.TextColor = newBoolValue ? titleView.ActionLeftTextColor : AppColors.Gray200Color;
            titleView.ActionLeftImageCtrl.IsEnabled = newBoolValue;
            titleView.ActionLeftLabelCtrl.IsEnabled = newBoolValue;
            titleView.ActionLeftStackLayout.IsEnabled = newBoolValue;
        }

        static void HandleActionRightCanExecutePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            var newBoolValue = (bool)newValue;
            titleView.ActionRightImageCtrl.TextColor = newBoolValue ? titleView.ActionRightTextColor : AppColors.Gray200Color;
            titleView.ActionRightLabelCtrl.TextColor = newBoolValue ? titleView.ActionRightTextColor : AppColors.Gray200Color;
            titleView.ActionRightImageCtrl.IsEnabled = newBoolValue;
            titleView.ActionRightLabelCtrl.IsEnabled = newBoolValue;
            titleView.ActionRightStackLayout.IsEnabled = newBoolValue;
        }

        static void HandleActionRightTwoCanExecutePropertyChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            var titleView = (TmTitleView)bindable;
            var newBoolValue = (bool)newValue;
            // Unlike the other two actions, the enabled color here is always AppColors.WhiteColor,
            // whatever style or color was set earlier.
            titleView.ActionRightTwoImageCtrl.TextColor = newBoolValue ? AppColors.WhiteColor : AppColors.Gray200Color;
            titleView.ActionRightTwoLabelCtrl.TextColor = newBoolValue ? AppColors.WhiteColor : AppColors.Gray200Color;
            titleView.ActionRightTwoImageCtrl.IsEnabled = newBoolValue;
            titleView.ActionRightTwoLabelCtrl.IsEnabled = newBoolValue;
            titleView.ActionRightTwoStackLayout.IsEnabled = newBoolValue;
        }

        static void HandleActionRightIsVisiblePropertyChanged(BindableObject bindable, object? oldValue,
            object? newValue)
        {
            var control = (TmTitleView)bindable;
            var newBoolValue = (bool)newValue;
            control.ActionRightStackLayout.IsVisible = newBoolValue;
        }

        static void HandleActionRightTwoIsVisiblePropertyChanged(BindableObject bindable, object? oldValue,
            object? newValue)
        {
            var control = (TmTitleView)bindable;
            var newBoolValue = (bool)newValue;
            control.ActionRightTwoStackLayout.IsVisible = newBoolValue;
        }

        #endregion
        /// <summary>
        /// Timestamps for the one-second tap guard, one per action. Starting one day in the past
        /// lets the first tap pass the 1000 ms check.
        /// </summary>
        private DateTime lastClickTimeLeft = DateTime.Now.AddDays(-1);
        private DateTime lastClickTimeRight = DateTime.Now.AddDays(-1);
        private DateTime lastClickTimeRightTwo = DateTime.Now.AddDays(-1);

        /// <summary>
        /// InitializeComponent creates the named children that the property callbacks write to.
        /// Loaded is hooked so the margins are computed once the view is attached.
        /// </summary>
        public TmTitleView()
        {
            this.InitializeComponent();

            this.Loaded += TmTitleView_Loaded;
            this.Unloaded += TmTitleView_Unloaded;
        }        
        
        private void TmTitleView_Unloaded(object? sender, EventArgs e)
        {
            // Both handlers are detached on the first Unloaded. If the same instance is loaded
            // again, Loaded no longer runs SetTitleTextMargin.
            this.Loaded -= TmTitleView_Loaded;
            this.Unloaded -= TmTitleView_Unloaded;
        }

        /// <summary>
        /// Centers the title by giving it equal left and right margins, each half of the larger
        /// side. The left side is the back area's width plus 5; the right side is the two right
        /// areas' widths plus 5. The left action area is not part of either term, and the top and
        /// bottom margins are kept.
        /// </summary>
        public void SetTitleTextMargin()
        {
            // Example: a back area 40 wide gives 45, and right areas of 30 and 0 give 35. 45 is
            // larger, so both margins become 22.5. Before the first layout pass MAUI reports Width
            // as -1, which gives 4 and 3 and margins of 2.
            double title_left = NavigationBackStackLayout.Width + 5;

            double title_right = ActionRightStackLayout.Width + ActionRightTwoStackLayout.Width + 5;

            if (title_left > title_right)
            {
                TitleTextCtrl.Margin = new Thickness(title_left / 2, TitleTextCtrl.Margin.Top, title_left / 2, TitleTextCtrl.Margin.Bottom);
            }
            else
            { 
                TitleTextCtrl.Margin = new Thickness(title_right / 2, TitleTextCtrl.Margin.Top, title_right / 2, TitleTextCtrl.Margin.Bottom);
            }


        }

        /// <summary>
        /// Recomputes once the view is attached. The property callbacks that also call
        /// SetTitleTextMargin may run earlier, while widths are still unmeasured.
        /// </summary>
        private void TmTitleView_Loaded(object? sender, EventArgs e)
        {
            SetTitleTextMargin();
        }

        /// <summary>
        /// Handles taps on the first right action. A tap runs the command only if the command is
        /// set, its CanExecute(ActionRightCommandParameter) is true, and more than 1000 ms have
        /// passed since the last tap that reached the time check. The command is run with
        /// ActionRightCommandParameter.
        /// </summary>
        private void ActionRight_Tapped(object? sender, EventArgs e)
        {
            // A null command or a false CanExecute ends the tap here, without touching
            // lastClickTimeRight.
            if (ActionRightCommand != null && ActionRightCommand.CanExecute(ActionRightCommandParameter))
            {
                if ((DateTime.Now - lastClickTimeRight).TotalMilliseconds > 1000)
                {
                    ActionRightCommand.Execute(ActionRightCommandParameter);

                    // Disables this whole view, not just this action, so the other two actions are
                    // blocked for the next second as well.
                    this.IsEnabled = false;

                    // StartTimer runs the callback on the dispatcher after one second. Returning
                    // false stops the timer after that single run, so IsEnabled is set back to
                    // true once.
                    this.Dispatcher.StartTimer(TimeSpan.FromSeconds(1),
                        () =>
                        {
                            this.IsEnabled = true;

                            return false;
                        }
                    );
                }

                // Stamped on every tap that passes the command check. Example: with taps at 0 s,
                // 0.6 s and 1.2 s, the first runs and the second moves the stamp to 0.6 s. The
                // third comes only 0.6 s after that and is rejected too.
                lastClickTimeRight = DateTime.Now;
            }
        }

        private void ActionLeft_Tapped(object? sender, EventArgs e)
        {
            // The left action passes null to CanExecute and Execute. A tap while the command is
            // null or cannot execute does nothing and leaves lastClickTimeLeft unchanged.
            if (ActionLeftCommand != null && ActionLeftCommand.CanExecute(null))
            {
                if ((DateTime.Now - lastClickTimeLeft).TotalMilliseconds > 1000)
                {
                    ActionLeftCommand.Execute(null);

                    // Same whole-view lockout as the first right action: the view stays disabled
                    // until the one-shot timer below turns it back on.
                    this.IsEnabled = false;

                    this.Dispatcher.StartTimer(TimeSpan.FromSeconds(1),
                        () =>
                        {
                            this.IsEnabled = true;

                            return false;
                        }
                    );
                }

                // Updated on every tap that passes the command check, so rapid tapping keeps
                // pushing back the next accepted left tap.
                lastClickTimeLeft = DateTime.Now;
            }
        }

        /// <summary>
        /// Second right action: the same guard and lockout, with its own timestamp
        /// lastClickTimeRightTwo and a null command parameter.
        /// </summary>
        private void ActionRightTwo_Tapped(object? sender, EventArgs e)
        {
            if (ActionRightTwoCommand != null && ActionRightTwoCommand.CanExecute(null))
            {
                if ((DateTime.Now - lastClickTimeRightTwo).TotalMilliseconds > 1000)
                {
                    ActionRightTwoCommand.Execute(null);

                    this.IsEnabled = false;

                    this.Dispatcher.StartTimer(TimeSpan.FromSeconds(1),
                        () =>
                        {
                            this.IsEnabled = true;

                            return false;
                        }
                    );
                }

                lastClickTimeRightTwo = DateTime.Now;
            }
        }
    }
}
