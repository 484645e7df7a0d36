// Stand-in for the club's backend: stages, articles, offers, products, terms, checklists, growth, points, cart and photo books.
using System.Text.Json.Nodes;
using Map = System.Action<string, System.Func<ClubApi.Req, Microsoft.AspNetCore.Http.IResult>>;

namespace ClubApi;

public static partial class ClubApiHost
{
    static readonly string[] PageKeys = { "PageNumber", "Title", "Text", "ShowIllustration", "BaseImageWidth", "BaseImageHeight", "CropLeft", "CropTop", "CropRight", "CropBottom",
        "Preamble", "EventTime", "ExtraField1", "ExtraField2", "ColorThemeType", "ImageFormatType", "Image", "PageThumbnail", "PageTemplateType", "TemplateName" };

    static void MapContent(Store st, Map get, Map post, Map put, Map del)
    {
        // Stages: pregnancy in weeks from the due date, children in months from birth.
        get("v4/getstagerange", x =>
        {
            if (x.Seed["stages"]![x.Q("stageType") ?? ""] is not { } s) return Gone("stage type");
            if (x.QI("childId") != 0 && Child(x, x.QI("childId")) == null) return Gone("child");
            return J(new
            {
                childStageType = x.QI("stageType"), currentStage = x.QI("childId") == 0 ? -1 : StageOf(Child(x, x.QI("childId")), s), currentStageUnit = I(s, "unit"),
                stageRanges = Enumerable.Range(I(s, "from"), I(s, "to") - I(s, "from") + 1)
                    .Select(n => new { stageNumber = n, stageUnitType = I(s, "unit"), childStageType = x.QI("stageType"), stringValue = S(s, "colors"), imageSource = S(s, "icon") })
            });
        });
        get("v4/getstage", x =>
        {
            var (type, n, k) = (x.QI("stageType"), x.QI("stageNumber"), Child(x, x.QI("childId")));
            var s = x.Seed["stages"]![type.ToString()];
            if (s == null || n < I(s, "from") || n > I(s, "to")) return Gone("stage");
            if (x.QI("childId") != 0 && k == null) return Gone("child");
            int? days = k != null && type == 1 && StageOf(k, s) == n ? 280 - Math.Max(0, (k.BirthDate.Date - DateTime.Today).Days) : null;
            string Fill(JsonNode t, string key) => S(t, key)!.Replace("{n}", n.ToString()).Replace("{name}", k?.Name ?? "your child");
            return J(new
            {
                childStageType = type, stageUnitType = I(s, "unit"), stageNumber = n, isCurrentStage = k != null && StageOf(k, s) == n, external_url = $"{x.B}site/stages/{type}/{n}",
                shareImages = new { imageUrlColored = $"{x.M}media/polaroid-color.png", imageUrlBlackAndWhite = $"{x.M}media/polaroid-bw.png" },
                stageHeader = new { imageUrl = S(s, "image"), videoUrl = S(s, "video"), stageNumber = n, week = days / 7, day = days % 7, pregnancyDaysLeft = 280 - days, pregnancyPassedPercentage = days * 100 / 280 },
                section_Info = s["sections"]!.AsArray().Select(t => new { sectionTitle = Fill(t, "title"), sectionSubTitle = Fill(t, "sub"), sectionText = Fill(t, "text") }),
                articles = Articles(x).Where(a => I(a, "category") == type).Select(ArticleView)
            });
        });

        // Articles, offers, products, terms
        get("v1/getstoryfeedcarousel", x => J(new { articlesInCategory = new[] { new { articleItems = Articles(x).Select(ArticleView) } } }));
        get("v1/getcategorylistcarousel", x => J(new
        {
            articlesInCategory = Articles(x).Where(a => I(a, "category") == x.QI("scope")).GroupBy(a => 0)
                .Select(g => new { articleItems = g.Select(ArticleView) })
        }));
        post("v1/Search", x => J(new
        {
            articles = Articles(x).Where(a => x.S("Query") is { Length: > 0 } q && new[] { "title", "preamble", "content" }.Any(k => S(a, k)!.Contains(q, StringComparison.OrdinalIgnoreCase)))
                .Skip(x.I("Offset")).Take(x.I("PageSize") is > 0 and var p ? p : 30)
                .Select(a => new { id = I(a, "id"), title = S(a, "title"), image = S(a, "thumbnail"), category = S(x.Seed["categories"], I(a, "category").ToString()) })
        }));
        post("v1/articles", x => J(Articles(x).Where(a => (x.R?["RelatedArticleIds"] as JsonArray)?.Any(i => (int)i! == I(a, "id")) == true).Select(a => new
        {
            id = I(a, "id"), title = S(a, "title"), titleCaps = S(a, "title")!.ToUpperInvariant(), preamble = S(a, "preamble"), image = S(a, "thumbnail"), content = S(a, "content"), body = S(a, "content"),
            external_Url = S(a, "url"), related_Articles_Ids = a["related"]
        })));
        get("v1/GetArticlePromo", x => J(x.Seed["promo"]!));
        get("v1/GetComponentLink", x => x.Q("componentId") is { Length: > 0 } id ? J(new { apiResponse = $"{x.B}site/component/{Uri.EscapeDataString(id)}" }) : Gone("component"));
        get("v1/offers/getOffers", x => J(x.Seed["offers"]!.AsArray().Select(o => new { offerId = I(o, "offerId"), heading = S(o, "heading"), image = S(o, "image"), bodyTextHTML = S(o, "bodyTextHTML"), offersButtonText = S(o, "offersButtonText") })));
        post("v1/offers/getOfferDetails", x => x.Seed["offers"]!.AsArray().FirstOrDefault(o => I(o, "offerId") == x.QI("offerId")) is { } o
            ? J(new JsonObject(o.AsObject().Select(kv => KeyValuePair.Create(kv.Key, kv.Value?.DeepClone())))
                { ["offerFaqsTitle"] = "Questions and answers", ["images"] = new JsonArray(S(o, "image")), ["imagesUrls"] = new JsonArray(new JsonObject { ["sourceUrl"] = S(o, "image") }) })
            : Gone("offer"));
        post("v1/products", x => Child(x, x.I("ChildId")) != null ? J(x.Seed["products"]!) : Gone("child"));
        get("v1/epicontent", x => x.Seed["epi"]![x.Q("key") ?? ""] is { } html
            ? J(new { contentItems = new[] { new { contentText = (string)html, contentUrl = $"{x.B}site/{x.Q("key")}" } } }) : Gone("content"));

        // Checklists: each family starts with a copy of the template lists.
        get("v1/checklist/getchecklist", x => x.QI("FamilyId") != x.Me.FamilyId ? NotYours : J(Lists(st, x).Select(ListView)));
        post("v1/checklist/savechecklist", x =>
        {
            var l = Lists(st, x).FirstOrDefault(l => l.Id == x.I("Id"));
            if (string.IsNullOrWhiteSpace(x.S("Title"))) return Err(400, "The checklist needs a name.");
            if (l == null && x.I("Id") != 0) return Gone("checklist");
            if (l == null) Lists(st, x).Add(l = new Checklist { Id = st.NewId() });
            (l.Title, l.ImageUrl, l.UserModified) = (x.S("Title"), x.S("ImageUrl") ?? l.ImageUrl, l.TemplateId != 0);
            return J(ListView(l));
        });
        post("v1/checklist/savechecklistitem", x =>
        {
            if (Lists(st, x).FirstOrDefault(l => l.Id == x.I("Fk_ChecklistId")) is not { } l) return Gone("checklist");
            var item = l.Items.FirstOrDefault(i => i.Id == x.I("Id"));
            if (item == null && x.I("Id") != 0) return Gone("task");
            if (string.IsNullOrWhiteSpace(x.S("Title") ?? item?.Title)) return Err(400, "The task needs a text.");
            if (item == null) l.Items.Add(item = new CheckItem { Id = st.NewId() });
            (item.Title, item.Done, item.ChangedBy, l.UserModified) = (x.S("Title") ?? item.Title, Bo(x.R, "Done"), x.Me.First, l.TemplateId != 0);
            return J(ListView(l));
        });
        post("v1/checklist/resetchecklisttemplate/{id:int}", x =>
        {
            if (Lists(st, x).FirstOrDefault(l => l.Id == Convert.ToInt32(x.C.Request.RouteValues["id"]) && l.TemplateId != 0) is not { } l) return Gone("checklist");
            var fresh = FromTemplate(st, x.Seed["checklists"]!.AsArray().First(t => I(t, "id") == l.TemplateId));
            (l.Title, l.Items, l.UserModified) = (fresh.Title, fresh.Items, false);
            return J(ListView(l));
        });
        del("v1/checklist/removechecklist", x => Lists(st, x).RemoveAll(l => l.Id == x.QI("ChecklistId")) > 0 ? Bool() : Gone("checklist"));
        del("v1/checklist/removechecklistitem", x => Lists(st, x).FirstOrDefault(l => l.Items.RemoveAll(i => i.Id == x.QI("ChecklistItemId")) > 0) is { } l ? J(ListView(l)) : Gone("task"));

        // Weight and height
        get("v1/heightandweight/getmeasurement", x => Child(x, x.QI("ChildId"), true) == null ? Gone("child")
            : J(new { weightHeightMeasurement = st.Measures.Where(m => m.ChildId == x.QI("ChildId")).OrderBy(m => m.Date) }));
        foreach (var edit in new[] { false, true })
            post(edit ? "v1/heightandweight/editweightandheight" : "v1/heightandweight/registerweightandheight", x =>
            {
                if (Child(x, x.I("ChildId"), true) == null) return Gone("child");
                var m = edit ? st.Measures.FirstOrDefault(m => m.MeasureId == x.I("MeasureId") && m.ChildId == x.I("ChildId")) : new Measure { MeasureId = st.NewId(), ChildId = x.I("ChildId") };
                if (m == null) return Gone("measurement");
                if (Dbl(x.R, "Weight") < 0 || Dbl(x.R, "Height") < 0 || Dt(x.R, "Date") > DateTime.Now.AddDays(1)) return Err(400, "The measurement is not valid.");
                (m.Weight, m.Height, m.Date) = (Dbl(x.R, "Weight"), Dbl(x.R, "Height"), Dt(x.R, "Date"));
                if (!edit) st.Measures.Add(m);
                return J(m);
            });
        del("v1/heightandweight/removemeasurement", x => Child(x, x.QI("childId"), true) != null && st.Measures.RemoveAll(m => m.MeasureId == x.QI("measureId") && m.ChildId == x.QI("childId")) > 0
            ? Done() : Gone("measurement"));

        // Points
        get("v1/pointshop/getcurrentpoints", x => J(x.Me.Points));
        get("v1/pointshop/getcurrentcampaigncodes", x => J(x.Me.Codes));
        get("v1/pointshop/getpointhistory", x => J(Enumerable.Reverse(x.Me.History)));
        get("v1/pointshop/getconvertcodesdata", x => J(x.Seed["convertTexts"]!));
        get("v1/pointshop/getpointtransferdata", x => J(x.Seed["transferTexts"]!));
        get("v1/pointshop/getmembershiplevel", x =>
        {
            var (p, levels) = (x.Me.Points, x.Seed["levels"]!.AsArray());
            var next = levels.FirstOrDefault(l => I(l, "min") > p);
            return J(new
            {
                memberLabel = "Your level", level = S(levels.Last(l => I(l, "min") <= p), "level"), pointsBlockLabel = next == null ? "Top level" : $"{I(next, "min") - p} points to {S(next, "level")}",
                pointsForUpgradePercentage = next == null ? 1f : (float)p / I(next, "min"), link = $"{x.B}site/levels", linkText = "About levels", validForStampcard = true
            });
        });
        post("v1/pointshop/RedeemCode", x =>
        {
            var (m, code) = (x.Me, (x.Q("redeemCode") ?? "").Trim().ToUpperInvariant());
            if (x.Seed["codes"]![code] is not { } p) return Err(400, "The code is not valid.");
            if (!st.UsedCodes.Add(code)) return Err(409, "The code has already been registered.");
            (m.Points, m.Codes, m.Stamps) = (m.Points + I(p, "points"), m.Codes + I(p, "codes"), m.Stamps + 1);
            m.History.Add(History(S(p, "product"), I(p, "points"), I(p, "codes") > 0 ? 1 : 0, I(p, "codes")));
            return J(new
            {
                resultCode = 0, description = $"{S(p, "product")} is registered.", points = I(p, "points"), campaignCodes = I(p, "codes"),
                details = new { productName = S(p, "product"), materialId = I(p, "materialId"), points = I(p, "points").ToString(), reference = code }
            });
        });
        post("v1/pointshop/TransferPoints", x =>
        {
            var (m, n, codes) = (x.Me, x.I("Balance"), Bo(x.R, "IsCampaignCode"));
            if (st.Partner(m) is not { } p) return Err(400, "You have no partner to transfer to.");
            if (n <= 0 || n > (codes ? m.Codes : m.Points)) return Err(400, "You do not have that many to transfer.");
            if (codes) (m.Codes, p.Codes) = (m.Codes - n, p.Codes + n); else (m.Points, p.Points) = (m.Points - n, p.Points + n);
            m.History.Add(History($"Transfer to {p.First}", codes ? 0 : -n, 6, codes ? -n : 0));
            p.History.Add(History($"Transfer from {m.First}", codes ? 0 : n, 6, codes ? n : 0));
            return J(new { totalCodes = m.Codes, totalPoints = m.Points });
        });
        post("v1/pointshop/ConvertCodes", x =>
        {
            var (m, n) = (x.Me, x.I("CampaignCodes"));
            if (n <= 0 || n > m.Codes) return Err(400, "You do not have that many campaign codes.");
            var pts = n * I(x.Seed["convertTexts"], "pointsPerCode");
            (m.Codes, m.Points) = (m.Codes - n, m.Points + pts);
            m.History.Add(History("Converted campaign codes", pts, 3, -n));
            return J(new { totalCampaignCodes = m.Codes, sentCodes = n, receivedPoints = pts });
        });

        // Cart and photo books (kept as the JSON the app sends; base64 images become addresses).
        get("v2/cart/Get", x => J(Cart(st, x.Me)));
        post("v2/cart/AddPhotobookToCart", x =>
        {
            if (Book(st, x.Me, x.QI("photobookId")) == null) return Gone("photo book");
            if (!x.Me.Cart.Contains(x.QI("photobookId"))) x.Me.Cart.Add(x.QI("photobookId"));
            return J(Cart(st, x.Me));
        });
        get("v2/photobook/Photobooks", x => J(new { photoBooks = Books(st, x.Me), pointBalance = x.Me.Points }));
        get("v2/photobook/Photobook", x => Book(st, x.Me, x.QI("photobookId")) is { } b ? J(b) : Gone("photo book"));
        post("v2/photobook/AddPhotobook", x =>
        {
            if (x.R?["Pages"] is not JsonArray { Count: > 0 } pages) return Err(400, "A photo book needs pages.");
            var id = st.NewId();
            var book = new JsonObject { ["PhotoBookId"] = id, ["LastModifiedDate"] = DateTime.Now, ["HasPlacedOrder"] = false, ["BookTemplateType"] = x.I("BookTemplateType") };
            book["Pages"] = new JsonArray(pages.Select(p => SavePage(st, new JsonObject { ["PhotoBookPageId"] = st.NewId(), ["PhotobookRefId"] = id }, p, x.M)).ToArray());
            Books(st, x.Me).Add(book);
            return J(book);
        });
        post("v2/photobook/SavePhotobookPage", x =>
        {
            if (Book(st, x.Me, x.I("PhotobookRefId")) is not { } book) return Gone("photo book");
            var pages = book["Pages"]!.AsArray();
            var page = pages.FirstOrDefault(p => I(p, "PhotoBookPageId") == x.I("PhotoBookPageId")) as JsonObject;
            if (page == null && x.I("PhotoBookPageId") != 0) return Gone("page");
            if (page == null) pages.Add(page = new JsonObject { ["PhotoBookPageId"] = st.NewId(), ["PhotobookRefId"] = I(book, "PhotoBookId") });
            book["LastModifiedDate"] = DateTime.Now;
            return J(SavePage(st, page, x.R, x.M));
        });
        post("v2/photobook/RemovePhotobook", x => Books(st, x.Me).RemoveAll(b => I(b, "PhotoBookId") == x.QI("photobookId")) > 0 ? Bool() : Gone("photo book"));
        put("v2/photobook/ChangePageOrder", x =>
        {
            var (from, to) = (x.I("StartPhotoBookPageId"), x.I("ToPhotoBookPageId"));
            var book = Books(st, x.Me).FirstOrDefault(b => b["Pages"]!.AsArray().Count(p => I(p, "PhotoBookPageId") is var i && (i == from || i == to)) == 2);
            if (book == null) return Gone("page");
            var list = book["Pages"]!.AsArray().Select(p => p!.DeepClone()).OrderBy(p => I(p, "PageNumber")).ToList();
            var (a, b) = (list.FindIndex(p => I(p, "PhotoBookPageId") == from), list.FindIndex(p => I(p, "PhotoBookPageId") == to));
            var moved = list[a];
            list.RemoveAt(a);
            list.Insert(b, moved); // moving down lands after the target, moving up before it
            for (var i = 0; i < list.Count; i++) list[i]["PageNumber"] = i + 1;
            book["Pages"] = new JsonArray(list.ToArray());
            return Bool();
        });
        get("v2/photobook/UploadKey", x => { var key = Guid.NewGuid().ToString("N"); st.Uploads[key] = new MemoryStream(); return J(new { apiResponse = key }); });
        post("v2/photobook/UploadChunk", x =>
        {
            if (!st.Uploads.TryGetValue(x.S("FileHandle") ?? "", out var ms)) return Gone("upload");
            if (x.I("StartAt") != ms.Length) return Err(400, $"The chunk should start at {ms.Length}.");
            ms.Write(Convert.FromBase64String(x.S("Data") ?? ""));
            return Bool();
        });
        post("v2/photobook/FinishUpload", x =>
        {
            if (!st.Uploads.Remove(x.S("FileHandle") ?? "", out var ms)) return Gone("upload");
            if (Bo(x.R, "CancelUpload")) return Bool();
            if (Book(st, x.Me, x.I("photobookId")) == null) return Gone("photo book");
            if (x.I("FileSize") != ms.Length) return Err(400, $"Received {ms.Length} bytes, expected {x.I("FileSize")}.");
            var name = $"order{x.I("photobookId")}-{(Bo(x.R, "IsCoverPage") ? "cover" : "pages")}.pdf";
            st.Media[name] = ms.ToArray();
            Console.WriteLine($"UPLOAD {x.M}media/{name} ({ms.Length} bytes)");
            return Bool();
        });
    }

    static Kid Child(Req x, int id, bool born = false) => x.Fam.Kids.FirstOrDefault(k => k.ChildId == id && (!born || id != 1000));
    static int StageOf(Kid k, JsonNode s) => Math.Clamp(k.ChildId == 1000 ? (280 - (k.BirthDate.Date - DateTime.Today).Days) / 7
        : (DateTime.Today.Year - k.BirthDate.Year) * 12 + DateTime.Today.Month - k.BirthDate.Month - (DateTime.Today.Day < k.BirthDate.Day ? 1 : 0), I(s, "from"), I(s, "to"));
    static JsonArray Articles(Req x) => x.Seed["articles"]!.AsArray();
    static object ArticleView(JsonNode a) => new
    {
        id = I(a, "id"), articleTitle = S(a, "title"), categoryTitle = S(a.Root["categories"], I(a, "category").ToString()), thumbnail = S(a, "thumbnail"), preamble = S(a, "preamble"), content = S(a, "content"), detailInformation = S(a, "content"), externalUrl = S(a, "url"), relatedArticleIds = a["related"]
    };
    static List<Checklist> Lists(Store st, Req x) => x.Fam.Checklists ??= x.Seed["checklists"]!.AsArray().Select(t => FromTemplate(st, t)).ToList();
    static Checklist FromTemplate(Store st, JsonNode t) => new()
    {
        Id = st.NewId(), TemplateId = I(t, "id"), Title = S(t, "title"), Description = S(t, "description"), ImageUrl = S(t, "imageUrl"),
        Items = t["items"]!.AsArray().Select(i => new CheckItem { Id = st.NewId(), Title = (string)i }).ToList()
    };
    static object ListView(Checklist l) => new
    {
        id = l.Id, title = l.Title, description = l.Description, imageUrl = l.ImageUrl, fk_checklistTemplateId = l.TemplateId, userModified = l.UserModified,
        checkListItem = l.Items.Select(i => new { checklistItemId = i.Id, title = i.Title, createdDateTime = i.Created, checklistid = l.Id, done = i.Done, changeByUserName = i.ChangedBy })
    };
    static List<JsonObject> Books(Store st, Member m) => st.Books.TryGetValue(m.Id, out var l) ? l : st.Books[m.Id] = new();
    static JsonObject Book(Store st, Member m, int id) => Books(st, m).FirstOrDefault(b => I(b, "PhotoBookId") == id);
    static object Cart(Store st, Member m) => new { cart_items = m.Cart.Where(id => Book(st, m, id) != null).Select(id => new { photobookId = id }) };

    // Copies the page fields the app sends; a base64 image is kept and replaced by its address, with a new cache name.
    static JsonObject SavePage(Store st, JsonObject page, JsonNode r, string b)
    {
        foreach (var k in PageKeys)
            if (r?[k] is JsonNode v) page[k] = v.DeepClone();
        foreach (var k in new[] { "Image", "PageThumbnail" })
            if (S(page, k) is { Length: > 0 } img && !img.StartsWith("http"))
                (page[k], page[k + "CacheName"]) = (img = st.SaveImage(img, b), img.Split('/')[^1]);
        page["LastModifiedDate"] = DateTime.Now;
        return page;
    }
}
