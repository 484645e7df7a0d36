/*
 * Builds a data template that shows each child as a round 50-by-50 image, with its margin and
 * source bound to the item.
 */
namespace GarriTix.Views.Story;

using global::EvriLia.Maui.Views;

using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Story;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Views/Story/StoryView.xaml")]
public partial class StoryView : BaseContentPage
{
	private static DataTemplate CreateChildImageTemplate()
	{
		return new DataTemplate(() =>
		{
			// Center (25, 25) and radius 25 are half of the 50-unit size, so the clip is a full
			// circle.
			var childImage = new Image
			{
				HeightRequest = 50,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 50,
				Clip = new EllipseGeometry
				{
					Center = new Point(25, 25),
					RadiusX = 25,
					RadiusY = 25
				}
			};
			childImage.SetBinding(View.MarginProperty, nameof(Child.ChildImageMargin));
			// OneTime reads the image once at binding, so later changes to Image are not shown.
			childImage.SetBinding(Image.SourceProperty, nameof(Child.Image), BindingMode.OneTime);
			return childImage;
		});
	}
}
