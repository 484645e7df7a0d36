/*
 * Builds the page shown when the backend service is unavailable. The constructor fills the title
 * and subtitle from the global backend status, and its arguments decide whether the app name,
 * image and button are shown. The image is then chosen by app type. A bindable command property
 * passes whatever command is bound to it on to the inner button through its change callback.
 */
using System.Windows.Input;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared;
using EvriLia.Shared.Models;
using EvriLia.Shared.Resources.Translations;

namespace EvriLia.Maui.Views;

public partial class BackendServicePromptView : BaseContentPage
{
    /// <summary>
    /// The getter and setter only store the value; the change callback is what hands the command to
    /// the button.
    /// </summary>
    public static readonly BindableProperty PressedCommandProperty = BindableProperty.Create(nameof(PressedCommand), typeof(ICommand), typeof(Button), null, BindingMode.OneWay, null, PressedCommandPropertyChanged);

    public BackendServicePromptView(bool showAppName = true, bool showImage = true, string buttonText = "")
	{
		InitializeComponent();
        TitleLabel.Text = BramezoGlobals.BackendStatus.HeaderTitle;
        SubTitleLabel.Text = BramezoGlobals.BackendStatus.SeviceMessage;
        ApplicationTitle.IsVisible = showAppName;
        Image.IsVisible = showImage;
		// The default empty buttonText hides the button, so a caller must pass text for it to
		// appear.
		ButtonCtl.IsVisible = !string.IsNullOrEmpty(buttonText);
		ButtonCtl.TitleText = buttonText;
        // Only the Brivano app type gets its own picture; every other type falls back to the
        // default image, replacing the one set in XAML.
        if (BramezoGlobals.AppSettings.AppType == AppType.Brivano)
        {
            Image.Source = "tm_backenddown_brivano";
        }
        else
        {
            Image.Source = "tm_backenddown";
        }
    }


    public ICommand PressedCommand
    {
        get => (ICommand) GetValue(PressedCommandProperty);
        set => SetValue(PressedCommandProperty, value);
    }

    private static void PressedCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is BackendServicePromptView view)
        {
            // A null new value clears the button's command; any other value must be an ICommand or
            // the cast throws.
            view.ButtonCtl.Command = (ICommand) newValue;
        }
    }
}
