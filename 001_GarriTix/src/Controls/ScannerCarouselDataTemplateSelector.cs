using GarriTix.Models.Local;

namespace GarriTix.Controls;

/// <summary>
/// Template selector class for the scanner preview page carousel with capability to add
/// new ScannerCarouselItem types in the future
/// </summary>
public class ScannerCarouselDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// First Template in the carousel, defines the points
    /// </summary>
    public DataTemplate PointsDataTemplate { get; set; } = new DataTemplate();

    /// <summary>
    /// Second Template in the carousel, defines the campaigns 
    /// </summary>
    public DataTemplate CampaignDataTemplate { get; set; } = new DataTemplate();
    
    /// <summary>
    /// Third Template in the carousel, defines the stamp card 
    /// </summary>
    public DataTemplate StampDataTemplate { get; set; } = new DataTemplate();

    /// <summary>
    /// Switches the template selectors
    /// </summary>
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        // Null check
        if (item is null)
        {
            // An empty template keeps the carousel from failing on null items.
            return new DataTemplate();
        }

        // Type check
        if (item.GetType() != typeof(ScannerCarouselItem))
        {
            // The exact type is compared, so a subclass of ScannerCarouselItem also gets the empty
            // template rather than a matching layout.
            return new DataTemplate();
        }

        // Enumeration of the item
        var carouselItemType = (ScannerCarouselItem)item;
        // Each enum value maps to its own template; a new ScannerCarouselItemType needs a branch
        // here, otherwise it falls through to the empty default template.
        if (carouselItemType.Carouseltem == ScannerCarouselItemType.Points)
        {
            return PointsDataTemplate;
        }

        if (carouselItemType.Carouseltem == ScannerCarouselItemType.CampaignCodes)
        {
            return CampaignDataTemplate;
        }

        if (carouselItemType.Carouseltem == ScannerCarouselItemType.StampCard)
        {
            return StampDataTemplate;
        }

        // Default value
        return new DataTemplate();
    }
}
