/*
 * Declares stage lookups for a child: GetStageRange returns a StagesRange, which is passed back
 * with one of its items and a stage number to GetStage to fetch one page.
 */
using GarriTix.Models.Local;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppStage
    {
        Task<Result<StagesRange>> GetStageRange(ChildModel child);
        Task<Result<StagePage>> GetStage(StagesRange stagesRange, StageRangeItem stageRangItem, int stageNumber, ChildModel child);
    }
}
