// API models for articles, article search, related articles and EPiServer content.
namespace GarriTix.Services.ApiService.Models;

/// <summary>
/// Values start at 1, so a default 0 matches no category.
/// </summary>
public enum ArticleCategories
{
    Pregnancy = 1,
    Baby = 2,
    Toddler = 3,
}

/// <summary>
/// Strings start empty and lists start as empty lists rather than null, so a newly built article
/// can be read without null checks.
/// </summary>
public class Article
{
    public int ID { get; set; }
    public string ArticleTitle { get; set; } = "";
    public string CategoryTitle { get; set; } = "";
    public string Thumbnail { get; set; } = "";
    public string Preamble { get; set; } = "";
    public string Content { get; set; } = "";
    public string DetailInformation { get; set; } = "";
    public string ExternalUrl { get; set; } = "";
    public List<int> RelatedArticleIds { get; set; } = new();
    public bool IsNavigateLocalItem { get; set; }
    public bool PopularArticle { get; set; }
}

/// <summary>
/// ArticleCarouselDataTemplateSelector shows the popular-articles card for items of this type and
/// the search-hit card for anything else.
/// </summary>
public class ArticlesInCategory
{
    public List<Article> ArticleItems { get; set; } = new();
}

public class ArticleHit
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string Category { get; set; } = "";
    public string Image { get; set; } = "";
}

/// <summary>
/// Offset and PageSize page through the search results. Both are 0 unless they are set.
/// </summary>
public class SearchArticleRequest
{
    public string Query { get; set; } = "";
    public int Offset { get; set; }
    public int PageSize { get; set; }
}

public class SearchArticleResponse
{
    public List<ArticleHit> Articles { get; set; } = new();
}

public class ArticleRequest
{
    public List<int> RelatedArticleIds { get; set; } = new();
}

/// <summary>
/// Uses the underscore names External_Url and Related_Articles_Ids, unlike Article, so the two
/// models cannot be swapped without mapping each field.
/// </summary>
public class RelatedArticle
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string TitleCaps { get; set; } = "";
    public string Image { get; set; } = "";
    public string Preamble { get; set; } = "";
    public string Content { get; set; } = "";
    public string Body { get; set; } = "";
    public string External_Url { get; set; } = "";
    public List<int> Related_Articles_Ids { get; set; } = new();
}

public class ArticlePromoResponse
{
    public string Title { get; set; } = "";
    public string Image { get; set; } = "";
    public string Url { get; set; } = "";
    public string LinkText { get; set; } = "";
}

/// <summary>
/// Holds a list of EpiContentlItem, each pairing display text with a URL, and starts with an empty
/// list.
/// </summary>
public class EpiContentResponse
{
    public List<EpiContentlItem> ContentItems { get; set; } = new();
}

public class EpiContentlItem
{
    public string ContentText { get; set; } = "";
    public string ContentUrl { get; set; } = "";
}
