/*
 * Holds the string tags that name each kind of feed card, such as user posts, campaigns, snackable
 * tips, polls, articles and offers. The names do not always mirror the values: Hook_text is
 * "hooktext" and User_post is "userpost", while User_post_no_image keeps its underscores. The last
 * two tags carry a local_ prefix that sets them apart from the rest.
 */
namespace GarriTix.Services.ApiService.Models
{
    public static class FeedStoryType
    {
        public const string Snackable_tip_of_the_week = "snackable_tip_of_week";
        public const string User_post = "userpost";
        public const string Campaign = "campaign";
        public const string Video_campaign = "video_campaign";
        public const string Snackable_lifehack = "snackable_lifehack";
        public const string Snackable_listicle = "snackable_listicle";
        public const string Snackable_poll = "snackable_poll";
        public const string Snackable_true_false = "snackable_true_false";
        public const string Hook_text = "hooktext";
        public const string Snackable_did_you_know = "snackable_did_you_know";
        public const string Snackable_fun_fact = "snackable_fun_fact";
        public const string Snackable_true_false_result = "snackable_true_false_result";
        public const string Snackable_poll_result = "snackable_poll_result";
        public const string ArticlePost = "articlepost";
        public const string ChildStageChangeCard = "child_stage_change_card";
        public const string User_post_no_image = "user_post_no_image";
        /// <summary>
        /// Comment, EditComment and Add_Comment use underscored or single-word forms, unlike the
        /// joined words in StoryCommentType.
        /// </summary>
        public const string Comment = "comment";
        public const string EditComment = "edit_comment";
        public const string Add_Comment = "add_comment";
        public const string Links = "links";
        public const string Snackable_stage_notification = "snackable_stage_notification";
        public const string Welcome_post = "welcome_post";
        /// <summary>
        /// ArticlePosts differs from ArticlePost only by a trailing s, so the two tags are easy to
        /// mix up.
        /// </summary>
        public const string ArticlePosts = "articleposts";
        public const string Offer = "offer";
        public const string Offers_Carousel = "offerscarousel";
        public const string LocalConvertPregnancyToChild = "local_convert_pregnancy_to_child";
        public const string LocalAddPregnancyOrChild = "local_add_pregnancy_or_child";
    }
}
