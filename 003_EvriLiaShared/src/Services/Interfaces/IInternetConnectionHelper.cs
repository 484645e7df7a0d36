/*
 * Contract for connectivity and Wi-Fi checks.
 */
namespace EvriLia.Shared.Services.Interfaces;
public interface IInternetConnectionHelper
{
	bool InternetAccess();

	bool InternetAccess(IDialogService dialogService, bool showError = true);

	bool OnWifi();

	/// <summary>
	/// Defaults to wrapping the synchronous InternetAccess result in a completed task.
	/// </summary>
	Task<bool> IsInternetAvailable() => Task.FromResult(InternetAccess());
}
