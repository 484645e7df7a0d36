/*
 * Holds a token string and its expiry; Token starts empty.
 */
namespace EvriLia.Shared.Services;

public class TokenModel
{
	public DateTime TokenExpire { get; set; }

	public string Token { get; set; } = "";
}
