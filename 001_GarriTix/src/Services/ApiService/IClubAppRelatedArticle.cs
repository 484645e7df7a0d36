/*
 * Related article contract: resolving articles from a list of ids, and fetching an article promo
 * for a page URL.
 */
using EvriLia.Shared.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppRelatedArticle
    {
        Task<Result<List<Models.RelatedArticle>>> RelatedArticleIds(List<int> relatedArticleIds);
		Task<Result<Models.ArticlePromoResponse>> GetArticlePromoAsync(string pageUrl);
	}
}
