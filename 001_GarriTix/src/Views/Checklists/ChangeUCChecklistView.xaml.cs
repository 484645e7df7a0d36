/*
 * Builds a checklist page from its injected view model: loads the XAML layout, binds it to the
 * view model, and matches the status bar to the page background.
 */
using GarriTix.ViewModels.Checklists;
using Microsoft.Extensions.DependencyInjection;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Checklists;

public partial class ChangeUcChecklistView
{
    public ChangeUcChecklistView(ChangeUcChecklistViewModel vm) 
    {
        InitializeComponent();
        // Bindings declared in the XAML resolve against this view model.
        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
