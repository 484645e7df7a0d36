/*
 * Grid-based row view that exposes its data, colors, command and size hints as bindable properties
 * for XAML. Most content and color properties send changes to the shared OnTitleChanged callback.
 * MeasurementIsVisible has its own callback, which recomputes the image's visibility and then
 * calls HandleIsEmpty with the current MinimumHeightRequest. The three size defaults are chosen
 * once from the app theme, not per instance.
 */
using System.Windows.Input;
using EvriLia.Maui.Converters;

namespace GarriTix.Controls
{
    public partial class ContractionItemView : Grid
    {
        public ContractionItemView()
        {
            // Builds the XAML-declared children, including ImageView, which SetIsImageVisible
            // writes to later.
            InitializeComponent();
        }

        /// <summary>
        /// Interval, StartTime and Duration hold text values that default to null. A change to any
        /// of them runs OnTitleChanged.
        /// </summary>
        public static readonly BindableProperty IntervalProperty = BindableProperty.Create(propertyName: nameof(Interval), returnType: typeof(string), declaringType: typeof(ContractionItemView), defaultValue: null, propertyChanged: OnTitleChanged);
        public static readonly BindableProperty StartTimeProperty = BindableProperty.Create(propertyName: nameof(StartTime), returnType: typeof(string), declaringType: typeof(ContractionItemView), defaultValue: null, propertyChanged: OnTitleChanged);
        public static readonly BindableProperty DurationProperty = BindableProperty.Create(propertyName: nameof(Duration), returnType: typeof(string), declaringType: typeof(ContractionItemView), defaultValue: null, propertyChanged: OnTitleChanged);
        /// <summary>
        /// IsImageVisible has no change callback, so it only affects ImageView when
        /// SetIsImageVisible next runs.
        /// </summary>
        public static readonly BindableProperty IsImageVisibleProperty = BindableProperty.Create(propertyName: nameof(IsImageVisible), returnType: typeof(bool), declaringType: typeof(ContractionItemView), defaultValue: false);
        public static readonly BindableProperty CircleImageProperty = BindableProperty.Create(propertyName: nameof(CircleImage), returnType: typeof(ImageSource), declaringType: typeof(ContractionItemView), propertyChanged: OnTitleChanged);
        public static readonly BindableProperty TextAlignmentProperty = BindableProperty.Create(nameof(TextAlignment), returnType: typeof(TextAlignment), declaringType: typeof(ContractionItemView), defaultValue: TextAlignment.Start);

        /// <summary>
        /// The default is a single no-op Command created when the type initializes, shared by every
        /// instance that leaves this property unset.
        /// </summary>
        public static readonly BindableProperty RowDisabledCommandProperty = BindableProperty.Create(propertyName: nameof(RowDisabledCommand), returnType: typeof(ICommand), declaringType: typeof(ContractionItemView), defaultValue: new Command(() => { }));

        public static readonly BindableProperty ContentBackgroundColorProperty = BindableProperty.Create(propertyName: nameof(ContentBackgroundColor), returnType: typeof(Color), declaringType: typeof(ContractionItemView), defaultValue: Colors.Transparent);

        /// <summary>
        /// Unlike the other flags, changes here go to OnMeasurementIsVisibleChanged.
        /// </summary>
        public static readonly BindableProperty MeasurementIsVisibleProperty = BindableProperty.Create(propertyName: nameof(MeasurementIsVisible), returnType: typeof(bool), declaringType: typeof(ContractionItemView), defaultValue: false, propertyChanged: OnMeasurementIsVisibleChanged);
        /// <summary>
        /// The measurement flag overrides the image flag: IsImageVisible true with
        /// MeasurementIsVisible false shows the image, but both true hides it.
        /// </summary>
        private void SetIsImageVisible() => ImageView.IsVisible = !MeasurementIsVisible && IsImageVisible;

        public static readonly BindableProperty IsEmptyProperty = BindableProperty.Create(propertyName: nameof(IsEmpty), returnType: typeof(bool), declaringType: typeof(ContractionItemView), defaultValue: false, propertyChanged: OnTitleChanged);

        public static readonly BindableProperty IsThumbsUpProperty = BindableProperty.Create(propertyName: nameof(IsThumbsUp), returnType: typeof(bool), declaringType: typeof(ContractionItemView), defaultValue: false, propertyChanged: OnTitleChanged);

        public static readonly BindableProperty ThumbsUpColorProperty = BindableProperty.Create(propertyName: nameof(ThumbsUpColor), returnType: typeof(Color), declaringType: typeof(ContractionItemView), defaultValue: Colors.Transparent, propertyChanged: OnTitleChanged);

        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(propertyName: nameof(IconColor), returnType: typeof(Color), declaringType: typeof(ContractionItemView), defaultValue: Colors.Transparent, propertyChanged: OnTitleChanged);

        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), returnType: typeof(Color), declaringType: typeof(ContractionItemView));

        /// <summary>
        /// The theme is read once, when the static field initializes. If Application.Current is
        /// null, the comparison is false, so the default becomes 33 rather than 70, the same as the
        /// non-light case.
        /// </summary>
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), returnType: typeof(double), declaringType: typeof(ContractionItemView), defaultValue: Application.Current?.RequestedTheme == AppTheme.Light ? 70d : 33d);

        /// <summary>
        /// Follows the same one-time theme rule, giving 40 under the light theme and 20 otherwise.
        /// </summary>
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), returnType: typeof(double), declaringType: typeof(ContractionItemView), defaultValue: Application.Current?.RequestedTheme == AppTheme.Light ? 40d : 20d);

        /// <summary>
        /// Uses the same theme-based defaults as the minimum height: 40 under the light theme and
        /// 20 otherwise.
        /// </summary>
        public static readonly BindableProperty TitleViewHeightRequestProperty = BindableProperty.Create(nameof(TitleViewHeightRequest), returnType: typeof(double), declaringType: typeof(ContractionItemView), defaultValue: Application.Current?.RequestedTheme == AppTheme.Light ? 40d : 20d);

        public bool MeasurementIsVisible
        {
            get => (bool)GetValue(MeasurementIsVisibleProperty);
            set => SetValue(MeasurementIsVisibleProperty, value);
        }

        private static void OnMeasurementIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Ignores any bindable that is not this view type, since the callback is static.
            if (bindable is not ContractionItemView view) return;

            // Image visibility is updated before HandleIsEmpty runs, so that call sees the new
            // visibility.
            view.SetIsImageVisible();
            view.HandleIsEmpty(view.MinimumHeightRequest);
        }
    }
}
