/*
 * Builds the item template for a standard tab: a frame whose background color comes from the tab
 * model, holding a label bound to the tab's name and text color.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using EvriLia.Maui.Views;
using EvriLia.Maui.Extensions;
using EvriLia.Maui.ViewModels;
using EvriLia.Maui.Base;
using Plugin.Maui.Audio;
using Microsoft.Extensions.DependencyInjection;
using GarriTix.Models.Local;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using Microsoft.Maui;

namespace GarriTix.Views.Article;
public partial class ArticleLibraryView : BaseContentPage
{
    private static DataTemplate CreateStandardTabTemplate()
    {
        // The factory runs once per displayed item, so each tab gets its own frame and label.
        return new DataTemplate(() =>
        {
            var tabFrame = new Frame();
            tabFrame.SetBinding(VisualElement.BackgroundColorProperty, static (StandardTabModel tab) => tab.FrameBackgroundColor);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, static (StandardTabModel tab) => tab.Name);
            nameLabel.SetBinding(Label.TextColorProperty, static (StandardTabModel tab) => tab.TextColor);

            // The label inherits the frame's binding context, so its bindings resolve against the
            // same tab model.
            tabFrame.Content = nameLabel;
            return tabFrame;
        });
    }
}
