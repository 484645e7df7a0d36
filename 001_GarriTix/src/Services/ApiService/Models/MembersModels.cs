// API models for members: login, registration, member details, family and children.

namespace GarriTix.Services.ApiService.Models;

public class UserDetails
{
    public int GbwUserId { get; set; }
    public string Email { get; set; } = "";
    public string Firstname { get; set; } = "";
    public string Lastname { get; set; } = "";
    public string ProfileImageUrl { get; set; } = "";
    public string MembershipNumber { get; set; } = "";
    public string CountryIsoCode { get; set; } = "";
    public BdpUserStatus BdpUserStatus { get; set; } = BdpUserStatus.UnKnown;
    public bool IsAccountInactivated { get; set; }
    public bool IsOnboarded => BdpUserStatus == BdpUserStatus.Onboarded;
    public DateTime? PregnancyDueDate { get; set; }
    public int FamilyMemberProfileId { get; set; }
    public List<Children> Children { get; set; } = new();
    public FamilyDetails FamilyDetails { get; set; }
    public CoParentDetails CoParentDetails { get; set; }
    public List<FamilyInviteDetails> FamilyInviteDetails { get; set; } = new();
    public List<FamilyTag> Tags { get; set; } = new();
    public ContactDetails AddressForm { get; set; } = new();

    /// <summary>
    /// Counts a child only if the birth date is already past, the child is not hidden, and the
    /// birth date differs from PregnancyDueDate. When PregnancyDueDate is null the last test is
    /// always true. Example: a visible child born a year ago counts, but a past entry dated exactly
    /// on the due date does not.
    /// </summary>
    public bool HasActiveChildren() =>
        Children.Any(x => x.BirthDate < DateTime.Now && !x.Hidden && PregnancyDueDate != x.BirthDate);

    /// <summary>
    /// True only when no child counts as active and no due date is set. A profile whose only
    /// children are hidden or dated in the future still returns true.
    /// </summary>
    public bool HasNoActiveChildrenOrPregnancy() => !HasActiveChildren() && !PregnancyDueDate.HasValue;

    /// <summary>
    /// Reads only the userDetails argument, never this instance. A due date plus a hidden or
    /// future-dated child still returns true.
    /// </summary>
    public bool HasOnlyPregnancy(UserDetails userDetails) =>
        userDetails.PregnancyDueDate.HasValue && !userDetails.HasActiveChildren();

    public bool HasPartner() => CoParentDetails != null;

    /// <summary>
    /// A null FamilyDetails gives false. Otherwise the family's owner id is compared with this
    /// member's GbwUserId.
    /// </summary>
    public bool IsFamilyOwner() => FamilyDetails != null && FamilyDetails.OwnerGbwUserId == GbwUserId;

    /// <summary>
    /// Any due date qualifies, however far away it is. A visible child qualifies if born after now
    /// minus four years. For example, a child born three years ago qualifies, and so does one with
    /// a future birth date.
    /// </summary>
    public bool HasPregnancyAndChildLessThanFourYears(UserDetails userDetails) =>
        userDetails.PregnancyDueDate.HasValue ||
        userDetails.Children.Any(x => !x.Hidden && x.BirthDate > DateTime.Now.AddYears(-4));

    /// <summary>
    /// The upper bound is now plus 28 days, with no lower bound, so an overdue date also returns
    /// true. For example, a date 20 days ahead gives true and one 30 days ahead gives false.
    /// </summary>
    public bool HasPregnancyDateLessThanFourWeeksAway(UserDetails userDetails) =>
        userDetails.PregnancyDueDate.HasValue && userDetails.PregnancyDueDate.Value < DateTime.Now.AddDays(28);

    /// <summary>
    /// Same test with a 56-day bound: 50 days ahead gives true, 60 gives false.
    /// </summary>
    public bool HasPregnancyDateLessThanEightWeeksAway(UserDetails userDetails) =>
        userDetails.PregnancyDueDate.HasValue && userDetails.PregnancyDueDate.Value < DateTime.Now.AddDays(56);
}

public class Children
{
    /// <summary>
    /// Values start at 1, so a fresh Children has EventAction 0, which matches no named member.
    /// </summary>
    public enum EventActionEnum
    {
        Remove = 1,
        RemovePregnancy = 2,
        DeleteAccount = 3,
    }

    public int ChildId { get; set; }
    public int FamilyMemberProfileId { get; set; }
    public string ChildName { get; set; } = "";
    public DateTime BirthDate { get; set; }
    public bool BirthdayVerified { get; set; }
    public bool Hidden { get; set; }
    public string ProfileImageUrl { get; set; } = "";
    public SkinTone? SkinTone { get; set; }
    public EventActionEnum EventAction { get; set; }
    /// <summary>
    /// Recomputed from BirthDate on every read, so it follows changes to BirthDate.
    /// </summary>
    public string ChildAge => GarriTix.Helpers.DateFunctions.CalculateYourAge(BirthDate);
    /// <summary>
    /// ToShortDateString uses the current culture's short date pattern.
    /// </summary>
    public string BirthDateCaption => BirthDate.ToShortDateString();
}

public class FamilyDetails
{
    public int FamilyId { get; set; }
    public string FamilyName { get; set; } = "";
    public string FamilyImageUrl { get; set; } = "";
    public int OwnerGbwUserId { get; set; }
}

public class CoParentDetails
{
    public string Firstname { get; set; } = "";
    public string ProfileImageUrl { get; set; } = "";
}

public class FamilyInviteDetails
{
    public int Id { get; set; }
    public int InviteType { get; set; }
    public string ToEmail { get; set; } = "";
}

public class FamilyTag
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public string ProfileImageUrl { get; set; } = "";
}

public class LoginRequest
{
    public string Email { get; set; } = "";
    public string Password { get; set; } = "";
}

public class LoginResponse
{
    public UserDetails UserDetails { get; set; }
    public Authentication Authentication { get; set; }
}

/// <summary>
/// The expiry is kept as a string and is not parsed into a date here.
/// </summary>
public class Authentication
{
    public string Logintoken { get; set; } = "";
    public string LogintokenExpiration { get; set; } = "";
}

public class RegisterRequest
{
    public string Firstname { get; set; } = "";
    public string Lastname { get; set; } = "";
    public string Email { get; set; } = "";
    public string Password { get; set; } = "";
    public string CellPhone { get; set; } = "";
    public bool AgreeToTerms { get; set; }
}

public class ForgotPasswordRequest
{
    public string Email { get; set; } = "";
}

public class CompleteRegisterRequest
{
    /// <summary>
    /// One request per child to add, alongside the optional pregnancy date below.
    /// </summary>
    public List<AddChildRequest> Childs { get; set; } = new();
    public DateTime? PregnencyDate { get; set; }
    public bool ICarryTheBaby { get; set; }
}

public class AddChildRequest
{
    public string ChildName { get; set; } = "";
    public DateTime BirthDate { get; set; }
    public bool IsPregnancy { get; set; }
    public bool IsPartnerPregnant { get; set; }
    public string Image { get; set; }
    public SkinTone? SkinTone { get; set; }
    public bool ShowRemove { get; set; }
}

public class AdditionalInfoRequest
{
    public string StreetAddress { get; set; } = "";
    public string CoAddress { get; set; } = "";
    public string City { get; set; } = "";
    public string PostalCode { get; set; } = "";
    public string CountryIsoCode { get; set; } = "";
    public bool Skip { get; set; }
}

public class InviteRequest
{
    public string InviteEmail { get; set; }
    public string InvitePhoneNumber { get; set; }
}

public class IsReconsentRequiredResponse
{
    public bool IsReconsentRequired { get; set; }
    public string Message { get; set; } = "";
    public string ReconsentUrl { get; set; } = "";
}

public class SingleSignOnResponse
{
    public string RedirectUrl { get; set; } = "";
}

/// <summary>
/// Stamp count and slot count are separate, so the number of free slots is numberOfSlots minus
/// numberOfStamps.
/// </summary>
public class StampCardDetails
{
    public int numberOfStamps { get; set; }
    public int numberOfSlots { get; set; }
}

public class GamificationRequest
{
}

public class GamificationResponse
{
}

/// <summary>
/// Carries a DeviceInfoResponse as its payload, so sending and receiving share one device shape.
/// </summary>
public class DeviceInfoRequest
{
    public DeviceInfoResponse DeviceInfo { get; set; }
}

public class DeviceInfoResponse
{
    public string DeviceInfoId { get; set; } = "";
    public int Platform { get; set; }
    public string FcmToken { get; set; } = "";
}
