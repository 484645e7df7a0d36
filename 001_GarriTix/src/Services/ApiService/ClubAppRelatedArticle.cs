/*
 * Looks up club app articles through the injected REST client. RelatedArticleIds POSTs a list of
 * article ids, and GetArticlePromoAsync GETs a promo for a page URL. Each method wraps the reply
 * in a Result.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService;

public class ClubAppRelatedArticle : IClubAppRelatedArticle
{
    private readonly IMyRestClient restClient;

    public ClubAppRelatedArticle(IMyRestClient restClient)
    {
        this.restClient = restClient;
    }

    public async Task<Result<List<RelatedArticle>>> RelatedArticleIds(List<int> relatedArticleIds)
    {
        // The id list is passed on unchanged; an empty or null list is not handled here and
        // reaches the endpoint as given.
        var request = new ArticleRequest {RelatedArticleIds = relatedArticleIds};

        var result = await restClient.ExecutePostAsync<List<RelatedArticle>>(
            "ClubApp.ful/api/v1/articles",
            data: request);

        return result.WasSuccessful && result.Model != null
            ? new Result<List<RelatedArticle>>(result.Model)
            : new Result<List<RelatedArticle>>(result.GenericResponse);
    }

    /// <summary>
    /// pageUrl is escaped before it is placed into the query string. On failure the Result carries the
    /// response's ErrorMessage, not its GenericResponse as in the other methods.
    /// </summary>
    public async Task<Result<ArticlePromoResponse>> GetArticlePromoAsync(string pageUrl)
    {
        // A null pageUrl is escaped as an empty string, so the request still goes out with an
        // empty value. For example, a/b?c is sent as a%2Fb%3Fc.
        var response = await restClient.ExecuteGetAsync<ArticlePromoResponse>(
            $"ClubApp.ful/api/v1/GetArticlePromo?pageUrl={Uri.EscapeDataString(pageUrl ?? string.Empty)}");

        return response.WasSuccessful && response.Model != null
            ? new Result<ArticlePromoResponse>(response.Model)
            : new Result<ArticlePromoResponse>(response.ErrorMessage);
    }
}
