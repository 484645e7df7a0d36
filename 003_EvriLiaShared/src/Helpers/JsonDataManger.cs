/*
 * Reads an embedded resource as UTF-8 JSON and deserializes it to T, returning any exception's
 * message as a failed Result instead of throwing.
 */
using System;
using System.Reflection;
using System.Text;

namespace EvriLia.Shared.Helpers;

public static class JsonDataManger
{
	public static Result<T> GetAppSettings<T>(string name, Assembly assembly)
	{
		try
		{
			var stream = assembly.GetManifestResourceStream(name);
			var data = "";

			// A missing resource leaves data empty, so Deserialize throws and the catch returns
			// that error.
			if (stream != null)
			{
				using var reader = new StreamReader(stream, Encoding.UTF8);
				data = reader.ReadToEnd();
			}

			var dataFromBackend = System.Text.Json.JsonSerializer.Deserialize<T>(data);
			return new Result<T>(dataFromBackend, true);
		}
		catch (Exception mex)
		{
			return new Result<T>(mex.Message);
		}
	}
}
