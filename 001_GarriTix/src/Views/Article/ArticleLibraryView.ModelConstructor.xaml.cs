/*
 * Builds the article library page from its view model, keeps static templates that wrap carousel
 * views in draggable cells, and opens a menu popup over the window when the header's menu button
 * is invoked.
 */
using GarriTix.Controls;
using Sharpnado.CollectionView;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Article;

public partial class ArticleLibraryView : BaseContentPage
{
	private static readonly DataTemplate ArticleCaruselTemplate = new(() => new DraggableViewCell
	{
		View = new ArticleCaruselView()
	});

	private static readonly DataTemplate ArticlePopularCaruselTemplate = new(() => new DraggableViewCell
	{
		View = new ArticlePopularCaruselView()
	});

	public ArticleLibraryView(ArticleLibraryViewModel model) : base(model)
	{
		InitializeComponent();

		HeaderView.OnMenuButtonInvoked += (sender, e) => ShowMenu();
	}

	private void ShowMenu()
	{
		var hideMenu = GetWindow();

		hideMenu.HideContent(this);

		// The popup receives a callback that hides the overlay again.
		var popup = new MenuPopupControl(ViewModel!.MenuModels, () => { hideMenu.HideOverlayContent(); });

		hideMenu.ShowOverlayContent(popup, new MenuPopupLayoutManager());
	}
}
