/*
 * Drives a parenting article library screen that has two modes: browsing articles by tab
 * (Pregnancy, Baby, Toddler) and free-text search. On first appearance the member's youngest child
 * picks the starting tab, and SelectedTabAsync marks that tab and reloads ArticlesList for its
 * scope. A search switches IsBrowserMode off and fills ArticleHitList instead, and resetting
 * switches back. ShowArticleAsync reads IsBrowserMode to decide whether the tapped item is a
 * browsed Article, passed on as is, or a search hit that must first be resolved through the
 * related-article API before navigating to "ArticleView".
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

using Acr.UserDialogs;

using CommunityToolkit.Mvvm.Input;

using GarriTix.Helpers;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService;
using GarriTix.Services.ApiService.Models;

using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace GarriTix.ViewModels.Article;

public class ArticleLibraryViewModel : BaseViewModel
{
    public ICommand RefreshArticlesCommand { get; set; }
    public ICommand ShowArticleCommand { get; set; }

    /// <summary>
    /// The getter builds a new command on each read, so every binding gets its own instance.
    /// </summary>
    public ICommand SelectedTabCommand => new RelayCommand<StandardTabModel>(async e => await SelectedTabAsync(e));

    public StandardTabModel SelectedTab
    {
        get => _selectedTab;
        set => SetProperty(ref _selectedTab, value);
    }

    public static Color MenuBackgroundColor => AppColors.Primary800Color;

    public ObservableCollection<ArticlesInCategory> ArticlesList
    {
        get => _articlesList;
        set => SetProperty(ref _articlesList, value);
    }

    public ObservableCollection<StandardTabModel> ArticleTabMenuItems
    {
        get => _articleTabMenuItems;
        set => SetProperty(ref _articleTabMenuItems, value);
    }

    /// <summary>
    /// Tab choice depends on the index order built in the constructor: 0 Pregnancy, 1 Baby, 2
    /// Toddler. With no user id or no children nothing is selected, and no articles load until the
    /// user taps a tab.
    /// </summary>
    private async Task SelectTabYoungestChild()
    {
        if (memberService.GetUserDetails().GbwUserId != 0 &&
            memberService.GetUserDetails().Children.Count > 0)
        {
            // Sorting by BirthDate descending puts the latest birth date first, which is the
            // youngest child.
            Children youngestChild = memberService.GetUserDetails().Children
                .OrderByDescending(s => s.BirthDate)
                .First();

            // A child whose birth date equals the pregnancy due date is the expected baby, so the
            // Pregnancy tab is shown.
            if (youngestChild.BirthDate == memberService.GetUserDetails().PregnancyDueDate)
            {
                await SelectedTabAsync(ArticleTabMenuItems[0]);
            }
            else if (DateFunctions.CalculateYourAgeInMonthsWithDecimals(youngestChild.BirthDate, DateTime.Now) < 18) //If youngest child is younger than 18 months, show Baby view.
            {
                // For example, a child born 10 months ago gives about 10 months, which is below
                // 18, so the Baby tab is picked; at 24 months the Toddler tab is picked.
                await SelectedTabAsync(ArticleTabMenuItems[1]);
            }
            else
            {
                await SelectedTabAsync(ArticleTabMenuItems[2]);
            }
        }
    }

    private async Task SearchAsync()
    {
        // The IsNullOrWhiteSpace check also covers null and empty, so a query of only spaces never
        // reaches the server.
        if (!string.IsNullOrEmpty(SearchQuery) && !string.IsNullOrWhiteSpace(SearchQuery))
        {
            await SearchArticle();
        }

        await Task.FromResult(true);
    }

    /// <summary>
    /// A null argument keeps the current tab and only reloads it. An argument that is not a
    /// StandardTabModel makes the "as" cast yield null, which clears SelectedTab, and the reload
    /// then returns early.
    /// </summary>
    public async Task SelectedTabAsync(object e)
    {
        if (e != null)
        {
            SelectedTab = e as StandardTabModel;
        }

        if (SelectedTab != null)
        {
            LogService.ConsoleWriteLineDebug("SelectedTabAsync " + SelectedTab.Scope.ToString());
            SelectedTab.IsSelected = true;
        }

        if (SelectedTab != null)
        {
            // Other tabs are cleared by Name, so the tabs must have distinct names for exactly one
            // to stay highlighted.
            foreach (var item in ArticleTabMenuItems.Where(w => w.Name != SelectedTab.Name))
            {
                item.IsSelected = false;
            }
        }

        await RefreshArticlesAsync();
    }

    private async Task RefreshArticlesAsync()
    {
        // The IsLoading guard drops refresh requests made while one is already running, for
        // example a pull-to-refresh during a tab switch.
        if (IsLoading || SelectedTab == null)
            return;

        IsLoading = true;

        if (SelectedTab != null)
        {
            LogService.ConsoleWriteLineDebug("RefreshArticlesAsync " + SelectedTab.Scope.ToString());

            IsRefreshing = true;
            Result<LibraryArticles> response = await clubAppArticleLibrary.LibraryArticles(scope: SelectedTab.Scope);
            IsRefreshing = false;
            IsLoading = false;

            if (response != null &&
            response.WasSuccessful &&
            response.Model != null)
            {
                // On success the whole collection is replaced, not merged, so the list shows only
                // the current tab's scope.
                ArticlesList = new ObservableCollection<ArticlesInCategory>(response.Model.articlesInCategory);
            }
            else
            {
                await DialogService.ShowAlertAsync(response.ErrorMessage, AppResources.Server_Error, AppResources.Ok);
            }
        }
    }

    private async Task ShowArticleAsync(object e)
    {
        // The item type depends on the mode: browse lists hold Article objects and search lists
        // hold ArticleHit objects. A cast to the wrong type throws InvalidCastException.
        if (IsBrowserMode)
        {
            GarriTix.Services.ApiService.Models.Article article = (GarriTix.Services.ApiService.Models.Article)e;

            await GoToAsync("ArticleView", new Dictionary<string, object>()
            {
                { "Article", article }
            });
        }
        else
        {
            ArticleHit hit = (ArticleHit)e;

            using (ProgressDialog progressDialog = (ProgressDialog)DialogService.GetProgress(""))
            {
                // A search hit carries only an Id, so the full article is fetched as a one-element
                // related-article lookup and the first result is passed on.
                Result<List<RelatedArticle>> response = await clubAppRelatedArticle.RelatedArticleIds(new List<int>(1) { hit.Id });

                if (response != null &&
                response.WasSuccessful &&
                response.Model != null)
                {
                    await GoToAsync("ArticleView", new Dictionary<string, object>()
                    {
                        { "RelatedArticle", response.Model.First() }
                    });
                }
                else
                {
                    await DialogService.ShowAlertAsync(response.ErrorMessage, AppResources.Server_Error, AppResources.Ok);
                }
            }
        }
    }

    public override async Task OnAppearingAsync()
    {
        // Only the first appearance picks a tab automatically, so a tab the user chose survives
        // returning to the page.
        if (FirstTimeAppearing)
        {
            await SelectTabYoungestChild();
        }
    }

    private readonly IClubAppArticleLibrary clubAppArticleLibrary;
    private readonly IClubAppRelatedArticle clubAppRelatedArticle;
    private readonly IMemberService memberService;

    private ObservableCollection<ArticlesInCategory> _articlesList = new();
    private ObservableCollection<StandardTabModel> _articleTabMenuItems = new();
    private StandardTabModel _selectedTab;

    private string _searchQuery = "";
    private string _searchResultCountText = "";
    private bool _clearIsVisible;
    private bool _isBrowserMode = true;
    private ObservableCollection<ArticleHit> _articleHitList = new();

    public ArticleLibraryViewModel(IClubAppRelatedArticle clubAppRelatedArticle,
                                   IClubAppArticleLibrary clubAppArticleLibrary,
                                   IMemberService memberService,
                                   IDialogService dialogService,
                                   IAnalyticsService analyticsService,
                                   IInternetConnectionHelper internetConnectionHelper,
                                   ILogService logService,
                                   IPlatformFunctions platformFunctions)
            : base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
        ShowNavbarBackButton = true;
        this.clubAppArticleLibrary = clubAppArticleLibrary;
        this.memberService = memberService;
        this.clubAppRelatedArticle = clubAppRelatedArticle;

        ArticleTabMenuItems = new ObservableCollection<StandardTabModel>();

        // Synchronization is registered for the collection created on the line above.
        BindingBase.EnableCollectionSynchronization(ArticleTabMenuItems, null, ObservableCollectionCallback);

        // These two commands are built once here, unlike the expression-bodied commands, which are
        // rebuilt on each read.
        ShowArticleCommand = new Command<object>(async e => await ShowArticleAsync(e));

        RefreshArticlesCommand = new Command(async () => await RefreshArticlesAsync());

        if (memberService.GetUserDetails().HasPregnancyAndChildLessThanFourYears(memberService.GetUserDetails()))
        {
            // The tab order set here is relied on by the index-based picks in
            // SelectTabYoungestChild.
            ArticleTabMenuItems = new()
            {
                new StandardTabModel { Name = AppResources.Pregnant, Scope = (int)ArticleCategories.Pregnancy, IsSelected = false },
                new StandardTabModel { Name = AppResources.Baby, Scope = (int)ArticleCategories.Baby, IsSelected = false },
                new StandardTabModel { Name = AppResources.Toddler, Scope = (int)ArticleCategories.Toddler, IsSelected = false }
            };

            return;
        }

        ArticleTabMenuItems = new()
        {
            new StandardTabModel { Name = AppResources.Pregnant, Scope = (int)ArticleCategories.Pregnancy, IsSelected = false },
            new StandardTabModel { Name = AppResources.Baby, Scope = (int)ArticleCategories.Baby, IsSelected = false },
            new StandardTabModel { Name = AppResources.Toddler, Scope = (int)ArticleCategories.Toddler, IsSelected = false }
        };
    }

    public ICommand SearchCommand => new Command(async _ => await SearchAsync());

    public ICommand ResetSearchCommand => new Command(ResetSearchAsync);

    public string SearchQuery
    {
        get => _searchQuery;
        set
        {
            SetProperty(ref _searchQuery, value);
            // The clear button's visibility follows the query text, so it is shown for any
            // non-empty text, including spaces only.
            ClearIsVisible = !string.IsNullOrEmpty(_searchQuery);
        }
    }

    public string SearchResultCountText
    {
        get => _searchResultCountText;
        set => SetProperty(ref _searchResultCountText, value);
    }

    public bool ClearIsVisible
    {
        get => _clearIsVisible;
        set => SetProperty(ref _clearIsVisible, value);
    }

    public bool IsBrowserMode
    {
        get => _isBrowserMode;
        set => SetProperty(ref _isBrowserMode, value);
    }

    public ObservableCollection<ArticleHit> ArticleHitList
    {
        get => _articleHitList;
        set => SetProperty(ref _articleHitList, value);
    }

    /// <summary>
    /// Returning to browse mode hides the search results without clearing ArticleHitList.
    /// </summary>
    void ResetSearchAsync()
    {
        SearchQuery = string.Empty;
        IsBrowserMode = true;
    }

    async Task SearchArticle()
    {
        ProgressDialog dlg = (ProgressDialog)DialogService.GetProgress("");

        try
        {
            // The view switches to search mode and the old hits are cleared before the request, so
            // stale results never show while it runs.
            IsBrowserMode = false;
            ArticleHitList = new ObservableCollection<ArticleHit>();
            // Only the first page is requested, up to 30 hits from offset 0.
            Result<SearchArticleResponse> response = await clubAppArticleLibrary.Search(new SearchArticleRequest()
            {
                Query = SearchQuery,
                Offset = 0,
                PageSize = 30
            });

            if (response != null && response.WasSuccessful && response.Model != null)
            {
                ArticleHitList = new ObservableCollection<ArticleHit>(response.Model.Articles);
                // The count shown is the number of hits returned in this page, at most 30.
                SearchResultCountText = string.Format(AppResources.Your_Search_Returned_No_Results, response.Model.Articles.Count);
            }
            else
            {
                IsRefreshing = false;
                await DialogService.ShowAlertAsync(response.ErrorMessage, AppResources.Server_Error, AppResources.Ok);
            }
        }
        finally
        {
            // Running in finally closes the progress dialog even if the request throws.
            dlg?.Dispose();
        }
    }
}
