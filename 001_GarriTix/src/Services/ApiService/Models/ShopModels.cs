// API models for offers and the photo-book shopping cart.
using GarriTix.Resources.Translations;

namespace GarriTix.Services.ApiService.Models;

public class OffersResponse
{
    private string _offersButtonText;

    public int OfferId { get; set; }
    public string Heading { get; set; } = "";
    public string Image { get; set; } = "";
    public string BodyTextHTML { get; set; } = "";
    /// <summary>
    /// Starts as true on a newly created object.
    /// </summary>
    public bool ShowReadMore { get; set; } = true;

    public string OffersButtonText
    {
        // Falls back to the localized Read_More text when the stored value is null or empty, so
        // setting "" shows the default again.
        get => !string.IsNullOrEmpty(_offersButtonText) ? _offersButtonText : AppResources.Read_More;
        set => _offersButtonText = value;
    }
}

public class Cart
{
    public List<CartItem> Cart_items { get; set; } = new();
}

public class CartItem
{
    public int PhotobookId { get; set; }
}
