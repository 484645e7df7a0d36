/*
 * Converts DateOnly to and from JSON strings, parsing via DateTime and writing the current
 * culture's default date text.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

// ReSharper disable once CheckNamespace
namespace EvriLia.Maui.Controls;

public class DateOnlyJsonConverter : JsonConverter<DateOnly>
{
    public override DateOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A null string parses DateTime.MinValue's text instead, giving 0001-01-01.
        return DateOnly.FromDateTime(DateTime.Parse(reader.GetString() ?? DateTime.MinValue.ToString()));
    }

    public override void Write(Utf8JsonWriter writer, DateOnly value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString());
    }
}
