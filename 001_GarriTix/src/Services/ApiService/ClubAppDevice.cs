/*
 * Registers a device id with its token and platform code through the members API, and unregisters
 * it by device id, returning each outcome as a Result. RegisterDevice packs its arguments into a
 * DeviceInfoResponse wrapped in a DeviceInfoRequest before posting. In either method, a failure
 * carries the client's GenericResponse with the success flag cleared.
 */
using Microsoft.Maui.Devices;
using System;
using System.Threading.Tasks;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services.ApiService
{
    public class ClubAppDevice : IClubAppDevice
    {
        private readonly IMyRestClient restClient;
        private readonly ILogService logService;

        public ClubAppDevice(IMyRestClient restClient, ILogService logService)
        {
            this.restClient = restClient;
            this.logService = logService;
        }

        public async Task<Result<Models.DeviceInfoResponse>> RegisterDevice(string fcmToken, string deviceId)
        {
            // iOS maps to 0 and every other platform, Android included, maps to 1. The server
            // receives only this integer.
            var platformInt = DeviceInfo.Platform == DevicePlatform.iOS ? 0 : 1;

            var info = new Models.DeviceInfoResponse()
            {
                DeviceInfoId = deviceId,
                Platform = platformInt,
                FcmToken = fcmToken
            };

            // The request nests the id, platform and token under DeviceInfo, reusing the response
            // type as the inner object.
            var request = new Models.DeviceInfoRequest() { DeviceInfo = info };
            
            var restcall = await restClient.ExecutePostAsync<Models.DeviceInfoResponse>("ClubApp.ful/api/v2/members/registerdevice", request,null, true ,1);

            if (restcall is { WasSuccessful: true, Model: not null })
            {
                try
                {
                    return new Result<Models.DeviceInfoResponse>(restcall.Model, true);
                }
                catch (Exception e)
                {
                    logService.ConsoleWriteLineDebug(e.Message);
                    return new Result<Models.DeviceInfoResponse>(new Models.DeviceInfoResponse(), true);
                }
            }
            
            // A failed registration is returned with the success flag cleared.
            return new Result<Models.DeviceInfoResponse>(restcall.GenericResponse, false);
        }

        public async Task<Result<bool>> UnregisterDeviceOnDeviceId(string deviceId)
        {
            // The device id is appended to the path unchanged, so abc gives /unregisterdevice/abc,
            // and no query parameters are sent.
            var restcall = await restClient.ExecuteDeleteBoolAsync("ClubApp.ful/api/v2/members/unregisterdevice/" + deviceId, null, 
                false, 1);

            if (restcall.WasSuccessful)
            {
                return new Result<bool>(true, true);
            }
            
            // A failed unregister is returned with the success flag cleared.
            return new Result<bool>(restcall.GenericResponse, false);
        }
    }
}
