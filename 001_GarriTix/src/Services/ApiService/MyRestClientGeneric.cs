/*
 * Forwards silent login to the member service resolved on each call, and returns its result
 * unchanged.
 */
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;

namespace GarriTix.Services.ApiService;
public class MyRestClientGeneric : IMyRestClientGeneric
{
    public async Task<bool> SilentLogin(bool navigateToLoginOnError = false)
    {
        return await ServiceHelper.GetService<IMemberService>().SilentLogin(navigateToLoginOnError);
    }
}
