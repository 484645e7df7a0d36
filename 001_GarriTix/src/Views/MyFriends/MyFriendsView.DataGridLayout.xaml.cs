/*
 * Builds in code the cell template for each row of the friends list: a ViewCell whose root grid
 * stacks two alternative row layouts and a thin divider. The first layout shows when the bound
 * item is a friend, an outgoing request or a search result. The second shows for a pending request
 * not created by the current user. Item properties bind through the cell's own binding context,
 * while commands bind to the MyFriendsViewModel found among the ancestors, with the item passed as
 * the parameter. Styles and converters come from FindResource, which throws when a key is absent.
 */
using System.Collections.Generic;
using GarriTix.ViewModels.MyFriends;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.MyFriends;

public partial class MyFriendsView : BaseContentPage
{
    private sealed partial class go
    {
        /// <summary>
        /// Returns a new ViewCell on each call. All three children of rootGrid share its single
        /// implicit row and column, so the layouts overlap and only their visibility bindings
        /// decide which one is seen.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var rootGrid = new Grid{BackgroundColor = AppColors.PageBackgroundColor};
            // The single row is fixed at 80 units. The columns are the auto-sized image, the
            // stretching name and status text, and the auto-sized action column.
            var grid = new Grid{ColumnSpacing = 8, RowDefinitions = new RowDefinitionCollection
  {
  new RowDefinition
  {
  Height = new GridLength(80)
  }
  }, ColumnDefinitions = new ColumnDefinitionCollection
  {
  new ColumnDefinition
  {
  Width = GridLength.Auto
  }, new ColumnDefinition
  {
  Width = GridLength.Star
  }, new ColumnDefinition
  {
  Width = GridLength.Auto
  }
  }};
            grid.SetBinding(VisualElement.IsVisibleProperty, "IsFriendOrOutgoingRequestOrIsSearchResult");
            var tmProfileImageView = new TmProfileImageView{VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, InputTransparent = true, FontImage = "\uEA0D"};
            tmProfileImageView.SetValue(TmProfileImageView.ControlStyleProperty, FindResource("ProfileImageDefaultStyle"));
            tmProfileImageView.SetBinding(TmProfileImageView.ImageSourceProperty, "ProfileImageUrl");
            tmProfileImageView.ImageSize = 49;
            tmProfileImageView.Margin = new Thickness(0, 4, 8, 8);
            var grid2 = new Grid{RowDefinitions = new RowDefinitionCollection
            {
            new RowDefinition
            {
            Height = GridLength.Auto
            }, new RowDefinition
            {
            Height = GridLength.Auto
            }
            }, VerticalOptions = LayoutOptions.CenterAndExpand};
            // LineHeight 1 and zero margin keep the name and the status line stacked tightly in
            // the two auto rows of grid2.
            var label = new Label{Style = (Style)FindResource("LabelStyleBoldMedium"), LineHeight = 1, Margin = new Thickness(0)};
            label.SetBinding(Label.TextProperty, "FullName");
            var label2 = new Label{Style = (Style)FindResource("LabelStyleNormalSmall"), Margin = new Thickness(0), LineBreakMode = LineBreakMode.WordWrap};
            Grid.SetRow(label2, 1);
            label2.SetBinding(Label.TextProperty, "CityOrStatus");
            grid2.Children.Add(label);
            grid2.Children.Add(label2);
            grid.Children.Add(tmProfileImageView);
            grid.Children.Add(grid2);
            Grid.SetColumn(grid2, 1);
            // This button and label3 share column 2. The button binds IsFriend through the
            // InvertedBoolConverter resource and label3 binds it directly, so the two take turns
            // in the same cell.
            var tmButton1 = new TmButton{Margin = new Thickness(0, 0, 0, 16), VerticalOptions = LayoutOptions.Center};
            tmButton1.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleLargePrimarySlim"));
            Grid.SetColumn(tmButton1, 2);
            // The cell's binding context is the list item, so the command is found by searching
            // ancestors for a binding context of type MyFriendsViewModel. The "." parameter hands
            // that item to the command.
            tmButton1.SetBinding(TmButton.CommandProperty, new Binding("ButtonActionCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyFriendsViewModel))));
            tmButton1.SetBinding(TmButton.CommandParameterProperty, ".");
            tmButton1.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFriend", converter: (IValueConverter)FindResource("InvertedBoolConverter")));
            tmButton1.SetBinding(TmButton.TitleTextProperty, "ButtonTitle");
            grid.Children.Add(tmButton1);
            var label3 = new Label{Style = (Style)FindResource("LabelStyleIconFontMedium"), Text = "\uEA4F", Margin = new Thickness(0, 0, 20, 0), Padding = new Thickness(5, 10, 5, 10)};
            Grid.SetColumn(label3, 2);
            label3.SetBinding(VisualElement.IsVisibleProperty, "IsFriend");
            label3.SetBinding(Label.TextColorProperty, "ButtonTextColor");
            // The tap recognizer gives the icon the same ButtonActionCommand and item parameter as
            // the button it replaces.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ButtonActionCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyFriendsViewModel))));
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            label3.GestureRecognizers.Add(tapGestureRecognizer);
            grid.Children.Add(label3);
            rootGrid.Children.Add(grid);
            // Second layout: an auto image column and two equal star columns. If the image takes
            // 70 of 370 units, each button column gets 150.
            var grid3 = new Grid{ColumnDefinitions = new ColumnDefinitionCollection
            {
            new ColumnDefinition
            {
            Width = GridLength.Auto
            }, new ColumnDefinition
            {
            Width = GridLength.Star
            }, new ColumnDefinition
            {
            Width = GridLength.Star
            }
            }, RowDefinitions = new RowDefinitionCollection
            {
            new RowDefinition
            {
            Height = GridLength.Auto
            }, new RowDefinition
            {
            Height = GridLength.Auto
            }
            }};
            grid3.SetBinding(VisualElement.IsVisibleProperty, "HasPendingFriendRequestAndNotRequestCreatedByCurrentUser");
            var tmProfileImageView2 = new TmProfileImageView{VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, InputTransparent = true, FontImage = "\uEA0D"};
            tmProfileImageView2.SetValue(TmProfileImageView.ControlStyleProperty, FindResource("ProfileImageDefaultStyle"));
            // The image spans both rows, so the text and the button pair both sit to its right.
            Grid.SetRowSpan(tmProfileImageView2, 2);
            tmProfileImageView2.SetBinding(TmProfileImageView.ImageSourceProperty, "ProfileImageUrl");
            tmProfileImageView2.ImageSize = 49;
            tmProfileImageView2.Margin = new Thickness(0, 4);
            tmProfileImageView2.IsVisible = bool.Parse("true");
            tmProfileImageView2.HeightRequest = 70;
            grid3.Children.Add(tmProfileImageView2);
            var label4 = new Label{Margin = new Thickness(8, 8, 8, 4)};
            Grid.SetColumn(label4, 1);
            // The formatted text spans both star columns, above the two buttons.
            Grid.SetColumnSpan(label4, 2);
            label4.SetBinding(Label.FormattedTextProperty, "FormattedString");
            grid3.Children.Add(label4);
            var tmButton2 = new TmButton{Margin = new Thickness(5, 5, 4, 16)};
            tmButton2.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleLargePrimarySlim"));
            Grid.SetRow(tmButton2, 1);
            Grid.SetColumn(tmButton2, 1);
            // Accept has its own command. The right-hand button reuses ButtonActionCommand with a
            // bound title.
            tmButton2.SetBinding(TmButton.CommandProperty, new Binding("ButtonAcceptCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyFriendsViewModel))));
            tmButton2.SetBinding(TmButton.CommandParameterProperty, ".");
            // This title is read once from the localized resources when the template is built and
            // is not bound to the item.
            tmButton2.TitleText = GarriTix.Resources.Translations.AppResources.Accept;
            grid3.Children.Add(tmButton2);
            var tmButton3 = new TmButton{Margin = new Thickness(4, 5, 5, 16)};
            tmButton3.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleLargePrimarySlim"));
            Grid.SetRow(tmButton3, 1);
            Grid.SetColumn(tmButton3, 2);
            tmButton3.SetBinding(TmButton.CommandProperty, new Binding("ButtonActionCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyFriendsViewModel))));
            tmButton3.SetBinding(TmButton.CommandParameterProperty, ".");
            tmButton3.SetBinding(TmButton.TitleTextProperty, "ButtonTitle");
            grid3.Children.Add(tmButton3);
            rootGrid.Children.Add(grid3);
            // The divider is 1 unit high and pinned to the bottom of the root grid. It is added
            // last, so it draws over both layouts.
            var boxView = new BoxView{BackgroundColor = AppColors.Gray200Color, HeightRequest = 1, VerticalOptions = LayoutOptions.End};
            rootGrid.Children.Add(boxView);
            var viewCell = new ViewCell{View = rootGrid};
            return viewCell;
        }

        /// <summary>
        /// Searches each entry of parentValues in order and returns the first match. Entries that
        /// are not a VisualElement are skipped. Callers cast the result, so a resource of the wrong
        /// type fails at their cast, not here.
        /// </summary>
        private object FindResource(string key)
        {
            foreach (var parent in parentValues)
            {
                if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                    return value;
            }
            // When Application.Current is null, the application resources are skipped and the
            // lookup goes straight to the exception naming the key.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
