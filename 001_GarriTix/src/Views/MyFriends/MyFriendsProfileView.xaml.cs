/*
 * Builds a friend's profile page in code: a title bar above a list of posts, whose header holds a
 * cover image, a round profile image, a request button and an empty-result label. A template
 * selector is given both post templates, one with an image and one without. Selecting a post sends
 * the event to the view model's command.
 */
using GarriTix.ViewModels.MyFriends;
using GarriTix.Services.ApiService.Models;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

using EvriLia.Maui.Controls;

using EvriLia.Maui.Views;
using GarriTix.Controls;

using CommunityToolkit.Maui.Behaviors;

namespace GarriTix.Views.MyFriends;

public partial class MyFriendsProfileView : BaseContentPage
{
    private MyFriendsProfileView MyFriendsProfileViewPage;
    private ListView ListViewCtl;

    public MyFriendsProfileView(MyFriendsProfileViewModel viewModel)
    {
        InitializeComponent();

        Setup(viewModel);
    }

    private void Setup(MyFriendsProfileViewModel viewModel)
    {
        BindingContext = viewModel;
    }

    /// <summary>
    /// The selector must be added to Resources before the list asks FindStaticResource for it as
    /// its item template.
    /// </summary>
    private void InitializeComponent()
    {
        MyFriendsProfileViewPage = this;

        var resources = new ResourceDictionary();
        Resources = resources;

        var userPostNoImageTemplate = new DataTemplate(LoadUserPostNoImageTemplate);
        resources.Add("UserPostNoImage", userPostNoImageTemplate);

        var userPostTemplate = new DataTemplate(LoadUserPostTemplate);
        resources.Add("UserPost", userPostTemplate);

        var templateSelector = new MyFriendsProfileTemplateSelector
        {
            UserPostDataTemplate = userPostTemplate,
            UserPostWithoutImageDataTemplate = userPostNoImageTemplate
        };
        resources.Add("FriendsProfileTemplateSelector", templateSelector);
        Resources = resources;

        var pageGrid = new Grid();
        pageGrid.SetValue(VisualElement.StyleProperty, FindStaticResource("PageGrid160Style"));
        pageGrid.RowDefinitions = new RowDefinitionCollection(
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Star));

        var titleView = new TmTitleView();
        titleView.SetValue(TmTitleView.ControlStyleProperty, FindStaticResource("TitleViewLightStyle"));
        titleView.SetValue(TmTitleView.InsideTitleViewProperty, false);
        titleView.SetBinding(TmTitleView.NavigateBackIsVisibleProperty, new Binding("ShowNavbarBackButton"));
        titleView.SetBinding(TmTitleView.TitleTextProperty, new Binding("MyFriendsInfo.FullName"));
        titleView.SetBinding(TmTitleView.ActionRightIsVisibleProperty, new Binding("MyFriendsInfo.IsFriend"));
        titleView.SetValue(TmTitleView.ActionRightIconSourceProperty, "\uEA4F");
        titleView.SetValue(TmTitleView.ActionRightIconFontStyleProperty, FindStaticResource("LabelStyleIconFontMedium"));
        titleView.SetBinding(TmTitleView.ActionRightCommandProperty, new Binding("ButtonActionCommand"));
        pageGrid.Children.Add(titleView);

        var listView = new ListView();
        ListViewCtl = listView;
        Grid.SetRow(listView, 1);
        listView.HasUnevenRows = true;
        listView.SetValue(ItemsView<Cell>.ItemTemplateProperty, FindStaticResource("FriendsProfileTemplateSelector"));
        listView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("PostItemsList"));
        listView.SeparatorVisibility = SeparatorVisibility.None;

        // Header
        var headerGrid = new Grid
        {
            Margin = new Thickness(0, 0, 0, 20),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(140)),
                new ColumnDefinition(GridLength.Star)),
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(new GridLength(153)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)),
            RowSpacing = 10
        };

        var familyImage = new Image();
        Grid.SetColumnSpan(familyImage, 3);
        familyImage.Aspect = Aspect.AspectFill;
        familyImage.SetBinding(Image.SourceProperty, new Binding("MyFriendsInfo.FamilyImageUrl"));
        headerGrid.Children.Add(familyImage);

        var profileImage = new Image();
        Grid.SetRow(profileImage, 1);
        Grid.SetColumn(profileImage, 1);
        profileImage.Margin = new Thickness(0, -50, 0, 0);
        profileImage.HeightRequest = 140;
        profileImage.MinimumWidthRequest = 140;
        profileImage.SetBinding(Image.SourceProperty, new Binding("MyFriendsInfo.ProfileImageUrl"));
        profileImage.VerticalOptions = LayoutOptions.Center;
        profileImage.WidthRequest = 140;
        profileImage.Clip = new EllipseGeometry
        {
            Center = new Point(70, 70),
            RadiusX = 70,
            RadiusY = 70
        };
        headerGrid.Children.Add(profileImage);

        // Send, cancel or deny a request (not shown for a friend)
        var actionButton = new Button { HeightRequest = 34, FontAttributes = FontAttributes.Bold, FontSize = 11 };
        Grid.SetRow(actionButton, 2);
        Grid.SetColumnSpan(actionButton, 3);
        actionButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowFrame"));
        actionButton.SetBinding(Button.CommandProperty, new Binding("ButtonActionCommand"));
        actionButton.SetBinding(Button.TextProperty, new Binding("MyFriendsInfo.ButtonTitle"));
        headerGrid.Children.Add(actionButton);

        // No result
        var emptyResultLabel = new Label();
        Grid.SetRow(emptyResultLabel, 3);
        Grid.SetColumnSpan(emptyResultLabel, 3);
        emptyResultLabel.Margin = new Thickness(20, 20, 20, 0);
        emptyResultLabel.HorizontalTextAlignment = TextAlignment.Center;
        emptyResultLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowIntroLabel"));
        emptyResultLabel.SetValue(VisualElement.StyleProperty, FindStaticResource("LabelStyleNormalMedium"));
        emptyResultLabel.SetBinding(Label.TextProperty, new Binding("TitleEmptyResult"));
        headerGrid.Children.Add(emptyResultLabel);

        listView.Header = headerGrid;

        // Full post on select
        var itemSelectedBehavior = new EventToCommandBehavior
        {
            EventName = "ItemSelected"
        };
        itemSelectedBehavior.SetValue(EventToCommandBehavior.EventArgsConverterProperty, FindStaticResource("ItemSelectedEventArgsConverter"));
        itemSelectedBehavior.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: ListViewCtl));
        itemSelectedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("ListItemSelectCommand"));
        listView.Behaviors.Add(itemSelectedBehavior);

        pageGrid.Children.Add(listView);

        Content = pageGrid;
    }

    private object LoadUserPostTemplate()
    {
        // The fixed 300 height combined with AspectFill crops wider or taller images rather than
        // letting them stretch.
        var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 300 };
        image.SetBinding(Image.SourceProperty, new Binding("ImageUrl"));
        return new ViewCell { View = new VerticalStackLayout { Children = { new UserPostHeaderView(), new UserPostTextView(), image, new UserPostLikeView() } } };
    }

    private object LoadUserPostNoImageTemplate()
    {
        return new ViewCell { View = new VerticalStackLayout { Children = { new UserPostHeaderView(), new UserPostTextView(), new UserPostLikeView() } } };
    }

    /// <summary>
    /// The page's own resources are checked first, then the application's; it returns null when
    /// neither has the key.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
