/*
 * Member account API contract covering login, registration, invites, single sign-on, reconsent
 * checks, gamification and stamp card details. Registration steps pass lists of AddChildRequest:
 * VerifyChildren returns a bool, while CompleteRegister and AddChildren return updated
 * UserDetails. Most calls return either UserDetails or bool inside a Result.
 */
using EvriLia.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarriTix.Services.ApiService
{
    public interface IClubAppMembers
    {
		/// <summary>
		/// A read-write timestamp held by the implementation; nothing in this contract sets it.
		/// </summary>
		DateTime ApiReloadDateTime { get; set; }

		Task<Result<Models.IsReconsentRequiredResponse>> IsReconsentRequired();

		/// <summary>
		/// Calling SingleSignOn with only a page name resolves to the string overload below,
		/// because this overload requires photobookId; photobookPageId defaults to 0.
		/// </summary>
		Task<Result<Models.SingleSignOnResponse>> SingleSignOn(string pageName, long photobookId, long photobookPageId = 0);

		Task<Result<Models.SingleSignOnResponse>> SingleSignOn(string pageName, string linkName = "");

        Task<Result<Models.UserDetails>> LoginUser(string email, string password);

        Task<Result<bool>> ForgotPassword(string email);

        Task<Result<Models.UserDetails>> Register(Models.RegisterRequest registerRequest);

        Task<Result<Models.UserDetails>> RegisterAdditionalInfo(Models.AdditionalInfoRequest registerRequest);

        Task<Result<Models.UserDetails>> IsActivated(Models.UserDetails userDetails);

        Task<Result<bool>> VerifyChildren(List<Models.AddChildRequest> childs);

        Task<Result<Models.UserDetails>> CompleteRegister(List<Models.AddChildRequest> childs);

        Task<Result<bool>> Invite(Models.InviteRequest invite);

        Task<Result<Models.UserDetails>> CancelInvite(int inviteId, int inviteType);

        Task<Result<Models.UserDetails>> GetMemberDetails();
        
        Task<Result<Models.UserDetails>> AddChildren(List<Models.AddChildRequest> childs);

        Task<Result<bool>> RegistrationChangeEmail(string currentEmail, string newEmail);

        Task<Result<bool>> GetUserActivity();

        Task<Result<Models.GamificationResponse>> Gamification(Models.GamificationRequest gamificationRequest);

        Task<Result<Models.StampCardDetails>> GetMemberStampcardDetails();
    }
}
