/*
 * Shows a document by pointing a web view at a URL that arrives as the "Path" navigation query
 * value. ApplyQueryAttributes stores that value in test and sets it on PdfViewer right away if the
 * viewer is already assigned. ShowCommand sets the stored value again later, for when PdfViewer is
 * attached after the query arrived. CloseCommand removes the modal page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls;
using EvriLia.Maui.Controls;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace EvriLia.Maui.ViewModels;

public class PdfViewModel : BaseViewModel
{
    public TmExtendedWebView? PdfViewer;

    private string test = "";

    public PdfViewModel(
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions)
        : base(dialogService,
            analyticsService,
            internetConnectionHelper,
            logService,
            platformFunctions)
    {
    }

    /// <summary>
    /// Each read of this property builds a new RelayCommand.
    /// </summary>
    public ICommand CloseCommand => new RelayCommand(async () => await CloseAsync());

    public ICommand ShowCommand => new RelayCommand(ShowAsync);

    private void ShowAsync()
    {
        if (PdfViewer != null)
        {
            PdfViewer.Source = new UrlWebViewSource {Url = test};
        }
    }

    private async Task CloseAsync()
    {
        await RemoveModalPageAsync();
    }

    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // An empty query changes nothing and is not passed to the base class.
        if (query.Count > 0)
        {
            var path = query["Path"] as string;
            if (path != null)
            {
                // Kept so ShowAsync can apply the path once PdfViewer is set.
                test = path;

                if (PdfViewer != null)
                {
                    PdfViewer.Source = new UrlWebViewSource {Url = path};
                }
            }

            base.ApplyQueryAttributes(query);
        }
    }
}
