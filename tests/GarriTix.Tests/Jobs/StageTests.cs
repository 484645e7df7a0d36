/*
 * Checks the Stages tab, sharing a week, the contraction timer and the due-date calculator, each
 * through a signed-in session. J11 moves between weeks by the range menu, by the next and previous
 * labels and by horizontal swipes, then switches to a child, whose stages count in months instead.
 * J12 composes the polaroid share for the current week. J13 times two contractions and deletes
 * one. J14 calculates a due date from a conception date and carries it back to the pregnancy page.
 * The expected numbers follow from the session's pregnancy date measured from today.
 */
using GarriTix.Tests.App;
using Microsoft.Maui.Controls;
using GarriTix.ViewModels.Settings;
using GarriTix.ViewModels.Stage;
using Xunit;

namespace GarriTix.Tests.Jobs;

[Collection("App")]
public class StageTests
{
    // Anna is due in 100 days: day 180 of 280, week 25; Lisa is 5 months old.
    [Fact]
    public void J11_StagesTabShowsTheCurrentWeekAndAnyWeekTapped()
    {
        using var app = AppSession.StartLoggedIn();
        // Adds a second child, reached later as Children[1].
        app.AddChild("Lisa", 5);
        app.Tab("Stages");
        var vm = app.Vm<StagesViewModel>();
        var header = vm.StagePage.StageHeader;
        // The 64 percent is 180 of 280 days, about 64.3, shown as 64.
        Assert.Equal(("Week 25", "(25+5)", "100 Days Left", 64f), (header.StageNumberText, header.WeekDayText, header.PregnancyDaysLeftText, vm.CurrentStagePercent));
        // Sharing the stage is offered on the current week; once another week is picked it is
        // turned off.
        Assert.True(vm.AllowStageShare);

        // The menu selection is made on the UI thread, as a binding would make it.
        app.Ui(() => vm.RangeMenu.SelectedItem = vm.StagesRange.StageRanges.First(r => r.StageNumber == 10));
        Assert.Equal("Week 10", vm.StagePage.Section_Info[0].SectionTitle);
        Assert.False(vm.AllowStageShare);
        // The article share still works for the week picked and links to that week's page.
        app.Do("do ShareArticleCommand");
        Assert.Contains(app.Host.Lines, l => l.StartsWith("SHARE Share: ") && l.EndsWith("/site/stages/1/10"));

        // Next and Previous step one week at a time: from week 11, two steps back lands on week 9.
        app.Do("tap NextStageLabel");
        Assert.Equal("Week 11", vm.StagePage.Section_Info[0].SectionTitle);
        app.Do("tap PreviousStageLabel");
        app.Do("tap PreviousStageLabel");
        // A 200-unit horizontal move with little vertical drift counts as a swipe, so from week 9
        // the leftward swipe goes on to week 10.
        app.Do("touch ScrollView start 300 400");
        app.Do("touch ScrollView end 100 420"); // a swipe to the left: the next week
        Assert.Equal("Week 10", vm.StagePage.Section_Info[0].SectionTitle);
        // A rightward swipe goes back from week 10 to week 9, and the selected stage item follows
        // the page.
        app.Do("touch ScrollView start 100 400");
        app.Do("touch ScrollView end 300 380");
        Assert.Equal(("Week 9", 9), (vm.StagePage.Section_Info[0].SectionTitle, vm.SelectedStageItem.StageNumber));

        // Choosing the child switches the page to months; the label is looked up on the live page
        // through the host.
        app.Do("set SelectedChild Children[1]");
        var month = app.Host.Run(() => app.Host.CurrentPage.FindByName<Label>("ChildStageLabel"));
        Assert.Equal(("Lisa", "Month 5", true), (vm.StagePage.Section_Info[0].SectionSubTitle, month.Text, month.IsVisible));
        app.Do("tap NextStageLabel");
        // Moving forward advances the child's month in both the section title and the label.
        Assert.Equal(("Month 6", "Month 6"), (vm.StagePage.Section_Info[0].SectionTitle, month.Text));
    }

    [Fact]
    public void J12_SharingTheWeekComposesItsPolaroid()
    {
        using var app = AppSession.StartLoggedIn();
        app.Tab("Stages");
        // The share starts from the current week, so the holder carries that week's numbers.
        app.Do("do ShareStageCommand");
        Assert.Equal("ComposeShareView", app.Page);
        var holder = app.Vm<ComposeShareViewModel>().StageShareTypeHolder;
        Assert.Equal(("(25+5)", "Week 25", 100, 64), (holder.WeekDayText, holder.WeeksPastText, holder.DaysRemaining, holder.PercentHasPassed));
        Assert.EndsWith("/media/polaroid-bw.png", holder.PolaroidUrlBlackAndWhite);
        Assert.True(app.Vm<ComposeShareViewModel>().HasLoadedPhoto); // the frames came down over https
        // Switching to colour and sharing the video must finish without any error or alert line
        // being recorded.
        app.Do("do ChoosePictureColorCommand");
        app.Do("do ShareVideoCommand");
        Assert.DoesNotContain(app.Host.Lines, l => l.StartsWith("ERROR") || l.StartsWith("ALERT"));
    }

    [Fact]
    public void J13_ContractionTimerListsEachContractionWithItsInterval()
    {
        using var app = AppSession.StartLoggedIn();
        app.Tab("HamburgerMenu");
        app.Do("do ContractionTimerTapCommand");
        app.Do("tap Start");
        app.Do("wait 2600"); // past the first tick, with room on a busy machine
        // The first press stops the contraction Start began, the second starts a new one and the
        // third stops it, leaving two entries.
        app.Do("do TimerCommand");
        app.Do("do TimerCommand");
        app.Do("do TimerCommand");
        var items = app.Vm<ContractionTimerViewModel>().ContractionItems;
        Assert.Equal(2, items.Count);
        // The newest entry comes first. Its interval is 0s because it began right after the
        // previous stop; the oldest has no predecessor and shows "-".
        Assert.Equal(("0s", "-"), (items[0].Interval, items[1].Interval));
        Assert.Matches("^[1-9]s$", items[1].Duration); // as the last tick left it

        // Deleting the older entry asks for confirmation. The entry left then has no predecessor,
        // so it also shows "-".
        app.Do("do DeleteCommand ContractionItems[1]");
        app.Do("answer Remove");
        Assert.Equal("-", Assert.Single(items).Interval);
    }

    [Fact]
    public void J14_CalculatedDueDateGoesBackToThePregnancy()
    {
        using var app = AppSession.StartLoggedIn();
        app.Tab("HamburgerMenu");
        app.Do("do MyFamilyViewTapCommand");
        app.Do("do EditPregnancyCommand");
        app.Do("do HelpCalculateDueDateCommand");
        var vm = app.Vm<CalculateDueDateViewModel>();
        app.Ui(() => vm.SelectedCalculationMethod = vm.CalculationMethods[1]); // conception date
        app.Do($"set CalculateDate {DateTime.Today.AddDays(-30):yyyy-MM-dd}");
        Assert.Equal(DateTime.Today.AddDays(235), vm.ResultDate); // 279 - 14 - 30 (Sweden)

        // Returns to the pregnancy page with the calculated date placed in ChildDate.
        app.Do("do UpdateDateCommand");
        Assert.Equal("PregnancyView", app.Page);
        Assert.Equal(DateTime.Today.AddDays(235), app.Vm<PregnancyViewModel>().ChildDate);
    }
}
