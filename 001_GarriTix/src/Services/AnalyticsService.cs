/*
 * Sends analytics events, user properties and screen views to Firebase Analytics through
 * CrossFirebaseAnalytics.Current. The two shorter LogEvent overloads both end in the dictionary
 * overload, so every custom event takes one path to Firebase. Screen views are logged as
 * "screen_view" events, with "ViewModel" removed from the screen name. It also checks whether a
 * view-model name is in a fixed set of tab pages.
 */
using Plugin.Firebase.Analytics;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services;

public class AnalyticsService : IAnalyticsService
{
    public void LogEvent(string eventId)
    {
        // Passes null as the parameter dictionary, so the event is logged with no parameters.
        LogEvent(eventId, null);
    }

    public void LogEvent(string eventId, string paramName, string value)
    {
        var parameters = new Dictionary<string, object>() { { paramName, value } };
        LogEvent(eventId, parameters);
    }

    public void LogEvent(string eventName, IDictionary<string, object> parameters)
    {
        CrossFirebaseAnalytics.Current.LogEvent(eventName, parameters);
    }

    public void SetUserProperty(string name, string value)
    {
        // Only the name is checked; a null or empty value is still passed to Firebase.
        if (string.IsNullOrEmpty(name)) return;
        CrossFirebaseAnalytics.Current.SetUserProperty(name, value);
    }

    public void SetCurrentScreen(string screenName, string screenClass)
    {
        // Replace removes every occurrence, so "StoryViewModel" is logged as "Story"; a null
        // screenName throws here.
        var parameters = new Dictionary<string, object>
        {
            { "screen_name", screenName.Replace("ViewModel", "") },
            { "screen_class", screenClass }
        };
        CrossFirebaseAnalytics.Current.LogEvent("screen_view", parameters);
    }

    public bool IsTabbedPageViewModel(string viewModelName)
    {
        // Exact, case-sensitive string comparison against six names.
        return viewModelName == "StoryViewModel" ||
               viewModelName == "StagesViewModel" ||
               viewModelName == "StagesViewModelV2" ||
               viewModelName == "ScannerViewModel" ||
               viewModelName == "PhotoBooksViewModel" ||
               viewModelName == "HamburgerMenuViewModel";
    }
}
