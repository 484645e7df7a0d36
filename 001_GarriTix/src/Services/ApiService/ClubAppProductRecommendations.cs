/*
 * Fetches product recommendations for one child. Products wraps the child id in a ProductsRequest
 * and POSTs it to the products endpoint. It returns a Result holding the list when the call
 * succeeded with a non-null body, or the response's GenericResponse otherwise.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService;

public class ClubAppProductRecommendations : IClubAppProductRecommendations
{
    private readonly IMyRestClient restClient;

    public ClubAppProductRecommendations(IMyRestClient restClient)
    {
        this.restClient = restClient;
    }

    public async Task<Result<List<ProductsItem>>> Products(int childId)
    {
        var request = new ProductsRequest {ChildId = childId};

        var result = await restClient.ExecutePostAsync<List<ProductsItem>>(
            "ClubApp.ful/api/v1/products",
            data: request);

        return result.WasSuccessful && result.Model != null
            ? new Result<List<ProductsItem>>(result.Model)
            : new Result<List<ProductsItem>>(result.GenericResponse);
    }
}
