/*
 * Builds a page's XAML-defined controls and binds them to the view model passed to its
 * constructor.
 */
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Views;
using GarriTix.ViewModels.Checklists;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Checklists
{
    public partial class ChecklistsIntroView : BaseContentPage
    {


        public ChecklistsIntroView(ChecklistsIntroViewModel vm)
        {        
            InitializeComponent();

            // XAML bindings on this page resolve against this view model.
            BindingContext = vm;
        }



    }
}
