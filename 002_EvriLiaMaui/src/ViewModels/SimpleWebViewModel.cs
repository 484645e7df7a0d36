/*
 * Holds the address for a web view screen: it starts from the backend's site URL and is replaced
 * by a "Url" navigation parameter when one is given.
 */
using EvriLia.Shared;
using EvriLia.Shared.Models;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.ViewModels;

namespace EvriLia.Maui.ViewModels;

public class SimpleWebViewModel :
    BaseViewModel
{
    #region private members

    /// <summary>
    /// Falls back to an empty address when no backend status is loaded at the time the view model
    /// is created.
    /// </summary>
    string source = BramezoGlobals.BackendStatus != null ? BramezoGlobals.BackendStatus.SiteUrl : "";

    #endregion

    public SimpleWebViewModel(
        IDialogService dialogService,
        IAnalyticsService analyticsService,
        IInternetConnectionHelper internetConnectionHelper,
        ILogService logService,
        IPlatformFunctions platformFunctions) :
        base(dialogService, analyticsService, internetConnectionHelper, logService, platformFunctions)
    {
    }

    #region Properties
    public string Source
    {
        get => source;
        set => SetProperty(ref source, value);
    }

    #endregion

    #region Lifecycle
    public override void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        if (query.Count > 0)
        {
            // If a non-empty query has no "Url" key, the indexer throws; null, non-string or empty
            // values keep the default address.
            if (query["Url"] is string source)
            {
                if (!string.IsNullOrEmpty(source))
                {
                    this.Source = source;
                }
            }

            base.ApplyQueryAttributes(query);
        }
    }
    #endregion


}
