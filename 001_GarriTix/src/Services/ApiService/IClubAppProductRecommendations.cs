/*
 * Returns recommended product items for one child, chosen by child id.
 */
using EvriLia.Shared.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppProductRecommendations
    {
        Task<Result<List<Models.ProductsItem>>> Products(int childId);
    }
}
