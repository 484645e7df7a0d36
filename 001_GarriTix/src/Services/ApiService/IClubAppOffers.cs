/*
 * Offers API contract: listing all offers and fetching one offer's details by its id.
 */
using EvriLia.Shared.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppOffers
    {
        Task<Result<List<Models.OffersResponse>>> GetOffers();

        Task<Result<Models.OfferDetailsResponse>> GetOfferDetails(int offerId);
    }
}
