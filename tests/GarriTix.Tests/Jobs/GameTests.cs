// The diaper game job from the More menu, and when a round earns the 100 points.
using GarriTix.DiaperGame;
using GarriTix.Tests.App;
using Microsoft.Maui.Storage;
using Xunit;

namespace GarriTix.Tests.Jobs;

[Collection("App")]
public class GameTests
{
    static AppSession OnGamePage()
    {
        var app = AppSession.StartLoggedIn();
        app.Tab("HamburgerMenu");
        app.Do("do GameCommand");
        return app;
    }

    static bool WaitFor(Func<bool> done, int ms = 20000)
    {
        for (var watch = System.Diagnostics.Stopwatch.StartNew(); watch.ElapsedMilliseconds < ms; Thread.Sleep(20))
            if (done())
                return true;
        return false;
    }

    [Fact]
    public void J64_ARoundOf100CatchesEarns100Points()
    {
        using var app = OnGamePage();
        app.Do("tap Start The Game");
        app.Do("tap PantsTouch3");
        app.Do("touch GameView start 206 850");
        app.Host.Run(() => GamePage.HighScore = 99); // the first 99 catches (two minutes of play) are skipped
        // Sweep the diaper across the bottom until the next poop lands in it, then let go.
        for (var i = 0; GamePage.HighScore < 100 && i < 1500; i++)
        {
            app.Host.Execute($"touch GameView drag {50 + i % 4 * 100} 850");
            Thread.Sleep(10);
        }
        app.Host.Execute("touch GameView end 50 850");
        Assert.True(WaitFor(() => app.Host.Lines.Contains("TOAST You Have Recieved 100 Brivano Points")), "no game over with points");
        Assert.Equal(100, app.Member.Points);
        Assert.True(app.Host.Run(() => Preferences.Get("has_gotten_100_points_from_diaper_game", false)));
        app.Do("tap To The Campaign Site");
        Assert.StartsWith("OPEN https://se.diaper-brand.example/capturepocket/", app.Host.Lines.Last(l => l.StartsWith("OPEN")));
    }

    [Theory]
    [InlineData(99, false, false)]  // below 100: nothing is asked
    [InlineData(100, true, false)]  // this phone already got the points: nothing is asked
    [InlineData(100, false, true)]  // the club already gave them: refused, no toast, still unmarked
    public void NoPointsBelow100OrWhenAlreadyGiven(int score, bool givenHere, bool givenByClub)
    {
        using var app = OnGamePage();
        app.Member.GotGamePoints = givenByClub;
        var page = (GamePage)app.Host.CurrentPage;
        app.Host.Run(() =>
        {
            Preferences.Set("has_gotten_100_points_from_diaper_game", givenHere);
            GamePage.HighScore = score;
            return page.TryRegisterCode();
        });
        app.Host.WaitIdle();
        Assert.DoesNotContain(app.Host.Lines, l => l.StartsWith("TOAST"));
        Assert.Equal(0, app.Member.Points);
        Assert.Equal(givenHere, app.Host.Run(() => Preferences.Get("has_gotten_100_points_from_diaper_game", false)));
    }
}
