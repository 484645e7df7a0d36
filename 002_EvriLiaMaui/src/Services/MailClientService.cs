#if ANDROID
using Android.Content;
#endif
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services.Interfaces;
#if ANDROID
using Application = Android.App.Application;
#endif

namespace EvriLia.Maui.Services;

public class MailClientService : IMailClientService
{
    /// <summary>
    /// Errors from the email composer, such as no mail app, are logged and swallowed, so callers
    /// get no sign of failure.
    /// </summary>
    public async Task CreateEmail(string subject, string body, List<string> recipient)
    {
        try
        {
            var message = new EmailMessage
            {
                Subject = subject,
                Body = body,
                To = recipient
            };
            await Email.ComposeAsync(message);
        }
        catch (Exception ex)
        {
            ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug("CreateEmail failed: " + ex.Message);
        }
    }

    public bool IsInstalled(string urlScheme)
    {
        throw new NotImplementedException();
    }

    public bool IsIosMailAppConfigured()
    {
        throw new NotImplementedException();
    }

    public bool SendMail(string subject, string body, string recipient)
    {
        throw new NotImplementedException();
    }

    public async Task OpenMail()
    {
        try
        {
#if ANDROID
            // Opens the default mail app's main screen without a draft; NewTask is needed because
            // the application context is not an activity.
            var mailIntent = new Intent(Intent.ActionMain);
            mailIntent.AddCategory(Intent.CategoryAppEmail);
            mailIntent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(mailIntent);
#endif
        }
        catch (Exception ex)
        {
            ServiceHelper.GetService<ILogService>().ConsoleWriteLineDebug("CreateEmail failed: " + ex.Message);
        }
        await Task.FromResult(true);
    }
}
