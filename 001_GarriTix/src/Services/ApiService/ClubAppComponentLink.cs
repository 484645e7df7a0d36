/*
 * Looks up a component link by id through a single GET and wraps the StringModel reply in a
 * Result. A failure carries the client's GenericResponse.
 */
using System;
using System.Threading.Tasks;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Services;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services.ApiService
{
    public class ClubAppComponentLink : IClubAppComponentLink
    {
        private readonly IMyRestClient restClient;
        private readonly ILogService logService;

        public ClubAppComponentLink(IMyRestClient restClient, ILogService logService)
        {
            this.restClient = restClient;
            this.logService = logService;
        }

        public async Task<Result<StringModel>> GetComponentLink(string id)
        {
            // The id is concatenated unchanged after componentId=, so id abc requests
            // ?componentId=abc. A null id leaves the value empty.
            var restcall = await restClient.ExecuteGetAsync<StringModel>("ClubApp.ful/api/v1/GetComponentLink?componentId=" + id, null, true, 2);

            if (restcall is { WasSuccessful: true, Model: not null })
            {
                try
                {
                    return new Result<StringModel>(restcall.Model, true);
                }
                catch (Exception e)
                {
                    logService.ConsoleWriteLineDebug(e);
                    return new Result<StringModel>(string.Empty);
                }
            }
            
            // Failure is returned with the success flag cleared, carrying the server
            // response.
            return new Result<StringModel>(restcall.GenericResponse, false);
        }
    }
}
