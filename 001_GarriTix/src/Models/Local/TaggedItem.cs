/*
 * Taggable person for posts: the tag flag drives the text color, and Clone gives a separate copy
 * for edit-and-discard use.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Models.Local
{
    public class TaggedItem: ObservableObject, ICloneable
    {
        private string _profileImageUrl = "";
        private bool _isTaggedForPost;

        /// <summary>
        /// Public field, not a property, so bindings cannot observe changes to it.
        /// </summary>
        public int Id;
        public string Title { get; set; } = "";

        public string ProfileImageUrl { get 
            { 
                return _profileImageUrl; 
            } 
            set 
                {
                    SetProperty(ref _profileImageUrl, value);                
            } 
        }

        public bool IsTaggedForPost
        {
            get
            {
                return _isTaggedForPost;
            }
            set
            {
                SetProperty(ref _isTaggedForPost, value);
                // TextColor depends on the tag flag, so its change is raised here.
                OnPropertyChanged(nameof(TextColor));
            }
        }

        public Color TextColor
        {
            get
            {
                if (!IsTaggedForPost)
                    return AppColors.BlackColor;
                
                return AppColors.Primary500Color;
            }
            
        }

        /// <summary>
        /// Shallow copy: fields, including the current PropertyChanged subscribers, are copied, so
        /// existing handlers also get the clone's notifications.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
