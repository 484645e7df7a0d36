/*
 * Holds HTML text and a content URL, both defaulting to empty strings.
 */
using Newtonsoft.Json.Linq;

namespace GarriTix.Models.Local
{
   public class HtmlData
    {
        public string  HtmlText { get; set; } = "";

        public string ContentUrl { get; set; } = "";
    }
    
}
