/*
 * Checks that an app started without a running backend opens on the backend prompt page.
 */
using Xunit;

namespace GarriTix.Tests.App;

[Collection("App")]
public class StartTests
{
    [Fact]
    public void BackendDownShowsTheServerErrorPage()
    {
        using var app = AppSession.Start(backendRunning: false);
        Assert.Equal("BackendServicePromptView", app.Page);
    }
}
