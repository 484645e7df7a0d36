/*
 * Builds, in code, the item template for a point list in ScannerView.
 * CreatePointHistoryItemTemplate returns a DataTemplate whose factory produces a padded grid
 * around a styled border, holding a two-column grid with an icon beside three stacked text lines.
 * Each label reads its text one-way from the item's binding context. The border and the inner grid
 * take their width from the enclosing CollectionView through CreateListWidthBinding. Styles come
 * from FindStyle, which checks the page's resources before the application's.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.PointShop
{
    public partial class ScannerView : BaseContentPage
    {
        #region - Point History Template -
        private DataTemplate CreatePointHistoryItemTemplate()
        {
            // The lambda runs for each item the list creates, so every row gets its own control
            // tree instead of sharing one set of views.
            return new DataTemplate(() =>
            {
                var root = new Grid
                {
                    Padding = new Thickness(16, 4)
                };

                var border = new Border
                {
                    Style = FindStyle("StandardBorderStrokeStyle")
                };
                // The border and the inner grid both bind to the list's width, so a row matches
                // the CollectionView's laid-out width and follows it when that width changes.
                border.SetBinding(VisualElement.WidthRequestProperty, CreateListWidthBinding());

                var content = new Grid
                {
                    Padding = new Thickness(0, 4),
                    RowSpacing = 0,
                    VerticalOptions = LayoutOptions.Center,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star)
                    },
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    }
                };
                content.SetBinding(VisualElement.WidthRequestProperty, CreateListWidthBinding());

                // No row or column is set, so the icon sits in row 0, column 0. The Auto column
                // sizes to the icon, and the star column gives the text labels the rest of the
                // width.
                var iconLabel = new Label
                {
                    Margin = new Thickness(10, 8, 10, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    Style = FindStyle("LabelStyleIconFontLarge"),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                iconLabel.SetBinding(Label.TextProperty, new Binding("TypeIcon", BindingMode.OneWay));
                content.Children.Add(iconLabel);

                var transactionLabel = new Label
                {
                    Margin = new Thickness(10, 0),
                    Style = FindStyle("LabelStyleBoldSmall"),
                    TextColor = AppColors.Gray900Color,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(transactionLabel, 0);
                Grid.SetColumn(transactionLabel, 1);
                transactionLabel.SetBinding(Label.TextProperty, new Binding("PointTransactionText", BindingMode.OneWay));
                content.Children.Add(transactionLabel);

                // The -4 top margin pulls the timestamp up toward the transaction line.
                var timeStampLabel = new Label
                {
                    Margin = new Thickness(10, -4, 10, 0),
                    Style = FindStyle("LabelStyleNormalMicro"),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(timeStampLabel, 1);
                Grid.SetColumn(timeStampLabel, 1);
                timeStampLabel.SetBinding(Label.TextProperty, new Binding("TimeStamp", BindingMode.OneWay));
                content.Children.Add(timeStampLabel);

                // MaxLines stops a long event text from growing the row beyond two lines.
                var eventLabel = new Label
                {
                    Margin = new Thickness(10, 0, 10, 10),
                    MaxLines = 2,
                    Style = FindStyle("LabelStyleNormalMicro"),
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(eventLabel, 2);
                Grid.SetColumn(eventLabel, 1);
                eventLabel.SetBinding(Label.TextProperty, new Binding("Event", BindingMode.OneWay));
                content.Children.Add(eventLabel);

                border.Content = content;
                root.Children.Add(border);
                return root;
            });
        }

        private static Binding CreateListWidthBinding()
        {
            // FindAncestor walks up the visual tree to the nearest CollectionView, so Width is
            // that list's width rather than the item's own.
            return new Binding("Width",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(CollectionView)));
        }

        /// <summary>
        /// Page resources win over application resources with the same key. A missing key, or a
        /// value that is not a Style, yields null.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value as Style;

            // The null check skips the application lookup when no Application instance is current.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            return null;
        }
        #endregion
    }
}
