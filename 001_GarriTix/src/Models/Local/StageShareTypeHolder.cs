/*
 * Bundle of public fields describing what to share for a stage. It defaults to photo, general
 * media and child type. WeeksPastText is its only property and can be set only within the
 * assembly.
 */
namespace GarriTix.Models.Local;

public class StageShareTypeHolder
{
    public int CurrentMonth;

    public string ChildAge = "";
    public string ChildName = "";
    public string PolaroidUrlColored = "";
    public string PolaroidUrlBlackAndWhite = "";
    public StageShareType ShareType = StageShareType.Photo;
    public StageSocialMediaType SocialMediaType = StageSocialMediaType.General;
    public StageType Type = StageType.Child;
    public string VideoUrl = "";
    public string WeekDayText = "";
    public string WeeksPastText { get; internal set; } = "";
    public int WeeksPast;
    public int DaysRemaining = 0;
    public int PercentHasPassed = 0;
}
