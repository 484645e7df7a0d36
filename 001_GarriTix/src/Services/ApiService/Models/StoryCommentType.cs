/*
 * Holds the two comment tags, written as joined lowercase words.
 */
namespace GarriTix.Services.ApiService.Models
{
    public static class StoryCommentType
    {
        public const string CommentPost = "commentpost";
        public const string EditCommentPost = "editcommentpost";
    }
}
