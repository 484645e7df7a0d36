/*
 * Wraps the club app's point shop endpoints on one injected REST client, with each method making a
 * single GET or POST and converting the reply. The two count methods return a plain int and fall
 * back to 0 when the call fails, logging any exception caught while reading the model. The other
 * methods wrap the outcome in a Result. That Result holds the model when the call succeeded and
 * returned data, and the response's GenericResponse otherwise. The class keeps no state beyond the
 * injected client and logger.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services.ApiService;

public class ClubAppPointsShop : IClubAppPointsShop
{
    private readonly IMyRestClient restClient;
    /// <summary>
    /// Only the two int-returning methods use this, to log exceptions they catch.
    /// </summary>
    private readonly ILogService logService;

    public ClubAppPointsShop(IMyRestClient restClient, ILogService logService)
    {
        this.restClient = restClient;
        this.logService = logService;
    }

    public async Task<int> GetCurrentPoints()
    {
        // An unsuccessful call returns 0, the same value as a real zero balance, so callers cannot
        // tell the two apart from this method alone.
        var res = await restClient.ExecuteGetAsync<int>("ClubApp.ful/api/v1/pointshop/getcurrentpoints");
        if (!res.WasSuccessful)
            return 0;

        try
        {
            return res.Model;
        }
        catch (Exception e)
        {
            logService.ConsoleWriteLineDebug(e);
            return 0;
        }
    }

    /// <summary>
    /// Same flow as GetCurrentPoints, against the campaign codes endpoint: a failed call yields 0
    /// rather than an error.
    /// </summary>
    public async Task<int> GetCurrentCampaignCodes()
    {
        var result = await restClient.ExecuteGetAsync<int>("ClubApp.ful/api/v1/pointshop/getcurrentcampaigncodes");
        if (!result.WasSuccessful)
            return 0;

        try
        {
            return result.Model;
        }
        catch (Exception e)
        {
            logService.ConsoleWriteLineDebug(e);
            return 0;
        }
    }

    public async Task<Result<MembershipLevelResponse>> GetMembershipLevel()
    {
        var result = await restClient.ExecuteGetAsync<MembershipLevelResponse>(
            "ClubApp.ful/api/v1/pointshop/getmembershiplevel");

        // A successful response with a null model counts as a failure, so a Result built from the
        // model never holds null.
        return result.WasSuccessful && result.Model != null
            ? new Result<MembershipLevelResponse>(result.Model)
            : new Result<MembershipLevelResponse>(result.GenericResponse);
    }

    public async Task<Result<List<PointHistoryResponse>>> GetPointsHistory()
    {
        var result = await restClient.ExecuteGetAsync<List<PointHistoryResponse>>(
            "ClubApp.ful/api/v1/pointshop/getpointhistory");

        return result.WasSuccessful && result.Model != null ? new Result<List<PointHistoryResponse>>(result.Model) : new Result<List<PointHistoryResponse>>(result.GenericResponse);
    }

    public async Task<Result<RedeemCodeResponse>> RedeemCode(string code)
    {
        // The code goes in a one-entry dictionary keyed redeemCode as the third argument, with
        // null as the second. TransferPoints and ConvertCodes instead pass a request object
        // through the named data argument.
        var response = await restClient.ExecutePostAsync<RedeemCodeResponse>(
            "ClubApp.ful/api/v1/pointshop/RedeemCode",
            null,
            new Dictionary<string, string>
            {
                { "redeemCode", code }
            }
        );

        return response.WasSuccessful && response.Model != null
            ? new Result<RedeemCodeResponse>(response.Model)
            : new Result<RedeemCodeResponse>(response.GenericResponse);
    }

    /// <summary>
    /// The caller-built request is sent as it is; nothing here checks it for null or validates its
    /// fields.
    /// </summary>
    public async Task<Result<TransferPointsResponse>> TransferPoints(TransferPointsRequest request)
    {
        var response = await restClient.ExecutePostAsync<TransferPointsResponse>(
            "ClubApp.ful/api/v1/pointshop/TransferPoints",
            data: request);

        return response.WasSuccessful && response.Model != null
            ? new Result<TransferPointsResponse>(response.Model)
            : new Result<TransferPointsResponse>(response.GenericResponse);
    }

    public async Task<Result<ConvertCodesResponse>> ConvertCodes(ConvertCodesRequest request)
    {
        var response = await restClient.ExecutePostAsync<ConvertCodesResponse>(
            "ClubApp.ful/api/v1/pointshop/ConvertCodes",
            data: request);

        return response.WasSuccessful && response.Model != null
            ? new Result<ConvertCodesResponse>(response.Model)
            : new Result<ConvertCodesResponse>(response.GenericResponse);
    }

    public async Task<Result<ConvertCodesTitlesResponse>> GetConvertCodesData()
    {
        var result = await restClient.ExecuteGetAsync<ConvertCodesTitlesResponse>(
            "ClubApp.ful/api/v1/pointshop/getconvertcodesdata");

        return result.WasSuccessful && result.Model != null
            ? new Result<ConvertCodesTitlesResponse>(result.Model)
            : new Result<ConvertCodesTitlesResponse>(result.GenericResponse);
    }

    public async Task<Result<TransferPointsTitlesResponse>> GetPointTransferData()
    {
        var result = await restClient.ExecuteGetAsync<TransferPointsTitlesResponse>(
            "ClubApp.ful/api/v1/pointshop/getpointtransferdata");

        return result.WasSuccessful && result.Model != null
            ? new Result<TransferPointsTitlesResponse>(result.Model)
            : new Result<TransferPointsTitlesResponse>(result.GenericResponse);
    }
}
