/*
 * Wrappers holding one typed ApiResponse value, plus an Error carrying a message.
 */
namespace EvriLia.Shared.Helpers;
public class BoolModel
{
	public bool ApiResponse { get; set; }

}
public class StringModel
{
	public string ApiResponse { get; set; } = "";

}

public class IntModel
{
	public int ApiResponse { get; set; }
}

public class Error
{
	public string Message { get; set; } = "";
}
