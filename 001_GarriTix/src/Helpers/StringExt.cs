// String helpers the view models and models call: truncation, tag stripping, casing, feedback address.
using System.Net;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Converters;
using GarriTix.Models.Local;

namespace GarriTix.Helpers
{
    public static class StringExt
    {
        /// <summary>
        /// Keeps maxLength characters and adds "...", so the result can be three characters longer
        /// than maxLength. Null and empty strings come back unchanged.
        /// </summary>
        public static string Truncate(string value, int maxLength) =>
            string.IsNullOrEmpty(value) || value.Length <= maxLength ? value : value[..maxLength] + "...";

        /// <summary>
        /// Removes tags non-greedily before decoding entities, so an encoded "&amp;lt;b&amp;gt;"
        /// survives as the literal text "&lt;b&gt;". Null stays null.
        /// </summary>
        public static string StripTagsRegex(this string value) =>
            value == null ? null : WebUtility.HtmlDecode(Regex.Replace(value, "<.*?>", string.Empty));

        public static string TextCaseConverter(this string value, TextCaseType type) =>
            string.IsNullOrEmpty(value) ? value : new TextCaseConverter().ConvertFrom(value, type);

        /// <summary>
        /// Picks the feedback recipient by country. Any country not listed, including values
        /// outside the enum, gets the default address.
        /// </summary>
        public static string GetEmailRecipients(CountryEnum country) => country switch
        {
            CountryEnum.Norway => "kundeservice@garritix.no",
            CountryEnum.Denmark => "kundeservice@garritix.dk",
            CountryEnum.Finland => "asiakaspalvelu@garritix.fi",
            CountryEnum.EnglishGlobal => "support@garritix.com",
            _ => "kundservice@garritix.se"
        };
    }
}
