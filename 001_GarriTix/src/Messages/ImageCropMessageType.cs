/*
 * Kinds of image crop message, one for each picture target.
 */
namespace GarriTix.Messages
{
    public enum ImageCropMessageType
    {
        SharePictureMessage,
        ChildPictureMessage,
        ProfileImageMessage,
        FamilyPictureMessage,
		PhotoBookPictureMessage,
    }
}
