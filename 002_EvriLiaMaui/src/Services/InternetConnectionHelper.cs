/*
 * Reports network state from MAUI Connectivity and, when asked, alerts the user that the
 * connection is missing, at most once per five seconds across all instances.
 */
using EvriLia.Shared.Resources.Translations;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Maui.Services;

public class InternetConnectionHelper : IInternetConnectionHelper
{
    private static DateTime lastMessage;

    public bool InternetAccess()
    {
        return Connectivity.NetworkAccess == NetworkAccess.Internet;
    }

    public bool InternetAccess(IDialogService dialogService, bool showError = true)
    {
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            return true;
        }
        else if (showError)
        {
            // lastMessage holds the end of the quiet period; within it false is returned with no
            // alert.
            if (lastMessage > DateTime.Now)
            {
                return false;
            }
            dialogService.ShowAlertAsync(TmResources.Internet_Connection_Missing, null!, TmResources.Ok);
            lastMessage = DateTime.Now.AddSeconds(5);
        }
        return false;
    }

    public bool OnWifi()
    {
        // True whenever WiFi is among the active profiles, even if others are active too.
        if (Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
        {
            return true;
        }

        return false;
    }
}
