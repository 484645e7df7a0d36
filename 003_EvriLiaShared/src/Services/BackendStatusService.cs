/*
 * Queries a backend status endpoint over HTTP and tells the caller whether this app version is
 * still accepted. CheckBackEndServiceAsync first checks connectivity. It then builds a client that
 * sends a JSON Accept header and the caller's headers, and appends the query through AddParamters.
 * Finally it deserializes the JSON body and compares its minimum version with the running version.
 * Failures come back as a Result built from a message, and exceptions are reported to the log
 * service first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Models;
using EvriLia.Shared.Services.Interfaces;

namespace EvriLia.Shared.Services;

public class BackendStatusService : IBackendStatusService
{
    private readonly IInternetConnectionHelper internetConnectionHelper;
    private readonly ILogService logService;

    public BackendStatusService(IInternetConnectionHelper internetConnectionHelper, ILogService logService)
    {
        this.internetConnectionHelper = internetConnectionHelper;
        this.logService = logService;
    }

    public async Task<Result<BackendStatus>> CheckBackEndServiceAsync(BackendStatusSettings backendStatusSettings, Dictionary<string, string> defaultRequestHeaders,
                                                                       Dictionary<string, string> parameters, Version currentAppInfoVersion, bool queryIncludesParams = true)
    {
        try
        {
            // Checked before any client is built, so without connectivity no request is made and
            // nothing is logged.
            if (!internetConnectionHelper.InternetAccess())
            {
                return new Result<BackendStatus>("No internet");
            }

            HttpClient Client = new HttpClient();
            Client.BaseAddress = new Uri(backendStatusSettings.BaseUrl);
            string quary = backendStatusSettings.ApiPath;
            Client.DefaultRequestHeaders.Accept.Clear();
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (defaultRequestHeaders != null)
            {
                foreach (var item in defaultRequestHeaders)
                {
                    Client.DefaultRequestHeaders.Add(item.Key, item.Value);
                }
            }

            //Add parameters to quary
            quary = AddParamters(quary, parameters, queryIncludesParams);

            // The path and query are resolved against BaseUrl, so a leading slash in ApiPath
            // replaces any path in BaseUrl.
            HttpResponseMessage response = await Client.GetAsync(quary);
            // A non-success status throws here, so only 2xx bodies are parsed; the exception
            // message reaches the caller through the catch.
            response.EnsureSuccessStatusCode();
            var content = await response.Content.ReadAsStringAsync();

            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            // Case-insensitive matching lets camelCase JSON fill the model; a literal null body
            // yields null, and malformed JSON throws into the catch.
            BackendStatus? result = JsonSerializer.Deserialize<BackendStatus>(content, options);

            if (result == null)
            {
                return new Result<BackendStatus>("No response from server");
            }

            //Check if the app version is lower than the minimum version required by the backend
            try
            {
                // Needs at least three dot-separated numeric parts and ignores any extra parts.
                // Example: "2.1.0" against a running 2.0.5 gives AppVersionToLow true, and against
                // 2.1.0 it gives false.
                var appMinVersion = result.MinAppVersion.Split(".");
                var backendAppVersion = new Version(Convert.ToInt32(appMinVersion[0]),
                    Convert.ToInt32(appMinVersion[1]), Convert.ToInt32(appMinVersion[2]));
                if (backendAppVersion > currentAppInfoVersion)
                {
                    result.AppVersionToLow = true;
                }
                else
                {
                    result.AppVersionToLow = false;
                }
            }
            catch
            {
                //Nothing to do here
            }

            // Also reached when the version text fails to parse; AppVersionToLow then keeps its
            // deserialized value.
            return new Result<BackendStatus>(result, true);
        }
        catch (Exception ex)
        {
            var properties = new Dictionary<string, object> { { "Query", "CheckBackEndServiceAsync" }, { "ErrorMessage", ex.Message } };
            logService.ReportError(ex, properties);
            return new Result<BackendStatus>($"runtime error in CheckBackEndServiceAsync:{ex.Message}");
        }
    }

    /// <summary>
    /// Appends each parameter as lowercased key=value text. With queryIncludesParams true, every
    /// pair starts with '&amp;', for an ApiPath that already holds '?'; with false, the first
    /// parameter starts with '?'. A value containing Environment.NewLine is split, and each piece
    /// becomes its own pair under the same key. Example: "/status" with {App:"Web", Os:"iOS"} and
    /// false gives "/status?app=web&amp;os=ios". A null dictionary or value throws into the
    /// caller's catch.
    /// </summary>
    private static string AddParamters(string quary, Dictionary<string, string> parameters, bool queryIncludesParams = true)
    {
        var hasParamters = !queryIncludesParams;
        foreach (var item in parameters)
        {
            if (hasParamters)
            {
                var stringArray = item.Value.Split(Environment.NewLine);
                if (stringArray.Count() > 1)
                {
                    foreach (var value in stringArray)
                    {
                        quary += string.Format("?{0}={1}", item.Key.ToLower(), value.ToLower());
                    }
                }
                else
                {
                    quary += string.Format("?{0}={1}", item.Key.ToLower(), item.Value.ToLower());
                }
                // Cleared after the first parameter, so all later ones join with '&'.
                hasParamters = false;
            }
            else
            {
                var stringArray = item.Value.Split(Environment.NewLine);
                if (stringArray.Count() > 1)
                {
                    foreach (var value in stringArray)
                    {
                        quary += string.Format("&{0}={1}", item.Key.ToLower(), value.ToLower());
                    }
                }
                else
                {
                    quary += string.Format("&{0}={1}", item.Key.ToLower(), item.Value.ToLower());
                }
            }
        }

        return quary;
    }
}
