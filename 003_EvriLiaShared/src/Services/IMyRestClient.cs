/*
 * Declares the REST client contract that callers depend on: settings and token handling, then
 * async methods for each HTTP verb. Every call returns a Result wrapper, so callers check
 * WasSuccessful and then read Model or ErrorMessage. The verb methods share an optional shape: a
 * query, body data for the write verbs, extra parameters, an authorization-header switch that
 * defaults to on, and a request type number that defaults to 2 for GET and to 1 for every other
 * verb.
 */
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Models;

namespace EvriLia.Shared.Services;

/// <summary>
/// The app's REST client (MyRestClient), as its callers use it.
/// </summary>
public interface IMyRestClient
{
	ApiSettings ApiSettings { get; set; }

	Task<bool> ReInit();

	Task<Result<bool>> UpdateToken(Dictionary<string, string> defaultRequestHeaders);

	void ClearCookieContainer();

	bool RemoveTokens();

	Task<Result<T>> ExecuteGetAsync<T>(string query, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 2);

	/// <summary>
	/// The two-type form adds T2 and an optional AutoMapper MapperConfiguration, and its Result
	/// still carries T.
	/// </summary>
	Task<Result<T>> ExecuteGetAsync<T, T2>(string query, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 2,
		AutoMapper.MapperConfiguration autoMapperConfiguration = null);

	/// <summary>
	/// The Bool variants return Result&lt;bool&gt; instead of a caller-chosen model type. DELETE
	/// defaults to request type 1, like the write verbs.
	/// </summary>
	Task<Result<bool>> ExecuteDeleteBoolAsync(string query, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1);

	Task<Result<T>> ExecuteDeleteAsync<T>(string query, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1);

	Task<Result<T>> ExecutePostAsync<T>(string query, object? data = null, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1);

	Task<Result<T>> ExecutePostAsync<T, T2>(string query, object? data = null, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1,
		AutoMapper.MapperConfiguration? autoMapperConfiguration = null);

	Task<Result<bool>> ExecutePostBoolAsync(string query, object? data = null, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1);

	Task<Result<T>> ExecutePutAsync<T>(string query, object? data = null, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1);

	Task<Result<T>> ExecutePutAsync<T, T2>(string query, object? data = null, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1,
		AutoMapper.MapperConfiguration? autoMapperConfiguration = null);

	Task<Result<bool>> ExecutePutBoolAsync(string query, object? data = null, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1);

	Task<Result<T>> ExecutePatchAsync<T>(string query, object? data = null, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1);

	Task<Result<bool>> ExecutePatchBoolAsync(string query, object? data = null, Dictionary<string, string>? parameters = null,
		bool shouldIncludeAuthorizationHeader = true, int requestTypeNumber = 1);

	/// <summary>
	/// Unlike the verb methods, this one takes no query or parameters. It sends raw bytes under a
	/// key with a content type that defaults to image/png, and returns a BoolModel result.
	/// </summary>
	Task<Result<BoolModel>> ExecutePutToBlobStorageAsync(string key, byte[] data, string contentType = "image/png");
}
