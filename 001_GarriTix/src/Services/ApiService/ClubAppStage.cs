/*
 * Fetches a child's stage range and stage pages from v4 endpoints and adjusts the returned models
 * for display. GetStage needs a StagesRange, such as one from GetStageRange, and copies its
 * CurrentStage into the page. A child with Id 0 gets a CurrentStage of -1, a page not marked
 * current, and an extra section for adding a pregnancy or child.
 */
using System.Net.Http.Json;
using System.Text.Json;
using GarriTix.Helpers;
using GarriTix.Models.Local;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService;

public class ClubAppStage:IClubAppStage
{
    private readonly IMyRestClient restClient;

    public ClubAppStage(IMyRestClient restClient)
    {
        this.restClient = restClient;
    }

    public async Task<Result<StagesRange>> GetStageRange(ChildModel child)
    {
        // The stage type enum is sent as its integer value.
        var dict = new Dictionary<string, string>
        {
            { "childId", child.Id.ToString() },
            { "stageType", ((int)child.ChildStageType).ToString() }
        };

        var outcome = await restClient.ExecuteGetAsync< StagesRange>("ClubApp.ful/api/v4/getstagerange", dict, true, 2);
        if (!outcome.WasSuccessful || outcome.Model == null)
            return new Result<StagesRange>(outcome.GenericResponse, false);

        // This runs after the fetch, so for Id 0 it overrides whatever current stage the server
        // returned.
        if (child.Id == 0)
        {
            outcome.Model.CurrentStage = -1;
        }
        return new Result<StagesRange>(outcome.Model, true);
    }
    
    public async Task<Result<StagePage>> GetStage(StagesRange stagesRange, StageRangeItem stageRangItem,
        int stageNumber, ChildModel child)
    {
        // The child is sent only when the range item matches its stage type. For example, a
        // Toddler child viewing a Baby item sends childId 0.
        var childId = (child.ChildStageType == stageRangItem.ChildStageType) ? child.Id : 0;
        var dict = new Dictionary<string, string>
        {
            { "stageNumber", stageNumber.ToString() },
            { "childId", childId.ToString() },
            { "stageType", ((int)stageRangItem.ChildStageType).ToString() },
            { "periodUnitType", ((int)stageRangItem.StageUnitType).ToString() }
        };

        var outcome = await restClient.ExecuteGetAsync< StagePage>("ClubApp.ful/api/v4/getstage", dict, true, 2);
        if (!outcome.WasSuccessful || outcome.Model is null)
            return new Result<StagePage>(outcome.GenericResponse, false);
        
        // This tests child.Id rather than the computed childId, so a real child viewing another
        // stage type keeps the server's values.
        if (child.Id == 0)
        {
            outcome.Model.IsCurrentStage = false;
            // Insert at index 1 needs at least one section. With one section the placeholder goes
            // last; with three it becomes the second.
            if (outcome.Model.Section_Info.Count > 0)
            {
                outcome.Model.Section_Info.Insert(1, new SectionInfo
                {
                    AddPregnancyOrChildSection = true,
                });  
            }
        }
        
        // The type tested is the one the server returned. The 20-unit top margin applies only when
        // a real child was sent.
        if (outcome.Model.ChildStageType == ChildStageType.Baby || outcome.Model.ChildStageType == ChildStageType.Toddler)
        {
            if (childId != 0 && outcome.Model.Section_Info.Count > 0)
            {
                outcome.Model.Section_Info[0].SectionTopMargin = new Microsoft.Maui.Thickness(0, 20, 0, 0);
            }
        }
        // The header gets the same value, so for a range from a child with Id 0, both show -1.
        outcome.Model.CurrentStageNumber = stagesRange.CurrentStage;
        outcome.Model.StageHeader.CurrentStageNumber = stagesRange.CurrentStage;
        return new Result<StagePage>(outcome.Model, true);
    } 
}
