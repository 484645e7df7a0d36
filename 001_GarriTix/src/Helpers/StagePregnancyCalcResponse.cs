/*
 * Plain data holder with settable integer counts and a child stage type; the empty constructor
 * leaves every value at its default.
 */
using GarriTix.Models.Local;

namespace GarriTix.Helpers;

public class StagePregnancyCalcResponse
{
    public int WeekInProgress { get; set; }
    public int WeeksGone { get; set; }
    public int Day { get; set; }
    public int PregnancyPassedPercentage { get; set; }
    public int PregnancyDaysLeft { get; set; }
    public ChildStageType ChildStageType { get; set; }

    public StagePregnancyCalcResponse()
    {
    }
}
