/*
 * Drives the weight and height screens through a scripted app session. Text commands such as tap,
 * do, set and answer act on the current page, and each test then checks the view models, the
 * store's measures and the host's output lines. Every test starts from OpenGrowth, which logs in,
 * adds an eight-month-old child with two measurements and opens the page past its intro. The tests
 * then read the chart, add a measurement after a rejected entry, and edit and remove entries in
 * the history.
 */
using GarriTix.Controls.Charts;
using GarriTix.Tests.App;
using GarriTix.ViewModels.WeightHeight;
using Xunit;

namespace GarriTix.Tests.Jobs;

/// <summary>
/// Being in the App collection keeps these tests from running in parallel with the other tests of
/// that collection.
/// </summary>
[Collection("App")]
public class GrowthTests
{
    // Elsa, 8 months, measured at birth and at 3 months; the weight and height page opened from the More tab.
    static AppSession OpenGrowth()
    {
        var app = AppSession.StartLoggedIn();
        // Each tuple is age in months, kilograms and centimetres, which gives the 3.5/50 and
        // 6.1/62 values the tests expect.
        app.AddChild("Elsa", 8, (0, 3.5, 50), (3, 6.1, 62));
        app.Tab("HamburgerMenu");
        app.Do("do WeightHeightTapCommand");
        app.Do("do MoveOnCommand"); // the intro, first time only
        return app;
    }

    [Fact]
    public void J18_GrowthChartShowsWeightThenHeightAndProducts()
    {
        using var app = OpenGrowth();
        Assert.Equal("WeightHeightView", app.Page);
        var vm = app.Vm<WeightHeightViewModel>();
        Assert.Equal((6.1, 62.0), (vm.LatestRegisteredWeight, vm.LatestRegisteredHeight));
        var chart = vm.ChartView.Chart;
        Assert.Equal([3.5f, 6.1f], chart.BrivanoEntries.Select(e => e.Value));
        Assert.Equal(6.1f, chart.TappedEntry.Value); // the newest is shown

        app.Do("do ShowHeightCommand");
        Assert.Equal(BrivanoEntryValueType.Height, vm.ValueType);
        Assert.Equal<object>(BrivanoEntryValueType.Height, vm.ChartView.ValueType);
        Assert.Equal([50f, 62f], chart.BrivanoEntries.Select(e => e.Value));
        // The chosen product's 5-9 kg range covers the latest weight of 6.1 kg.
        Assert.Equal("Diapers size 3 (5-9 kg)", vm.SelectedCarouselItem.Name);
        app.Do("do GoToDiaperWebCommand");
        Assert.Contains(app.Host.Lines, l => l.StartsWith("OPEN ") && l.Contains("/site/p/3?utm_source="));
    }

    [Fact]
    public void J19_AddAMeasurementAfterFixingAMistypedWeight()
    {
        using var app = OpenGrowth();
        app.Do("do AddWeightAndHeightCommand");
        var vm = app.Vm<WeightHeightAddEditViewModel>();
        // A comma decimal followed by a unit fails validation, giving exactly one error and no
        // save.
        app.Do("set Weight.Value 7,4kg");
        app.Do("do ValidateInputCommand");
        Assert.Equal(["Please Enter A Valid Weight"], vm.Errors);
        Assert.False(vm.EnableSave);

        app.Do("set Weight.Value 7.4");
        app.Do("set Height.Value 66");
        app.Do("do ValidateInputCommand");
        app.Do("do SaveCommand");
        Assert.Equal("WeightHeightView", app.Page);
        Assert.Contains(app.Store.Measures, m => m.Weight == 7.4 && m.Height == 66 && m.Date.Date == DateTime.Today);
        Assert.Equal(7.4, app.Vm<WeightHeightViewModel>().LatestRegisteredWeight);
    }

    [Fact]
    public void J20_EditAndRemoveMeasurementsInTheHistory()
    {
        using var app = OpenGrowth();
        app.Do("do ViewHistoryCommand");
        var vm = app.Vm<WeightHeightHistoryViewModel>();
        Assert.Equal(["3,5 Kg", "6,1 Kg"], vm.WeightHeightData.Select(d => d.WeightValue));
        Assert.Equal("3 mo", vm.WeightHeightData[1].AgeOnDate);
        app.Do("do ShowMenuCommand WeightHeightData[1]");
        app.Do("answer Edit");
        var date = app.Vm<WeightHeightAddEditViewModel>().Date;
        // The child is eight months old, so nine months back is before birth and the save is
        // refused with an alert.
        app.Do($"set Date {DateTime.Today.AddMonths(-9):yyyy-MM-dd}"); // before Elsa was born
        app.Do("do SaveCommand");
        Assert.StartsWith("ALERT : Date Must Be Between Date Of Birth And Today", app.Host.OpenDialog);
        app.Do("answer Ok");
        app.Do($"set Date {date:yyyy-MM-dd}");
        app.Do("set Weight.Value 6.3");
        app.Do("do SaveCommand");
        Assert.Equal("WeightHeightHistoryView", app.Page);
        Assert.Equal(["3,5 Kg", "6,3 Kg"], vm.WeightHeightData.Select(d => d.WeightValue));

        // Removing takes two answers, Remove from the menu and then Delete to confirm, and leaves
        // only the edited measure.
        app.Do("do ShowMenuCommand WeightHeightData[0]");
        app.Do("answer Remove");
        app.Do("answer Delete");
        Assert.Equal(6.3, Assert.Single(app.Store.Measures).Weight);
        Assert.Single(vm.WeightHeightData);
    }
}
