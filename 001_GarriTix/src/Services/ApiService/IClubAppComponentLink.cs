/*
 * Fetches a component link for a string id, wrapped in a StringModel.
 */
using EvriLia.Shared.Helpers;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppComponentLink
    {
        Task<Result<StringModel>> GetComponentLink(string id);
    }
}
