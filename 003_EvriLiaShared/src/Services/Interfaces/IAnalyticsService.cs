/*
 * Contract for analytics: events with no parameters, one parameter or many, user properties, the
 * current screen, and a check on view model names.
 */
namespace EvriLia.Shared.Services.Interfaces;

public interface IAnalyticsService
{
	void LogEvent(string eventId);
	void LogEvent(string eventId, string paramName, string value);
	void LogEvent(string eventName, IDictionary<string, object> parameters);
	void SetUserProperty(string name, string value);
	void SetCurrentScreen(string screenName, string screenClass);
	bool IsTabbedPageViewModel(string viewModelName);
}
