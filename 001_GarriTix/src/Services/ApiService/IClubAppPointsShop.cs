/*
 * Points shop API contract covering points history, code redemption, membership level, point
 * transfer and code conversion.
 */
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppPointsShop
    {
        /// <summary>
        /// Unlike the other calls here, these two return a bare int with no Result wrapper.
        /// </summary>
        Task<int> GetCurrentCampaignCodes();
        Task<int> GetCurrentPoints();
        Task<Result<List<PointHistoryResponse>>> GetPointsHistory();
        Task<Result<RedeemCodeResponse>> RedeemCode(string code);
        Task<Result<MembershipLevelResponse>> GetMembershipLevel();
        Task<Result<TransferPointsResponse>> TransferPoints(TransferPointsRequest request);
        Task<Result<ConvertCodesResponse>> ConvertCodes(ConvertCodesRequest request);
        Task<Result<ConvertCodesTitlesResponse>> GetConvertCodesData();
        Task<Result<TransferPointsTitlesResponse>> GetPointTransferData();
    }
}
