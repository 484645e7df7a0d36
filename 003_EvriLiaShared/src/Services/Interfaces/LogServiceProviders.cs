/*
 * Identifies a logging backend by number, with None as 0, the default value.
 */
namespace EvriLia.Shared.Services.Interfaces;

public enum LogServiceProviders
{
    None = 0,
    AppCenter = 1,
    Sentry = 2,
    NewRelic = 3,
    Firebase = 4,
}
