namespace GarriTix.Models.Types
{
    // Where a picture came from, sent to analytics by its enum name.
    public enum CameraType
    {
        TakePhoto,
        FromLibary
    }
}
