#if ANDROID || IOS
using SkiaSharp;
using SkiaSharp.Views.Maui;
#endif
using EvriLia.Maui.Views;
using GarriTix.Services.ApiService.Models;
using GarriTix.ViewModels.Story;

namespace GarriTix.Views.Story
{
    public partial class StoryView : BaseContentPage
    {
        public StoryView()
        {
            InitializeComponent();
        }

        private ViewCell LoadOfferListCell()
        {
            var grid = new Grid
            {
                Style = FindStyle("StoryItemGrid16X0Style"),
                Padding = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };

            var offerStack = new HorizontalStackLayout();
            offerStack.SetBinding(BindableLayout.ItemsSourceProperty, nameof(StoryItem.OfferList));
            BindableLayout.SetItemTemplate(offerStack, new DataTemplate(LoadOfferItemView));

            var scrollView = new ScrollView
            {
                Margin = new Thickness(0, 16, 0, 0),
                Style = FindStyle("ScrollViewBaseStyle"),
                Orientation = ScrollOrientation.Horizontal,
                Content = offerStack
            };
            grid.Children.Add(scrollView);

            var separator = new BoxView
            {
                Style = FindStyle("StoryItemSeparatorLineTopStyle")
            };
            Grid.SetRow(separator, 1);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }

        private Style FindStyle(string key)
        {
            if (Resources.TryGetValue(key, out var value)
                || Application.Current?.Resources.TryGetValue(key, out value) == true)
            {
                return value as Style;
            }

            return null;
        }
    }
}
