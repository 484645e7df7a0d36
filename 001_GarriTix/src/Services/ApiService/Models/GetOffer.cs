/*
 * Models an offer's details, a carousel and FAQ entries as response objects. Four of the five
 * classes derive from ObservableObject, but only properties whose setters call SetProperty raise
 * change notifications; plain auto-properties such as Heading do not. OfferDetailsResponse wraps
 * its raw image URL strings in ImagesString objects on each read of ImagesUrls, and gives its
 * button text a localized fallback. Faq keeps display state next to its question and answer.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Resources.Translations;
using System.Collections.Generic;

namespace GarriTix.Services.ApiService.Models
{
    public class OfferDetailsResponse : ObservableObject
    {
        public OfferDetailsResponse()
        {
            // OfferFaqs starts as an empty list, so a response that never sets it can be iterated
            // at once. Its public setter can still replace it with anything, including null.
            OfferFaqs = new List<Faq>();            
        }

        
        public List<Faq> OfferFaqs { get; set; }
        public List<string> Images { get; set; } = new List<string>();
        /// <summary>
        /// No wrapper list is stored. Each read of ImagesUrls builds a new list from the current
        /// Images, so edits to Images show up on the next read. No change notification is raised
        /// for ImagesUrls itself.
        /// </summary>
        public List<ImagesString> ImagesUrls
        {
            get
            {

                List<ImagesString> retVal = new List<ImagesString>();
                foreach (string itemUrl in Images)
                {
                    // Builds one wrapper per URL in the same order as Images, duplicates included;
                    // for example, two identical strings give two wrappers.
                    retVal.Add(new ImagesString() { SourceUrl = itemUrl });
                }

                return retVal;
                
            }                
        }
        
        public string Heading { get; set; } = "";
        public string BodyTextHTML { get; set; } = "";
        private string? _offersButtonText;
        public string OffersButtonText
        {
            get
            {
                // Both null and an empty string fall back to the localized Read_More text. The
                // setter still stores the raw value, so the fallback is worked out again on every
                // read.
                if(!string.IsNullOrEmpty(_offersButtonText))
                {
                    return _offersButtonText;
                }
                else
                {
                    return AppResources.Read_More;
                }
            }
            set
            {
                // SetProperty stores the value and raises a notification only when the new value
                // differs from the stored one.
                SetProperty(ref _offersButtonText, value);
            }
        }
        public string OfferBulletsTitle { get; set; } = "";
        public string OfferFaqsTitle { get; set; } = "";
        public string OfferBulletsHTML { get; set; } = "";
        public string PageUrl { get; set; } = "";
    }

    

    public class ImagesString : ObservableObject
    {
        public string SourceUrl { get; set; } = "";        
    }

    public class Faq : ObservableObject
    {
        public string Question { get; set; } = "";
        private string _answerHTML = "";
        public string AnswerHTML
        {
            get
            {
                return _answerHTML;
            }
            set
            {
                SetProperty(ref _answerHTML, value);
            }
        }
        /// <summary>
        /// ShowAnswer and Rotation are per-entry state held beside the content. Like AnswerHTML,
        /// their setters notify bound views only when the value changes.
        /// </summary>
        private bool _showAnswer = false;
        public bool ShowAnswer
        {
            get
            {
                return _showAnswer;
            }
            set
            {
                SetProperty(ref _showAnswer, value);
            }
        }
        private int _rotation = 0;
        public int Rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                SetProperty(ref _rotation, value);
            }
        }
    }

    /// <summary>
    /// Unlike the other classes here, it does not derive from ObservableObject. It only holds the
    /// list, which defaults to empty.
    /// </summary>
    public class CarouselResponse
    {
        public List<CarouselItem> CarouselList { get; set; } = new List<CarouselItem>();
    } 

    public class CarouselItem : ObservableObject
    {
        private string _title = "";
        public string Title
        {
            get
            {
                return _title;
            }
            set
            { 
                SetProperty(ref _title, value); 
            }
        }
        private string _imageUrl = "";
        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                SetProperty(ref _imageUrl, value);
            }
        }
    }
}
