/*
 * Renders photo book pages and covers with SkiaSharp, either onto a screen-sized canvas for
 * previews or into PDF pages for printing, and also starts the image picking and cropping flow for
 * a page. For PDF export, every book page is drawn into its own temporary PDF file. The files are
 * then merged with PdfSharp into one document, and the temporary files are deleted as they are
 * merged. Each template has its own Generate…Skia method. These methods share the same layout data
 * and the same image loading path, GetImageStream → GetImageOrDefaultWithProperty. Each returns a
 * success flag plus a message, and the first failure stops an export. Rendering can be cancelled
 * through a messenger message, which sets a flag that the page loop checks before each page.
 */
using System.IO;
using System.Reflection;
using GarriTix.Helpers;
using GarriTix.Messages;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Helpers;
using EvriLia.Maui.Models;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace GarriTix.Services;
public class PdfGeneratorService : IPdfGeneratorService
{
    private readonly ILogService logService;
    private readonly IDialogService dialogService;
    private readonly IPlatformFunctions platformFunctions;
    private readonly IMediaHelperService mediaHelperService;

    //Skia
    private bool _cancelRendering;
    /// <summary>
    /// One antialiasing paint held for the service's lifetime and reused for every logo and name
    /// tag illustration bitmap draw, so each draw does not need a new paint.
    /// </summary>
    readonly SKPaint _paintIsAntialias = new()
    {
        IsAntialias = true,
    };

    /// <summary>
    /// Dependencies come through the constructor. The constructor also subscribes this instance to
    /// CancelRenderPdfMessage, so any sender can stop a running page export without holding a
    /// reference to the service.
    /// </summary>
    public PdfGeneratorService(ILogService logService,
                       IDialogService dialogService,
                       IPlatformFunctions platformFunctions,
                       IMediaHelperService mediaHelperService
    )
    {
        this.logService = logService;
        this.dialogService = dialogService;
        this.platformFunctions = platformFunctions;
        this.mediaHelperService = mediaHelperService;

        //Skia
        WeakReferenceMessenger.Default.Register<CancelRenderPdfMessage>(this, (r, m) =>
        {
            _cancelRendering = m.Value;
        });
    }

    /// <summary>
    /// Produces a base64 preview of one page. It draws into a square raster surface whose side is
    /// displayWidth pixels and passes no unsaved bitmap. It re-encodes the snapshot at size 600 and
    /// returns the encoded bytes. It returns an empty string when rendering reports failure or when
    /// the resize yields nothing.
    /// </summary>
    public async Task<string> GetPreviewByte64String(double displayWidth, PhotoBookPageV2 page, BookTemplateTypeMetaData bTMeta)
    {
        // The surface is square no matter the template, so any template taller than it is wide is
        // cut off at the bottom of the preview.
        var image = new SKImageInfo((int)displayWidth, (int)displayWidth);
        var fileHelper = new LocalFilesHelper();

        using (var surface = SKSurface.Create(image))
        {
            var canvas = surface.Canvas;
            var res = await GeneratePage(page, canvas, null, bTMeta);
            if (res.Item1)
            {
                using (var imageTemp = surface.Snapshot())
                {
                    var encode = imageTemp.Encode();
                    // Name tags are encoded as PNG, which keeps the alpha channel left by the
                    // rounded-corner clip in GenerateStandardNameTagSkia. Every other template is
                    // encoded as JPEG.
                    var ttt = page.PageTemplateType == PageTemplateType.NameTag30X13 ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
                    var res800x800 = TmSkiaSharpHelper.Resize(encode.AsStream(), SKSamplingOptions.Default, 600, true, ttt);
                    if (res800x800 != null)
                    {
                        return Convert.ToBase64String(fileHelper.ReadFully(res800x800));
                    }
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Entry point for PDF export. It builds layout metadata for the book's product type at
    /// standard print size and sends Covers to the single-sheet cover renderer. The three page
    /// targets go to the per-page renderer. The returned tuple repeats the target, so the caller
    /// can tell which export finished.
    /// </summary>
    public async Task<Tuple<bool, string, ExportPdfTarget>> GeneratePdf(PhotoBookV2 photoBook, ExportPdfTarget exportPdfTarget, IProgress<int> progress, int progressStartNr = 0)
    {
        // Any ExportPdfTarget value that no switch case handles keeps this default, so the caller
        // gets a failure with an empty message.
        Tuple<bool, string> result = new(false, "");
        try
        {
            var bTMeta = new BookTemplateTypeMetaData(photoBook.ProductType, GarriTix.Services.ApiService.Models.PrintSize.Standard);
            switch (exportPdfTarget)
            {
                case ExportPdfTarget.Covers:
                    result = await GeneratePdfCoverSkia(photoBook, bTMeta, progress, progressStartNr);
                    break;
                case ExportPdfTarget.Pages:
                case ExportPdfTarget.CoversAndPagesNoValidation:
                case ExportPdfTarget.CoversAndPagesPrintValidation:
                    result = await GeneratePdfPagesSkia(photoBook, progress, progressStartNr, exportPdfTarget, bTMeta);
                    break;
            }
            return new Tuple<bool, string, ExportPdfTarget>(result.Item1, result.Item2, exportPdfTarget);
        }
        catch (Exception ex)
        {
            // Exceptions are turned into a failed result that carries the exception message, so
            // the caller never sees a thrown exception from an export.
            return new Tuple<bool, string, ExportPdfTarget>(false, ex.Message, exportPdfTarget);
        }
    }

    /// <summary>
    /// Renders one page onto a screen canvas for preview. The scale is the device display width in
    /// pixels divided by the template's logical width: CoverW for covers and PageW for inner pages.
    /// For example, a 1080-pixel display and a PageW of 540 give a scale of 2. targetIsPdf is
    /// always false here, so missing photos fall back to placeholder images.
    /// </summary>
    public async Task<Tuple<bool, string>> GeneratePage(PhotoBookPageV2 bookPage, SKCanvas pdfCanvas, SKBitmap? imageNotSaved, BookTemplateTypeMetaData bTMeta)
    {
        // Breadcrumb: it is moved forward as the method runs, so the error report shows how far
        // execution got before an exception.
        var line = "0";
        try
        {

            line = "1";
            var displayWidth = DeviceDisplay.MainDisplayInfo.Width;
            if (bookPage.PageTemplateType == PageTemplateType.NameTag30X13)
            {
                // Name tags are narrowed by 32 device-independent units, converted to pixels with
                // the display density, before the scale is computed.
                displayWidth -= 32 * DeviceDisplay.MainDisplayInfo.Density;
            }
            line = "2";

            switch (bookPage.PageTemplateType)
            {
                case PageTemplateType.CoverFront:
                    return await GenerateCoverFrontSkia(0, 0, bookPage, pdfCanvas, displayWidth / bTMeta.CoverW, imageNotSaved, false, bTMeta);
                case PageTemplateType.CoverBack:
                    return await GenerateCoverBackSkia(0, 0, bookPage, pdfCanvas, displayWidth / bTMeta.CoverW, imageNotSaved, false, bTMeta);
                case PageTemplateType.WelcomeStandard:
                    return GenerateWelcomeStandardSkia(bookPage, pdfCanvas, displayWidth / bTMeta.PageW, false, bTMeta);
                case PageTemplateType.EmojiStandard:
                    // The emoji result is not returned here. Execution falls through to the final
                    // success return, so a missing emoji resource does not fail a preview.
                    GenerateEmojiStandardSkia(bookPage, pdfCanvas, displayWidth / bTMeta.PageW, false, bTMeta);
                    break;
                case PageTemplateType.MyInfoStandard:
                    return await GenerateMyInfoStandardSkia(bookPage, pdfCanvas, displayWidth / bTMeta.PageW, imageNotSaved, false, bTMeta);
                case PageTemplateType.StandardPhoto:
                    return await GenerateStandardPhotoSkia(bookPage, pdfCanvas, displayWidth / bTMeta.PageW, imageNotSaved, false, bTMeta);
                case PageTemplateType.NameTag30X13:
                    return await GenerateStandardNameTagSkia(bookPage, pdfCanvas, displayWidth / bTMeta.PageW, imageNotSaved, false, bTMeta);
            }
        }
        catch (Exception ex)
        {
            var extra = new Dictionary<string, object>
            {
                { "Error", "PdfGeneratorService.GeneratePage: Line " + line }
            };
            logService.ReportError(ex, extra);
        }

        // Reached for the emoji template, for templates with no case, and after a logged
        // exception. All three report success with an empty message.
        return new Tuple<bool, string>(true, "");
    }

    #region Private methods
    /// <summary>
    /// A new metadata object is built on each call, so the creation and modification times are the
    /// time of the export. The keywords combine the platform, the device model and the app version
    /// and build. RasterDpi 200 sets the resolution Skia uses when it has to rasterise content
    /// inside the PDF.
    /// </summary>
    private static SKDocumentPdfMetadata PdfMetaData() => new()
    {
        Author = "Braritra",
        Creation = DateTime.Now,
        Creator = "GarriTix",
        Keywords = DeviceInfo.Platform.ToString() + "," + DeviceInfo.Model + "," + AppResources.Application_Version + " " + AppInfo.VersionString + "(" + AppInfo.BuildString + ")",
        Modified = DateTime.Now,
        Producer = "Braritra",
        Subject = "Photobook",
        Title = "Photobook",
        RasterDpi = 200,
        EncodingQuality = 99
    };

    /// <summary>
    /// Writes each page to its own PDF sized to the template, then merges them in book order into
    /// Pages.pdf when the target is Pages, or into Preview.pdf for the other targets. Progress is
    /// reported once per page, starting after progressStartNr. Returns the merged file path, the
    /// first failing page's result, or success with the message "Canceled".
    /// </summary>
    private async Task<Tuple<bool, string>> GeneratePdfPagesSkia(PhotoBookV2 photoBook,
        IProgress<int> progress,
        int progressStartNr,
        ExportPdfTarget exportPdfTarget,
        BookTemplateTypeMetaData bTMeta)
    {
        _cancelRendering = false;
        var metadata = PdfMetaData();

        var resultSavePath = Path.Combine(BramezoGlobals.PrivMediaFolder(),
            exportPdfTarget == ExportPdfTarget.Pages ? "Pages.pdf" : "Preview.pdf");
        List<string> paths = [];
        Tuple<bool, string> result = new(true, "");
        var fileHelper = new LocalFilesHelper();

        // Page order in photoBook.Pages decides the order of the temporary files, and so the page
        // order of the merged PDF.
        foreach (var bookPage in photoBook.Pages)
        {
            // Release pdf file so we can delete or overwrite
            GC.WaitForPendingFinalizers();
            // Two rounds of finalization and collection before each page. The comment above gives
            // the reason: the previous page's PDF must be released so its file can be deleted or
            // overwritten.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            if (_cancelRendering)
            {
                // The flag is cleared before returning, so the next export starts fresh. The
                // result uses true with "Canceled" rather than false, so callers must check the
                // message to tell a cancel apart from a finished export.
                _cancelRendering = false;
                return new Tuple<bool, string>(true, "Canceled");
            }

            progressStartNr++;
            // The 200 ms pause runs before every page, so a 40-page book spends about 8 seconds
            // waiting on top of rendering. Between pages it gives the UI a chance to show the
            // progress value.
            await Task.Delay(200);
            progress.Report(progressStartNr);

            logService.ConsoleWriteLineDebug($"Print page {bookPage.PageNumber}");
            // Temporary file names come from the page number, so two pages with the same number
            // would write to the same file.
            var path = Path.Combine(BramezoGlobals.PrivMediaFolder(), $"Pages{bookPage.PageNumber}.pdf");
            SKDocument documentSkia;
            SKCanvas pdfCanvas;

            // PageTemplateType.NameTag30X13 and any other type without a case produce no temporary
            // file and add nothing to the merged PDF.
            switch (bookPage.PageTemplateType)
            {
                // Covers appear in the merged file only for the two CoversAndPages targets. For
                // the Pages target they are skipped, and result keeps its previous value.
                case PageTemplateType.CoverFront:
                    // if no validation or validation then print if yes
                    if (exportPdfTarget == ExportPdfTarget.CoversAndPagesNoValidation ||
                        exportPdfTarget == ExportPdfTarget.CoversAndPagesPrintValidation)
                    {
                        documentSkia = SKDocument.CreatePdf(path, metadata);
                        paths.Add(path);
                        using (pdfCanvas = documentSkia.BeginPage(bTMeta.CoverW, bTMeta.CoverH))
                        {
                            // Validation is on for every target except CoversAndPagesNoValidation,
                            // so the Pages and CoversAndPagesPrintValidation targets both check
                            // text fit and image aspect. Scale 1.0 means drawing happens directly
                            // in PDF points.
                            result = await GenerateCoverFrontSkia(0, 0, bookPage, pdfCanvas, 1.0, null, exportPdfTarget != ExportPdfTarget.CoversAndPagesNoValidation, bTMeta);
                            // EndPage, Close and Dispose run inside the canvas using block, so the
                            // page is finished and the file is written before the canvas is
                            // disposed.
                            documentSkia.EndPage();
                            documentSkia.Close();
                            documentSkia.Dispose();
                        }
                    }
                    break;
                case PageTemplateType.CoverBack:
                    // if no validation or validation then print if yes
                    if (exportPdfTarget == ExportPdfTarget.CoversAndPagesNoValidation ||
                        exportPdfTarget == ExportPdfTarget.CoversAndPagesPrintValidation)
                    {
                        documentSkia = SKDocument.CreatePdf(path, metadata);
                        paths.Add(path);
                        using (pdfCanvas = documentSkia.BeginPage(bTMeta.CoverW, bTMeta.CoverH))
                        {
                            result = await GenerateCoverBackSkia(0, 0, bookPage, pdfCanvas, 1.0, null, exportPdfTarget != ExportPdfTarget.CoversAndPagesNoValidation, bTMeta);
                            documentSkia.EndPage();
                            documentSkia.Close();
                            documentSkia.Dispose();
                        }
                    }
                    break;
                case PageTemplateType.WelcomeStandard:
                    documentSkia = SKDocument.CreatePdf(path, metadata);
                    using (pdfCanvas = documentSkia.BeginPage(bTMeta.PageW, bTMeta.PageH))
                    {
                        // The path is recorded before drawing, so even a page that fails
                        // validation leaves its file in the list. However, the early return below
                        // skips the merge step.
                        paths.Add(path);
                        result = GenerateWelcomeStandardSkia(bookPage, pdfCanvas, 1.0, exportPdfTarget != ExportPdfTarget.CoversAndPagesNoValidation, bTMeta);
                        documentSkia.EndPage();
                        documentSkia.Close();
                        documentSkia.Dispose();
                    }
                    break;
                case PageTemplateType.EmojiStandard:
                    documentSkia = SKDocument.CreatePdf(path, metadata);
                    using (pdfCanvas = documentSkia.BeginPage(bTMeta.PageW, bTMeta.PageH))
                    {
                        paths.Add(path);
                        result = GenerateEmojiStandardSkia(bookPage, pdfCanvas, 1.0, exportPdfTarget != ExportPdfTarget.CoversAndPagesNoValidation, bTMeta);
                        documentSkia.EndPage();
                        documentSkia.Close();
                        documentSkia.Dispose();
                    }
                    break;
                case PageTemplateType.MyInfoStandard:
                    documentSkia = SKDocument.CreatePdf(path, metadata);
                    using (pdfCanvas = documentSkia.BeginPage(bTMeta.PageW, bTMeta.PageH))
                    {
                        paths.Add(path);
                        result = await GenerateMyInfoStandardSkia(bookPage, pdfCanvas, 1.0, null, exportPdfTarget != ExportPdfTarget.CoversAndPagesNoValidation, bTMeta);
                        documentSkia.EndPage();
                        documentSkia.Close();
                        documentSkia.Dispose();
                    }
                    break;
                case PageTemplateType.StandardPhoto:
                    documentSkia = SKDocument.CreatePdf(path, metadata);
                    using (pdfCanvas = documentSkia.BeginPage(bTMeta.PageW, bTMeta.PageH))
                    {
                        paths.Add(path);
                        result = await GenerateStandardPhotoSkia(bookPage, pdfCanvas, 1.0, null, exportPdfTarget != ExportPdfTarget.CoversAndPagesNoValidation, bTMeta);
                        documentSkia.EndPage();
                        documentSkia.Close();
                        documentSkia.Dispose();
                    }
                    break;
            }
            // The first failing page stops the whole export and its message goes back to the
            // caller. Files already written for earlier pages stay in the private media folder.
            if (!result.Item1)
            {
                return result;
            }
        }

        // Only the Pages target gets three extra blank pages at the end of the book. Only the
        // third of them carries the photobook id, drawn by GenerateEmptyPageBarcode.
        if (exportPdfTarget == ExportPdfTarget.Pages)
        {
            var path = Path.Combine(BramezoGlobals.PrivMediaFolder(), "Pages_blanc.pdf");
            paths.Add(path);

            using (var documentSkia = SKDocument.CreatePdf(path, metadata))
            {
                for (var i = 0; i < 3; i++)
                {
                    using (var pdfCanvas = documentSkia.BeginPage(bTMeta.PageW, bTMeta.PageH))
                    {
                        if (i == 2)
                        {
                            // PageH is passed as the size argument, so the id is centred
                            // horizontally at PageH/2 and its baseline sits 20 units above PageH.
                            GenerateEmptyPageBarcode(photoBook.PhotoBookId, pdfCanvas, bTMeta.PageH, 1.0);
                        }
                        documentSkia.EndPage();
                    }
                }
                documentSkia.Close();
            }
        }

        // PdfSharp merge. Each temporary file is opened in Import mode, which lets its pages be
        // copied into the new document. Every page of each file is appended in order.
        using (var document = new PdfDocument())
        {
            foreach (var path in paths)
            {
                using (var inputDocument = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                {
                    for (var index = 0; index < inputDocument.PageCount; index++)
                    {
                        document.AddPage(inputDocument.Pages[index]);
                    }
                }
                // Each temporary file is deleted right after its pages are copied. Later, the GC
                // calls in the page loop release any remaining handles on the files.
                fileHelper.DeleteFile(path);
            }
            document.Save(resultSavePath);
        }

        var message = resultSavePath;
        return new Tuple<bool, string>(true, message);
    }

    /// <summary>
    /// Builds one PDF page holding the back cover on the left and the front cover on the right,
    /// with the spine between them, on a white background. Progress is reported twice, once for
    /// each cover. Returns the file path, or the first cover's failure. Validation is always on,
    /// because targetIsPdf is passed as true.
    /// </summary>
    private async Task<Tuple<bool, string>> GeneratePdfCoverSkia(PhotoBookV2 photoBook,
        BookTemplateTypeMetaData bTMeta,
        IProgress<int> progress,
        int progressStartNr = 0)
    {
        var metadata = PdfMetaData();
        // GeneratePdf always creates bTMeta with PrintSize.Standard, so that path always writes
        // Covers.pdf.
        var fileName = bTMeta.PrintSize == PrintSize.Standard ? "Covers.pdf" : "CoversLarge.pdf";
        var path = Path.Combine(BramezoGlobals.PrivMediaFolder(), fileName);

        using (var documentSkia = SKDocument.CreatePdf(path, metadata))
        {
            using (var pdfCanvas = documentSkia.BeginPage(bTMeta.CoverFrontAndBackW, bTMeta.CoverFrontAndBackH))
            {
                pdfCanvas.DrawRect(0, 0, bTMeta.CoverFrontAndBackW, bTMeta.CoverFrontAndBackH, SkiaSharpHelper.SkPaintFill(ColorThemeType.White));

                // Only the first page of each cover type is used, and both covers are looked up
                // before either one is drawn.
                var frontCoverPage = photoBook.Pages.FirstOrDefault(x => x.PageTemplateType == PageTemplateType.CoverFront);

                progressStartNr++;
                await Task.Delay(200);
                progress.Report(progressStartNr);
                logService.ConsoleWriteLineDebug("Print Front Cover");

                var backCoverPage = photoBook.Pages.FirstOrDefault(x => x.PageTemplateType == PageTemplateType.CoverBack);

                progressStartNr++;
                await Task.Delay(200);
                progress.Report(progressStartNr);
                logService.ConsoleWriteLineDebug("Print Back Cover");

                // If either cover is missing the method returns at once. The Skia document is then
                // disposed by the using blocks without EndPage or Close being called.
                if (frontCoverPage == null || backCoverPage == null)
                {
                    return new Tuple<bool, string>(false, "The photo book cover could not be rendered");
                }

                // The back cover starts at the cut margin on both axes, so the bleed area outside
                // the cut line stays white.
                var result = await GenerateCoverBackSkia(bTMeta.PrintPageCutMarginCover, bTMeta.PrintPageCutMarginCover, backCoverPage, pdfCanvas, 1.0, null, true, bTMeta);
                if (!result.Item1)
                {
                    return result;
                }

                // The front cover starts after the cut margin, the back cover width and the spine
                // width. For example, margin 10, CoverW 500 and spine 12 give x = 522. For Billes
                // products the position is instead the fixed value 632.
                var frontPosX = bTMeta.PrintPageCutMarginCover + bTMeta.CoverW + bTMeta.PrintSpine;
                if (bTMeta.Billes)
                {
                    frontPosX = 632;
                }

                result = await GenerateCoverFrontSkia(frontPosX, bTMeta.PrintPageCutMarginCover, frontCoverPage, pdfCanvas, 1.0, null, true, bTMeta);
                if (!result.Item1)
                {
                    return result;
                }

                // Cut guides are drawn last, so they lie on top of both cover images.
                if (bTMeta.ShowCutMargin)
                {
                    var cutLineCovers = GetCutLineCovers(bTMeta, 1.0);
                    pdfCanvas.DrawPath(cutLineCovers.Item2, cutLineCovers.Item1);
                    pdfCanvas.DrawPath(cutLineCovers.Item3, cutLineCovers.Item1);
                }

                documentSkia.EndPage();
            }

            documentSkia.Close();
            return new Tuple<bool, string>(true, path);
        }
    }

    /// <summary>
    /// Text-only welcome page. The background is filled with the theme colour. The title is centred
    /// with its baseline at 81, and the body text is wrapped to PageW − 200 and drawn centred,
    /// starting 40 units below the title with 14 units between lines. Everything is drawn before
    /// the fit checks, so a failing page is still fully painted.
    /// </summary>
    private Tuple<bool, string> GenerateWelcomeStandardSkia(PhotoBookPageV2 bookPage, SKCanvas pdfCanvas, double scale, bool targetIsPdf, BookTemplateTypeMetaData bTMeta)
    {
        int topMargin = 81;
        int marginAfterLine = 14;

        pdfCanvas.Clear();
        pdfCanvas.DrawColor(bookPage.ColorThemeType.ColorThemeTypeToSkColor(), SKBlendMode.Src);

        var fontAndPaintTitle = bookPage.ColorThemeType.FontAndPaintTitleStyle(scale);
        var ty = SkiaSharpHelper.DrawText(pdfCanvas, bookPage.Title, (float)(bTMeta.PageW / 2.0 * scale), (float)(topMargin * scale), fontAndPaintTitle.Item1, fontAndPaintTitle.Item2, SKTextAlign.Center);
        topMargin += 40;

        // PageW − 200 is converted to an int before scaling, then truncated again after scaling.
        // Text width in screen previews therefore differs slightly from the PDF version.
        var maxWidth = (int)(Convert.ToInt32(bTMeta.PageW - 200) * scale);

        var fontAndPaintMicro = bookPage.ColorThemeType.FontAndPaintTextMicroStyle(scale);
        var textLines = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Text, maxWidth, fontAndPaintMicro.Item1, fontAndPaintMicro.Item2);
        int size = 0;
        foreach (var line in textLines)
        {
            SkiaSharpHelper.DrawText(pdfCanvas, line, (float)(bTMeta.PageW / 2.0 * scale), (float)((topMargin + (marginAfterLine * size)) * scale), fontAndPaintMicro.Item1, fontAndPaintMicro.Item2, SKTextAlign.Center);
            size++;
        }

        // The title check compares the value DrawText returns with CoverW − 100, not PageW − 100.
        if (ty > (bTMeta.CoverW - 100) * scale)
        {
            return new Tuple<bool, string>(false, string.Format(AppResources.The_Total_Text_Area_Is_Too_Large_On_Page_And_More, bookPage.PageNumber.ToString()));
        }
        else if ((topMargin + (marginAfterLine * size)) * scale > bTMeta.PageH * scale)
        {
            return new Tuple<bool, string>(false, string.Format(AppResources.The_Total_Text_Area_Is_Too_Large_On_Page_And_More, bookPage.PageNumber.ToString()));
        }

        if (bTMeta.ShowCutMargin)
        {
            var cutLine = GetCutLine(bookPage, bTMeta, scale);
            pdfCanvas.DrawPath(cutLine.Item2, cutLine.Item1);
        }

        return new Tuple<bool, string>(true, "");
    }

    /// <summary>
    /// Emoji page. When RefreshType is All, it fills white and stretches the embedded emoji artwork
    /// into a rectangle from (6, 6) to (PageW − 12, PageH − 12). That leaves 6 units at the top and
    /// left and 12 units at the right and bottom. With any other RefreshType only the cut line is
    /// drawn.
    /// </summary>
    private Tuple<bool, string> GenerateEmojiStandardSkia(PhotoBookPageV2 bookPage, SKCanvas pdfCanvas, double scale, bool targetIsPdf, BookTemplateTypeMetaData bTMeta)
    {
        if (bookPage.RefreshType == RefreshCanvasContentType.All)
        {
            pdfCanvas.DrawColor(ColorThemeType.White.ColorThemeTypeToSkColor(), SKBlendMode.Src);
            var stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream($"GarriTix.Resources.EmbeddedImages.photopage_emojstandard.png");
            if (stream == null)
            {
                // If the resource stream is missing the page fails. In the PDF loop this stops the
                // export, but GeneratePage ignores the result.
                return new Tuple<bool, string>(false, "Image is missing on page " + bookPage.PageNumber.ToString());
            }
            var outputBitmapTemp = SKBitmap.Decode(stream);
            pdfCanvas.DrawBitmap(outputBitmapTemp, new SKRect((float)(6 * scale), (float)(6 * scale), (float)((bTMeta.PageW - 12) * scale), (float)((bTMeta.PageH - 12) * scale)));
        }

        if (bTMeta.ShowCutMargin)
        {
            var cutLine = GetCutLine(bookPage, bTMeta, scale);
            pdfCanvas.DrawPath(cutLine.Item2, cutLine.Item1);
        }

        return new Tuple<bool, string>(true, "");
    }

    /// <summary>
    /// Baby info page: a square rounded-corner photo centred near the top, followed by six centred
    /// text lines (title, birth time, text, "The" plus preamble, weight, height). Every line's
    /// DrawText result must stay within PageW − 100, and the photo's aspect must pass
    /// ValidateAspectImageRate.
    /// </summary>
    private async Task<Tuple<bool, string>> GenerateMyInfoStandardSkia(PhotoBookPageV2 bookPage, SKCanvas pdfCanvas, double scale, SKBitmap imageNotSaved, bool targetIsPdf, BookTemplateTypeMetaData bTMeta)
    {
        var pageSize = bTMeta.PageW / 2;
        var topMargin = 100;
        var marginAfterText = 10;
        var marginAfterLine = 30;
        var imagesize = GetPrintProductImageData(bookPage.ImageFormatType, bookPage.PageTemplateType, bTMeta);
        var leftdate = 270;
        var leftbirth = 130;
        var leftname = 177;

        // RefreshType is forced to All before the checks below, so the background, image and text
        // stages always run for this template. This overwrites the value the caller set on the
        // page.
        bookPage.RefreshType = RefreshCanvasContentType.All;

        if (bookPage.RefreshType == RefreshCanvasContentType.All)
        {
            pdfCanvas.Clear();
            pdfCanvas.DrawColor(bookPage.ColorThemeType.ColorThemeTypeToSkColor(), SKBlendMode.Src);
        }

        if (bookPage.RefreshType >= RefreshCanvasContentType.Image)
        {
            // Horizontal margin that centres the image. The image rectangle uses PrintWidth for
            // both its width and its height, so the image is always drawn as a square.
            float marginImage = (bTMeta.PageW - imagesize.PrintWidth) / 2;
            // A corner radius of 6 means GetImageStream always rounds the corners. That also skips
            // its early return for images that were only resized.
            var stream = await GetImageStream(imageNotSaved, bookPage, BramezoGlobals.PrivMediaFolder(), targetIsPdf, bTMeta, false, 6);
            try
            {
                if (stream == null)
                {
                    // A null stream means no cached photo. In PDF mode that also covers the
                    // missing placeholder, so the page fails with a load error.
                    return new Tuple<bool, string>(false, string.Format(AppResources.An_Error_Occurred_While_Trying_To_Load_The_Image_For_Page_And_more, bookPage.PageNumber.ToString()));
                }

                using (var outputBitmapTemp = SKBitmap.Decode(stream))
                {
                    pdfCanvas.DrawBitmap(outputBitmapTemp, new SKRect((float)(marginImage * scale), (float)(topMargin * scale), (float)((imagesize.PrintWidth + marginImage) * scale), (float)((imagesize.PrintWidth + topMargin) * scale)));
                }
            }
            finally
            {
                if (stream != null)
                {
                    await stream.DisposeAsync();
                }
            }
        }

        List<string> textLines = new();
        if (bookPage.RefreshType >= RefreshCanvasContentType.Text)
        {
            // The first text baseline sits five text margins (50 units) below the image. The later
            // lines each add marginAfterText + marginAfterLine = 40. For example, with the image
            // top at 100 and a PrintHeight of h, the baselines fall at 150 + h, 190 + h, and so on
            // up to 350 + h for the sixth line.
            topMargin = topMargin + (int)imagesize.PrintHeight + (marginAfterText * 5);

            var fontAndPaintTitleStyle = bookPage.ColorThemeType.FontAndPaintFontBabyLarge(scale);
            var yt = SkiaSharpHelper.DrawText(pdfCanvas, !string.IsNullOrEmpty(bookPage.Title) ? bookPage.Title : "",
                                                         (float)(bTMeta.PageW / 2.0 * scale), (float)(topMargin * scale), fontAndPaintTitleStyle.Item1,
                                                         fontAndPaintTitleStyle.Item2, SKTextAlign.Center, true);

            topMargin = topMargin + marginAfterText;
            topMargin += marginAfterLine;
            string birthdatetext = (AppResources.I_Was_Born) + (" ") + bookPage.EventTime;
            var fontAndPaintMicroStyle = bookPage.ColorThemeType.FontAndPaintFontBabyXMedium(scale);
            var yb = SkiaSharpHelper.DrawText(pdfCanvas, birthdatetext, (float)(bTMeta.PageW / 2.0 * scale), (float)(topMargin * scale), fontAndPaintMicroStyle.Item1
                                , fontAndPaintMicroStyle.Item2, SKTextAlign.Center);

            topMargin = topMargin + marginAfterText;
            topMargin += marginAfterLine;
            var yn = SkiaSharpHelper.DrawText(pdfCanvas, !string.IsNullOrEmpty(bookPage.Text) ? bookPage.Text : "", (float)(bTMeta.PageW / 2.0 * scale), (float)(topMargin * scale), fontAndPaintMicroStyle.Item1
                ,fontAndPaintMicroStyle.Item2,SKTextAlign.Center, true);

            topMargin = topMargin + marginAfterText;
            topMargin += marginAfterLine;
            string nametext = AppResources.The + (" ") + bookPage.Preamble;
            var yName = SkiaSharpHelper.DrawText(pdfCanvas, !string.IsNullOrEmpty(nametext) ? nametext : "", (float)(bTMeta.PageW / 2.0 * scale), (float)(topMargin * scale),
                fontAndPaintMicroStyle.Item1
                , fontAndPaintMicroStyle.Item2, SKTextAlign.Center, true);

            topMargin = topMargin + marginAfterText;
            topMargin += marginAfterLine;
            String weighttext = AppResources.I_Weighed + (" ") + bookPage.ExtraField1 + (" ") + AppResources.Gram.ToLower();
            var yw = SkiaSharpHelper.DrawText(pdfCanvas, weighttext, (float)(bTMeta.PageW / 2.0 * scale), (float)(topMargin * scale),
                fontAndPaintMicroStyle.Item1
                , fontAndPaintMicroStyle.Item2,
                SKTextAlign.Center, true);

            topMargin = topMargin + marginAfterText;
            topMargin += marginAfterLine;
            String heighttext = AppResources.And_Was.ToLower() + (" ") + bookPage.ExtraField2 + (" ") + AppResources.Cm_Long.ToLower();
            var yh = SkiaSharpHelper.DrawText(pdfCanvas, heighttext, (float)(bTMeta.PageW / 2.0 * scale), (float)(topMargin * scale),
                fontAndPaintMicroStyle.Item1
                , fontAndPaintMicroStyle.Item2,
                SKTextAlign.Center, true);

            // Each of the six lines is checked on its own, and any single line wider than PageW −
            // 100 fails the whole page. Line count and total height are not checked.
            if (yb > (bTMeta.PageW - 100) * scale || yt > (bTMeta.PageW - 100) * scale || yn > (bTMeta.PageW - 100) * scale || yName > (bTMeta.PageW - 100) * scale ||
                yw > (bTMeta.PageW - 100) * scale || yh > (bTMeta.PageW - 100) * scale)
            {
                return new Tuple<bool, string>(false, string.Format(AppResources.The_Total_Text_Area_Is_Too_Large_On_Page_And_More, bookPage.PageNumber.ToString()));
            }
        }

        if (bTMeta.ShowCutMargin)
        {
            var cutLine = GetCutLine(bookPage, bTMeta, scale);
            pdfCanvas.DrawPath(cutLine.Item2, cutLine.Item1);
        }

        if (!ValidateAspectImageRate(bookPage, bTMeta))
        {
            return new Tuple<bool, string>(false, AppResources.The_Selection_Of_The_Sub_Surface_Of_The_Image_And_More + " Sida " + bookPage.PageNumber.ToString());
        }
        else
        {
            return new Tuple<bool, string>(true, "");
        }
    }
    /// <summary>
    /// Standard photo page for four image formats. Landscape and Square put the image at the top
    /// with text flowing downward beneath it. Portrait puts the image in a full-height column with
    /// text stacked upward from the bottom in the other column. Fullscreen puts text upward from
    /// the bottom over a translucent band. The layout is computed first, then drawn in order:
    /// image, text background, text lines, fit check, cut line, aspect check.
    /// </summary>
    private async Task<Tuple<bool, string>> GenerateStandardPhotoSkia(PhotoBookPageV2 bookPage, SKCanvas pdfCanvas, double scale, SKBitmap imageNotSaved, bool targetIsPdf, BookTemplateTypeMetaData bTMeta)
    {
        if (bookPage.RefreshType == RefreshCanvasContentType.All)
        {
            pdfCanvas.DrawColor(bookPage.ColorThemeType.ColorThemeTypeToSkColor(), SKBlendMode.Src);
        }

        var imageX = 0;
        var imageY = 0;
        var imageH = 0;
        var imageW = 0;

        var textOffsetX = 0;
        var textMargin = 0;
        int maxWidth;

        List<string> listPreamble = new();
        List<string> listTitle = new();
        List<string> listText = new();

        // These unscaled fonts are used only for their metrics, which give the line heights. The
        // text is drawn later with fonts created at the requested scale.
        SKFont preambleTemp = bookPage.ColorThemeType.FontAndPaintPreambleStyle().Item1;
        SKFont titleTemp = bookPage.ColorThemeType.FontAndPaintTitleStyle().Item1;
        SKFont textTemp = bookPage.ColorThemeType.FontAndPaintTextStyle().Item1;

        // Skia's Metrics.Top is negative (above the baseline), so its absolute value is the
        // ascent. Ascent plus Bottom is the line pitch used for every block. Body text gets 3
        // extra units of ascent, which spreads its lines a little further apart.
        var preambleHft = Math.Abs(preambleTemp.Metrics.Top);
        var preambleHfb = preambleTemp.Metrics.Bottom;
        var titleHft = Math.Abs(titleTemp.Metrics.Top);
        var titleHfb = titleTemp.Metrics.Bottom;
        var textHft = Math.Abs(textTemp.Metrics.Top) + 3;
        var textHfb = textTemp.Metrics.Bottom;

        var preambleTotHeight = 0.0f;
        var titleTotHeight = 0.0f;
        var textTotHeight = 0.0f;

        var preambleX = 0.0f;
        var preambleY = 0.0f;
        // A zero height marks an empty block, and the layout code below then skips that block
        // entirely.
        var preambleHeight = string.IsNullOrEmpty(bookPage.Preamble) ? 0 : preambleHft + preambleHfb;

        var titleX = 0.0f;
        var titleY = 0.0f;
        var titleHeight = string.IsNullOrEmpty(bookPage.Title) ? 0 : titleHft + titleHfb;

        var textX = 0.0f;
        var textY = 0.0f;
        var textHeight = string.IsNullOrEmpty(bookPage.Text) ? 0 : textHft + textHfb;

        var imagesize = GetPrintProductImageData(bookPage.ImageFormatType, bookPage.PageTemplateType, bTMeta);
        imageW += imagesize.PrintWidth;
        imageH += imagesize.PrintHeight;

        var textAreaTot = 0.0f;
        float currentY;

        switch (bookPage.ImageFormatType)
        {
            case ImageFormatType.Landscape:
            case ImageFormatType.Square:
                {
                    if (bookPage.ImageFormatType == ImageFormatType.Square)
                    {
                        // Square images are inset 79 units from the left and 31 from the top. The
                        // text gets 79-unit margins on both sides, so maxWidth = PageW − 158.
                        imageX += 79;
                        imageY += 31;
                        textOffsetX += 79;
                        textMargin += 79;
                    }
                    else if (bookPage.ImageFormatType == ImageFormatType.Landscape)
                    {
                        // Landscape images span the full page width from x = 0 at y = 31. The text
                        // has 55-unit margins, so maxWidth = PageW − 110.
                        textOffsetX += 55;
                        textMargin += 55;
                        imageY += 31;
                    }

                    maxWidth = Convert.ToInt32(bTMeta.PageW) - (textOffsetX + textMargin);
                    var fontAndPaintMicroStyle = bookPage.ColorThemeType.FontAndPaintTextStyle();
                    listText = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Text, maxWidth, fontAndPaintMicroStyle.Item1, fontAndPaintMicroStyle.Item2);

                    var fontAndPaintTitleStyle = bookPage.ColorThemeType.FontAndPaintTitleStyle();
                    listTitle = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Title, maxWidth, fontAndPaintTitleStyle.Item1, fontAndPaintTitleStyle.Item2);

                    var fontAndPaintPreambleStyle = bookPage.ColorThemeType.FontAndPaintPreambleStyle();
                    listPreamble = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Preamble, maxWidth, fontAndPaintPreambleStyle.Item1, fontAndPaintPreambleStyle.Item2);

                    // Text starts TextMarginFirst below the image bottom. Each block's Y value is
                    // the baseline of its first line (top plus ascent). Each block then moves
                    // currentY down by (line pitch × line count) + TextMargin.
                    currentY = imageY + imageH + bTMeta.TextMarginFirst;
                    preambleX = textOffsetX;
                    titleX = textOffsetX;
                    textX = textOffsetX;
                    if (preambleHeight > 0)
                    {
                        preambleY = currentY + preambleHft;
                        preambleTotHeight = ((float)(preambleHfb + preambleHft) * listPreamble.Count()) + bTMeta.TextMargin;
                        currentY += preambleTotHeight;
                    }
                    if (titleHeight > 0)
                    {
                        titleY = currentY + titleHft;
                        titleTotHeight = ((float)(titleHfb + titleHft) * listTitle.Count()) + bTMeta.TextMargin;
                        currentY += titleTotHeight;
                    }
                    if (textHeight > 0)
                    {
                        textY = currentY + textHft;
                        textTotHeight = ((float)(textHfb + textHft) * listText.Count()) + bTMeta.TextMargin;
                    }

                    // The space left for text is everything between the image bottom plus
                    // TextMarginFirst and the page bottom, minus TextMarginBottom and the cut
                    // margin.
                    textAreaTot = bTMeta.PageH - (imageY + imageH + bTMeta.TextMarginFirst + bTMeta.TextMarginBottom + bTMeta.PrintPageCutMargin);
                }
                break;
            case ImageFormatType.Portrait:
            case ImageFormatType.Fullscreen:
                {
                    if (bookPage.ImageFormatType == ImageFormatType.Fullscreen)
                    {
                        textMargin += 26;
                        textOffsetX += 26;
                        maxWidth = Convert.ToInt32(bTMeta.PageW) - (textOffsetX + textMargin);
                    }
                    else
                    {
                        // Left and right margins swap with the page side: 16 units toward the
                        // image and 26 units toward the outer edge. For Portrait, maxWidth also
                        // subtracts the image column width.
                        if (bookPage.PageIsLeftAlignedInBook)
                        {
                            textMargin += 26;
                            textOffsetX += 16;
                        }
                        else
                        {
                            textMargin += 16;
                            textOffsetX += 26;
                        }
                        maxWidth = Convert.ToInt32(bTMeta.PageW) - (imageW + textOffsetX + textMargin);
                    }

                    var fontAndPaintPreambleStyle = bookPage.ColorThemeType.FontAndPaintPreambleStyle();
                    listPreamble = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Preamble, maxWidth, fontAndPaintPreambleStyle.Item1, fontAndPaintPreambleStyle.Item2);

                    var fontAndPaintTitleStyle = bookPage.ColorThemeType.FontAndPaintTitleStyle();
                    listTitle = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Title, maxWidth, fontAndPaintTitleStyle.Item1, fontAndPaintTitleStyle.Item2);

                    var fontAndPaintMicroStyle = bookPage.ColorThemeType.FontAndPaintTextStyle();
                    listText = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Text, maxWidth, fontAndPaintMicroStyle.Item1, fontAndPaintMicroStyle.Item2);

                    if (bookPage.ImageFormatType == ImageFormatType.Fullscreen)
                    {
                        textX = textOffsetX;
                    }
                    else if (bookPage.PageIsLeftAlignedInBook)
                    {
                        textX = imageW + textOffsetX;
                    }
                    else
                    {
                        // Right align image
                        imageX = (int)(bTMeta.PageW - imageW);
                        textX = textOffsetX;
                    }
                    titleX = textX;
                    preambleX = titleX;

                    // Bottom-anchored layout. currentY starts at the lowest allowed text position,
                    // and the blocks are placed from the bottom up in the order body text, title,
                    // preamble, so the preamble ends up at the top.
                    currentY = Convert.ToInt32(bTMeta.PageH) - (bTMeta.TextMargin + bTMeta.PrintPageCutMargin);
                    if (textHeight > 0)
                    {
                        // The first body line's baseline is placed so that the last line's descent
                        // ends at currentY. For example, with a pitch of 20, Bottom 5 and 3 lines,
                        // textY = currentY − (60 − 5) = currentY − 55. The next block then ends
                        // one ascent plus TextMargin above that baseline.
                        textY = currentY - (((textHfb + textHft) * listText.Count()) - textHfb);
                        textTotHeight = ((float)(textHfb + textHft) * listText.Count()) + bTMeta.TextMargin;
                        currentY = textY - (textHft + bTMeta.TextMargin);
                    }

                    if (titleHeight > 0)
                    {
                        // For the title and the preamble the correction subtracts the ascent
                        // rather than the descent, as the body text does. This puts their final
                        // lines at a slightly different height relative to currentY.
                        titleY = currentY - (((titleHfb + titleHft) * listTitle.Count()) - titleHft);
                        titleTotHeight = ((float)(titleHfb + titleHft) * listTitle.Count()) + bTMeta.TextMargin;
                        currentY = titleY - (titleHft + bTMeta.TextMargin);
                    }

                    if (preambleHeight > 0)
                    {
                        preambleY = currentY - (((preambleHfb + preambleHft) * listPreamble.Count()) - preambleHft);
                        preambleTotHeight = ((float)(preambleHfb + preambleHft) * listPreamble.Count()) + bTMeta.TextMargin;
                        currentY = preambleY - (preambleHft + bTMeta.TextMargin);
                    }

                    textAreaTot = (float)(bTMeta.PageH - (bTMeta.TextMargin + bTMeta.TextMarginBottom + bTMeta.PrintPageCutMargin));
                }
                break;
        }

        // Fullscreen always redraws the photo, even on a text-only refresh. The translucent text
        // band is drawn on top of the photo, so redrawing only the text would stack another band
        // on the previous one.
        if (bookPage.RefreshType >= RefreshCanvasContentType.Image || bookPage.ImageFormatType == ImageFormatType.Fullscreen)
        {
            var stream = await GetImageStream(imageNotSaved, bookPage, BramezoGlobals.PrivMediaFolder(), targetIsPdf, bTMeta);
            try
            {
                if (stream == null)
                {
                    return new Tuple<bool, string>(false, string.Format(AppResources.An_Error_Occurred_While_Trying_To_Load_The_Image_For_Page_And_more, bookPage.PageNumber.ToString()));
                }

                using (var outputBitmapTemp = SKBitmap.Decode(stream))
                {
                    pdfCanvas.DrawBitmap(outputBitmapTemp, new SKRect(
                        (float)(imageX * scale),
                         (float)(imageY * scale),
                          (float)((imageX + imageW) * scale),
                           (float)((imageY + imageH) * scale)));
                }
            }
            finally
            {
                if (stream != null)
                {
                    await stream.DisposeAsync();
                }
            }
        }

        if (bookPage.RefreshType >= RefreshCanvasContentType.Text)
        {
            var leftText = 0.0f;
            var topText = 0.0f;
            var rightText = 0.0f;

            // Every format except Portrait clears a band from the image bottom to the page bottom
            // in the theme colour. SKRect.Create takes a width and a height, which is why PageW
            // and PageH − topText are passed in. Portrait clears the text column, which starts at
            // imageW on left-aligned pages and at 0 otherwise.
            if (bookPage.ImageFormatType != ImageFormatType.Portrait)
            {
                topText = (int)imageY + imageH;
                leftText = 0;
                rightText = bTMeta.PageW;
                var bottomText = bTMeta.PageH - topText;
                var rectTemp = SKRect.Create((float)(leftText * scale), (float)(topText * scale), (float)(rightText * scale), (float)(bottomText * scale));
                pdfCanvas.DrawRect(rectTemp, SkiaSharpHelper.SkPaintFill(bookPage.ColorThemeType));
            }
            else
            {
                if (bookPage.PageIsLeftAlignedInBook)
                {
                    leftText = imageW;
                }
                rightText = bTMeta.PageW - imageW;
                var bottomText = bTMeta.PageH;
                var rect = SKRect.Create((float)(leftText * scale), (float)(topText * scale), (float)(rightText * scale), (float)(bottomText * scale));
                pdfCanvas.DrawRect(rect, SkiaSharpHelper.SkPaintFill(bookPage.ColorThemeType));
            }

            if (bookPage.ImageFormatType == ImageFormatType.Fullscreen)
            {
                // The band is drawn only when there is text. Its colour follows the theme and it
                // is drawn at alpha 178 of 255, about 70% opaque, so the photo shows faintly
                // through it.
                if (listPreamble.Count > 0 || listTitle.Count > 0 || listText.Count > 0)
                {
                    SKPaint rectFillPaint = SkiaSharpHelper.SkPaintFill(ColorThemeType.White);
                    switch (bookPage.ColorThemeType)
                    {
                        case ColorThemeType.White:
                            rectFillPaint = SkiaSharpHelper.SkPaintFill(ColorThemeType.White);
                            break;
                        case ColorThemeType.Bege:
                            rectFillPaint = SkiaSharpHelper.SkPaintFill(ColorThemeType.Bege);
                            break;
                        case ColorThemeType.Purple:
                            rectFillPaint = SkiaSharpHelper.SkPaintFill(ColorThemeType.Purple);
                            break;
                        case ColorThemeType.Black:
                            rectFillPaint = SkiaSharpHelper.SkPaintFill(ColorThemeType.Black);
                            break;
                    }
                    SKPaint fillPaint = rectFillPaint;
                    // fillPaint and rectFillPaint are the same object, so setting the alpha here
                    // changes the paint used for the band.
                    fillPaint.Color = fillPaint.Color.WithAlpha(178);

                    // The band's top is one line pitch above the topmost block that has text: the
                    // preamble if present, otherwise the title, otherwise the body text. It
                    // reaches TextMargin higher than that and extends to the page bottom.
                    float yz = textY - (textHfb + textHft);
                    if (titleY > 0)
                    {
                        yz = titleY - (titleHfb + titleHft);
                    }
                    if (preambleY > 0)
                    {
                        yz = preambleY - (preambleHfb + preambleHft);
                    }

                    // Rectangle around text 'rectFillPaint'
                    pdfCanvas.DrawRect(new SKRect((0) * (float)scale, ((yz - bTMeta.TextMargin) * (float)scale), (bTMeta.PageW) * (float)scale, (bTMeta.PageH) * (float)scale), fillPaint);
                }
            }
            var size = 0;

            // Each block draws its wrapped lines one line pitch apart, starting from that block's
            // first baseline. All blocks are left aligned at their X offset.
            foreach (var text in listPreamble)
            {
                var fontAndPaintMicroStyle = bookPage.ColorThemeType.FontAndPaintPreambleStyle(scale);
                var yp = SkiaSharpHelper.DrawText(pdfCanvas, text, (float)(preambleX * scale),
                (float)((preambleY + (preambleHfb + preambleHft) * size) * scale), fontAndPaintMicroStyle.Item1, fontAndPaintMicroStyle.Item2,
                SKTextAlign.Left, true);
                size++;
            }

            size = 0;
            foreach (var text in listTitle)
            {
                var fontAndPaintMicroStyle = bookPage.ColorThemeType.FontAndPaintTitleStyle(scale);
                var yt = SkiaSharpHelper.DrawText(pdfCanvas, text, (float)(titleX * scale),
                (float)((titleY + ((titleHfb + titleHft) * size)) * scale), fontAndPaintMicroStyle.Item1, fontAndPaintMicroStyle.Item2,
                SKTextAlign.Left, true);
                size++;
            }

            size = 0;
            foreach (var text in listText)
            {
                var fontAndPaintMicroStyle = bookPage.ColorThemeType.FontAndPaintTextStyle(scale);
                var yt = SkiaSharpHelper.DrawText(pdfCanvas, text, (float)(textX * scale),
                (float)((textY + ((textHfb + textHft) * size)) * scale), fontAndPaintMicroStyle.Item1, fontAndPaintMicroStyle.Item2,
                SKTextAlign.Left, true);
                size++;
            }

            // The fit check runs after the text is drawn. It compares the summed block heights,
            // each including one TextMargin, with the space computed during layout. Overflowing
            // text stays painted on the canvas, but the page is reported as failed.
            if ((titleTotHeight + preambleTotHeight + textTotHeight) * scale > textAreaTot * scale)
            {
                return new Tuple<bool, string>(false, string.Format(AppResources.The_Total_Text_Area_Is_Too_Large_On_Page_And_More, bookPage.PageNumber.ToString()));
            }

            // On this template the cut line is drawn only when the text stage runs, so an
            // image-only refresh leaves no cut guide.
            if (bTMeta.ShowCutMargin)
            {
                var cutLine = GetCutLine(bookPage, bTMeta, scale);
                pdfCanvas.DrawPath(cutLine.Item2, cutLine.Item1);
            }
        }

        if (!ValidateAspectImageRate(bookPage, bTMeta))
        {
            return new Tuple<bool, string>(false, AppResources.The_Selection_Of_The_Sub_Surface_Of_The_Image_And_More + " Sida " + bookPage.PageNumber.ToString());
        }
        else
        {
            return new Tuple<bool, string>(true, "");
        }
    }

    /// <summary>
    /// Front cover: a photo centred horizontally with equal side and bottom margins, and the title
    /// centred above it. xStart and yStart place the cover on a shared sheet. When targetIsPdf is
    /// true, the image is also pushed down by the cover cut margin so it lines up with the bleed
    /// area.
    /// </summary>
    private async Task<Tuple<bool, string>> GenerateCoverFrontSkia(float xStart, float yStart, PhotoBookPageV2 bookPage, SKCanvas pdfCanvas, double scale, SKBitmap imageNotSaved, bool targetIsPdf, BookTemplateTypeMetaData bTMeta)
    {
        var imagesize = GetPrintProductImageData(bookPage.ImageFormatType, bookPage.PageTemplateType, bTMeta);
        if (bTMeta.Billes)
        {
            // For Billes products the image fraction shrinks by 6% of the width and 8% of the
            // height. When the cover is offset, as on the combined cover sheet, it is also moved
            // 18 units left.
            imagesize.PrintWidthProcent = imagesize.PrintWidthProcent - (float)0.06;
            imagesize.PrintHeightProcent = imagesize.PrintHeightProcent - (float)0.08;
            if (xStart != 0)
            {
                xStart = xStart - 18; //move image left  - half of difference on both sides
            }
        }

        // The image is centred in CoverW. For example, with CoverW 500 and a width fraction of
        // 0.87, the image spans 435 units from x = 32.5 to 467.5. The gap on each side, leftImage
        // − xStart, is then reused as the bottom margin.
        var leftImage = (float)(((bTMeta.CoverW - bTMeta.CoverW * imagesize.PrintWidthProcent) / 2 + xStart) * scale);
        var rightImage = leftImage + (float)(bTMeta.CoverW * imagesize.PrintWidthProcent * scale);
        var bottomImage = (float)((bTMeta.CoverH + (targetIsPdf ? bTMeta.PrintPageCutMarginCover : 0)) * scale - (leftImage - xStart));
        var topImage = (float)(bottomImage - bTMeta.CoverH * imagesize.PrintHeightProcent * scale);

        // The space above the image, excluding the cut margin in PDF mode, is split into fifths.
        // The title baseline sits one fifth above the image top.
        int margin = (int)((topImage - (targetIsPdf ? bTMeta.PrintPageCutMarginCover * scale : 0)) / 5);
        var leftText = (float)((bTMeta.CoverW / 2 + xStart) * scale);
        var topText = (float)(topImage - margin);

        if (bookPage.RefreshType == RefreshCanvasContentType.All)
        {
            pdfCanvas.DrawRect((float)(xStart * scale), (float)(yStart * scale), (float)(bTMeta.CoverW * scale), (float)(bTMeta.CoverH * scale), SkiaSharpHelper.SkPaintFill(ColorThemeType.White));
        }

        if (bookPage.RefreshType >= RefreshCanvasContentType.Image)
        {
            var stream = await GetImageStream(imageNotSaved, bookPage, BramezoGlobals.PrivMediaFolder(), targetIsPdf, bTMeta, false, 6);
            try
            {
                if (stream == null)
                {
                    return new Tuple<bool, string>(false, string.Format(AppResources.An_Error_Occurred_While_Trying_To_Load_The_Image_For_Page_And_more, bookPage.PageNumber.ToString()));
                }

                using (var outputBitmapTemp = SKBitmap.Decode(stream))
                {
                    pdfCanvas.DrawBitmap(outputBitmapTemp, new SKRect(
                        leftImage,
                        topImage,
                        rightImage,
                        bottomImage));
                }
            }
            finally
            {
                if (stream != null)
                {
                    await stream.DisposeAsync();
                }
            }
        }

        if (bookPage.RefreshType >= RefreshCanvasContentType.Text)
        {
            // Before the title is drawn, the strip from the cover top down to the image top is
            // painted white, so a text-only refresh replaces the old title instead of drawing over
            // it.
            pdfCanvas.DrawRect(new SKRect((float)(xStart * scale), (float)(yStart * scale), (float)((xStart + bTMeta.CoverW) * scale), topImage), SkiaSharpHelper.SkPaintFill(ColorThemeType.White));
            var fontAndPaintTitleStyle = SkiaSharpHelper.FontAndPaintFontBabyXxLargeBlack(scale);
            var yt = SkiaSharpHelper.DrawText(pdfCanvas, bookPage.Title, leftText, topText, fontAndPaintTitleStyle.Item1, fontAndPaintTitleStyle.Item2, SKTextAlign.Center);
            if (yt > (bTMeta.CoverW - 100) * scale)
            {
                return new Tuple<bool, string>(false, string.Format(AppResources.The_Total_Text_Area_Is_Too_Large_On_Page_And_More, bookPage.PageNumber.ToString()));
            }
        }

        if (!ValidateAspectImageRate(bookPage, bTMeta))
        {
            return new Tuple<bool, string>(false, AppResources.The_Selection_Of_The_Sub_Surface_Of_The_Image_And_More + " Sida " + bookPage.PageNumber.ToString());
        }
        else
        {
            return new Tuple<bool, string>(true, "");
        }
    }

    /// <summary>
    /// Back cover: the photo in the middle, the title 40 units below it, and the logo 29 by 27
    /// units centred near the bottom. Billes products also print the photobook reference id near
    /// the bottom right.
    /// </summary>
    private async Task<Tuple<bool, string>> GenerateCoverBackSkia(float xStart, float yStart, PhotoBookPageV2 bookPage, SKCanvas pdfCanvas, double scale, SKBitmap imageNotSaved, bool targetIsPdf, BookTemplateTypeMetaData bTMeta)
    {
        var imagesize = GetPrintProductImageData(bookPage.ImageFormatType, bookPage.PageTemplateType, bTMeta);
        // Forcing RefreshType to All means every call repaints the background, logo, image and
        // text. This also overwrites the page's stored RefreshType.
        bookPage.RefreshType = RefreshCanvasContentType.All;

        var leftImage = (float)(((bTMeta.CoverW - (bTMeta.CoverW * imagesize.PrintWidthProcent)) / 2 + xStart) * scale);
        // The image width and height both use PrintWidthProcent, one applied to CoverW and the
        // other to CoverH. The image is centred vertically on CoverH/2.
        var topImage = (float)(((bTMeta.CoverH / 2) - (bTMeta.CoverH * imagesize.PrintWidthProcent / 2) + yStart) * scale);
        var rightImage = leftImage + (float)(bTMeta.CoverW * imagesize.PrintWidthProcent * scale);
        var bottomImage = topImage + (float)(bTMeta.CoverH * imagesize.PrintWidthProcent * scale);

        var resetTextLeft = (float)(xStart * scale);
        var resetTextTop = bottomImage + (float)10;
        var resetTextRight = (float)((bTMeta.CoverW + xStart) * scale);
        // The text reset strip runs from 10 units below the image down to 200 units above the
        // cover bottom, so the logo area is not repainted.
        var resetTextBottom = (float)((bTMeta.CoverH + yStart - 200) * scale);

        var leftText = (float)((bTMeta.CoverW / 2 + xStart) * scale);
        var topText = (float)(bottomImage + 40 * scale);

        // The logo bottom sits delta units above the cover bottom: 20 units normally and 42 for
        // Billes, which leaves room for the reference id below.
        var delta = 20;
        if (bTMeta.Billes)
        {
            delta = delta + 22;
        }

        var logoLeft = (float)(((bTMeta.CoverW - 29) / 2f + xStart) * scale);
        var logoTop = (float)((yStart + bTMeta.CoverH - (27 + delta)) * scale);
        var logoRight = logoLeft + (float)(29 * scale);
        var logoBottom = logoTop + (float)(27 * scale);

        if (bookPage.RefreshType == RefreshCanvasContentType.All)
        {
            // The white background rectangle starts at canvas origin (0, 0), not at xStart or
            // yStart, and uses width and height arguments.
            pdfCanvas.DrawRect(0, 0, (float)(bTMeta.CoverW * scale), (float)(bTMeta.CoverH * scale), SkiaSharpHelper.SkPaintFill(ColorThemeType.White));

            var stream1 = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream($"GarriTix.Resources.EmbeddedImages.brivano_l.png");

            try
            {
                using (var outputBitmapTemp = SKBitmap.Decode(stream1))
                {
                    pdfCanvas.DrawBitmap(outputBitmapTemp, new SKRect(
                        logoLeft,
                        logoTop,
                        logoRight,
                        logoBottom), _paintIsAntialias);
                }
            }
            finally
            {
                if (stream1 != null)
                {
                    await stream1.DisposeAsync();
                }
            }

            var fontAndPaintMicroStyle = ColorThemeType.White.FontAndPaintPreambleStyle(scale);
            // The id's measured width plus 40 gives the distance from the right edge to the
            // centre-aligned x position. The baseline sits 40 units above the cover bottom.
            var yp = fontAndPaintMicroStyle.Item1.MeasureText(bookPage.PhotobookRefId.ToString(), out _);
            yp = yp + 40;
            if (bTMeta.Billes)
            {
                pdfCanvas.DrawText(bookPage.PhotobookRefId.ToString(), (float)((bTMeta.CoverW - yp) * scale), (float)(((bTMeta.CoverH - 40) * scale)), SKTextAlign.Center, fontAndPaintMicroStyle.Item1, fontAndPaintMicroStyle.Item2);
            }
        }

        if (bookPage.RefreshType >= RefreshCanvasContentType.Image)
        {
            var stream = await GetImageStream(imageNotSaved, bookPage, BramezoGlobals.PrivMediaFolder(), targetIsPdf, bTMeta, false, 6);
            try
            {
                if (stream == null)
                {
                    return new Tuple<bool, string>(false, string.Format(AppResources.An_Error_Occurred_While_Trying_To_Load_The_Image_For_Page_And_more, bookPage.PageNumber.ToString()));
                }

                using (var outputBitmapTemp = SKBitmap.Decode(stream))
                {
                    pdfCanvas.DrawBitmap(outputBitmapTemp, new SKRect(
                        leftImage,
                        topImage,
                        rightImage,
                        bottomImage));
                }
            }
            finally
            {
                if (stream != null)
                {
                    await stream.DisposeAsync();
                }
            }
        }

        if (bookPage.RefreshType >= RefreshCanvasContentType.Text)
        {
            var maxWidth = Convert.ToInt32(bTMeta.CoverW - 100);

            // The reset strip is painted white first, so on a repeated preview draw the new title
            // replaces the old one.
            pdfCanvas.DrawRect(new SKRect(resetTextLeft, resetTextTop, resetTextRight, resetTextBottom), SkiaSharpHelper.SkPaintFill(ColorThemeType.White));
            var fontAndPaintTitleStyle = bookPage.ColorThemeType.FontAndPaintFontBabyLarge(scale);
            var yt = SkiaSharpHelper.DrawText(pdfCanvas, bookPage.Title, leftText, topText,
                fontAndPaintTitleStyle.Item1, fontAndPaintTitleStyle.Item2, SKTextAlign.Center);
            if (yt > (bTMeta.CoverW - 100) * scale)
            {
                return new Tuple<bool, string>(false, string.Format(AppResources.The_Total_Text_Area_Is_Too_Large_On_Page_And_More, bookPage.PageNumber.ToString()));
            }
        }

        if (!ValidateAspectImageRate(bookPage, bTMeta))
        {
            return new Tuple<bool, string>(false, AppResources.The_Selection_Of_The_Sub_Surface_Of_The_Image_And_More + " Sida " + bookPage.PageNumber.ToString());
        }
        else
        {
            return new Tuple<bool, string>(true, "");
        }
    }

    /// <summary>
    /// Draws the photobook id as text, centred on half of the given size with its baseline 20 units
    /// above that size. It always returns true.
    /// </summary>
    private bool GenerateEmptyPageBarcode(int photobookId, SKCanvas pdfCanvas, float pageWidth, double scale)
    {
        var fontAndPaintMicroStyle = ColorThemeType.White.FontAndPaintPreambleStyle(scale);
        pdfCanvas.DrawText(photobookId.ToString(), (float)(pageWidth / 2.0 * scale), (float)((pageWidth - 20) * scale), SKTextAlign.Center, fontAndPaintMicroStyle.Item1, fontAndPaintMicroStyle.Item2);

        return true;
    }

    /// <summary>
    /// Name tag layout: an optional square illustration on the left and up to three text lines
    /// centred in the remaining width, on a rounded-rectangle clip. Width and height come from
    /// CoverW and CoverH, while the clip and vertical centring use PageW and PageH. Font sizes are
    /// searched to fit the width. Any wrapped line fails the tag.
    /// </summary>
    private async Task<Tuple<bool, string>> GenerateStandardNameTagSkia(PhotoBookPageV2 bookPage, SKCanvas pdfCanvas, double scale, SKBitmap imageNotSaved, bool targetIsPdf, BookTemplateTypeMetaData bTMeta)
    {
        bookPage.RefreshType = RefreshCanvasContentType.All;

        pdfCanvas.Clear();

        // The illustration side is 80% of the tag height, and it is centred vertically. The left
        // margin is 4% of the tag width. With a height of 130 the side is 104 and the top is 13.
        var imageWidth = (float)(bTMeta.CoverH * 0.8);
        var imageMarginTop = (float)(bTMeta.CoverW * 0.04);
        var imageMarginLeft = imageMarginTop;
        var imageMarginRight = imageMarginLeft + imageWidth;
        var imageTop = (float)((bTMeta.CoverH - imageWidth) / 2);
        var imageBottom = (float)(imageTop + imageWidth);

        var centerTextMaxWidth = 0.0f;
        var centerTextXPos = 0.0f;

        // Text is centred in the space right of the illustration, which is kept two margins wide,
        // or across the full width less two margins when there is no illustration.
        if (bookPage.ShowIllustration)
        {
            centerTextMaxWidth = (float)(bTMeta.CoverW - (imageMarginRight + imageMarginTop * 2));
            centerTextXPos = (float)(imageMarginRight + (centerTextMaxWidth / 2));
        }
        else
        {
            centerTextMaxWidth = (float)(bTMeta.CoverW - (imageMarginTop * 2));
            centerTextXPos = (float)(imageMarginTop + (centerTextMaxWidth / 2));
        }

        imageMarginLeft = (float)(imageMarginLeft * scale);
        imageMarginRight = (float)(imageMarginRight * scale);
        imageTop = (float)(imageTop * scale);
        imageBottom = (float)(imageBottom * scale);

        centerTextXPos = (float)(centerTextXPos * scale);

        float centerY = bTMeta.PageH / 2;
        var topTitle = 0f;
        var topPreamble = 0.0f;
        var topText = 0f;

        // The clip is a rounded rectangle with a radius of 16 units times the scale, and it limits
        // every later draw. ResetMatrix clears transforms but not the clip.
        pdfCanvas.ClipRoundRect(new SKRoundRect(new SKRect(0, 0, (float)(bTMeta.PageW * scale), (float)(bTMeta.PageH * scale)), (float)16 * (float)scale, (float)16 * (float)scale), antialias: false);
        pdfCanvas.ResetMatrix();

        // ExtraField2 holds colours separated by "|". The first is the background fill and the
        // second fills an oval. Empty entries are dropped, so "|abc" is treated as a single
        // colour.
        if (!string.IsNullOrEmpty(bookPage.ExtraField2))
        {
            var values = bookPage.ExtraField2.Split("|", StringSplitOptions.RemoveEmptyEntries);
            if (values.Count() > 0)
            {
                pdfCanvas.DrawRect(0, 0, (float)(bTMeta.CoverW * scale), (float)(bTMeta!.CoverH * scale), SkiaSharpHelper.SkPaintFillFromHexString(values[0]));
            }
            if (values.Count() > 1)
            {
                float leftOval = (float)(((bTMeta.PageW) / 2) * scale);
                float topOval = (float)(bTMeta.PageH * scale);
                float rightOval = (float)(((bTMeta.PageW) / 1.25) * scale);
                float bottomOval = (float)(((bTMeta.PageH) / 2) * scale);
                pdfCanvas.DrawOval(leftOval, topOval, rightOval, bottomOval, SkiaSharpHelper.SkPaintFillFromHexString(values[1]));
            }
        }


        if (bookPage.ShowIllustration)
        {
            // When ShowIllustration is true, ExtraField1 holds the manifest resource name of the
            // illustration image.
            var stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream(bookPage.ExtraField1);

            try
            {
                using (var outputBitmapTemp = SKBitmap.Decode(stream))
                {
                    pdfCanvas.DrawBitmap(outputBitmapTemp, new SKRect(
                        imageMarginLeft,
                        imageTop,
                        imageMarginRight,
                        imageBottom), _paintIsAntialias);
                }
            }
            finally
            {
                if (stream != null)
                {
                    await stream.DisposeAsync();
                }
            }
        }

        var titleTemp = SkiaSharpHelper.FontAndPaintFontSwashLargeBlack(1.0);
        var preambleTemp = SkiaSharpHelper.FontAndPaintFontSwashLargeBlack(1.0);
        var padIndex = 10;


        //Title
        var titleValue = bookPage.Title.Length > 0 ? bookPage.Title.Substring(0, 1).ToUpper() : "";
        titleValue += bookPage.Title.Length > 1 ? bookPage.Title.Substring(1).ToLower() : "";
        // Linear search over sizes 20 to 44. It stops at the first size whose width exceeds the
        // available space and steps back one. If no size overflows, the size stays at 44. If 20
        // already overflows, the result is 19.
        for (int i = 20; i < 45; i++)
        {
            titleTemp.Item1.Size = i;
            var len = titleTemp.Item1.MeasureText(titleValue);
            if (len > centerTextMaxWidth)
            {
                titleTemp.Item1.Size = (i) - 1;
                Console.WriteLine($"Line1 {titleTemp.Item1.MeasureText(titleValue)}");
                break;
            }
        }

        //Preamble,Text
        var value = preambleTemp.Item1.MeasureText(bookPage.Preamble) > preambleTemp.Item1.MeasureText(bookPage.Text) ? bookPage.Preamble : bookPage.Text;
        for (int i = 20; i < 40; i++)
        {
            preambleTemp.Item1.Size = i;
            var len = preambleTemp.Item1.MeasureText(value);
            if (len > centerTextMaxWidth)
            {
                preambleTemp.Item1.Size = (i) - 1;
                Console.WriteLine($"Line2 {preambleTemp.Item1.MeasureText(value)}");
                break;
            }
        }

        // After this step the title is always exactly 10 points larger than the preamble. For
        // example, title 44 and preamble 39 give a preamble of 34, and title 30 and preamble 15
        // give a title of 25.
        if (preambleTemp.Item1.Size > titleTemp.Item1.Size - padIndex)
        {
            preambleTemp.Item1.Size = titleTemp.Item1.Size - padIndex;
        }
        else if (titleTemp.Item1.Size > preambleTemp.Item1.Size + padIndex)
        {
            titleTemp.Item1.Size = preambleTemp.Item1.Size + padIndex;
        }

        var titleCapHtb = Math.Abs(titleTemp.Item1.Metrics.CapHeight);
        var preambleCapHtb = Math.Abs(preambleTemp.Item1.Metrics.CapHeight);

        centerY = bTMeta.PageH / 2;
        // Vertical placement by cap height. With a title only, the title is centred on the middle.
        // With both lines, the preamble sits on the middle, the title one title cap height plus
        // TextMargin above it, and the text the same distance below. With one line, the title sits
        // just above the middle and that line sits below it.
        if (bookPage.Preamble.Length == 0 && bookPage.Text.Length == 0)
        {
            topTitle = (float)(centerY + (titleCapHtb / 2));
        }
        else if (bookPage.Preamble.Length > 0 && bookPage.Text.Length > 0)
        {
            topPreamble = (float)(centerY + (preambleCapHtb / 2));
            topTitle = (float)(topPreamble - (titleCapHtb + bTMeta.TextMargin));
            topText = (float)(topPreamble + (titleCapHtb + bTMeta.TextMargin));
        }
        else
        {
            topTitle = (float)(centerY - (bTMeta.TextMargin / 2));
            topPreamble = (float)(centerY + (preambleCapHtb + (bTMeta.TextMargin / 2)));
            // In the one-line case the preamble and the text share a baseline. Only one of them is
            // non-empty, so only that one shows.
            topText = (float)(topPreamble);
        }

        //Recalculate
        topTitle = topTitle * (float)scale;
        topPreamble = topPreamble * (float)scale;
        topText = topText * (float)scale;

        // The wrap check uses the unscaled font sizes and widths, so the result is the same at any
        // scale.
        var titleTempLines = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Title, (int)centerTextMaxWidth, titleTemp.Item1, titleTemp.Item2);
        var preambleTempLines = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Preamble, (int)centerTextMaxWidth, preambleTemp.Item1, preambleTemp.Item2);
        var textTempLines = SkiaSharpHelper.GetTextAndEmojiLines(bookPage.Text, (int)centerTextMaxWidth, preambleTemp.Item1, preambleTemp.Item2);

        // Font sizes are scaled only after layout and the wrap check, because those work in
        // unscaled units.
        titleTemp.Item1.Size = (float)(titleTemp.Item1.Size * scale);
        pdfCanvas.DrawText(titleValue, centerTextXPos, topTitle, SKTextAlign.Center, titleTemp.Item1, titleTemp.Item2);

        preambleTemp.Item1.Size = (float)(preambleTemp.Item1.Size * scale);
        pdfCanvas.DrawText(bookPage.Preamble, centerTextXPos, topPreamble, SKTextAlign.Center, preambleTemp.Item1, preambleTemp.Item2);
        pdfCanvas.DrawText(bookPage.Text, centerTextXPos, topText, SKTextAlign.Center, preambleTemp.Item1, preambleTemp.Item2);



        // Any element that would need more than one line fails the tag, even though each is drawn
        // as a single line.
        if (titleTempLines.Count > 1 || preambleTempLines.Count > 1 || textTempLines.Count > 1)
        {
            return new Tuple<bool, string>(false, string.Format(AppResources.The_Total_Text_Area_Is_Too_Large_On_Page_And_More, bookPage.PageNumber.ToString()));
        }

        if (!ValidateAspectImageRate(bookPage, bTMeta))
        {
            return new Tuple<bool, string>(false, AppResources.The_Selection_Of_The_Sub_Surface_Of_The_Image_And_More + " Sida " + bookPage.PageNumber.ToString());
        }
        else
        {
            return new Tuple<bool, string>(true, "");
        }
    }

    /// <summary>
    /// Builds the dashed cut guides for the combined cover sheet. The pattern gives 10 on, 10 off,
    /// 30 on, 10 off with a phase of 20. The lines are thin gray, 0.5 wide.
    /// </summary>
    private Tuple<SKPaint, SKPath, SKPath> GetCutLineCovers(BookTemplateTypeMetaData bTMeta, double scale)
    {
        var pattern = "10, 10, 30, 10";
        var parts = pattern.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

        // convert to array of floats which will be the intervals array in the PathEffect
        var intervals = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            intervals[i] = Convert.ToSingle(parts[i]);
        }

        var paintCutLine = new SKPaint();
        paintCutLine.Style = SKPaintStyle.Stroke;
        paintCutLine.Color = AppColors.Gray700Color.ToSKColor();
        paintCutLine.StrokeWidth = 0.5f;
        paintCutLine.StrokeCap = SKStrokeCap.Square;
        paintCutLine.PathEffect = SKPathEffect.CreateDash(intervals, 20);

        // Create cut line - For front and back
        var path1 = new SKPath();
        path1.MoveTo((float)((bTMeta.CoverFrontAndBackW - bTMeta.PrintPageCutMarginCover) * scale), (float)((bTMeta.PrintPageCutMarginCover) * scale));
        path1.LineTo((float)((bTMeta.PrintPageCutMarginCover) * scale), (float)((bTMeta.PrintPageCutMarginCover) * scale));
        path1.LineTo((float)((bTMeta.PrintPageCutMarginCover) * scale), (float)((bTMeta.CoverFrontAndBackH - bTMeta.PrintPageCutMarginCover) * scale));
        path1.LineTo((float)((bTMeta.CoverFrontAndBackW - bTMeta.PrintPageCutMarginCover) * scale), (float)((bTMeta.CoverFrontAndBackH - bTMeta.PrintPageCutMarginCover) * scale));
        path1.LineTo((float)((bTMeta.CoverFrontAndBackW - bTMeta.PrintPageCutMarginCover) * scale), (float)((bTMeta.PrintPageCutMarginCover) * scale));

        // Create cut line - For front slider open
        var path2 = new SKPath();
        path2.MoveTo((float)((bTMeta.PrintPageCutMarginCover + bTMeta.CoverW) * scale), (float)((bTMeta.PrintPageCutMarginCover) * scale));
        path2.LineTo((float)((bTMeta.PrintPageCutMarginCover + bTMeta.CoverW) * scale), (float)((bTMeta.PrintPageCutMarginCover + bTMeta.CoverH) * scale));
        path2.LineTo((float)((bTMeta.PrintPageCutMarginCover + bTMeta.CoverW + bTMeta.PrintSpine) * scale), (float)((bTMeta.PrintPageCutMarginCover + bTMeta.CoverH) * scale));
        path2.LineTo((float)((bTMeta.PrintPageCutMarginCover + bTMeta.CoverW + bTMeta.PrintSpine) * scale), (float)((bTMeta.PrintPageCutMarginCover) * scale));

        return new Tuple<SKPaint, SKPath, SKPath>(paintCutLine, path1, path2);
    }

    /// <summary>
    /// Builds the dashed cut guide for one inner page. It is gray on white themes and white on
    /// every other theme so it stays visible. The trim outline leaves out the binding side, and a
    /// second horizontal line marks the bottom text margin.
    /// </summary>
    private Tuple<SKPaint, SKPath> GetCutLine(PhotoBookPageV2 page, BookTemplateTypeMetaData bTMeta, double scale)
    {
        var pattern = "10, 10, 30, 10";
        var parts = pattern.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

        // convert to array of floats which will be the intervals array in the PathEffect
        var intervals = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            intervals[i] = Convert.ToSingle(parts[i]);
        }

        var paintCutLine = new SKPaint()
        {
            Style = SKPaintStyle.Stroke,
            Color = page.ColorThemeType == ColorThemeType.White ? AppColors.Gray700Color.ToSKColor() : AppColors.WhiteColor.ToSKColor(),
            StrokeWidth = 1,
            StrokeCap = SKStrokeCap.Square,
            PathEffect = SKPathEffect.CreateDash(intervals, 20)
        };

        // Create cut line
        var path = new SKPath();
        // Left-aligned pages leave out the right edge and the others leave out the left edge. The
        // open side is the one facing the spine.
        if (page.PageIsLeftAlignedInBook)
        {
            path.MoveTo((float)((bTMeta.PageW - bTMeta.PrintPageCutMargin) * scale), (float)((bTMeta.PrintPageCutMargin) * scale));
            path.LineTo((float)((bTMeta.PrintPageCutMargin) * scale), (float)((bTMeta.PrintPageCutMargin) * scale));
            path.LineTo((float)((bTMeta.PrintPageCutMargin) * scale), (float)((bTMeta.PageH - bTMeta.PrintPageCutMargin) * scale));
            path.LineTo((float)((bTMeta.PageW - bTMeta.PrintPageCutMargin) * scale), (float)((bTMeta.PageH - bTMeta.PrintPageCutMargin) * scale));
        }
        else
        {
            path.MoveTo((float)((bTMeta.PrintPageCutMargin) * scale), (float)((bTMeta.PrintPageCutMargin) * scale));
            path.LineTo((float)((bTMeta.PageW - bTMeta.PrintPageCutMargin) * scale), (float)((bTMeta.PrintPageCutMargin) * scale));
            path.LineTo((float)((bTMeta.PageW - bTMeta.PrintPageCutMargin) * scale), (float)((bTMeta.PageH - bTMeta.PrintPageCutMargin) * scale));
            path.LineTo((float)((bTMeta.PrintPageCutMargin) * scale), (float)((bTMeta.PageH - bTMeta.PrintPageCutMargin) * scale));
        }

        // A separate horizontal stroke, inset by the cut margin plus TextMarginBottom, shows where
        // text must stop near the bottom.
        path.MoveTo((float)((bTMeta.PrintPageCutMargin + bTMeta.TextMarginBottom) * scale),
         (float)((bTMeta.PageH - (bTMeta.TextMarginBottom + bTMeta.PrintPageCutMargin)) * scale));
        path.LineTo((float)((bTMeta.PageW - (bTMeta.PrintPageCutMargin + bTMeta.TextMarginBottom)) * scale),
         (float)((bTMeta.PageH - (bTMeta.TextMarginBottom + bTMeta.PrintPageCutMargin)) * scale));

        return new Tuple<SKPaint, SKPath>(paintCutLine, path);
    }
    #endregion

    #region Images methods
    /// <summary>
    /// Returns the page's image as an encoded stream ready for SKBitmap.Decode. It uses the bitmap
    /// passed in, or loads one from the cache or a placeholder. It then crops to the stored
    /// rectangle and shrinks images that exceed the print maximum. Optionally it clips to a circle
    /// or a rounded rectangle. It returns null only when no bitmap can be found.
    /// </summary>
    private static async Task<Stream?> GetImageStream(SKBitmap? inputBitmap, PhotoBookPageV2 photoBookPage, string privateMediaFolder, bool targetIsPdf, BookTemplateTypeMetaData bTMeta, bool returnCircle = false, int addCornerRadius = 0)
    {
        if (inputBitmap == null)
        {
            // Loading can overwrite the page's crop fields and base size, so it must run before
            // GetCroppedBitmap and GetSourceReact read them.
            inputBitmap = await GetImageOrDefaultWithProperty(photoBookPage, privateMediaFolder, targetIsPdf, bTMeta);
        }

        if (inputBitmap == null)
        {
            return null;
        }

        using var croped = GetCroppedBitmap(photoBookPage);

        var destRect = GetDestReact(photoBookPage);
        var srcRect = GetSourceReact(photoBookPage);

        var imagesize = GetPrintProductImageData(photoBookPage.ImageFormatType, photoBookPage.PageTemplateType, bTMeta);
        // Copies the stored crop rectangle of the source into a bitmap of BaseImageWidth ×
        // BaseImageHeight, stretching it to fit if the sizes differ.
        using (var cropCanvas = new SKCanvas(croped))
        {
            cropCanvas.DrawBitmap(inputBitmap,
            srcRect,
            destRect);
        }

        var isResized = false;
        SKBitmap? resizedImage = null;

        // The scale divisor is the smaller of the two ratios, so one side lands on the print
        // maximum and the other stays at or above its maximum. For example, a 4000 × 3000 crop
        // with limits of 2433 × 1710 has ratios 1.64 and 1.75, so it is divided by 1.64 to about
        // 2433 × 1824.
        if (srcRect.Width > imagesize.PrintMaxDpiWidth || srcRect.Height > imagesize.PrintMaxDpiHeight)
        {
            var regionWidth = srcRect.Width / imagesize.PrintMaxDpiWidth;
            var regionHeight = srcRect.Height / imagesize.PrintMaxDpiHeight;
            var regionResize = regionWidth > regionHeight ? regionHeight : regionWidth;

            isResized = true;
            var sizeResized = new SKSizeI((int)(srcRect.Width / regionResize), (int)(srcRect.Height / regionResize));
            resizedImage = croped.Resize(sizeResized, SKSamplingOptions.Default);
            // Without circle or corner shaping, the resized image is returned at once. Callers
            // that ask for shaping continue below and use the resized bitmap as the source.
            if (resizedImage != null && !returnCircle && addCornerRadius == 0)
            {
                using (var img = SKImage.FromBitmap(resizedImage))
                {
                    return img.Encode().AsStream();
                }
            }
        }

        if (returnCircle)
        {
            SKBitmap bitmap;
            if (isResized && resizedImage != null)
            {
                bitmap = new SKBitmap(resizedImage.Width, resizedImage.Height, false);
            }
            else
            {
                bitmap = new SKBitmap((int)photoBookPage.BaseImageWidth,
                    (int)photoBookPage.BaseImageHeight, false);
            }

            using (var canvas = new SKCanvas(bitmap))
            {
                // The chosen bitmap is re-encoded and decoded to get a fresh copy, which is then
                // drawn inside the clip.
                var imageTemp = SKBitmap.Decode(((isResized ? SKImage.FromBitmap(resizedImage) : SKImage.FromBitmap(croped))).Encode().AsStream());
                SKPath path = new SKPath();
                // Circle radius is half the width minus 1 pixel, centred on the image, so on
                // non-square images the top and bottom are cut off.
                path.AddCircle((imageTemp.Width) / 2f, (imageTemp.Height) / 2f, ((imageTemp.Width) / 2f) - 1, SKPathDirection.Clockwise);
                canvas.ClipPath(path, SKClipOperation.Intersect, antialias: false);
                canvas.DrawBitmap(imageTemp, new SKPoint(0, 0), null);
            }

            using (var img = SKImage.FromBitmap(bitmap))
            {
                return img.Encode().AsStream();
            }
        }
        else if (addCornerRadius > 0)
        {
            SKBitmap bitmap;
            if (isResized && resizedImage != null)
            {
                bitmap = new SKBitmap(resizedImage.Width, resizedImage.Height, false);
            }
            else
            {
                bitmap = new SKBitmap((int)photoBookPage.BaseImageWidth,
                    (int)photoBookPage.BaseImageHeight, false);
            }

            using (var canvas = new SKCanvas(bitmap))
            {
                var imageTemp = SKBitmap.Decode(((isResized ? SKImage.FromBitmap(resizedImage) : SKImage.FromBitmap(croped))).Encode().AsStream());
                SKPath path = new SKPath();
                var aa = new SKRect(0, 0, imageTemp.Width, imageTemp.Height);
                path.AddRoundRect(aa, (float)addCornerRadius, (float)addCornerRadius);
                canvas.ClipPath(path, SKClipOperation.Intersect, antialias: false);
                canvas.DrawBitmap(imageTemp, new SKPoint(0, 0), null);
            }

            using (var img = SKImage.FromBitmap(bitmap))
            {
                return img.Encode().AsStream();
            }
        }

        using (var img = SKImage.FromBitmap(croped))
        {
            return img.Encode().AsStream();
        }
    }
    /// <summary>
    /// Finds the bitmap for a page. It first tries to download the remote image into the cache
    /// file, then uses the cached file with EXIF orientation applied. If there is none, it uses an
    /// embedded placeholder for the template and format, except for PDF targets, which get null. It
    /// also fills in default crop data on the page.
    /// </summary>
    private static async Task<SKBitmap?> GetImageOrDefaultWithProperty(PhotoBookPageV2 photoBookPage, string privateMediaFolder, bool targetIsPdf, BookTemplateTypeMetaData bTMeta)
    {
        SKBitmap? output = null;

        using var downloader = new ImageDownloader();
        var fileHelper = new LocalFilesHelper();
        // The download runs whenever both the cache name and the remote image are set. A
        // successful download is reported as an error through the log service, and a failure is
        // logged and ignored.
        if (!string.IsNullOrEmpty(photoBookPage.ImageCacheName) && !string.IsNullOrEmpty(photoBookPage.Image))
        {
            try
            {
                var iPathDest = Path.Combine(privateMediaFolder, photoBookPage.ImageCacheName);
                var resPhoto = await downloader.SaveMedia(iPathDest, photoBookPage.Image);

                if (resPhoto)
                {
                    ServiceHelper.GetService<ILogService>().ReportError(new Exception("Downloaded image from export to pdf code. this should not happened"));
                }
            }
            catch (Exception ex)
            {
                ServiceHelper.GetService<ILogService>().ReportError(ex, "PdfGeneratorService error in GetImageOrDefaultWithProperty");
            }
        }

        if (!string.IsNullOrEmpty(photoBookPage.ImageCacheName) && File.Exists(Path.Combine(privateMediaFolder, photoBookPage.ImageCacheName)))
        {
            output = await TmSkiaSharpHelper.AutoOrient(new FileResult(Path.Combine(privateMediaFolder, photoBookPage.ImageCacheName)));
            var srcRect = new SKRect(0, 0, output.Width, output.Height);
            var pdd = GetPrintProductImageData(photoBookPage.ImageFormatType, photoBookPage.PageTemplateType, bTMeta);
            var imageCropper = new CroppingRectangle(
                srcRect,
                pdd.AspectRate,
                true,
                default);
            // Crop data is set from the cropper only when no base size has been recorded yet, so a
            // crop chosen by the user is kept.
            if (photoBookPage.BaseImageHeight == 0 || photoBookPage.BaseImageWidth == 0)
            {
                photoBookPage.CropLeft = imageCropper.Rect.Left;
                photoBookPage.CropRight = imageCropper.Rect.Right;
                photoBookPage.CropTop = imageCropper.Rect.Top;
                photoBookPage.CropBottom = imageCropper.Rect.Bottom;
                photoBookPage.BaseImageWidth = imageCropper.Rect.Width;
                photoBookPage.BaseImageHeight = imageCropper.Rect.Height;
            }
        }
        else
        {
            // PDF export never prints placeholder art. Returning null makes the caller fail the
            // page with an image load error.
            if (targetIsPdf)
            {
                return null;
            }

            var assembly = typeof(PdfGeneratorService).GetTypeInfo().Assembly;
            switch (photoBookPage.PageTemplateType)
            {
                case PageTemplateType.CoverFront:
                    output = SKBitmap.Decode(fileHelper.GetStreamFromResourceFile($"GarriTix.Resources.EmbeddedImages.photopage_empty_coverfront.jpeg", assembly));
                    break;
                case PageTemplateType.StandardPhoto:
                    switch (photoBookPage.ImageFormatType)
                    {
                        case ImageFormatType.Fullscreen:
                            output = SKBitmap.Decode(fileHelper.GetStreamFromResourceFile($"GarriTix.Resources.EmbeddedImages.photopage_standardphoto_fullscreen.jpeg", assembly));
                            break;
                        case ImageFormatType.Square:
                            output = SKBitmap.Decode(fileHelper.GetStreamFromResourceFile($"GarriTix.Resources.EmbeddedImages.photopage_empty_squre.jpeg", assembly));
                            break;
                        case ImageFormatType.Landscape:
                            output = SKBitmap.Decode(fileHelper.GetStreamFromResourceFile($"GarriTix.Resources.EmbeddedImages.photopage_empty_landscape.jpeg", assembly));
                            break;
                        case ImageFormatType.Portrait:
                            output = SKBitmap.Decode(fileHelper.GetStreamFromResourceFile($"GarriTix.Resources.EmbeddedImages.photopage_empty_portrait.jpeg", assembly));
                            break;
                    }
                    break;

                // Every template except CoverFront and StandardPhoto uses the circle placeholder.
                // A StandardPhoto format without a case leaves output null.
                default:
                    output = SKBitmap.Decode(fileHelper.GetStreamFromResourceFile($"GarriTix.Resources.EmbeddedImages.photopage_empty_circle.jpeg", assembly));
                    break;
            }

            //if image is no cache resource image clear data so that data gets refreshed
            if (output != null)
            {
                var srcRect = new SKRect(0, 0, output.Width, output.Height);
                var pdd = GetPrintProductImageData(photoBookPage.ImageFormatType, photoBookPage.PageTemplateType, bTMeta);
                var imageCropper = new CroppingRectangle(
                    srcRect,
                    pdd.AspectRate,
                    false,
                    default);

                photoBookPage.CropLeft = imageCropper.Rect.Left;
                photoBookPage.CropRight = imageCropper.Rect.Right;
                photoBookPage.CropTop = imageCropper.Rect.Top;
                photoBookPage.CropBottom = imageCropper.Rect.Bottom;
                photoBookPage.BaseImageWidth = imageCropper.Rect.Width;
                photoBookPage.BaseImageHeight = imageCropper.Rect.Height;
            }
        }

        return output;
    }

    /// <summary>
    /// A blank bitmap at the stored base size. It is the destination for the cropped copy.
    /// </summary>
    private static SKBitmap? GetCroppedBitmap(PhotoBookPageV2 photoBookPage)
    {
        return new SKBitmap(
            (int)photoBookPage.BaseImageWidth, (int)photoBookPage.BaseImageHeight, false);
    }

    private static SKRect GetDestReact(PhotoBookPageV2 photoBookPage)
    {
        return new SKRect(
            0, 0,
            photoBookPage.BaseImageWidth, photoBookPage.BaseImageHeight);
    }

    private static SKRect GetSourceReact(PhotoBookPageV2 photoBookPage)
    {
        return new SKRect(
            photoBookPage.CropLeft, photoBookPage.CropTop, photoBookPage.CropRight, photoBookPage.CropBottom);
    }
    #endregion

    #region Cordinators helpers
    /// <summary>
    /// Returns the fixed image sizing data for each template and format. Two constructor forms are
    /// used: four whole numbers, and, for covers and the default case, two fractions followed by
    /// four whole numbers. The image is sized from the cover dimensions by the fractions in the
    /// second form. Formats without a case get all zeros.
    /// </summary>
    public static PrintProductImageData GetPrintProductImageData(ImageFormatType imageFormatType, PageTemplateType pageTemplateType, BookTemplateTypeMetaData bTMeta)
    {
        PrintProductImageData output;

        switch (pageTemplateType)
        {
            case PageTemplateType.MyInfoStandard:
                output = new PrintProductImageData(159, 159, 683, 683);
                break;
            case PageTemplateType.CoverFront:
                output = new PrintProductImageData(0.87f, 0.67f, 506, 391, 2115, 1629);
                break;
            case PageTemplateType.StandardPhoto:
                switch (imageFormatType)
                {
                    case ImageFormatType.Fullscreen:
                        output = new PrintProductImageData((int)bTMeta.PageW, (int)bTMeta.PageW, 2433, 2433);
                        break;
                    case ImageFormatType.Landscape:
                        output = new PrintProductImageData((int)bTMeta.PageW, 394, 2433, 1710);
                        break;
                    case ImageFormatType.Portrait:
                        output = new PrintProductImageData(373, (int)bTMeta.PageH, 1590, 2433);
                        break;
                    case ImageFormatType.Square:
                        output = new PrintProductImageData(408, 408, 1710, 1710);
                        break;
                    default:
                        output = new PrintProductImageData(0, 0, 0, 0);
                        break;
                }

                break;
            default:
                output = new PrintProductImageData(0.34f, 0.34f, 200, 200, 840, 840);
                break;
        }

        return output;
    }

    /// <summary>
    /// Accepts the page unless it has a base size and an image, and its width-to-height ratio is
    /// more than 0.1 away from the template's AspectRate. Both ends of the range are excluded. For
    /// example, an AspectRate of 1.0 accepts 1.05 and rejects 1.15.
    /// </summary>
    public static bool ValidateAspectImageRate(PhotoBookPageV2 page, BookTemplateTypeMetaData bTMeta)
    {
        if (page.BaseImageWidth != 0 && page.BaseImageHeight != 0)
        {
            // if a image was added to page
            if (!string.IsNullOrEmpty(page.Image))
            {
                var imagesize = GetPrintProductImageData(page.ImageFormatType, page.PageTemplateType, bTMeta);
                var shouldAspect = imagesize.AspectRate;
                var isAspect = page.BaseImageWidth / page.BaseImageHeight;

                if (!(shouldAspect + 0.1 > isAspect && shouldAspect - 0.1 < isAspect))
                {
                    return false;
                }
            }
        }

        return true;
    }
    #endregion

    #region Image select
    /// <summary>
    /// Starts the image flow for a page. Welcome pages are skipped. A page with an existing image,
    /// or a file passed in, shows an action sheet with pick and edit options. Any other page goes
    /// straight to the photo picker. Exceptions are logged with a breadcrumb and never thrown.
    /// </summary>
    public async Task PickOrShootPhoto(PhotoBookPageV2 page, FileResult mediaFile, bool returnBytesCropedArea, ProductType productType)
    {
        var result = "";
        var line = "0";
        try
        {
            if (page.PageTemplateType == PageTemplateType.WelcomeStandard)
            {
                return; // text page - no image addes
            }

            line = "1";
            if (!string.IsNullOrEmpty(page.ImageCacheName) || mediaFile != null)
            {
                line = "2";
                result = await dialogService.ShowActionSheetAsync(
                MediaAction.AddMedia,
                MediaAction.Cancel,
                null,
                new[] {
                    MediaAction.PickFromAlbum,
                    !string.IsNullOrEmpty(page.ImageCacheName) || mediaFile != null ? MediaAction.EditPicture : string.Empty
                });

                line = "3";
                if (result != MediaAction.Cancel && !string.IsNullOrEmpty(result))
                {
                    if (result == MediaAction.TakePhoto)
                    {
                        await TakePhoto(page, returnBytesCropedArea, productType);
                    }
                    else if (result == MediaAction.PickFromAlbum)
                    {
                        await PickPhoto(page, returnBytesCropedArea, productType);
                    }
                    else if (result == MediaAction.EditPicture)
                    {
                        // The edit path hands the given file, or the cached file, to the cropper
                        // together with the stored crop rectangle.
                        await EditPicture(page, mediaFile, productType);
                    }
                }
            }
            else
            {
                line = "4";
                result = MediaAction.PickFromAlbum;
                await PickPhoto(page, returnBytesCropedArea, productType);
            }
        }
        catch (Exception ex)
        {
            var extra = new Dictionary<string, object>
            {
                {"Error", "PickOrShootPhoto: Line " + line }
            };
            logService.ReportError(ex, extra);
        }
    }

    #region Take, Pick, Select and Crop picture
    /// <summary>
    /// Opens the camera through the media helper. A null file means the user cancelled, and it
    /// returns without changes. A captured photo goes to the cropper marked as a new image.
    /// </summary>
    private async Task TakePhoto(PhotoBookPageV2 page, bool returnBytesCropedArea, ProductType productType)
    {
        var file = await mediaHelperService.TakePhoto(dialogService);
        // User canceled
        if (file == null)
        {
            return;
        }

        await CropImage(page, file, true, returnBytesCropedArea, productType);
    }

    /// <summary>
    /// Same flow as TakePhoto, but the file comes from the photo picker.
    /// </summary>
    private async Task PickPhoto(PhotoBookPageV2 page, bool returnBytesCropedArea, ProductType productType)
    {
        var file = await mediaHelperService.PickPhoto(dialogService);
        // User canceled
        if (file == null)
        {
            return;
        }

        await CropImage(page, file, true, returnBytesCropedArea, productType);
    }

    /// <summary>
    /// Reopens the cropper for the current image. It falls back to the cached file when no file is
    /// given and does nothing if there is neither. It passes the stored crop rectangle, which is
    /// zeroed first when resetCrop is true, as the starting selection.
    /// </summary>
    private async Task EditPicture(PhotoBookPageV2 page, FileResult mediaFile, ProductType productType, bool resetCrop = false, bool returnBytesCroppedArea = false)
    {
        if (mediaFile == null && !string.IsNullOrEmpty(page.ImageCacheName))
        {
            mediaFile = new FileResult(Path.Combine(BramezoGlobals.PrivMediaFolder(), page.ImageCacheName));
        }

        if (mediaFile == null)
        {
            return;
        }

        if (resetCrop)
        {
            page.CropLeft = 0;
            page.CropTop = 0;
            page.CropRight = 0;
            page.CropBottom = 0;
        }

        await CropImage(page, mediaFile, false, returnBytesCroppedArea, productType, new SKRect(page.CropLeft, page.CropTop, page.CropRight, page.CropBottom));
    }

    private async Task CropImage(PhotoBookPageV2 page, FileResult mediaFile, bool isNewImage, bool returnBytesCropedArea, ProductType productType, SKRect rectSelected = default)
    {
        // Compression is 80 and size labels are always shown. The format pickers appear only on
        // StandardPhoto pages. SetImageChanged marks new images, so callers can tell a replacement
        // from a re-crop.
        var model = new PhotoCropModel
        {
            Media = mediaFile,
            Compression = 80,
            ShowImageFormatPickers = page.PageTemplateType == PageTemplateType.StandardPhoto ? true : false,
            ShowSizeLabels = true,
            RectSelected = rectSelected,
            ReturnCoordinates = true,
            ReturnByteCropedArea = returnBytesCropedArea,
            SetImageChanged = isNewImage,
            ImageFormat = page.ImageFormatType,
            CompletionMessageToken = ImageCropMessageType.PhotoBookPictureMessage.ToString()
        };

        // Goes through every ImageFormatType value, so the cropper gets aspect and size limits for
        // each format the user can switch to. The data always uses standard print size.
        foreach (ImageFormatType imageFormatType in Enum.GetValues(typeof(ImageFormatType)))
        {
            var imgFormatData = GetPrintProductImageData(imageFormatType, page.PageTemplateType, new BookTemplateTypeMetaData(productType, PrintSize.Standard));
            switch (imageFormatType)
            {
                case ImageFormatType.Landscape:
                    model.AspectLandscape = new AspectModel
                    {
                        AspectRatio = imgFormatData.AspectRate,
                        MinWithSaveEnable = imgFormatData.MinWidth,
                        MinHeightSaveEnable = imgFormatData.MinHeight,
                        RecWithSaveEnable = imgFormatData.RecommendedWidth,
                        RecHeightSaveEnable = imgFormatData.RecommendedHeight
                    };
                    break;
                case ImageFormatType.Portrait:
                    model.AspectPortrait = new AspectModel
                    {
                        AspectRatio = imgFormatData.AspectRate,
                        MinWithSaveEnable = imgFormatData.MinWidth,
                        MinHeightSaveEnable = imgFormatData.MinHeight,
                        RecWithSaveEnable = imgFormatData.RecommendedWidth,
                        RecHeightSaveEnable = imgFormatData.RecommendedHeight
                    };
                    break;
                case ImageFormatType.Square:
                    model.AspectSquare = new AspectModel
                    {
                        AspectRatio = imgFormatData.AspectRate,
                        MinWithSaveEnable = imgFormatData.MinWidth,
                        MinHeightSaveEnable = imgFormatData.MinHeight,
                        RecWithSaveEnable = imgFormatData.RecommendedWidth,
                        RecHeightSaveEnable = imgFormatData.RecommendedHeight
                    };
                    break;
                case ImageFormatType.Fullscreen:
                    model.AspectFullScreen = new AspectModel
                    {
                        AspectRatio = imgFormatData.AspectRate,
                        MinWithSaveEnable = imgFormatData.MinWidth,
                        MinHeightSaveEnable = imgFormatData.MinHeight,
                        RecWithSaveEnable = imgFormatData.RecommendedWidth,
                        RecHeightSaveEnable = imgFormatData.RecommendedHeight
                    };
                    break;
            }

            // The page's current format also supplies the top-level aspect and size fields, which
            // set the cropper's starting state.
            if (imageFormatType == page.ImageFormatType)
            {
                model.AspectRatio = imgFormatData.AspectRate;
                model.MinWithSaveEnable = imgFormatData.MinWidth;
                model.MinHeightSaveEnable = imgFormatData.MinHeight;
                model.RecWithSaveEnable = imgFormatData.RecommendedWidth;
                model.RecHeightSaveEnable = imgFormatData.RecommendedHeight;
            }
        }

        // Opens the cropping page with the model. The method returns once navigation is done. It
        // does not wait for the crop; the model carries a completion message token for the crop
        // result.
        await platformFunctions.GoToAsync("PhotoCroppingView", new Dictionary<string, object>
        {
            { "PhotoCropModel", model }
        });
    }
        #endregion
        #endregion
    }
