namespace EvriLia.Maui.Services;

/// <summary>
/// SendMail and CreateEmail differ. SendMail takes one recipient and returns success as a bool.
/// CreateEmail takes a list of recipients and reports no success value, only completion.
/// </summary>
public interface IMailClientService {
    /// <summary>
    /// Checks if a email client application in installed in system
    /// </summary>
    /// <param name="urlScheme"></param>
    /// <returns>true when the email client is installed</returns>
    bool IsInstalled(string urlScheme);

    /// <summary>
    /// Checks if a email client is configured in iOS phone
    /// </summary>
    /// <returns>true when the email client is configured</returns>
    bool IsIosMailAppConfigured();

    /// <summary>
    /// Allows developers to create email layout and send a mail from application.
    /// </summary>
    /// <param name="subject">Displayed in the mail subject header.</param>
    /// <param name="body">Displayed in the body of the message.</param>
    /// <param name="recipient">Places the provided email address as a recipient of this email message.</param>
    /// <returns>Returns the mail sending succeed or Failed.</returns>
    bool SendMail(string subject, string body, string recipient);

    /// <summary>
    /// open mail client of the phone for sending mail
    /// </summary>
    /// <returns>task result</returns>
    Task OpenMail();

    /// <summary>
    /// Allows developers to create email layout and send a mail from application.
    /// </summary>
    /// <param name="subject">Displayed in the mail subject header.</param>
    /// <param name="body">Displayed in the body of the message.</param>
    /// <param name="recipient">Places the provided email address as a recipient of this email message.</param>
    /// <returns>task result</returns>
    Task CreateEmail(string subject, string body, List<string> recipient);
}
