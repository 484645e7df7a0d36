/*
 * Tests weight and height measurements through a logged-in app session shared by the class. The
 * add or edit form is opened by passing query attributes as Shell navigation would. Saving lands
 * measures in the app's store, and the tests check the conversion to kilograms and centimetres,
 * the input checks and the date bounds. They also check which stored measures the API returns and
 * how the chart orders new entries. Since the session is shared, Child reuses one child and each
 * save puts the unit setting back to metric.
 */
using System.Collections.ObjectModel;
using GarriTix.Controls.Charts;
using GarriTix.Models.Local;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Tests.Jobs;
using GarriTix.ViewModels.WeightHeight;
using ClubApi;
using Xunit;

namespace GarriTix.Tests.Rules;

[Collection("App")]
public class GrowthRulesTests(LoggedInApp session) : IClassFixture<LoggedInApp>
{
    /// <summary>
    /// Finds the child named Elsa in the member's family, adding her only if she is missing, so all
    /// tests work on the same child.
    /// </summary>
    Kid Child => session.App.Store.Families[session.App.Member.FamilyId].Kids.FirstOrDefault(k => k.Name == "Elsa") ?? session.App.AddChild("Elsa", 8);

    // The add (or edit) form opened for the child, in metric or imperial units.
    WeightHeightAddEditViewModel Form(bool metric, int measureId = 0)
    {
        var kid = Child;
        // The unit setting is written before the form is resolved and opened.
        session.Service<ISettingsService>().UseMetricSystem = metric;
        var vm = session.Service<WeightHeightAddEditViewModel>();
        var child = new ChildWhModel { Id = kid.ChildId, Name = kid.Name, BirthDate = kid.BirthDate, IsSelected = true };
        child.Measurements.WeightHeightMeasurement = [new() { MeasureId = measureId, Date = DateTime.Today, Weight = 1, Height = 1 }];
        session.App.Ui(() => vm.ApplyQueryAttributes(measureId == 0
            ? new Dictionary<string, object> { ["CollectionOfChildWHModel"] = new ObservableCollection<ChildWhModel> { child } }
            : new Dictionary<string, object> { ["ChildWhModel"] = child }));
        return vm;
    }

    Measure Save(WeightHeightAddEditViewModel vm, string weight, string height)
    {
        // Snapshot of the store, so the newly saved measure can be found by difference.
        var before = session.App.Store.Measures.ToList();
        // Sets weight and height and saves in one UI-thread step.
        session.App.Ui(() => { vm.Weight.Value = weight; vm.Height.Value = height; vm.SaveCommand.Execute(null); });
        // Puts the shared setting back to metric for later tests.
        session.Service<ISettingsService>().UseMetricSystem = true;
        // Null when nothing was saved; more than one new measure throws.
        return session.App.Store.Measures.Except(before).SingleOrDefault();
    }

    /// <summary>
    /// Worked cases: a comma decimal gives 7.5 kg, and 3500 g gives 3.5 kg. In imperial, 10 lb = 10
    /// × 0.45359237 = 4.5359237 kg and 20 in = 50.8 cm. With imperial units the grams switch is
    /// ignored, so 10 still means pounds.
    /// </summary>
    [Theory]
    [InlineData(true, false, "7.4", "66", 7.4, 66)]
    [InlineData(true, false, "7,5", "", 7.5, 0)] // a comma, as typed in Sweden
    [InlineData(true, true, "3500", "", 3.5, 0)]
    [InlineData(false, false, "10", "20", 4.5359237, 50.8)]
    [InlineData(false, true, "10", "", 4.5359237, 0)] // grams only count in metric
    public void AddedMeasurementIsSentInKgAndCm(bool metric, bool grams, string weight, string height, double kg, double cm)
    {
        var vm = Form(metric);
        if (grams)
            session.App.Ui(() => vm.ChangeKgGramCommand.Execute(null));
        var saved = Save(vm, weight, height);
        // Rounded to seven places so floating-point noise from the conversion does not fail the
        // match.
        Assert.Equal((kg, cm), (Math.Round(saved.Weight, 7), Math.Round(saved.Height, 7)));
    }

    [Fact]
    public void EditedMeasurementIsSentInKgAndCmToo()
    {
        var measure = new Measure { MeasureId = session.App.Store.NewId(), ChildId = Child.ChildId, Weight = 5, Height = 60, Date = DateTime.Today };
        session.App.Store.Measures.Add(measure);
        // Opens the edit form in imperial units for a measure already in the store.
        var vm = Form(false, measure.MeasureId);
        session.App.Ui(() => { vm.Weight.Value = "12"; vm.Height.Value = "25"; vm.SaveCommand.Execute(null); });
        session.Service<ISettingsService>().UseMetricSystem = true;
        // The stored measure is changed in place: 12 lb = 5.4431084 kg and 25 in = 63.5 cm.
        Assert.Equal((5.4431084, 63.5), (Math.Round(measure.Weight, 7), Math.Round(measure.Height, 7)));
    }

    /// <summary>
    /// Letters in the weight or a unit in the height give an error. Both fields empty gives no
    /// error but still blocks saving.
    /// </summary>
    [Theory]
    [InlineData("abc", "", false, "Please Enter A Valid Weight")]
    [InlineData("", "", false, null)]
    [InlineData("7.5", "66 cm", false, "Please Enter A Valid Height")]
    [InlineData("7.5", "66", true, null)]
    public void SaveNeedsOneValueAndNoInvalidOne(string weight, string height, bool enabled, string error)
    {
        var vm = Form(true);
        session.App.Ui(() => { vm.Weight.Value = weight; vm.Height.Value = height; vm.ValidateInputCommand.Execute(null); });
        Assert.Equal(enabled, vm.EnableSave);
        Assert.Equal(error == null ? [] : [error], vm.Errors);
    }

    [Theory]
    [InlineData(-1, false)]
    [InlineData(1, false)] // tomorrow
    [InlineData(0, true)]  // the birth day
    public void MeasurementDateMustBeFromBirthToToday(int daysFrom, bool saved)
    {
        var vm = Form(true);
        // Minus one is the day before birth, plus one is tomorrow, and zero is the birth date
        // itself.
        var date = daysFrom > 0 ? DateTime.Today.AddDays(daysFrom) : Child.BirthDate.AddDays(daysFrom);
        session.App.Ui(() => vm.Date = date);
        var measure = Save(vm, "4", "");
        Assert.Equal(saved, measure != null);
        // A rejected date opens a dialog with this message; a saved one does not.
        Assert.Equal(saved, !(session.App.Host.OpenDialog ?? "").Contains("Date Must Be Between Date Of Birth And Today"));
        if (!saved)
            session.App.Do("answer Ok");
    }

    [Fact]
    public void MeasurementsFromBeforeTheDayBeforeBirthAreLeftOut()
    {
        var kid = Child;
        // Adds measures 48 hours before birth, 12 hours before, and at birth.
        foreach (var hours in new[] { -48, -12, 0 })
            session.App.Store.Measures.Add(new Measure { MeasureId = session.App.Store.NewId(), ChildId = kid.ChildId, Weight = 3, Date = kid.BirthDate.AddHours(hours) });
        // Calls the measurement API on the app host and blocks until it answers.
        var result = session.App.Host.Run(() => session.Service<IClubAppMeasurement>().GetMeasurement(kid.ChildId, kid.BirthDate)).GetAwaiter().GetResult();
        // Nothing older than 12 hours before birth is returned, while the measure exactly 12 hours
        // before is kept.
        Assert.DoesNotContain(result.Model.WeightHeightMeasurement, m => m.Date < kid.BirthDate.AddHours(-12));
        Assert.Contains(result.Model.WeightHeightMeasurement, m => m.Date == kid.BirthDate.AddHours(-12));
    }

    [Fact]
    public void NewEntriesReachTheChartSortedByAgeWithoutTheOldSelection()
    {
        // Built on the host with an entry already tapped, to check that new items clear it.
        var view = session.App.Host.Run(() => new BrivanoChartView { Chart = new BrivanoLineChart { TappedEntry = new BrivanoEntry(1, "", 1) } });
        session.App.Ui(() => view.ItemsSource = new List<BrivanoEntry> { new(6, "", 7), new(0, "", 3.5f), new(3, "", 6) });
        // The entries arrive with ages 6, 0 and 3 and are expected back in rising order.
        Assert.Equal([0f, 3f, 6f], view.Chart.BrivanoEntries.Select(e => e.Age));
        Assert.Null(view.Chart.TappedEntry);
    }
}
