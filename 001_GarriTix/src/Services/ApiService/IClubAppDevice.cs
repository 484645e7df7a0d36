/*
 * Device contract: registers a device with its fcmToken and deviceId, and unregisters it by
 * deviceId.
 */
using EvriLia.Shared.Helpers;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppDevice
    {        
        Task<Result<Models.DeviceInfoResponse>> RegisterDevice(string fcmToken, string deviceId);

        Task<Result<bool>> UnregisterDeviceOnDeviceId(string deviceId);
    }
}
