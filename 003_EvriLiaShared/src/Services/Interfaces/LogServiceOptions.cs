/*
 * Log service settings: provider, per-platform keys, environment name and a debug-error flag.
 */
namespace EvriLia.Shared.Services.Interfaces;
public class LogServiceOptions
{
	public LogServiceProviders LogServiceProvider { get; set; }

	public string AndroidKey { get; set; } = "";

	public string IosKey { get; set; } = "";

	public string Environment { get; set; } = "";

	public bool LogDebugErrors { get; set; }
}
