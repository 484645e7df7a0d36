#nullable enable
using GarriTix.Controls;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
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

            var photobookOverviewTemplate = new DataTemplate(new fv { root = this }.LoadDataTemplate);
            resources.Add("PhotobookOverviewTemplate", photobookOverviewTemplate);

            var addProductOverviewTemplate = new DataTemplate(new fw { root = this }.LoadDataTemplate);
            resources.Add("AddProductOverviewTemplate", addProductOverviewTemplate);

            var nameTagOverviewTemplate = new DataTemplate(new fx { root = this }.LoadDataTemplate);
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

            var photobookItemLoading = new PhotobookItemLoading();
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
            productsTabMenu.ItemTemplate = new DataTemplate(new fy { root = this }.LoadDataTemplate);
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
    }
}
