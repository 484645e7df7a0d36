/*
 * Async API contract for article library content: fetching articles by scope, fetching story feed
 * articles, and searching. Each call returns a Result wrapper.
 */
using EvriLia.Shared.Helpers;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppArticleLibrary
    {
        /// <summary>
        /// scope selects which library's articles are returned.
        /// </summary>
        Task<Result<Models.LibraryArticles>> LibraryArticles(int scope);
        Task<Result<Models.LibraryArticles>> GetStoryFeedArticles();
        Task<Result<Models.SearchArticleResponse>> Search(Models.SearchArticleRequest searchRequest);
    }
}
