/*
 * Wraps the offers endpoints of the club app REST API. A GET fetches the offer list and a POST
 * fetches one offer's details, both returned as a Result that fails when the call fails or the
 * body is empty.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService;

public class ClubAppOffers : IClubAppOffers
{
    private readonly IMyRestClient restClient;

    public ClubAppOffers(IMyRestClient restClient)
    {
        this.restClient = restClient;
    }
    
    public async Task<Result<List<OffersResponse>?>> GetOffers()
    {
        var result = await restClient.ExecuteGetAsync<List<OffersResponse>>("ClubApp.ful/api/v1/offers/getOffers");

        if (!result.WasSuccessful || result.Model is null)
        {
            return new Result<List<OffersResponse>?>(result.GenericResponse, false);
        }

        return new Result<List<OffersResponse>?>(result.Model, true);
    }

    /// <summary>
    /// The offer id is sent as a query string on a POST with no body, rather than on a GET like the
    /// list call.
    /// </summary>
    public async Task<Result<OfferDetailsResponse?>> GetOfferDetails(int offerId)
    {
        var queryStrings = new Dictionary<string, string>
        {
            {"offerId", offerId.ToString()}
        };

        var result = await restClient.ExecutePostAsync<OfferDetailsResponse>("ClubApp.ful/api/v1/offers/getOfferDetails", null, queryStrings);

        if (!result.WasSuccessful || result.Model is null)
        {
            return new Result<OfferDetailsResponse?>(result.GenericResponse, false);
        }

        return new Result<OfferDetailsResponse?>(result.Model, true);
    }
}
