/*
 * Handles push-notification device registration with the backend device API, on top of
 * NotificationServiceBase. Registration runs the base logic first, then sends the Firebase token
 * with the device id unless that token is already registered for the user, and records the token
 * after a successful call. Unregistration removes the device by its id. Both public methods report
 * exceptions to the log service and return false.
 */
using GarriTix.Services.ApiService;
using EvriLia.Maui.Services.FirebaseServices;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services;

public class NotificationService : NotificationServiceBase
{
    private readonly ILogService logService;
    private readonly IPlatformFunctions platformFunctions;
    private readonly IClubAppDevice clubAppDevice;

    public NotificationService(ILogService logService, IPlatformFunctions platformFunctions, IClubAppDevice clubAppDevice ) : base(logService, platformFunctions)
    {
        this.logService = logService;
        this.platformFunctions = platformFunctions;
        this.clubAppDevice = clubAppDevice;
    }
    /// <summary>
    /// Returns false for an empty token or after any exception; otherwise it returns true once
    /// RegisterFcmToken has finished.
    /// </summary>
    public override async Task<bool> RegisterFcmTokenIfNeeded(string token, string username)
    {
        await base.RegisterFcmTokenIfNeeded(token, username);
        string deviceUniqueId = platformFunctions.GetDeviceId();
        logService.ConsoleWriteLineDebug("Implement API call to backend to update Firebase token" + Environment.NewLine + "Token: " + token + Environment.NewLine + "DeviceId: " + deviceUniqueId);
        if (token == "")
        {
            logService.ConsoleWriteLineDebug("NO fcmToken found to register");
            return false;
        }
        try
        {
            await RegisterFcmToken(token, username);
            logService.ConsoleWriteLineDebug("Has fcmToken " + token);
            
            return true;
        }
        catch (Exception ex)
        {
            Dictionary<string, object> dictionary = new()
            {
                {
                    "Info",
                    "Error in Notification service RegisterFcmTokenIfNeeded"
                }
            };
            logService.ReportError(ex, dictionary);
            return false;
        }
    }

    public override async Task<bool> UnregisterDevice()
    {
        // The tuple is read before the base unregistration runs; an empty string in its second
        // item ends the call with false and no backend request.
        Tuple<bool, string> resultValidate = await CheckIfValidExist();
        await base.UnregisterDevice(); 
        if (resultValidate.Item2 == "")
        {
            logService.ConsoleWriteLineDebug("NO fcmToken found to unregister");
            return false;
        }
        try
        {
            // The device is removed by its platform device id rather than by token, and the result
            // mirrors the API's WasSuccessful.
            var responsep = await clubAppDevice.UnregisterDeviceOnDeviceId(platformFunctions.GetDeviceId());
            return responsep.WasSuccessful;
        }
        catch (Exception ex)
        {
            Dictionary<string, object> dictionary = new()
            {
                {
                    "Info",
                    "Error in Notification service RegisterFcmTokenIfNeeded"
                }
            };
            logService.ReportError(ex, dictionary);
            return false;
        }
    }

    private async Task<bool> RegisterFcmToken(string fcmToken, string username)
    {
        if (fcmToken == "")
        {
            logService.ConsoleWriteLineDebug("NO fcmToken found to register");
            return false;
        }
        // Skips the network call when TokenIsRegisteredInBackend reports this token for this
        // username.
        if (TokenIsRegisteredInBackend(fcmToken, username))
        {
            return true;
        }
        var model = await clubAppDevice.RegisterDevice(fcmToken, platformFunctions.GetDeviceId());
        if (model.WasSuccessful)
        {
            // Only a successful registration records the token and username through
            // SaveLastRegisteredToken.
            SaveLastRegisteredToken(fcmToken, username);
            logService.ConsoleWriteLineDebug("RegisterDevice SUCCESS");
        }
        else
        {
            logService.ConsoleWriteLineDebug(model.ErrorMessage);
            logService.ConsoleWriteLineDebug("RegisterDevice FAIL");
        }
        return true;
    }
}
