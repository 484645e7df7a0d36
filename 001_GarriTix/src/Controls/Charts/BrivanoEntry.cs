/*
 * Chart data point: age, date text and value are fixed at construction, while colours and screen
 * position stay settable.
 */
using System.Runtime.CompilerServices;
using SkiaSharp;

namespace GarriTix.Controls.Charts;

public class BrivanoEntry
{
    public BrivanoEntry(float age, string date, float value)
    {
        Age = age;

        Date = date;
        Value = value;
    }

    public float Age { get; }
    public string Date { get; }
    public float Value { get; }
    public SKColor Color { get; set; }= SKColors.Black;
    public SKColor TextColor { get; set; } = SKColors.Gray;
    /// <summary>
    /// Stays at (0, 0) until assigned.
    /// </summary>
    public SKPoint ScreenPosition { get; set; }
}
