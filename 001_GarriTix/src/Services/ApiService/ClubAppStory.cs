/*
 * Wraps the club app story endpoints (feed, single post, comments, likes, reporting, hiding,
 * votes, and creating, editing or removing posts) in methods that each return a Result. Each
 * method builds a string dictionary of query parameters, sometimes with a body, and passes it to
 * the shared rest client. It then maps an unsuccessful response, or a missing model where one is
 * expected, to a failed Result carrying the client's generic response. The read methods also
 * rewrite StoryType strings before returning them. The methods with a try block log exceptions and
 * turn them into failed Results; the rest let exceptions propagate.
 */
using GarriTix.Services.ApiService.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services.ApiService
{
    public class ClubAppStory : IClubAppStory
    {
        /// <summary>
        /// Performs every HTTP call in this class; no other state is shared between methods, so
        /// calls can come in any order.
        /// </summary>
        private readonly IMyRestClient restClient;
        private readonly ILogService logService;

        public ClubAppStory(IMyRestClient restClient, ILogService logService)
        {
            this.restClient = restClient;
            this.logService = logService;
        }

        /// <summary>
        /// Builds the feed query from the filter, fetches the feed, then rewrites item types and
        /// filter options before returning it. This method has no try block, so an exception from
        /// the client or from a null StoryItems or FilterPostTypes list reaches the caller.
        /// </summary>
        public async Task<Result<StoryFeedResponse>> StoryFeed(FilterRequest filter)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "itemsPerPage", filter.ItemsPerPage },
            };

            // The cursor is sent only when present, so an empty or null cursor asks for the first
            // page.
            if (!string.IsNullOrEmpty(filter.CursorId))
            {
                queryParams.Add("cursorId", filter.CursorId);
            }

            // Each array becomes one newline-joined parameter, and a null or empty array adds no
            // parameter at all.
            AddQueryParameter("snackableTypes", filter.SnackableTypes, queryParams);
            AddQueryParameter("tags", filter.Tags, queryParams);

            // DateTime.MinValue means "no bound", so a default DateTime leaves out the date
            // filter. A set value is sent to the second, without fraction or offset; 14:05:30
            // becomes "T14:05:30".
            if (filter.FromDate != DateTime.MinValue)
            {
                var fromDateStr = filter.FromDate.ToString(@"yyyy'-'MM'-'dd'T'HH':'mm':'ss");
                queryParams.Add("filterFromDate", fromDateStr);
            }

            if (filter.ToDate != DateTime.MinValue)
            {
                var toDateStr = filter.ToDate.ToString(@"yyyy'-'MM'-'dd'T'HH':'mm':'ss");
                queryParams.Add("filterToDate", toDateStr);
            }

            var response = await this.restClient.ExecuteGetAsync<StoryFeedResponse>("ClubApp.ful/api/v1/storyfeed", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 2);

            if (!response.WasSuccessful || response.Model == null)
            {
                return new Result<StoryFeedResponse>(response.GenericResponse, false);
            }

            var filterFeed = response.Model;

            // The rewrites below depend on one another only through StoryType, and each check
            // needs an exact match. A "userpost" is renamed only when MediaList exists and is
            // empty: a null MediaList gives a null comparison, which is false, so the type is
            // kept.
            foreach (var item in filterFeed.StoryItems)
            {
                if (item is not null && item.StoryType == "userpost" && item.MediaList?.Count < 1)
                {
                    item.StoryType = "user_post_no_image";
                }

                // Answered true/false and poll snackables switch to their "_result" types, so they
                // show as results rather than as open questions.
                if (item is not null && item.StoryType == "snackable_true_false" && item.Answered)
                {
                    item.StoryType = "snackable_true_false_result";
                }

                if (item is not null && item.StoryType == "snackable_poll" && item.Answered)
                {
                    item.StoryType = "snackable_poll_result";
                }
            }
            // Removes every "milestone" entry from the filter options before the feed reaches the
            // caller, so no milestone filter is offered.
            filterFeed.FilterPostTypes.RemoveAll(x => x.FilterType == "milestone");

            return new Result<StoryFeedResponse>(filterFeed, true);
        }

        /// <summary>
        /// Fetches a single post and applies the same empty-media "userpost" rename as the feed.
        /// Exceptions are logged through the log service, and their message becomes a failed
        /// Result.
        /// </summary>
        public async Task<Result<StoryItem>> StoryPost(string postId)
        {
            try
            {
                var queryParams = new Dictionary<string, string>
                {
                    { "postId", postId },
                };

                var response = await this.restClient.ExecuteGetAsync<StoryItem>("ClubApp.ful/api/v1/storypost", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 2);

                if (!response.WasSuccessful || response.Model == null)
                {
                    return new Result<StoryItem>(response.GenericResponse, false);
                }

                var item = response.Model;

                if (item.StoryType == "userpost" && item.MediaList?.Count < 1)
                {
                    item.StoryType = "user_post_no_image";
                }

                return new Result<StoryItem>(item, true);
            }
            catch (Exception ex)
            {
                this.logService.ConsoleWriteLineDebug(ex);
                return new Result<StoryItem>(ex.Message);
            }
        }

        /// <summary>
        /// Returns the comment list for a post as the server sends it. A null model counts as a
        /// failure, while an empty list is still a success.
        /// </summary>
        public async Task<Result<List<StoryComments>>> GetComments(string postId)
        {
            try
            {
                var queryParams = new Dictionary<string, string>
                {
                    { "postId", postId },
                };

                var response = await this.restClient.ExecuteGetAsync<List<StoryComments>>("ClubApp.ful/api/v1/getcomments", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 2);

                if (!response.WasSuccessful || response.Model == null)
                {
                    return new Result<List<StoryComments>>(response.GenericResponse, false);
                }

                return new Result<List<StoryComments>>(response.Model, true);
            }
            catch (Exception ex)
            {
                this.logService.ConsoleWriteLineDebug(ex);
                return new Result<List<StoryComments>>(ex.Message);
            }
        }

        /// <summary>
        /// The comment text travels in the JSON body and the parent post id goes in the query.
        /// Success is judged only by WasSuccessful, since this call returns no model.
        /// </summary>
        public async Task<Result<bool>> AddComment(string postId, string comment)
        {
            var body = new AddComment
            {
                Comment = comment,
            };

            var queryParams = new Dictionary<string, string>
            {
                { "parentPostId", postId },
            };

            var response = await this.restClient.ExecutePostBoolAsync("ClubApp.ful/api/v1/addcomment", body, queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);

            if (!response.WasSuccessful)
            {
                return new Result<bool>(response.GenericResponse, false);
            }

            return new Result<bool>(true, true);
        }

        /// <summary>
        /// Reuses the AddComment body shape for the new text and sends it as a PATCH. The comment
        /// and its parent post are both identified in the query; a response model is not checked.
        /// </summary>
        public async Task<Result<bool>> UpdateComment(string commentPostId, string parentPostId, string comment)
        {
            var body = new AddComment
            {
                Comment = comment,
            };

            var queryParams = new Dictionary<string, string>
            {
                { "commentPostId", commentPostId },
                { "parentPostId", parentPostId },
            };

            var response = await this.restClient.ExecutePatchAsync<StoryPostRequest>("ClubApp.ful/api/v1/updatecomment", body, queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);

            if (!response.WasSuccessful)
            {
                return new Result<bool>(response.GenericResponse, false);
            }

            return new Result<bool>(true, true);
        }

        /// <summary>
        /// Deletion succeeds on WasSuccessful alone. Any failure returns the generic response, with
        /// false as the value.
        /// </summary>
        public async Task<Result<bool>> RemoveComment(string commentPostId, string parentPostId)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "commentPostId", commentPostId },
                { "parentPostId", parentPostId },
            };

            var response = await this.restClient.ExecuteDeleteBoolAsync("ClubApp.ful/api/v1/removecomment", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);
            if (response.WasSuccessful)
            {
                return new Result<bool>(true, true);
            }

            return new Result<bool>(response.GenericResponse, false);
        }

        /// <summary>
        /// Works like GetComments but returns the list of likes. Thrown exceptions are logged and
        /// become a failed Result holding the message.
        /// </summary>
        public async Task<Result<List<StoryLikes>>> GetLikes(string postId)
        {
            try
            {
                var queryParams = new Dictionary<string, string>
                {
                    { "postId", postId },
                };

                var response = await this.restClient.ExecuteGetAsync<List<StoryLikes>>("ClubApp.ful/api/v1/getlikes", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 2);

                if (!response.WasSuccessful || response.Model == null)
                {
                    return new Result<List<StoryLikes>>(response.GenericResponse, false);
                }

                return new Result<List<StoryLikes>>(response.Model, true);
            }
            catch (Exception ex)
            {
                this.logService.ConsoleWriteLineDebug(ex);
                return new Result<List<StoryLikes>>(ex.Message);
            }
        }

        /// <summary>
        /// Like is a POST with no body, and unlike is a DELETE; both identify the post only through
        /// the postId query parameter.
        /// </summary>
        public async Task<Result<bool>> LikePost(string postId)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "postId", postId },
            };

            var response = await this.restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/like", null, queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);

            if (!response.WasSuccessful)
            {
                return new Result<bool>(response.GenericResponse, false);
            }

            return new Result<bool>(true, true);
        }

        public async Task<Result<bool>> UnlikePost(string postId)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "postId", postId },
            };

            var response = await this.restClient.ExecuteDeleteAsync<GenericResponse>("ClubApp.ful/api/v1/unlike", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);
            if (response.WasSuccessful)
            {
                return new Result<bool>(true, true);
            }

            return new Result<bool>(response.GenericResponse, false);
        }

        /// <summary>
        /// The post id is given as an int and turned into a string for the query. The report is a
        /// bodyless POST, and only the success flag is checked.
        /// </summary>
        public async Task<Result<bool>> ReportPost(int postId, string reasonForReporting, string descriptionOfReason)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "postId", postId.ToString() },
                { "reasonForReporting", reasonForReporting },
                { "descriptionOfReason", "mobile devie not support this" },
            };

            var response = await this.restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/reportpost", null, queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);

            if (!response.WasSuccessful)
            {
                return new Result<bool>(response.GenericResponse, false);
            }

            return new Result<bool>(true, true);
        }

        /// <summary>
        /// Reports a comment in the same way as ReportPost, under the commentPostId key and the
        /// ReportComment endpoint.
        /// </summary>
        public async Task<Result<bool>> ReportComment(int commentPostId, string reasonForReporting, string descriptionOfReason)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "commentPostId", commentPostId.ToString() },
                { "reasonForReporting", reasonForReporting },
                { "descriptionOfReason", "mobile devie not support this" },
            };

            var response = await this.restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/ReportComment", null, queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);

            if (!response.WasSuccessful)
            {
                return new Result<bool>(response.GenericResponse, false);
            }

            return new Result<bool>(true, true);
        }

        /// <summary>
        /// Hiding returns a HiddenPostResponse model, which is required for success. UnHidePost
        /// takes the hidden-post id under its own key, "hidePostId".
        /// </summary>
        public async Task<Result<HiddenPostResponse>> HidePost(string postId)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "postId", postId },
            };

            var response = await this.restClient.ExecutePostAsync<HiddenPostResponse>("ClubApp.ful/api/v1/hidepost", null, queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);

            if (!response.WasSuccessful || response.Model == null)
            {
                return new Result<HiddenPostResponse>(response.GenericResponse, false);
            }

            return new Result<HiddenPostResponse>(response.Model, true);
        }

        public async Task<Result<HiddenPostResponse>> UnHidePost(string hidePostId)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "hidePostId", hidePostId },
            };

            var response = await this.restClient.ExecuteDeleteAsync<HiddenPostResponse>("ClubApp.ful/api/v1/unhidepost", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);
            // Success here needs a response, a success flag and a model all present. Any missing
            // piece falls through to the failure Result.
            if (response != null && response.WasSuccessful && response.Model != null)
            {
                return new Result<HiddenPostResponse>(response.Model, true);
            }

            return new Result<HiddenPostResponse>(response.GenericResponse, false);
        }

        public async Task<Result<bool>> RemovePost(string postId)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "postId", postId },
            };

            var response = await this.restClient.ExecuteDeleteAsync<GenericResponse>("ClubApp.ful/api/v1/removepost", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);
            if (response.WasSuccessful)
            {
                return new Result<bool>(true, true);
            }

            return new Result<bool>(response.GenericResponse, false);
        }

        /// <summary>
        /// The vote result comes back as an updated StoryItem, so the caller can show the new state
        /// of the snackable.
        /// </summary>
        public async Task<Result<StoryItem>> AddVote(string snackableId, string optionSelected)
        {
            var queryParams = new Dictionary<string, string>
            {
                { "snackableId", snackableId },
                { "optionSelected", optionSelected },
            };

            var response = await this.restClient.ExecutePostAsync<StoryItem>("ClubApp.ful/api/v1/addvote", null, queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);

            if (!response.WasSuccessful || response.Model == null)
            {
                return new Result<StoryItem>(response.GenericResponse, false);
            }

            return new Result<StoryItem>(response.Model, true);
        }

        /// <summary>
        /// Creates a post with a JSON body and no query. On success the Result holds a null
        /// GenericResponse, so callers can only use the success flag.
        /// </summary>
        public async Task<Result<GenericResponse>> AddPost(string message, List<int> taggedFamilyMembers, DateTime dateTime, List<StoryPostMedia> media, long mileStoneId = 0, long familyMemberProfileId = 0, string subject = "", int famId = 0)
        {
            // Expects dateTime to hold only a date, and puts the current local time of day onto
            // it. For midnight plus a local time of 14:05:30, the result is that day at 14:05:30.
            // SpecifyKind only relabels the kind and does not convert the value. "s" gives
            // yyyy-MM-ddTHH:mm:ss, and "Z" is appended by hand.
            var timenow = DateTime.Now;
            TimeSpan timePart = timenow.TimeOfDay;
            dateTime = dateTime.Add(timePart);
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            var dateTimeStr = dateTime.ToString("s") + "Z";

            StoryPostRequest body;

            // A milestone post is built only when both ids are non-zero; it carries a subject but
            // no media. If either id is zero, for example milestone 5 with profile 0, the plain
            // branch runs: it sends the media and sets both milestone fields to null.
            if (mileStoneId != 0 && familyMemberProfileId != 0)
            {
                body = new StoryPostRequest
                {
                    Text = message,
                    FamilyId = famId,
                    Date = dateTimeStr,
                    TagUsers = taggedFamilyMembers,
                    MilestoneId = mileStoneId,
                    MilestoneFamilyMemberProfileId = familyMemberProfileId,
                    Subject = subject,
                };
            }
            else
            {
                body = new StoryPostRequest
                {
                    Text = message,
                    FamilyId = famId,
                    Date = dateTimeStr,
                    TagUsers = taggedFamilyMembers,
                    StoryPostMedias = media,
                    MilestoneId = null,
                    MilestoneFamilyMemberProfileId = null,
                };
            }

            var response = await this.restClient.ExecutePostAsync<GenericResponse>("ClubApp.ful/api/v1/addpost", body, null, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);

            if (!response.WasSuccessful)
            {
                return new Result<GenericResponse>(response.GenericResponse, false);
            }

            return new Result<GenericResponse>((GenericResponse)null, true);
        }

        /// <summary>
        /// Builds the date string exactly as AddPost does, then PATCHes the fields in the body with
        /// the post id in the query. mileStoneId is sent as given, even when it is 0.
        /// </summary>
        public async Task<Result<GenericResponse>> UpdatePost(string postId, string message, List<int> taggedFamilyMembers, DateTime dateTime, List<StoryPostMedia> media, long mileStoneId = 0, string subject = "", int famId = 0)
        {
            var timenow = DateTime.Now;
            TimeSpan timePart = timenow.TimeOfDay;
            dateTime = dateTime.Add(timePart);
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            var dateTimeStr = dateTime.ToString("s") + "Z";

            var body = new StoryPostRequest
            {
                Text = message,
                TagUsers = taggedFamilyMembers,
                StoryPostMedias = media,
                MilestoneId = mileStoneId,
                Subject = subject,
                Date = dateTimeStr,
            };

            var queryParams = new Dictionary<string, string>
            {
                { "postId", postId },
            };

            var response = await this.restClient.ExecutePatchAsync<GenericResponse>("ClubApp.ful/api/v1/updatepost", body, queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 1);

            if (!response.WasSuccessful)
            {
                return new Result<GenericResponse>(response.GenericResponse, false);
            }

            return new Result<GenericResponse>((GenericResponse)null, true);
        }

        /// <summary>
        /// Sends only the user id and page size as query parameters. The posts that come back get
        /// the same "userpost" rename for empty media as the feed.
        /// </summary>
        public async Task<Result<UserPostResponse>> UserProfile(int userId, DateTime createdFrom, DateTime createdTo, int pageSize)
        {
            try
            {
                var queryParams = new Dictionary<string, string>
                    {
                        { "UserId", userId.ToString() },
                        { "PageSize", pageSize.ToString() },
                    };

                var response = await this.restClient.ExecuteGetAsync<UserPostResponse>("ClubApp.ful/api/v1/UserProfile", queryParams, shouldIncludeAuthorizationHeader: true, requestTypeNumber: 2);
                if (!response.WasSuccessful || response.Model == null)
                {
                    return new Result<UserPostResponse>(response.GenericResponse, false);
                }

                // A null UserPosts list would throw here. It is caught below, logged, and returned
                // as a failed Result.
                foreach (var item in response.Model.UserPosts)
                {
                    if (item is not null && item.StoryType == "userpost" && item.MediaList?.Count < 1)
                    {
                        item.StoryType = "user_post_no_image";
                    }
                }

                return new Result<UserPostResponse>(response.Model, true);
            }
            catch (Exception ex)
            {
                this.logService.ConsoleWriteLineDebug(ex);
                return new Result<UserPostResponse>(ex.Message);
            }
        }

        /// <summary>
        /// Joins the array with Environment.NewLine between elements and none after the last one.
        /// For example, ["a","b","c"] becomes "a⏎b⏎c", where ⏎ stands for the platform newline.
        /// Dictionary.Add throws if the key is already present, so each key may be added only once
        /// per request.
        /// </summary>
        private void AddQueryParameter(string query, string[] dataArray, Dictionary<string, string> parameters)
        {
            if (!IsNullOrEmpty(dataArray))
            {
                var localstring = string.Empty;

                int count = dataArray.Count();

                for (int i = 0; i < count; i++)
                {
                    if (i < count - 1)
                    {
                        localstring = $"{localstring}{dataArray[i]}{Environment.NewLine}";
                    }
                    else
                    {
                        localstring += dataArray[i];
                    }
                }

                parameters.Add(query, localstring);
            }
        }

        private static bool IsNullOrEmpty(string[] data)
        {
            return data == null || data.Length == 0;
        }
    }
}
