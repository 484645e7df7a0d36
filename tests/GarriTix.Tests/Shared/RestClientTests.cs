/*
 * Runs MyRestClient and BackendStatusService against a real HTTP listener on the loopback address,
 * with fakes for connectivity, logging and silent login. Each test sets the listener's status code
 * and reply body first, then makes one call. It then checks two things: what the listener recorded
 * (method, raw URL, body, X-Key header) and the result object the client returned. xUnit creates a
 * new instance for every test, so each test gets its own listener, and Dispose closes it
 * afterwards.
 */
using EvriLia.Shared;
using EvriLia.Shared.Models;
using EvriLia.Shared.Services;
using Xunit;

namespace GarriTix.Tests.Shared;

public class Item
{
    public string Name { get; set; }
    public int Count { get; set; }
    public string Note { get; set; }
}

public class RestClientTests : IDisposable
{
    readonly Loopback server = new();

    /// <summary>
    /// The ??= assigns default settings only when none exist yet, so an instance set up earlier is
    /// kept.
    /// </summary>
    public RestClientTests() => BramezoGlobals.AppSettings ??= new BramezoAppSettings();

    public void Dispose() => server.Dispose();

    /// <summary>
    /// Every client points at this test's listener URL and sends X-Key "k". The online flag decides
    /// what FakeInternet reports.
    /// </summary>
    MyRestClient Client(bool online = true) =>
        new(new FakeInternet(online), new TsLogServiceNone(), new FakeRestClientGeneric()) { ApiSettings = new ApiSettings { BaseUrl = server.Url, DefaultRequestHeaders = { { "X-Key", "k" } } } };

    [Fact]
    public async Task Get_SendsParametersAndReadsModel()
    {
        server.Reply = "{\"name\":\"n\",\"count\":2}";
        // Values that contain a newline are split into repeated keys, so "1\n2" becomes id=1&id=2.
        // The space in the path is sent as %20, while in the query a space becomes + and & becomes
        // %26.
        var r = await Client().ExecuteGetAsync<Item>("list items",
            new() { { "id", "1\n2" }, { "q", "a b&c" }, { "t", "x\ny" } });
        Assert.Equal(("/list%20items?id=1&id=2&q=a+b%26c&t=x&t=y", "k"), (server.Requests.Single().Url, server.Requests.Single().Key));
        Assert.True(r.WasSuccessful);
        Assert.Equal(("n", 2), (r.Model.Name, r.Model.Count));
    }

    [Fact]
    public async Task Post_SendsBodyWithoutNulls()
    {
        server.Reply = "{\"name\":\"back\"}";
        var r = await Client().ExecutePostAsync<Item>("items", new Item { Name = "n" });
        // The null Name is left out, but Count 0 is still sent. Property names keep the casing
        // they are declared with.
        Assert.Equal(("POST", "{\"Name\":\"n\",\"Count\":0}"), (server.Requests.Single().Method, server.Requests.Single().Body));
        Assert.Equal("back", r.Model.Name);
    }

    [Fact]
    public async Task Get_NullBody_IsUnreadable()
    {
        // A body that is the JSON literal null gives no model, so the call counts as a failure and
        // not as an empty success.
        server.Reply = "null";
        var r = await Client().ExecuteGetAsync<Item>("items");
        Assert.False(r.WasSuccessful);
        Assert.Equal("Unable to read data from the server.", r.ErrorMessage);
    }

    /// <summary>
    /// An error body may be an object or an array, and the first message is used in both cases. A
    /// body that is not JSON gives the fallback text and no GenericResponse.
    /// </summary>
    [Theory]
    [InlineData("{\"message\":\"Bad input\",\"internalMessage\":\"x\"}", "Bad input", "Bad input")]
    [InlineData("[{\"message\":\"Bad input\"},{\"message\":\"second\"}]", "Bad input", "Bad input")]
    [InlineData("not json", "A error occurred on the server. Please try again a little later.", null)]
    public async Task ErrorStatus_ReturnsGenericResponse(string body, string message, string generic)
    {
        (server.Status, server.Reply) = (400, body);
        var r = await Client().ExecuteGetAsync<Item>("items");
        Assert.False(r.WasSuccessful);
        Assert.Equal(message, r.ErrorMessage);
        Assert.Equal(generic, r.GenericResponse?.Message);
    }

    [Theory]
    [InlineData(true, "")]
    [InlineData(false, "response = false")]
    public async Task GetBool_ReadsBoolModel(bool answer, string message)
    {
        // bool.ToString gives "True"/"False", so it is lowercased to form valid JSON such as
        // {"apiResponse":true}. A false answer still succeeds but carries the message "response =
        // false".
        server.Reply = $"{{\"apiResponse\":{answer.ToString().ToLower()}}}";
        var r = await Client().ExecuteGetAsync<bool>("flag");
        Assert.True(r.WasSuccessful);
        Assert.Equal((answer, message), (r.Model, r.ErrorMessage));
    }

    [Fact]
    public async Task Offline_SendsNothing()
    {
        var r = await Client(online: false).ExecuteGetAsync<Item>("items");
        Assert.False(r.WasSuccessful);
        Assert.Equal("No internet connection.", r.ErrorMessage);
        // No request is recorded, which shows the connectivity check runs before anything is sent.
        Assert.Empty(server.Requests);
    }

    /// <summary>
    /// Market=SE arrives as market=se. It is joined with &amp; when the path already has a query,
    /// and with ? when it does not. Minimum 2.1.0 against app 2.0.9 gives too low = true; an equal
    /// version gives false.
    /// </summary>
    [Theory]
    [InlineData("status?app=1", true, "/status?app=1&market=se", "2.0.9", true)]
    [InlineData("status", false, "/status?market=se", "2.1.0", false)]
    public async Task BackendStatus_ReadsStatusAndComparesVersion(string path, bool includesParams, string url, string appVersion, bool tooLow)
    {
        server.Reply = "{\"minAppVersion\":\"2.1.0\",\"headerTitle\":\"Hi\"}";
        var r = await new BackendStatusService(new FakeInternet(true), new TsLogServiceNone()).CheckBackEndServiceAsync(
            new BackendStatusSettings { BaseUrl = server.Url, ApiPath = path }, new() { { "X-Key", "k" } }, new() { { "Market", "SE" } }, Version.Parse(appVersion), includesParams);
        Assert.Equal((url, "k"), (server.Requests.Single().Url, server.Requests.Single().Key));
        Assert.True(r.WasSuccessful);
        Assert.Equal(("Hi", tooLow), (r.Model.HeaderTitle, r.Model.AppVersionToLow));
    }

    [Fact]
    public async Task BackendStatus_ErrorStatus_Fails()
    {
        server.Status = 503;
        // Null headers and empty parameters are allowed. The 503 status produces the runtime error
        // message.
        var r = await new BackendStatusService(new FakeInternet(true), new TsLogServiceNone()).CheckBackEndServiceAsync(
            new BackendStatusSettings { BaseUrl = server.Url, ApiPath = "status" }, null, new(), new Version(9, 0, 0), false);
        Assert.False(r.WasSuccessful);
        Assert.StartsWith("runtime error in CheckBackEndServiceAsync", r.ErrorMessage);
    }
}
