/*
 * Declares the story feed calls: paging a filtered feed, reading one post, managing its comments
 * and likes, reporting, hiding, voting, and adding, updating or removing posts. Every call wraps
 * its payload in a Result. Post ids are strings on most calls, but ReportPost and ReportComment
 * take an integer id, so callers holding a string id must convert it.
 */
using GarriTix.Services.ApiService.Models;
using System.Collections.Generic;
using EvriLia.Shared.Helpers;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppStory
    {
        Task<Result<StoryFeedResponse>> StoryFeed(FilterRequest filter);
        Task<Result<StoryItem>> StoryPost(string postId);
        Task<Result<List<StoryComments>>> GetComments(string postId);
        Task<Result<bool>> AddComment(string postId, string comment);
        /// <summary>
        /// Editing or removing a comment needs both the comment's id and the id of the post it
        /// belongs to.
        /// </summary>
        Task<Result<bool>> UpdateComment(string commentPostId, string parentPostId, string comment);
        Task<Result<bool>> RemoveComment(string commentPostId, string parentPostId);
        Task<Result<List<StoryLikes>>> GetLikes(string postId);
        Task<Result<bool>> LikePost(string postId);
        Task<Result<bool>> UnlikePost(string postId);
        Task<Result<bool>> ReportPost(int postId, string reasonForReporting, string descriptionOfReason);
        Task<Result<bool>> ReportComment(int commentPostId, string parentPostId, string reportComment);
        Task<Result<HiddenPostResponse>> HidePost(string postId);
        Task<Result<HiddenPostResponse>> UnHidePost(string hidePostId);
        Task<Result<bool>> RemovePost(string postId);
        Task<Result<StoryItem>> AddVote(string snackableId, string optionSelected);
        /// <summary>
        /// The optional arguments default to zero or an empty subject, so a plain post needs only
        /// the message, tagged members, date and media.
        /// </summary>
        Task<Result<GenericResponse>> AddPost(string message, List<int> taggedFamilyMembers, DateTime dateTime, List<StoryPostMedia> media, long mileStoneId = 0, long familyMemberProfileId = 0, string subject = "", int famId = 0);
        Task<Result<GenericResponse>> UpdatePost(string postId, string message, List<int> tagUsers, DateTime dateTime, List<StoryPostMedia> storyPostMedias, long mileStoneId = 0, string subject = "", int famId = 0);
        Task<Result<UserPostResponse>> UserProfile(int userId, DateTime createdFrom, DateTime createdTo, int pageSize);
    }
}
