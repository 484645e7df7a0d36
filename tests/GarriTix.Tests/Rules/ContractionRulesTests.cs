/*
 * Checks how the contraction timer page measures intervals, removes entries and filters them by
 * member, and runs the ContractionTimer tick loop on its own. One signed-in session is shared by
 * all tests through the class fixture. Open writes the saved entries as JSON into the settings
 * service before resolving the view model, so the page opens with them. Commands run through
 * session.App.Ui, and delete confirmations are answered with Remove.
 */
using System.Text.Json;
using GarriTix.Helpers;
using GarriTix.Models.Local;
using GarriTix.Services;
using GarriTix.Tests.Jobs;
using GarriTix.ViewModels.Stage;
using Xunit;

namespace GarriTix.Tests.Rules;

[Collection("App")]
public class ContractionRulesTests(LoggedInApp session) : IClassFixture<LoggedInApp>
{
    int Me => session.App.Member.Id;

    // The timer page as it opens with these entries saved (newest first), each (member, seconds ago it started, seconds it lasted).
    ContractionTimerViewModel Open(params (int User, int Ago, int Lasted)[] saved)
    {
        // A single "now" anchors every entry, so their offsets stay exact relative to each other.
        var now = DateTime.Now;
        session.Service<ISettingsService>().SavedContractionItems = JsonSerializer.Serialize(saved.Select(s => new ContractionModel
        {
            GbwUserId = s.User, StartDateTime = now.AddSeconds(-s.Ago), StopDateTime = now.AddSeconds(-s.Ago + s.Lasted), Interval = "?"
        }));
        return session.Service<ContractionTimerViewModel>();
    }

    [Theory]
    [InlineData(125, "2Min5s")]
    [InlineData(60, "60s")]
    public void IntervalRunsFromThePreviousStopToThisStart(int secondsAgo, string interval)
    {
        // The saved entry started secondsAgo earlier and lasted zero seconds, so starting and
        // stopping now gives an interval of secondsAgo: 125 s shows as 2Min5s, while 60 s stays
        // 60s.
        var vm = Open((Me, secondsAgo, 0));
        session.App.Ui(() => vm.TimerCommand.Execute(null));
        session.App.Ui(() => vm.TimerCommand.Execute(null));
        Assert.Equal((interval, "0s"), (vm.ContractionItems[0].Interval, vm.ContractionItems[0].Duration)); // stopped before the first tick
    }

    [Fact]
    public void RemovingAnEntryMeasuresItsNeighboursAgain()
    {
        // The entries stop 90, 190 and 390 s ago. Once the middle one is gone, the newest measures
        // from 390 s ago to its start 100 s ago: 290 s, shown as 4Min50s.
        var vm = Open((Me, 100, 10), (Me, 200, 10), (Me, 400, 10));
        session.App.Ui(() => vm.DeleteCommand.Execute(vm.ContractionItems[1]));
        session.App.Do("answer Remove");
        Assert.Equal(["4Min50s", "-"], vm.ContractionItems.Select(c => c.Interval));
        // The removal is written back, leaving two of the three saved entries.
        Assert.Equal(2, JsonSerializer.Deserialize<List<ContractionModel>>(session.Service<ISettingsService>().SavedContractionItems).Count);
    }

    [Fact]
    public void EntriesOfAnotherMemberAreNotShownButKept()
    {
        // The entry with user 0 is listed with the member's own, while the other member's entry is
        // hidden, giving two items.
        var vm = Open((Me, 100, 10), (Me + 1, 200, 10), (0, 300, 10));
        Assert.Equal(2, vm.ContractionItems.Count);
        session.App.Ui(() => vm.DeleteCommand.Execute(vm.ContractionItems[0]));
        session.App.Do("answer Remove");
        // Deleting a listed entry rewrites the saved list but keeps the hidden member's entry.
        Assert.Contains(JsonSerializer.Deserialize<List<ContractionModel>>(session.Service<ISettingsService>().SavedContractionItems), c => c.GbwUserId == Me + 1);
    }

    [Fact]
    public void StoppedTimerTicksNoMoreUntilStartedAgain()
    {
        var ticks = 0;
        // A 40 ms interval gives several ticks in 300 ms; the counter is incremented atomically
        // because ticks may come from another thread.
        var timer = new ContractionTimer(TimeSpan.FromMilliseconds(40), () => Interlocked.Increment(ref ticks));
        session.App.Ui(timer.Start);
        Thread.Sleep(300);
        session.App.Ui(timer.Stop);
        // The count read right after Stop must still hold 200 ms later.
        var stopped = Volatile.Read(ref ticks);
        Thread.Sleep(200);
        Assert.True(stopped > 0);
        Assert.Equal(stopped, Volatile.Read(ref ticks));
        // Starting again after Stop must bring more ticks.
        session.App.Ui(timer.Start);
        Thread.Sleep(300);
        session.App.Ui(timer.Stop);
        Assert.True(Volatile.Read(ref ticks) > stopped);
    }
}
