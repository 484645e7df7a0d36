using CommunityToolkit.Maui.Core.Platform;
using GarriTix.ViewModels.Story;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Views;


namespace GarriTix.Views.Story;

public partial class StoryFeedCommentView : BaseContentPage
{
    public StoryFeedCommentView(StoryFeedCommentViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    /// <summary>
    /// async void is required for an event handler; an exception thrown by the keyboard calls is
    /// not observed by any caller.
    /// </summary>
    private async void CommentTap_Tapped(object sender, TappedEventArgs e)
    {
        // Tapping toggles the keyboard: hides it when showing, otherwise shows it.
        if (CommentInputEntry.EntryControl.IsSoftKeyboardShowing())
        {
            await CommentInputEntry.EntryControl.HideKeyboardAsync();
        }
        else
        {
            await CommentInputEntry.EntryControl.ShowKeyboardAsync();
        }
    }
}
