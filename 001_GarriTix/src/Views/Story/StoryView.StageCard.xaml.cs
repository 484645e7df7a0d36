/*
 * Builds, in code, the list cell that shows one story stage: a ViewCell around a six-row grid with
 * a row of child items, a title, text, a "read more" button, a published line and a separator.
 * Styles are looked up by key, first in the root page's resources and then in the application's.
 * The child row gets its item template from a nested dx loader, which receives this loader's root
 * and its context values.
 */
using System.Linq;
using GarriTix.ViewModels.Story;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Views;

using GarriTix.Resources.Translations;
namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
  private sealed partial class dw
  {
   internal object LoadDataTemplate()
   {
    // A fresh cell and grid are built on every call, so each list item gets its own controls.
    var cell = new ViewCell();

    var grid = new Grid
    {
      RowDefinitions =
      {
        new RowDefinition(GridLength.Auto),
        new RowDefinition(GridLength.Auto),
        new RowDefinition(GridLength.Auto),
        new RowDefinition(GridLength.Auto),
        new RowDefinition(GridLength.Auto),
        new RowDefinition(GridLength.Auto)
      }
    };
    grid.SetValue(VisualElement.StyleProperty, FindResource("StoryItemGrid16X0Style"));

    // No Grid.SetRow call is made here, so the child row sits in grid row 0.
    var childStack = new HorizontalStackLayout
    {
      HorizontalOptions = LayoutOptions.Center
    };
    childStack.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ChildList", BindingMode.OneTime));
    var childLoader = new dx();
    var childTemplate = new DataTemplate(childLoader.LoadDataTemplate);
    // The nested loader gets childTemplate, childStack, grid and cell first, followed by this
    // loader's own parentValues, in that order.
    childLoader.parentValues = new object[] { childTemplate, childStack, grid, cell }.Concat(parentValues).ToArray();
    childLoader.root = root;
    BindableLayout.SetItemTemplate(childStack, childTemplate);
    grid.Children.Add(childStack);

    var titleLabel = new Label
    {
      HorizontalOptions = LayoutOptions.Center,
      HorizontalTextAlignment = TextAlignment.Center,
      VerticalOptions = LayoutOptions.Start
    };
    Grid.SetRow(titleLabel, 1);
    titleLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleBabyXxMedium"));
    // OneTime bindings are set when the cell gets its item and do not follow later property change
    // notices.
    titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneTime));
    grid.Children.Add(titleLabel);

    var textLabel = new Label
    {
      HorizontalOptions = LayoutOptions.Center,
      HorizontalTextAlignment = TextAlignment.Center,
      VerticalOptions = LayoutOptions.End
    };
    Grid.SetRow(textLabel, 2);
    textLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleNormalMedium"));
    textLabel.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.OneTime));
    grid.Children.Add(textLabel);

    var readMoreButton = new TmButton();
    Grid.SetRow(readMoreButton, 3);
    readMoreButton.SetValue(View.MarginProperty, new Thickness(0, 16, 0, 0));
    readMoreButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimary"));
    // The command is taken from the nearest ancestor whose binding context is a StoryViewModel,
    // not from the item, because the item is this cell's context.
    readMoreButton.SetBinding(TmButton.CommandProperty, new Binding("GoToStageCommand",
      source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel))));
    // Binding "." passes the stage item itself as the command parameter.
    readMoreButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
    readMoreButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
    readMoreButton.SetValue(TmButton.IsValidProperty, true);
    readMoreButton.SetValue(TmButton.TitleTextProperty, AppResources.Read_More);
    grid.Children.Add(readMoreButton);

    var publishedLabel = new Label
    {
      HorizontalOptions = LayoutOptions.Center
    };
    Grid.SetRow(publishedLabel, 4);
    publishedLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleNormalMicro"));
    publishedLabel.SetBinding(Label.TextProperty, new Binding("Published", BindingMode.OneTime));
    grid.Children.Add(publishedLabel);

    var separator = new BoxView();
    Grid.SetRow(separator, 5);
    separator.SetValue(VisualElement.StyleProperty, FindResource("StoryItemSeparatorLineTopStyle"));
    grid.Children.Add(separator);

    cell.View = grid;
    return cell;
   }

   private object FindResource(string key)
   {
    // A key defined in both places resolves to the page's value. A key found in neither returns
    // null, which is then set as the style.
    if (root.Resources.TryGetValue(key, out var value))
      return value;
    return Application.Current != null && Application.Current.Resources.TryGetValue(key, out value) ? value : null;
   }
  }
}
