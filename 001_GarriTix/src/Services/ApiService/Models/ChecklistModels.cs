// API models for checklists and their tasks.
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Resources.Translations;

namespace GarriTix.Services.ApiService.Models;

public class ChecklistResponse : ObservableObject
{
    /// <summary>
    /// Starts empty, so Title and TitleDisplay read "" until a value is set.
    /// </summary>
    private string _title = "";

    public int Id { get; set; }

    // Renamed on the change page; the tasks page shows TitleDisplay.
    public string Title
    {
        get => _title;
        set
        {
            // SetProperty returns true only when the value actually changes. Only then is
            // TitleDisplay announced, because it has no setter that could raise its own
            // notification.
            if (SetProperty(ref _title, value))
                OnPropertyChanged(nameof(TitleDisplay));
        }
    }

    public string Description { get; set; } = "";
    public string ImageUrl { get; set; } = "";
    public int Fk_checklistTemplateId { get; set; }
    public bool UserModified { get; set; }
    public string CreatedByUserName { get; set; } = "";
    public List<CheckListItem> CheckListItem { get; set; } = new();

    public string TitleDisplay => Title;

    /// <summary>
    /// Counts the done items and all items each time it is read. For example, 2 of 5 done formats
    /// the resource with 2 and 5. No member of this class announces a change to it.
    /// </summary>
    public string ChecklistTaskDoneStatus =>
        string.Format(AppResources.Number_Of_Number_Tasks_Completed, CheckListItem.Count(x => x.Done), CheckListItem.Count);

    /// <summary>
    /// The cast to float before dividing keeps the fraction: 3 done of 4 gives 75, where integer
    /// division would give 0. An empty list returns 0 instead of dividing by zero.
    /// </summary>
    public float FinishedTasksPercent =>
        CheckListItem.Count == 0 ? 0f : (float)CheckListItem.Count(x => x.Done) / CheckListItem.Count * 100f;

    /// <summary>
    /// Shows the creator line when a creator name is set, and the API description otherwise.
    /// </summary>
    public string LocalDescription =>
        string.IsNullOrEmpty(CreatedByUserName) ? Description : $"{AppResources.Created_By} {CreatedByUserName}";
}

public class CheckListItem : ObservableObject
{
    private bool _done;
    private string _changeByUserName = "";

    public int ChecklistItemId { get; set; }
    public int Checklistid { get; set; }
    public string Title { get; set; } = "";
    public DateTime CreatedDateTime { get; set; }

    public bool Done
    {
        get => _done;
        set
        {
            // Description depends on Done and on ChangeByUserName, so each setter announces it
            // whenever its own value changes.
            if (SetProperty(ref _done, value))
                OnPropertyChanged(nameof(Description));
        }
    }

    public string ChangeByUserName
    {
        get => _changeByUserName;
        set
        {
            if (SetProperty(ref _changeByUserName, value))
                OnPropertyChanged(nameof(Description));
        }
    }

    /// <summary>
    /// Empty without a name. With a name, a done item reads with Completed_By before the name, and
    /// an item not done reads with Added_By.
    /// </summary>
    public string Description =>
        string.IsNullOrEmpty(ChangeByUserName) ? "" : $"{(Done ? AppResources.Completed_By : AppResources.Added_By)} {ChangeByUserName}";
}

public class SaveChecklistRequest
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string ImageUrl { get; set; } = "";
    public int Fk_ChecklistTemplateId { get; set; }
    public bool UserModified { get; set; }
}

/// <summary>
/// Nullable CreatedDateTime and Done let a request leave those values out as null, unlike the
/// non-nullable fields on CheckListItem.
/// </summary>
public class SaveChecklistItemRequest
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public DateTime? CreatedDateTime { get; set; }
    public int Fk_ChecklistId { get; set; }
    public bool? Done { get; set; }
}
