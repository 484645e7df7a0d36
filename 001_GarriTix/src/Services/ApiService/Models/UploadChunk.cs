/*
 * Plain request bodies for uploading a file in chunks and for moving a photo book page to another
 * position. They carry data only and contain no logic.
 */
namespace GarriTix.Services.ApiService.Models
{
    public class UploadChunk
    {
        public string FileHandle { get; set; } = "";
        public string Data { get; set; } = "";
        /// <summary>
        /// StartAt and FileSize are long, so offsets and sizes above the int range fit.
        /// </summary>
        public long StartAt { get; set; }
    }

    public class UploadChunkMsg
    {
        public string FileHandle { get; set; } = "";
        public int photobookId { get; set; } = 0;
        public long FileSize { get; set; } = 0;
        public bool CancelUpload { get; set; } = false;
        public bool IsCoverPage { get; set; } = false;
    }


    public class ChangePhotobookPageOrderRequest
    {
        public int StartPhotoBookPageId { get; set; }
        public int ToPhotoBookPageId { get; set; }
    }



}
