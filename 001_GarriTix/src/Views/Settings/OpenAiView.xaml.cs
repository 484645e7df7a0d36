/*
 * Settings page that binds the injected view model, colors the status bar, and gives the view
 * model this page's scroll view.
 */
using GarriTix.ViewModels.Settings;
using Microsoft.Maui.Controls.Shapes;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Settings;

public partial class OpenAiView : BaseContentPage
{
    public OpenAiView(OpenAiViewModel vm)
    {
        // Must run first, since it creates TheScrollView, which is used below.
        InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;

        // A null view model leaves BindingContext null, so the handoff is skipped instead of
        // throwing.
        if (BindingContext is not null)
            ((OpenAiViewModel)BindingContext).ScrollView = TheScrollView;

    }
}
