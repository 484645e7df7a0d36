/*
 * Page that builds its XAML layout, then binds it to the view model passed in.
 */
using GarriTix.ViewModels.Story;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

public partial class StoryFeedLikeView : BaseContentPage
{
    public StoryFeedLikeView(StoryFeedLikeViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
