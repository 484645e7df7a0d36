/*
 * Photobook API contract. It lists, creates, fetches, copies and removes books, saves pages and
 * reorders pages.
 */
using GarriTix.Services.ApiService.Models;
using Acr.UserDialogs;
using EvriLia.Shared.Helpers;
using System;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppPhotoBooks
    {
        Task<Result<PhotoBooksV2Response>> PhotoBooksV2();

        Task<Result<PhotoBookV2>> AddPhotoBook(BookTemplateType bookTemplateType, string name);

        Task<Result<PhotoBookV2>> PhotoBookV2(int photobookId);

        /// <summary>
        /// The image arrives as a base64 string; the preview is optional and defaults to null.
        /// </summary>
        Task<Result<PhotoBookPageV2>> SavePhotoBookPage(PhotoBookPageV2 photoBookPage, string byte64ImageString, string byte64PreviewString = null);

        Task<Result<bool>> RemovePhotoBook(PhotoBookV2 book);

        /// <summary>
        /// Progress is reported through an Acr.UserDialogs IProgressDialog, and the call returns an
        /// int and string pair.
        /// </summary>
        Task<Result<Tuple<int, string>>> CopyPhotoBook(int photobookId, IProgressDialog dialog);

        /// <summary>
        /// Uploading is split into three calls: UploadKey, UploadChunk and FinishUpload.
        /// </summary>
        Task<Result<StringModel>> UploadKey();

        Task<Result<bool>> UploadChunk(UploadChunk uploadChunk);

        Task<Result<bool>> FinishUpload(UploadChunkMsg uploadChunkMsg);

        Task<Result<bool>> ChangePageOrder(int photoBookId, int startPhotoBookPageId, int toPhotoBookPageId);

        /// <summary>
        /// The only synchronous member; it returns two doubles with no Result wrapper.
        /// </summary>
        Tuple<double, double> GetPageItemWidths();
    }
}
