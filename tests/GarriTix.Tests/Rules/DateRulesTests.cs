/*
 * Checks the age text that DateFunctions.CalculateYourAge builds, first between a birth date and a
 * measurement date, then from a birth date up to now. Expected strings name resource keys in
 * braces, and Words swaps each one for its lower-cased resource text, so the tests follow whatever
 * language the resources resolve to.
 */
using GarriTix.Helpers;
using GarriTix.Resources.Translations;
using Xunit;

namespace GarriTix.Tests.Rules;

public class DateRulesTests
{
    /// <summary>
    /// Lower-cases a resource word, since the age text is compared in lower case.
    /// </summary>
    static string W(string text) => text.ToLower();

    // The age beside a measurement in the history.
    [Theory]
    [InlineData("2025-01-01", "2025-01-02", "1 {Day}")]
    [InlineData("2025-01-01", "2025-01-11", "1 {Week_Short} 3 {Days}")]
    [InlineData("2025-01-01", "2025-03-06", "2 {Month_Short}")]
    [InlineData("2024-01-01", "2025-03-06", "1 {Year_Short} 2 {Month_Short}")]
    public void AgeOnAMeasureDate(string born, string measured, string age)
    {
        // Worked case: a birth ten days before the measurement gives one week and three days. A
        // span of just over a year and two months shows years and months only.
        Assert.Equal(Words(age), DateFunctions.CalculateYourAge(DateTime.Parse(born), DateTime.Parse(measured)));
    }

    // The age shown today, by days, weeks, months and years lived.
    [Theory]
    [InlineData(0, 0, 3, "3 {Days}")]
    [InlineData(0, 0, 10, "1 {Week_Short}")]
    [InlineData(0, 1, 15, "1 {Month} 2 {Week_Short}")]
    [InlineData(0, 6, 0, "6 {Months}")]
    [InlineData(1, 3, 0, "1 {Year} 3 {Months}")]
    [InlineData(2, 1, 0, "2 {Years} 1 {Month}")]
    [InlineData(4, 0, 0, "4 {Years}")]
    public void AgeToday(int years, int months, int days, string age)
    {
        // The birth is placed a minute before the exact span of years, months and days. Per the
        // data, ten days today shows only one week, with no leftover days, unlike the measurement
        // form.
        var born = DateTime.Now.AddYears(-years).AddMonths(-months).AddDays(-days).AddMinutes(-1);
        Assert.Equal(Words(age), DateFunctions.CalculateYourAge(born));
    }

    /// <summary>
    /// Replaces each braced key with the lower-cased translation. Any key not in the list stays as
    /// written and makes the comparison fail.
    /// </summary>
    static string Words(string text)
    {
        foreach (var key in new[] { "Days", "Day", "Week_Short", "Month_Short", "Year_Short", "Months", "Month", "Years", "Year" })
            text = text.Replace("{" + key + "}", W(AppResources.ResourceManager.GetString(key)));
        return text;
    }
}
