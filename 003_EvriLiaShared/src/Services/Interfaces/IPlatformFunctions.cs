/*
 * Declares the platform services that shared code calls. These cover page navigation (push, pop,
 * modal, and routes by string with optional animation and an argument dictionary), plain and
 * secure key-value storage, device and app identifiers, keeping the screen on, and composing
 * email. Pages are passed as object and routes as string, so callers name no concrete page type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvriLia.Shared.Services.Interfaces;

public interface IPlatformFunctions
{
    Task<bool> GoBack();
    Task<bool> GoBackAsync(Dictionary<string, object> dic);
    void RemovePreviousPage();
    Task RemoveModalPageAsync();
    void OnNavigatedTo(object args);
    Task PushModal(object page);
    Task GoToAsync(string page);
    Task PushModal(object page, bool animated);
    Task GoToAsync(string page, bool animated);
    Task GoToAsync(string page, Dictionary<string, object> dic);
    Task GoToAsync(string page, bool animated, Dictionary<string, object> dic);
    /// <summary>
    /// Returns a plain bool rather than a Task, so the result is available as soon as the call
    /// returns.
    /// </summary>
    bool GoToRootViewAsync(string page);
    Task ReplaceRootViewAsync(object page, int index = 0);
    string AppVersionInfo();
    /// <summary>
    /// Each entry pairs a string with a DateTime, and the setter lets callers replace the whole
    /// list.
    /// </summary>
    List<Tuple<string, DateTime>> DestructViewsList { get; set; }
    Task SetSecureStorageAsync(string key, string value);
    Task<string> GetSecureStorageAsync(string key, string defaultValue);
    string GetDeviceId();
    string GetPreferences(string key, string defaultValue);
    void SetPreferences(string key, string value);
    /// <summary>
    /// The overload is picked by the default value's type: GetPreferences(key, 0) binds to the int
    /// version and returns int. A literal null default can only bind to the string version.
    /// </summary>
    int GetPreferences(string key, int defaultValue);
    void SetPreferences(string key, int value);
    DateTime GetPreferences(string key, DateTime defaultValue);
    void SetPreferences(string key, DateTime value);
    bool GetPreferences(string key, bool defaultValue);
    void SetPreferences(string key, bool value);
    /// <summary>
    /// Async reads exist only for string and DateTime; other types use the synchronous overloads.
    /// </summary>
    Task<string> GetPreferencesAsync(string key, string defaultValue);
    Task<DateTime> GetPreferencesAsync(string key, DateTime defaultValue);
    void KeepScreenOn(bool keepScreenOn);
    Task ComposeEmail(string subject, string body, List<string> to, List<string> cc, List<string> bcc);
    Task OpenEmailClient();
}
