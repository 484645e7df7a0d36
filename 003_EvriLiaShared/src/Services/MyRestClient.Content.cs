/*
 * Builds JSON request bodies by serialising the data with the client's jsonOptions into UTF-8
 * application/json content; null data gives the body null.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace EvriLia.Shared.Services;

public partial class MyRestClient
{
    private StringContent GetJsonPostContent(object? data) =>
        new StringContent(JsonSerializer.Serialize(data, jsonOptions), Encoding.UTF8, "application/json");
}
