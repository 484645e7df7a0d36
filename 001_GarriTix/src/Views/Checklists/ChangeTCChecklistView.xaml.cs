/*
 * Checklist page that builds its compiled XAML, then binds to the view model handed to its
 * constructor.
 */
namespace GarriTix.Views.Checklists;

using GarriTix.ViewModels.Checklists;
using EvriLia.Maui.Views;
using EvriLia.Maui.Resources.Theming;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ChangeTcChecklistView : BaseContentPage
{
    public ChangeTcChecklistView(ChangeTcChecklistViewModel vm)
    {
        InitializeComponent();
        // Child elements inherit this context for their bindings.
        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
