/*
 * Builds a data template for the comment page's media list. Each item's image fills its box,
 * cropping as needed, while its size comes from the page's view model rather than from the item.
 */
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Story;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

[XamlFilePath("Views/Story/StoryFeedCommentView.xaml")]
public partial class StoryFeedCommentView : BaseContentPage
{
	public StoryFeedCommentView()
	{
        InitializeComponent();
    }

	private static DataTemplate CreateMediaImageTemplate()
	{
		return new DataTemplate(() =>
		{
			var image = new Image
			{
				Aspect = Aspect.AspectFill
			};

			// The image source binds to the item's own binding context, expected to carry
			// ImageUrl.
			image.SetBinding(Image.SourceProperty, new Binding(nameof(MediaList.ImageUrl)));
			// The relative source looks upward for the nearest ancestor whose binding context is a
			// StoryFeedCommentViewModel. Without one, the height and width requests stay unset.
			image.SetBinding(VisualElement.HeightRequestProperty, new Binding(
				nameof(StoryFeedCommentViewModel.ImageHeightRequest),
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryFeedCommentViewModel))));
			image.SetBinding(VisualElement.WidthRequestProperty, new Binding(
				nameof(StoryFeedCommentViewModel.ImageWidthRequest),
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryFeedCommentViewModel))));

			return new ContentView
			{
				Content = image
			};
		});
	}
}
