/*
 * Cart API contract: the item count, adding a photobook by its id, and fetching the cart.
 */
using EvriLia.Shared.Helpers;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppCart
    {
        Task<Result<int>> CartNumberOfItems();

        Task<Result<Models.Cart>> AddPhotobookToCart(int photoBookId);

        Task<Result<Models.Cart>> CartGet();
    }
}
