/*
 * Lists text content kinds, each carrying a Description string read through System.ComponentModel,
 * and the last four members are aliases of earlier ones.
 */
using System.ComponentModel;

namespace EvriLia.Maui.Controls;

public enum TextContentTypeEnum {

    [Description("")]
    None,

    [Description("EmailAddress")]
    EmailAddress,

    [Description("GivenName")]
    GivenName,

    [Description("FamilyName")]
    FamilyName,

    [Description("Phone")]
    Phone,

    [Description("addressStreet")]
    AddressStreet,

    [Description("City")]
    City,

    [Description("PostalCode")]
    PostalCode,

    [Description("Username")]
    Username,

    [Description("Password")]
    Password,

    /// <summary>
    /// Aliases share the same underlying value, so at runtime Email cannot be told apart from
    /// EmailAddress.
    /// </summary>
    Email = EmailAddress,

    Telephone = Phone,

    TelephoneNumber = Phone,

    StreetAddress = AddressStreet,

}
