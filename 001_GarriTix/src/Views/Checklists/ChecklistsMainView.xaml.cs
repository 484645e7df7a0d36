/*
 * Page code-behind that loads its XAML, binds to the injected checklists view model, and colors
 * the status bar like the page background.
 */
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Checklists;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Checklists
{
    public partial class ChecklistsMainView : BaseContentPage
    {


        public ChecklistsMainView(ChecklistsMainViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
            StatusbarBackgroundColor = AppColors.PageBackgroundColor;
        }
    }
}
