/*
 * Picks the DataTemplate for a feed item by matching the StoryItem's StoryType string against a
 * fixed set of keys. Each key maps to one of the template properties below, which callers can set.
 * Campaign and offer items also branch on whether ImageUrl has a value. An unmatched type, a null
 * StoryType, or an exception inside the lookup falls back to UserPostWithoutImageDataTemplate, and
 * an exception is first reported through the ILogService resolved from ServiceHelper.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Controls.Story
{
    public class StoryTypeDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The item is treated as a StoryItem; its StoryType is read once and matched as an exact,
        /// case-sensitive string.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var story = (StoryItem)item;
            var typeOfStory = story.StoryType;
            try
            {
                // A null StoryType matches no case and takes the default branch.
                switch (typeOfStory)
                {
                    case "snackable_tip_of_week":
                        return this.SnakableTipOfTheWeekDataTemplate;
                    case "userpost":
                        return this.UserPostDataTemplate;
                    // Both keys share one rule: a null or empty ImageUrl selects the variant
                    // without an image, and any other value selects the image variant.
                    case "campaign":
                    case "offer":
                        if (string.IsNullOrEmpty(story.ImageUrl))
                        {
                            return this.CampaignPostWithoutImageDataTemplate;
                        }
                        return this.CampaignPostDataTemplate;
                    case "video_campaign":
                        return this.VideoCampaignPostDataTemplate;
                    // Shares ArticalPostDataTemplate with the articlepost key below.
                    case "snackable_lifehack":
                        return this.ArticalPostDataTemplate;
                    case "snackable_listicle":
                        return this.StoryTypeListicleDataTemplate;
                    case "snackable_poll":
                        return this.SnakablePollDataTemplate;
                    case "snackable_true_false":
                        return this.StoryTypeTrueFalseDataTemplate;

                    case "snackable_stage_notification":
                        return this.StageNotificationCardDataTemplate;


                    case "snackable_did_you_know":
                        return this.SnakableDidYouKnowTemplate;
                    case "snackable_fun_fact":
                        return this.SnakableFunnyFactsDataTemplate;

                    // These result keys have templates of their own, separate from the
                    // snackable_true_false and snackable_poll keys above.
                    case "snackable_true_false_result":
                        return this.SnakableTrueFalseVotedDataTemplate;
                    case "snackable_poll_result":
                        return this.SnakablePollResultTemplate;
                    case "articlepost":
                        return this.ArticalPostDataTemplate;
                    case "user_post_no_image":
                        return this.UserPostWithoutImageDataTemplate;
                    case "welcome_post":
                        return this.WelcomeDataTemplate;
                    case "articleposts":
                        return this.MultipleArticlePostsDataTemplate;
                    case "local_convert_pregnancy_to_child":
                        return this.ConvertPregnancyToChildTemplate;
                    case "local_add_pregnancy_or_child":
                        return this.AddPregnancyOrChildTemplate;
                    case "offerscarousel":
                        return this.OffersCarouselDataTemplate;
                    // Unknown types get the same template as user_post_no_image and as the
                    // exception path.
                    default:
                        return this.UserPostWithoutImageDataTemplate;
                }
            }
            catch (Exception ex)
            {
                // The log service is resolved only when an error occurs; the method still returns
                // the fallback template afterwards.
                var logService = ServiceHelper.GetService<ILogService>();
                logService.ReportError(ex);
            }

            return this.UserPostWithoutImageDataTemplate;
        }

        /// <summary>
        /// Every template slot starts as an empty DataTemplate, so a slot that is never assigned
        /// still returns a non-null template.
        /// </summary>
        public DataTemplate SnakableTipOfTheWeekDataTemplate { get; set; } = new DataTemplate();

        /// <summary>
        /// Used for user_post_no_image, for any unknown StoryType and after a caught exception.
        /// </summary>
        public DataTemplate UserPostWithoutImageDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate UserPostDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate CampaignPostDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate CampaignPostWithoutImageDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate VideoCampaignPostDataTemplate { get; set; } = new DataTemplate();

        /// <summary>
        /// Serves both the snackable_lifehack and the articlepost keys.
        /// </summary>
        public DataTemplate ArticalPostDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate StoryTypeListicleDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate SnakablePollDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate StoryTypeTrueFalseDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate StageNotificationCardDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate SnakableDidYouKnowTemplate { get; set; } = new DataTemplate();

        public DataTemplate SnakableFunnyFactsDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate SnakableTrueFalseVotedDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate SnakablePollResultTemplate { get; set; } = new DataTemplate();

        public DataTemplate WelcomeDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate MultipleArticlePostsDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate OffersCarouselDataTemplate { get; set; } = new DataTemplate();

        public DataTemplate ConvertPregnancyToChildTemplate { get; set; } = new DataTemplate();

        public DataTemplate AddPregnancyOrChildTemplate { get; set; } = new DataTemplate();
    }
}
