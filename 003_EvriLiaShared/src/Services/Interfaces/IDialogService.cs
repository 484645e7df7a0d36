/*
 * Abstraction over alerts, prompts, action sheets, confirmations, progress indicators and toasts.
 */
namespace EvriLia.Shared.Services.Interfaces;
public interface IDialogService
{
	Task ShowAlertAsync(string message, string title, string buttonLabel);

	/// <summary>
	/// The bool tells which of the two buttons was chosen.
	/// </summary>
	Task<bool> ShowAlertAsync(string message, string title, string buttonAccept, string buttonCancel);

	Task<string> ShowPromptAsync(string message, string title, string ok, string cancel, string initValue = "");

	Task<string?> ShowActionSheetAsync(string? title, string? cancel, string? destructive, params string?[]? buttons);

	Task<bool> ConfirmAsync(string message, string title, string ok, string cancel);

	/// <summary>
	/// Hands back an IDisposable that the caller owns and must dispose.
	/// </summary>
	IDisposable GetProgress(string title = "");

	/// <summary>
	/// A toast lasts three seconds unless durationSecs says otherwise.
	/// </summary>
	void ShowToast(string message, int durationSecs = 3);
}
