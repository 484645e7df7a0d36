/*
 * Declares the message types sent through the CommunityToolkit MVVM messenger. Each derives from
 * ValueChangedMessage<T> and only forwards its constructor argument to the base, which exposes it
 * as Value. Recipients register by message type, so the class, not the payload, selects who is
 * notified; many types carry a bare bool for that reason. Others carry a model object, an id, a
 * string, a date or a collection.
 */
using System;
namespace GarriTix.Messages
{
    /// <summary>
    /// A bool-carrying signal; receivers of this type react regardless of the flag unless they read
    /// Value.
    /// </summary>
    public class ReloadMemberDetailsMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public ReloadMemberDetailsMessage(bool update) : base(update)
        {
        }
    }

    public class CalculateDueDateRecalculateMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public CalculateDueDateRecalculateMessage(bool update) : base(update)
        {
        }
    }

    /// <summary>
    /// Passes the SkinTone instance itself, so receivers see the sender's object rather than a
    /// copy.
    /// </summary>
    public class SkinToneSelectedMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<GarriTix.Services.ApiService.Models.SkinTone>
    {
        public SkinToneSelectedMessage(GarriTix.Services.ApiService.Models.SkinTone skinTone) : base(skinTone)
        {
        }
    }

    /// <summary>
    /// Carries a DateTime value; being a struct, receivers get their own copy.
    /// </summary>
    public class CalculatedDateMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<DateTime>
    {
        public CalculatedDateMessage(DateTime date) : base(date)
        {
        }
    }

    /// <summary>
    /// Passes the CheckListItem reference, so changes a receiver makes reach the sender's item.
    /// </summary>
    public class UpdateChecklistItemMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<GarriTix.Services.ApiService.Models.CheckListItem>
    {
        public UpdateChecklistItemMessage(GarriTix.Services.ApiService.Models.CheckListItem item) : base(item)
        {
        }
    }

    public class CancelRenderPdfMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public CancelRenderPdfMessage(bool update) : base(update)
        {
        }
    }

    public class FriendRequestSentShowFriendListMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public FriendRequestSentShowFriendListMessage(bool update) : base(update)
        {
        }
    }

    /// <summary>
    /// Passes the StoryItem reference whose poll option was chosen.
    /// </summary>
    public class StoryPollOptionSelectedMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<GarriTix.Services.ApiService.Models.StoryItem>
    {
        public StoryPollOptionSelectedMessage(GarriTix.Services.ApiService.Models.StoryItem item) : base(item)
        {
        }
    }

    /// <summary>
    /// Carries the decoded text as a string.
    /// </summary>
    public class QrCodeFoundMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<string>
    {
        public QrCodeFoundMessage(string mess) : base(mess)
        {
        }
    }

    public class StoryFeedCommentForceLayoutMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public StoryFeedCommentForceLayoutMessage(bool update) : base(update)
        {
        }
    }

    public class StoryFeedScrollDownToCommentsMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public StoryFeedScrollDownToCommentsMessage(bool update) : base(update)
        {
        }
    }

    /// <summary>
    /// Passes a StoryItem reference to the receiver.
    /// </summary>
    public class StoryFeedBackToStoryViewMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<GarriTix.Services.ApiService.Models.StoryItem>
    {
        public StoryFeedBackToStoryViewMessage(GarriTix.Services.ApiService.Models.StoryItem item) : base(item)
        {
        }
    }

    /// <summary>
    /// Carries an int id rather than the post object.
    /// </summary>
    public class StoryFeedCommentRefreshPostMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<int>
    {
        public StoryFeedCommentRefreshPostMessage(int id) : base(id)
        {
        }
    }

    public class FocusMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public FocusMessage(bool update) : base(update)
        {
        }
    }

    /// <summary>
    /// Passes the ObservableCollection by reference, so receivers share and can change the sender's
    /// list and its change events.
    /// </summary>
    public class UpdateTaggedFriendsMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<System.Collections.ObjectModel.ObservableCollection<GarriTix.Models.Local.TaggedItem>>
    {
        public UpdateTaggedFriendsMessage(System.Collections.ObjectModel.ObservableCollection<GarriTix.Models.Local.TaggedItem> list) : base(list)
        {
        }
    }

    public class RefreshStoryViewMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public RefreshStoryViewMessage(bool update) : base(update)
        {
        }
    }

    public class ReloadWeightHeightHistoryMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public ReloadWeightHeightHistoryMessage(bool update) : base(update)
        {
        }
    }

    /// <summary>
    /// Carries an int id; receivers can filter on it.
    /// </summary>
    public class ReloadWeightHeightChartMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<int>
    {
        public ReloadWeightHeightChartMessage(int childId) : base(childId)
        {
        }
    }

    public class InvalidateChecklistMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public InvalidateChecklistMessage(bool update) : base(update)
        {
        }
    }

    /// <summary>
    /// Carries a string target that receivers compare to decide whether to act.
    /// </summary>
    public class InvalidateViewMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<string>
    {
        public InvalidateViewMessage(string target) : base(target)
        {
        }
    }

    /// <summary>
    /// A bool-carrying signal like the others; its flag is forwarded unchanged.
    /// </summary>
    public class AndroidResumedMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<bool>
    {
        public AndroidResumedMessage(bool update) : base(update)
        {

        }
    }

}
