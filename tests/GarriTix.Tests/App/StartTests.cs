using Xunit;

namespace GarriTix.Tests.App;

[Collection("App")]
public class StartTests
{
    [Fact]
    public void FirstStartAsksForTheCountryThenWelcomes()
    {
        using var app = AppSession.Start();
        Assert.Equal("CountrySelectionView", app.Page);
        app.Do("do SwedenCommand");
        Assert.Equal("WelcomeView", app.Page);
    }

    [Fact]
    public void BackendDownShowsTheServerErrorPage()
    {
        using var app = AppSession.Start(backendRunning: false);
        Assert.Equal("BackendServicePromptView", app.Page);
    }
}
