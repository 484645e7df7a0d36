/*
 * Calls a JSON REST backend with GET, POST, PUT, PATCH and DELETE through one HttpClient, and
 * uploads byte arrays to Azure Blob Storage through a second one. The request methods return a
 * Result instead of throwing. Each request method follows the same path: append query parameters
 * with AddParameters, run the EscapeDataString extension, check connectivity, often pause while
 * the generic client reports WaitForServerAvailable, run ReInit lazily, send, then deserialize the
 * body on success or pass the response to GetGenericError. All calls share client, clientBlob and
 * initIsDone. ReInit replaces both clients, while UpdateToken and RemoveTokens edit the main
 * client's default headers, so headers added later last only until the next ReInit.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Resources.Translations;
using EvriLia.Shared.Services.Interfaces;
using EvriLia.Shared.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Web;

namespace EvriLia.Shared.Services;

public partial class MyRestClient : IMyRestClient
{
    /// <summary>
    /// Asked before each REST request; when it reports no connection, the method returns
    /// No_Internet_Connection without touching either HTTP client.
    /// </summary>
    private readonly IInternetConnectionHelper internetConnectionHelper;
    /// <summary>
    /// Shared by every deserialization and by the Data log entries: property names match regardless
    /// of case, and null properties are left out when an object is serialized.
    /// </summary>
    private readonly JsonSerializerOptions jsonOptions;
    private readonly ILogService logService;
    /// <summary>
    /// Only its WaitForServerAvailable flag is read here; while it is true, most request methods
    /// wait 3000 ms before sending.
    /// </summary>
    private readonly IMyRestClientGeneric myRestClientGeneric;
    /// <summary>
    /// Main API client carrying the base address, timeout and default headers, including any set
    /// through UpdateToken; ReInit swaps in a new instance, which drops those added headers.
    /// </summary>
    private HttpClient client;
    /// <summary>
    /// Upload client with no base address and a longer timeout; its storage headers exist only
    /// after ReInit has run, since the constructor creates it bare.
    /// </summary>
    private HttpClient clientBlob;
    /// <summary>
    /// False until ReInit completes; request methods and UpdateToken test it and call ReInit first,
    /// so the clients are configured on first use.
    /// </summary>
    private bool initIsDone;

    /// <summary>
    /// Read only inside ReInit, so a changed BaseUrl or DefaultRequestHeaders takes effect at the
    /// next ReInit, not on the client already built.
    /// </summary>
    public ApiSettings ApiSettings { get; set; } = new ApiSettings();

    /// <summary>
    /// Creates unconfigured clients with no base address or extra headers; real setup waits for
    /// ReInit, which the first request triggers because initIsDone starts false.
    /// </summary>
    public MyRestClient( IInternetConnectionHelper internetConnectionHelper, ILogService logService, IMyRestClientGeneric myRestClientGeneric)
    {
        client = new HttpClient();
        this.internetConnectionHelper = internetConnectionHelper;
        this.logService = logService;
        this.myRestClientGeneric = myRestClientGeneric;
        jsonOptions = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };
        clientBlob = new HttpClient();
    }
    /// <summary>
    /// Builds a query string onto query: the first pair gets '?', later pairs '&amp;', and each
    /// value is encoded with HttpUtility.UrlEncode. A value that splits into several pieces on
    /// Convert.ToChar(Environment.NewLine) becomes one repeated key per piece. Example, where that
    /// separator is '\n': 'items' with {"ids": "1\n2", "q": "a b"} gives
    /// 'items?ids=1&amp;ids=2&amp;q=a+b'. An empty dictionary returns query unchanged.
    /// </summary>
    private string AddParameters(string query, Dictionary<string, string> parameters)
    {
        var isFirst = true;
        foreach (var item in parameters)
        {
            if (isFirst)
            {
                // For the first key, the multi-piece branch flips isFirst inside its loop so only
                // the first piece gets '?' and the rest get '&'.
                var strings = item.Value.Split(Convert.ToChar(Environment.NewLine));
                if (strings.Count() > 1)
                {
                    foreach (var oneString in strings)
                    {
                        query += string.Format(isFirst ? "?{0}={1}" : "&{0}={1}", item.Key, HttpUtility.UrlEncode(oneString));
                        isFirst = false;
                    } 
                }
                else
                {
                    query += string.Format("?{0}={1}", item.Key, HttpUtility.UrlEncode(item.Value));
                }
                // Set after either branch so every later key is prefixed with '&'.
                isFirst = false;
            }
            else
            {
                // Later keys split the same way, but every piece is prefixed with '&'.
                var strings = item.Value.Split(Convert.ToChar(Environment.NewLine));
                if (strings.Count() > 1)
                {
                    foreach (var oneString in strings)
                    {
                        query += string.Format("&{0}={1}", item.Key, HttpUtility.UrlEncode(oneString));
                    } 
                }
                else
                {
                    query += string.Format("&{0}={1}", item.Key, HttpUtility.UrlEncode(item.Value));
                }
            }
        }
        return query;
    }
    /// <summary>
    /// Turns a non-success response body into a Result&lt;T&gt;. It reads the body as a string,
    /// blocking on .Result, and first parses it as one GenericResponse; if that throws, it retries
    /// the text as a JSON array and keeps the first element. A JSON null in either form gives the
    /// 'Unable to convert' message. When both parses fail, including an empty array where First
    /// throws, the query is logged and Server_Error is returned.
    /// </summary>
    private Result<T> GetGenericError<T>(Stream stream, string query, HttpResponseMessage result)
    {
        var shit = result.Content.ReadAsStringAsync().Result;
        try
        {
            var genericResponse = JsonSerializer.Deserialize<GenericResponse>(shit, jsonOptions);
            if (genericResponse == null)
                return new Result<T>("Unable to convert to GenericResponse");

            return new Result<T>(genericResponse, false);

        }
        catch (Exception exception)
        {
            try
            {
                var genericResponse = JsonSerializer.Deserialize<List<GenericResponse>>(shit, jsonOptions);
                if (genericResponse == null)
                    return new Result<T>("Unable to convert to GenericResponse");

                // Only the first element of an error array is kept; any further entries are
                // dropped.
                return new Result<T>(genericResponse.First(), false);
            }
            catch (Exception)
            {
                var details = new Dictionary<string, object>
                {
                    { "Info", "Error in ExecuteGetAsync" },
                    { "Query", query }
                };
                // The exception logged is the one from the single-object attempt, because the
                // array attempt's catch has no variable.
                logService.ReportError(exception, details);
                return new Result<T>(TmResources.Server_Error);
            }
        }
    }
    #region Init
    /// <summary>
    /// Rebuilds both HttpClient instances from ApiSettings and marks initialization done; it always
    /// returns true. A failure, such as a null or malformed BaseUrl making new Uri throw,
    /// propagates to the caller. Because the main client is new, tokens added earlier by
    /// UpdateToken are gone and must be added again.
    /// </summary>
    public virtual async Task<bool> ReInit()
    {
        // For the SSISter app type, ApiSettings is replaced by a new object holding only
        // BackendStatus.BaseUrl, so DefaultRequestHeaders placed on the old settings are not
        // carried over; other app types use ApiSettings as the caller left it.
        if (BramezoGlobals.AppSettings.AppType is AppType.SSISter)
        {
            ApiSettings = new ApiSettings { BaseUrl = BramezoGlobals.AppSettings.BackendStatus.BaseUrl };
        }
        
        // A fresh instance is needed because HttpClient refuses changes to BaseAddress or Timeout
        // once it has sent a request.
        client = new HttpClient();
        client.BaseAddress = new Uri(ApiSettings.BaseUrl);
        client.Timeout = new TimeSpan(0, 0, 100); //sekundy
        client.DefaultRequestHeaders.Accept.Clear();
        client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
        client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("br"));
        foreach (var item in ApiSettings.DefaultRequestHeaders)
        {
            client.DefaultRequestHeaders.Add(item.Key, item.Value);
        } 
        // Rebuilding the blob client, rather than reusing it, keeps repeated ReInit calls from
        // stacking duplicate storage headers.
        clientBlob = new HttpClient();
        clientBlob.Timeout = new TimeSpan(0, 5, 0); //5 min
        clientBlob.DefaultRequestHeaders.Accept.Clear();
        clientBlob.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
        clientBlob.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
        clientBlob.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("br"));
        // These storage headers make each PUT create a block blob; they are defaults, so every
        // upload carries them without per-call setup.
        clientBlob.DefaultRequestHeaders.Add("x-ms-blob-type", "BlockBlob");
        clientBlob.DefaultRequestHeaders.Add("x-ms-version", "2023-11-03");
        clientBlob.DefaultRequestHeaders.Add("Connection", "keep-alive");
        // Set only after both clients are fully configured, so an exception above leaves it false
        // and the next request runs ReInit again.
        initIsDone = true;
        await Task.FromResult(true);
        return true;
    }

    /// <summary>
    /// Sets or replaces default headers on the main client. It runs ReInit first when
    /// initialization has not happened, so the headers land on the configured instance rather than
    /// on one ReInit would later discard. Any exception, including one from ReInit, comes back as a
    /// Result built from the exception message.
    /// </summary>
    public async virtual Task<Result<bool>> UpdateToken(Dictionary<string, string> defaultRequestHeaders)
    {
        try
        {
            if(initIsDone == false)
            {
                await ReInit();
            }
            foreach (var item in defaultRequestHeaders)
            {
                // Removing first makes a repeated call replace the value, since Add alone would
                // append a second value to an existing header; Remove on a missing name just
                // returns false.
                client.DefaultRequestHeaders.Remove(item.Key);
                client.DefaultRequestHeaders.Add(item.Key, item.Value);
            }
            return new Result<bool>(true);
        }
        catch (Exception exception)
        {
            return new Result<bool>(exception.Message);
        }
    }
    public void ClearCookieContainer()
    {
    }
    #endregion

    #region LogExecuteTime
    private void LogExecuteTime(DateTime start, string query)
    {
    }
    #endregion LogExecuteTime

    #region LogInputAndResponse
    private void LogInputAndResponse(HttpResponseMessage httpResponse, DateTime start, DateTime end, string query, Stream stream, object? data = null)
    {
    }
    #endregion

    #region ExecuteGetAsync
    /// <summary>
    /// Shortcut using T as both the wire type and the result type, with no mapping configuration.
    /// </summary>
    public async Task<Result<T>> ExecuteGetAsync<T>(string query,
        Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true,
        int executeCountDefault = 2)
    {
        return await ExecuteGetAsync<T, T>(query,parameters,autoLogInOnUnauthorized, executeCountDefault); 
    }
    /// <summary>
    /// Sends a GET for query relative to the base address and returns the body as T. With
    /// autoMapperConfiguration set, the body is read as T2 and mapped to T by a new
    /// AutoMapper.Mapper, e.g. T2 a transport model and T the app model. When T is bool, the body
    /// is expected to be a BoolModel whose ApiResponse is unwrapped.
    /// </summary>
    public async Task<Result<T>> ExecuteGetAsync<T, T2>(string query,
        Dictionary<string, string>? parameters = null, 
        bool autoLogInOnUnauthorized = true,
        int executeCountDefault = 2,
        AutoMapper.MapperConfiguration autoMapperConfiguration = null)
    {
        var start = DateTime.Now;
        try
        {
            // Parameters are appended before EscapeDataString runs, so the extension sees the full
            // query including the already encoded values.
            if (parameters != null)
            {
                query = AddParameters(query, parameters);
            }
            query = query.EscapeDataString();
            if (!await internetConnectionHelper.IsInternetAvailable())
            {
                return new Result<T>(TmResources.No_Internet_Connection);
            }
            Stream stream;
            HttpResponseMessage result;
            // A single fixed three-second pause, not a loop; the request is sent afterwards
            // whatever the flag's value then is.
            if(myRestClientGeneric.WaitForServerAvailable)
            {
                await Task.Delay(3000);
            }
            try
            {
                // The first request configures client here. An exception from ReInit is not a
                // TaskCanceledException, so it reaches the outer catch and becomes Server_Error.
                if (initIsDone == false)
                {
                    await ReInit();
                }
                result = await this.client.GetAsync(query);
                // The body stream is read inside this try, so a timeout while reading it also maps
                // to General_Error.
                stream = await result.Content.ReadAsStreamAsync();
            }
            catch (TaskCanceledException exception)
            {
                // HttpClient reports its 100-second timeout as a TaskCanceledException, so a
                // timed-out call returns General_Error rather than Server_Error.
                logService.ReportError(exception);
                return new Result<T>(TmResources.General_Error);
            }
            LogExecuteTime(start, query);
            LogInputAndResponse(result, start, DateTime.Now, query, stream);
            if (result.IsSuccessStatusCode)
            {
                try
                {
                    T tResult = default;
                    // (T)(object) casts through object because the compiler cannot convert bool to
                    // an open T directly.
                    if (typeof(T) == typeof(bool))
                    {
                        var boolModel = await JsonSerializer.DeserializeAsync<BoolModel>(stream, jsonOptions);
                        tResult = (T)(object)boolModel.ApiResponse;
                        if (boolModel.ApiResponse == false)
                        {
                            // A false ApiResponse returns early with the message 'response =
                            // false', second argument true and Model set to false, instead of the
                            // value-carrying Result built below.
                            return new Result<T>("response = false", true) { Model = (T)(object)false };
                        }
                    }
                    else
                    {
                        // A new Mapper is built from the configuration on every call; without a
                        // configuration, T2 plays no part.
                        var mapper = autoMapperConfiguration == null ? null : new AutoMapper.Mapper(autoMapperConfiguration);
                        if (mapper == null)
                        {
                            tResult = await JsonSerializer.DeserializeAsync<T>(stream, jsonOptions);
                        }
                        else
                        {
                            var model = await JsonSerializer.DeserializeAsync<T2>(stream, jsonOptions);
                            tResult = mapper.Map<T>(model);
                        }
                    }
                    // Catches a JSON null body for reference or nullable T, e.g. T = string with
                    // body 'null' gives Unable_Read_Server_Data; for a non-nullable value type T
                    // this test is never true.
                    if (tResult == null)
                    {
                        return new Result<T>(TmResources.Unable_Read_Server_Data);
                    }
                    return new Result<T>(tResult, true);
                }
                catch (Exception exception)
                {
                    // Parse or mapping failures are logged with the raw body re-read as text, then
                    // reported as Unable_Read_Server_Data.
                    var str = await result.Content.ReadAsStringAsync();
                    var details = new Dictionary<string, object>
                    {
                        {"Info", "Error in ExecuteGetAsync"},
                        {"Query", query},
                        {"Response", str}
                    };
                    logService.ReportError(exception, details);
                    return new Result<T>(TmResources.Unable_Read_Server_Data);
                }
            }
            else
            {
                // The status code and reason go only to debug output; the Result returned comes
                // from parsing the body as a GenericResponse.
                Debug.WriteLine($"{result.StatusCode} {result.ReasonPhrase}");
                var result2 = GetGenericError<T>(stream, query, result);
                return result2;
            }
        }
        catch (Exception exception)
        {
            // Catches everything else, including ReInit failures and errors from GetGenericError's
            // string read; TrueQuery shows the absolute URL attempted, BaseAddress followed by
            // query.
            var details = new Dictionary<string, object>
            {
                    {"Info", "Error in ExecuteGetAsync"},
                    {"Query", query},
                    {"TrueQuery", client.BaseAddress + query}
            };
            logService.ReportError(exception, details);
            return new Result<T>(TmResources.Server_Error);
        }
    }
    #endregion ExecuteGetAsync

    #region ExecuteDeleteBoolAsync
    /// <summary>
    /// DELETE whose success body must be a BoolModel. The Result carries ApiResponse whatever its
    /// value, unlike the bool path of ExecuteGetAsync, which treats false separately.
    /// </summary>
    public async Task<Result<bool>> ExecuteDeleteBoolAsync(string query,
        Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true,
        int executeCountDefault = 1)
    {
        var start = DateTime.Now;
        try
        {
            if (parameters != null)
            {
                query = AddParameters(query, parameters);
            }
            query = query.EscapeDataString();
            if (!await internetConnectionHelper.IsInternetAvailable())
            {
                return new Result<bool>(TmResources.No_Internet_Connection);
            }
            Stream stream;
            HttpResponseMessage result;
            if (myRestClientGeneric.WaitForServerAvailable)
            {
                await Task.Delay(3000);
            }
            try
            {
                if (initIsDone == false)
                {
                    await ReInit();
                }
                // DeleteAsync sends no body, so any parameters travel only in the query string.
                result = await this.client.DeleteAsync(query);
                stream = await result.Content.ReadAsStreamAsync();
            }
            catch (TaskCanceledException exception)
            {
                logService.ReportError(exception);
                return new Result<bool>(TmResources.General_Error);
            }
            LogExecuteTime(start, query);
            LogInputAndResponse(result, start, DateTime.Now, query, stream);
            if (result.IsSuccessStatusCode)
            {
                try
                {
                    // A JSON null body makes res null, so reading ApiResponse throws; the catch
                    // below then returns Unable_Read_Server_Data.
                    var res = await JsonSerializer.DeserializeAsync<BoolModel>(stream, jsonOptions);
                    return new Result<bool>(res.ApiResponse, true);
                }
                catch (Exception exception)
                {
                    var str = await result.Content.ReadAsStringAsync();
                    var details = new Dictionary<string, object> {
                        { "Info", "Error in ExecuteGetAsync" },
                        { "Query", query },
                        { "Response", str }
                    };
                    logService.ReportError(exception, details);
                    return new Result<bool>(TmResources.Unable_Read_Server_Data);
                }
            }
            else
            {
                Debug.WriteLine($"{result.StatusCode} {result.ReasonPhrase}");
                // Error bodies go through the same GenericResponse parsing as the generic methods,
                // instantiated for bool.
                var result2 = GetGenericError<bool>(stream, query, result);
                return result2;
            }
        }
        catch (Exception exception)
        {
            var details = new Dictionary<string, object>
            {
                    {"Info", "Error in ExecuteGetAsync"},
                    {"Query", query},
                    {"TrueQuery", client.BaseAddress + query}
            };
            logService.ReportError(exception, details);
            return new Result<bool>(TmResources.Server_Error);
        }
    }
    #endregion ExecuteDeleteBoolAsync

    #region ExecuteDeleteAsync<T>
    /// <summary>
    /// DELETE that deserializes the success body directly as T, with no bool unwrapping, mapping or
    /// null check, so a JSON null body yields a Result built from a null value and true.
    /// </summary>
    public async Task<Result<T>> ExecuteDeleteAsync<T>(string query,
        Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true,
        int executeCountDefault = 1)
    {
        var start = DateTime.Now;
        try
        {
            if (parameters != null)
            {
                query = AddParameters(query, parameters);
            }
            query = query.EscapeDataString();
            if (!await internetConnectionHelper.IsInternetAvailable())
            {
                return new Result<T>(TmResources.No_Internet_Connection);
            }
            Stream stream;
            HttpResponseMessage result;
            try
            {
                if (initIsDone == false)
                {
                    await ReInit();
                }
                // Same lazy ReInit and send-then-read order as the GET path, but with DeleteAsync.
                result = await this.client.DeleteAsync(query);
                stream = await result.Content.ReadAsStreamAsync();
            }
            catch (TaskCanceledException exception)
            {
                logService.ReportError(exception);
                return new Result<T>(TmResources.General_Error);
            }
            LogExecuteTime(start, query);
            LogInputAndResponse(result, start, DateTime.Now, query, stream);
            if (result.IsSuccessStatusCode)
            {
                try
                {
                    var res = await JsonSerializer.DeserializeAsync<T>(stream, jsonOptions);
                    return new Result<T>(res, true);
                }
                catch (Exception exception)
                {
                    var str = await result.Content.ReadAsStringAsync();
                    var details = new Dictionary<string, object>
                    {
                            {"Info", "Error in ExecuteGetAsync"},
                            {"Query", query},
                            {"Response", str}
                    };
                    logService.ReportError(exception, details);
                    return new Result<T>(TmResources.Unable_Read_Server_Data);
                }
            }
            else
            {
                Debug.WriteLine($"{result.StatusCode} {result.ReasonPhrase}");
                var result2 = GetGenericError<T>(stream, query, result);
                return result2;
            }
        }
        catch (Exception exception)
        {
            var details = new Dictionary<string, object>
            {
                    {"Info", "Error in ExecuteGetAsync"},
                    {"Query", query},
                    {"TrueQuery", client.BaseAddress + query}
            };
            logService.ReportError(exception, details);
            return new Result<T>(TmResources.Server_Error);
        }
    }
    #endregion ExecuteDeleteAsync<T>

    #region ExecutePostAsync
    /// <summary>
    /// Shortcut using T as both wire and result type, so no AutoMapper step runs.
    /// </summary>
    public async Task<Result<T>> ExecutePostAsync<T>(string query, object? data = null, Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true, int executeCountDefault = 1)
    {
        return await ExecutePostAsync<T, T>(query, data, parameters, autoLogInOnUnauthorized, executeCountDefault);
    }
    /// <summary>
    /// POSTs data as the body made by GetJsonPostContent and reads the response like
    /// ExecuteGetAsync&lt;T, T2&gt;: bool unwrapping, optional T2-to-T mapping and the null check.
    /// A null result is also logged with the raw body and query before Unable_Read_Server_Data is
    /// returned.
    /// </summary>
    public async Task<Result<T>> ExecutePostAsync<T, T2>(string query, object? data = null, Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true, int executeCountDefault = 1, AutoMapper.MapperConfiguration? autoMapperConfiguration = null)
    {
        var start = DateTime.Now;
        try
        {
            if (parameters != null)
            {
                query = AddParameters(query, parameters);
            }
            query = query.EscapeDataString();
            if (!await internetConnectionHelper.IsInternetAvailable())
            {
                return new Result<T>(TmResources.No_Internet_Connection);
            }
            Stream stream;
            HttpResponseMessage result;
            if (myRestClientGeneric.WaitForServerAvailable)
            {
                await Task.Delay(3000);
            }
            try
            {
                if (initIsDone == false)
                {
                    await ReInit();
                }
                // The body is built inside the inner try, so a failure in GetJsonPostContent other
                // than cancellation reaches the outer catch and returns Server_Error.
                var content = GetJsonPostContent(data);
                result = await client.PostAsync(query, content);
                stream = await result.Content.ReadAsStreamAsync();
            }
            catch (TaskCanceledException exception)
            {
                logService.ReportError(exception);
                return new Result<T>(TmResources.General_Error);
            }
            LogExecuteTime(start, query);
            LogInputAndResponse(result, start, DateTime.Now, query, stream, data);
            if (result.IsSuccessStatusCode)
            {
                try
                {
                    T tResult = default;
                    if (typeof(T) == typeof(bool))
                    {
                        var boolModel = await JsonSerializer.DeserializeAsync<BoolModel>(stream, jsonOptions);
                        tResult = (T)(object)boolModel.ApiResponse;
                        if (boolModel.ApiResponse == false)
                        {
                            return new Result<T>("response = false", true) { Model = (T)(object)false };
                        }
                    }
                    else
                    {
                        var mapper = autoMapperConfiguration == null? null : new AutoMapper.Mapper(autoMapperConfiguration);
                        if(mapper == null)
                        {
                            tResult = await JsonSerializer.DeserializeAsync<T>(stream, jsonOptions);
                        }
                        else
                        {
                            var model = await JsonSerializer.DeserializeAsync<T2>(stream, jsonOptions);
                            tResult = mapper.Map<T>(model);
                        }
                    }

                    if (tResult == null)
                    {
                        // The message embeds the raw response text and the query so the log shows
                        // what could not be turned into T.
                        var details1 = $"Info: Unable to deserialize Data - {this.GetType().Name}.ExecutePostAsync; result = {await result.Content.ReadAsStringAsync()}; Query: {query}";
                        logService.ReportError(new Exception(details1));
                        return new Result<T>(TmResources.Unable_Read_Server_Data);
                    }
                    return new Result<T>(tResult, true);
                }
                catch (Exception exception)
                {
                    var str = await result.Content.ReadAsStringAsync();
                    var details = new Dictionary<string, object>
                    {
                            {"Info", "Error in ExecuteGetAsync"},
                            {"Query", query},
                            {"Response", str}
                    };
                    // The request payload is logged only when present, serialized with the shared
                    // options, so its null properties are omitted from the entry.
                    if (data != null)
                    {
                        details.Add("Data", JsonSerializer.Serialize(data, jsonOptions));
                    }
                    logService.ReportError(exception, details);
                    return new Result<T>(TmResources.Unable_Read_Server_Data);
                }
            }
            else
            {
                Debug.WriteLine($"{result.StatusCode} {result.ReasonPhrase}");
                var result2 = GetGenericError<T>(stream, query, result);
                return result2;
            }
        }
        catch (Exception exception)
        {
            var details = new Dictionary<string, object>
            {
                    {"Info", "Error in ExecuteGetAsync"},
                    {"Query", query},
            };
            // This outer handler records only Info and Query, without the absolute URL.
            logService.ReportError(exception, details);
            return new Result<T>(TmResources.Server_Error);
        }
    }
    #endregion ExecutePostAsync

    #region ExecutePostBoolAsync
    /// <summary>
    /// POST whose success body must be a BoolModel. Its ApiResponse becomes the Result value, so
    /// false comes back as a plain value rather than the 'response = false' message that
    /// ExecutePostAsync&lt;bool&gt; produces.
    /// </summary>
    public async Task<Result<bool>> ExecutePostBoolAsync(string query, object? data = null,
        Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true, int executeCountDefault = 1)
    {
        var start = DateTime.Now;
        try
        {
            if (parameters != null)
            {
                query = AddParameters(query, parameters);
            }
            query = query.EscapeDataString();
            if (!await internetConnectionHelper.IsInternetAvailable())
            {
                return new Result<bool>(TmResources.No_Internet_Connection);
            }
            Stream stream;
            HttpResponseMessage result;
            if (myRestClientGeneric.WaitForServerAvailable)
            {
                await Task.Delay(3000);
            }
            try
            {
                if (initIsDone == false)
                {
                    await ReInit();
                }
                var content = GetJsonPostContent(data);
                result = await client.PostAsync(query, content);
                stream = await result.Content.ReadAsStreamAsync();
            }
            catch (TaskCanceledException exception)
            {
                logService.ReportError(exception);
                return new Result<bool>(TmResources.General_Error);
            }
            LogExecuteTime(start, query);
            LogInputAndResponse(result, start, DateTime.Now, query, stream, data);
            if (result.IsSuccessStatusCode)
            {
                try
                {
                    var resultModel = await JsonSerializer.DeserializeAsync<BoolModel>(stream, jsonOptions);
                    // A JSON null body is logged with the raw response and query and reported as
                    // Unable_Read_Server_Data instead of throwing on ApiResponse.
                    if (resultModel == null)
                    {
                        var details1 = $"Info: Unable to deserialize Data - {this.GetType().Name}.ExecutePostAsync; result = {await result.Content.ReadAsStringAsync()}; Query: {query}";
                        logService.ReportError(new Exception(details1));
                        return new Result<bool>(TmResources.Unable_Read_Server_Data);
                    }
                    return new Result<bool>(resultModel.ApiResponse, true);
                }
                catch (Exception exception)
                {
                    var str = await result.Content.ReadAsStringAsync();
                    var details = new Dictionary<string, object>
                    {
                            {"Info", "Error in ExecutePostBoolAsync"},
                            {"Query", query},
                            {"Response", str}
                    };
                    if (data != null)
                    {
                        details.Add("Data", JsonSerializer.Serialize(data, jsonOptions));
                    }
                    logService.ReportError(exception, details);
                    return new Result<bool>(TmResources.Unable_Read_Server_Data);
                }
            }
            else
            {
                Debug.WriteLine($"{result.StatusCode} {result.ReasonPhrase}");
                // Non-success bodies are parsed as GenericResponse exactly as in the generic
                // methods.
                var result2 = GetGenericError<bool>(stream, query, result);
                return result2;
            }
        }
        catch (Exception exception)
        {
            var details = new Dictionary<string, object>
            {
                    {"Info", "Error in ExecutePostBoolAsync"},
                    {"Query", query},
            };
            logService.ReportError(exception, details);
            return new Result<bool>(TmResources.Server_Error);
        }
    }
    #endregion ExecutePostBoolAsync

    #region ExecutePutAsync
    /// <summary>
    /// Shortcut using T as both wire and result type, so no mapping runs.
    /// </summary>
    public async Task<Result<T>> ExecutePutAsync<T>(string query, object? data = null, Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true, int executeCountDefault = 1)
    {
        return await ExecutePutAsync<T, T>(query, data, parameters, autoLogInOnUnauthorized, executeCountDefault);

    }
    /// <summary>
    /// PUT counterpart of ExecutePostAsync&lt;T, T2&gt;: same body building, bool unwrapping,
    /// optional mapping and null handling, but sent with PutAsync.
    /// </summary>
    public async Task<Result<T>> ExecutePutAsync<T, T2>(string query, object? data = null, Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true, int executeCountDefault = 1, AutoMapper.MapperConfiguration? autoMapperConfiguration = null)
    {
        var start = DateTime.Now;
        try
        {
            if (parameters != null)
            {
                query = AddParameters(query, parameters);
            }
            query = query.EscapeDataString();
            if (!await internetConnectionHelper.IsInternetAvailable())
            {
                return new Result<T>(TmResources.No_Internet_Connection);
            }
            Stream stream;
            HttpResponseMessage result;
            if (myRestClientGeneric.WaitForServerAvailable)
            {
                await Task.Delay(3000);
            }
            try
            {
                if (initIsDone == false)
                {
                    await ReInit();
                }
                var content = GetJsonPostContent(data);
                // PutAsync resolves query against the base address in the same way as the GET and
                // POST paths.
                result = await client.PutAsync(query, content);
                stream = await result.Content.ReadAsStreamAsync();
            }
            catch (TaskCanceledException exception)
            {
                logService.ReportError(exception);
                return new Result<T>(TmResources.General_Error);
            }
            LogExecuteTime(start, query);
            LogInputAndResponse(result, start, DateTime.Now, query, stream, data);
            if (result.IsSuccessStatusCode)
            {
                try
                {
                    T tResult = default;
                    if (typeof(T) == typeof(bool))
                    {
                        var boolModel = await JsonSerializer.DeserializeAsync<BoolModel>(stream, jsonOptions);
                        tResult = (T)(object)boolModel.ApiResponse;
                        if (boolModel.ApiResponse == false)
                        {
                            return new Result<T>("response = false", true) { Model = (T)(object)false };
                        }
                    }
                    else
                    {
                        var mapper = autoMapperConfiguration == null ? null : new AutoMapper.Mapper(autoMapperConfiguration);
                        if (mapper == null)
                        {
                            tResult = await JsonSerializer.DeserializeAsync<T>(stream, jsonOptions);
                        }
                        else
                        {
                            var model = await JsonSerializer.DeserializeAsync<T2>(stream, jsonOptions);
                            tResult = mapper.Map<T>(model);
                        }
                    }
                    if (tResult == null)
                    {
                        var details1 = $"Info: Unable to deserialize Data - {this.GetType().Name}.ExecutePostAsync; result = {await result.Content.ReadAsStringAsync()}; Query: {query}";
                        logService.ReportError(new Exception(details1));
                        return new Result<T>(TmResources.Unable_Read_Server_Data);
                    }
                    return new Result<T>(tResult, true);
                }
                catch (Exception exception)
                {
                    var str = await result.Content.ReadAsStringAsync();
                    var details = new Dictionary<string, object>
                    {
                            {"Info", "Error in ExecuteGetAsync"},
                            {"Query", query},
                            {"Response", str}
                    };
                    if (data != null)
                    {
                        details.Add("Data", JsonSerializer.Serialize(data, jsonOptions));
                    }
                    logService.ReportError(exception, details);
                    return new Result<T>(TmResources.Unable_Read_Server_Data);
                }
            }
            else
            {
                Debug.WriteLine($"{result.StatusCode} {result.ReasonPhrase}");
                var result2 = GetGenericError<T>(stream, query, result);
                return result2;
            }
        }
        catch (Exception exception)
        {
            var details = new Dictionary<string, object>
            {
                    {"Info", "Error in ExecuteGetAsync"},
                    {"Query", query},
            };
            logService.ReportError(exception, details);
            return new Result<T>(TmResources.Server_Error);
        }
    }
    #endregion ExecutePutAsync

    #region ExecutePutBoolAsync
    /// <summary>
    /// PUT counterpart of ExecutePostBoolAsync: the BoolModel's ApiResponse becomes the Result
    /// value, and a null model is logged and turned into Unable_Read_Server_Data.
    /// </summary>
    public async Task<Result<bool>> ExecutePutBoolAsync(string query, 
        object? data = null,
        Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true, int executeCountDefault = 1)
    {
        var start = DateTime.Now;
        try
        {
            if (parameters != null)
            {
                query = AddParameters(query, parameters);
            }
            query = query.EscapeDataString();
            if (!await internetConnectionHelper.IsInternetAvailable())
            {
                return new Result<bool>(TmResources.No_Internet_Connection);
            }
            Stream stream;
            HttpResponseMessage result;
            if (myRestClientGeneric.WaitForServerAvailable)
            {
                await Task.Delay(3000);
            }
            try
            {
                if (initIsDone == false)
                {
                    await ReInit();
                }
                var content = GetJsonPostContent(data);
                result = await client.PutAsync(query, content);
                stream = await result.Content.ReadAsStreamAsync();
            }
            catch (TaskCanceledException exception)
            {
                logService.ReportError(exception);
                return new Result<bool>(TmResources.General_Error);
            }
            LogExecuteTime(start, query);
            LogInputAndResponse(result, start, DateTime.Now, query, stream, data);
            if (result.IsSuccessStatusCode)
            {
                try
                {
                    var resultModel = await JsonSerializer.DeserializeAsync<BoolModel>(stream, jsonOptions);
                    if (resultModel == null)
                    {
                        var details1 = $"Info: Unable to deserialize Data - {this.GetType().Name}.ExecutePostAsync; result = {await result.Content.ReadAsStringAsync()}; Query: {query}";
                        logService.ReportError(new Exception(details1));
                        return new Result<bool>(TmResources.Unable_Read_Server_Data);
                    }
                    return new Result<bool>(resultModel.ApiResponse, true);
                }
                catch (Exception exception)
                {
                    var str = await result.Content.ReadAsStringAsync();
                    var details = new Dictionary<string, object>
                    {
                            {"Info", "Error in ExecutePostBoolAsync"},
                            {"Query", query},
                            {"Response", str}
                    };
                    if (data != null)
                    {
                        details.Add("Data", JsonSerializer.Serialize(data, jsonOptions));
                    }
                    logService.ReportError(exception, details);
                    return new Result<bool>(TmResources.Unable_Read_Server_Data);
                }
            }
            else
            {
                Debug.WriteLine($"{result.StatusCode} {result.ReasonPhrase}");
                var result2 = GetGenericError<bool>(stream, query, result);
                return result2;
            }
        }
        catch (Exception exception)
        {
            var details = new Dictionary<string, object>
            {
                    {"Info", "Error in ExecutePostBoolAsync"},
                    {"Query", query},
            };
            logService.ReportError(exception, details);
            return new Result<bool>(TmResources.Server_Error);
        }
    }
    #endregion ExecutePutBoolAsync

    #region ExecutePatchAsync
    /// <summary>
    /// Sends PATCH through SendAsync with a hand-built HttpRequestMessage and deserializes the
    /// success body straight to T, without bool unwrapping, mapping or a null check.
    /// </summary>
    public async Task<Result<T>> ExecutePatchAsync<T>(string query,
        object? data = null,
        Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true,
        int executeCountDefault = 1)
    {
        var start = DateTime.Now;
        try
        {
            if (parameters != null)
            {
                query = AddParameters(query, parameters);
            }
            query = query.EscapeDataString();
            if (!await internetConnectionHelper.IsInternetAvailable())
            {
                return new Result<T>(TmResources.No_Internet_Connection);
            }
            Stream stream;
            // Initialized to null only for definite assignment; every path that reads it has
            // either assigned it or already returned from the catch.
            HttpResponseMessage result = null;
            try
            {
                if (initIsDone == false)
                {
                    await ReInit();
                }
                var content = GetJsonPostContent(data);
                // The absolute URI is made by joining strings: a base ending in '/api/' plus
                // 'items/5' gives '.../api/items/5'. A leading or missing slash in query is not
                // adjusted.
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(client.BaseAddress + query),
                    Method = new HttpMethod("PATCH"),
                    Content = content
                };
                // The body's media type comes from the content object made by GetJsonPostContent;
                // this line only adds a request header under the name 'ContentType'.
                request.Headers.Add("ContentType", "ApplicationJson");
                // SendAsync still applies the client's default headers, so tokens set by
                // UpdateToken go with the PATCH as well.
                result = await client.SendAsync(request);
                stream = await result.Content.ReadAsStreamAsync();
            }
            catch (TaskCanceledException exception)
            {
                logService.ReportError(exception);
                return new Result<T>(TmResources.General_Error);
            }
            LogExecuteTime(start, query);
            LogInputAndResponse(result, start, DateTime.Now, query, stream, data);
            if (result.IsSuccessStatusCode)
            {
                try
                {
                    var res = await JsonSerializer.DeserializeAsync<T>(stream, jsonOptions);
                    return new Result<T>(res, true);
                }
                catch (Exception exception)
                {
                    var str = await result.Content.ReadAsStringAsync();
                    var details = new Dictionary<string, object>
                    {
                            {"Info", "Error in ExecuteGetAsync"},
                            {"Query", query},
                            {"Response", str}
                    };
                    if (data != null)
                    {
                        details.Add("Data", JsonSerializer.Serialize(data, jsonOptions));
                    }
                    logService.ReportError(exception, details);
                    return new Result<T>(TmResources.Unable_Read_Server_Data);
                }
            }
            else
            {
                Debug.WriteLine($"{result.StatusCode} {result.ReasonPhrase}");
                var result2 = GetGenericError<T>(stream, query, result);
                return result2;
            }
        }
        catch (Exception exception)
        {
            var details = new Dictionary<string, object>
            {
                    {"Info", "Error in ExecuteGetAsync"},
                    {"Query", query},
            };
            logService.ReportError(exception, details);
            return new Result<T>(TmResources.Server_Error);
        }
    }
    #endregion ExecutePatchAsync

    #region ExecutePatchBoolAsync
    /// <summary>
    /// PATCH counterpart of ExecutePutBoolAsync, built with the same hand-made HttpRequestMessage
    /// as ExecutePatchAsync and honouring WaitForServerAvailable before sending.
    /// </summary>
    public async Task<Result<bool>> ExecutePatchBoolAsync(string query,
        object? data = null,
        Dictionary<string, string>? parameters = null,
        bool autoLogInOnUnauthorized = true,
        int executeCountDefault = 1)
    {
        var start = DateTime.Now;
        try
        {
            if (parameters != null)
            {
                query = AddParameters(query, parameters);
            }
            query = query.EscapeDataString();
            if (!await internetConnectionHelper.IsInternetAvailable())
            {
                return new Result<bool>(TmResources.No_Internet_Connection);
            }
            Stream stream;
            HttpResponseMessage result = null;
            if (myRestClientGeneric.WaitForServerAvailable)
            {
                await Task.Delay(3000);
            }
            try
            {
                if (initIsDone == false)
                {
                    await ReInit();
                }
                var content = GetJsonPostContent(data);
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(client.BaseAddress + query),
                    Method = new HttpMethod("PATCH"),
                    Content = content
                };
                request.Headers.Add("ContentType", "ApplicationJson");
                result = await client.SendAsync(request);
                stream = await result.Content.ReadAsStreamAsync();
            }
            catch (TaskCanceledException exception)
            {
                logService.ReportError(exception);
                return new Result<bool>(TmResources.General_Error);
            }
            LogExecuteTime(start, query);
            LogInputAndResponse(result, start, DateTime.Now, query, stream, data);
            if (result.IsSuccessStatusCode)
            {
                try
                {
                    var resultModel = await JsonSerializer.DeserializeAsync<BoolModel>(stream, jsonOptions);
                    // A JSON null body is logged with the response text and reported as
                    // Unable_Read_Server_Data.
                    if (resultModel == null)
                    {
                        var details1 = $"Info: Unable to deserialize Data - {this.GetType().Name}.ExecutePostAsync; result = {await result.Content.ReadAsStringAsync()}; Query: {query}";
                        logService.ReportError(new Exception(details1));
                        return new Result<bool>(TmResources.Unable_Read_Server_Data);
                    }
                    return new Result<bool>(resultModel.ApiResponse, true);
                }
                catch (Exception exception)
                {
                    var str = await result.Content.ReadAsStringAsync();
                    var details = new Dictionary<string, object>
                    {
                            {"Info", "Error in ExecutePostBoolAsync"},
                            {"Query", query},
                            {"Response", str}
                    };
                    if (data != null)
                    {
                        details.Add("Data", JsonSerializer.Serialize(data, jsonOptions));
                    }
                    logService.ReportError(exception, details);
                    return new Result<bool>(TmResources.Unable_Read_Server_Data);
                }
            }
            else
            {
                Debug.WriteLine($"{result.StatusCode} {result.ReasonPhrase}");
                // The status goes to debug output and the Result comes from the GenericResponse
                // parse of the body.
                var result2 = GetGenericError<bool>(stream, query, result);
                return result2;
            }
        }
        catch (Exception exception)
        {
            var details = new Dictionary<string, object>
            {
                    {"Info", "Error in ExecutePostBoolAsync"},
                    {"Query", query},
            };
            logService.ReportError(exception, details);
            return new Result<bool>(TmResources.Server_Error);
        }
    }
    #endregion ExecutePatchBoolAsync

    /// <summary>
    /// Removes the two auth header names from the main client's defaults; a missing name is
    /// ignored, so it always returns true. Only the current client is changed, and a later ReInit
    /// re-adds these names if ApiSettings.DefaultRequestHeaders holds them.
    /// </summary>
    public bool RemoveTokens()
    {
        client.DefaultRequestHeaders.Remove("AUTHENTICATION_TOKEN");
        client.DefaultRequestHeaders.Remove("Authorization");
        return true; 
    }

    #region ExecutePutToBlobStorageAsync
    /// <summary>
    /// Uploads data with a PUT to key through clientBlob. That client has no base address, so key
    /// must be an absolute URL; a relative key makes PutAsync throw, and the exception message is
    /// returned. The storage headers are present only once ReInit has run, and this method does not
    /// call it.
    /// </summary>
    public async Task<Result<BoolModel>> ExecutePutToBlobStorageAsync(string key, byte[] data, string contentType = "image/png")
    {
        try
        {
            var content = new ByteArrayContent(data);
            // contentType defaults to 'image/png'; a string that is not a valid media type makes
            // this constructor throw, which the catch turns into the exception message.
            content.Headers.ContentType = new MediaTypeWithQualityHeaderValue(contentType);
            var res = await clientBlob.PutAsync(key, content);
            if (res.IsSuccessStatusCode)
            {
                // Success returns a BoolModel with ApiResponse true; the response body is never
                // read.
                return new Result<BoolModel>(new BoolModel { ApiResponse = true }, true);
            }
            else
            {
                // With a reason phrase, the error text lists key, payload length, reason, status,
                // response body and the default and content headers on separate lines. Without
                // one, only the status name is returned, e.g. 403 gives 'Forbidden'.
                if(res.ReasonPhrase != null)
                {
                    var ttt = await res.Content.ReadAsStringAsync();
                    return new Result<BoolModel>("key= " + key + "\nLength: " + data.Length.ToString() + "\nReason: " + res.ReasonPhrase + "\nStatusCode: " + res.StatusCode.ToString() + "\nContent: " + ttt + "\nHeaders: " + clientBlob.DefaultRequestHeaders.ToString() + content.Headers.ToString());
                }
                else
                {
                    return new Result<BoolModel>(res.StatusCode.ToString());
                }
            }  
        }
        catch (Exception exception)
        {
            // Network errors, five-minute timeouts and header errors all come back as the bare
            // exception message, and nothing is logged here.
            return new Result<BoolModel>(exception.Message);
        }
    }
    #endregion
}
