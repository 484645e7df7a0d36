using System.Text.RegularExpressions;

namespace EvriLia.Shared.Helpers;

public static class StringExtensions
{
	/// <summary>
	/// Escapes what may not stand in a URL (spaces, control and non-ASCII characters); the URL's own
	/// separators and already escaped parts stay as they are.
	/// </summary>
	public static string EscapeDataString(this string value) =>
		Regex.Replace(value, @"[^\x21-\x7E]+", m => Uri.EscapeDataString(m.Value));
}
