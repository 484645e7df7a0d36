/*
 * Constructs the view by loading its XAML-defined controls through InitializeComponent.
 */
namespace GarriTix.Views.PhotoBook;

public partial class MyProductsCreateTemplateView
{
	public MyProductsCreateTemplateView()
	{
		InitializeComponent();
	}
}
