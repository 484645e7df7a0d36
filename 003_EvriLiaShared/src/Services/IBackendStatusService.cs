/*
 * Contract for a backend status check that returns a BackendStatus wrapped in a Result;
 * queryIncludesParams defaults to true.
 */
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Models;

namespace EvriLia.Shared.Services;

public interface IBackendStatusService
{
	Task<Result<BackendStatus>> CheckBackEndServiceAsync(BackendStatusSettings backendStatusSettings, Dictionary<string, string> defaultRequestHeaders, Dictionary<string, string> parameters, Version currentAppInfoVersion, bool queryIncludesParams = true);
}
