// Stage range item types the stage page switches between.
namespace GarriTix.Services.ApiService.Models;

public static class Enums
{
    public enum StageType
    {
        Current = 1,
        PregnantIsNotCurrent = 2,
        FutureStage = 3,
    }
}
