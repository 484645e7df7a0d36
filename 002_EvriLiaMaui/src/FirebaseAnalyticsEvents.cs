/*
 * Holds the Firebase analytics event name constants used inside this assembly.
 */
namespace EvriLia.Maui;

internal static class FireBaseAnalyticsEvents {

    public const string AppFirstTimeRunOnDevice = "AppFirstTimeRunOnDevice";

}
