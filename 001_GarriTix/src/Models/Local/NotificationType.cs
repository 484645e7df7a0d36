/*
 * Kinds of in-app notification. Members take implicit values from 0 in declaration order, so
 * inserting or reordering a member shifts the number of every later one.
 */
namespace GarriTix.Models.Local
{
    public enum NotificationType
    {
        YouAreNowFriends,
        FriendRequest,
        LikedAPost,
        CommentOnPost,
        FamilyInvite,
        AcceptedFamilyInvite,
        YouAreNowFamilyMember,
        FollowingYourFamily,
        UnfollowedYourFamily,
        WeeklyReminder,
        ChangeStage,
        DeniedFamilyInvite,
        CancelledFamilyInvite,
        LeaveFamily,
        FamilyRequest,
        ChecklistCreated,
        ChecklistModified
    }
}
