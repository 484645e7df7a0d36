/*
 * Defines the photobook and name tag flow states: navigation after a progress step, progress
 * kinds, template steps, upload stages and detail views. TemplateTypes copies some
 * PrintProductTemplateTypeEnum members as int constants, so they can be compared with plain
 * integers.
 */
namespace GarriTix.ViewModels.PhotoBook
{
    public enum MyProductProgressNavNextType
    {
        None = 1,
        MyProductEdit = 2,
        FromDownloadToExportPreview = 3,
        FromDownloadToOrder = 4,
    }

    public enum MyProductProgressType
    {
        DownloadImages = 1,
        ExportForPreview = 2,
    }

    public enum PrintProductTemplateTypeEnum
    {
        ProductType = 1,
        PhotobookType = 2,
        SelectImages = 3,
        ProductName = 4,
        CreatePhotobook = 5,
        /// <summary>
        /// CreateNameTags is 10, not 6, leaving a gap after CreatePhotobook.
        /// </summary>
        CreateNameTags = 10,
    }

    public enum UploadPhotobookImagesState
    {
        NotStarted = 0,
        Started = 1,
        PagesUploadedAllDone = 2,
    }

    /// <summary>
    /// Upload states count up from 0, and cover export is numbered before page export, with both
    /// exports before either upload.
    /// </summary>
    public enum UploadPhotobookState
    {
        NotStarted = 0,
        Started = 1,
        CoverExported = 2,
        PagesExported = 3,
        CoverUploaded = 4,
        PagesUploadedAllDone = 5,
    }

    public enum ShowPhotobookDetailsType
    {
        AddPhotobook = 1,
        NotOrdered = 2,
        Ordered = 3,
    }

    public static class TemplateTypes
    {
        public const int PhotobookType = (int)PrintProductTemplateTypeEnum.PhotobookType;
        public const int SelectImages = (int)PrintProductTemplateTypeEnum.SelectImages;
        /// <summary>
        /// GiftPhotoText takes the value of ProductName, which is 4.
        /// </summary>
        public const int GiftPhotoText = (int)PrintProductTemplateTypeEnum.ProductName;
        public const int CreatePhotobook = (int)PrintProductTemplateTypeEnum.CreatePhotobook;
        public const int NameTags = (int)PrintProductTemplateTypeEnum.CreateNameTags;
    }
}
