// Navigation parameter keys shared by view models.
namespace GarriTix;

public static class Constants
{
    public const string StoryId = "StoryId";
    public const string StoryItem = "StoryItem";
}
