using GarriTix.Controls.Charts;
using SkiaSharp;
using Xunit;

namespace GarriTix.Tests.Rules;

public class ChartRulesTests
{
    // The growth chart as the weight and height page sets it up, on a 400-unit wide view at density 2.
    static BrivanoLineChart Chart(bool hideTitles, params (float Age, float Value)[] entries) => new()
    {
        Margin = 20, LabelTextSize = 16, ScreenScale = 2, ParentViewWidth = 400, HideTitles = hideTitles,
        BrivanoEntries = entries.Select(e => new BrivanoEntry(e.Age, "", e.Value)).ToList()
    };

    // Twelve months fill the view; the value axis runs from 0 to the highest value rounded up, under a top space.
    [Theory]
    [InlineData(true, 10f, 385f)]  // (800 - 10 - 40) / 12 = 62.5 px a month
    [InlineData(false, 40f, 400f)] // titles shown: (800 - 40 - 40) / 12 = 60 px a month
    public void PointsArePlacedByAgeAndValue(bool hideTitles, float x0, float x6)
    {
        var chart = Chart(hideTitles, (0, 3.5f), (6, 7.2f));
        var plot = chart.CalculatePlotSize(900, 600, chart.CalculateFooterHeight());
        var points = chart.CalculatePoints(plot);
        Assert.Equal([x0, x6], points.Select(p => p.X));
        Assert.Equal(50 + 4.5f / 8 * plot.Height, points[0].Y, 3);
        Assert.Equal(50 + 0.8f / 8 * plot.Height, points[1].Y, 3);
    }

    [Theory]
    [InlineData(90.2f, 20)]
    [InlineData(20.5f, 10)]
    [InlineData(20f, 2)]
    public void ValueLabelsAreSpacedByTheHighestValue(float highest, int space)
    {
        Assert.Equal(space, Chart(true, (1, highest)).YValueSpace());
    }

    [Fact]
    public void TapPicksTheNearestPointWithin100Pixels()
    {
        var chart = Chart(true, (0, 3.5f), (6, 7.2f));
        chart.CalculatePoints(new SKSize(800, 500));
        chart.HandleTap(380, 110);
        Assert.Equal(6, chart.TappedEntry.Age);
        chart.HandleTap(200, 500); // nearest is 190 px away
        Assert.Equal(6, chart.TappedEntry.Age);
    }
}
