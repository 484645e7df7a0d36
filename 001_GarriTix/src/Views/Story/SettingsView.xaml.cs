/*
 * Drives the story page's scrolling. It lays out the pregnancy and children card strips, works out
 * vertical scroll targets for the focused story item from heights held in the shared UI cache, and
 * floats hint views next to items that ask for user input. Data comes from the StoryViewModel
 * binding context. When the page's ActionContent_POpen property becomes "SettingsView",
 * PageContent_OnPropertyChanged reloads data, waits for at least three story items and then calls
 * the scroll helpers. Event-center and hint events are attached in OnLoaded and detached in
 * OnUnloaded, and flags such as _ignoreSourceChange, _presentationCount and the last arrow
 * visibilities carry state between the handlers.
 */
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using GarriTix.ViewModels.Settings;
using EvriLia.Maui.Controls;
using EvriLia.Maui.Resources;
using EvriLia.Maui.Plugin.UserDialogs;
using EvriLia.Maui.Views;
using GarriTix.ViewModels.Story;
using GarriTix.Views.Components.StoryItem;
using GarriTix.Utils.DialogHelpers;
using BarcodeScanning;
using GarriTix.Infrastructure.Features;
using GarriTix.Resources.Translations;
using static GarriTix.Infrastructure.Consts.MemoriesConsts;
using static GarriTix.Utils.DialogHelpers.UserDialogsEx;
using static GarriTix.Infrastructure.Caching.CachingConsts;


namespace GarriTix.Views.Story;

public partial class StoryView : BaseContentPage 
{
	/// <summary>
	/// Collection read by the scroll and hint helpers; while it is null, UpdateScrollView and
	/// UpdateScrollViewForOneOrLessChild return without scrolling.
	/// </summary>
	private StoryItemCollection? _storyItems = null;
    private StoryItemCollection? _oldStoryItems = null;
    /// <summary>
    /// Used only as an index reference when LoadItemsAndScrollToFocusedStoryItem counts how many
    /// child entries come before the focused child card.
    /// </summary>
    private StoryItemCollection? _initialStoryItems { get; set; }

    /// <summary>
    /// Set while the scroll bar visibility is changing or while the children container is scrolled
    /// in code; while true, ContentArrowButton_ScrollToRequested does not move ChildrenScrollView.
    /// </summary>
    private bool _ignoreSourceChange = false;
    /// <summary>
    /// Recomputed on each ChildrenScrollView scroll: left is true once ScrollX is above 0, right
    /// while ScrollX is below the largest reachable offset.
    /// </summary>
    private bool _timelineLeftArrowVisibility = false;
    private bool _timelineRightArrowVisibility = false;

    private readonly IMediaPositionConverter _mediaPositionConverter;

    private readonly IAppVersionProvider _appVersionProvider;
    /// <summary>
    /// Shared layout heights and offsets; LoadData can write the arrow-row height back into it,
    /// which changes every later scroll computation.
    /// </summary>
    private readonly UICache _uiCache;

    /// <summary>
    /// Only printed in the debug message of the polling loop in PageContent_OnPropertyChanged.
    /// </summary>
    private double _lastContentHorizontalOffset = 0;
    private double _lastContentHorizontalExtent = 0;
    /// <summary>
    /// Arrow visibilities from the previous OnArrowsFocused call, compared with the current ones to
    /// tell which arrow has just appeared.
    /// </summary>
    private bool _lastTimelineRightArrowVisibility = false;
    private bool _lastTimelineLeftArrowVisibility = false;
    private bool _pregnancyCardIsDirty = false;
    private bool _hasMultipleChildren = false;
    private bool _firstTimeExceededChildrenCount = false;
    /// <summary>
    /// Holds the focus state of the last step handled by EventCenter_SetResetStep.
    /// </summary>
    private bool _arrowsFocused = false;
    /// <summary>
    /// Mirrors _childrenEmptyView.IsVisible as last set by ShowHideChildrenEmptyView.
    /// </summary>
    private bool _isChildrenEmptyViewVisible = true;
    /// <summary>
    /// True while a date hint is being presented for a child item; the hint EventReceived handlers
    /// for the date and checklist hints and for the visit info return early while it is set.
    /// </summary>
    private bool _isPresentingExistingFocusedAction = false;
    private bool _isAddChildHintInitialized { get; set; } = false;
    /// <summary>
    /// Counts hint presentations since the last BindingContext change; the first one animates the
    /// hint into place, and later ones only scroll to it unless the common hint is requested.
    /// </summary>
    private int _presentationCount = 0;

    private ScanningResult? _barcodeResult = null;
    
    public StoryView()
	{
        // The converter is created directly rather than resolved from the service provider.
        _mediaPositionConverter = new RelativeMediaPositionConverter();
        // GetService returns null when a type is not registered, and later reads of the version
        // provider or cache would then throw.
        _appVersionProvider = IPlatformApplication.Current.Services.GetService<IAppVersionProvider>();
        _uiCache = IPlatformApplication.Current.Services.GetService<UICache>();

		// Named controls are assigned inside InitializeComponent, so SetCardDefinitions must run
		// after it.
		InitializeComponent();
        // Navigation and tab bars are hidden for this page only.
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);

        SetCardDefinitions();

    }

    /// <summary>
    /// Sets the fixed item sizes of both card strips. The pregnancy strip gets one height per row
    /// in the order given by its comments; the children strip gets a copy of childrenItemHeights, a
    /// fixed item width and a condition that tells card items apart.
    /// </summary>
    private void SetCardDefinitions()
    {
        List<double> childrenItemHeights = new List<double>()
        {
            800, 200
        };

        PregnancyCardItemsControl.ItemHeights = new List<double>()
        {
            //Header
            350,
            //First arrow button row
            260,
            //Category card
            420,
            //Step card
            650
        };

        ChildrenCardItemsControl.SetItemHeightsByCondition = false;
        // The condition casts each item to StoryItemModel, so any other item type makes it throw
        // InvalidCastException.
        ChildrenCardItemsControl.ItemHeightCondition = (item) => ((StoryItemModel)item).IsCard;
        ChildrenCardItemsControl.ItemHeights = new List<double>(childrenItemHeights);
        // PresentCheckListToggledMessageHint multiplies a child control's index by this width to
        // get its horizontal scroll position; with 600, index 2 maps to 1200.
        ChildrenCardItemsControl.ItemWidth = 600;
    }

    /// <summary>
    /// Builds, in code, a list cell that invites the user to add a pregnancy or child: a 210-high
    /// rounded border holding a centred label and button, above a separator line. The star rows
    /// above and below the two auto rows keep the label and button centred vertically.
    /// </summary>
    private DataTemplate CreateAddPregnancyOrChildTemplate()
    {
        return new DataTemplate(() =>
        {
            Label infoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style?)FindStoryResource("LabelStyleBoldMediumPrimary500"),
                Margin = new Thickness(30, 0, 30, 20),
                Text = AppResources.Add_Pregnancy_Or_Child_And_Get_Personalized_Content_In_The_GarriTix
            };
            Grid.SetRow(infoLabel, 1);

            TmButton addButton = new TmButton
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            addButton.SetValue(TmButton.ControlStyleProperty, FindStoryResource("ButtonStyleLargePrimary"));
            // The binding searches upward for the nearest ancestor whose binding context is a
            // StoryViewModel, so the command resolves even though the cell's own context is a list
            // item.
            addButton.SetBinding(TmButton.CommandProperty, new Binding(
                nameof(StoryViewModel.AddPregnancyOrChildCommand),
                source: new RelativeBindingSource(
                    RelativeBindingSourceMode.FindAncestorBindingContext,
                    typeof(StoryViewModel))));
            addButton.SetValue(TmButton.TitleTextProperty, AppResources.Add_Pregnancy_Or_Child);
            Grid.SetRow(addButton, 2);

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
            // The label sits in row 1 and the button in row 2, between the two star rows.
            contentGrid.Children.Add(infoLabel);
            contentGrid.Children.Add(addButton);

            Border cardBorder = new Border
            {
                HeightRequest = 210,
                Style = (Style?)FindStoryResource("Primary200RoundCornerBorderStyle"),
                Content = contentGrid
            };

            BoxView separatorLine = new BoxView
            {
                Style = (Style?)FindStoryResource("StoryItemSeparatorLineTopStyle")
            };
            Grid.SetRow(separatorLine, 1);

            Grid itemGrid = new Grid
            {
                Style = (Style?)FindStoryResource("StoryItemGrid16X0Style"),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };
            // The outer grid puts the card in row 0 and the separator line in row 1.
            itemGrid.Children.Add(cardBorder);
            itemGrid.Children.Add(separatorLine);

            // Each use of the template creates a new ViewCell with its own controls.
            return new ViewCell { View = itemGrid };
        });
    }

    /// <summary>
    /// Looks a key up in the page's resources first and then in the application's, so a page-level
    /// entry overrides an application entry with the same key. A key found in neither returns null,
    /// and the caller's style then stays unset.
    /// </summary>
    private object? FindStoryResource(string key)
    {
        if (Resources.TryGetValue(key, out object? value))
        {
            return value;
        }

        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            return value;
        }

        return null;
    }

    /// <summary>
    /// Scrolls _mainCardScrollView so that the focused story item lands at a chosen spot in its
    /// third of the visible height. The target is the summed height of the rows above the item
    /// (scrollX, passed as the vertical offset) plus a title offset that centres the item in its
    /// portion and subtracts a per-kind correction from the cache. Nothing happens with fewer than
    /// three items or before the scroll view has a height.
    /// </summary>
    private void LoadItemsAndScrollToFocusedStoryItem()
    {
        StoryItemCollection? storyItems = ((StoryViewModel)BindingContext).StoryItems;

        if (storyItems is null || storyItems.Count < 3)
        {
            return;
        }

        // A height of 0 means layout has not run yet; PageContent_OnPropertyChanged calls this
        // method again after a delay once the page has been laid out.
        if (_mainCardScrollView.Height.CompareTo(0) == 0)
        {
            Debug.WriteLine("Waiting for story items to be loaded");
            return;
        }

        // The index is only written to debug output here.
        int index = storyItems.IndexOf(storyItems.FocusedStoryItem);
        Debug.WriteLine($"Storyitems count: {storyItems.Count} index: {index} scrollwidth: {_mainCardScrollView.Width}");

        double scrollX = 0;

        double headerHeight = _uiCache.UIPregnancyCardHeaderHeight;
        double arrowButtonsHeight = _uiCache.UIPregnancyCardArrowButtonsHeight;
        double categoryCardHeight = _uiCache.UIPregnancyCardCategoryCardHeight;
        double stepCardHeight = _uiCache.UIPregnancyCardStepCardHeight;


        // Distance from the page top to the pregnancy strip, less one spacing and plus the action
        // bar. Example: Y 120, spacing 20 and action bar 80 give 180.
        double pregnancyOffsetFromPageHeight = 
            PregnancyCardItemsControl.Y 
          - PregnancyCardItemsControl.Spacing 
          + _uiCache.UIActionBarHeight;

        // The remaining height is split into three equal portions, one per visible card. Example:
        // a 900-high scroll view less 180 leaves 720, so each portion is 240.
        double availableHeightPortionPerCard 
            = (_mainCardScrollView.Height - pregnancyOffsetFromPageHeight) / 3;
        double focusedStoryItemTitleOffset = 0;

        // Without a focused item the view scrolls to the top and the title offset stays 0.
        if (storyItems.FocusedStoryItem is null)
        {
            scrollX = 0;
        }
        else
        {
            // For pregnancy items, scrollX sums the rows above the focused kind. A category card
            // passes the header and arrow row, so cached heights of 350 and 260 give 610, and a
            // step card also passes the category card. A focused item stays at 0.
            if (storyItems.FocusedStoryItem.IsPregnancyCard)
            {
                if (storyItems.FocusedStoryItem.IsCategoryCard)
                {
                    scrollX 
                        = headerHeight
                          + arrowButtonsHeight;
                }
                else if (storyItems.FocusedStoryItem.IsStepCard)
                {
                    scrollX 
                        = headerHeight
                          + arrowButtonsHeight
                          + categoryCardHeight;
                }
                else if (storyItems.FocusedStoryItem.IsFocusedItem)
                {
                    scrollX = 0;
                }

                // The title offset centres the card in its portion and then subtracts a
                // correction, with notion cards and plain cards reading different corrections.
                // Example: portion 240, category card 420 and correction 10 give (240 − 420) / 2 −
                // 10 = −100.
                if (storyItems.FocusedStoryItem.IsNotionCard)
                {
                    if (storyItems.FocusedStoryItem.IsCategoryCard)
                    {
                        focusedStoryItemTitleOffset 
                            = ((availableHeightPortionPerCard - categoryCardHeight) / 2) -
                            _uiCache.UIPregnancyCardNotionCategoryCardOffset;
                    }
                    else if (storyItems.FocusedStoryItem.IsStepCard)
                    {
                        focusedStoryItemTitleOffset 
                            = ((availableHeightPortionPerCard - stepCardHeight) / 2) -
                            _uiCache.UIPregnancyCardNotionStepCardOffset;
                    }
                    else
                    {
                        focusedStoryItemTitleOffset 
                            = (availableHeightPortionPerCard / 2) - 
                            _uiCache.UIPregnancyCardNotionFocusedItemCardOffset;
                    }
                }
                else
                {
                    if (storyItems.FocusedStoryItem.IsCategoryCard)
                    {
                        focusedStoryItemTitleOffset 
                            = ((availableHeightPortionPerCard - categoryCardHeight) / 2) -
                            _uiCache.UIPregnancyCardCategoryCardOffset;
                    }
                    else if (storyItems.FocusedStoryItem.IsStepCard)
                    {
                        focusedStoryItemTitleOffset 
                            = ((availableHeightPortionPerCard - stepCardHeight) / 2) -
                            _uiCache.UIPregnancyCardStepCardOffset;
                    }
                    else
                    {
                        focusedStoryItemTitleOffset 
                            = (availableHeightPortionPerCard / 2) - 
                              _uiCache.UIPregnancyCardFocusedItemCardOffset;
                    }
                }
            }
            else if (storyItems.FocusedStoryItem.IsChildCard)
            {
                int focusedChildCardIndex = 
                    storyItems.IndexOf(storyItems.FocusedStoryItem);
                int focusedCardStoryItemIndex = 
                    _storyItems.IndexOf(_storyItems.FocusedCardStoryItem);

                // Only items with a CardID above 0 count as child entries.
                IList<StoryItemModel> childrenItems 
                    = storyItems.Where(si => si.CardID > 0).ToList();
                double scrollXOffsetForChildrenCards = 0;


                if (BindingContext is StoryViewModel st 
                    && st.StoryItems.FocusedStoryItem is not null 
                    && st.StoryItems.FocusedStoryItem.IsChildCard)
                {
                    // The number of entries to add is the focused card item's index in _storyItems
                    // minus the focused item's index in _initialStoryItems. A zero or negative
                    // result leaves the loop unrun and the offset at 0.
                    int scrollToChild = focusedCardStoryItemIndex 
                        - _initialStoryItems.IndexOf(st.StoryItems.FocusedStoryItem);
                    for (int i = 0; i < scrollToChild; i++)
                    {
                        StoryItemModel? childItem = childrenItems.ElementAt(i);
                        // Each preceding entry adds the cached height for its kind, checked in the
                        // order focused item, notion, card, and an entry matching none adds
                        // nothing. Example: two cards and one notion before the focus add twice
                        // the card height plus the notion height.
                        if (childItem.IsFocusedItem)
                        {
                            scrollXOffsetForChildrenCards 
                                += _uiCache.UIChildCardFocusedItemHeight;
                        }
                        else if (childItem.IsNotionCard)
                        {
                            scrollXOffsetForChildrenCards 
                                += _uiCache.UIChildCardNotionHeight;
                        }
                        else if (childItem.IsCard)
                        {
                            scrollXOffsetForChildrenCards 
                                += _uiCache.UIChildCardCardHeight;
                        }
                    }
                }

                double focusedItemHeight
                    = storyItems.FocusedStoryItem.IsFocusedItem
                    ? _uiCache.UIChildCardFocusedItemHeight
                    : 0;
                double notionItemHeight
                    = storyItems.FocusedStoryItem.IsNotionCard
                    ? _uiCache.UIChildCardNotionHeight
                    : 0;
                double cardHeight 
                    = storyItems.FocusedStoryItem.IsCard
                    ?  _uiCache.UIChildCardCardHeight
                    : 0;

                // Unlike the pregnancy case, the child scroll target always includes the header.
                scrollX = _uiCache.UIChildCardHeaderHeight
                    + scrollXOffsetForChildrenCards;

                // The child title offset is half a portion minus a per-kind correction: the notion
                // correction, the card correction, or otherwise the focused-item correction.
                if (storyItems.FocusedStoryItem.IsNotionCard)
                {
                    focusedStoryItemTitleOffset =
                         (availableHeightPortionPerCard / 2) -
                        _uiCache.UIChildCardNotionCardOffset;
                }
                else if (storyItems.FocusedStoryItem.IsCard)
                {
                    focusedStoryItemTitleOffset =
                         (availableHeightPortionPerCard / 2) -
                        _uiCache.UIChildCardCardOffset;
                }
                else
                {
                    focusedStoryItemTitleOffset =
                         (availableHeightPortionPerCard / 2) -
                        _uiCache.UIChildCardFocusedItemCardOffset;
                }
            }
        }
        // The card distance plus the title offset is passed as the vertical position, without
        // animation.
        _mainCardScrollView.ScrollToAsync(0,
            scrollX + focusedStoryItemTitleOffset, false);
    }

    /// <summary>
    /// Scrolls the main view with animation when focus moves in the pregnancy strip and at most one
    /// child exists. It chooses between a forward target (arrow row, step card and focused-item
    /// card) and a backward target (header, category, step and focused-item card). The backward
    /// target is used when the focused index is lower than the index of the item focused before.
    /// </summary>
    public async Task UpdateScrollViewForOneOrLessChild(StoryItemModel focusedStoryItem)
    {
        StoryItemCollection? storyItems = _storyItems;

        if (storyItems is null || storyItems.Count < 3)
        {
            return;
        }

        int focusedItemIndex = storyItems.IndexOf(focusedStoryItem);
        int lastFocusedItemIndex = storyItems.IndexOf(focusedStoryItem.LastFocusedItem);

        // When the item and its last focused item are the same, focus counts as moving on by one.
        // A category card marks the following item as focused, and the index moves to the next
        // item, or to the previous one when it is already the last.
        if (lastFocusedItemIndex == focusedItemIndex)
        {
            if (focusedStoryItem.IsCategoryCard)
            {
                _storyItems[focusedItemIndex + 1].IsFocusedItem = true;
            }

            // Example: with 5 items, index 4 becomes 3 because 5 is not below the count, while
            // index 2 becomes 3.
            focusedItemIndex = focusedItemIndex + 1 < storyItems.Count
                ? focusedItemIndex + 1 : focusedItemIndex - 1;
        }

        double headerHeight = _uiCache.UIPregnancyCardHeaderHeight;
        double arrowButtonsHeight = _uiCache.UIPregnancyCardArrowButtonsHeight;
        double categoryCardHeight = _uiCache.UIPregnancyCardCategoryCardHeight;
        double focusedItemCardHeight = 
            _uiCache.UIPregnancyCardFocusedItemCardHeight;
        double stepCardHeight = _uiCache.UIPregnancyCardStepCardHeight;

        // scrollX and scrollXBackwards are vertical offsets passed as the y argument below.
        double scrollX = arrowButtonsHeight;
        double scrollXBackwards 
            = headerHeight;
        double focusedStoryItemTitleOffset = _uiCache
            .UIPregnancyCardNotionFocusedItemCardOffset;

        // Both branches set the same forward and backward distances and differ only in which
        // cached title offset they pick. Example: arrow row 260, step card 650 and focused-item
        // card 300 give a forward target of 1210.
        if (focusedStoryItem.IsNotionCard)
        {
            scrollX += stepCardHeight + focusedItemCardHeight;
            scrollXBackwards += categoryCardHeight + stepCardHeight + focusedItemCardHeight;
        }
        else
        {
            scrollX += stepCardHeight + focusedItemCardHeight;
            scrollXBackwards += categoryCardHeight + stepCardHeight + focusedItemCardHeight;
            focusedStoryItemTitleOffset = _uiCache
                .UIPregnancyCardFocusedItemCardOffset;
        }

        // Example: focus moving from index 4 back to 3 makes 3 < 4 true and selects the backward
        // target.
        double finalScrollX = focusedItemIndex < lastFocusedItemIndex
            ? scrollXBackwards : scrollX;

        await _mainCardScrollView.ScrollToAsync(0, finalScrollX, true);
    }

    /// <summary>
    /// Scrolls the main view with animation after focus changes within the pregnancy strip. The
    /// item used is the given one or, when that is null, the collection's FocusedStoryItem. Only
    /// focused indexes 3 and 4 change the targets from their starting values, which are the arrow
    /// row going forward and the header going backward.
    /// </summary>
    public async Task UpdateScrollView(
        bool scrollDown = true, 
        StoryItemModel? alreadyFocusedStoryItem = null)
    {
        StoryItemCollection? storyItems = _storyItems;

        if (storyItems is null || storyItems.Count < 3)
        {
            return;
        }

        // The same item supplies the last-focused index on the next statement, so both indexes
        // describe one focus change.
        int focusedItemIndex = alreadyFocusedStoryItem is not null
            ? storyItems.IndexOf(alreadyFocusedStoryItem)
            : storyItems.IndexOf(storyItems.FocusedStoryItem);

        int lastFocusedItemIndex = storyItems.IndexOf(
            (alreadyFocusedStoryItem ?? storyItems.FocusedStoryItem)?.LastFocusedItem);

        // The same index on both sides means focus advances: the next item is marked as focused
        // and used instead, which needs an item after it in the collection.
        if (lastFocusedItemIndex == focusedItemIndex)
        {
            storyItems[focusedItemIndex + 1].IsFocusedItem = true;
            focusedItemIndex = focusedItemIndex + 1;
        }

        double headerHeight = _uiCache.UIPregnancyCardHeaderHeight;
        double arrowButtonsHeight = _uiCache.UIPregnancyCardArrowButtonsHeight;
        double categoryCardHeight = _uiCache.UIPregnancyCardCategoryCardHeight;
        double focusedItemCardHeight =
            _uiCache.UIPregnancyCardFocusedItemCardHeight;
        double stepCardHeight = _uiCache.UIPregnancyCardStepCardHeight;

        // Same page offset and per-card portion as in LoadItemsAndScrollToFocusedStoryItem.
        double pregnancyOffsetFromPageEnd =
            PregnancyCardItemsControl.Y
          - PregnancyCardItemsControl.Spacing
          + _uiCache.UIActionBarHeight;

        double availableHeightPortionPerCard
            = (_mainCardScrollView.Height - pregnancyOffsetFromPageEnd) / 3;

        double scrollX = arrowButtonsHeight;
        double scrollXBackwards
            = headerHeight;
        double focusedStoryItemTitleOffset
            = availableHeightPortionPerCard / 2;
            
        // At index 3, the kind of the item at index 2 decides the targets. After a category card
        // the forward target passes the category, step and focused-item cards. After a step card
        // the forward target leaves out the category card, which the backward target includes.
        // Example: 260 + 420 + 650 + 300 gives 1630 after a category card.
        if (focusedItemIndex == 3)
        {
            if (storyItems[2].IsCategoryCard)
            {
                scrollX += categoryCardHeight + stepCardHeight + focusedItemCardHeight;
                scrollXBackwards += categoryCardHeight;
                focusedStoryItemTitleOffset
                    = ((availableHeightPortionPerCard - focusedItemCardHeight) / 2) +
                    _uiCache.UIPregnancyCardNotionCategoryCardOffset;

            }
            else if (storyItems[2].IsStepCard)
            {
                scrollX += stepCardHeight + focusedItemCardHeight;
                scrollXBackwards += categoryCardHeight + stepCardHeight;
                focusedStoryItemTitleOffset
                    = ((availableHeightPortionPerCard - focusedItemCardHeight) / 2) +
                    _uiCache.UIPregnancyCardNotionStepCardOffset;
            }
        }
        else if (focusedItemIndex == 4)
        {
            // At index 4, only a notion card at index 2 changes the targets. The forward target
            // adds the step card plus half of the room a portion has left beside it. Example:
            // arrow 260, step 650 and portion 240 give 260 + 650 + (240 − 650) / 2 = 705.
            if (storyItems[2].IsNotionCard)
            {
                focusedStoryItemTitleOffset
                    = ((availableHeightPortionPerCard - stepCardHeight) / 2) +
                    _uiCache.UIPregnancyCardNotionStepCardOffset;
                scrollX += 
                    stepCardHeight + 
                    ((availableHeightPortionPerCard - stepCardHeight) / 2);

                scrollXBackwards += categoryCardHeight;
            }
        }
        // A focus that moved to a lower index scrolls to the backward target.
        double finalScrollX = focusedItemIndex < lastFocusedItemIndex
            ? scrollXBackwards : scrollX;

        await _mainCardScrollView.ScrollToAsync(0, finalScrollX, true);
    }

    /// <summary>
    /// Shows the children empty view only when the binding context is a StoryViewModel whose
    /// collection is non-null, has fewer than four items and has no child items. Example: three
    /// items with ChildItemCount 0 show it, and a fourth item hides it. Any other binding context
    /// leaves both the field and the view unchanged.
    /// </summary>
    private void ShowHideChildrenEmptyView()
    {
        if (BindingContext is StoryViewModel svm)
        {
            StoryItemCollection? storyItems = 
                svm.StoryItems;

            bool _show =
                storyItems is not null
                && storyItems.Count < 4
                && storyItems.ChildItemCount == 0;

            _isChildrenEmptyViewVisible = _show;
            _childrenEmptyView.IsVisible = _show;
        }
    }

    /// <summary>
    /// Prepares the page from the bound StoryViewModel. It widens the arrow-button row in the
    /// shared cache when many category cards are present, refreshes the empty view and points both
    /// add-child tap recognizers at the view model's add command. It returns at once when the
    /// binding context is not a StoryViewModel.
    /// </summary>
    private void LoadData()
    {
        bool _storyViewModelIsAvailable 
            = BindingContext is StoryViewModel;

        if (_storyViewModelIsAvailable)
        {
            _storyViewModelIsAvailable 
                = (StoryViewModel)BindingContext is not null;
        }

        if (!_storyViewModelIsAvailable)
        {
            return;
        }

        int categoryCardCount = ((StoryViewModel)BindingContext)
            .StoryItems.Where(si => si.IsCategoryCardPresent).Count();

        // With more than five category cards the cached arrow-row height becomes 290; with five or
        // fewer the current cache value is kept.
        if (categoryCardCount > 5)
        {
            _uiCache.UIPregnancyCardArrowButtonsHeight = 290;
        }

        ShowHideChildrenEmptyView();

        // Both the empty view and the add-child hint share the view model's single add command.
        _childrenEmptyView.NewChildTapRecognizer.Command 
            = ((StoryViewModel)BindingContext)
            .AddPregnancyOrChildCommand;

        _addChildHint.NewChildTapRecognizer.Command 
            = ((StoryViewModel)BindingContext)
            .AddPregnancyOrChildCommand;
    }

    /// <summary>
    /// Moves ChildrenScrollView with 100 ms animations after an arrow visibility changes.
    /// maxContentPosX is the content width minus the visible width and is negative when all cards
    /// fit; in that case the view is moved by the cached offset on the vertical value instead of
    /// horizontally.
    /// </summary>
    private async Task OnArrowsFocused()
    {
        double contentWidth = ChildrenCardItemsControl.Width;
        double visibleContentWidth = ChildrenScrollView.Width;
        // Example: content 1800 wide in a 600 viewport gives 1200, while content 500 wide gives
        // −100.
        double maxContentPosX = contentWidth - visibleContentWidth;

        // The current position is read only when the horizontal scroll bar may show; with
        // visibility Never the position counts as 0.
        double content
            = ChildrenScrollView.HorizontalScrollBarVisibility 
            == ScrollBarVisibility.Never
            ? 0
            : await ChildrenScrollView.GetScrollPositionAsync();


        // The left arrow has just appeared. Content that fits moves forward by the cached offset;
        // otherwise the strip moves horizontally.
        if (!_lastTimelineLeftArrowVisibility && _timelineLeftArrowVisibility)
        {
            if (maxContentPosX < 0)
            {
                await ScrollViewScrollToAsync(ChildrenScrollView,
                    0, content + _uiCache.UIChildrenCardScrollViewOffset, 100);
            }
            else
            {
                await ScrollViewScrollToAsync(ChildrenScrollView,
                    maxContentPosX.Between(0, content), 0, 100);
            }
        }
        else if (_timelineRightArrowVisibility)
        {
            // The right arrow is showing and the left one was showing before, so content that fits
            // moves back by the cached offset.
            if (_lastTimelineLeftArrowVisibility)
            {
                if (maxContentPosX < 0)
                {
                    await ScrollViewScrollToAsync(ChildrenScrollView,
                        0, content - _uiCache.UIChildrenCardScrollViewOffset, 100);
                }
                else
                {
                    await ScrollViewScrollToAsync(ChildrenScrollView,
                        maxContentPosX.Between(0, content), 0, 100);
                }
            }
            else
            {
                await ScrollViewScrollToAsync(ChildrenScrollView,
                    maxContentPosX.Between(0, content), 0, 100);
            }
        }
        else
        {
            // When neither arrow case applies, the view goes back toward its start.
            await ScrollViewScrollToAsync(ChildrenScrollView,
                    0, 0.Between(0, content), 100);
        }

        // The current visibilities are stored so the next call can tell which arrow appeared.
        _lastTimelineRightArrowVisibility 
            = _timelineRightArrowVisibility;
        _lastTimelineLeftArrowVisibility = _timelineLeftArrowVisibility;
    }

    /// <summary>
    /// Shows the date-existing hint. The first presentation since the last BindingContext change,
    /// or any call with useCommonHint, animates the hint to just above the date input loader with
    /// StoryDateExistingHintPadding between them. Later calls only run ScrollHint. For child items,
    /// _isPresentingExistingFocusedAction stays raised for the whole presentation.
    /// </summary>
    private async Task PresentDateExistingMessageHint(
        bool isPregnancyAction, 
        bool useCommonHint)
    {
        _presentationCount++;
        
        ScrollView scrollView = isPregnancyAction 
               ? _mainCardScrollView 
               : ChildrenScrollView;

        if (!isPregnancyAction)
        {
            _isPresentingExistingFocusedAction = true;
        }

        // Example: the second call with useCommonHint false takes the ScrollHint path.
        if (_presentationCount == 1 || useCommonHint)
        {
            await _dateExistingInfo.LayoutTo(
                _dateExistingInfo.X,
                _dateInfoInputloader.Y - 
                _dateExistingInfo.Height - 
                _uiCache.StoryDateExistingHintPadding,
                easing: Easing.CubicOut
            );

            // A children strip with a single item is not scrolled. Otherwise the chosen view
            // scrolls so the hint's top sits 30 units below the view's top.
            if (isPregnancyAction || ChildrenCardItemsControl.ItemsSource.Count > 1)
            {
                await scrollView.ScrollToAsync(0.0, _dateExistingInfo.Y - 30, true);
            }
        }
        else
        {
            await ScrollHint(_dateExistingInfo);
        }

        if (!isPregnancyAction)
        {
            _isPresentingExistingFocusedAction = false;
        }
    }

    /// <summary>
    /// Shows the checklist-toggled hint next to the toggled item. After the first presentation, and
    /// unless useCommonHint is set, it only runs ScrollHint on the hint already placed. Otherwise
    /// child items scroll the children strip to the item's column and place the hint above the
    /// tapped row. Pregnancy items place it from summed card heights and then scroll the main view.
    /// </summary>
    private async Task PresentCheckListToggledMessageHint(
        StoryItemModel storyItem, 
        bool useCommonHint)
    {
        _presentationCount++;

        if (_presentationCount > 1 && !useCommonHint)
        {
            await ScrollHint(_checkListToggledInfo);
            return;
        }

        if (storyItem.IsChildCard)
        {
            double scrollFocusedItem = 0;

            IStoryItemView? parentStoryItem = storyItem.ParentStoryItem;

            // The child control is found from the parent view's position. Anything other than a
            // StepStoryItemView ends the method without showing the hint.
            IStoryItemView? view 
                = ChildrenCardItemsControl.GetChildAtPosition(
                parentStoryItem.ParentView.X, parentStoryItem.ParentView.Y
            );

            if (view is not StepStoryItemView)
            {
                return;
            }

            // The horizontal target is the control's index times ItemWidth. Example: index 2 with
            // width 600 gives 1200.
            scrollFocusedItem
                = ChildrenCardItemsControl.Children.IndexOf(view) *
                    ChildrenCardItemsControl.ItemWidth;
            
            // A strip with a single item always scrolls to 0.
            if (ChildrenCardItemsControl.ItemsSource.Count == 1)
            {
                scrollFocusedItem = 0;
            }

            // The children strip is scrolled only when it is not already at the target.
            if (ChildrenScrollView.ScrollX != scrollFocusedItem)
            {
                await ChildrenScrollView.ScrollToAsync(
                        scrollFocusedItem,
                        0,
                        true
                        );
            }

            // The hint's page position is the main scroll view's Y, plus the strip's Y, plus the
            // tapped row's Y inside the parent view.
            double scrollExistingInfoIntoView 
                = _mainCardScrollView.Y
                + ChildrenCardItemsControl.Y
                + parentStoryItem.ParentView.TappedViewY;

            // The hint is lifted by its own height, truncated to an integer, plus padding.
            // Example: padding 10 and height 80.6 give 90.
            double viewPositionAdjustment = Math.Abs(
                _uiCache.StoryCheckListToggledHintPadding + 
                (int)_checkListToggledInfo.Height);

            // A per-kind amount is added on top: 25 for focused items, 45 for notion cards and 20
            // otherwise, so the notion example becomes 135.
            if (parentStoryItem is not null)
            {
                if (storyItem.IsFocusedItem)
                {
                    viewPositionAdjustment += 25;
                }
                else if (storyItem.IsNotionCard)
                {
                    viewPositionAdjustment += 45;
                }
                else
                {
                    viewPositionAdjustment += 20;
                }
            }

            _checkListToggledInfo.Y = 
                scrollExistingInfoIntoView - viewPositionAdjustment;
            
            await _checkListToggledInfo.LayoutTo(
                _checkListToggledInfo.X,
                scrollExistingInfoIntoView - viewPositionAdjustment,
                easing: Easing.CubicOut
            );
        }
        else
        {
            int index = _storyItems.IndexOf(storyItem);

            double headerHeight 
                = _uiCache.UIPregnancyCardHeaderHeight;
            double arrowButtonsHeight 
                = _uiCache.UIPregnancyCardArrowButtonsHeight;

            double categoryCardHeight 
                = _uiCache.UIPregnancyCardCategoryCardHeight;
            double focusedItemCardHeight 
                = _uiCache.UIPregnancyCardFocusedItemCardHeight;
            double stepCardHeight 
                = _uiCache.UIPregnancyCardStepCardHeight;

            double pregnancyOffsetFromPageEnd =
                PregnancyCardItemsControl.Y
              - PregnancyCardItemsControl.Spacing
              + _uiCache.UIActionBarHeight;

            double availableHeightPortionPerCard
                = (_mainCardScrollView.Height - pregnancyOffsetFromPageEnd) / 3;


            double viewPositionAdjustment = Math.Abs(
                _uiCache.StoryCheckListToggledHintPadding +
                (int)_checkListToggledInfo.Height);

            // The pregnancy position starts at the arrow row and adds the cards above the toggled
            // kind. A category card adds the category, step and focused-item cards with 20 extra
            // lift, a step card adds the step and focused-item cards with 45, and a focused item
            // adds one portion with 25. Example: arrow 260, step 650 and focused-item card 300
            // give 1210 for a step card.
            double scrollExistingInfoIntoView = arrowButtonsHeight;
            if (storyItem.IsCategoryCard)
            {
                scrollExistingInfoIntoView
                    += categoryCardHeight
                    + stepCardHeight
                    + focusedItemCardHeight;
                viewPositionAdjustment += 20;
            }
            else if (storyItem.IsStepCard)
            {
                scrollExistingInfoIntoView
                    += stepCardHeight + focusedItemCardHeight;
                viewPositionAdjustment += 45;
            }
            else if (storyItem.IsFocusedItem)
            {
                scrollExistingInfoIntoView
                    += availableHeightPortionPerCard;
                viewPositionAdjustment += 25;
            }

            // Adding the header and the scroll view's Y and removing the action bar height turns
            // the strip offset into a page position.
            scrollExistingInfoIntoView += 
                headerHeight + 
                _mainCardScrollView.Y 
                - _uiCache.UIActionBarHeight;

            _checkListToggledInfo.Y = 
                scrollExistingInfoIntoView - viewPositionAdjustment;

            await _checkListToggledInfo.LayoutTo(
                _checkListToggledInfo.X,
                scrollExistingInfoIntoView - viewPositionAdjustment,
                easing: Easing.CubicOut
            );

            // After the hint animation and a half-second pause, the main view scrolls to half of
            // the height left beside the hint. Example: a 900-high view and a 100-high hint scroll
            // to 400.
            await Task.Delay(TimeSpan.FromMilliseconds(500));

            await _mainCardScrollView.ScrollToAsync(
                0,
                (_mainCardScrollView.Height - 
                    _checkListToggledInfo.Height) / 2,
                true
                );
            
        }    
    }

    /// <summary>
    /// Brings a hint that is already placed into view. It scrolls so that the hint's bottom plus
    /// StoryHintPadding is reached, measured from the scroll view and the action bar. It then waits
    /// half a second and scrolls back to the top. Example: hint Y 1000, height 100, padding 20,
    /// action bar 80 and scroll view Y 120 give 920.
    /// </summary>
    private async Task ScrollHint(View hintView)
    {
        double actionBarHeight = _uiCache.UIActionBarHeight;
        double mainCardScrollViewY = _mainCardScrollView.Y;

        double scrollY = 
            hintView.Y 
          + hintView.Height 
          + _uiCache.StoryHintPadding 
          - actionBarHeight 
          - mainCardScrollViewY;
            
        await _mainCardScrollView.ScrollToAsync(0, scrollY, true);
        await Task.Delay(TimeSpan.FromMilliseconds(500));
        await _mainCardScrollView.ScrollToAsync(0, 0, true);
    }

    /// <summary>
    /// Animates a scroll by committing an animation named SmoothScroll on the page, at a 16 ms
    /// frame rate with spring-out easing. Each frame calls ScrollToAsync without animation, with x
    /// fixed and a vertical value running from y to y − 1; for y = 500 it runs between 500 and 499.
    /// </summary>
    private async Task ScrollViewScrollToAsync(
        ScrollView scrollView, double x, double y, uint duration)
    {
        var animation = new Animation(v => scrollView.ScrollToAsync(x, v, false), y, y - 1);
        animation.Commit(this, "SmoothScroll", 16, duration, easing: Easing.SpringOut);
        // The method returns after the duration in milliseconds has passed, not when the animation
        // reports completion.
        await Task.Delay((int)duration);
    }

    private bool CheckListToggled(StoryItemModel storyItem)
    {
       return storyItem.IsToggled;
    }

    #region Event Handlers

    /// <summary>
    /// Moves the children strip when its items control asks for a position scroll, but only if the
    /// offset differs from the current ScrollX. The offset is passed to ScrollViewScrollToAsync as
    /// x, and the vertical value is animated from 0.
    /// </summary>
    private async void ChildrenCardItemsControl_ScrollToRequested(
        object? sender, ScrollToRequestEventArgs e)
    {
        if (e.Mode == ScrollToMode.Position)
        {
            if (ChildrenScrollView.ScrollX != e.HorizontalOffset)
            {
                await ScrollViewScrollToAsync(ChildrenScrollView, 
                    e.HorizontalOffset, 0, 100);
            }
        }
    }

    /// <summary>
    /// Follows scroll requests from the step arrow button without animation, unless
    /// _ignoreSourceChange is set or the strip is already at the offset. The scroll call is not
    /// awaited.
    /// </summary>
    private void ContentArrowButton_ScrollToRequested(
        object? sender, ScrollToRequestEventArgs e)
    {
        if (e.Mode == ScrollToMode.Position)
        {
            if (!_ignoreSourceChange && ChildrenScrollView.ScrollX != e.HorizontalOffset)
            {
                ChildrenScrollView.ScrollToAsync(e.HorizontalOffset, 
                    0, false);
            }
        }
    }

    private void ChildrenScrollView_Scrolled(
        object? sender, ScrolledEventArgs e)
    {
        // Reduces to content width minus the viewport width. Example: 1800 wide content in a
        // 600 wide viewport gives 1200, so the right arrow shows while ScrollX is below 1200.
        double maxOffset = 
            ((ChildrenCardItemsControl.Width - ChildrenScrollView.Width) / 
            ChildrenScrollView.Width) * ChildrenScrollView.Width;

        // The left arrow shows once the strip has moved at all, and the right arrow shows while
        // content remains to the right.
        _timelineLeftArrowVisibility 
            = ChildrenScrollView.ScrollX 
            > 0;
        _timelineRightArrowVisibility 
            = ChildrenScrollView.ScrollX 
            < maxOffset;

        // OnArrowsFocused is started without being awaited, so this handler returns before its
        // scroll animation ends.
        OnArrowsFocused();

    }

    /// <summary>
    /// Runs before a page property changes. A scroll bar visibility change sets _ignoreSourceChange
    /// so arrow-button requests are skipped. A new binding context clears that flag, resets the
    /// hint count and hides every item's step button row. Any other property detaches the
    /// arrow-button handler.
    /// </summary>
    private void PageContent_OnPropertyChanging(
        object? s, PropertyChangingEventArgs e)
    {
        if (e.PropertyName == "HorizontalScrollBarVisibility")
        {
            _ignoreSourceChange = true;
        }
        else if (e.PropertyName == nameof(BindingContext))
        {
            _ignoreSourceChange = false;
            _presentationCount = 0;

            // The reset is skipped while no collection has been stored.
            if (_storyItems is not null)
            {
                foreach (StoryItemModel item in _storyItems)
                {
                    item.StepButtonsRowVisibility = false;
                }
            }
        }
        else
        {
            _stepArrowsButton.ScrollToRequested 
                    -= ContentArrowButton_ScrollToRequested;
        }
    }

    /// <summary>
    /// Reloads and repositions the story when the page's ActionContent_POpen becomes
    /// "SettingsView"; any other property change detaches the children strip's scroll handler. The
    /// order matters: data is loaded, the fetch is started, the method waits until StoryItems holds
    /// three items, then it attaches the handler, scrolls to the focused item, resets strip margins
    /// and finally recomputes the main scroll and empty view.
    /// </summary>
    private async void PageContent_OnPropertyChanged(
        object? s, PropertyChangedEventArgs e)
    {
        if (s is BaseContentPage page 
            && e is not null 
            && e.PropertyName 
                    == "ActionContent_POpen" 
            && page.ActionContent_POpen 
                        == "SettingsView")
        {
            Debug.WriteLine("Reloading story data");
            LoadData();
            
            ((StoryViewModel)BindingContext).GetAsyncCommand?.Execute(null);
            // The fetch command runs without being awaited, so this loop keeps polling every 100
            // ms until at least three items are present.
            while (this.StoryItems is null || this.StoryItems.Count < 3)
            {
                Debug.WriteLine("Waiting for story item data to be fully stored"
                        + $" actual offset: {ChildrenScrollView.ScrollX} previous offset: {_lastContentHorizontalOffset}");
                await Task.Delay(100);
            }

            _ignoreSourceChange = false;

            // The handler is attached only after data is present, and the else branch detaches it
            // again.
            ChildrenCardItemsControl.ScrollToRequested 
                += ChildrenCardItemsControl_ScrollToRequested;
            
            foreach (StoryItemModel item in _storyItems)
            {
                item.StepButtonsRowVisibility = false;
            }

            Debug.WriteLine("Scrolling to requested item");
            // For focused items and notion cards with several child items, the children container
            // is scrolled to the item and then back to 0, with a 250 ms pause after each scroll.
            // This runs under _ignoreSourceChange, and all child translations are reset afterward.
            // With one child or none, UpdateScrollViewForOneOrLessChild handles the focus instead.
            if (_storyItems.FocusedStoryItem.IsFocusedItem
                || _storyItems.FocusedStoryItem.IsNotionCard)
            {
                if (ChildrenCardItemsControl.ItemsSource.Count > 1)
                {
                    int index = _storyItems.IndexOf(_storyItems.FocusedStoryItem);
                    // The index is made relative to the first child card. Example: a focused item
                    // at 7 with the first child card at 4 gives 3, so the container scrolls to
                    // three card heights.
                    index = index - _storyItems.IndexOf(_storyItems.Where(si => si.IsChildCard).First());
                    
                    _ignoreSourceChange = true;
                    ChildrenCardItemsControl.GetVisualContainer().ScrollTo(0, _uiCache.UIChildCardCardHeight * index, true);
                    await Task.Delay(250);
                    ChildrenCardItemsControl.GetVisualContainer().ScrollTo(0, 0);
                    await Task.Delay(250);

                    // BatchBegin and BatchCommit group both translation resets into one layout
                    // update per child.
                    ChildrenCardItemsControl.Children.ForEach(
                            ch => {
                                ch.BatchBegin();
                                ch.TranslationX = 0;
                                ch.TranslationY = 0;
                                ch.BatchCommit();
                            });
                    _ignoreSourceChange = false;
                    
                }
                else
                {
                    await UpdateScrollViewForOneOrLessChild(_storyItems.FocusedStoryItem);
                    
                }
            }
            else
            {
                if (_storyItems.FocusedStoryItem.IsStepCard
                    && _storyItems.FocusedStoryItem.IsCheckListDone)
                {
                    await UpdateScrollView();
                }
                else
                {
                    await UpdateScrollView(true, _storyItems.FocusedStoryItem);
                }
            }

            // When the last child control belongs to a pregnancy, or there are fewer than five
            // items, the strip gets its default margin back.
            if (ChildrenCardItemsControl.Children.Count() > 0)
            {
                Microsoft.Maui.Controls.View? childControl 
                    = ChildrenCardItemsControl.Children.Last();

                if (childControl is IStoryItemView itemView 
                    && itemView.BindingContext is StoryItemModel storyItem)
                {
                    if (storyItem.Owner == StoryOwnerType.Pregnancy 
                        || ChildrenCardItemsControl.ItemsSource.Count < 5)
                    {
                        ChildrenCardItemsControl.Margin 
                            = ChildrenCardItemsControl.DefaultMargin;
                    }
                }
            }

            // After this detach, later size changes of _vCollectionView no longer reach
            // VCollectionView_SizeChanged.
            _vCollectionView.SizeChanged -= VCollectionView_SizeChanged;

            if (ChildrenCardItemsControl.Children.Count() > 0)
            {
                Microsoft.Maui.Controls.View? childControl 
                    = ChildrenCardItemsControl.Children.FirstOrDefault();

                // The same margin rule applies to the first control, which also scrolls the strip
                // back to its start without animation.
                if (childControl is IStoryItemView itemView 
                    && itemView.BindingContext is StoryItemModel storyItem)
                {
                    if (storyItem.Owner == StoryOwnerType.Pregnancy 
                        || ChildrenCardItemsControl.ItemsSource.Count < 5)
                    {
                        ChildrenCardItemsControl.Margin 
                            = ChildrenCardItemsControl.DefaultMargin;
                        ChildrenScrollView.ScrollToAsync(0, 0, false);
                    }
                }

                childControl = ChildrenCardItemsControl.Children.LastOrDefault();

                // A last item of the ChildToddler story type raises a page-button tap with
                // CHILD_KEY.
                if (childControl is IStoryItemView itemView1 
                    && itemView1.BindingContext is StoryItemModel si1
                    && si1.StoryType == StoryTypeIdentifier.ChildToddler)
                {
                    PageButtons.RaisePageButtonTapped(AppStartUpView.CHILD_KEY);
                }
            }
            // After a 200 ms pause for layout, the main view scroll and the empty view are
            // recomputed from the new sizes.
            await Task.Delay(200);
            LoadItemsAndScrollToFocusedStoryItem();
            ShowHideChildrenEmptyView();
        }
        else
        {
            ChildrenCardItemsControl.ScrollToRequested -= ChildrenCardItemsControl_ScrollToRequested;
        }
    }
    #endregion Event Handlers

    #region ViewModel Event Handlers

    /// <summary>
    /// Dismisses the checklist-toggled hint. It is ignored while a child date hint is being
    /// presented or when there is no StoryViewModel. Otherwise it clears IsInfoVisible on every
    /// item, clears user input in the view model and moves the hint away.
    /// </summary>
    private void CheckListToggledInfo_EventReceived(object? sender, EventArgs e)
    {
        if (_isPresentingExistingFocusedAction || !(BindingContext is StoryViewModel svm))
        {
            return;
        }
        
        // ToList forces the lazy Select to run; without it, the IsInfoVisible assignments would
        // never execute.
        this.StoryItems.Where(si => si.IsInfoVisible)
            .Select(s => { s.IsInfoVisible = false; return s; })
                .ToList();

        svm.ClearUserInput();
        CheckListToggledInfo_Finished(sender, e);
    }

    /// <summary>
    /// Moves the hint to Y 0 with a length of 1, so it leaves its spot almost at once.
    /// </summary>
    private async void CheckListToggledInfo_Finished(
        object? sender, EventArgs e)
    {
        await _checkListToggledInfo.LayoutTo(
            _checkListToggledInfo.X,
            0,
            easing: Easing.CubicOut,
            length: 1
        );
    }

    /// <summary>
    /// Does the same dismissal for the visit info hint, without the view model check and without
    /// clearing user input.
    /// </summary>
    private void VisitGarriTixInfo_EventReceived(
        object? sender, EventArgs e)
    {
        if (_isPresentingExistingFocusedAction)
        {
            return;
        }

        
        this.StoryItems.Where(si => si.IsInfoVisible)
            .Select(s => { s.IsInfoVisible = false; return s; })
                .ToList();

        VisitGarriTixInfo_Finished(sender, e);
    }

    private async void VisitGarriTixInfo_Finished(object? sender, EventArgs e)
    {
        await _visitGarriTixInfo.LayoutTo(
            _visitGarriTixInfo.X,
            0,
            easing: Easing.CubicOut,
            length: 1
        );
    }

    /// <summary>
    /// Does the same dismissal as the checklist hint, for the date-existing hint.
    /// </summary>
    private void DateExistingInfo_EventReceived(object? sender, EventArgs e)
    {
        if (_isPresentingExistingFocusedAction || !(BindingContext is StoryViewModel svm))
        {
            return;
        }


        this.StoryItems.Where(si => si.IsInfoVisible)
            .Select(s => { s.IsInfoVisible = false; return s; })
                .ToList();

        svm.ClearUserInput();
        DateExistingInfo_Finished(sender, e);
    }

    private async void DateExistingInfo_Finished(object? sender, EventArgs e)
    {
        await _dateExistingInfo.LayoutTo(
                _dateExistingInfo.X,
                0,
                easing: Easing.CubicOut,
                length: 1
            );
    }

    /// <summary>
    /// Reacts to the UF switch by shifting the main scroll position by one header height and hiding
    /// or showing items. Example: a page position of 500 with a header of 350 goes to 850 when the
    /// switch turns on and to 150 when it turns off. The Scrolled handler is detached for the
    /// programmatic scroll and attached again at the end.
    /// </summary>
    private void UF1Switch_Toggled(object sender, ToggledEventArgs e)
    {
        _mainCardScrollView.Scrolled -= MainCardScrollView_Scrolled;

        // Adding the view's Y and removing the action bar height converts the scroll offset into a
        // page position.
        double currentScrollPositionY = _mainCardScrollView.ScrollY 
            + _mainCardScrollView.Y - _uiCache.UIActionBarHeight;

        double headerHeight = _uiCache.UIPregnancyCardHeaderHeight; 

        double newScrollPositionY = currentScrollPositionY 
            + headerHeight;

        // When the switch turns off, twice the header is subtracted, a net shift of one header
        // upward.
        if (e.Value is false)
        {
            newScrollPositionY -= headerHeight * 2;
        }

        _mainCardScrollView.ScrollToAsync(0, newScrollPositionY, false);

        // Items whose version is not UF take IsHidden from the switch value, so turning it on
        // hides them and turning it off shows them.
        StoryItems.Where(
                si => si.Version != StoryVersionIdentifier.UF
                )
                    .ToList()
                        .ForEach(si => si.IsHidden = e.Value);

        // Hiding items can change the child count, so the empty view is re-evaluated.
        ShowHideChildrenEmptyView();

        _mainCardScrollView.Scrolled += MainCardScrollView_Scrolled;
    }

  
    #endregion ViewModel Event Handlers

    /// <summary>
    /// Attaches the collection focus events, the three hint events and the event-center events, and
    /// OnUnloaded detaches each of them. StoryItems must be non-null by the time the page loads, or
    /// the first statement throws.
    /// </summary>
    protected override void OnLoaded()
    {
        this.StoryItems.FocusedStoryItemChanging += HandleFocusedStoryItemChanging;
        this.StoryItems.FocusedStoryItemChanged += HandleFocusedStoryItemChanged;

        _dateExistingInfo.EventReceived += DateExistingInfo_EventReceived;
        _checkListToggledInfo.EventReceived += CheckListToggledInfo_EventReceived;
        _visitGarriTixInfo.EventReceived += VisitGarriTixInfo_EventReceived;

        _eventCenter.InputReceived 
            += EventCenter_InputReceived;
        _eventCenter.CancelInputReceived 
            += EventCenter_CancelInputReceived;
        _eventCenter.SetResetStep 
            += EventCenter_SetResetStep;

        // The empty view's avatar is set on each load.
        _childrenEmptyView.SetChildAvatar();

        base.OnLoaded();
    }

    /// <summary>
    /// Detaches everything OnLoaded attached, plus the main scroll view's request and Scrolled
    /// handlers; removing a handler that is not attached has no effect.
    /// </summary>
    protected override void OnUnloaded()
    {
        base.OnUnloaded();

        this.StoryItems.FocusedStoryItemChanging 
            -= HandleFocusedStoryItemChanging;
        this.StoryItems.FocusedStoryItemChanged 
            -= HandleFocusedStoryItemChanged;

        _dateExistingInfo.EventReceived 
            -= DateExistingInfo_EventReceived;

        _checkListToggledInfo.EventReceived 
            -= CheckListToggledInfo_EventReceived;

        _visitGarriTixInfo.EventReceived 
            -= VisitGarriTixInfo_EventReceived;

        _eventCenter.InputReceived 
            -= EventCenter_InputReceived;

        _mainCardScrollView.ScrollToRequested 
           -= MainCardScrollView_ScrollRequested;
        _mainCardScrollView.Scrolled 
            -= MainCardScrollView_Scrolled;

        _eventCenter.CancelInputReceived 
            -= EventCenter_CancelInputReceived;
        _eventCenter.SetResetStep 
            -= EventCenter_SetResetStep;

    }

    /// <summary>
    /// Handles a step being set or reset. It finds the story item grid above the sender and, for a
    /// step item, waits for the step's button row to appear or disappear. A focused step also
    /// resets the first SwipeView among the grid's logical children and, with fewer than four
    /// items, scrolls the children strip back to its start. Exceptions inside the try are only
    /// written to debug output.
    /// </summary>
    private async void EventCenter_SetResetStep(object? sender, EventArgs e)
    {
        // The cast of sender to Element runs before the try block, so a sender that is not an
        // Element throws out of the handler.
        Microsoft.Maui.Controls.Grid? storyItemGrid 
            = GetStoryItemTopMostView(
                    (Element)sender, true);

        if (storyItemGrid is not null 
         && storyItemGrid.BindingContext is StepStoryItemModel stepStoryItem)
        {
            try
            {
                if (stepStoryItem.IsFocused)
                {
                    await WaitStepButtonsRowAppearedAsync(stepStoryItem);

                    foreach (Microsoft.Maui.Controls.View? v in storyItemGrid.LogicalChildren)
                    {
                        if (v is Microsoft.Maui.Controls.SwipeView swipeView)
                        {
                            await swipeView.ResetAsync();
                            break;
                        }
                    }

                    if (this.StoryItems is StoryItemCollection storyItems 
                        && storyItems.Count < 4)
                    {
                        await ChildrenScrollView.ScrollToAsync(0, 0, true);
                    }
                }
                else
                {
                    await WaitStepButtonsRowDisappearAsync(stepStoryItem);
                }

                // The step's focus state is recorded after the wait has finished.
                _arrowsFocused = stepStoryItem.IsFocused;
                
            } 
            catch (Exception ex)
            {
                Debug.WriteLine($"SetResetStep exception: {ex.Message}");
            }
            
        }
    }

    /// <summary>
    /// Handles an item asking for input. It scrolls to the item's grid, waits 300 ms, and presents
    /// the hint that matches its UserInputType with both Scrolled handlers detached, so the hint's
    /// own scrolling does not change arrow visibility. Items that do not need input have their
    /// input and info flags cleared. Exceptions are only written to debug output.
    /// </summary>
    private async void EventCenter_InputReceived(object? sender, EventArgs e)
    {
        Microsoft.Maui.Controls.Grid? storyItemGrid 
            = GetStoryItemTopMostView(
                    (Element)sender, true);

        if (storyItemGrid is not null 
            && storyItemGrid.BindingContext is StoryItemModel storyItem)
        {
            try
            {
                if (storyItem.NeedsUserInput)
                {
                    int itemCardID = storyItem.CardID;

                    // A CardID of 0 selects the main view with the grid's Y less the arrow-row
                    // height. Any other CardID selects the children strip with the grid's X. Both
                    // targets are passed as the vertical value.
                    await this.ScrollViewScrollToAsync(
                        itemCardID != 0 ? ChildrenScrollView : _mainCardScrollView, 0,
                        itemCardID != 0 ? storyItemGrid.X : (double)storyItemGrid.Y - (double)_uiCache.UIPregnancyCardArrowButtonsHeight,
                        500);
                    await Task.Delay(300);

                    _mainCardScrollView.Scrolled -= MainCardScrollView_Scrolled;
                    ChildrenScrollView.Scrolled -= ChildrenScrollView_Scrolled;

                    switch ((UserInputType)storyItem.UserInputType)
                    {
                        case UserInputType.DateInput:
                            // Date inputs connected to age-related items get no hint.
                            if (!storyItem.IsConnectedToAgeRelated)
                            {
                                _dateInfoInputloader.BindingContext = storyItem;
                                // useCommonHint is true unless the item is a focused pregnancy
                                // item or a child card title. Example: a non-title child card
                                // gives true, and a focused pregnancy item gives false.
                                await PresentDateExistingMessageHint(storyItem.IsPregnancyCard, (!storyItem.IsPregnancyCard || !storyItem.IsFocusedItem) && !storyItem.IsChildCardTitle);
                            }
                            
                            break;
                        case UserInputType.CheckListItemCheck:
                            await PresentCheckListToggledMessageHint(storyItem, ((!storyItem.IsPregnancyCard || !storyItem.IsFocusedItem) && !storyItem.IsChildCardTitle));
                            break;
                        // Team options and every other input type show no hint.
                        case UserInputType.TeamOptions:
                            break;
                        default:
                            break;
                    }

                    // The Scrolled handlers are attached again only after the hint has been
                    // presented.
                    _mainCardScrollView.Scrolled += MainCardScrollView_Scrolled;
                    ChildrenScrollView.Scrolled += ChildrenScrollView_Scrolled;
                }
                else
                {
                    storyItem.NeedsUserInput = false;
                    storyItem.IsInfoVisible = false;
                }

            }
            catch (Exception ex)
            {
                Debug.WriteLine($"PresentHint exception: {ex.Message}");
            }
        }
    }


    /// <summary>
    /// When input is cancelled, scrolls the main view back toward its top over 100 ms, provided the
    /// sender's grid carries a StoryItemModel.
    /// </summary>
    private async void EventCenter_CancelInputReceived(object? sender, EventArgs e)
    {
        Microsoft.Maui.Controls.Grid? storyItemGrid 
            = GetStoryItemTopMostView(
                    (Element)sender, true);

        if (storyItemGrid is not null 
            && storyItemGrid.BindingContext is StoryItemModel storyItem)
        {
            await ScrollViewScrollToAsync(_mainCardScrollView,
                        0, 0, 100
                );
        }
    }

    /// <summary>
    /// Forwards an image error to the nearest canvas. The target is the source's parent when that
    /// is an ICanvasView; otherwise the grandparent is cast to one, and the cast throws if it is
    /// not. The source is passed on, cast to IElementEx.
    /// </summary>
    private void OnStoryImageError(object sender, StoryCanvas.ErrorEventArgs e)
    {
        StoryCanvas.ICanvasView target;
        StoryCanvas.IView? view 
            = e.Source as StoryCanvas.IView;

        if (view.Parent is StoryCanvas.ICanvasView canvasView)
        {
            target = canvasView;
        }
        else
        {
            target = (StoryCanvas.ICanvasView)view.Parent.Parent;
        }

        target?.OnError(e.Error, (StoryCanvas.IElementEx)view);
    }
}
