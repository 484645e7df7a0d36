/*
 * Defines a reusable card that shows an article's category, title and image, with an optional
 * command. The control's own bindable properties are the data source for its inner XAML, because
 * the constructor points the inner content's binding context at the control. Change handlers push
 * new values straight onto the named child elements: the image element, the frame and the title
 * label. A single static fallback image path is shared by every instance. It is stored when
 * DefaultImageSource is set and read whenever an ImageSource value arrives empty.
 */
using System.Windows.Input;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Controls;

public partial class ArticleItemView : ContentView
{
    /// <summary>
    /// Static, so every ArticleItemView shares one fallback path, and the last non-empty
    /// DefaultImageSource set on any instance wins. It stays null until a DefaultImageSource is
    /// set.
    /// </summary>
    static string _defaultImageSource;

    #region Bindable Properties Definition

    public static readonly BindableProperty CategoryTextProperty = BindableProperty.Create(
        "CategoryText",
        typeof(string),
        typeof(ArticleItemView),
        string.Empty);

    public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(
        "TitleText",
        typeof(string),
        typeof(ArticleItemView),
        string.Empty);

    /// <summary>
    /// Attached rather than plain, but the handler still casts the target to ArticleItemView, so it
    /// only works when set on this control.
    /// </summary>
    public static BindableProperty ImageSourceProperty =
        BindableProperty.CreateAttached(
            "ImageSource",
            typeof(string),
            typeof(ArticleItemView),
            string.Empty,
            propertyChanged: HandleImagSourcePropertyChanged);

    /// <summary>
    /// Setting this only stores the fallback path, so images already shown do not refresh. If
    /// ImageSource is set first, an empty ImageSource falls back to whatever path the static held
    /// at that time.
    /// </summary>
    public static BindableProperty DefaultImageSourceProperty =
        BindableProperty.CreateAttached(
            "DefaultImageSource",
            typeof(string),
            typeof(ArticleItemView),
            string.Empty,
            propertyChanged: HandleDefaultImagSourcePropertyChanged);

    /// <summary>
    /// Two-way so that a parent binding can see the value. The change handler copies it onto the
    /// frame's HeightRequest.
    /// </summary>
    public static readonly BindableProperty HeightImageProperty = BindableProperty.Create(
    "HeightImage",
    typeof(double),
    typeof(ArticleItemView),
    default(double),
    BindingMode.TwoWay,
    propertyChanged: OnHeightImagePropertyChanged);

    public static readonly BindableProperty WidthtImageProperty = BindableProperty.Create(
        "WidthtImage",
        typeof(double),
        typeof(ArticleItemView),
        default(double),
        BindingMode.TwoWay,
        propertyChanged: OnWidthtImagePropertyChanged);

    public static readonly BindableProperty TitleSizeProperty = BindableProperty.Create(
        "TitleSize",
        typeof(double),
        typeof(ArticleItemView),
        default(double),
        BindingMode.TwoWay,
        propertyChanged: OnTitleSizePropertyChanged);

    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        "Command",
        typeof(ICommand),
        typeof(ArticleItemView),
        null,
        BindingMode.OneWay);

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
        "CommandParameter",
        typeof(object),
        typeof(ArticleItemView),
        null,
        BindingMode.OneWay);
    #endregion

    #region Constructor
    public ArticleItemView()
	{
		InitializeComponent();
        // Binding the inner content to the control lets the XAML bind to CategoryText, TitleText
        // and the rest. The control's own BindingContext is still inherited from its parent, so
        // bindings set on the control from outside resolve against the page's data.
        Content.BindingContext = this;
    }
    #endregion

    #region Properties

    public string CategoryText
    {
        // Returns the stored value's string form. The default is an empty string.
        get { return GetValue(CategoryTextProperty).ToString(); }
        set { SetValue(CategoryTextProperty, value); }
    }

    public string TitleText
    {
        get { return GetValue(TitleTextProperty).ToString(); }
        set { SetValue(TitleTextProperty, value); }
    }

    public string ImageSource
    {
        get { return (string)GetValue(ImageSourceProperty); }
        set { SetValue(ImageSourceProperty, value); }
    }

    public string DefaultImageSource
    {
        get { return (string)GetValue(DefaultImageSourceProperty); }
        set { SetValue(DefaultImageSourceProperty, value); }
    }

    public double HeightImage
    {
        get { return (double)GetValue(HeightImageProperty); }
        set { SetValue(HeightImageProperty, value); }
    }

    public double WidthtImage
    {
        get { return (double)GetValue(WidthtImageProperty); }
        set { SetValue(WidthtImageProperty, value); }
    }

    public double TitleSize
    {
        get { return (double)GetValue(TitleSizeProperty); }
        set { SetValue(TitleSizeProperty, value); }
    }

    public ICommand Command
    {
        get { return (ICommand)GetValue(CommandProperty); }
        set { SetValue(CommandProperty, value); }
    }

    public object CommandParameter
    {
        get { return GetValue(CommandParameterProperty); }
        set { SetValue(CommandParameterProperty, value); }
    }

    #endregion

    private static void HandleImagSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = (ArticleItemView)bindable;
        // Clears the old image first, so a failed load below leaves the image blank rather than
        // showing the previous article's picture.
        view.ArticleImageSource.Source = null;

        if (string.IsNullOrEmpty(newValue?.ToString()))
        {
            view.ArticleImageSource.Source = _defaultImageSource;
            return;
        }

        var value = newValue.ToString();

        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                // Values starting with "http" go to the image as a string and are treated as a
                // URI. Any other value is treated as a file name under the app's media folder, so
                // "a.jpg" becomes AppDataDirectory/media/a.jpg.
                if (value.StartsWith("http"))
                {
                    view.ArticleImageSource.Source = value;
                }
                else if (!string.IsNullOrEmpty(value))
                {
                    var path = Path.Combine(FileSystem.AppDataDirectory, "media/" + value);
                    view.ArticleImageSource.Source = Microsoft.Maui.Controls.ImageSource.FromFile(path);
                }
            }
            catch (Exception ex)
            {
                // Load errors are only logged through the log service, and the image stays
                // cleared.
                ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug(ex);
            }
        }
    }

    private static void HandleDefaultImagSourcePropertyChanged(
        BindableObject bindable,
        object oldValue,
        object newValue)
    {
        var view = (ArticleItemView)bindable;
        // Empty values are ignored, so an empty string cannot erase a fallback that was already
        // set.
        var value = newValue.ToString();

        if (!string.IsNullOrEmpty(value))
        {
            _defaultImageSource = value;
        }
    }

    private static void 
        OnHeightImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = (ArticleItemView)bindable;

        // A height converts through its string form, so 180.5 becomes "180.5" and then 180.5. The
        // 100 is used only when that string form is empty.
        if (string.IsNullOrEmpty(newValue.ToString()))
        {
            view.FrameImage.HeightRequest = 100;
            return;
        }

        var value = newValue.ToString();

        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                view.FrameImage.HeightRequest = Convert.ToDouble(value);
            }
            catch(Exception ex)
            {
                ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug(ex);
            }
        }
    }

    /// <summary>
    /// Unlike height and title size, width has no fallback, so whatever number arrives is applied
    /// as-is.
    /// </summary>
    private static void OnWidthtImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = (ArticleItemView)bindable;
        var value = newValue.ToString();

        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                view.FrameImage.WidthRequest = Convert.ToDouble(value);
            }
            catch (Exception ex)
            {
                ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug(ex);
            }
        }
    }

    /// <summary>
    /// A title size of 16 sets the label's FontSize to 16. The 20.0 is used only when the value's
    /// string form is empty, and conversion errors are logged.
    /// </summary>
    private static void OnTitleSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = (ArticleItemView)bindable;

        if (string.IsNullOrEmpty(newValue.ToString()))
        {
            view.TitleLabel.FontSize = 20.0;
            return;
        }

        var value = newValue.ToString();

        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                view.TitleLabel.FontSize = Convert.ToDouble(value);
            }
            catch(Exception ex)
            {
                ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug(ex);
            }
        }
    }
}
