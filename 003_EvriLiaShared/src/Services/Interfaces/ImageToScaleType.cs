/*
 * Image kinds numbered from 1; Thumbnail, Large and List alias values 1, 2 and 3.
 */
namespace EvriLia.Shared.Services.Interfaces;

public enum ImageToScaleType
{
    Avatar = 1,
    FamilyPicture = 2,
    StoryPost = 3,
    /// <summary>
    /// Because no member has value 0, default(ImageToScaleType) matches no named member.
    /// </summary>
    Thumbnail = Avatar,
    Large = FamilyPicture,
    List = StoryPost,
}
