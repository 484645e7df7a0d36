/*
 * Photobook PDF contract built on SkiaSharp. GeneratePdf renders a whole book for an
 * ExportPdfTarget and reports int progress, with progressStartNr defaulting to 0. GeneratePage
 * draws a single page onto a supplied SKCanvas. The other members produce a base64 preview for a
 * display width and place a picked or shot photo onto a page.
 */
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Storage;
using SkiaSharp;
using System;
using System.Threading.Tasks;

namespace GarriTix.Services
{
    public interface IPdfGeneratorService
    {
        Task<Tuple<bool, string, ExportPdfTarget>> GeneratePdf(PhotoBookV2 photoBook, ExportPdfTarget exportPdfTarget, IProgress<int> progress, int progressStartNr = 0);
        Task<Tuple<bool, string>> GeneratePage(PhotoBookPageV2 bookPage, SKCanvas pdfCanvas, SKBitmap imageNotSaved, BookTemplateTypeMetaData bTMeta);
        Task<string> GetPreviewByte64String(double displayWidth, PhotoBookPageV2 page, BookTemplateTypeMetaData bTMeta);
        Task PickOrShootPhoto(PhotoBookPageV2 page, FileResult mediaFile, bool returnBytesCroppedArea, ProductType productType);
    }
}
