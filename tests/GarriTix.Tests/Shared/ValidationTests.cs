/*
 * Runs each string validator's Check on table-driven cases, and then how ValidatableObject
 * collects failures. Null and empty input fail every rule except IsEmptyOrDouble, which accepts
 * both.
 */
using System.Globalization;
using EvriLia.Shared.Validations;
using Xunit;

namespace GarriTix.Tests.Shared;

public class ValidationTests
{
    /// <summary>
    /// Surrounding spaces, mixed case, + and a quoted local part are accepted. Leading, trailing or
    /// doubled dots, a space in the local part, and a domain without a dot are rejected.
    /// </summary>
    [Theory]
    [InlineData("a.b@example.com", true)]
    [InlineData(" User+Tag@Mail.Example.SE ", true)]
    [InlineData("\"odd name\"@example.com", true)]
    [InlineData(".a@example.com", false)]
    [InlineData("a..b@example.com", false)]
    [InlineData("a.@example.com", false)]
    [InlineData("a@example", false)]
    [InlineData("a b@example.com", false)]
    [InlineData("", false)]
    [InlineData(null, false)]
    public void Email(string value, bool ok) => Assert.Equal(ok, new EmailValidator<string>().Check(value));

    /// <summary>
    /// The cases need a length of 6 to 30 (30 characters pass, 31 and 5 fail) and a letter together
    /// with some non-letter. All digits or all letters fail.
    /// </summary>
    [Theory]
    [InlineData("abc123", true)]
    [InlineData("abcde!", true)]
    [InlineData("a1a1a1a1a1a1a1a1a1a1a1a1a1a1a1", true)]
    [InlineData("a1a1a1a1a1a1a1a1a1a1a1a1a1a1a1a", false)]
    [InlineData("ab12c", false)]
    [InlineData("123456", false)]
    [InlineData("abcDEF", false)]
    [InlineData("", false)]
    [InlineData(null, false)]
    public void Password(string value, bool ok) => Assert.Equal(ok, new PasswordValidator<string>().Check(value));

    /// <summary>
    /// Accepted forms are 07 followed by eight digits, or the same number written with a +46, 0046
    /// or 46 prefix. Wrong lengths, a non-07 start and separators are rejected.
    /// </summary>
    [Theory]
    [InlineData("0701234567", true)]
    [InlineData(" +46701234567 ", true)]
    [InlineData("0046701234567", true)]
    [InlineData("46701234567", true)]
    [InlineData("0012345678", false)]
    [InlineData("070123456", false)]
    [InlineData("07012345678", false)]
    [InlineData("+4670123456", false)]
    [InlineData("070-1234567", false)]
    [InlineData("", false)]
    [InlineData(null, false)]
    public void CellPhone(string value, bool ok) => Assert.Equal(ok, new CellPhoneValidator<string>().Check(value));

    /// <summary>
    /// A string of only whitespace counts as empty.
    /// </summary>
    [Theory]
    [InlineData("a", true)]
    [InlineData("   ", false)]
    [InlineData("", false)]
    [InlineData(null, false)]
    public void NotNullOrEmpty(string value, bool ok) => Assert.Equal(ok, new IsNotNullOrEmptyRule<string>().Check(value));

    [Theory]
    [InlineData(null, true)]
    [InlineData("", true)]
    [InlineData("-1,5", true)]
    [InlineData("1.5", true)]
    [InlineData("1.2.3", false)]
    [InlineData("abc", false)]
    public void EmptyOrDouble_UnderCommaCulture(string value, bool ok)
    {
        // sv-SE uses a comma as the decimal separator. The cases show a dot is still accepted, but
        // a second dot is not.
        CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
        Assert.Equal(ok, new IsEmptyOrDoubleValidator<string>().Check(value));
    }

    [Theory]
    [InlineData("", new[] { "required", "email" })]
    [InlineData("a@example.com", new string[0])]
    public void ValidatableObject_CollectsEveryFailingRule(string value, string[] errors)
    {
        // With "x", the not-empty rule passes but the email rule fails, so the first Validate
        // returns false.
        var field = new ValidatableObject<string> { Value = "x" };
        field.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "required" });
        field.Validations.Add(new EmailValidator<string> { ValidationMessage = "email" });
        Assert.False(field.Validate());
        field.Value = value;
        Assert.Equal(errors.Length == 0, field.Validate());
        // Errors lists each failing rule's message, in the order the rules were added.
        Assert.Equal(errors, field.Errors);
        Assert.Equal(errors.Length == 0, field.IsValid);
    }
}
