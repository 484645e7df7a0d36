/*
 * Shows one article as generated HTML in a WebView, with an optional promo card, a list of related
 * articles, sharing, read-aloud and link routing. ApplyQueryAttributes reads the navigation query
 * and stores the ids to fetch in the shared fields ids and fetchArticleAndRelated. It then starts
 * SetupView, which fetches data through clubAppRelatedArticles and joins the CSS, body, promo and
 * related HTML into LocalSource on the main thread. Link taps inside that HTML reach Navigating,
 * which opens another ArticleView, resolves a component link or opens the system browser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using GarriTix.Helpers;
using GarriTix.Models.Local;
using GarriTix.Resources.Theming;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GarriTix.Resources.Translations;
using EvriLia.Maui.Resources;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Services;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Article;

/// <summary>
/// The article arrives either as an Article or a RelatedArticle object in the query, or only as an
/// id to fetch, so the page code reads from whichever of the two objects is filled.
/// </summary>
public class ArticleViewModel : BaseViewModel
{
    private readonly IClubAppComponentLink clubAppComponentLink;
    private readonly IClubAppRelatedArticle clubAppRelatedArticles;
    private readonly ISettingsService settingsService;
    /// <summary>
    /// Set after the first Navigating event. That first event is the WebView loading LocalSource
    /// itself, so it is let through; every later navigation is cancelled and routed by hand.
    /// </summary>
    private bool _initialNavigationDone;
    private bool _isApproved;
    private GarriTix.Services.ApiService.Models.Article _article = new GarriTix.Services.ApiService.Models.Article();
    private string _articleHeader = "";

    private ObservableCollection<GarriTix.Services.ApiService.Models.Article> _articles =
        new ObservableCollection<GarriTix.Services.ApiService.Models.Article>();

    /// <summary>
    /// Holds the viewport meta tag and style block, built once in the constructor and placed in
    /// front of every HTML string given to the WebView.
    /// </summary>
    private string _cssString = "";
    private HtmlWebViewSource _localSource;

    private string _htmlString = "";
    private string _pageTitle = "";

    private RelatedArticle _relatedArticle = new RelatedArticle();

    private ObservableCollection<RelatedArticle> _relatedArticles =
        new ObservableCollection<RelatedArticle>();

    public ArticleViewModel(
        ISettingsService settingsService,
        IClubAppRelatedArticle clubAppRelatedArticle,
        IClubAppComponentLink clubAppComponentLink,
        IDialogService dialogService, IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService, IPlatformFunctions platformFunctions) : base(dialogService, analyticsService,
        internetConnectionHelper, logService, platformFunctions)
    {
        // Builds the CSS before any query arrives, because SetupView prepends _cssString to the
        // page HTML.
        SetupCss();
        ShowNavbarBackButton = true;
        this.settingsService = settingsService;
        clubAppRelatedArticles = clubAppRelatedArticle;
        this.clubAppComponentLink = clubAppComponentLink;
        // Stays true until SetupView assigns LocalSource on the main thread.
        IsRefreshing = true;
    }

    public ICommand ShowShareCommand => new Command(async () => { await ShowSharePressed(); });
    public ICommand ShowRelatedCommand => new Command(async e => { await ShowRelatedArticle(e); });
    public ICommand NavigatingCommand => new Command(Navigating);

    public string PageTitle
    {
        get => _pageTitle;
        set => SetProperty(ref _pageTitle, value);
    }

    public bool IsApproved
    {
        get => _isApproved;
        set => SetProperty(ref _isApproved, value);
    }

    public HtmlWebViewSource LocalSource
    {
        get => _localSource;
        set => SetProperty(ref _localSource, value);
    }

    public string ArticleHeader
    {
        get => _articleHeader;
        set => SetProperty(ref _articleHeader, value);
    }

    /// <summary>
    /// The setter also clears IsLoading, so assigning an article from the query or from a fetch
    /// ends the loading state.
    /// </summary>
    private GarriTix.Services.ApiService.Models.Article Article
    {
        get => _article;
        set
        {
            SetProperty(ref _article, value);
            IsLoading = false;
        }
    }

    public RelatedArticle RelatedArticle
    {
        get => _relatedArticle;
        set
        {
            SetProperty(ref _relatedArticle, value);
            IsLoading = false;
        }
    }

    private ObservableCollection<RelatedArticle> RelatedArticles
    {
        get => _relatedArticles;
        set => SetProperty(ref _relatedArticles, value);
    }

    public ObservableCollection<GarriTix.Services.ApiService.Models.Article> Articles
    {
        get => _articles;
        set => SetProperty(ref _articles, value);
    }

    private void SetupCss()
    {
        var css = "";
        var filePath = DeviceInfo.Platform == DevicePlatform.Android ? "file:///android_asset/" : "";

        var blackColor = AppColors.BlackColor.ToArgbHex(false);
        css =
            "<meta name='viewport' content='width=device-width,initial-scale=1,maximum-scale=1'/><head><style type=\"text/css\">" +
            "@font-face { font-family: 'Baby Planet Regular';" +
            "src: local('FontFamily'), url('" + filePath + "babyplanetregular.otf');}" +
            "@font-face { font-family: 'Outfit Regular';" +
            "src: local('FontFamily'), url('" + filePath + "outfitregular.ttf');} " +
            "@font-face { font-family: 'Outfit Semibold';" +
            "src: local('FontFamily'), url('" + filePath + "outfitsemibold.ttf');}" +
            "@font-face { font-family: 'Brivano Display';" +
            "src: local('FontFamily'), url('" + filePath + "liberodisplaybold.ttf');} " +
            "html,body { margin:0px; padding:0; font-size: 18px; line-height: 27px;} " +
            "body,p{ font-family: 'Outfit Regular'; color: 1A1A1A;} " +
            "h1 { font-family: 'Brivano Display'; color: " + blackColor + ";font-size: 30px;} " +
            "h2 { font-family: 'Brivano Display'; color: #1A1A1A; font-weight:normal;} " +
            "h3 { font-family: 'Outfit Semibold'; color: #1A1A1A; font-weight:normal;} " +
            "h4 { font-family: 'Outfit Semibold'; color: #1A1A1A; font-weight:normal;} " +
            "a { color: 1A1A1A;} " +
            "p,li {font-size: 16px; line-height: 24px; margin:0px;} " +
            "p.ingress {font-family: 'Outfit Semibold'; font-size: 18px; line-height: 26px;} " +
            "h2 {font-size: 24px; line-height: 32px; padding:0px; margin-top:10px; margin-bottom:10px;} " +
            "h3 {font-size: 18px; line-height: 26px; padding:0px; margin-top:10px; margin-bottom:10px;} " +
            "h4 {font-size: 16px; line-height: 24px; padding:0px; margin-top:10px; margin-bottom:10px;} " +
            ".mainDiv {\n  margin:16px;\n" +
            "}</style></head>";

        _cssString = css;
    }

    /// <summary>
    /// The 32 subtracted from the width in device-independent units matches the 16px left and right
    /// margins on the image and title. For example, a 1080 px wide display at density 2.75 gives
    /// 392.7 − 32 = 360.7, which Convert.ToInt32 rounds to 361. The height is that width divided by
    /// the crop ratio and rounded the same way, so the image keeps that aspect.
    /// </summary>
    private string ImageAndTitleHtml(string imageUrl, string title)
    {
        var screenWidth =
            Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width /
                            DeviceDisplay.MainDisplayInfo.Density - 32);
        var imageHeight = Convert.ToInt32(screenWidth / MediaHelperService.Landscape3To2CropRatio);
        var html =
            "<img src=\"" + imageUrl +
            "\" alt=\"alternatetext\" style=\"border-radius: 12px; margin-left:16px; margin-right:16px; height:" +
            imageHeight + "px; width:" + screenWidth +
            "px; object-fit:cover;\">\n <h1 style=\"margin-left:16px; margin-right:16px; font-weight:normal; line-height: 1.2;\">" +
            title + "</h1>";
        return html;
    }

    /// <summary>
    /// Builds a card with the promo image, its title and a button whose href is the promo Url. A
    /// tap on that button goes through Navigating like any other link.
    /// </summary>
    private string ArticlePromo(ArticlePromoResponse articlePromoResponse)
    {
        return "<div style=\"padding:16px;\"><table style=\"border:1px; border-radius: 12px; background: #F7F4F9; width:100%; padding:16px;\"><tr><td rowspan=2 style=\"width:93px; vertical-align:top;\"><img width=93px height=93px object-fit: cover; src=\"" +
               articlePromoResponse.Image + "\" style=\"border-radius: 3px;\"></td><td style=\"vertical-align:center; padding-left: 16px;\"><a style=\"font-size: 17px; color: black; font-family:'Baby Planet Regular'; color:1A1A1A;\">" +
               articlePromoResponse.Title + "</a></td></tr> <tr><td style=\"vertical-align:center;padding-left: 16px;\"><a href=\"" + articlePromoResponse.Url +
               "\"><button style=\"background-color: #6E4B8C; border:none; color:white; padding:8px 16px; text-align:center; font-size: 16px; border-radius: 32px; font-family: 'Outfit Semibold';\">" +
               articlePromoResponse.LinkText + "</button></a></td></tr></table></div>";
    }

    /// <summary>
    /// Each row links to "relatedarticle:-" plus the article id. Navigating splits that on the
    /// hyphen to find the id again in RelatedArticles. An empty list gives no heading and an empty
    /// table.
    /// </summary>
    private string RelatedHtmlContent(List<RelatedArticle> articles)
    {
        var h2Text = "";
        if (articles.Count != 0)
            h2Text =
                "<H2 style=\"text-align:center; margin-left:16px; margin-right:16px; font-size:28px; line-height:32px; color:#6E4B8C;\">" +
                AppResources.Related_Articles + "</H2>";
        var htmlStringRelatedArticles = h2Text + "<table style=\"width:100%\" cellspacing=\"20px\">";
        foreach (var element in articles)
        {
            var rowHtml =
                "<tr><td><a href=\"relatedarticle:-" + element.Id +
                "\" style=\"text-decoration:none;\"><div style=\"padding: 0px\" id=\"related\">\n    \t<img id=\"related\" src=\"" +
                element.Image +
                "\" alt=\"alternatetext\" style=\"width:100%; border-radius: 12px;\">\n         <h2>" +
                element.TitleCaps + "</h2>\n    </div></a></td></tr>";
            htmlStringRelatedArticles += rowHtml;
        }

        htmlStringRelatedArticles += "</table>";
        return htmlStringRelatedArticles;
    }

    /// <summary>
    /// The ArticleId route only records the id, and SetupView fetches the article. The Article and
    /// RelatedArticle routes build the body HTML at once from the object passed in. If the id cast
    /// throws, the error is logged and fetchArticleAndRelated stays false.
    /// </summary>
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count <= 0) return;
        fetchArticleAndRelated = false;
        if (query.Any(x => x.Key == "ArticleId"))
            try
            {
                var articleId = (int)query["ArticleId"];
                ids = new List<int> { articleId };
                fetchArticleAndRelated = true;
            }
            catch (Exception ex)
            {
                LogService.ConsoleWriteLineDebug(ex);
            }
        else
        {
            // Both Article and RelatedArticle may be present. In that case ids collects both sets
            // of related ids, and the RelatedArticle branch, which runs second, sets the final
            // title and body.
            ids = new List<int>();

            if (query.Any(x => x.Key == "Article"))
            {
                Article = (GarriTix.Services.ApiService.Models.Article)query["Article"];
                PageTitle = Article.ArticleTitle;
                _htmlString = ImageAndTitleHtml(Article.Thumbnail, Article.ArticleTitle) + "<div class=\"mainDiv\">" +
                              HtmlBodyArticle() + "</div>";
                if (Article.RelatedArticleIds.Any())
                {
                    ids.AddRange(Article.RelatedArticleIds);
                }
                else
                {
                    LogService.ReportError(new Exception("Error missing related article"),
                        "Article missing related article idList: " + Article.ArticleTitle + " Id: " + Article.ID);
                }
            }

            if (query.Any(x => x.Key == "RelatedArticle"))
            {
                RelatedArticle = (RelatedArticle)query["RelatedArticle"];
                PageTitle = RelatedArticle.Title;
                _htmlString = ImageAndTitleHtml(RelatedArticle.Image, RelatedArticle.Title) + "<div class=\"mainDiv\">" +
                              HtmlBodyRelatedArticle() + "</div>";
                if (RelatedArticle.Related_Articles_Ids.Any())
                {
                    ids.AddRange(RelatedArticle.Related_Articles_Ids);
                }
                else
                {
                    LogService.ReportError(new Exception("Error missing related article"),
                        "Related Article missing related article idList: " + RelatedArticle.Title);
                }
            }
        }

        // SetupView is started without being awaited, so base.ApplyQueryAttributes runs while the
        // fetches are still in progress.
        SetupView();
        base.ApplyQueryAttributes(query);
    }

    /// <summary>
    /// When fetchArticleAndRelated is set, ids holds the one requested id. The first article
    /// returned becomes RelatedArticle, and a second fetch loads its own related ids. Otherwise ids
    /// already holds the related ids, and the page HTML was built in ApplyQueryAttributes.
    /// </summary>
    private async Task SetupView()
    {
        var relatedArticles = await FetchRelatedArticlesData(ids);
        var res = relatedArticles;
        if (fetchArticleAndRelated)
        {
            // When the fetch returns nothing, no HTML is assigned and IsRefreshing keeps its
            // value.
            if (res.Count > 0)
            {
                RelatedArticle = res[0];
                var promoContent = "";
                if (!string.IsNullOrEmpty(RelatedArticle.External_Url))
                {
                    var promo = await GetArticlePromo(RelatedArticle.External_Url);
                    if (promo != null)
                    {
                        promoContent = ArticlePromo(promo);
                    }
                }

                _htmlString = ImageAndTitleHtml(RelatedArticle.Image, RelatedArticle.Title) + "<div class=\"mainDiv\">" +
                              HtmlBodyRelatedArticle() + "</div>" + promoContent;
                var res2 = new List<RelatedArticle>();
                // The body is joined to the CSS here, before the related section, so the related
                // HTML is added only when the fetched article lists related ids.
                var tmp = _cssString + _htmlString;

                if (_relatedArticle.Related_Articles_Ids.Count > 0)
                {
                    var articles2 = new List<int>();
                    articles2.AddRange(_relatedArticle.Related_Articles_Ids);
                    relatedArticles = await FetchRelatedArticlesData(articles2);
                    res2 = relatedArticles;
                    tmp += RelatedHtmlContent(res2);
                }

                // Removes every target="_blank" attribute so that links open in the same frame,
                // where the Navigating handler can cancel and route them.
                var sourceCleaned = tmp.Replace("target=\"_blank\"", "");
                // The bound properties are set on the main thread because this code runs after
                // awaits that may finish off the UI thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    PageTitle = RelatedArticle.Title;
                    LocalSource = new HtmlWebViewSource { Html = sourceCleaned };
                    // RelatedArticles is replaced only when the second fetch found something.
                    // Navigating looks up relatedarticle: links in that collection.
                    if (res2.Count > 0)
                        RelatedArticles = new ObservableCollection<RelatedArticle>(res2);
                    IsRefreshing = false;
                });
            }
        }
        else
        {
            var promoContent = "";
            var extenalUrl = "";
            // An Article's own URL comes before a RelatedArticle's URL when the promo page is
            // chosen, because both objects always exist and either may be filled.
            if (!string.IsNullOrEmpty(Article.ExternalUrl))
                extenalUrl = Article.ExternalUrl;
            else if (!string.IsNullOrEmpty(RelatedArticle.External_Url))
                extenalUrl = RelatedArticle.External_Url;
            if (!string.IsNullOrEmpty(extenalUrl))
            {
                var promo = await GetArticlePromo(extenalUrl);
                if (promo != null)
                {
                    promoContent = ArticlePromo(promo);
                }
            }

            // RelatedHtmlContent runs even for an empty result, which adds only an empty table.
            var sourceString = _cssString + _htmlString + promoContent + RelatedHtmlContent(res);
            var sourceCleaned = sourceString.Replace("target=\"_blank\"", "");
            MainThread.BeginInvokeOnMainThread(() =>
            {
                LocalSource = new HtmlWebViewSource { Html = sourceCleaned };
                RelatedArticles = new ObservableCollection<RelatedArticle>(res);
                IsRefreshing = false;
            });
        }
    }

    /// <summary>
    /// Preamble and Content are used only when both are non-empty; otherwise Body is used. The
    /// exact tag "&lt;p&gt;" in the preamble becomes &lt;p class="ingress"&gt;, which the CSS
    /// styles as semibold 18px. For example, "&lt;p&gt;Intro&lt;/p&gt;" becomes "&lt;p
    /// class=\"ingress\"&gt;Intro&lt;/p&gt;&lt;br&gt;" followed by the content. Tags that carry
    /// attributes are left unchanged.
    /// </summary>
    private string HtmlBodyRelatedArticle()
    {
        var body = "";
        if (!string.IsNullOrEmpty(RelatedArticle.Preamble) && !string.IsNullOrEmpty(RelatedArticle.Content))
        {
            body = RelatedArticle.Preamble.Replace("<p>", "<p class=\"ingress\">") + "<br>" + RelatedArticle.Content;
        }
        else
        {
            body = RelatedArticle.Body;
        }

        return body;
    }

    /// <summary>
    /// Same rule as HtmlBodyRelatedArticle, with DetailInformation as the fallback body.
    /// </summary>
    private string HtmlBodyArticle()
    {
        var body = "";
        if (!string.IsNullOrEmpty(Article.Preamble) && !string.IsNullOrEmpty(Article.Content))
        {
            body = Article.Preamble.Replace("<p>", "<p class=\"ingress\">") + "<br>" + Article.Content;
        }
        else
        {
            body = Article.DetailInformation;
        }

        return body;
    }

    /// <summary>
    /// Both checks run. When the RelatedArticle has a non-zero id and a URL, and the Article also
    /// has a URL, two shares are started one after the other.
    /// </summary>
    private async Task ShowSharePressed()
    {
        if (RelatedArticle.Id != 0)
            if (!string.IsNullOrEmpty(RelatedArticle.External_Url))
            {
                AnalyticsService.LogEvent("ArticleShare", "ArticleName", RelatedArticle.Title);
                var shareService = EvriLia.Shared.Helpers.ServiceHelper.GetService<IStageShareService>();
                await shareService.ShareUrl(RelatedArticle.External_Url);
            }

        if (!string.IsNullOrEmpty(Article.ExternalUrl))
        {
            AnalyticsService.LogEvent("ArticleShare", "ArticleName", Article.ArticleTitle);
            var shareService = EvriLia.Shared.Helpers.ServiceHelper.GetService<IStageShareService>();
            await shareService.ShareUrl(Article.ExternalUrl);
        }
    }

    /// <summary>
    /// The command parameter must be a RelatedArticle, or the cast throws. It is passed on under
    /// the "RelatedArticle" key that ApplyQueryAttributes reads.
    /// </summary>
    private async Task ShowRelatedArticle(object e)
    {
        var relatedArticle = (RelatedArticle)e;
        AnalyticsService.LogEvent("ArticleShowRelated", "ArticleName", relatedArticle.Title);
        await GoToAsync("ArticleView",
            new Dictionary<string, object>
            {
                { "RelatedArticle", relatedArticle }
            });
    }

    #region Play

    /// <summary>
    /// Shared between the two branches of SpeakText: isPlaying picks start or stop, and cts is the
    /// token that a stop cancels.
    /// </summary>
    private bool isPlaying;
    private CancellationTokenSource cts;
    /// <summary>
    /// Computed from isPlaying, so SpeakText raises the change for it by hand each time it flips
    /// the flag.
    /// </summary>
    public string PlayPauseTitle => isPlaying == false ? "Speak" : "Stop";

    public ICommand SpeakCommand => new Command(SpeakText);

    /// <summary>
    /// The same command starts and stops speech. The first call marks playing, picks a voice locale
    /// from the user's country and speaks the tag-stripped text. The next call cancels that speech
    /// through cts.
    /// </summary>
    private async void SpeakText()
    {
        if (isPlaying == false)
        {
            isPlaying = true;
            OnPropertyChanged(nameof(PlayPauseTitle));
            await Task.Delay(200);
            cts = new CancellationTokenSource();

            // Reads the locales the device offers for speech.
            var locales = await TextToSpeech.Default.GetLocalesAsync();

            var tmpLocales = locales as Locale[] ?? locales.ToArray();
            // The first installed locale is the fallback, or none (the default voice) when no locale
            // is installed. The First calls below throw when the country's language is missing,
            // and the catch block then keeps this value.
            var locale = tmpLocales.FirstOrDefault();

            try
            {
                switch (settingsService.UserCountry)
                {
                    case CountryEnum.Norway:
                        // The country choice sets the exact Language tag to look for; any country
                        // outside the three listed uses "sv-SE".
                        locale = tmpLocales.First(x => x.Language == "nb-NO");
                        break;
                    case CountryEnum.Denmark:
                        locale = tmpLocales.First(x => x.Language == "da-DK");
                        break;
                    case CountryEnum.Finland:
                        locale = tmpLocales.First(x => x.Language == "fi-FI");
                        break;
                    default:
                        locale = tmpLocales.First(x => x.Language == "sv-SE");
                        break;
                }
            }
            catch
            {
                // No locale for the current locale, use default
            }

            SpeechOptions options = new()
            {
                Pitch = 1.0f,
                Volume = 0.75f,
                Locale = locale
            };

            // An article opened by its id (the feed) or as a related article is a RelatedArticle,
            // whose Body is the text that DetailInformation holds for an Article. Both are HTML: the tags are not read aloud.
            var text = string.IsNullOrEmpty(Article.DetailInformation) ? RelatedArticle.Body : Article.DetailInformation;
            await TextToSpeech.Default.SpeakAsync(text.StripTagsRegex(), options, cts.Token);
        }
        else
        {
            // Returns at once when no speech has been started (cts is null) or when it has already
            // been cancelled.
            if (cts?.IsCancellationRequested ?? true) return;
            isPlaying = false;
            OnPropertyChanged(nameof(PlayPauseTitle));
            await Task.Delay(200);

            // Cancel the stream
            await cts.CancelAsync();
        }
    }

    #endregion

    #region WebViewEvents

    /// <summary>
    /// Handles each navigation the WebView reports. "tcm:" links are first tried as article ids,
    /// and then resolved as component links. "relatedarticle:" links open a related article from
    /// RelatedArticles, and any other link opens in the browser.
    /// </summary>
    private async void Navigating(object e)
    {
        if (e is WebNavigatingEventArgs arg)
        {
            var uri = arg.Url;

            if (_initialNavigationDone)
            {
                arg.Cancel = true;

                if (uri.Contains("tcm:"))
                {
                    // Only a URL with exactly one hyphen is handled; the text after the hyphen is
                    // the id.
                    var parts = uri.Split('-');

                    if (parts.Count() == 2)
                    {
                        try
                        {
                            // If the part after the hyphen is not a number, int.Parse throws, and
                            // the catch logs the error and returns without trying the component
                            // link.
                            var id = int.Parse(parts[1]);
                            var ids = new List<int> { id };
                            if (ids.Count > 0)
                            {
                                var res = await FetchRelatedArticlesData(ids);
                                if (res.Count > 0)
                                {
                                    var articleItem = res[0];
                                    await GoToAsync("ArticleView",
                                        new Dictionary<string, object>
                                        {
                                            { "RelatedArticle", articleItem }
                                        });
                                    return;
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            LogService.ConsoleWriteLineDebug(exception.Message);
                            return;
                        }

                        // Reached when the id parsed but no article came back for it, so the same
                        // link is then tried as a component link.
                        await ComponentLinkTappedAsync(uri);
                    }
                }
                else if (uri.Contains("relatedarticle:"))
                {
                    var parts = uri.Split('-');

                    if (parts.Count() == 2)
                    {
                        // For example, "relatedarticle:-42" splits into "relatedarticle:" and
                        // "42". The id is compared as text with each article's Id, and nothing
                        // happens when no article matches.
                        var id = parts[1];
                        foreach (var relatedArticle in RelatedArticles)
                            if (relatedArticle.Id.ToString() == id)
                                await GoToAsync("ArticleView",
                                    new Dictionary<string, object>
                                    {
                                        { "RelatedArticle", relatedArticle }
                                    });
                    }
                }
                else
                {
                    await LinkTappedAsync(uri);
                }
            }
        }

        _initialNavigationDone = true;
    }

    /// <summary>
    /// Takes the text after the single hyphen as a component id. If the lookup succeeds, the
    /// returned ApiResponse is opened as a link. If the lookup fails, the error message is shown in
    /// an alert with an OK button.
    /// </summary>
    private async Task<bool> ComponentLinkTappedAsync(string? tcm)
    {
        if (string.IsNullOrEmpty(tcm)) return false;
        var parts = tcm.Split('-');

        if (parts.Count() == 2)
        {
            var id = parts[1];
            var FetchLink = await clubAppComponentLink.GetComponentLink(id);
            if (FetchLink != null && FetchLink.WasSuccessful && FetchLink.Model != null)
            {
                return await LinkTappedAsync(FetchLink.Model.ApiResponse);
            }
            else
            {
                await DialogService.ShowAlertAsync(FetchLink.ErrorMessage, null, AppResources.Ok);
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Opens the link in the system-preferred browser with app colours. Returns false for an empty
    /// link or when opening throws, and true otherwise.
    /// </summary>
    private async Task<bool> LinkTappedAsync(string link)
    {
        if (!string.IsNullOrEmpty(link))
        {
            try
            {
                await Browser.OpenAsync(link, new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = AppColors.Primary500Color,
                    PreferredControlColor = AppColors.WhiteColor
                });
            }
            catch (Exception ex)
            {
                LogService.ConsoleWriteLineDebug(ex.Message);
                return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Written by ApplyQueryAttributes and read by SetupView: ids lists the articles to fetch, and
    /// fetchArticleAndRelated tells whether they are the page's own article or its related ones.
    /// </summary>
    private List<int> ids = new List<int>();
    private bool fetchArticleAndRelated;

    /// <summary>
    /// Returns an empty list on any failed or empty response, so callers only need to check Count.
    /// </summary>
    private async Task<List<RelatedArticle>> FetchRelatedArticlesData(List<int> idList)
    {
        var fetch = await clubAppRelatedArticles.RelatedArticleIds(idList);
        if (fetch != null && fetch.WasSuccessful && fetch.Model != null)
        {
            return fetch.Model;
        }

        return new List<RelatedArticle>();
    }

    /// <summary>
    /// Returns null when the request was not successful; both callers check for null before
    /// building the promo card.
    /// </summary>
    private async Task<ArticlePromoResponse> GetArticlePromo(string pageUrl)
    {
        var fetch = await clubAppRelatedArticles.GetArticlePromoAsync(pageUrl);
        if (fetch.WasSuccessful)
        {
            return fetch.Model;
        }

        return null;
    }

    #endregion
}
