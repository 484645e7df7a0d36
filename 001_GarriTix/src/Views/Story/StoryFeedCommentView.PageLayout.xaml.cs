/*
 * Builds the story comment page in code: title, author row, image carousel with indicator,
 * like/comment/more actions, post text, tags, counters, comment list and a new-comment entry, all
 * bound to the BindingContext. On appearing, a StoryFeedCommentViewModel gets the carousel and
 * indicator, each image starts loading, and the entry takes focus.
 */
using GarriTix.Helpers;
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.Story;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Models;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Story;

/// <summary>
/// Interaction logic for StoryFeedCommentView
/// </summary>
public partial class StoryFeedCommentView : BaseContentPage
{
    private CarouselView TheCarouselView;
    private Microsoft.Maui.Controls.IndicatorView IndicatorView;
    private TmEntry CommentInputEntry;

    public StoryFeedCommentView()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (BindingContext is StoryFeedCommentViewModel vm)
        {
            vm.IndicatorView = IndicatorView;
            vm.TheCarouselView = TheCarouselView;
        }
        if (BindingContext is StoryFeedCommentViewModel context && context.ImagesList != null)
            foreach (var media in context.ImagesList)
            {
                var index = context.ImagesList.IndexOf(media);
                // Images are matched by StyleId, so the third media item looks for "ImageView_2";
                // an item with no match is skipped.
                var foundedImage = TheCarouselView.GetVisualTreeDescendants()?.FirstOrDefault(x => x.StyleId == $"ImageView_{index}");
                if (foundedImage is Image && media.Media is { } mediaFile)
                {
                    // Each load is started without awaiting, so images fill in after OnAppearing
                    // returns.
                    _ = FeedMediaItemsHelper.RetriveResponsiveImageAsync(mediaFile, (Image)foundedImage);
                }
            }
        CommentInputEntry.Focus();
    }

    private void CommentTap_Tapped(object sender, TappedEventArgs e)
    {
        CommentInputEntry.Focus();
    }

    /// <summary>
    /// Page resources win over application resources; a key in neither gives null.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    /// <summary>
    /// The activity indicator shares row 1 with the scroll view, so it overlays the content.
    /// </summary>
    private void InitializeComponent()
    {
        var pageGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)),
            Style = (Style)FindResource("PageGrid160Style")
        };

        // Title
        var titleView = new TmTitleView();
        titleView.SetValue(TmTitleView.ControlStyleProperty, FindResource("TitleViewLightStyle"));
        Grid.SetRow(titleView, 0);
        titleView.SetValue(TmTitleView.InsideTitleViewProperty, false);
        titleView.SetBinding(TmTitleView.NavigateBackIsVisibleProperty, new Binding("ShowNavbarBackButton"));
        titleView.SetBinding(TmTitleView.TitleTextProperty, new Binding("PageTitle"));
        pageGrid.Children.Add(titleView);

        var scrollView = new ScrollView
        {
            Style = (Style)FindResource("ScrollViewBaseStyle")
        };
        Grid.SetRow(scrollView, 1);

        var contentStack = new VerticalStackLayout();

        // Author
        var authorGrid = new Grid
        {
            Margin = new Thickness(0, 8, 0, 8),
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)),
            ColumnSpacing = 8
        };

        var profileImage = new TmProfileImageView();
        profileImage.SetValue(TmProfileImageView.ImageSizeProperty, 50);
        profileImage.SetBinding(TmProfileImageView.ImageSourceProperty, new Binding("Post.AuthorImageUrl"));
        profileImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowControls"));
        profileImage.SetValue(TmProfileImageView.ControlStyleProperty, FindResource("ProfileImageDefaultStyle"));
        authorGrid.Children.Add(profileImage);

        var authorStack = new VerticalStackLayout
        {
            Spacing = 3
        };
        Grid.SetColumn(authorStack, 1);
        authorStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowControls"));

        var authorNameSpan = new Span
        {
            Style = (Style)FindResource("SpanStyleBoldMedium")
        };
        authorNameSpan.SetBinding(Span.TextProperty, new Binding("Post.AuthorName"));
        var authorNameText = new FormattedString();
        authorNameText.Spans.Add(authorNameSpan);
        var authorNameLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 0),
            FormattedText = authorNameText
        };
        authorStack.Children.Add(authorNameLabel);

        var postDateLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 0),
            TextColor = AppColors.Gray700Color,
            Style = (Style)FindResource("LabelStyleNormalSmall")
        };
        postDateLabel.SetBinding(Label.TextProperty, new Binding("Post.CreatePostDate"));
        authorStack.Children.Add(postDateLabel);

        authorGrid.Children.Add(authorStack);
        contentStack.Children.Add(authorGrid);

        // Images
        TheCarouselView = new CarouselView
        {
            StyleId = "TheCarouselView",
            Margin = new Thickness(0, 0),
            Loop = false,
            PeekAreaInsets = new Thickness(0)
        };
        TheCarouselView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowImages"));
        TheCarouselView.SetBinding(VisualElement.HeightRequestProperty, new Binding("ImageHeightRequest"));
        TheCarouselView.SetBinding(VisualElement.WidthRequestProperty, new Binding("ImageWidthRequest"));
        TheCarouselView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("PostMediaList"));

        IndicatorView = new Microsoft.Maui.Controls.IndicatorView
        {
            StyleId = "IndicatorView",
            Margin = new Thickness(5),
            HorizontalOptions = LayoutOptions.Center,
            IndicatorColor = AppColors.Primary200Color,
            SelectedIndicatorColor = AppColors.Primary500Color,
            VerticalOptions = LayoutOptions.Start
        };
        IndicatorView.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowImages"));

        TheCarouselView.IndicatorView = IndicatorView;
        var mediaTemplate = new MediaItemTemplate { root = this };
        TheCarouselView.ItemTemplate = new DataTemplate(mediaTemplate.LoadDataTemplate);
        contentStack.Children.Add(TheCarouselView);
        contentStack.Children.Add(IndicatorView);

        // Actions
        var actionsGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 8
        };

        var likeGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 3
        };
        Grid.SetColumn(likeGrid, 0);
        likeGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowedToCommentLike"));
        var likeTap = new TapGestureRecognizer();
        likeTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("LikesCommand"));
        likeGrid.GestureRecognizers.Add(likeTap);

        var likeIconLabel = new Label
        {
            InputTransparent = true,
            Style = (Style)FindResource("LabelStyleIconFontMedium"),
            Text = "\uEA29"
        };
        likeIconLabel.SetBinding(Label.TextColorProperty, new Binding("LikesImageColor"));
        likeGrid.Children.Add(likeIconLabel);

        var likeTextLabel = new Label
        {
            InputTransparent = true,
            Style = (Style)FindResource("LabelStyleBoldSmall"),
            Text = AppResources.Like,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(likeTextLabel, 1);
        likeGrid.Children.Add(likeTextLabel);
        actionsGrid.Children.Add(likeGrid);

        var commentGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 3
        };
        Grid.SetColumn(commentGrid, 1);
        commentGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowedToCommentLike"));
        var commentTap = new TapGestureRecognizer();
        commentTap.Tapped += CommentTap_Tapped;
        commentGrid.GestureRecognizers.Add(commentTap);

        var commentIconLabel = new Label
        {
            InputTransparent = true,
            Style = (Style)FindResource("LabelStyleIconFontMedium"),
            Text = "\uEA14"
        };
        commentIconLabel.SetBinding(Label.TextColorProperty, new Binding("CommentsImageColor"));
        commentGrid.Children.Add(commentIconLabel);

        var commentTextLabel = new Label
        {
            Style = (Style)FindResource("LabelStyleBoldSmall"),
            Text = AppResources.Comment,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(commentTextLabel, 1);
        commentGrid.Children.Add(commentTextLabel);
        actionsGrid.Children.Add(commentGrid);

        var moreLabel = new Label
        {
            HorizontalOptions = LayoutOptions.EndAndExpand,
            TextColor = AppColors.Gray900Color,
            Style = (Style)FindResource("LabelStyleIconFontMedium"),
            Text = "\uEA4F",
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetColumn(moreLabel, 2);
        moreLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowedToCommentLike"));
        var moreTap = new TapGestureRecognizer();
        moreTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("MoreCommand"));
        moreLabel.GestureRecognizers.Add(moreTap);
        actionsGrid.Children.Add(moreLabel);
        contentStack.Children.Add(actionsGrid);

        // Post text
        var postTextLabel = new Label
        {
            Margin = new Thickness(0, 8),
            Style = (Style)FindResource("LabelStyleNormalMedium")
        };
        postTextLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TextAvailable"));
        postTextLabel.SetBinding(Label.TextProperty, new Binding("Post.Text"));
        contentStack.Children.Add(postTextLabel);

        // Tags
        var tagsStack = new HorizontalStackLayout
        {
            Margin = new Thickness(0, 0, 0, 0)
        };
        tagsStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasTags"));

        var tagsIconLabel = new Label
        {
            Style = (Style)FindResource("LabelStyleIconFontSmall"),
            TextColor = AppColors.Primary500Color,
            Text = "\uEA4C"
        };
        tagsStack.Children.Add(tagsIconLabel);

        var withSpan = new Span
        {
            Style = (Style)FindResource("SpanStyleNormalSmall")
        };
        withSpan.SetBinding(Span.TextProperty, new Binding("Post.With"));
        var tagsSpan = new Span
        {
            Style = (Style)FindResource("SpanStyleNormalSmall")
        };
        tagsSpan.SetBinding(Span.TextProperty, new Binding("Post.TagsText"));
        var tagsText = new FormattedString();
        tagsText.Spans.Add(withSpan);
        tagsText.Spans.Add(tagsSpan);
        var tagsLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            FormattedText = tagsText
        };
        tagsStack.Children.Add(tagsLabel);
        contentStack.Children.Add(tagsStack);

        // Counters
        var countersStack = new HorizontalStackLayout
        {
            Margin = new Thickness(0, 8, 0, 16)
        };
        countersStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowedToCommentLike"));

        var likesCountStack = new HorizontalStackLayout
        {
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        var likesCountLabel = new Label
        {
            Style = (Style)FindResource("LabelStyleNormalSmall")
        };
        likesCountLabel.SetBinding(Label.TextProperty, new Binding("LikesCount"));
        var showLikesTap = new TapGestureRecognizer();
        showLikesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowLikesCommand"));
        likesCountLabel.GestureRecognizers.Add(showLikesTap);
        likesCountStack.Children.Add(likesCountLabel);
        likesCountStack.Children.Add(new BoxView
        {
            BackgroundColor = AppColors.Beige400Color,
            HeightRequest = 1
        });
        countersStack.Children.Add(likesCountStack);

        var commentsCountStack = new HorizontalStackLayout
        {
            Margin = new Thickness(8, 0, 0, 0),
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        var commentsCountLabel = new Label
        {
            Style = (Style)FindResource("LabelStyleNormalSmall")
        };
        commentsCountLabel.SetBinding(Label.TextProperty, new Binding("CommentsCount"));
        commentsCountStack.Children.Add(commentsCountLabel);
        commentsCountStack.Children.Add(new BoxView
        {
            BackgroundColor = AppColors.Beige400Color,
            HeightRequest = 1
        });
        countersStack.Children.Add(commentsCountStack);
        contentStack.Children.Add(countersStack);

        // Comments
        var commentsStack = new VerticalStackLayout();
        commentsStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowedToCommentLike"));
        commentsStack.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("CommentsList"));
        var commentTemplate = new CommentItemTemplate { root = this };
        BindableLayout.SetItemTemplate(commentsStack, new DataTemplate(commentTemplate.LoadDataTemplate));
        contentStack.Children.Add(commentsStack);

        // New comment
        var inputGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)),
            ColumnSpacing = 4
        };
        inputGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("AllowedToCommentLike"));

        CommentInputEntry = new TmEntry
        {
            StyleId = "CommentInputEntry",
            Margin = new Thickness(0, 16, 0, 16),
            VerticalOptions = LayoutOptions.Center
        };
        CommentInputEntry.SetBinding(TmEntry.EntryPlaceholderProperty, new Binding("PlaceholderText"));
        CommentInputEntry.SetValue(TmEntry.ControlStyleProperty, FindResource("EntryDefaultStyle"));
        CommentInputEntry.SetBinding(TmEntry.TextProperty, new Binding("Comment.Value", BindingMode.TwoWay));
        CommentInputEntry.SetBinding(TmEntry.TextChangeCommandProperty, new Binding("ValidateInputCommand"));
        inputGrid.Children.Add(CommentInputEntry);

        var saveCommentIcon = new TmFontIcon
        {
            Margin = new Thickness(0, 14, 16, 0),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(saveCommentIcon, 1);
        saveCommentIcon.SetValue(TmFontIcon.BackgroundFontImageProperty, "\uEA20");
        saveCommentIcon.SetBinding(TmFontIcon.BackgroundFontImageColorProperty, new Binding("SaveCommentBkgColor"));
        saveCommentIcon.SetBinding(TmFontIcon.CommandProperty, new Binding("AddCommentCommand"));
        saveCommentIcon.SetValue(TmFontIcon.ControlStyleProperty, FindResource("FontIconStyleLargePrimary"));
        saveCommentIcon.SetValue(TmFontIcon.ForegroundFontImageProperty, "\uEA49");
        saveCommentIcon.SetBinding(VisualElement.IsEnabledProperty, new Binding("SaveCommentEnable"));
        inputGrid.Children.Add(saveCommentIcon);
        contentStack.Children.Add(inputGrid);

        scrollView.Content = contentStack;
        pageGrid.Children.Add(scrollView);

        var activityIndicator = new ActivityIndicator();
        Grid.SetRow(activityIndicator, 1);
        pageGrid.Children.Add(activityIndicator);

        Content = pageGrid;
    }
}
