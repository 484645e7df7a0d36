/*
 * Fetches ClubApp article data through the injected REST client and turns each reply into a
 * Result. The story feed and category carousels come by GET, and article search by POST. All three
 * methods follow one pattern: an unsuccessful call or a reply with no model becomes a failed
 * Result holding the client's error message. Any other reply becomes a successful Result wrapping
 * the model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services.ApiService
{
    public class ClubAppArticleLibrary : IClubAppArticleLibrary
    {
        private readonly IMyRestClient restClient;

        public ClubAppArticleLibrary(IMyRestClient restClient)
        {
            this.restClient = restClient;
        }

        public async Task<Result<Models.LibraryArticles>> GetStoryFeedArticles()
        {
            var restcall = await restClient.ExecuteGetAsync<Models.LibraryArticles>("ClubApp.ful/api/v1/getstoryfeedcarousel", null, true, 2);

            // A successful call with an empty body still counts as failure here, unlike CartGet,
            // which returns an empty cart in that case.
            if (!restcall.WasSuccessful || restcall.Model == null)
            {
                return new Result<Models.LibraryArticles>(restcall.ErrorMessage);
            }

            return new Result<Models.LibraryArticles>(restcall.Model, true);
        }

        public async Task<Result<Models.LibraryArticles>> LibraryArticles(int id)
        {
            // The id travels as the scope query value, so id 7 sends scope=7.
            var restcall = await restClient.ExecuteGetAsync<Models.LibraryArticles>($"ClubApp.ful/api/v1/getcategorylistcarousel", new Dictionary<string, string>
            {
                {"scope", id.ToString()}
            }, true, 2);

            if (!restcall.WasSuccessful || restcall.Model == null)
            {
                return new Result<Models.LibraryArticles>(restcall.ErrorMessage);
            }

            return new Result<Models.LibraryArticles>(restcall.Model, true);
        }

        public async Task<Result<Models.SearchArticleResponse>> Search(Models.SearchArticleRequest searchRequest)
        {
            // The request object is sent as the POST body, with no extra query parameters.
            var restcall = await restClient.ExecutePostAsync<Models.SearchArticleResponse>("ClubApp.ful/api/v1/Search",
                searchRequest,null, true, 1);

            if (!restcall.WasSuccessful || restcall.Model == null)
            {
                return new Result<Models.SearchArticleResponse>(restcall.ErrorMessage);
            }

            return new Result<Models.SearchArticleResponse>(restcall.Model, true);
        }
    }
}
