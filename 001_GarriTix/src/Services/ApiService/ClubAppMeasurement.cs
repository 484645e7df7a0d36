/*
 * Talks to the club app height-and-weight endpoints through the injected REST client, turning each
 * reply into a Result. Failed calls return the client's GenericResponse with the success flag. No
 * method here wraps the REST call itself in a try, so exceptions from it reach the caller. Only
 * GetMeasurement post-processes data, trimming measurements older than the child's birth date and
 * reporting through logService if that trimming throws.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services.ApiService;

public class ClubAppMeasurement : IClubAppMeasurement
{
    private readonly IMyRestClient restClient;
    /// <summary>
    /// Used only to report errors raised while filtering measurements in GetMeasurement.
    /// </summary>
    private readonly ILogService logService;

    public ClubAppMeasurement(IMyRestClient restClient, ILogService logService)
    {
        this.restClient = restClient;
        this.logService = logService;
    }

    /// <summary>
    /// Get measurements for the weight/height chart. Measurements dated before the day before
    /// <paramref name="childBirthDate"/> are filtered out.
    /// </summary>
    /// <param name="childId">The child to fetch data from.</param>
    /// <param name="childBirthDate">The child birthday</param>
    /// <returns>Measurement</returns>
    public async Task<Result<MeasurementResponse>> GetMeasurement(int childId, DateTime childBirthDate)
    {
        var parameters = new Dictionary<string, string>(){{"ChildId", $"{childId}"}};
        var response = await restClient.ExecuteGetAsync<MeasurementResponse>("ClubApp.ful/api/v1/heightandweight/getmeasurement", parameters, true, 2);
        if (!response.WasSuccessful || response.Model == null)
            return new Result<MeasurementResponse>(response.GenericResponse, false);

        try
        {
            // Removes entries dated at or before one day before the birth date, time of day
            // included. For a birth date at midnight the cutoff is midnight of the previous day: a
            // measurement at exactly that midnight is removed, one at noon that day is kept. If
            // the list is null this throws and is logged below.
            response.Model.WeightHeightMeasurement.RemoveAll(x => x.Date <= childBirthDate.AddDays(-1));
        }
        catch (Exception e)
        {
            var properties = new Dictionary<string, object>(){{"Info", "Error in GetMeasurement ClubAbMeasurement"}};
            // The error is only logged; the model, possibly unfiltered, is still returned as a
            // success below.
            logService.ReportError(e,properties);
        }
        
        return new Result<MeasurementResponse>(response.Model, true);
    }
    
    public async Task<Result<bool>> RegisterWeightAndHeight(MeasurmentRegisterWeightAndHeight weightAndHeight)
    {
       // The object goes as the request body with no extra parameters, and the Measurement model
       // in the reply is discarded.
       var response = await restClient.ExecutePostAsync<Measurement>("ClubApp.ful/api/v1/heightandweight/registerweightandheight", weightAndHeight, null, true, 1);
       if (!response.WasSuccessful)
           return new Result<bool>(response.GenericResponse, response.WasSuccessful);
       return new Result<bool>(true, response.WasSuccessful);
    }
    
    public async Task<Result<bool>> EditWeightAndHeight(MeasurmentEditWeightAndHeight weightAndHeight)
    {
        var response = await restClient.ExecutePostAsync<Measurement>("ClubApp.ful/api/v1/heightandweight/editweightandheight", weightAndHeight, null, true, 1);
        if (!response.WasSuccessful)
            return new Result<bool>(response.GenericResponse, response.WasSuccessful);
        return new Result<bool>(true, response.WasSuccessful);
    }

    public async Task<Result<GenericResponse>> RemoveMeasurement(RemoveMeasurementRequest removeRequest)
    {
        var parameters = new Dictionary<string, string>
        {
            { "childId", $"{removeRequest.ChildId}" },
            { "measureId", $"{removeRequest.MeasureId}" }
        };

        var response = await restClient.ExecuteDeleteAsync<GenericResponse>("ClubApp.ful/api/v1/heightandweight/removemeasurement", parameters, true, 1);

        if (!response.WasSuccessful)
            return new Result<GenericResponse>(response.GenericResponse, response.WasSuccessful);

        // A successful delete returns no payload, only the flag; the server's GenericResponse
        // model is dropped.
        return new Result<GenericResponse>((GenericResponse)null, response.WasSuccessful);
    }
}
