/*
 * Keeps preference key names used within this assembly, such as the analytics first-run flag.
 */
namespace EvriLia.Maui;

internal static class PreferencesConst {

    public const string AppFirstTimeRunForAnalytics = "app_first_time_run_for_analytics";
}
