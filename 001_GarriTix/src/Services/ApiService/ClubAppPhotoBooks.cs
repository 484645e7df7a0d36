/*
 * Handles the photobook calls of the club app REST API: it lists, loads, creates, copies, removes
 * and reorders photobooks, saves single pages with their images, and passes on a chunked upload.
 * Each call goes through the injected REST client. A failed response, or one with no data, becomes
 * a failed Result that carries the generic response. Returned books and pages get thumbnail sizes
 * based on the main display width, and loaded photobooks get a blank page inserted at index 1.
 * Copying chains loading, creating and per-page saving, and page saves keep local image cache
 * files in the private media folder in line with the server's cache names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.Devices;
using System.Threading.Tasks;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;
using System.Security.Cryptography;
using static System.Net.Mime.MediaTypeNames;
using EvriLia.Maui.Helpers;
using EvriLia.Maui.Models;
using Acr.UserDialogs;
using System.IO;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace GarriTix.Services.ApiService;

/// <summary>
/// All fields are readonly and set in the constructor, so each method is a separate request. The
/// only links between methods are CopyPhotoBook calling PhotoBookV2 and SavePhotoBookPage, and the
/// styling helpers shared by the loaders.
/// </summary>
public class ClubAppPhotoBooks : IClubAppPhotoBooks
{
    private readonly ISettingsService settingsService;
    private readonly ILogService logService;
    private readonly IMyRestClient restClient;
    /// <summary>
    /// Read once in the constructor. GetWelcomeText uses this copy, so a later change of the
    /// country setting does not affect welcome texts built by this instance.
    /// </summary>
    private readonly CountryEnum userCountry;
    private readonly IAnalyticsService analyticsService;


    public ClubAppPhotoBooks(ILogService logService, ISettingsService settingsService, IMyRestClient restClient, IAnalyticsService analyticsService)
    {
        this.settingsService = settingsService;
        this.restClient = restClient;
        this.userCountry = this.settingsService.UserCountry;
        this.analyticsService = analyticsService;
        this.logService = logService;
    }

    /// <summary>
    /// Fetches all photobooks in one GET. The widths are computed once and reused for every book.
    /// Each book gets the response-level PointBalance, so all books carry the same points value
    /// after styling.
    /// </summary>
    public async Task<Result<PhotoBooksV2Response>> PhotoBooksV2()
    {
        Result<PhotoBooksV2Response> result = await restClient.ExecuteGetAsync<PhotoBooksV2Response>("ClubApp.ful/api/v2/photobook/Photobooks");

        // A null Model counts as failure even when the call succeeded, so callers never get a
        // successful Result without data.
        if (!result.WasSuccessful || result.Model == null)
            return new Result<PhotoBooksV2Response>(result.GenericResponse, false);

        Tuple<double, double> widths = GetPageItemWidths();

        foreach (PhotoBookV2 photoBook in result.Model.PhotoBooks)
            StylePhotobook(photoBook, result.Model.PointBalance, widths);

        return new Result<PhotoBooksV2Response>(result.Model, true);
    }

    /// <summary>
    /// Picks the layout. Standard and generic photobooks get the 22-page layout when the backend
    /// flag is set, and the 29-page layout otherwise, including when BackendStatus is null. Every
    /// other template type becomes a single-page name tag. The created book is returned as the
    /// server sends it, without styling.
    /// </summary>
    public async Task<Result<PhotoBookV2>> AddPhotoBook(BookTemplateType bookTemplateType, string name)
    {
        if(bookTemplateType == BookTemplateType.PhotobookStandard || bookTemplateType == BookTemplateType.PhotobookGeneric)
        {
            if (BramezoGlobals.BackendStatus != null && BramezoGlobals.BackendStatus.LatestAppVersionIsLaterThen4_0_12)
                return await CreateNewPhotoBook(bookTemplateType, name);
            else
                return await CreateNewPhotoBook29(bookTemplateType, name);
        }
        else
            return await CreateNewNameTag(bookTemplateType, name);
    }

    /// <summary>
    /// Duplicates a photobook in three steps. It loads the source through PhotoBookV2, posts a
    /// page-for-page copy without ids or images to create the new book, then downloads each source
    /// page's images and saves them onto the matching new page. The dialog must be non-null because
    /// its Title is set for each page. The result holds the new book's id and a text listing image
    /// errors.
    /// </summary>
    public async Task<Result<Tuple<int, string>>> CopyPhotoBook(int photobookId, IProgressDialog dialog)
    {
        PhotoBookV2 newBook = new();
        newBook.Pages = new List<PhotoBookPageV2>();
        // The copy is always created as a standard photobook, whatever the source's template type.
        newBook.BookTemplateType = BookTemplateType.PhotobookStandard;

        Result<PhotoBookV2> resultBook = await PhotoBookV2(photobookId);

        if (!resultBook.WasSuccessful || resultBook.Model == null)
        {
            // When the source book cannot be loaded, the result is flagged as failed and carries
            // the generic response.
            return new Result<Tuple<int, string>>(resultBook.GenericResponse, false);
        }

        foreach (PhotoBookPageV2 pageTemplate in resultBook.Model.Pages)
        {
            // Ids are zeroed and all image fields cleared so each clone is posted as a new page
            // with no image data. Images are attached afterwards, one page at a time.
            PhotoBookPageV2 newPage = pageTemplate.Clone();
            newPage.PhotoBookPageId = 0;
            newPage.PhotobookRefId = 0;
            newPage.Image = "";
            newPage.ImageCacheName = "";
            newPage.PageThumbnailCacheName = "";
            newPage.PageThumbnail = "";
            // PhotoBookV2 inserts a client-side blank page into loaded photobooks, so EmptyPage
            // pages are left out here and never created on the server.
            if (newPage.PageTemplateType != PageTemplateType.EmptyPage)
                newBook.Pages.Add(newPage);
        }

        // The copy goes through the same AddPhotobook endpoint as new books. Its response supplies
        // the new book's id and the pages that the image loop saves into.
        Result<PhotoBookV2> result = await restClient.ExecutePostAsync<PhotoBookV2>("ClubApp.ful/api/v2/photobook/AddPhotobook", newBook);

        if (!result.WasSuccessful || result.Model == null)
            return new Result<Tuple<int, string>>(result.GenericResponse, false);

        // Analytics
        analyticsService.LogEvent("DublicatePhotoBook");

        // Gets one entry per page whose image download threw. It stays empty when every download
        // worked.
        string errorString = "";

        // One downloader serves all pages and is disposed after the loop.
        using (ImageDownloader fileHelper = new ImageDownloader())
        {        
            // Loops over the pages the server returned for the new book, so each save targets the
            // new page rather than the source page.
            foreach (PhotoBookPageV2 page in result.Model.Pages)
            {
                dialog.Title = string.Format(AppResources.Copy_Page_Nr, page.PageNumber.ToString());

                // Matches source pages by PageNumber, and First throws if no source page has that
                // number. The blank page inserted at index 1 also has PageNumber 1, so when the
                // page at index 0 is number 1, that page is the one returned.
                PhotoBookPageV2? orgPage = resultBook.Model.Pages.First(x => x.PageNumber == page.PageNumber);
                string imageString64 = "";
                string previewString64 = "";
                // If a download throws, the error is logged, added to errorString, and the loop
                // goes on. The page is still saved with whichever strings were filled, and an
                // empty string makes SavePhotoBookPage send null for that image.
                try
                {
                    if (!string.IsNullOrEmpty(orgPage.PageThumbnail))
                    {
                        var previewBytes = await fileHelper.DownloadImage(orgPage.PageThumbnail);
                        previewString64 = Convert.ToBase64String(previewBytes);
                    }
                    if (!string.IsNullOrEmpty(orgPage.Image))
                    {
                        var imageBytes = await fileHelper.DownloadImage(orgPage.Image);
                        imageString64 = Convert.ToBase64String(imageBytes);
                    }
                }
                catch (Exception ex)
                {
                    logService.ReportError(ex, "CopyPhotoBook");
                    errorString += "Error copy page images for page " + orgPage.PageNumberText + Environment.NewLine + ex.Message + Environment.NewLine;
                }
                
                // Saves run one after another. A save that returns a failed Result adds nothing to
                // errorString, and the loop continues.
                await SavePhotoBookPage(page, imageString64, previewString64);
            }
        }

        // Success is reported even when the error text is not empty, so callers must read Item2 to
        // learn about missing images.
        return new Result<Tuple<int, string>>(new Tuple<int, string>(result.Model.PhotoBookId, errorString), true);
    }

    /// <summary>
    /// Loads one photobook by id and styles it. Passing the book's own BrivanoPoints as the balance
    /// leaves that value as the server sent it. StylePhotobook still sets the sizes and, for
    /// photobooks, inserts the blank page, which callers must drop before posting pages back, as
    /// CopyPhotoBook does.
    /// </summary>
    public async Task<Result<PhotoBookV2>> PhotoBookV2(int photobookId)
    {
        Dictionary<string, string> urlParameters = new Dictionary<string, string>() { { "photobookId", photobookId.ToString() } };

        Result<PhotoBookV2> result = await restClient.ExecuteGetAsync<PhotoBookV2>("ClubApp.ful/api/v2/photobook/Photobook", urlParameters);
        Tuple<double, double> widths = GetPageItemWidths();
        if (!result.WasSuccessful || result.Model == null)
            return new Result<PhotoBookV2>(result.GenericResponse, false);

        StylePhotobook(result.Model, result.Model.BrivanoPoints, widths);

        return new Result<PhotoBookV2>(result.Model, true);
    }

    /// <summary>
    /// Posts one page with its images as Base64 strings, then copies the images into local cache
    /// files named after the server's cache names. The page passed in is changed: its Image and
    /// PageThumbnail become the sent strings or null, and its cache names are updated. The returned
    /// page is the server's copy, styled with the current widths.
    /// </summary>
    public async Task<Result<PhotoBookPageV2>> SavePhotoBookPage(PhotoBookPageV2 photoBookPage, string byte64ImageString, string byte64PreviewString)
    {
        LocalFilesHelper fileHelper = new LocalFilesHelper();

        // Add Base64 string
        photoBookPage.Image = !string.IsNullOrEmpty(byte64ImageString) ? byte64ImageString : null;
        // Empty strings become null, so a page sent without new images carries no image fields in
        // the post body.
        photoBookPage.PageThumbnail = !string.IsNullOrEmpty(byte64PreviewString) ? byte64PreviewString : null;

        Result<PhotoBookPageV2> result = await restClient.ExecutePostAsync<PhotoBookPageV2>("ClubApp.ful/api/v2/photobook/SavePhotobookPage", photoBookPage);

        if (!result.WasSuccessful || result.Model == null)
            return new Result<PhotoBookPageV2>(result.GenericResponse, false);

        // Local files are touched only for images that were sent. If the server's cache name
        // differs from the page's old one, the old file is deleted first, so the media folder does
        // not keep a stale copy. When the names match, nothing is deleted before the write.
        if (!string.IsNullOrEmpty(byte64ImageString))
        {
            if (!string.IsNullOrEmpty(photoBookPage.ImageCacheName) && photoBookPage.ImageCacheName != result.Model.ImageCacheName)
                fileHelper.DeleteFile(Path.Combine(BramezoGlobals.PrivMediaFolder(), photoBookPage.ImageCacheName));

            // Stores the name returned by the helper as the page's cache name, so later deletes in
            // this class point at that file.
            photoBookPage.ImageCacheName = fileHelper.SaveBase64StringAsLocalFile(byte64ImageString, result.Model.ImageCacheName, BramezoGlobals.PrivMediaFolder(), false);
        }

        if (!string.IsNullOrEmpty(byte64PreviewString))
        {
            if (!string.IsNullOrEmpty(photoBookPage.PageThumbnailCacheName) && photoBookPage.PageThumbnailCacheName != result.Model.PageThumbnailCacheName)
                fileHelper.DeleteFile(Path.Combine(BramezoGlobals.PrivMediaFolder(), photoBookPage.PageThumbnailCacheName));

            photoBookPage.PageThumbnailCacheName = fileHelper.SaveBase64StringAsLocalFile(byte64PreviewString, result.Model.PageThumbnailCacheName, BramezoGlobals.PrivMediaFolder(), false);
        }

        Tuple<double, double> widths = GetPageItemWidths();
        StylePhotobookPage(result.Model, widths.Item1, widths.Item2);

        return new Result<PhotoBookPageV2>(result.Model, true);
    }

    /// <summary>
    /// Removes a photobook on the server, then deletes the cached image and thumbnail files of the
    /// pages in the given book object. Only pages present in book.Pages are cleaned, so the
    /// caller's copy of the book decides which local files are removed.
    /// </summary>
    public async Task<Result<bool>> RemovePhotoBook(PhotoBookV2 book)
    {
        LocalFilesHelper fileHelper = new LocalFilesHelper();

        Dictionary<string, string> urlParameters = new Dictionary<string, string>() { { "photobookId", book.PhotoBookId.ToString() } };

        Result<bool> result = await restClient.ExecutePostAsync<bool>("ClubApp.ful/api/v2/photobook/RemovePhotobook", null, urlParameters);

        // A failed removal is returned with the success flag set to false, and the local
        // files are kept because the method returns before the delete loop.
        if (!result.WasSuccessful)
            return new Result<bool>(result.GenericResponse, false);

        //remove local images
        foreach (PhotoBookPageV2 page in book.Pages)
        {
            // Pages with an empty cache name have no local file, so they are skipped.
            if (!string.IsNullOrEmpty(page.ImageCacheName))
                fileHelper.DeleteFile(Path.Combine(BramezoGlobals.PrivMediaFolder(), page.ImageCacheName));
            if (!string.IsNullOrEmpty(page.PageThumbnailCacheName))
                fileHelper.DeleteFile(Path.Combine(BramezoGlobals.PrivMediaFolder(), page.PageThumbnailCacheName));
        }
        return new Result<bool>(true);
    }

    /// <summary>
    /// Sends the start and target page ids in a PUT. The server applies the reorder, and only
    /// success or failure comes back.
    /// </summary>
    public async Task<Result<bool>> ChangePageOrder(int photoBookId, int startPhotoBookPageId, int toPhotoBookPageId)
    {
        ChangePhotobookPageOrderRequest request = new ChangePhotobookPageOrderRequest() { StartPhotoBookPageId = startPhotoBookPageId, ToPhotoBookPageId = toPhotoBookPageId };
        Result<bool> result = await restClient.ExecutePutBoolAsync("ClubApp.ful/api/v2/photobook/ChangePageOrder", request);

        if (!result.WasSuccessful)
            return new Result<bool>(result.GenericResponse, false);

        return new Result<bool>(true);
    }

    /// <summary>
    /// Builds a one-page name tag titled with the given name, with fixed colour theme and
    /// ExtraField values. It then posts it through the same AddPhotobook endpoint as photobooks.
    /// </summary>
    private async Task<Result<PhotoBookV2>> CreateNewNameTag(BookTemplateType bookTemplateType, string name)
    {
        PhotoBookV2 newBook = new();
        newBook.Pages = new List<PhotoBookPageV2>();
        newBook.BookTemplateType = bookTemplateType;
        newBook.Pages.Add(new PhotoBookPageV2()
        {
            PageTemplateType = PageTemplateType.NameTag30X13,
            PageNumber = 1,
            ImageFormatType = ImageFormatType.ImageAndTitle,
            Title = name,
            ColorThemeType = ColorThemeType.White,
            ExtraField1 = "GarriTix.Resources.EmbeddedImages.PrintProduct.Motifs.Animal.ladybug.png",
            ExtraField2 = "#B3DBF1|#A7CF93"
        });

        Result<PhotoBookV2> result = await restClient.ExecutePostAsync<PhotoBookV2>("ClubApp.ful/api/v2/photobook/AddPhotobook", newBook);

        if (!result.WasSuccessful || result.Model == null)
            return new Result<PhotoBookV2>(result.GenericResponse, false);

        return new Result<PhotoBookV2>(result.Model, true);
    }


    /// <summary>
    /// Builds the 22-page layout. Standard has the cover on page 1, welcome on 2, my-info on 3,
    /// photo pages 4 to 21 (18 pages) and the back cover on 22. Generic has the cover on 1, photo
    /// pages 2 to 21 (20 pages) and the back cover on 22. Only standard photo pages get default
    /// titles; generic photo pages get an empty title and an image-only format.
    /// </summary>
    private async Task<Result<PhotoBookV2>> CreateNewPhotoBook(BookTemplateType bookTemplateType, string name)
    {
        PhotoBookV2 newBook = new();
        newBook.Pages = new List<PhotoBookPageV2>();
        newBook.BookTemplateType = bookTemplateType;
        newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.CoverFront, PageNumber = 1, ImageFormatType = ImageFormatType.ImageAndTitle, Title = name, ColorThemeType = ColorThemeType.White});

        if (bookTemplateType == BookTemplateType.PhotobookStandard)
        {
            newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.WelcomeStandard, PageNumber = 2, ImageFormatType = ImageFormatType.TitleAndText, Title = DefaultTitle(2, PageTemplateType.WelcomeStandard), Text = GetWelcomeText(), ColorThemeType = ColorThemeType.White  });
            newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.MyInfoStandard, PageNumber = 3, ImageFormatType = ImageFormatType.Title, Title = DefaultTitle(3, PageTemplateType.MyInfoStandard), ColorThemeType = ColorThemeType.White });
        }

        // The loop's bound of 22 is exclusive, so the back cover can take page number 22 right
        // after the last photo page.
        int firstIndex = bookTemplateType == BookTemplateType.PhotobookStandard ? 4 : 2;
        for (int pageNr = firstIndex; pageNr < 22; pageNr++)
        {
            newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.StandardPhoto, PageNumber = pageNr, ImageFormatType = bookTemplateType == BookTemplateType.PhotobookStandard ? ImageFormatType.Title : ImageFormatType.Image, Title = bookTemplateType == BookTemplateType.PhotobookStandard ? DefaultTitle(pageNr, PageTemplateType.StandardPhoto) : "", ColorThemeType = ColorThemeType.White  });
        }

        newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.CoverBack, PageNumber = 22, ImageFormatType = ImageFormatType.Title, Title = DefaultTitle(22, PageTemplateType.CoverBack), ColorThemeType = ColorThemeType.White  });

        Result<PhotoBookV2> result = await restClient.ExecutePostAsync<PhotoBookV2>("ClubApp.ful/api/v2/photobook/AddPhotobook", newBook);

        if (!result.WasSuccessful || result.Model == null)
            return new Result<PhotoBookV2>(result.GenericResponse, false);

        return new Result<PhotoBookV2>(result.Model, true);
    }

    /// <summary>
    /// Builds the 29-page layout used when the backend flag is not set. Standard has the cover on
    /// 1, welcome on 2, emoji on 3, my-info on 4, photo pages 5 to 28 (24 pages) and the back cover
    /// on 29. Generic has the cover on 1, photo pages 2 to 28 (27 pages) and the back cover on 29.
    /// DefaultTitle29 has no case for page 4, so the my-info page gets an empty title.
    /// </summary>
    private async Task<Result<PhotoBookV2>> CreateNewPhotoBook29(BookTemplateType bookTemplateType, string name)
    {
        PhotoBookV2 newBook = new();
        newBook.Pages = new List<PhotoBookPageV2>();
        newBook.BookTemplateType = bookTemplateType;
        newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.CoverFront, PageNumber = 1, ImageFormatType = ImageFormatType.ImageAndTitle, Title = name, ColorThemeType = ColorThemeType.White  });

        if (bookTemplateType == BookTemplateType.PhotobookStandard)
        {
            newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.WelcomeStandard, PageNumber = 2, ImageFormatType = ImageFormatType.TitleAndText, Title = DefaultTitle29(2, PageTemplateType.WelcomeStandard), Text = GetWelcomeText(), ColorThemeType = ColorThemeType.White  });
            newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.EmojiStandard, PageNumber = 3, ImageFormatType = ImageFormatType.Image, Title = "",ColorThemeType = ColorThemeType.White  });
            newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.MyInfoStandard, PageNumber = 4, ImageFormatType = ImageFormatType.Title, Title = DefaultTitle29(4, PageTemplateType.MyInfoStandard), ColorThemeType = ColorThemeType.White });
        }

        int firstIndex = bookTemplateType == BookTemplateType.PhotobookStandard ? 5 : 2;
        // The bound of 29 is exclusive, leaving page number 29 for the back cover added below.
        for (int pageNr = firstIndex; pageNr < 29; pageNr++)
        {
            newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.StandardPhoto, PageNumber = pageNr, ImageFormatType = bookTemplateType == BookTemplateType.PhotobookStandard ? ImageFormatType.Title : ImageFormatType.Image, Title = bookTemplateType == BookTemplateType.PhotobookStandard ? DefaultTitle29(pageNr, PageTemplateType.StandardPhoto) : "", ColorThemeType = ColorThemeType.White  });
        }

        newBook.Pages.Add(new PhotoBookPageV2() { PageTemplateType = PageTemplateType.CoverBack, PageNumber = 29, ImageFormatType = ImageFormatType.Title, Title = DefaultTitle29(29, PageTemplateType.CoverBack), ColorThemeType = ColorThemeType.White  });

        Result<PhotoBookV2> result = await restClient.ExecutePostAsync<PhotoBookV2>("ClubApp.ful/api/v2/photobook/AddPhotobook", newBook);

        if (!result.WasSuccessful || result.Model == null)
            return new Result<PhotoBookV2>(result.GenericResponse, false);

        return new Result<PhotoBookV2>(result.Model, true);
    }

    /// <summary>
    /// Sets square thumbnails. Covers and name tags take the full item width from
    /// GetPageItemWidths, and all other pages take the half-row width. It always returns true.
    /// </summary>
    private bool StylePhotobookPage(PhotoBookPageV2 page, double widthMargin16Item16, double widthMargin16Item8Item16)
    {
        if (page.PageTemplateType == PageTemplateType.CoverFront || page.PageTemplateType == PageTemplateType.CoverBack || page.PageTemplateType == PageTemplateType.NameTag30X13)
        {
            page.ThumbnailHeight = widthMargin16Item16;
            page.ThumbnailWidth = widthMargin16Item16;
        }
        else
        {
            page.ThumbnailHeight =  widthMargin16Item8Item16;
            page.ThumbnailWidth = widthMargin16Item8Item16;
        }
        return true;
    }

    /// <summary>
    /// Returns the full usable width and the width of one of two items side by side, in
    /// device-independent units. The first is display pixels divided by density, minus 32; the
    /// second is half of that, minus 8. For example, 1080 pixels at density 2.625 gives 411.43 - 32
    /// = 379.43, and 379.43 / 2 - 8 = 181.71.
    /// </summary>
    public Tuple<double, double> GetPageItemWidths()
    {
        var displayInfo = DeviceDisplay.MainDisplayInfo;
        double width = displayInfo.Width / displayInfo.Density - 32;
        double width0_8 = width / 2 - 8;

        return new Tuple<double, double>(width, width0_8);
    }

    /// <summary>
    /// Applies the points value and list sizes to a book, with a fixed thumbnail height of 92 and a
    /// width that follows the display. For photobooks, a blank EmptyPage with PageNumber 1 is
    /// inserted at index 1, which needs at least one page already in the list. It is inserted
    /// before the sizing loop, so it gets sized as well.
    /// </summary>
    private bool StylePhotobook(PhotoBookV2 book, int pointBalance, Tuple<double, double> widths)
    {
        //overall garriTixPoints
        book.BrivanoPoints = pointBalance;

        //sizes
        book.ThumbnailWidth = widths.Item1;
        book.ThumbnailHeight = 92;

        //add the blank page when photobook
        if (book.ProductType== ProductType.Photobook)
            book.Pages.Insert(1, new PhotoBookPageV2() { PageTemplateType = PageTemplateType.EmptyPage, PageNumber = 1, ImageFormatType = ImageFormatType.Image, Title = AppResources.Blank_Page, Text = "", ColorThemeType = ColorThemeType.White });

        //for pages
        foreach (PhotoBookPageV2 page in book.Pages)
        {
            // Every page, including the inserted blank page, is sized by template type.
            StylePhotobookPage(page, widths.Item1, widths.Item2);
        }

        return true;
    }

    /// <summary>
    /// Gives default titles for the 22-page layout. Welcome pages get the welcome resource, and
    /// emoji, my-info and photo pages get a resource chosen by page number. Page 3 maps to the
    /// PageNr_6 resource, page 4 to PageNr_7, and so on up to page 21, which maps to PageNr_22. A
    /// page number with no case, a back cover or any other type gives an empty string.
    /// </summary>
    private string DefaultTitle(int pageNumber, PageTemplateType pageTemplateType)
    {
        if (pageTemplateType == PageTemplateType.WelcomeStandard)
            return AppResources.Welcome;
        else if (pageTemplateType == PageTemplateType.EmojiStandard ||  pageTemplateType == PageTemplateType.MyInfoStandard || pageTemplateType == PageTemplateType.StandardPhoto)
        {
            switch (pageNumber)
            {
                case 3:
                    return AppResources.Photobook_Page_Default_Title_PageNr_6;
                case 4:
                    return AppResources.Photobook_Page_Default_Title_PageNr_7;
                case 5:
                    return AppResources.Photobook_Page_Default_Title_PageNr_8;
                case 6:
                    return AppResources.Photobook_Page_Default_Title_PageNr_9;
                case 7:
                    return AppResources.Photobook_Page_Default_Title_PageNr_10;
                case 8:
                    return AppResources.Photobook_Page_Default_Title_PageNr_11;
                case 9:
                    return AppResources.Photobook_Page_Default_Title_PageNr_12;
                case 10:
                    return AppResources.Photobook_Page_Default_Title_PageNr_14;
                case 11:
                    return AppResources.Photobook_Page_Default_Title_PageNr_15;
                case 12:
                    return AppResources.Photobook_Page_Default_Title_PageNr_18;
                case 13:
                    return AppResources.Photobook_Page_Default_Title_PageNr_21;
                case 14:
                    return AppResources.Photobook_Page_Default_Title_PageNr_23;
                case 15:
                    return AppResources.Photobook_Page_Default_Title_PageNr_24;
                case 16:
                    return AppResources.Photobook_Page_Default_Title_PageNr_25;
                case 17:
                    return AppResources.Photobook_Page_Default_Title_PageNr_26;
                case 18:
                    return AppResources.Photobook_Page_Default_Title_PageNr_27;
                case 19:
                    return AppResources.Photobook_Page_Default_Title_PageNr_28;
                case 20:
                    return AppResources.Photobook_Page_Default_Title_PageNr_29;
                case 21:
                    return AppResources.Photobook_Page_Default_Title_PageNr_22;
            }
        }
        else if(pageTemplateType == PageTemplateType.CoverBack)
        {
            return "";
        }
        return "";
    }

    /// <summary>
    /// Uses the same scheme for the 29-page layout, with cases for pages 5 to 28. Page 5 maps to
    /// the PageNr_6 resource and each following page to the next resource, so page 28 gets
    /// PageNr_29. Lower page numbers, including the my-info page 4, fall out of the switch and get
    /// an empty title.
    /// </summary>
    private string DefaultTitle29(int pageNumber, PageTemplateType pageTemplateType)
    {
        if (pageTemplateType == PageTemplateType.WelcomeStandard)
            return AppResources.Welcome;
        else if (pageTemplateType == PageTemplateType.EmojiStandard || pageTemplateType == PageTemplateType.MyInfoStandard || pageTemplateType == PageTemplateType.StandardPhoto)
        {
            switch (pageNumber)
            {
                case 5:
                    return AppResources.Photobook_Page_Default_Title_PageNr_6;
                case 6:
                    return AppResources.Photobook_Page_Default_Title_PageNr_7;
                case 7:
                    return AppResources.Photobook_Page_Default_Title_PageNr_8;
                case 8:
                    return AppResources.Photobook_Page_Default_Title_PageNr_9;
                case 9:
                    return AppResources.Photobook_Page_Default_Title_PageNr_10;
                case 10:
                    return AppResources.Photobook_Page_Default_Title_PageNr_11;
                case 11:
                    return AppResources.Photobook_Page_Default_Title_PageNr_12;
                case 12:
                    return AppResources.Photobook_Page_Default_Title_PageNr_13;
                case 13:
                    return AppResources.Photobook_Page_Default_Title_PageNr_14;
                case 14:
                    return AppResources.Photobook_Page_Default_Title_PageNr_15;
                case 15:
                    return AppResources.Photobook_Page_Default_Title_PageNr_16;
                case 16:
                    return AppResources.Photobook_Page_Default_Title_PageNr_17;
                case 17:
                    return AppResources.Photobook_Page_Default_Title_PageNr_18;
                case 18:
                    return AppResources.Photobook_Page_Default_Title_PageNr_19;
                case 19:
                    return AppResources.Photobook_Page_Default_Title_PageNr_20;
                case 20:
                    return AppResources.Photobook_Page_Default_Title_PageNr_21;
                case 21:
                    return AppResources.Photobook_Page_Default_Title_PageNr_22;
                case 22:
                    return AppResources.Photobook_Page_Default_Title_PageNr_23;
                case 23:
                    return AppResources.Photobook_Page_Default_Title_PageNr_24;
                case 24:
                    return AppResources.Photobook_Page_Default_Title_PageNr_25;
                case 25:
                    return AppResources.Photobook_Page_Default_Title_PageNr_26;
                case 26:
                    return AppResources.Photobook_Page_Default_Title_PageNr_27;
                case 27:
                    return AppResources.Photobook_Page_Default_Title_PageNr_28;
                case 28:
                    return AppResources.Photobook_Page_Default_Title_PageNr_29;
            }
        }
        else if (pageTemplateType == PageTemplateType.CoverBack)
        {
            return "";
        }
        return "";
    }

    /// <summary>
    /// Returns the welcome page text for the country captured at construction. Sweden and every
    /// country without its own case get the Swedish text. Lines are separated by CRLF, with a blank
    /// line between stanzas.
    /// </summary>
    private string GetWelcomeText()
    {
        switch (userCountry)
        {
            case CountryEnum.Denmark:
                return "Velkommen som den du er\r\nog som den du kommer til at blive\r\n\r\nVelkommen til at lære\r\nmen også til at lege\r\n\r\nVelkommen til piger, drenge\r\nog alle der imellem\r\n\r\nVelkommen til naturen\r\nog ansvaret til at tage hånd om den\r\n\r\nVelkommen til venner\r\nsom ligner dig... eller ikke\r\n\r\nVelkommen til fortællinger\r\nsom er værd at mindes\r\n\r\nVelkommen til dig som kan\r\nmen også til dig, som formår mindre\r\n\r\nVelkommen til kærlighed\r\nmed præcis den du ønsker\r\n\r\nVelkommen til friheden til\r\nat vælge den vej, som bliver din";
            case CountryEnum.Norway:
                return "Velkommen som den du er\r\nog som den du kommer til å bli\r\n\r\nVelkommen til å lære\r\nmen også til å leke\r\n\r\nVelkommen til jenter, gutter\r\nog til dere alle sammen\r\n\r\nVelkommen til naturen\r\nog ansvaret for å ta hånd om den\r\n\r\nVelkommen til venner\r\nsom ser ut som deg... eller ikke\r\n\r\nVelkommen til eventyr\r\nsom er verdt å minnes\r\n\r\nVelkommen til deg som kan\r\nmen også til deg som forstår mindre\r\n\r\nVelkommen til kjærlighet\r\nmed hvem du vil\r\n\r\nVelkommen til frihet\r\ntil å velge den veien som kommer til å bli din";
            case CountryEnum.Finland:
                return "Tule sellaisena kuin olet\r\n ja tulet olemaan\r\n\r\nTule oppimaan uutta\r\n ja kokemaan leikin riemua suurta\r\n\r\nTule luontoon luonnonlapsi,\r\n ota vastuu siitä omaksi\r\n\r\nTule ja ota rinnallesi ystäviä,\r\n vaikka he olisivat erilaisia kuin sinä\r\n\r\nTule kenen kanssa tahansa \r\n rakkaus kokemaan\r\n\r\nTule vapauteen, \r\n lähde valitsemaasi polkua kulkemaan.";
            case CountryEnum.Sweden:
            default:
                return "Välkommen som den du är\r\noch som den du kommer att bli\r\n\r\nVälkommen till att lära\r\nmen också till att leka\r\n\r\nVälkommen till tjejer, killar\r\noch alla däremellan\r\n\r\nVälkommen till naturen\r\noch ansvaret att ta hand om den\r\n\r\nVälkommen till kompisar\r\nsom ser ut som du... eller inte\r\n\r\nVälkommen till sagor\r\nvärda att minnas\r\n\r\nVälkommen till dig som kan\r\nmen också till dig som förmår mindre\r\n\r\nVälkommen till kärlek\r\nmed precis vem du vill\r\n\r\nVälkommen till frihet\r\natt välja den väg som kommer bli din";
        }
    }

    /// <summary>
    /// Requests a key from the server for the chunked upload. The class keeps no upload state, so
    /// the key and chunk messages pass through the caller, and the order of UploadChunk and
    /// FinishUpload calls is up to the caller.
    /// </summary>
    public async Task<Result<StringModel>> UploadKey()
    {
        Result<StringModel> result = await restClient.ExecuteGetAsync<StringModel>("ClubApp.ful/api/v2/photobook/UploadKey");

        if (!result.WasSuccessful || result.Model == null)
            return new Result<StringModel>(result.GenericResponse, false);

        return new Result<StringModel>(result.Model, true);
    }

    /// <summary>
    /// Posts one chunk and reduces the response to success or failure. On success the value is
    /// always true, since the server's own boolean is not passed on.
    /// </summary>
    public async Task<Result<bool>> UploadChunk(UploadChunk uploadChunk)
    {
        Result<bool> result = await restClient.ExecutePostBoolAsync("ClubApp.ful/api/v2/photobook/UploadChunk", uploadChunk);

        if (!result.WasSuccessful)
            return new Result<bool>(result.GenericResponse, false);

        return new Result<bool>(true, true);
    }

    /// <summary>
    /// Tells the server the upload is finished, with the same success-or-failure mapping as
    /// UploadChunk.
    /// </summary>
    public async Task<Result<bool>> FinishUpload(UploadChunkMsg uploadChunkMsg)
    {
        Result<bool> result = await restClient.ExecutePostBoolAsync("ClubApp.ful/api/v2/photobook/FinishUpload", uploadChunkMsg);

        if (!result.WasSuccessful)
            return new Result<bool>(result.GenericResponse, false);

        return new Result<bool>(true, true);
    }
}
