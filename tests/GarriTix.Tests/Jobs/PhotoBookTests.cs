// Jobs J40-J47, J66, J68: photo books (browse, create, edit, preview, order, cart, delete), the local PDF and the web viewers.
using System.Text.Json.Nodes;
using EvriLia.Maui.Models;
using GarriTix.Tests.App;
using GarriTix.ViewModels.PhotoBook;
using GarriTix.ViewModels.Story;
using GarriTix.Services.ApiService.Models;
using SkiaSharp;
using Xunit;

namespace GarriTix.Tests.Jobs;

/// <summary>
/// Both test classes here use the xUnit collection named App, so xUnit runs their tests one after
/// another and never in parallel with each other.
/// </summary>
[Collection("App")]
public class PhotoBookTests
{
    // The member on the photo book tab (the first visit's intro closed), with the given books in the backend.
    static AppSession OnPhotoBookTab(params Action<AppSession>[] books)
    {
        // The books are added to the backend before the tab is opened, so the tab's first load
        // already sees them.
        var app = AppSession.StartLoggedIn();
        // Each action runs in the order given, so a later action can rely on data that an earlier
        // one added, such as the cart entry in J45 that reads the stored book.
        foreach (var book in books)
            book(app);
        app.Do("tap PhotoBook");
        app.Do("tap Continue"); // the first visit's intro
        return app;
    }

    // A book's menu on My products: the icon at the right of its card (the n-th card).
    static void Menu(AppSession app, string answer, int card = 1)
    {
        // The number after # chooses which matching card is tapped, so card 2 is the second book
        // on the list; the answer then picks the menu entry by its text.
        app.Do("tap \uEA4F#" + card);
        app.Do("answer " + answer);
    }

    // A book as the app stores it: front cover, photo pages in the given format, back cover; a finished book has a photo on every
    // page, which the phone downloads from the stand-in's https address.
    static Action<AppSession> Book(string title, bool finished = false, bool ordered = false, ImageFormatType format = ImageFormatType.Square) => app =>
    {
        // The book and each of its pages get separate ids from the same store counter.
        var (st, id) = (app.Store, app.Store.NewId());
        var pages = new JsonArray();
        // There are 22 pages in all: page 1 is the front cover, page 22 is the back cover, and
        // pages 2 to 21 are the 20 photo pages that J45 counts in the order PDF.
        for (var n = 1; n <= 22; n++)
        {
            var type = n == 1 ? PageTemplateType.CoverFront : n == 22 ? PageTemplateType.CoverBack : PageTemplateType.StandardPhoto;
            // Only the front cover carries the title, and every page starts with the White theme.
            var page = new JsonObject
            {
                ["PhotoBookPageId"] = st.NewId(), ["PhotobookRefId"] = id, ["PageNumber"] = n, ["PageTemplateType"] = (int)type, ["Title"] = n == 1 ? title : "",
                ["ImageFormatType"] = (int)(type == PageTemplateType.StandardPhoto ? format : ImageFormatType.ImageAndTitle), ["ColorThemeType"] = (int)ColorThemeType.White
            };
            // Every page of a finished book, covers included, gets its own 1800x1800 image and its
            // own thumbnail; with book id 7, page 3 stores "b7p3Image.jpg" and
            // "b7p3PageThumbnail.jpg". An unfinished book's pages have no image keys at all.
            if (finished)
                foreach (var key in new[] { "Image", "PageThumbnail" })
                {
                    // The Image field holds the full address, and the CacheName field holds the
                    // bare name that the tests use as the key into Media.
                    var name = $"b{id}p{n}{key}.jpg";
                    st.Media[name] = Jpeg(1800, 1800);
                    (page[key], page[key + "CacheName"]) = (st.MediaBase + "media/" + name, name);
                }
            pages.Add(page);
        }
        // Books are listed per member id, and the list is created with the member's first book;
        // list order is the order of adding, which J40 relies on when it reads index 0.
        if (!st.Books.TryGetValue(app.Member.Id, out var list))
            st.Books[app.Member.Id] = list = new();
        // HasPlacedOrder decides whether the book appears under Ongoing or under Ordered, as J40
        // checks.
        list.Add(new JsonObject { ["PhotoBookId"] = id, ["BookTemplateType"] = (int)BookTemplateType.PhotobookGeneric, ["HasPlacedOrder"] = ordered, ["LastModifiedDate"] = DateTime.Now, ["Pages"] = pages });
    };

    // A demo tester (the app offers name tags to these members only).
    static void Demo(AppSession app) => app.Host.Run(() => ((GarriTix.Services.IMemberService)app.Host.Services.GetService(typeof(GarriTix.Services.IMemberService))).GetUserDetails().Email = app.Member.Email = "demo.tester01@mail.example");

    /// <summary>
    /// A single solid colour lets J41 check a thumbnail's centre pixel against CornflowerBlue; 80
    /// is the JPEG quality.
    /// </summary>
    internal static byte[] Jpeg(int width, int height)
    {
        using var bitmap = new SKBitmap(width, height);
        bitmap.Erase(SKColors.CornflowerBlue);
        return bitmap.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray();
    }

    /// <summary>
    /// Each call makes a new temporary directory, so two pictures with the same name, such as
    /// cover.jpg in separate CreateBook calls, never overwrite each other. The full path is
    /// returned for the pick command.
    /// </summary>
    internal static string Picture(string name, byte[] data)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("garritix-pick").FullName, name);
        File.WriteAllBytes(path, data);
        return path;
    }

    // The photos a PDF page shows: the widths of its images (also inside a form) larger than the 64-pixel placeholders.
    static IEnumerable<int> Photos(PdfSharp.Pdf.PdfDictionary d) => d.Elements.GetDictionary("/Resources")?.Elements.GetDictionary("/XObject")?.Elements.Values
        .Select(x => (PdfSharp.Pdf.PdfDictionary)((PdfSharp.Pdf.Advanced.PdfReference)x).Value)
        .SelectMany(x => x.Elements.GetInteger("/Width") > 64 ? [x.Elements.GetInteger("/Width")] : Photos(x)) ?? [];
    /// <summary>
    /// Import mode is enough here, because the tests only read page images and page counts.
    /// </summary>
    static PdfSharp.Pdf.PdfDocument Pdf(byte[] data) => PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(data), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);

    /// <summary>
    /// Single fails unless the member has exactly one book, which J47 uses to show that only one
    /// book remains after the delete.
    /// </summary>
    static JsonObject StoredBook(AppSession app) => app.Store.Books[app.Member.Id].Single();
    /// <summary>
    /// The page is found by its PageNumber, not by its array position, so pages that a drag has
    /// renumbered are still found.
    /// </summary>
    static JsonObject StoredPage(AppSession app, int number) => (JsonObject)StoredBook(app)["Pages"]!.AsArray().Single(p => (int)p!["PageNumber"]! == number);

    // Photo book wizard by taps: the Create New tile, the book type (the box switches between its two kinds), the cover's title and
    // picture, the photos from the gallery.
    static void CreateBook(AppSession app, string title, params string[] pictures)
    {
        app.Do("tap Photo Book");
        app.Do("tap Use The My First Year Template");
        // After the template tile is tapped, the second of the two radio buttons is checked and
        // the first is not.
        Assert.Equal([false, true], app.Host.Run(() => ((IVisualTreeElement)app.Host.CurrentPage).GetVisualTreeDescendants().OfType<RadioButton>().Select(r => r.IsChecked).ToArray()));
        app.Do("tap Create From Scratch");
        app.Do("tap Continue");
        // The two touches make a rightward swipe, which sets CurrentIndex back to 0.
        app.Do("touch ScrollControl start 100 400");
        app.Do("touch ScrollControl end 300 400"); // a swipe to the right: back to the book type
        Assert.Equal(0, app.Vm<MyProductsCreateTemplateViewModel>().CurrentIndex);
        app.Do("wait 2100");
        app.Do("tap Continue");
        app.Do("type Cover Title " + title);
        // The pick comes before the tap that opens the picker; the 2000x2000 cover is large enough
        // to pass the size check.
        app.Do("pick " + Picture("cover.jpg", Jpeg(2000, 2000)));
        app.Do("tap Choose Picture");
        app.Do("tap Save"); // the crop
        app.Do("wait 2100"); // the wizard's button takes one tap in two seconds
        app.Do("tap Continue");
        // All paths are joined into one pick, and the pictures fill pages 2, 3 and 4 in the order
        // given.
        app.Do("pick " + string.Join(" ", pictures));
        app.Do("tap Add Pictures");
        app.Do("wait 2100");
        app.Do("tap Save");
    }

    [Fact]
    public void J40_TabsSplitTheMembersBooksIntoOngoingAndOrdered()
    {
        // The second book is ordered, so the Ongoing tab shows only the first.
        using var app = OnPhotoBookTab(Book("Our summer", finished: true), Book("First year", ordered: true));
        Assert.Equal("MyProductsView", app.Page);
        var vm = app.Vm<MyProductsViewModel>();
        Assert.Equal(["Our summer"], vm.PhotoBooks.Select(b => b.Title));
        // The first stored book is "Our summer", and its first page is the front cover, whose
        // thumbnail the card shows.
        var cover = (string)app.Store.Books[app.Member.Id][0]["Pages"]![0]!["PageThumbnailCacheName"];
        // The thumbnail the phone downloaded into its private media folder must match the
        // backend's bytes exactly.
        Assert.Equal(app.Store.Media[cover], File.ReadAllBytes(Path.Combine(EvriLia.Shared.BramezoGlobals.PrivMediaFolder(), cover)));
        Assert.Contains(cover, app.Host.Run(() => ((IVisualTreeElement)app.Host.CurrentPage).GetVisualTreeDescendants().OfType<Image>().Select(i => (i.Source as FileImageSource)?.File)));

        // Switching tabs refills the same view model's list.
        app.Do("tap Ordered");
        Assert.Equal(["First year"], vm.PhotoBooks.Select(b => b.Title));
        app.Do("tap Ongoing");
        app.Do("tap Our summer");
        Assert.Equal("MyProductsEditView", app.Page);
    }

    [Fact]
    public void J41_CreatingABookUploadsThePickedPhotosToItsPages()
    {
        using var app = OnPhotoBookTab();
        // The three pictures are square, landscape and portrait, to show that each shape is
        // accepted.
        CreateBook(app, "Our first year", Picture("a.jpg", Jpeg(2000, 2000)), Picture("b.jpg", Jpeg(2400, 1800)), Picture("c.jpg", Jpeg(1800, 2400)));

        Assert.Equal("MyProductsEditView", app.Page);
        Assert.Equal((int)BookTemplateType.PhotobookGeneric, (int)StoredBook(app)["BookTemplateType"]);
        Assert.Equal("Our first year", (string)StoredPage(app, 1)["Title"]);
        Assert.StartsWith("https", (string)StoredPage(app, 1)["Image"]);
        foreach (var n in new[] { 2, 3, 4 })
        {
            Assert.StartsWith("https", (string)StoredPage(app, n)["Image"]);
            // A JPEG only approximates the colour, so the Red and Blue differences together may be
            // up to 15.
            using var thumbnail = SKBitmap.Decode(app.Store.Media[(string)StoredPage(app, n)["PageThumbnailCacheName"]]);
            var c = thumbnail.GetPixel(thumbnail.Width / 2, thumbnail.Height / 2);
            Assert.True(Math.Abs(c.Red - SKColors.CornflowerBlue.Red) + Math.Abs(c.Blue - SKColors.CornflowerBlue.Blue) < 16, $"page {n}: {c}");
        }
        // Page 5 got no picture, so its Image is an empty string.
        Assert.Equal("", (string)StoredPage(app, 5)["Image"]);

        app.Do("tap Page 2");
        app.Do("tap Purple");
        app.Do("tap Save");
        Assert.Equal((int)ColorThemeType.Purple, (int)StoredPage(app, 2)["ColorThemeType"]);
    }

    [Fact]
    public void J41_PicturesThatCannotBeUsedAreReportedWithTheirPages()
    {
        using var app = OnPhotoBookTab();
        // The second picture is text bytes, not an image, and the third is only 300x300, so they
        // fail for different reasons.
        CreateBook(app, "Our first year", Picture("a.jpg", Jpeg(2000, 2000)), Picture("notes.jpg", "not a picture"u8.ToArray()), Picture("small.jpg", Jpeg(300, 300)));

        // A failed picture is reported with its page number, which is its position plus one,
        // because page 1 is the cover.
        Assert.Contains("ALERT GarriTix: Page 3:One Or Several Of The Images Are Not Supported Page 4:Image To Small", app.Host.OpenDialog);
        app.Do("answer Ok");
        Assert.Equal("MyProductsEditView", app.Page);
        // The rejected pages keep an empty Image, while page 2 still gets its picture.
        Assert.Equal(["", ""], new[] { 3, 4 }.Select(n => (string)StoredPage(app, n)["Image"]));
    }

    [Fact]
    public void J41_NameTagsOpenInTheTagEditorAndKeepTheName()
    {
        // Demo runs before the tab opens, so the name tag tile is offered on the first load.
        using var app = OnPhotoBookTab(Demo);
        app.Do("tap Namnlappar");
        app.Do("tap Continue");
        Assert.Equal("MyProductsPageEditView", app.Page);

        // The tag's first text field is saved as page 1's Title.
        app.Do("type Text 1 Alva");
        app.Do("tap Save");

        Assert.Equal((int)BookTemplateType.NameTagStandard, (int)StoredBook(app)["BookTemplateType"]);
        Assert.Equal("Alva", (string)StoredPage(app, 1)["Title"]);
    }

    [Fact]
    public void J42_DraggingAPageOntoAnotherMovesItThere()
    {
        using var app = OnPhotoBookTab(Book("Our summer"));
        app.Do("tap Our summer");
        Assert.Equal("MyProductsEditView", app.Page);
        // The page is tracked by its id, because the drop changes its number.
        var moved = (int)StoredPage(app, 3)["PhotoBookPageId"];

        app.Do("do ItemDragged PagesObservable[3]");
        app.Do("do ItemDropped PagesObservable[6]");

        Assert.Equal(moved, (int)StoredPage(app, 6)["PhotoBookPageId"]);
        // The view model's list is renumbered as well as the backend.
        Assert.Equal(6, app.Vm<MyProductsEditViewModel>().PagesObservable.Single(p => p.PhotoBookPageId == moved).PageNumber);
    }

    [Fact]
    public void J42_TheCoversCannotBeMoved()
    {
        using var app = OnPhotoBookTab(Book("Our summer"));
        app.Do("tap Our summer");

        // The alert comes at the drag itself, before any drop.
        app.Do("do ItemDragged PagesObservable[0]");

        Assert.Equal("ALERT GarriTix: You Cant Change To This Position [Ok]", app.Host.OpenDialog);
    }

    [Fact]
    public void J42_DuplicatingABookCopiesItsPages()
    {
        using var app = OnPhotoBookTab(Book("Our summer", finished: true));
        Menu(app, "Duplicate Photobook");

        var books = app.Store.Books[app.Member.Id];
        Assert.Equal(2, books.Count);
        // The copy gets all 22 pages.
        Assert.Equal(22, books[1]["Pages"]!.AsArray().Count);
        // The photos are compared by their bytes, looked up through each copy's own
        // ImageCacheName.
        byte[] Photo(JsonNode book) => app.Store.Media[(string)book["Pages"]!.AsArray().Single(p => (int)p!["PageNumber"]! == 2)!["ImageCacheName"]];
        Assert.Equal(Photo(books[0]), Photo(books[1]));
    }

    [Fact]
    public void J43_EditingAPageSavesItsTextsTemplateAndFormat()
    {
        // Photo pages start as Landscape, so the later switch to Square is a real change.
        using var app = OnPhotoBookTab(Book("Our summer", format: ImageFormatType.Landscape));
        app.Do("do ShowPhotoBookCommand PhotoBooks[0]");
        app.Do("do ListItemSelectCommand PagesObservable[4]");
        Assert.Equal("MyProductsPageEditView", app.Page);

        app.Do("type Text 1 At the beach");
        app.Do("type Text 3 (valfritt) Sand and sun");
        // The call without an argument opens the template choice, and the call with an argument
        // picks the template that the assertion below expects to be EmojiStandard.
        app.Do("do ChangeTemplateCommand");
        app.Do("do ChangeTemplateCommand PagesTypObservable[1]");
        app.Do("pick " + Picture("beach.jpg", Jpeg(2000, 2600)));
        app.Do("do AddPictureCommand");
        Assert.Equal("PhotoCroppingView", app.Page);
        app.Do("tap Save");
        Assert.Equal("MyProductsPageEditView", app.Page);
        // The command takes the format as its parameter, so it runs on the UI thread through
        // Host.Run instead of through a "do" line.
        app.Host.Run(() => app.Vm<MyProductsPageEditViewModel>().ImageFormatCommand.Execute(ImageFormatType.Square));
        app.Do("do SaveCommand");

        var page = StoredPage(app, 4);
        Assert.Equal(("At the beach", "Sand and sun"), ((string)page["Title"], (string)page["Text"]));
        Assert.Equal((int)PageTemplateType.EmojiStandard, (int)page["PageTemplateType"]);
        Assert.Equal((int)ImageFormatType.Square, (int)page["ImageFormatType"]);
        using var photo = SKBitmap.Decode(app.Store.Media[(string)page["ImageCacheName"]]);
        // The uploaded file keeps the full 2000x2600 picture, while the base size records the
        // 2000x2000 square, which matches the picture's shorter side.
        Assert.Equal((2000, 2600), (photo.Width, photo.Height));
        Assert.Equal((2000f, 2000f), ((float)page["BaseImageWidth"], (float)page["BaseImageHeight"]));
    }

    [Fact]
    public void J44_J66_PreviewRendersTheBookAsAPdfAndOpensIt()
    {
        using var app = OnPhotoBookTab(Book("Our summer", finished: true));
        app.Do("do PhotoBookMenuCommand PhotoBooks[0]");
        app.Do("answer Preview");
        // Rendering 22 pages with photos can take long, hence the 60-second wait.
        app.Host.WaitIdle(60000);

        // Exactly one file is opened, and its path is the last word of that line.
        var open = app.Host.Lines.Single(l => l.StartsWith("OPEN "));
        Assert.EndsWith("Preview.pdf", open);
        using var pdf = PdfSharp.Pdf.IO.PdfReader.Open(open.Split(' ').Last(), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
        Assert.Equal(22, pdf.PageCount);
        // Every page, covers included, must show a photo larger than the 64-pixel placeholders.
        Assert.All(pdf.Pages.Cast<PdfSharp.Pdf.PdfPage>(), p => Assert.NotEmpty(Photos(p)));
    }

    [Fact]
    public void J45_OrderingAFinishedBookOpensTheShopsCheckout()
    {
        using var app = OnPhotoBookTab(Book("Our summer", finished: true));
        app.Do("do ShowPhotoBookCommand PhotoBooks[0]");
        // Waits until the book's page images have loaded before their names are read.
        app.Host.WaitIdle(30000);
        // Leaving the front cover's editor without saving must keep this image.
        var front = (string)StoredPage(app, 1)["ImageCacheName"];
        app.Do("do ListItemSelectCommand PagesObservable[0]");
        app.Do("back"); // the front cover's editor, left without saving
        // Index 22 is the back cover.
        app.Do("do ListItemSelectCommand PagesObservable[22]");
        app.Do("pick " + Picture("back.jpg", Jpeg(1000, 1000)));
        app.Do("do AddPictureCommand");
        app.Do("answer Pick From Album");
        app.Do("tap Save");
        app.Do("do SaveCommand");
        // No alert may appear at any point; a 1000-pixel picture passes the size check that 300
        // pixels fails.
        Assert.DoesNotContain(app.Host.Lines, l => l.StartsWith("ALERT"));
        Assert.Equal(front, (string)StoredPage(app, 1)["ImageCacheName"]);
        using (var back = SKBitmap.Decode(app.Store.Media[(string)StoredPage(app, 22)["ImageCacheName"]]))
            Assert.Equal(1000, back.Width);
        app.Do("back");
        app.Do("do OrderEditCommand");
        app.Host.WaitIdle(30000);
        Assert.Equal("MyProductsOrderView", app.Page);

        app.Do("do GoToWebOrderCommand");
        app.Host.WaitIdle(60000);
        var book = (int)StoredBook(app)["PhotoBookId"];
        using (var covers = Pdf(app.Store.Media[$"order{book}-cover.pdf"]))
            Assert.Equal(2, Photos(covers.Pages[0]).Distinct().Count());
        using (var pages = Pdf(app.Store.Media[$"order{book}-pages.pdf"]))
            Assert.Equal(20, pages.Pages.Cast<PdfSharp.Pdf.PdfPage>().Count(p => Photos(p).Any()));
        app.Do("do GoToCheckoutCommand");

        // The checkout address names the book through its link parameter.
        Assert.Contains(app.Host.Lines, l => l.StartsWith("OPEN ") && l.Contains("/sso/photobook") && l.Contains($"link=photobook {book}&"));
    }

    [Fact]
    public void J45_ABookAlreadyInTheCartCannotBeOrderedAgain()
    {
        // The cart action runs after Book, so StoredBook already finds the new book.
        using var app = OnPhotoBookTab(Book("Our summer", finished: true), a => a.Member.Cart.Add((int)StoredBook(a)["PhotoBookId"]));
        app.Do("do PhotoBookMenuCommand PhotoBooks[0]");
        app.Do("answer Order Photo Book");

        Assert.Equal("ALERT GarriTix: This Product Is Already In The Shopping Cart You Cannot Add It Again [Ok]", app.Host.OpenDialog);
    }

    [Fact]
    public void J46_TheCartShowsTheSignedInCartAndGoesOnToCheckout()
    {
        using var app = OnPhotoBookTab(Book("Our summer", finished: true));
        app.Do("do PhotoBookMenuCommand PhotoBooks[0]");
        app.Do("answer Order Photo Book");
        app.Host.WaitIdle(30000);

        app.Do("do ShowCartCommand");
        Assert.Equal("MyProductsCartView", app.Page);
        // Host.Run reads the web view's source on the UI thread.
        Assert.Contains("/sso/cart", app.Host.Run(() => ((UrlWebViewSource)app.Vm<MyProductsCartViewModel>().WebView.Source).Url));

        app.Do("do GoToCheckoutCommand");
        Assert.Equal("MyProductsCheckoutView", app.Page);
        Assert.Contains("/sso/photobook", app.Host.Run(() => ((UrlWebViewSource)app.Vm<MyProductsCheckoutViewModel>().WebView.Source).Url));
    }

    [Fact]
    public void J47_DeletingABookRemovesItFromTheBackend()
    {
        using var app = OnPhotoBookTab(Book("Our summer", finished: true));
        // The original's id is kept so that the test can show the copy is the one removed.
        var book = (int)StoredBook(app)["PhotoBookId"];
        Menu(app, "Duplicate Photobook");
        // Card 2 is the copy made just before.
        Menu(app, "Delete Photo Book", card: 2);
        Assert.Equal("PhotoBookRemoveView", app.Page);

        app.Do("tap I Understand That This Action Cannot Be Undone");
        app.Do("tap Delete Photo Book#2"); // the button below the page's title

        // Only the original remains, and the app returns to the list.
        Assert.Equal(book, (int)StoredBook(app)["PhotoBookId"]);
        Assert.Equal("MyProductsView", app.Page);
        Assert.Contains(app.Host.Lines, l => l.StartsWith("TOAST The photo book Our summer has now been removed"));
        // The remaining book can still be ordered after the delete.
        Menu(app, "Order Photo Book");
        app.Host.WaitIdle(30000);
        Assert.Equal("MyProductsOrderView", app.Page);
    }

    [Fact]
    public void J68_AVideoCampaignInTheStoryOpensInTheWebView()
    {
        using var app = AppSession.StartLoggedIn();
        // The story item is built here and played through the command on the UI thread.
        app.Host.Run(() => app.Vm<StoryViewModel>().PlayCommand.Execute(new StoryItem { StoryType = "video_campaign", VideoUrl = "https://video.example/campaign" }));
        app.Host.WaitIdle();

        Assert.Equal("SimpleWebView", app.Page);
        Assert.Equal("https://video.example/campaign", app.Vm<EvriLia.Maui.ViewModels.SimpleWebViewModel>().Source);
    }
}
