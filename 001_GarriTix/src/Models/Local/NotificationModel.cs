/*
 * Notification row model. Title, message, stage, period and read state notify on change.
 * Background color and relative-time text are computed on each read from IsRead and CommentTime.
 */
using GarriTix.Resources.Translations;
using CommunityToolkit.Mvvm.ComponentModel;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Models.Local;

public class NotificationModel : ObservableObject
{
    private string _message = "";
    private string _title = "";
    private bool _isRead;
    private int stage;
    private int period;


    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }
    public int Stage
    {
        get => stage;
        set => SetProperty(ref stage, value);
    }

    public int Period
    {
        get => period;
        set => SetProperty(ref period, value);
    }

    public string ImageSource { get; set; } = "";

    public NotificationType NotificationType { get; set; }

    public DateTime CommentTime { get; set; }

    public bool IsRead
    {
        get => _isRead;
        set
        {
            SetProperty(ref _isRead, value);
            // BkColor depends on IsRead, so its change is raised here too.
            OnPropertyChanged(nameof(BkColor));
        }
    }
    public int Id { get; set; }

    public int? PostId { get; set; }
    public bool Clickable { get; set; }

    /// <summary>
    /// Read items use the beige color, unread ones the primary light color.
    /// </summary>
    public Microsoft.Maui.Graphics.Color BkColor
    {
        get
        {
            if (IsRead)
                return AppColors.Beige300Color;
            return AppColors.Primary200Color;
        }
    }

    /// <summary>
    /// Example: 90 minutes ago gives hours 1 and the single-hour text; 5 hours gives the plural
    /// hours text with 5; 40 days gives the short date. Exactly 60 minutes still uses the minutes
    /// text. Nothing raises a change for this property, so the shown text only updates when
    /// rebound.
    /// </summary>
    public string TimeAgo
    {
        get
        {
            var dt = CommentTime;
            // Compares against local now, so CommentTime is expected in local time; future times
            // give negative minutes and read as just now.
            var span = DateTime.Now - dt;
            var timeAgo = "";

            var days = (int)span.TotalDays;
            var hours = (int)span.TotalHours;
            var minutes = (int)span.TotalMinutes;
            var seconds = (int)span.TotalSeconds;

            if ((days > 1 && days < 30))
                timeAgo = string.Format(AppResources.Days_Ago, days.ToString());
            else if (days >= 30)
                timeAgo = dt.ToShortDateString();
            else if (days == 1)
                timeAgo = AppResources.Yesterday;
            
            else if (minutes <= 60 && minutes > 3)
                timeAgo = string.Format(AppResources.Minutes_Ago, minutes.ToString());
            else if (minutes <=3)
                timeAgo = AppResources.Just_Now;
            else if (hours == 1)
                timeAgo = string.Format(AppResources.Hour_Ago, hours.ToString());
            else
                timeAgo = string.Format(AppResources.Hours_Ago, hours.ToString());
            return timeAgo;
        }
    }
    public Microsoft.Maui.TextType TextType { get; set; }
}
