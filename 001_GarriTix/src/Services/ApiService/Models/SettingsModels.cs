// API models for settings: contact details, e-mail change and family profile updates.
namespace GarriTix.Services.ApiService.Models;

/// <summary>
/// The same shape backs UserDetails.AddressForm, which starts as an empty instance rather than
/// null.
/// </summary>
public class ContactDetails
{
    public string Firstname { get; set; } = "";
    public string Lastname { get; set; } = "";
    public string Email { get; set; } = "";
    public string CellPhone { get; set; } = "";
    public string StreetAddress1 { get; set; } = "";
    public string CoAddress { get; set; } = "";
    public string PostalCode { get; set; } = "";
    public string City { get; set; } = "";
    public string CountryIsoCode { get; set; } = "";
}

public class UpdateEmailRequest
{
    public string CurrentEmail { get; set; } = "";
    public string NewEmail { get; set; } = "";
}

public class Media
{
    public string Image { get; set; } = "";
}

/// <summary>
/// Unlike the string fields, Media defaults to null. RemoveProfileImage is a separate flag from
/// Media, and SkinTone is nullable so it can be left unset.
/// </summary>
public class UpdateFamilyProfile
{
    public int FamilyProfileId { get; set; }
    public string Name { get; set; } = "";
    public DateTime BirthDate { get; set; }
    public Media Media { get; set; }
    public bool IsPregnancy { get; set; }
    public bool RemoveProfileImage { get; set; }
    public SkinTone? SkinTone { get; set; }
}
