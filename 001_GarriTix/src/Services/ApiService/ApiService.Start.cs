/*
 * Declares a single call that fetches a list of content items for a string key, wrapped in Result.
 */
using GarriTix.Services.ApiService.Models;
using System.Collections.Generic;
using EvriLia.Shared.Helpers;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppStart
    {
        Task<Result<List<EpiContentlItem>>> EpiContent(string key);
    }
}
