/*
 * Code-behind for a photo-book page editor. The constructor builds the edit view model, routes its
 * view updates to the Shell navigation bar settings, binds it, and starts loading without waiting.
 * On the first content size change, the page copies the size of the nearest measured ancestor
 * layout onto the selected inset. Choosing the second tab navigates to the products page.
 */
using GarriTix.Services;
using GarriTix.Services.ApiService.Entities;
using GarriTix.Services.ApiService.Models;
using GarriTix.Services.BrivanoLogging;
using GarriTix.Services.ViewModels;
using GarriTix.Utils;
using GarriTix.ViewModels;
using Microsoft.Maui.Graphics;
using EvriLia.Maui.Custom;
using EvriLia.Maui.Views;
namespace GarriTix.Views.PhotoBook;

public partial class MyProductsPageEditView : BaseContentPage
{
    private MyProductsEditViewModel _viewModel;
    private readonly CarouselViewCommandParam _param;

    public MyProductsPageEditView(CarouselViewCommandParam param,CatalogFilesEntity.Item item) : base()
    {
        InitializeComponent();

        _param = param;

        _viewModel = new MyProductsEditViewModel(param,item)
        .UpdateView((h) =>
        {
            Shell.SetNavBarIsVisible(this, h.ShowNavigationBar);
            Shell.SetBarBackgroundColor(this, h.NavigationBarBackgroundColor);
            Shell.SetTitleColor(this, h.NavigationBarTextColor);
            Shell.SetBackgroundColor(this, h.NavigationBarTextColor);
        })
            .DisableLoadingIndicatorTemporarily()
            .EnableLoadingIndicator()
            .AsBaseContentPage(this);

        BindingContext = _viewModel;
        Load().ConfigureAwait(false);
    }

    /// <summary>
    /// Init is awaited before LoadOrder, so the order is only loaded once initialization has
    /// finished.
    /// </summary>
    private async Task Load()
    {
        await _viewModel.Init();
        await _viewModel.LoadOrder();
    }

    /// <summary>
    /// True until the first size change has been handled. The loop below clears it, so later size
    /// changes return at once.
    /// </summary>
    private bool sizeSet = true;

    private void OnContentSizeChanged(object sender, EventArgs e)
    {
        if (!sizeSet)
        {
            return;
        }
        Layout parent = (Layout)((Layout)sender).Parent;
        bool adjusted = false;
        // Climbs the ancestors while a size is negative, which means not yet measured, and
        // invalidates each one. For example, a parent that is -1 wide passes the check to its own
        // parent.
        while (!adjusted)
        {
            if (parent.Width < 0 || parent.Height < 0)
            {
                parent.InvalidateMeasureNonVirtual(Microsoft.Maui.Controls.Internals.InvalidationTrigger.MeasureChanged);
                parent = (Layout)((Layout)parent).Parent;
            }
            else
            {
                var width = parent.Width;
                var height = parent.Height;
                // Pins the measured size as explicit requests, so later layout passes keep the
                // parent and the inset at the same size.
                parent.WidthRequest = width;
                parent.HeightRequest = height;
                _viewModel.SelectedInset.WidthRequest = width;
                _viewModel.SelectedInset.HeightRequest = height;
                _viewModel.SelectedInset.Size = new Size(width, height);
                adjusted = true;
            }
            sizeSet = false;
        }
    }

    async void TabControlItem_OnSelected(object? sender, EventArgs e)
    {
        try
        {
            // Index 0 keeps the current page. Index 1 queues the Shell navigation on the main
            // thread, and the event handler returns without waiting for it.
            switch (TabControlItem.SelectedIndex)
            {
                case 0:
                    break;
                case 1:
                    MainThread.BeginInvokeOnMainThread(async () => { await Shell.Current.GoToAsync(nameof(Route.MyProductsPageView)); });
                    break;
            }
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
        }
    }
}
