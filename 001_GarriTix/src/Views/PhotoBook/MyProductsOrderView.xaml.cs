/*
 * Page that receives its view model through the constructor, binds to it, and colours the status
 * bar like the page background.
 */
using GarriTix.ViewModels.PhotoBook;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;
namespace GarriTix.Views.PhotoBook;
public partial class MyProductsOrderView : BaseContentPage
{
	public MyProductsOrderView(MyProductsOrderViewModel vm)
	{
		InitializeComponent();
		this.BindingContext = vm;
		this.StatusbarBackgroundColor = AppColors.PageBackgroundColor;
	}
}
