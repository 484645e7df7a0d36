/*
 * Fetches content items for one key from the club app API with an authorized GET. A failed call or
 * an empty body becomes a failed Result that carries the transport's generic response. Otherwise
 * the Result holds the response's content item list.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService
{
    public class ClubAppStart : IClubAppStart
    {
        private readonly IMyRestClient restClient;

        public ClubAppStart(IMyRestClient restClient)
        {
            this.restClient = restClient;
        }

        public async Task<Result<List<EpiContentlItem>>> EpiContent(string key)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "key", key },
            };

            var response = await this.restClient.ExecuteGetAsync<EpiContentResponse>("ClubApp.ful/api/v1/epicontent", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 2);

            // A call can succeed yet return no body, so both conditions are checked before
            // ContentItems is read; either one falls back to the generic failure response.
            if (!response.WasSuccessful || response.Model == null)
            {
                return new Result<List<EpiContentlItem>>(response.GenericResponse, false);
            }
            return new Result<List<EpiContentlItem>>(response.Model.ContentItems, true);
        }
    }
}
