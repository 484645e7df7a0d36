// Code-behind of StoryPostView: writing or editing a post with up to three photos or videos and tagged family members.
using GarriTix.ViewModels.Story;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class StoryPostView : BaseContentPage
{
    public StoryPostView(StoryPostViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
        StatusbarBackgroundColor = AppColors.PageBackgroundColor;
    }
}
