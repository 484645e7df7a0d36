namespace GarriTix.Views.PhotoBook
{
    public partial class MyProductsView : EvriLia.Maui.Views.BaseContentPage
    {
    }
}
