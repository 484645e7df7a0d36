/*
 * Wraps the club notification API and builds the list of in-app notifications. UpdateNotifications
 * fetches up to 100 items, turns friend requests, family invites and general notifications into
 * NotificationModel entries, sorts them newest first, and swaps Notifications on the main thread.
 * UpdateNotificationRunning keeps refreshes from overlapping. It is cleared on the main thread
 * after success, or directly on failure. The other methods pass their calls straight to
 * IClubAppNotification and return its results, in some cases reduced to WasSuccessful.
 */
using System.Collections.ObjectModel;
using GarriTix.Models.Local;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services;

public class InAppNotificationService : IInAppNotificationService
{
    private readonly IClubAppNotification clubAppNotification;
    readonly ILogService logService;
    readonly IMemberService memberService;
    /// <summary>
    /// True while a refresh is in flight; UpdateNotifications sets it and clears it.
    /// </summary>
    public bool UpdateNotificationRunning { get; set; }
    public ObservableCollection<NotificationModel> Notifications { get; set; } = new();

    public InAppNotificationService(IClubAppNotification clubAppNotification, IMemberService memberService,
        ILogService logService)
    {
        this.memberService = memberService;
        this.clubAppNotification = clubAppNotification;
        this.memberService = memberService;
        this.logService = logService;
    }

    public async Task<Result<bool>> UpdateNotifications()
    {
        // A call made during a refresh returns at once with a Result built from "Running". It does
        // not wait for the running refresh.
        if (UpdateNotificationRunning) return new Result<bool>("Running");
        UpdateNotificationRunning = true;
        logService.ConsoleWriteLineDebug("Get notificationItems");
        var notificationItems = new ObservableCollection<NotificationModel>();
        // A single TextType instance is shared by every entry built in this refresh.
        var textType = new TextType();
        // Only page 1 with a page size of 100 is requested; no further pages are fetched here.
        var notificationResult = await clubAppNotification.GetNotifications(1, 100);
        // A null result, a failed result and a missing model all go to the failure path below.
        if (notificationResult != null && notificationResult.WasSuccessful && notificationResult.Model != null)
        {
            var response = notificationResult.Model;
            foreach (var item in response.FriendRequests)
            {
                notificationItems.Add(new NotificationModel
                {
                    ImageSource = item.ProfileImageUrl,
                    Title = item.Title, Message = item.Message,
                    NotificationType = NotificationType. FriendRequest, CommentTime = item.CreateDate,
                    IsRead = item.IsRead, Id = item.Id, TextType = textType
                });
            }

            foreach (var item in response.FamilyInvites)
            {
                // A nonzero type is cast by its number into NotificationType. Enum.ToObject does
                // not validate, so an undefined number stays as an unnamed enum value. Type 0
                // becomes FamilyInvite.
                if (item.NotificationType != 0)
                {
                    notificationItems.Add(new NotificationModel
                    {
                        ImageSource = item.ProfileImageUrl,
                        Title = item.Title, Message = item.Message,
                        NotificationType = (NotificationType)Enum.ToObject(typeof(NotificationType),item.NotificationType),
                        CommentTime = item.CreateDate,
                        IsRead = item.IsRead, Id = item.Id, TextType = textType
                    });
                    continue;
                }
                
                notificationItems.Add(new NotificationModel
                {
                    ImageSource = item.ProfileImageUrl,
                    Title = item.Title, Message = item.Message,
                    NotificationType = NotificationType.FamilyInvite, CommentTime = item.CreateDate,
                    IsRead = item.IsRead, Id = item.Id, TextType = textType
                });
            }


            foreach (var item in response.Notifications)
            {
                var postId = item.PostId;
                // Types 2 and 3 both map to CommentOnPost and are the only clickable ones; every
                // other number is cast directly.
                var clickable = item.NotificationType is 2 or 3;
                var notificationTypeInput = (NotificationType)Enum.ToObject(typeof(NotificationType), item.NotificationType);
                if (item.NotificationType is 2 or 3)
                {
                    notificationTypeInput = NotificationType.CommentOnPost;
                }
                
                notificationItems.Add(new NotificationModel
                {
                    ImageSource = item.ProfileImageUrl,
                    Title = item.Title, Message = item.Message,
                    NotificationType = notificationTypeInput, CommentTime = item.CreateDate,
                    IsRead = item.IsRead, Id = item.Id, PostId = postId, Clickable = clickable, TextType = textType,
                    Stage = item.Stage, Period = item.Period
                });
            }


            // OrderByDescending is stable, so entries with equal times keep the order they were
            // added in: friend requests, then invites, then notifications.
            notificationItems = new ObservableCollection<NotificationModel>(notificationItems
                .OrderByDescending(x => x.CommentTime).ToList());

            // The method returns before this runs, so just after success a caller can still see
            // the old list and the flag still set.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Notifications = notificationItems;
                UpdateNotificationRunning = false;
            });

            return new Result<bool>(true, true);
        }
        // On failure the flag is cleared at once and the API's error message is passed on.
        UpdateNotificationRunning = false;
        return new Result<bool>(notificationResult.ErrorMessage);
    }

    public async Task<bool> MarkAllNotificationsAsRead()
    {
        // Only success is reported; the API's error detail is dropped.
        return (await clubAppNotification.MarkAllNotificationsAsRead()).WasSuccessful;
    }

    public async Task<bool> MarkNotificationsAsRead(List<int> notifications)
    {
        return (await clubAppNotification.MarkNotificationsAsRead(notifications)).WasSuccessful;
    }

    public async Task<Result<NotificationResponse>> GetNotifications(int page, int pageSize)
    {
        return await clubAppNotification.GetNotifications(page, pageSize);
    }

    public async Task<Result<FamilyRequestResponse>> ApproveFamilyInvite(string familyInviteId)
    {
        return await clubAppNotification.ApproveFamilyInvite(familyInviteId);
    }

    public async Task<Result<FamilyRequestResponse>> DenyFamilyInvite(string familyInviteId)
    {
        return await clubAppNotification.DenyFamilyInvite(familyInviteId);
    }

    public async Task<Result<FamilyRequestResponse>> ApproveFamilyRequest(string familyInviteId)
    {
        return await clubAppNotification.ApproveFamilyRequest(familyInviteId);
    }

    public async Task<Result<FamilyRequestResponse>> DenyFamilyRequest(string familyInviteId)
    {
        return await clubAppNotification.DenyFamilyRequest(familyInviteId);
    }

    /// <summary>
    /// Returns the count from GetNotificationCount unchanged.
    /// </summary>
    public async Task<Result<int>> GetUnreadNotifications()
    {
        return await clubAppNotification.GetNotificationCount();
    }
}
