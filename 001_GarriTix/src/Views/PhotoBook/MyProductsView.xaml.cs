#nullable enable
using GarriTix.Controls;
using GarriTix.Models.Local;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace GarriTix.Views.PhotoBook
{
    public partial class MyProductsView : global::EvriLia.Maui.Views.BaseContentPage
    {
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(PhotoBooksViewPage))]
        private void InitializeComponent()
        {
            INameScope __namescope = NameScope.GetNameScope(this);
            if (__namescope is null)
                __namescope = new NameScope();

            NameScope.SetNameScope(this, __namescope);

            __namescope.RegisterName("PhotoBooksViewPage", this);
            if (this.StyleId == null)
                this.StyleId = "PhotoBooksViewPage";

            PhotoBooksViewPage = this;

            var resources = new ResourceDictionary();
            Resources = resources;

            var photobookOverviewTemplate = new DataTemplate(new PhotoBookItemTemplate { root = this }.LoadDataTemplate);
            resources.Add("PhotobookOverviewTemplate", photobookOverviewTemplate);

            var addProductOverviewTemplate = new DataTemplate(new AddProductItemTemplate { root = this }.LoadDataTemplate);
            resources.Add("AddProductOverviewTemplate", addProductOverviewTemplate);

            var nameTagOverviewTemplate = new DataTemplate(new NameTagItemTemplate { root = this }.LoadDataTemplate);
            resources.Add("NameTagOverviewTemplate", nameTagOverviewTemplate);

            var printProductOverviewTemplateSelector = new PrintProductOverviewTemplateSelector
            {
                AddProductTemplate = addProductOverviewTemplate,
                PhotobookTemplate = photobookOverviewTemplate,
                NameTagTemplate = nameTagOverviewTemplate
            };
            resources.Add("PrintProductOverviewTemplateSelector", printProductOverviewTemplateSelector);

            var grid160StackPanel = new Grid
            {
                Style = FindStaticResource("PageGrid160Style") as Style,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)
                }
            };

            var pageGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)
                }
            };
            Grid.SetRow(pageGrid, 2);

            var genericErrorErrorView = new GenericErrorView();
            Grid.SetRowSpan(genericErrorErrorView, 2);
            pageGrid.Children.Add(genericErrorErrorView);

            var photobookItemLoading = new PhotobookItemGridLoading();
            photobookItemLoading.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MyProductsViewModel.IsLoading)));
            Grid.SetRowSpan(photobookItemLoading, 2);
            pageGrid.Children.Add(photobookItemLoading);

            var productsTabMenu = new CollectionView
            {
                Margin = new Thickness(0),
                HeightRequest = 49,
                HorizontalOptions = LayoutOptions.Start,
                ItemsLayout = LinearItemsLayout.Horizontal
            };
            Grid.SetRow(productsTabMenu, 0);
            productsTabMenu.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MyProductsViewModel.IsLoading), converter: FindStaticResource("InvertedBoolConverter") as IValueConverter));
            productsTabMenu.SetBinding(ItemsView.ItemsSourceProperty, new Binding(nameof(MyProductsViewModel.ProductTabMenuItems)));
            productsTabMenu.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding(nameof(MyProductsViewModel.SelectedTab)));
            productsTabMenu.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, new Binding(nameof(MyProductsViewModel.SelectedTabCommand)));
            productsTabMenu.SelectionMode = SelectionMode.Single;
            productsTabMenu.VerticalOptions = LayoutOptions.Start;
            productsTabMenu.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            productsTabMenu.ItemTemplate = new DataTemplate(new TabItemTemplate { root = this }.LoadDataTemplate);
            pageGrid.Children.Add(productsTabMenu);

            var choosenProductsScrollView = new ScrollView
            {
                Margin = new Thickness(-16, 0, -16, 0)
            };
            Grid.SetRow(choosenProductsScrollView, 1);

            var photoBooksList = new FlexLayout
            {
                Margin = new Thickness(0, 0, 0, 0),
                AlignContent = FlexAlignContent.End,
                AlignItems = FlexAlignItems.End,
                Direction = FlexDirection.Column,
                Wrap = FlexWrap.Wrap
            };
            photoBooksList.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(MyProductsViewModel.IsLoading), converter: FindStaticResource("InvertedBoolConverter") as IValueConverter));
            photoBooksList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(MyProductsViewModel.PhotoBooks)));
            BindableLayout.SetItemTemplateSelector(photoBooksList, FindStaticResource("PrintProductOverviewTemplateSelector") as DataTemplateSelector);

            choosenProductsScrollView.Content = photoBooksList;
            pageGrid.Children.Add(choosenProductsScrollView);
            grid160StackPanel.Children.Add(pageGrid);

            Content = grid160StackPanel;
        }

        private object? FindStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Builds one photo book card. Bindings without a source resolve against the card's
        /// BindingContext, the item; the two commands reach up to the MyProductsViewModel.
        /// </summary>
        private View CreatePhotoBookItemView()
        {
            var itemBorder = new Border();
            // Each card gets its own name scope, so the names registered below stay unique per card
            // even though every card uses the same ones.
            var nameScope = new NameScope();
            NameScope.SetNameScope(itemBorder, nameScope);

            itemBorder.Margin = new Thickness(16, 8, 16, 0);
            // The outer border takes its size from the item's ThumbnailHeight and ThumbnailWidth,
            // while the inner thumbnail stays fixed at 72 by 72.
            itemBorder.SetBinding(VisualElement.HeightRequestProperty, new Binding("ThumbnailHeight"));
            itemBorder.SetBinding(VisualElement.WidthRequestProperty, new Binding("ThumbnailWidth"));
            itemBorder.Style = (Style)FindStaticResource("StandardBorderJustRundCornerStyle");

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(8, 8, 8, 8),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)),
                ColumnSpacing = 16,
                BackgroundColor = AppColors.Beige300Color
            };

            var showPhotoBookTap = new TapGestureRecognizer();
            // The command lives on the page's view model, not on the item, so the binding searches
            // ancestors for a MyProductsViewModel binding context.
            showPhotoBookTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("ShowPhotoBookCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsViewModel))));
            // "." passes the item itself, so the command knows which book was tapped.
            showPhotoBookTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(showPhotoBookTap);

            // Thumbnail of the first page
            var thumbnailBorder = new Border
            {
                HeightRequest = 72,
                WidthRequest = 72
            };
            thumbnailBorder.Style = (Style)FindStaticResource("StandardBorderJustRundCorner4Style");
            // The thumbnail, check mark and details are input transparent so a tap on them falls
            // through to the grid and opens the book.
            thumbnailBorder.InputTransparent = true;

            var thumbnailImage = new Image
            {
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.Center
            };
            thumbnailImage.SetBinding(Image.SourceProperty,
                new Binding("FirstPageImage", converter: (IValueConverter)FindStaticResource("TmStringToImageSourceConverter")));
            thumbnailImage.VerticalOptions = LayoutOptions.End;
            thumbnailImage.InputTransparent = true;
            thumbnailBorder.Content = thumbnailImage;
            grid.Children.Add(thumbnailBorder);

            // Check mark shown when an order has been placed
            var placedOrderLabel = new Label();
            ((INameScope)nameScope).RegisterName("HasPlacedOrderImage", placedOrderLabel);
            placedOrderLabel.StyleId = "HasPlacedOrderImage";
            // The check mark sits in column 0 over the thumbnail, spanning both rows, and is aligned
            // to the top-left corner.
            Grid.SetRowSpan(placedOrderLabel, 2);
            placedOrderLabel.Margin = new Thickness(5);
            placedOrderLabel.InputTransparent = true;
            placedOrderLabel.BackgroundColor = Colors.Transparent;
            placedOrderLabel.HorizontalOptions = LayoutOptions.Start;
            placedOrderLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPlacedOrder"));
            placedOrderLabel.TextColor = AppColors.SignalGreenColor;
            placedOrderLabel.Style = (Style)FindStaticResource("LabelStyleIconFontLarge");
            placedOrderLabel.Text = "\uEA52";
            placedOrderLabel.VerticalOptions = LayoutOptions.Start;
            grid.Children.Add(placedOrderLabel);

            // Title, progress and status
            var detailsStack = new VerticalStackLayout();
            Grid.SetColumn(detailsStack, 1);
            detailsStack.InputTransparent = true;
            detailsStack.Padding = new Thickness(0, 0, 0, 4);
            // CenterAndExpand is deprecated in MAUI and inside a Grid behaves like Center.
            detailsStack.VerticalOptions = LayoutOptions.CenterAndExpand;

            var titleLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                InputTransparent = true,
                TextColor = AppColors.Primary500Color
            };
            titleLabel.Style = (Style)FindStaticResource("LabelStyleBabyMedium");
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            detailsStack.Children.Add(titleLabel);

            var progressBar = new TmProgressBar();
            ((INameScope)nameScope).RegisterName("progress", progressBar);
            progressBar.StyleId = "progress";
            progressBar.InputTransparent = true;
            progressBar.Margin = new Thickness(0, 8, 8, 0);
            progressBar.SetBinding(TmProgressBar.PercentageProperty, new Binding("PercentageDone"));
            // The percentage text is hidden; only the bar shows progress.
            progressBar.SetValue(TmProgressBar.ShowProcentTextProperty, false);
            progressBar.Style = (Style)FindStaticResource("GradientProgressBarBaseStyle");
            detailsStack.Children.Add(progressBar);

            var statusLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 2,
                InputTransparent = true
            };
            statusLabel.Style = (Style)FindStaticResource("LabelStyleNormalSmall");
            statusLabel.SetBinding(Label.TextProperty, new Binding("StatusTextOverView"));
            detailsStack.Children.Add(statusLabel);
            grid.Children.Add(detailsStack);

            // Menu icon
            var menuLabel = new Label();
            Grid.SetColumn(menuLabel, 2);
            menuLabel.WidthRequest = 30;
            menuLabel.VerticalTextAlignment = TextAlignment.Center;
            menuLabel.TextColor = AppColors.Gray900Color;
            // Unlike the other children, the menu icon must receive input so its own tap opens the
            // menu instead of the book.
            menuLabel.InputTransparent = false;
            menuLabel.HorizontalOptions = LayoutOptions.End;
            menuLabel.HorizontalTextAlignment = TextAlignment.Center;
            menuLabel.Text = "\uEA4F";
            menuLabel.FontFamily = "BrivanoIconsFont";

            var menuTap = new TapGestureRecognizer();
            // The menu uses the same ancestor lookup and item parameter as the card tap, but a
            // different command.
            menuTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("PhotoBookMenuCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsViewModel))));
            menuTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            menuLabel.GestureRecognizers.Add(menuTap);
            grid.Children.Add(menuLabel);

            itemBorder.Content = grid;
            return itemBorder;
        }

        // The compiled page's own name for itself (InitializeComponent registers it).
        private MyProductsView PhotoBooksViewPage;

        // The loaders of the page's data templates: the photo book card, the add-product tile, the name-tag card and the tab item.
        private sealed class PhotoBookItemTemplate
        {
            internal MyProductsView root;
            internal object LoadDataTemplate() => root.CreatePhotoBookItemView();
        }

        private sealed class AddProductItemTemplate
        {
            internal MyProductsView root;
            internal object LoadDataTemplate() => root.CreateAddProductItemView();
        }

        private sealed class NameTagItemTemplate
        {
            internal MyProductsView root;
            internal object LoadDataTemplate() => root.CreateNameTagItemView();
        }

        private sealed class TabItemTemplate
        {
            internal MyProductsView root;

            internal object LoadDataTemplate()
            {
                var nameLabel = new Label { Margin = new Thickness(12, 8) };
                nameLabel.SetBinding(Label.TextProperty, nameof(StandardTabModel.Name));
                nameLabel.SetBinding(Label.TextColorProperty, nameof(StandardTabModel.TextColor));
                var tabBorder = new Border { Content = nameLabel, Style = root.FindStaticResource("StandardBorderJustRundCornerStyle") as Style };
                tabBorder.SetBinding(VisualElement.BackgroundColorProperty, nameof(StandardTabModel.FrameBackgroundColor));
                return tabBorder;
            }
        }

        /// <summary>
        /// The tile of a product to create (its item has no id): a tap starts the new-product wizard with it.
        /// </summary>
        private View CreateAddProductItemView()
        {
            var itemBorder = new Border { Margin = new Thickness(16, 8, 16, 0), Style = FindStaticResource("StandardBorderJustRundCornerStyle") as Style };
            itemBorder.SetBinding(VisualElement.HeightRequestProperty, new Binding("ThumbnailHeight"));
            itemBorder.SetBinding(VisualElement.WidthRequestProperty, new Binding("ThumbnailWidth"));

            var stack = new VerticalStackLayout { Padding = new Thickness(8), BackgroundColor = AppColors.Beige300Color };
            stack.GestureRecognizers.Add(ViewModelTap(nameof(MyProductsViewModel.AddPhotoBookCommand)));

            var productImage = new Image { Aspect = Aspect.AspectFit, HeightRequest = 120, InputTransparent = true };
            productImage.SetBinding(Image.SourceProperty, new Binding("ProductTypeImage", converter: FindStaticResource("TmStringToImageSourceConverter") as IValueConverter));
            stack.Children.Add(productImage);

            var titleLabel = new Label { TextColor = AppColors.Primary500Color, Style = FindStaticResource("LabelStyleBabyMedium") as Style };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            stack.Children.Add(titleLabel);

            var preambleLabel = new Label { Style = FindStaticResource("LabelStyleNormalSmall") as Style };
            preambleLabel.SetBinding(Label.TextProperty, new Binding("Pages[0].Preamble"));
            stack.Children.Add(preambleLabel);

            itemBorder.Content = stack;
            return itemBorder;
        }

        /// <summary>
        /// A name-tag product: its name opens it, the menu icon opens its menu.
        /// </summary>
        private View CreateNameTagItemView()
        {
            var grid = new Grid { Margin = new Thickness(16, 8, 16, 0), ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
            grid.GestureRecognizers.Add(ViewModelTap(nameof(MyProductsViewModel.ShowPhotoBookCommand)));

            var titleLabel = new Label { TextColor = AppColors.Primary500Color, Style = FindStaticResource("LabelStyleBabyMedium") as Style };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            grid.Children.Add(titleLabel);

            var menuLabel = new Label { WidthRequest = 30, Text = "\uEA4F", FontFamily = "BrivanoIconsFont", HorizontalTextAlignment = TextAlignment.Center };
            Grid.SetColumn(menuLabel, 1);
            menuLabel.GestureRecognizers.Add(ViewModelTap(nameof(MyProductsViewModel.PhotoBookMenuCommand)));
            grid.Children.Add(menuLabel);
            return grid;
        }

        // A tap that runs the page view model's command with the item.
        private static TapGestureRecognizer ViewModelTap(string command)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding(command, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(MyProductsViewModel))));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            return tap;
        }
    }
}
