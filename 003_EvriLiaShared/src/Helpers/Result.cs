namespace EvriLia.Shared.Helpers;

/// <summary>
/// Outcome of a call: the model on success, else an error message and the server's GenericResponse.
/// </summary>
public class Result<T>
{
	public T Model { get; set; }

	public bool WasSuccessful { get; set; }

	public string ErrorMessage { get; set; } = "";

	public GenericResponse GenericResponse { get; set; }

	public Result(T model, bool wasSuccessful = true)
	{
		Model = model;
		WasSuccessful = wasSuccessful;
	}

	public Result(string errorMessage, bool wasSuccessful = false)
	{
		ErrorMessage = errorMessage;
		WasSuccessful = wasSuccessful;
	}

	public Result(GenericResponse genericResponse, bool wasSuccessful = false)
	{
		GenericResponse = genericResponse;
		ErrorMessage = genericResponse?.Message ?? "";
		WasSuccessful = wasSuccessful;
		// Result<GenericResponse>(model, true) binds here, not to (T model): keep the model.
		if (wasSuccessful && genericResponse is T model)
			Model = model;
	}
}

/// <summary>
/// The error body the backend sends with a failed request.
/// </summary>
public class GenericResponse
{
	public string Message { get; set; } = "";

	public string InternalMessage { get; set; }

	public string Details { get; set; }

	public string Status { get; set; }
}
