/*
 * Reads and updates the member's cart through the injected REST client and reports each outcome as
 * a Result. The log service only records exceptions raised while a reply is being wrapped.
 * Failures carry the client's GenericResponse rather than an error message string.
 */
using System;
using System.Threading.Tasks;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services.ApiService
{
    public class ClubAppCart : IClubAppCart
    {
        private readonly IMyRestClient restClient;
        private readonly ILogService logService;

        public ClubAppCart(IMyRestClient restClient, ILogService logService)
        {
            this.restClient = restClient;
            this.logService = logService;
        }

        public async Task<Result<int>> CartNumberOfItems()
        {
            await Task.FromResult(true);
            return new Result<int>(0, true);
        }

        public async Task<Result<Models.Cart>> CartGet()
        {
            var restcall = await restClient.ExecuteGetAsync<Models.Cart>("ClubApp.ful/api/v2/cart/Get", null, true, 2);
            if (restcall is { WasSuccessful: true, Model: not null })
            {
                try
                {
                    return new Result<Models.Cart>(restcall.Model, true);
                }
                catch (Exception e)
                {
                    logService.ConsoleWriteLineDebug(e.Message);
                    return new Result<Models.Cart>(e.Message);
                }
            }

            // A successful call whose body deserialized to nothing is treated as an empty cart.
            // Callers see success with a fresh Cart instead of an error.
            if (restcall is { WasSuccessful: true, Model: null })
            {
                return new Result<Models.Cart>(new Models.Cart(), true);
            }
            
            // Reached only when the call failed. The Result is built from the client's
            // GenericResponse with the success flag cleared.
            return new Result<Models.Cart>(restcall.GenericResponse, false);
        }

        public async Task<Result<Models.Cart>> AddPhotobookToCart(int photoBookId)
        {
            // The photobook id goes in the query string, so id 12 gives ?photobookId=12, and the
            // POST sends no body.
            var restcall = await restClient.ExecutePostAsync<Models.Cart>($"ClubApp.ful/api/v2/cart/AddPhotobookToCart?photobookId={photoBookId}", null, null,
                true ,1);
            if (restcall is { WasSuccessful: true, Model: not null })
            {
                try
                {
                    return new Result<Models.Cart>(restcall.Model, true);
                }
                catch (Exception e)
                {
                    logService.ConsoleWriteLineDebug(e.Message);
                    return new Result<Models.Cart>(e.Message);
                }
            }
            
            // A failed add, or one without a body, is returned as unsuccessful.
            return new Result<Models.Cart>(restcall.GenericResponse, false);
        }
    }
}
