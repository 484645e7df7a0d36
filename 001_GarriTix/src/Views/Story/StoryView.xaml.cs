/*
 * Builds the story feed page in code: after InitializeComponent, the constructor gives the feed
 * list and the article strip template selectors whose card templates are all built by the factory
 * methods below, then makes the StoryViewModel the binding context. Each card factory makes a
 * fresh grid whose bindings read the row's StoryItem, while buttons and taps reach commands on the
 * page's StoryViewModel through an ancestor binding-context lookup, mostly passing the item itself
 * as the parameter. Styles and converters come from the page's resources or, failing those, the
 * application's. Scrolling the feed reports newly visible rows to the view model, and each
 * appearance clears both lists' selections.
 */
using GarriTix.Controls;
using GarriTix.Controls.Story;
using GarriTix.Resources.Translations;
using GarriTix.ViewModels.Story;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Maui.Views;
using GarriTix.Services.ApiService.Models;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls.Shapes;
using CollectionView = Microsoft.Maui.Controls.CollectionView;

namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage
{
    public StoryView(StoryViewModel vm)
    {
        // InitializeComponent creates the named NewsListView and ArticleFeed, so it has to run
        // before CreateStoryTemplates assigns their item templates; in the other order those
        // fields would still be null and the template assignment would throw.
        InitializeComponent();
        CreateStoryTemplates();
        // The templates are in place before the view model becomes the page's binding context. The
        // card bindings that search for a StoryViewModel ancestor resolve against this object,
        // because the lists inherit the page's binding context.
        BindingContext = vm;
        SubscribeToScrollToTopMessage();
        OverrideBackButtonBehaviour = false;
    }

    public override void ScrollToTopAction()
    {
        try
        {
            // Assumes the feed's ItemsSource is an ObservableCollection<StoryItem>. A null source
            // makes FirstOrDefault throw, and a source of another type makes the cast throw; both
            // end in the catch below. An empty feed gives null, and nothing scrolls.
            var first = ((ObservableCollection<StoryItem>)NewsListView.ItemsSource).FirstOrDefault();
            if (first != null)
            {
                NewsListView.ScrollTo(first, ScrollToPosition.End, animate: true);
            }
        }
        catch
        {
            // The exception is swallowed after one debug line, so a failed scroll never reaches
            // the caller and the page stays where it was.
            ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug("Failed to scroll Story feed to top");
        }
    }

    (int First, int Last) _visible = (-1, -1);

    // A CollectionView reports the visible range when it scrolls; each item that comes into view is
    // handed to the view model as an appearing item, which loads the next page near the end.
    private void OnNewsListScrolled(object sender, ItemsViewScrolledEventArgs e)
    {
        // This is the same cast as in the scroll-to-top action, but here there is no catch, so the
        // handler needs ItemsSource to be an ObservableCollection<StoryItem>. _visible keeps the
        // range from the previous event and starts at (-1, -1), so on the first event every
        // visible index counts as new.
        var items = (ObservableCollection<StoryItem>)NewsListView.ItemsSource;
        // Only indices outside the previously reported range are sent again, and the Count bound
        // stops the loop at the collection's end even if the event's range runs past it. Example:
        // with _visible at (0, 3), a new range of 2..5 sends 4 and 5. Scrolling back to 0..3 from
        // (2, 5) sends 0 and 1. Each call wraps the item and its index in ItemVisibilityEventArgs
        // for ListItemAppearingCommand.
        for (var i = e.FirstVisibleItemIndex; i <= e.LastVisibleItemIndex && i < items.Count; i++)
            if (i < _visible.First || i > _visible.Last)
                ((StoryViewModel)BindingContext).ListItemAppearingCommand.Execute(new ItemVisibilityEventArgs(items[i], i));
        // The new range is stored even when no index was sent, so the next event is compared
        // against what is on screen now, not against an older range.
        _visible = (e.FirstVisibleItemIndex, e.LastVisibleItemIndex);
    }

    protected override void OnAppearing()
    {
        // A CollectionView raises a selection change only when the selection differs, so clearing
        // SelectedItem lets the same card or tile be chosen again after the member comes back to
        // this page. Either list is cleared only if it exists.
        if (NewsListView != null)
        {
            NewsListView.SelectedItem = null;
        }

        if (ArticleFeed != null)
        {
            ArticleFeed.SelectedItem = null;
        }

        base.OnAppearing();
    }

    /// <summary>
    /// The feed's cards: each StoryTypeDataTemplateSelector template is built from the StoryView pieces merged
    /// below (the csproj names each piece); the article strip's tile too. Every card is a plain view, as a
    /// CollectionView's template gives.
    /// </summary>
    private void CreateStoryTemplates()
    {
        // Each property gets a DataTemplate. new DataTemplate(method) calls that method once for
        // every row the list realizes, and the Create...Template methods return ready
        // DataTemplates whose factories do the same. Some factories are shared:
        // CreatePlainStoryView serves listicle and welcome items. CreateResultView serves
        // true/false results (true, with the member's answer) and poll results (false).
        // CreateTileStripView serves both strips, each with its own item path, command and
        // padding.
        NewsListView.ItemTemplate = new StoryTypeDataTemplateSelector
        {
            SnakableTipOfTheWeekDataTemplate = CreateTipOfTheWeekTemplate(),
            UserPostWithoutImageDataTemplate = new DataTemplate(LoadStoryItemTemplate),
            UserPostDataTemplate = new DataTemplate(CreateUserPostView),
            CampaignPostDataTemplate = new DataTemplate(CreateCampaignView),
            CampaignPostWithoutImageDataTemplate = CreateCampaignItemTemplate(),
            VideoCampaignPostDataTemplate = CreateStoryVideoItemTemplate(),
            ArticalPostDataTemplate = new DataTemplate(CreateArticleView),
            StoryTypeListicleDataTemplate = new DataTemplate(CreatePlainStoryView),
            SnakablePollDataTemplate = new DataTemplate(CreatePollView),
            StoryTypeTrueFalseDataTemplate = new DataTemplate(CreateTrueFalseView),
            StageNotificationCardDataTemplate = new DataTemplate(CreateStageView),
            SnakableDidYouKnowTemplate = CreateDidYouKnowTemplate(),
            SnakableFunnyFactsDataTemplate = new DataTemplate(CreateFunFactView),
            SnakableTrueFalseVotedDataTemplate = new DataTemplate(() => CreateResultView(true)),
            SnakablePollResultTemplate = new DataTemplate(() => CreateResultView(false)),
            WelcomeDataTemplate = new DataTemplate(CreatePlainStoryView),
            MultipleArticlePostsDataTemplate = new DataTemplate(() => CreateTileStripView(nameof(StoryItem.ArticleList), nameof(StoryViewModel.ListItemSelectCommand), false)),
            OffersCarouselDataTemplate = new DataTemplate(() => CreateTileStripView(nameof(StoryItem.OfferList), nameof(StoryViewModel.CampaignTappedCommand), true)),
            ConvertPregnancyToChildTemplate = new DataTemplate(CreateMyChildIsBornView),
            AddPregnancyOrChildTemplate = CreateAddPregnancyOrChildTemplate()
        };
        // The article strip has its own selector with two templates, an article tile and the
        // library tile. ArticleTemplatesSelector decides which template each entry gets.
        ArticleFeed.ItemTemplate = new ArticleTemplatesSelector
        {
            ArticleNavigateTemplate = CreateArticleTemplate(),
            ArticleLibraryNavigateTemplate = CreateArticleLibraryTemplate()
        };
    }

    /// <summary>
    /// Looks in the page's own Resources first, then in Application.Current's, and returns null
    /// when neither holds the key. The value is read once, so a view built with it does not follow
    /// later changes to the dictionary. The views that use SetDynamicResource do follow such
    /// changes.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        // Application.Current can be null, for example before the app object exists; the
        // application lookup is then skipped and the method returns null.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }

    /// <summary>
    /// as yields null when the key is missing or names something other than a Style. Assigning that
    /// null leaves the element with no explicit style rather than throwing.
    /// </summary>
    private Style FindStyle(string key) => FindResource(key) as Style;

    /// <summary>
    /// The binding's source is the nearest visual ancestor whose BindingContext is a
    /// StoryViewModel. A view inside a card, whose own context is a StoryItem or an entry of one of
    /// its lists, can therefore still bind to a command on the page's view model. The source
    /// resolves only once the view sits inside the page's visual tree.
    /// </summary>
    private static Binding CreateStoryViewModelBinding(string path)
    {
        return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryViewModel)));
    }

    /// <summary>
    /// A card whose piece stands nowhere (listicle, welcome): its title, text and date.
    /// </summary>
    private View CreatePlainStoryView()
    {
        // Grid.Add(view, column, row) takes the column first, so each Add below puts its child in
        // column 0 of rows 0 to 3, in the order of the four Auto rows.
        var grid = new Grid { Style = FindStyle("StoryItemGrid16X0Style"), RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) } };
        var titleLabel = new Label { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, Style = FindStyle("LabelStyleBabyXxMedium") };
        titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
        grid.Add(titleLabel, 0, 0);
        var textLabel = new Label { HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, Style = FindStyle("LabelStyleNormalMedium") };
        textLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Text));
        grid.Add(textLabel, 0, 1);
        var publishedLabel = new Label { HorizontalOptions = LayoutOptions.Center, Style = FindStyle("LabelStyleNormalMicro") };
        publishedLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Published));
        grid.Add(publishedLabel, 0, 2);
        grid.Add(new BoxView { Style = FindStyle("StoryItemSeparatorLineTopStyle") }, 0, 3);
        return grid;
    }

    // ---- StoryView.TrueFalseCard: the true/false card

    private View CreateTrueFalseView()
    {
        // There are five rows (50, Auto, 80, 35, Auto) over two equal star columns. The two answer
        // buttons share row 2, one in each column, and every other child spans both columns.
        var root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(50)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(80)),
                new RowDefinition(new GridLength(35)),
                new RowDefinition(GridLength.Auto)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        // SetDynamicResource keeps the style tied to its key, so a later change to that resource
        // restyles the card. The true/false card, the article card and the library tile's button
        // use this form; the other cards copy the value once through FindResource.
        root.SetDynamicResource(VisualElement.StyleProperty, "StoryItemGrid16X0Style");

        var trueOrFalseLabel = new Label
        {
            Margin = new Thickness(25, 10, 25, 0),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = AppResources.True_Or_False,
            VerticalOptions = LayoutOptions.Center
        };
        // No row is set, so the heading stays in row 0. Spanning both columns centres it over the
        // whole card, not over the True column.
        Grid.SetColumnSpan(trueOrFalseLabel, 2);
        trueOrFalseLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleBabySmall");
        root.Children.Add(trueOrFalseLabel);

        var titleTextLabel = new Label
        {
            Margin = new Thickness(25, 0, 25, 0),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(titleTextLabel, 1);
        Grid.SetColumnSpan(titleTextLabel, 2);
        titleTextLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleBabyXxMedium");
        titleTextLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Text)));
        root.Children.Add(titleTextLabel);

        // The True button hugs the right edge of the left column, and the False button hugs the
        // left edge of the right one. With a margin of 4 on each inner side, the pair meets at the
        // card's centre with 8 units between them.
        var trueButton = new TmButton
        {
            Margin = new Thickness(0, 16, 4, 0),
            HorizontalOptions = LayoutOptions.End
        };
        Grid.SetRow(trueButton, 2);
        trueButton.SetDynamicResource(TmButton.ControlStyleProperty, "ButtonStyleSmallPrimary");
        // The command lives on the page's StoryViewModel, not on the item; the item itself is
        // passed as the parameter, so the command knows which story was answered.
        trueButton.SetBinding(TmButton.CommandProperty, CreateStoryViewModelBinding(nameof(StoryViewModel.TappedOnTrueCommand)));
        trueButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
        trueButton.IsValid = true;
        trueButton.TitleText = AppResources.True;
        root.Children.Add(trueButton);

        var falseButton = new TmButton
        {
            Margin = new Thickness(4, 16, 0, 0),
            HorizontalOptions = LayoutOptions.Start
        };
        Grid.SetRow(falseButton, 2);
        Grid.SetColumn(falseButton, 1);
        falseButton.SetDynamicResource(TmButton.ControlStyleProperty, "ButtonStyleSmallPrimary");
        falseButton.SetBinding(TmButton.CommandProperty, CreateStoryViewModelBinding(nameof(StoryViewModel.TappedOnFalseCommand)));
        falseButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
        falseButton.IsValid = true;
        falseButton.TitleText = AppResources.False;
        root.Children.Add(falseButton);

        var publishedLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center
        };
        Grid.SetRow(publishedLabel, 3);
        Grid.SetColumnSpan(publishedLabel, 2);
        publishedLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleNormalMicro");
        publishedLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Published)));
        root.Children.Add(publishedLabel);

        var lineTop = new BoxView();
        Grid.SetRow(lineTop, 4);
        Grid.SetColumnSpan(lineTop, 2);
        lineTop.SetDynamicResource(VisualElement.StyleProperty, "StoryItemSeparatorLineTopStyle");
        root.Children.Add(lineTop);

        return root;
    }

    // ---- StoryView.g.cs: the poll card

    private View CreatePollView()
    {
        // The title, options, vote button, date and separator fill rows 0 to 4, sized Auto, Auto,
        // 60, 35 and Auto. The title has no row set, so it stays in row 0.
        var grid = new Grid();

        grid.SetValue(VisualElement.StyleProperty, FindResource("StoryItemGrid16X0Style"));
        grid.ColumnDefinitions = new ColumnDefinitionCollection {
            new ColumnDefinition(GridLength.Star)
        };
        grid.RowDefinitions = new RowDefinitionCollection {
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Auto),
            new RowDefinition(new GridLength(60D)),
            new RowDefinition(new GridLength(35D)),
            new RowDefinition(GridLength.Auto)
        };

        var titleLabel = new Label { StyleId = "TitleLabel" };
        titleLabel.HorizontalOptions = LayoutOptions.Center;
        titleLabel.HorizontalTextAlignment = TextAlignment.Center;
        titleLabel.LineBreakMode = LineBreakMode.WordWrap;
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Text)));
        titleLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleBabyXxMedium"));
        titleLabel.VerticalOptions = LayoutOptions.Center;
        grid.Children.Add(titleLabel);

        var optionsLayout = new VerticalStackLayout {
            Margin = new Thickness(0D, 16D, 0D, 0D),
            Spacing = 16D
        };
        Grid.SetRow(optionsLayout, 1);
        // The StoryItem's Options list feeds a BindableLayout. The layout builds one view per
        // option with CreateOptionView and makes that option the view's binding context. An empty
        // or null list shows no options, and every option view is built at once.
        optionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(StoryItem.Options)));
        BindableLayout.SetItemTemplate(optionsLayout, new DataTemplate(CreateOptionView));
        grid.Children.Add(optionsLayout);

        var voteButton = new TmButton();
        Grid.SetRow(voteButton, 2);
        voteButton.Margin = new Thickness(0D, 16D, 0D, 0D);
        voteButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimary"));
        // The vote button passes the whole poll item to VoteTappedCommand, not a single option.
        voteButton.SetBinding(TmButton.CommandProperty, CreateStoryViewModelBinding(nameof(StoryViewModel.VoteTappedCommand)));
        voteButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
        voteButton.HorizontalOptions = LayoutOptions.Center;
        voteButton.SetValue(TmButton.IsValidProperty, true);
        voteButton.SetValue(TmButton.TitleTextProperty, AppResources.Vote);
        grid.Children.Add(voteButton);

        var publishedLabel = new Label();
        Grid.SetRow(publishedLabel, 3);
        publishedLabel.HorizontalOptions = LayoutOptions.Center;
        publishedLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleNormalMicro"));
        publishedLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Published)));
        grid.Children.Add(publishedLabel);

        var separator = new BoxView();
        Grid.SetRow(separator, 4);
        separator.SetValue(VisualElement.StyleProperty, FindResource("StoryItemSeparatorLineTopStyle"));
        grid.Children.Add(separator);

        return grid;
    }

    /// <summary>
    /// A poll option (its piece stands nowhere): a tap selects it through the story's
    /// PollItemTappedCommand, which takes the tapped label; the selected option shows a check.
    /// </summary>
    private View CreateOptionView()
    {
        var optionLabel = new Label { Style = FindStyle("LabelStyleNormalMedium") };
        optionLabel.SetBinding(Label.TextProperty, nameof(Option.Text));
        var tap = new TapGestureRecognizer { CommandParameter = optionLabel };
        // This command lives on the StoryItem, not on the view model. The ancestor search stops at
        // the first ancestor whose BindingContext is a StoryItem, which is the poll card holding
        // this option.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(StoryItem.PollItemTappedCommand),
            source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(StoryItem))));
        optionLabel.GestureRecognizers.Add(tap);
        // InputTransparent keeps taps off the checkbox. It only mirrors the option's IsSelected,
        // and a selection can come only through the label's tap.
        var check = new CheckBox { InputTransparent = true };
        check.SetBinding(CheckBox.IsCheckedProperty, nameof(Option.IsSelected));
        return new HorizontalStackLayout { Children = { check, optionLabel } };
    }

    // ---- StoryView.ResultsCard: the result card (a true/false card also says the member's answer)

    private View CreateResultView(bool trueFalse)
    {
        // The rows are Auto for the question, Auto for the answered options, 35 for the date and
        // Auto for the separator, all in a single star column.
        var grid = new Grid
        {
            Style = FindStyle("StoryItemGrid16X0Style"),
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = new GridLength(35) },
                new RowDefinition { Height = GridLength.Auto }
            },
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star }
            }
        };

        var textLabel = new Label
        {
            Margin = 0,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Style = FindStyle("LabelStyleBabyXxMedium")
        };
        textLabel.SetBinding(Label.TextProperty, new Binding("Text"));
        grid.Add(textLabel, 0, 0);

        var optionsLayout = new VerticalStackLayout
        {
            Margin = new Thickness(0, 16, 0, 16),
            Spacing = 10
        };
        // OneTime reads AnsweredOptions once each time the card gets a binding context. If another
        // list is assigned to that property later, the rows are not rebuilt.
        optionsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("AnsweredOptions", BindingMode.OneTime));
        BindableLayout.SetItemTemplate(optionsLayout, new DataTemplate(() =>
        {
            // Each answered option becomes a small grid with its text in column 0 and its
            // percentage text in column 1. Grid.Add here also takes the column before the row.
            var headerLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleBabyLarge"),
                Margin = new Thickness(15, 5, 0, 0)
            };
            headerLabel.SetBinding(Label.TextProperty, new Binding(nameof(Option.Text)));

            var answerLabel = new Label { VerticalTextAlignment = TextAlignment.Center, Style = FindStyle("LabelStyleBoldSmall") };
            answerLabel.SetBinding(Label.TextProperty, new Binding(nameof(Option.ResultPercentageText)));

            var optionGrid = new Grid
            {
                Style = FindStyle("StoryItemGridStyleTrue")
            };
            optionGrid.Add(headerLabel, 0, 0);
            optionGrid.Add(answerLabel, 1, 0);
            return optionGrid;
        }));
        grid.Add(optionsLayout, 0, 1);
        // Only the true/false result card shows the member's own answer. That label shares row 1
        // with the options list, and VerticalOptions End pushes it to the bottom of that row.
        if (trueFalse)
        {
            var yourAnswerLabel = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.End, Style = FindStyle("LabelStyleBoldSmall") };
            // The dotted path reads YourAnswerString from the item's Statistics object, once per
            // binding context.
            yourAnswerLabel.SetBinding(Label.TextProperty, new Binding("Statistics.YourAnswerString", BindingMode.OneTime));
            grid.Add(yourAnswerLabel, 0, 1);
        }

        var publishedLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 5),
            HorizontalOptions = LayoutOptions.Center,
            Style = FindStyle("LabelStyleNormalMicro")
        };
        publishedLabel.SetBinding(Label.TextProperty, new Binding("Published", BindingMode.OneTime));
        grid.Add(publishedLabel, 0, 2);

        var separator = new BoxView
        {
            Style = FindStyle("StoryItemSeparatorLineTopStyle")
        };
        grid.Add(separator, 0, 3);

        return grid;
    }

    // ---- StoryView.StageCard: the stage card, its child row from StoryView.ChildImageTemplate

    /// <summary>
    /// Builds one story item: a six-row grid holding, in order, the child row, title, text, Read
    /// more button, publish date and separator.
    /// </summary>
    private View CreateStageView()
    {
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

        // The child row comes from the item's ChildList, read once. CreateChildImageTemplate draws
        // each entry as a round picture, and the pictures sit side by side, centred.
        var childStack = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center
        };
        childStack.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("ChildList", BindingMode.OneTime));
        BindableLayout.SetItemTemplate(childStack, CreateChildImageTemplate());
        grid.Children.Add(childStack);

        var titleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(titleLabel, 1);
        titleLabel.SetValue(VisualElement.StyleProperty, FindResource("LabelStyleBabyXxMedium"));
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
        // This command is named as a string rather than through nameof, so renaming the view model
        // property has to be matched here by hand. The stage item itself goes in as the parameter.
        readMoreButton.SetBinding(TmButton.CommandProperty, CreateStoryViewModelBinding("GoToStageCommand"));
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

        return grid;
    }

    /// <summary>
    /// Static, because the template uses no page resources. The ellipse clip is centred at (25, 25)
    /// with both radii 25, half of the 50 by 50 size request, so the picture is cut to the largest
    /// circle that fits.
    /// </summary>
    private static DataTemplate CreateChildImageTemplate()
    {
        return new DataTemplate(() =>
        {
            var childImage = new Image
            {
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50,
                Clip = new EllipseGeometry
                {
                    Center = new Point(25, 25),
                    RadiusX = 25,
                    RadiusY = 25
                }
            };
            // Each child entry supplies its own margin through ChildImageMargin, so the data
            // decides the spacing of each round picture. The image source is read once.
            childImage.SetBinding(View.MarginProperty, nameof(Child.ChildImageMargin));
            childImage.SetBinding(Image.SourceProperty, nameof(Child.Image), BindingMode.OneTime);
            return childImage;
        });
    }

    // ---- StoryView.ChildIsBornCard: the "my child is born" card

    private View CreateMyChildIsBornView()
    {
        // Unlike most cards, this grid sets the page background colour directly and takes no grid
        // style. Its six Auto rows hold the icon, title, description, button, hide link and
        // separator.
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
            },
            BackgroundColor = AppColors.PageBackgroundColor
        };

        // The ellipse and the icon label both sit in row 0 with the same side margins. The label
        // is added later, so it is drawn above the ellipse, which forms a 50 by 50 disc behind the
        // glyph.
        var iconBackground = new Ellipse
        {
            Margin = new Thickness(10, 0),
            Fill = new SolidColorBrush(Color.FromArgb("#F1EEF4")),
            HeightRequest = 50,
            HorizontalOptions = LayoutOptions.Center,
            StrokeThickness = 0,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 50
        };
        Grid.SetRow(iconBackground, 0);
        grid.Children.Add(iconBackground);

        var iconLabel = new Label
        {
            Margin = new Thickness(10, 0),
            HorizontalOptions = LayoutOptions.Center,
            Style = FindStyle("LabelStyleIconFontLarge"),
            Text = "\uEA41",
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(iconLabel, 0);
        grid.Children.Add(iconLabel);

        var titleLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            Style = FindStyle("LabelStyleBabyXxMedium"),
            Text = AppResources.It_Is_Approaching,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(titleLabel, 1);
        grid.Children.Add(titleLabel);

        var descriptionLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            Style = FindStyle("LabelStyleNormalMedium"),
            Text = AppResources.You_Know_That_You_Can_Change_Your_Pregnancy_To_A_Child_When_And_More,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(descriptionLabel, 2);
        grid.Children.Add(descriptionLabel);

        var changeButton = new TmButton
        {
            Margin = new Thickness(0, 16, 0, 0),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(changeButton, 3);
        changeButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimary"));
        // Neither this button nor the hide link below passes a parameter; both commands on the
        // view model run without one. As with the stage card, the command names are strings.
        changeButton.SetBinding(TmButton.CommandProperty, CreateStoryViewModelBinding("MyChildIsBornCommand"));
        changeButton.SetValue(TmButton.TitleTextProperty, AppResources.Change_Pregnancy_Settings);
        grid.Children.Add(changeButton);

        var hideLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            Style = FindStyle("LabelStyleBoldSmall"),
            TextColor = AppColors.Primary500Color,
            Text = AppResources.Do_Not_Show_Again,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(hideLabel, 4);
        var hideTap = new TapGestureRecognizer();
        // A Label has no command of its own, so the hide text reacts to taps through a gesture
        // recognizer bound to HideMyChildIsBornCommand.
        hideTap.SetBinding(TapGestureRecognizer.CommandProperty, CreateStoryViewModelBinding("HideMyChildIsBornCommand"));
        hideLabel.GestureRecognizers.Add(hideTap);
        grid.Children.Add(hideLabel);

        var separator = new BoxView
        {
            Style = FindStyle("StoryItemSeparatorLineTopStyle")
        };
        Grid.SetRow(separator, 5);
        grid.Children.Add(separator);

        return grid;
    }

    // ---- SettingsView.xaml.cs: the "add a pregnancy or child" card

    private DataTemplate CreateAddPregnancyOrChildTemplate()
    {
        // Each call of the factory builds a card and an outer grid. The card is a border, 210
        // high, holding a four-row grid. The outer two-row grid puts that card above a separator.
        return new DataTemplate(() =>
        {
            Label infoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleBoldMediumPrimary500"),
                Margin = new Thickness(30, 0, 30, 20),
                Text = AppResources.Add_Pregnancy_Or_Child_And_Get_Personalized_Content_In_The_GarriTix
            };
            Grid.SetRow(infoLabel, 1);

            TmButton addButton = new TmButton
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            addButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleLargePrimary"));
            // AddPregnancyOrChildCommand runs on the page's view model without a parameter, so the
            // button does not depend on which item shows it.
            addButton.SetBinding(TmButton.CommandProperty, CreateStoryViewModelBinding(nameof(StoryViewModel.AddPregnancyOrChildCommand)));
            addButton.SetValue(TmButton.TitleTextProperty, AppResources.Add_Pregnancy_Or_Child);
            Grid.SetRow(addButton, 2);

            // The Star rows 0 and 3 take equal shares of the space left in the 210-high border.
            // That centres the Auto rows 1 and 2, the text and then the button, vertically inside
            // the card.
            Grid contentGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)
                }
            };
            contentGrid.Children.Add(infoLabel);
            contentGrid.Children.Add(addButton);

            Border cardBorder = new Border
            {
                HeightRequest = 210,
                Style = FindStyle("Primary200RoundCornerBorderStyle"),
                Content = contentGrid
            };

            BoxView separatorLine = new BoxView
            {
                Style = FindStyle("StoryItemSeparatorLineTopStyle")
            };
            Grid.SetRow(separatorLine, 1);

            Grid itemGrid = new Grid
            {
                Style = FindStyle("StoryItemGrid16X0Style"),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };
            // The border stays in row 0 by default; the separator was placed in row 1 earlier.
            itemGrid.Children.Add(cardBorder);
            itemGrid.Children.Add(separatorLine);

            return itemGrid;
        });
    }

    // ---- StoryView.ImageCampaignCard: a campaign or offer with a picture

    private View CreateCampaignView()
    {
        // All views are created first and configured afterwards. The grid has six Auto rows, with
        // the image, title, button, date and separator in rows 0, 1, 3, 4 and 5, so the empty row
        // 2 takes no height.
        var image = new Image();
        var border = new Border();
        var titleLabel = new Label();
        var campaignButton = new TmButton { StyleId = "CampaignButton" };
        var publishedLabel = new Label();
        var separator = new BoxView();
        var grid = new Grid();

        grid.Style = FindStyle("StoryItemGrid16X0Style");
        grid.RowDefinitions = new RowDefinitionCollection(
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Auto),
            new RowDefinition(GridLength.Auto));

        border.Style = FindStyle("StandardBorderJustRundCornerStyle");
        image.Aspect = Aspect.AspectFit;
        // AspectFit keeps the whole campaign picture visible inside the rounded border instead of
        // cropping it.
        image.SetBinding(Image.SourceProperty, new Binding("ImageUrl"));
        // Both size bindings pass the whole item to one converter, and the parameter
        // string picks the dimension.
        image.SetBinding(VisualElement.WidthRequestProperty, new Binding(".",
            converter: (IValueConverter)FindResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Width_Margin_16"));
        // The cast throws when the key names something that is not an IValueConverter; a missing
        // key gives a null converter. The height parameter differs from the video and article
        // cards, while all of them share the width parameter.
        image.SetBinding(VisualElement.HeightRequestProperty, new Binding(".",
            converter: (IValueConverter)FindResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Height_LandscapeXXXX_Margin_16"));
        border.Content = image;
        grid.Children.Add(border);

        Grid.SetRow(titleLabel, 1);
        titleLabel.HorizontalOptions = LayoutOptions.Center;
        titleLabel.HorizontalTextAlignment = TextAlignment.Center;
        titleLabel.Style = FindStyle("LabelStyleBabyXxMedium");
        titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
        titleLabel.VerticalOptions = LayoutOptions.Center;
        grid.Children.Add(titleLabel);

        Grid.SetRow(campaignButton, 3);
        campaignButton.Margin = new Thickness(0, 16, 0, 0);
        campaignButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimary"));
        // The parameter "." passes the tapped story item to the page's CampaignTappedCommand.
        campaignButton.SetBinding(TmButton.CommandProperty, CreateStoryViewModelBinding("CampaignTappedCommand"));
        campaignButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
        campaignButton.HorizontalOptions = LayoutOptions.CenterAndExpand;
        campaignButton.SetValue(TmButton.IsValidProperty, true);
        campaignButton.ScaleX = 1d;
        // The button's caption comes from the item's CampaignButtonText, so each campaign sets its
        // own label while all of them run the same command.
        campaignButton.SetBinding(TmButton.TitleTextProperty, new Binding("CampaignButtonText"));
        campaignButton.VerticalOptions = LayoutOptions.CenterAndExpand;
        grid.Children.Add(campaignButton);

        Grid.SetRow(publishedLabel, 4);
        publishedLabel.HorizontalOptions = LayoutOptions.Center;
        publishedLabel.Style = FindStyle("LabelStyleNormalMicro");
        publishedLabel.SetBinding(Label.TextProperty, new Binding("Published"));
        grid.Children.Add(publishedLabel);

        Grid.SetRow(separator, 5);
        separator.Style = FindStyle("StoryItemSeparatorLineTopStyle");
        grid.Children.Add(separator);

        return grid;
    }

    // ---- StoryView.TextCampaignCard: a campaign or offer without a picture

    private DataTemplate CreateCampaignItemTemplate()
    {
        return new DataTemplate(() =>
        {
            // Single star column with rows Star for the title, Auto for the text, 80 for the
            // button, 35 for the date and Auto for the line. The text-only campaign shows no
            // picture.
            var grid = new Grid
            {
                Style = FindStyle("StoryItemGrid16X0Style"),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(80)),
                    new RowDefinition(new GridLength(35)),
                    new RowDefinition(GridLength.Auto)),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Star))
            };

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleBabyXxMedium"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(titleLabel, 0);
            titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
            grid.Children.Add(titleLabel);

            var campaignTextLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleNormalMedium"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(campaignTextLabel, 1);
            campaignTextLabel.SetBinding(Label.TextProperty, nameof(StoryItem.CampaignText));
            grid.Children.Add(campaignTextLabel);

            var campaignButton = new TmButton
            {
                StyleId = "CampaignButton",
                Margin = new Thickness(0, 16, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                ScaleX = 1,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(campaignButton, 2);
            campaignButton.SetValue(TmButton.ControlStyleProperty, FindResource("ButtonStyleSmallPrimary"));
            // This uses the same command and parameter as the picture campaign card, so both kinds
            // of campaign reach CampaignTappedCommand with their own item.
            campaignButton.SetBinding(TmButton.CommandProperty, CreateStoryViewModelBinding(nameof(StoryViewModel.CampaignTappedCommand)));
            campaignButton.SetBinding(TmButton.CommandParameterProperty, new Binding("."));
            campaignButton.SetValue(TmButton.IsValidProperty, true);
            campaignButton.SetBinding(TmButton.TitleTextProperty, nameof(StoryItem.CampaignButtonText));
            grid.Children.Add(campaignButton);

            var publishedLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Style = FindStyle("LabelStyleNormalMicro")
            };
            Grid.SetRow(publishedLabel, 3);
            publishedLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Published));
            grid.Children.Add(publishedLabel);

            var separator = new BoxView
            {
                Style = FindStyle("StoryItemSeparatorLineTopStyle")
            };
            Grid.SetRow(separator, 5);
            grid.Children.Add(separator);

            return grid;
        });
    }

    // ---- StoryView.VideoCampaignCard: the video campaign

    private DataTemplate CreateStoryVideoItemTemplate()
    {
        return new DataTemplate(() =>
        {
            // Four Auto rows hold the picture with the play icon over it, the title, the text and
            // the separator. The video card has no date row.
            var grid = new Grid
            {
                Style = FindStyle("StoryItemGrid16X0Style"),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto))
            };

            var storyImage = new Image
            {
                StyleId = "StoryImageSource",
                Aspect = Aspect.AspectFit
            };
            // as gives null instead of throwing when the resource is missing or of another type.
            // The item itself goes to the converter, and the parameter picks the landscape height
            // used for video pictures.
            storyImage.SetBinding(VisualElement.HeightRequestProperty, new Binding(
                ".",
                converter: FindResource("TmImageHeightFromDisplayWidthConverter") as IValueConverter,
                converterParameter: "Height_LandscapeX_Margin_16"));
            storyImage.SetBinding(VisualElement.WidthRequestProperty, new Binding(
                ".",
                converter: FindResource("TmImageHeightFromDisplayWidthConverter") as IValueConverter,
                converterParameter: "Width_Margin_16"));
            grid.Children.Add(storyImage);

            // The play icon is added after the picture in the same row 0, so it is drawn over it
            // and centred. It is the only element of this card with a tap recognizer.
            var playIcon = new Image
            {
                StyleId = "PlayIcon",
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("play_icon.png"),
                VerticalOptions = LayoutOptions.Center
            };
            // The story itself goes in as the command parameter.
            var playTap = new TapGestureRecognizer();
            playTap.SetBinding(TapGestureRecognizer.CommandProperty, CreateStoryViewModelBinding("PlayCommand"));
            playTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            playIcon.GestureRecognizers.Add(playTap);
            grid.Children.Add(playIcon);

            var titleLabel = new Label
            {
                Margin = new Thickness(16, 8, 16, 0),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleBabyXxMedium"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(titleLabel, 1);
            Grid.SetColumn(titleLabel, 0);
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            grid.Children.Add(titleLabel);

            var textLabel = new Label
            {
                Margin = new Thickness(16, 8, 16, 16),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleNormalMedium"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(textLabel, 2);
            textLabel.SetBinding(Label.TextProperty, new Binding("Text"));
            grid.Children.Add(textLabel);

            var separator = new BoxView
            {
                Style = FindStyle("StoryItemSeparatorLineTopStyle")
            };
            Grid.SetRow(separator, 3);
            grid.Children.Add(separator);

            return grid;
        });
    }

    // ---- StoryView.ArticleCard: an article post

    private View CreateArticleView()
    {
        // Seven rows hold the image (fixed at 200), category, title, text of at most two lines,
        // the Read more button, the date and the separator.
        var grid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(new GridLength(200d)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto))
        };
        grid.SetDynamicResource(VisualElement.StyleProperty, "StoryItemGrid16X0Style");

        // The converter is looked up once and shared by both size bindings of the image. The
        // height parameter ends in Margin_0 while the width ends in Margin_16, and the converter
        // decides what those produce.
        var imageSizeConverter = (IValueConverter)FindResource("TmImageHeightFromDisplayWidthConverter");

        var image = new Image
        {
            Aspect = Aspect.AspectFill
        };
        image.SetBinding(Image.SourceProperty, nameof(StoryItem.ImageUrl));
        // The converter receives the whole item (path ".") and its parameter string
        // selects the measurement.
        image.SetBinding(VisualElement.WidthRequestProperty, new Binding(".", converter: imageSizeConverter, converterParameter: "Width_Margin_16"));
        image.SetBinding(VisualElement.HeightRequestProperty, new Binding(".", converter: imageSizeConverter, converterParameter: "Height_LandscapeX_Margin_0"));

        var imageBorder = new Border
        {
            Content = image
        };
        imageBorder.SetDynamicResource(VisualElement.StyleProperty, "StandardBorderJustRundCornerStyle");
        grid.Children.Add(imageBorder);

        // TextTransform shows the category in upper case without changing the bound value, and
        // TailTruncation cuts a long category with an ellipsis at its end.
        var categoryLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            TextTransform = TextTransform.Uppercase,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(categoryLabel, 1);
        categoryLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleBoldMicro");
        categoryLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Category));
        grid.Children.Add(categoryLabel);

        var titleLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetRow(titleLabel, 2);
        titleLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleBabyXxMedium");
        titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
        grid.Children.Add(titleLabel);

        var textLabel = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 2,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetRow(textLabel, 3);
        textLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelNormalBaseStyle");
        textLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Text));
        grid.Children.Add(textLabel);

        // The Read more button has no command and is InputTransparent, so a tap on it reaches the
        // card beneath. The button only shows the caption.
        var readMoreButton = new TmButton
        {
            Margin = new Thickness(0d, 16d, 0d, 0d),
            HorizontalOptions = LayoutOptions.Center,
            InputTransparent = true,
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(readMoreButton, 4);
        readMoreButton.SetDynamicResource(TmButton.ControlStyleProperty, "ButtonStyleSmallPrimary");
        readMoreButton.SetValue(TmButton.TitleTextProperty, AppResources.Read_More);
        grid.Children.Add(readMoreButton);

        var publishedLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center
        };
        Grid.SetRow(publishedLabel, 5);
        publishedLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelStyleNormalMicro");
        publishedLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Published));
        grid.Children.Add(publishedLabel);

        var separator = new BoxView();
        Grid.SetRow(separator, 6);
        separator.SetDynamicResource(VisualElement.StyleProperty, "StoryItemSeparatorLineTopStyle");
        grid.Children.Add(separator);

        return grid;
    }

    // ---- StoryView.ArticleStrip: an article list; StoryView.OfferStrip: the offers carousel

    /// <summary>
    /// Row 0 scrolls the story's tiles (ArticleList or OfferList) horizontally; row 1 holds the
    /// separator below it. The offers carousel (StoryView.OfferStrip) runs edge to edge.
    /// </summary>
    private View CreateTileStripView(string itemsPath, string command, bool edgeToEdge)
    {
        var grid = new Grid
        {
            Style = FindStyle("StoryItemGrid16X0Style"),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };
        // Padding set after the style is a local value and wins over any padding the grid style
        // gives. The offers carousel therefore runs edge to edge, while the article strip keeps
        // the style's padding.
        if (edgeToEdge)
            grid.Padding = new Thickness(0);

        var tiles = new HorizontalStackLayout();
        // itemsPath is a property name on the row's StoryItem, for example ArticleList for the
        // article strip or OfferList for the offers carousel. CreateTileView builds one tile per
        // entry, and every tile gets the same command name.
        tiles.SetBinding(BindableLayout.ItemsSourceProperty, itemsPath);
        BindableLayout.SetItemTemplate(tiles, new DataTemplate(() => CreateTileView(command)));

        // A horizontal ScrollView around a HorizontalStackLayout lets the tiles run past the
        // screen width. Every tile is built at once, since a BindableLayout does not virtualize.
        var scrollView = new ScrollView
        {
            Margin = new Thickness(0, 16, 0, 0),
            Style = FindStyle("ScrollViewBaseStyle"),
            Orientation = ScrollOrientation.Horizontal,
            Content = tiles
        };
        grid.Children.Add(scrollView);

        var separator = new BoxView
        {
            Style = FindStyle("StoryItemSeparatorLineTopStyle")
        };
        Grid.SetRow(separator, 1);
        grid.Children.Add(separator);

        return grid;
    }

    /// <summary>
    /// A tile of an article list or of the offers carousel (their pieces stand nowhere): its
    /// picture and title; a tap hands the tile's story item to the page's command.
    /// </summary>
    private View CreateTileView(string command)
    {
        // Each tile is 189 wide with a 16 gap to the next. The picture is 126 high, which is two
        // thirds of 189 and so gives a 3:2 landscape box.
        var tile = new VerticalStackLayout { Margin = new Thickness(0, 0, 16, 0), WidthRequest = 189 };
        // The picture and the title are InputTransparent, so taps on them fall through to the
        // tile's own recognizer and run the command.
        var image = new Image { Aspect = Aspect.AspectFill, HeightRequest = 126, InputTransparent = true };
        image.SetBinding(Image.SourceProperty, nameof(StoryItem.ImageUrl));
        var titleLabel = new Label { Style = FindStyle("LabelStyleBoldMedium"), MaxLines = 2, InputTransparent = true };
        titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
        tile.Children.Add(image);
        tile.Children.Add(titleLabel);
        var tap = new TapGestureRecognizer();
        // command is a view model property name. It resolves through the StoryViewModel ancestor
        // even though the tile sits inside a card whose context is a StoryItem. The parameter is
        // the tile's own list entry, not the card's item.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, CreateStoryViewModelBinding(command));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        tile.GestureRecognizers.Add(tap);
        return tile;
    }

    // ---- StoryView.MediaPostCard: a member's post with pictures (StoryView.xaml.sg); StoryView.TextPostCard: without

    /// <summary>
    /// Builds one story row as a seven-row grid: header, text, tags, separator, media strip,
    /// likes, bottom line. Every binding here is a path on StoryItem.
    /// </summary>
    private View CreateUserPostView()
    {
        // Padding 0 overrides the grid style so the media strip can reach both edges, while the
        // header, text, tags, separator and likes each carry their own side margins of 16. Row 4
        // is fixed at 400, matching the media scroll and the image heights.
        var grid = new Grid
        {
            Style = FindStyle("StoryItemGrid16X0Style"),
            Padding = new Thickness(0),
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(400)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        // The header, text and likes views get no bindings here. They read the row's StoryItem
        // through the binding context they inherit from the grid.
        var header = new UserPostHeaderView
        {
            Margin = new Thickness(16, 0, 16, 16)
        };
        Grid.SetRow(header, 0);
        grid.Children.Add(header);

        var text = new UserPostTextView
        {
            Margin = new Thickness(16, 0, 16, 16)
        };
        Grid.SetRow(text, 1);
        // HasText and HasTags hide their rows when false. A hidden child is not measured, so its
        // Auto row collapses to no height.
        text.SetBinding(VisualElement.IsVisibleProperty, nameof(StoryItem.HasText));
        grid.Children.Add(text);

        var tagsGrid = new Grid
        {
            Margin = new Thickness(16, 0, 16, 16),
            ColumnSpacing = 8,
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(tagsGrid, 2);
        tagsGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(StoryItem.HasTags));

        var tagsIcon = new Label
        {
            Margin = new Thickness(0),
            Style = FindStyle("LabelStyleIconFontMedium"),
            TextColor = AppColors.Primary500Color,
            LineHeight = 1,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.Center,
            Text = "\uEA4C"
        };
        tagsGrid.Children.Add(tagsIcon);

        var tagsLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 0),
            VerticalOptions = LayoutOptions.Center,
            LineHeight = 1,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            FormattedText = CreateTagsText()
        };
        Grid.SetColumn(tagsLabel, 1);
        tagsGrid.Children.Add(tagsLabel);
        grid.Children.Add(tagsGrid);

        var separator = new BoxView
        {
            HeightRequest = 1,
            Margin = new Thickness(16, 0, 16, 16)
        };
        Grid.SetRow(separator, 3);
        grid.Children.Add(separator);

        var mediaLayout = new HorizontalStackLayout();
        // The item's MediaList supplies the pictures, one view per entry. An empty list leaves the
        // 400-high row blank.
        mediaLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(StoryItem.MediaList));
        // Each media item's view is built by CreateMediaImage, with one instance per entry
        // in MediaList.
        BindableLayout.SetItemTemplate(mediaLayout, new DataTemplate(CreateMediaImage));

        var mediaScroll = new ScrollView
        {
            HeightRequest = 400,
            Margin = new Thickness(0, 16, 0, 0),
            Style = FindStyle("ScrollViewBaseStyle"),
            Orientation = ScrollOrientation.Horizontal,
            Content = mediaLayout
        };
        Grid.SetRow(mediaScroll, 4);
        grid.Children.Add(mediaScroll);

        var likes = new UserPostLikeView
        {
            Margin = new Thickness(16, 16, 16, 0)
        };
        Grid.SetRow(likes, 5);
        grid.Children.Add(likes);

        var bottomLine = new BoxView
        {
            Style = FindStyle("StoryItemSeparatorLineTopStyle")
        };
        Grid.SetRow(bottomLine, 6);
        grid.Children.Add(bottomLine);

        return grid;
    }

    // The post's With and TagsText spans, on one line.
    private FormattedString CreateTagsText()
    {
        // Each call builds new spans, so every card that shows tags gets its own FormattedString.
        // The spans' bindings read the StoryItem through the label they belong to.
        var withSpan = new Span { Style = FindStyle("SpanStyleNormalSmall") };
        withSpan.SetBinding(Span.TextProperty, nameof(StoryItem.With));
        var tagsSpan = new Span { Style = FindStyle("SpanStyleNormalSmall") };
        tagsSpan.SetBinding(Span.TextProperty, nameof(StoryItem.TagsText));
        return new FormattedString { Spans = { withSpan, tagsSpan } };
    }

    private View CreateMediaImage()
    {
        var tapGestureRecognizer = new TapGestureRecognizer();
        var image = new Image
        {
            StyleId = "PostImage",
            Aspect = Aspect.AspectFit,
            Margin = new Thickness(16, 0),
            HeightRequest = 400
        };

        // The width comes from the converter applied to the media entry itself; SelfPath is the
        // same as the path ".". The height is fixed at 400 to match the strip, and AspectFit fits
        // the picture inside that box.
        image.SetBinding(VisualElement.WidthRequestProperty, new Binding(
            Binding.SelfPath,
            converter: FindResource("TmImageHeightFromDisplayWidthConverter") as IValueConverter,
            converterParameter: "Width_Margin_16"));
        // nameof(MediaList.ImageUrl) only yields the string ImageUrl. The binding is resolved on
        // whatever entry the layout hands this view.
        image.SetBinding(Image.SourceProperty, new Binding(nameof(MediaList.ImageUrl)));

        // The image's own binding context is the media item, so the command is looked up on
        // the nearest ancestor whose binding context is a StoryViewModel. Passing the bound item
        // itself lets the command know which picture was tapped.
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, CreateStoryViewModelBinding(nameof(StoryViewModel.ViewItemsDetailsCommand)));
        tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(Binding.SelfPath));

        image.GestureRecognizers.Add(tapGestureRecognizer);
        return image;
    }

    // Builds the cell shown for a member's post without pictures
    private View LoadStoryItemTemplate()
    {
        // Fixed rows of 76, 55 and 50 hold the header, text and likes. Row 3 holds the tags, row 4
        // is a fixed gap of 16 with nothing in it, and row 5 holds the separator. Unlike the
        // picture post, the text's visibility is not bound, so its row keeps 55 whether or not the
        // post has text.
        var itemGrid = new Grid
        {
            Style = FindStyle("StoryItemGrid16X0Style"),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(76)),
                new RowDefinition(new GridLength(55)),
                new RowDefinition(new GridLength(50)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(16)),
                new RowDefinition(GridLength.Auto)
            }
        };

        var headerView = new UserPostHeaderView();
        Grid.SetRow(headerView, 0);
        itemGrid.Children.Add(headerView);

        var textView = new UserPostTextView();
        Grid.SetRow(textView, 1);
        itemGrid.Children.Add(textView);

        var likeView = new UserPostLikeView();
        Grid.SetRow(likeView, 2);
        itemGrid.Children.Add(likeView);

        // The icon sits in a fixed column of 42 and the tag text fills the rest. The text's
        // negative left margin of 3 pulls it toward the icon. The whole row shows only when
        // HasTags is true.
        var tagsGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(50))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(42)),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(tagsGrid, 3);
        tagsGrid.SetBinding(VisualElement.IsVisibleProperty, nameof(StoryItem.HasTags));

        var tagIconLabel = new Label
        {
            Margin = new Thickness(10, 0, 0, 0),
            TextColor = AppColors.Primary500Color,
            Style = FindStyle("LabelStyleIconFontSmall"),
            Text = "\uEA4C"
        };
        tagsGrid.Children.Add(tagIconLabel);

        var tagsTextLabel = new Label
        {
            Margin = new Thickness(-3, 0, 0, 0),
            VerticalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            FormattedText = CreateTagsText()
        };
        Grid.SetColumn(tagsTextLabel, 1);
        tagsGrid.Children.Add(tagsTextLabel);

        itemGrid.Children.Add(tagsGrid);

        var separatorLine = new BoxView
        {
            Style = FindStyle("StoryItemSeparatorLineTopStyle")
        };
        Grid.SetRow(separatorLine, 5);
        itemGrid.Children.Add(separatorLine);

        return itemGrid;
    }

    // ---- StoryView.WeeklyTipCard: the tip of the week; StoryView.FunFactCard: a fun fact; StoryView.DidYouKnow: did you know (with likes)

    private DataTemplate CreateTipOfTheWeekTemplate() => new DataTemplate(() =>
    {
        var grid = new Grid
        {
            Style = FindStyle("StoryItemGrid16X0Style"),
            ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star))
        };

        // The first row's height uses the same converter and parameter as the image's height, so
        // the row takes the height the converter computes for each item's picture.
        var mediaRow = new RowDefinition();
        mediaRow.SetBinding(RowDefinition.HeightProperty, new Binding(".",
            converter: (IValueConverter)FindResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Height_Landscape3To2CropRatio_Margin_16"));
        grid.RowDefinitions.Add(mediaRow);
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        grid.RowDefinitions.Add(new RowDefinition(new GridLength(35)));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

        var image = new Image { Aspect = Aspect.AspectFill };
        // ImageUrl, Text and Published are read once per binding context (OneTime), while Title
        // uses the default mode and follows later changes to the item.
        image.SetBinding(Image.SourceProperty, new Binding(nameof(StoryItem.ImageUrl), BindingMode.OneTime));
        image.SetBinding(WidthRequestProperty, new Binding(".",
            converter: (IValueConverter)FindResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Width_Margin_16"));
        image.SetBinding(HeightRequestProperty, new Binding(".",
            converter: (IValueConverter)FindResource("TmImageHeightFromDisplayWidthConverter"),
            converterParameter: "Height_Landscape3To2CropRatio_Margin_16"));

        // The rounded border sits 16 below the top of row 0 and holds the cropped tip picture.
        var border = new Border
        {
            Style = FindStyle("StandardBorderJustRundCornerStyle"),
            Margin = new Thickness(0, 16, 0, 0),
            Content = image
        };
        grid.Children.Add(border);

        var titleLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Style = FindStyle("LabelStyleBabyXxMedium"),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetRow(titleLabel, 1);
        titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Title)));
        grid.Children.Add(titleLabel);

        var textLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = FindStyle("LabelStyleNormalMedium"),
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(textLabel, 2);
        textLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Text), BindingMode.OneTime));
        grid.Children.Add(textLabel);

        var publishedLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Style = FindStyle("LabelStyleNormalMicro")
        };
        Grid.SetRow(publishedLabel, 3);
        publishedLabel.SetBinding(Label.TextProperty, new Binding(nameof(StoryItem.Published), BindingMode.OneTime));
        grid.Children.Add(publishedLabel);

        var separator = new BoxView
        {
            Style = FindStyle("StoryItemSeparatorLineTopStyle")
        };
        Grid.SetRow(separator, 4);
        grid.Children.Add(separator);

        return grid;
    });

    private View CreateFunFactView()
    {
        // Rows are fixed 75 for the picture, auto for the title, star for the story text,
        // fixed 30 for the date and auto for the separator.
        var grid = new Grid
        {
            Style = FindStyle("StoryItemGrid16X0Style"),
            RowDefinitions =
            {
                new RowDefinition(new GridLength(75)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(new GridLength(30)),
                new RowDefinition(GridLength.Auto)
            }
        };

        // The picture is a fixed file, the same for every fun fact; nothing in it is bound to the
        // item.
        var storImage = new Image
        {
            StyleId = "StorImage",
            Margin = new Thickness(0, 23, 0, 0),
            Aspect = Aspect.AspectFit,
            Source = ImageSource.FromFile("fantastic_facts")
        };
        Grid.SetRow(storImage, 0);
        grid.Children.Add(storImage);

        var titleLabel = new Label
        {
            Margin = new Thickness(16, 8, 16, 8),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = FindStyle("LabelStyleBabyXxMedium"),
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(titleLabel, 1);
        titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
        grid.Children.Add(titleLabel);

        var textLabel = new Label
        {
            Margin = new Thickness(8, 0, 15, 30),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Style = FindStyle("LabelStyleNormalMedium"),
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        Grid.SetRow(textLabel, 2);
        textLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Text));
        grid.Children.Add(textLabel);

        var publishedLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Style = FindStyle("LabelStyleNormalMicro"),
            VerticalOptions = LayoutOptions.StartAndExpand
        };
        Grid.SetRow(publishedLabel, 3);
        publishedLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Published));
        grid.Children.Add(publishedLabel);

        var separator = new BoxView
        {
            Style = FindStyle("StoryItemSeparatorLineTopStyle")
        };
        Grid.SetRow(separator, 4);
        grid.Children.Add(separator);

        return grid;
    }

    /// <summary>
    /// Each call of the factory makes a fresh grid and labels, so no view instance is shared
    /// between rows.
    /// </summary>
    private DataTemplate CreateDidYouKnowTemplate()
    {
        return new DataTemplate(() =>
        {
            // Six Auto rows: the picture, title and text take rows 0 to 2, the likes row 4 and the
            // separator row 5, so row 3 stays empty and takes no height.
            var grid = new Grid
            {
                Style = FindStyle("StoryItemGrid16X0Style"),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star)
                }
            };

            var image = new Image
            {
                Margin = new Thickness(24),
                Aspect = Aspect.AspectFit
            };
            image.SetBinding(Image.SourceProperty, nameof(StoryItem.ImageUrl));
            grid.Add(image, 0, 0);

            var titleLabel = new Label
            {
                Margin = new Thickness(25, 0, 25, 8),
                HorizontalOptions = LayoutOptions.Center,
                Style = FindStyle("LabelStyleBabyXxMedium"),
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Title));
            grid.Add(titleLabel, 0, 1);

            var textLabel = new Label
            {
                StyleId = "XText",
                Margin = new Thickness(15, 8, 15, 8),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStyle("LabelStyleNormalMedium"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            textLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Text));
            grid.Add(textLabel, 0, 2);

            var likesGrid = new Grid
            {
                Margin = new Thickness(16, 0, 16, 4),
                BackgroundColor = Colors.Transparent,
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
                },
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(30))
                }
            };

            // The likes icon takes its colour from the item's LikesImageColor. Next to it, the
            // count label has a fixed colour and shows the item's Likes.
            var likesIcon = new Label
            {
                IsVisible = true,
                Style = FindStyle("LabelStyleIconFontMedium"),
                Text = "\uEA29"
            };
            likesIcon.SetBinding(Label.TextColorProperty, nameof(StoryItem.LikesImageColor));
            likesGrid.Add(likesIcon, 0, 0);

            var likesLabel = new Label
            {
                StyleId = "LikesLabel",
                IsVisible = true,
                Style = FindStyle("LabelStyleBoldSmall"),
                TextColor = AppColors.Primary500Color,
                VerticalOptions = LayoutOptions.Center
            };
            likesLabel.SetBinding(Label.TextProperty, nameof(StoryItem.Likes));
            likesGrid.Add(likesLabel, 1, 0);

            grid.Add(likesGrid, 0, 4);

            var separator = new BoxView
            {
                Style = FindStyle("StoryItemSeparatorLineTopStyle")
            };
            grid.Add(separator, 0, 5);

            return grid;
        });
    }

    // ---- StoryView.xaml.g.cs: the article strip's tile

    private DataTemplate CreateArticleTemplate()
    {
        // An article tile is 189 wide including 10 padding on its right, which is the gap to the
        // next tile. Its thumbnail border is 126 high, with the title in row 1 below it.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                Padding = new Thickness(0d, 0d, 10d, 0d),
                WidthRequest = 189d,
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)),
                BackgroundColor = AppColors.PageBackgroundColor
            };

            var thumbnailBorder = new Border
            {
                HeightRequest = 126d,
                Style = FindStyle("StandardBorderJustRundCornerStyle")
            };
            var thumbnail = new MonthlyCachedImage
            {
                Aspect = Aspect.AspectFill
            };
            // The thumbnail binds the item's Thumbnail to MonthlyCachedImage's
            // CachedSourceProperty, not to Image.Source.
            thumbnail.SetBinding(MonthlyCachedImage.CachedSourceProperty, new Binding("Thumbnail"));
            thumbnailBorder.Content = thumbnail;
            grid.Children.Add(thumbnailBorder);

            // The badge shares row 0 with the thumbnail and is added after it, so it is drawn on
            // top. End and Start pin it to the top end corner with an 8 margin. It shows only when
            // the item's PopularArticle is true.
            var popularArticleBorder = new Border
            {
                StyleId = "FrmPopularArticle",
                Padding = new Thickness(8d, 4d),
                Margin = new Thickness(8d),
                BackgroundColor = AppColors.Primary500Color,
                Stroke = Brush.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Style = FindStyle("StandardBorderJustRundCorner4Style"),
                VerticalOptions = LayoutOptions.Start
            };
            popularArticleBorder.SetBinding(VisualElement.IsVisibleProperty, new Binding("PopularArticle"));
            popularArticleBorder.Content = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0d),
                LineHeight = 1d,
                Style = FindStyle("LabelStyleNormalSmall"),
                TextColor = AppColors.WhiteColor,
                Text = AppResources.Tips_For_You,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            grid.Children.Add(popularArticleBorder);

            var titleLabel = new Label
            {
                StyleId = "TitleLabel",
                HorizontalOptions = LayoutOptions.Fill,
                LineBreakMode = LineBreakMode.WordWrap,
                MaxLines = 2,
                Style = FindStyle("LabelStyleBoldMedium"),
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, new Binding("ArticleTitle"));
            grid.Children.Add(titleLabel);

            return grid;
        });
    }

    // ---- StoryView.ArticleLibraryTile: the article strip's last tile, which opens the article library

    private DataTemplate CreateArticleLibraryTemplate() => new DataTemplate(() =>
    {
        // The glyph and the caption are fixed texts; this tile binds nothing from its item, so
        // every library tile looks the same.
        var iconLabel = new Label { Margin = new Thickness(0), LineHeight = 1, TextColor = AppColors.WhiteColor, Style = FindStyle("LabelStyleIconFontXxxLarge"), Text = "\uea0c" };
        Grid.SetRow(iconLabel, 1);
        var titleLabel = new Label { Margin = new Thickness(0), LineHeight = 1, HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.WordWrap, TextColor = AppColors.WhiteColor, Style = FindStyle("LabelStyleNormalMedium"), Text = AppResources.See_More_Articles_In_The_Article_Library };
        Grid.SetRow(titleLabel, 2);
        // The button only shows the "show more" look: a tap passes through and selects the tile.
        var openButton = new TmButton { InputTransparent = true, IsValid = true, TitleText = AppResources.Show_More };
        Grid.SetRow(openButton, 3);
        openButton.SetDynamicResource(TmButton.ControlStyleProperty, "ButtonStyleSmallSecondary");

        // The empty star rows 0 and 4 centre the icon, title and button in the 180 by 180 square.
        var border = new Border
        {
            Margin = new Thickness(10, 0, 0, 0),
            HeightRequest = 180,
            WidthRequest = 180,
            BackgroundColor = AppColors.Primary500Color,
            Style = FindStyle("StandardBorderJustRundCornerStyle"),
            VerticalOptions = LayoutOptions.Start,
            Content = new Grid
            {
                RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) },
                RowSpacing = 16,
                Children = { iconLabel, titleLabel, openButton }
            }
        };
        // The outer grid puts the page background behind the 180 square. The border's left margin
        // of 10 sets it off from the tile before it.
        return new Grid { BackgroundColor = AppColors.PageBackgroundColor, VerticalOptions = LayoutOptions.Fill, Children = { border } };
    });
}
