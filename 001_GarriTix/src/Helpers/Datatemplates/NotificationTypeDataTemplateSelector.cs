/*
 * Picks the data template for each notification in a list: friend requests, family invites and
 * family requests share one template, and every other type gets the comment template.
 */
using GarriTix.Models.Local;
namespace GarriTix.Helpers.Datatemplates;
public class NotificationTypeDataTemplateSelector : DataTemplateSelector
{
    //Public Constructor required for constructing from XAML
    public NotificationTypeDataTemplateSelector()
    {
    }

    public DataTemplate FriendRequest_Template { get; set; } = new();
    public DataTemplate Comment_Template { get; set; } = new();

    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Every item must be a NotificationModel; any other item type makes this cast throw.
        NotificationType alertType = ((NotificationModel)item).NotificationType;

        switch (alertType)
        {
            case NotificationType.FriendRequest:
            case NotificationType.FamilyInvite:
            case NotificationType.FamilyRequest:
                return FriendRequest_Template;
            default:
                return Comment_Template;
        }
    }
}
