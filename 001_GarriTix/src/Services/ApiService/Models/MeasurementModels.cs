// API models for weight and height measurements and product recommendations.
namespace GarriTix.Services.ApiService.Models;

public class MeasurementResponse
{
    public List<Measurement> WeightHeightMeasurement { get; set; } = new();
}

/// <summary>
/// Height and Weight are metric. The imperial values divide by 2.54 cm per inch and 0.45359237 kg
/// per pound. Example: 70 cm gives 27.559 in, shown as 27.6, and 5 kg gives 11.0231 lb, shown as
/// 11.02.
/// </summary>
public class Measurement
{
    public int MeasureId { get; set; }
    public DateTime Date { get; set; }
    public double Height { get; set; }
    public double Weight { get; set; }
    public double ImperialHeight => Height / 2.54;
    public double ImperialWeight => Weight / 0.45359237;
    /// <summary>
    /// Math.Round without a mode rounds midpoints to even, so 2.25 at one decimal gives 2.2, not
    /// 2.3.
    /// </summary>
    public double HeightShort => Math.Round(Height, 1);
    public double WeightShort => Math.Round(Weight, 2);
    public double ImperialHeightShort => Math.Round(ImperialHeight, 1);
    public double ImperialWeightShort => Math.Round(ImperialWeight, 2);
}

public class MeasurmentRegisterWeightAndHeight
{
    public int ChildId { get; set; }
    public double Height { get; set; }
    public double Weight { get; set; }
    public DateTime Date { get; set; }
}

/// <summary>
/// Unlike the register request, the edit request carries MeasureId to name the entry it changes.
/// The remove request pairs the same id with ChildId.
/// </summary>
public class MeasurmentEditWeightAndHeight
{
    public int MeasureId { get; set; }
    public int ChildId { get; set; }
    public double Height { get; set; }
    public double Weight { get; set; }
    public DateTime Date { get; set; }
}

public class RemoveMeasurementRequest
{
    public int ChildId { get; set; }
    public int MeasureId { get; set; }
}

public class ProductsRequest
{
    public int ChildId { get; set; }
}

public class ProductsItem
{
    public string Name { get; set; } = "";
    public string PackshotImage { get; set; } = "";
    public string IntroImage { get; set; } = "";
    public string PageUrl { get; set; } = "";
}
