// API models for friends, friend search, in-app notifications and family requests.
using GarriTix.Resources.Translations;

namespace GarriTix.Services.ApiService.Models;

/// <summary>
/// One user row, used both for friends and for search results, as IsSearchResult marks. Its flags
/// decide ButtonTitle in order: IsFriend first, then HasPendingFriendRequest, then who created the
/// request. A friend with a pending request therefore still gets Remove_As_Friend.
/// </summary>
public class MyFriends
{
    public int GbwUserId { get; set; }
    public int FriendRequestId { get; set; }
    public string FullName { get; set; } = "";
    public string Email { get; set; } = "";
    public string ProfileImageUrl { get; set; } = "";
    public string FamilyImageUrl { get; set; } = "";
    public int TotalPoints { get; set; }
    public bool IsFriend { get; set; }
    public bool HasPendingFriendRequest { get; set; }
    public bool RequestCreatedByCurrentUser { get; set; }
    public bool IsSearchResult { get; set; }
    public bool IsLastItem { get; set; }

    // The row's action, as MyFriendsViewModel.ButtonActionAsync branches on it.
    public string ButtonTitle => IsFriend ? AppResources.Remove_As_Friend : !HasPendingFriendRequest ? AppResources.Add_Friend
        : RequestCreatedByCurrentUser ? AppResources.Cancel_Friend_Request : AppResources.Deny_Friend_Request;

    /// <summary>
    /// True only for a pending request that another user sent, the one case where ButtonTitle
    /// offers Deny_Friend_Request. With the pending flag on and created-by-current-user off, it
    /// returns true.
    /// </summary>
    public bool HasPendingFriendRequestAndNotRequestCreatedByCurrentUser => HasPendingFriendRequest && !RequestCreatedByCurrentUser;
}

public class SearchResponse
{
    public List<MyFriends> Users { get; set; } = new();
}

/// <summary>
/// Has no properties, so nothing from that response body is kept.
/// </summary>
public class InviteFriendResponse
{
}

/// <summary>
/// Keeps friend requests, family invites and other notifications in three separate lists, each
/// starting empty.
/// </summary>
public class NotificationResponse
{
    public List<NotificationItem> FriendRequests { get; set; } = new();
    public List<NotificationItem> FamilyInvites { get; set; } = new();
    public List<NotificationItem> Notifications { get; set; } = new();
}

public class NotificationItem
{
    public int Id { get; set; }
    public int NotificationType { get; set; }
    public string Title { get; set; } = "";
    public string Message { get; set; } = "";
    public string ProfileImageUrl { get; set; } = "";
    public DateTime CreateDate { get; set; }
    public bool IsRead { get; set; }
    public int? PostId { get; set; }
    public int Stage { get; set; }
    public int Period { get; set; }
}

/// <summary>
/// NotRead holds a single unread count.
/// </summary>
public class NotificationCountResponse
{
    public int NotRead { get; set; }
}

public class FamilyRequestResponse
{
    public string FamilyName { get; set; } = "";
}
