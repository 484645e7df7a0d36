using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Controls;

/*
 * Templateselector for friends /single-player profile.
 * Story types are defined: 
 * 1) "userpost", - selected DataTemplate for this option - with user pragraph text and image
 * 2) "user_post_no_image", - selected DataTemplate for this option - with only user pragraph text and without image
 */
public class MyFriendsProfileTemplateSelector : DataTemplateSelector
{
    public DataTemplate UserPostWithoutImageDataTemplate { get; set; } = new DataTemplate();
    public DataTemplate UserPostDataTemplate { get; set; } = new DataTemplate();


    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // The cast runs outside the try, so an item that is not a UserPost throws to the caller
        // instead of being logged.
        string storyPostType = ((UserPost)item).StoryType;

        try
        {
            // Any story type other than "userpost", including null, falls back to the text-only
            // template.
            switch (storyPostType)
            {
                case "userpost":
                    return UserPostDataTemplate;
                case "user_post_no_image":
                    return UserPostWithoutImageDataTemplate;
                default:
                    return UserPostWithoutImageDataTemplate;

            }
        }
        catch (Exception e)
        {
            ServiceHelper.GetService<ILogService>().ReportError(e, new Dictionary<string, object>());
        }
        // Reached only after a logged exception; it also falls back to the text-only template.
        return UserPostWithoutImageDataTemplate;
    }
}
