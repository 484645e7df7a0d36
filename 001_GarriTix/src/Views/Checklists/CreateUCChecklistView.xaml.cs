/*
 * Sets up a checklist creation page: loads its XAML layout, binds the given view model, and colors
 * the status bar with the page background.
 */
using GarriTix.ViewModels.Checklists;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Checklists;

public partial class CreateUcChecklistView : BaseContentPage
{
	public CreateUcChecklistView(CreateUcChecklistViewModel vm)
	{
		InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = EvriLia.Maui.Resources.Theming.AppColors.PageBackgroundColor;
	}
}
