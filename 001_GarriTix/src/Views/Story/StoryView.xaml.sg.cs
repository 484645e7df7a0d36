/*
 * Builds a tappable image for one story media item and looks up resources by key. The image shows
 * the item's ImageUrl, and a tap passes the whole item to the enclosing StoryViewModel's command.
 */
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Story;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace GarriTix.Views.Story
{
	public partial class StoryView : EvriLia.Maui.Views.BaseContentPage
	{
		private View CreateMediaImage()
		{
			var tapGestureRecognizer = new TapGestureRecognizer();
			var image = new Image
			{
				Aspect = Aspect.AspectFit,
				Margin = new Thickness(16, 0),
				HeightRequest = 400
			};

			// SelfPath hands the converter the entire binding context rather than one property.
			image.SetBinding(VisualElement.WidthRequestProperty, new Binding(
				Binding.SelfPath,
				converter: FindResource("TmImageHeightFromDisplayWidthConverter") as IValueConverter,
				converterParameter: "Width_Margin_16"));
			image.SetBinding(Image.SourceProperty, new Binding(nameof(MediaList.ImageUrl)));

			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
				nameof(StoryViewModel.ViewItemsDetailsCommand),
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
			tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(Binding.SelfPath));

			image.GestureRecognizers.Add(tapGestureRecognizer);
			return image;
		}

		/// <summary>
		/// Page resources are checked before application resources, and a key found in neither
		/// yields null.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current?.Resources.TryGetValue(key, out value) == true)
				return value;
			return null;
		}
	}
}
