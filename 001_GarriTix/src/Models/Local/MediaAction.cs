/*
 * Localized labels for media actions, read from AppResources once when the class initializes. As
 * mutable static fields they keep those strings after a culture change unless reassigned.
 */
using GarriTix.Resources.Translations;

namespace GarriTix.Models.Local
{
    public static class MediaAction
    {
        public static string AddMedia = AppResources.Add_Media;
        public static string SharePhoto = AppResources.Share_Photo;
        public static string TakePhoto = AppResources.Take_Photo;
        public static string PickPhoto = AppResources.Pick_Photo;
        public static string PickFromAlbum = AppResources.Pick_From_Album;
        public static string EditPicture = AppResources.Edit_Picture;
        public static string Cancel = AppResources.Cancel;
        public static string RemovePhoto = AppResources.Remove_Photo;
        public static string RemoveVideo = AppResources.Remove_Video;
    }
}
