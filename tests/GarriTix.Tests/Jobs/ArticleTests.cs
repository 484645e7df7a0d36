// The club's content: the article library, reading an article, offers and benefits (jobs J21, J22, J33; J73, an error the app reports).
using GarriTix.Tests.App;
using GarriTix.ViewModels.Article;
using GarriTix.ViewModels.OffersBenefits;
using Xunit;

namespace GarriTix.Tests.Jobs;

[Collection("App")]
public class ArticleTests
{
    /// <summary>
    /// Starts the session that People.Start sets up, then opens the hamburger menu tab, where the
    /// library and offers commands are reached.
    /// </summary>
    static AppSession More()
    {
        var app = People.Start();
        app.Tab("HamburgerMenu");
        return app;
    }

    // What the article page's web view does when the user taps a link (the host's web view has raised its page load).
    static void Tap(AppSession app, params string[] urls)
    {
        var vm = app.Vm<ArticleViewModel>();
        foreach (var url in urls)
            app.Host.Run(() => vm.NavigatingCommand.Execute(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, url)));
        app.Host.WaitIdle();
    }

    [Fact]
    public void J21_J73_BrowseTheLibraryAndOpenASearchHit()
    {
        using var app = More();
        app.Do("do ArticleLibraryTapCommand");
        var vm = app.Vm<ArticleLibraryViewModel>();
        // The library opens on the Pregnant tab, which holds a single group of two articles.
        Assert.Equal("Pregnant", vm.SelectedTab.Name);
        Assert.Equal(["Eating well when pregnant", "Packing the hospital bag"], vm.ArticlesList.Single().ArticleItems.Select(a => a.ArticleTitle));
        // The third tab entry narrows the list to a single article.
        app.Do("do SelectedTabCommand ArticleTabMenuItems[2]");
        Assert.Equal("Potty training", vm.ArticlesList.Single().ArticleItems.Single().ArticleTitle);
        app.Do("tap Potty training");
        Assert.Equal(("ArticleView", "Potty training"), (app.Page, app.Vm<ArticleViewModel>().PageTitle));
        People.Saw(app, "CRASHLOG Exception: Error missing related article"); // it has none: the log service reports it
        app.Do("back");

        // Typing the query and pressing Enter leaves browse mode and shows the hits with their
        // count.
        app.Do("type Search Articles bag");
        app.Do("key Enter");
        Assert.Equal((false, "Packing the hospital bag", "Search results: 1"), (vm.IsBrowserMode, vm.ArticleHitList.Single().Title, vm.SearchResultCountText));
        app.Do("tap Packing the hospital bag");
        Assert.Equal(("ArticleView", "Packing the hospital bag"), (app.Page, app.Vm<ArticleViewModel>().PageTitle));
    }

    [Fact]
    public void J22_ReadAnArticleFromTheFeedAndFollowItsLinks()
    {
        using var app = People.Start();
        app.Do($"do ListItemSelectCommand StoryItemsList[{People.Index(app, i => i.StoryType == "articlepost")}]");
        // The article is rendered as local HTML that holds its body, a relatedarticle link and the
        // related article's heading in capitals.
        var html = app.Vm<ArticleViewModel>().LocalSource.Html;
        Assert.Contains("<p>Eat varied food. Avoid raw fish.</p>", html);
        Assert.Contains("Join the diaper club", html);
        Assert.Contains("<a href=\"relatedarticle:-2\"", html);
        Assert.Contains("<h2>PACKING THE HOSPITAL BAG</h2>", html);
        // Speak reads the text aloud in sv-SE, which the host logs as a SPEAK line.
        app.Do("tap Speak");
        People.Saw(app, "SPEAK sv-SE: Eat varied food. Avoid raw fish.");

        app.Do("do ShowShareCommand");
        People.Saw(app, $"SHARE Share: {app.Backend.Urls.First()}/site/a/1");

        // An ordinary web link and a tcm link are tapped; the OPEN lines below show the web link
        // opened as it is and the tcm link mapped to a component URL under the backend's first
        // address.
        Tap(app, "https://example.org/more", "tcm:12-999");
        app.Do("tap Packing the hospital bag");
        People.Saw(app, "OPEN https://example.org/more");
        People.Saw(app, "OPEN " + app.Backend.Urls.First() + "/site/component/999");
        Assert.Equal(("ArticleView", "Packing the hospital bag"), (app.Page, app.Vm<ArticleViewModel>().PageTitle));
        // This tcm link opens an article inside the app instead, as the new page title shows.
        Tap(app, "tcm:12-3");
        Assert.Equal("Sleep in the first months", app.Vm<ArticleViewModel>().PageTitle);
    }

    [Fact]
    public void J33_BrowseOffersAndGoToAnOffer()
    {
        using var app = More();
        app.Do("do OffersBenefitsTapCommand");
        Assert.Equal(["20% off diapers", "Free baby book"], app.Vm<OffersAndBenefitsViewModel>().Offers.Select(o => o.Heading));
        app.Do("do ReadMoreCommand Offers[0]");
        var vm = app.Vm<OffersAndBenefitsDetailsViewModel>();
        Assert.Equal(("OffersAndBenefitsDetailsView", "Go to the offer", true, true), (app.Page, vm.OfferDetails.OffersButtonText, vm.ShowFaq, vm.ShowBullets));
        app.Do("do ShowMoreLessCommand OfferDetails.OfferFaqs[0]");
        Assert.True(vm.OfferDetails.OfferFaqs[0].ShowAnswer);
        // Without an argument, ReadMoreCommand on the details page opens the offer through the
        // backend's sso path; only the URL's start, up to t=, is checked.
        app.Do("do ReadMoreCommand");
        People.Saw(app, $"OPEN {app.Backend.Urls.First()}/sso/offer?t=");
    }
}
