// Top menu of the products page; the page sets which tab it shows.
namespace GarriTix.Views.Components;

public class ProductPageTopMenu : ContentView
{
    public int CurrentTab { get; set; }
}
