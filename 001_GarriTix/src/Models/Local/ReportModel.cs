/*
 * Selectable report reason with an id; all three properties raise change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace GarriTix.Models.Local;

public class ReportModel : ObservableObject
{
    private string _reason = "";
    private int _id;
    private bool _isSelected;

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public string Reason
    {
        get => _reason;
        set => SetProperty(ref _reason, value);
    }

   

    public int Id
    {
        get => _id;
        set => SetProperty(ref _id, value);
    }
  
}
