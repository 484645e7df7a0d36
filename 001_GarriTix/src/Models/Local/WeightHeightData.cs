/*
 * One measurement row by date with age text; height and weight start as "-" so unset values show a
 * dash.
 */
namespace GarriTix.Models.Local;

public class WeightHeightData
{

    public WeightHeightData()
    {
        HeightValue = "-";
        WeightValue = "-";
    }

    public int MeasureId { get; set; }
    public DateTime Date { get; set; }
    public string AgeOnDate { get; set; } = "";
    public string HeightValue { get; set; } 
    public string WeightValue { get; set; } 
}
