namespace GarriTix.Models.Types
{
    // Analytics event names sent by their enum name.
    public enum CustomFirebaseEvent
    {
        YourProfileAddProfileImage,
        YourProfileUpdateProfileImage
    }
}
