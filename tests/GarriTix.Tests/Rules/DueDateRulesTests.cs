/*
 * Drives the due-date calculation through the services of a logged-in app session, which xUnit
 * shares across this class as a fixture. The first test calls the calculation service directly
 * with a pregnancy info. The second goes through the view model, as a user picking a method would.
 * The country on the member's shared user details is set before each calculation, because it picks
 * the pregnancy length that the method then moves.
 */
using EvriLia.Maui.Models;
using GarriTix.Services;
using GarriTix.Tests.Jobs;
using GarriTix.ViewModels.Settings;
using Xunit;

namespace GarriTix.Tests.Rules;

[Collection("App")]
public class DueDateRulesTests(LoggedInApp session) : IClassFixture<LoggedInApp>
{
    /// <summary>
    /// A fixed start day, so every expected result is a plain number of days added to it.
    /// </summary>
    static readonly DateTime Day = new(2026, 1, 10);

    /// <summary>
    /// Worked case: Sweden with the last-period method and a 31-day cycle expects 279 + 3 = 282
    /// days. Germany with a 25-day cycle expects 279 − 3. Conception in Norway expects 283 − 14,
    /// and IVF in Finland with argument −5 expects 280 − 14 − 5.
    /// </summary>
    [Theory]
    [InlineData("se", DueDateCalculationTypeMethod.FirstDayLastMenstrualPeriod, 31, 279 + 3)]
    [InlineData("no", DueDateCalculationTypeMethod.ConceptionDate, 0, 283 - 14)]
    [InlineData("fi", DueDateCalculationTypeMethod.Ivf, -5, 280 - 14 - 5)]
    [InlineData("de", DueDateCalculationTypeMethod.FirstDayLastMenstrualPeriod, 25, 279 - 3)]
    public void DueDateIsTheCountrysPregnancyLengthMovedByTheMethod(string country, DueDateCalculationTypeMethod method, int argument, int days)
    {
        // The session's user details are shared by every test in the class, so the country is
        // written on each run rather than relied on from an earlier test.
        session.Service<IMemberService>().GetUserDetails().CountryIsoCode = country;
        var result = session.Service<ICalculationDueDateService>().CalculateDueDate(new PregnancyInfo
        {
            CalculateDate = Day, CalculationMethod = new PickerItem { ItemValue = (int)method }, CalculateArgumentTwo = new PickerItem { ItemValue = argument }
        });
        // The result carries the date in Model, and it is compared against the fixed day moved by
        // the expected count.
        Assert.Equal(Day.AddDays(days), result.Model);
    }

    [Theory]
    [InlineData(0, "28", 279)]     // last period: a 28-day cycle preselected
    [InlineData(1, null, 279 - 14)] // conception: no second choice
    [InlineData(2, "2", 279 - 14 - 2)] // IVF: a 2-day embryo preselected
    public void ChoosingAMethodPreselectsItsChoiceAndRecalculates(int method, string choice, int days)
    {
        session.Service<IMemberService>().GetUserDetails().CountryIsoCode = "se";
        var vm = session.Service<CalculateDueDateViewModel>();
        // Starts the page's appearing work on the UI thread without awaiting it; the discard keeps
        // the task unobserved.
        session.App.Ui(() => _ = vm.OnAppearingAsync());
        session.App.Ui(() => vm.CalculateDate = Day);
        session.App.Ui(() => vm.SelectedCalculationMethod = vm.CalculationMethods[method]);
        // Three checks at once: the second picker is shown only when the method has a preset
        // choice, the result date matches, and the form counts as valid.
        Assert.Equal((choice != null, Day.AddDays(days), true), (vm.ShowArgumentTwo, vm.ResultDate, vm.UpdateIsValid));
        if (choice != null)
            Assert.Equal(choice, vm.SelectedCalculateArgumentTwo.ItemTitle);
    }
}
