/*
 * Child entry for selectable menus: adds id, image, birth date, stage and skin tone to
 * SelectableItemModel; only Image raises change notification.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Models.Local;

public class ChildModel: SelectableItemModel
{
    private string _image = "";
    public int Id { get; set; }
    public string Image
    {
        get => _image;
        set => SetProperty(ref _image, value);
    }
    public DateTime? BirthDate { get; set; }
    public ChildStageType ChildStageType { get; set; }
    public SkinTone? SkinTone { get; set; }

    /// <summary>
    /// Delegates to the base color switch.
    /// </summary>
    public void SetChildMenuColor(bool isSelected)
    {
        SetMenuColor(isSelected);
    }

}
