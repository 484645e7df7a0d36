/*
 * Holds a list of articles per category, created empty so callers can add to it without a null
 * check.
 */
using System.Collections.Generic;

namespace GarriTix.Services.ApiService.Models
{
    public class LibraryArticles
    {

        public LibraryArticles()
        {
           // Initializing Properties
            articlesInCategory = new List<ArticlesInCategory>();
        }

        public List<ArticlesInCategory> articlesInCategory { get; set; }
    }
}
