/*
 * Keeps the app's per-device settings in the MAUI Preferences key-value store, with each property
 * reading and writing its own key and falling back to a fixed default when that key is absent.
 * Most properties pass straight through. The country setting also switches thread and resource
 * cultures on every get and set. The login token and password are AES-encrypted with the WelreVik
 * extension methods, and the filter is stored as JSON. DisplayAppRating reads and updates several
 * rating values in a single call. Preferences is the only state, so separate SettingsService
 * instances see the same values.
 */
using System.Globalization;
using System.Text.Json;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Resources.Translations;
using EvriLia.Shared.Services.Interfaces;

namespace GarriTix.Services
{
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Passphrase from which CreateKey derives the AES key for the stored token and password;
        /// changing it means values saved earlier can no longer be decrypted.
        /// </summary>
        private const string SecretKey = "SECRET_KEY_PLACEHOLDER";
        /// <summary>
        /// These strings are the storage keys and must stay exactly as written, spelling included;
        /// a renamed key orphans the saved value and the property falls back to its default.
        /// </summary>
        private const string SelectedUserCountryProperty = "selected_user_country";
        private const string CurrentGbwUserIdProperty = "current_gbwuserid";
        private const string AccessTokenProperty = "access_token";
        private const string AccessTokenExpireProperty = "access_token_expire";
        private const string ContractionListItemsProperty = "contraction_list_items";
        private const string ShowWeightHeightIntroProperty = "show_weight_heigt_intro";
        private const string ShowPhotoBookIntroProperty = "show_photobook_intro";
        private const string UseMetricSystemProperty = "use_metric_system";
        private const string OneTimeMessageNumberIdProperty = "one_time_message_number";
        private const string ShowChecklistsIntroProperty = "show_checklists_intro";
        private const string UserDetailsProperty = "user_details";
        private const string LoginUserNameProperty = "login_user_name";
        private const string LoginUserPasswordProperty = "login_user_password";
        private const string FilterRequestProperty = "filter_request";
        private const string IsFilterAppliedProperty = "is_filter_applied";
        private const string IsFilterDataAvailableProperty = "is_filter_data_available";
        private const string LastTimeAskedForRatingUnixTimeProperty = "last_time_asked_for_rating_unix_time";
        private const string AskedForRatingCountProperty = "asked_for_rating_count";
        private const string AppOpenedCountProperty = "app_opened_count";
        private const string AllowAskForRatingProperty = "allow_ask_for_rating";
        private const string LikesTheAppProperty = "likes_the_app";
        private const string AllowAskForPregnancyNameChangeProperty = "allow_ask_for_pregnancy_name_change";
        private const string ShowScannerIntroProperty = "show_scanner_intro";
        private const string ShowScannerCampaign202404IntroProperty = "show_scanner_intro_campaign_2404";
        private const string HideConvertPregnancyInStoryFeedProperty = "hide_convert_pregnancy_in_storyfeed";
        private const string ReceivedPushGoToNotificationViewProperty = "recieved_push_go_to_notification_view";
        private const string ReceivedPushGoToStageViewProperty = "recieved_push_go_to_stage_view";
        private const string HasGotten100PointsFromDiaperGameProperty = "has_gotten_100_points_from_diaper_game";
        private const string LastKnownStatusNotificationIsEnabledProperty = "last_knownd_status_notification_is_enabled";
        private const string ChildIdsThatHaveClosedSkinSelectionPopupProperty = "child_ids_that_have_closed_skin_selection_popup_property";

        /// <summary>
        /// Kept as one string; an absent key reads as string.Empty, and the format of its contents
        /// is left to callers.
        /// </summary>
        public string ChildIdsThatHaveClosedSkinSelectionPopup
        {
            get => Preferences.Get(ChildIdsThatHaveClosedSkinSelectionPopupProperty, string.Empty);
            set => Preferences.Set(ChildIdsThatHaveClosedSkinSelectionPopupProperty, value);
        }
        public bool ReceivedPushGoToStageView
        {
            get => Preferences.Get(ReceivedPushGoToStageViewProperty, false);
            set => Preferences.Set(ReceivedPushGoToStageViewProperty, value);
        }
        public bool ReceivedPushGoToNotificationView
        {
            get => Preferences.Get(ReceivedPushGoToNotificationViewProperty, false);
            set => Preferences.Set(ReceivedPushGoToNotificationViewProperty, value);
        }
        /// <summary>
        /// The country is saved as an int, and both accessors apply the matching culture as a side
        /// effect.
        /// </summary>
        public CountryEnum UserCountry
        {
            get
            {
                // The stored int is narrowed to byte before the enum cast, so only values 0 to 255
                // round-trip, and an absent key reads as 0.
                var country = (CountryEnum)(byte)Preferences.Get(SelectedUserCountryProperty, 0);
                // Reading the property also resets the calling thread's culture; for example, a
                // saved Norway value sets nb-NO on whichever thread reads it.
                SetCurrentCultureOnAllThreads(country);
                return country;
            }
            set
            {
                Preferences.Set(SelectedUserCountryProperty, (byte)value);
                SetCurrentCultureOnAllThreads(value);
            }
        }

        private readonly string _accessTokenDefault = string.Empty;
        /// <summary>
        /// Computed once per instance from a freshly constructed FilterRequest, so reading
        /// FilterRequest before anything was saved yields an object with that type's default
        /// values.
        /// </summary>
        private readonly string _filterRequestDefault = JsonSerializer.Serialize(new FilterRequest());

        public string SavedContractionItems
        {
            get => Preferences.Get(ContractionListItemsProperty, string.Empty);
            set
            {
                Preferences.Set(ContractionListItemsProperty, value);
            }
        }

        public int CurrentGbwUserId
        {
            // Reads as 0 until a user id has been stored.
            get => Preferences.Get(CurrentGbwUserIdProperty, 0);
            set => Preferences.Set(CurrentGbwUserIdProperty, value);
        }

        public bool ShowWeightHeightIntro
        {
            get => Preferences.Get(ShowWeightHeightIntroProperty, true);
            set => Preferences.Set(ShowWeightHeightIntroProperty, value);
        }

        public bool ShowPhotoBookIntro
        {
            get => Preferences.Get(ShowPhotoBookIntroProperty, true);
            set => Preferences.Set(ShowPhotoBookIntroProperty, value);
        }

        public DateTime AuthAccessTokenExpire
        {
            get
            {
                try
                {
                    // With no stored value, the default is one day before now, so a fresh install
                    // gets a time already in the past.
                    return Preferences.Get(AccessTokenExpireProperty, DateTime.Now.AddDays(-1));
                }
                catch (Exception)
                {
                    // If reading throws, the key is overwritten with yesterday's time and read
                    // again, so later reads of the rewritten value succeed.
                    Preferences.Set(AccessTokenExpireProperty, DateTime.Now.AddDays(-1));
                    return Preferences.Get(AccessTokenExpireProperty, DateTime.Now.AddDays(-1));
                }
            }
            set => Preferences.Set(AccessTokenExpireProperty, value);
        }

        public bool LastKnownStatusNotificationIsEnabled
        {
            get => Preferences.Get(LastKnownStatusNotificationIsEnabledProperty, false);
            set => Preferences.Set(LastKnownStatusNotificationIsEnabledProperty, value);
        }

        public string AuthAccessToken
        {
            get
            {
                // The stored form is "Base64 ciphertext;Base64 IV" from WelreVik.Encrypt, and a
                // null or empty stored value returns string.Empty without attempting decryption.
                var encrypetdToken = Preferences.Get(AccessTokenProperty, _accessTokenDefault);
                return string.IsNullOrEmpty(encrypetdToken)
                    ? string.Empty
                    : encrypetdToken.Decrypt(SecretKey);
            }
            // Null or empty values are stored as given and skip encryption, because
            // AesEncryptStringToBytes throws ArgumentNullException on empty text.
            set => Preferences.Set(AccessTokenProperty,
                string.IsNullOrEmpty(value)
                ? value
                : value.Encrypt(SecretKey));
        }

        public bool UseMetricSystem
        {
            get => Preferences.Get(UseMetricSystemProperty, true);
            set => Preferences.Set(UseMetricSystemProperty, value);
        }

        public bool ShowScannerIntro
        {
            get => Preferences.Get(ShowScannerIntroProperty, true);
            set => Preferences.Set(ShowScannerIntroProperty, value);
        }

        public bool ShowScannerCampaignIntro
        {
            // Returns true only inside a fixed local-time window compiled into the getter,
            // exclusive at both ends, and only while the stored flag is still true. Outside that
            // window it returns false whatever the flag holds, and the setter changes only the
            // flag.
            get => DateTime.Now > new DateTime(2024, 4, 29) &&
                   DateTime.Now < new DateTime(2024, 9, 1) &&
                   Preferences.Get(ShowScannerCampaign202404IntroProperty, true);
            set => Preferences.Set(ShowScannerCampaign202404IntroProperty, value);
        }

        public bool ShowChecklistsIntro
        {
            get => Preferences.Get(ShowChecklistsIntroProperty, true);
            set => Preferences.Set(ShowChecklistsIntroProperty, value);
        }

        public string LoginUserName
        {
            get => Preferences.Get(LoginUserNameProperty, string.Empty);
            set => Preferences.Set(LoginUserNameProperty, value);
        }

        /// <summary>
        /// Sets BramezoGlobals.LanguageCode, the calling thread's UI and formatting culture, and
        /// the Culture of both resource classes to the country's language. The thread cultures
        /// affect only the thread running this code, while the type-level values are seen
        /// everywhere.
        /// </summary>
        public void SetCurrentCultureOnAllThreads(CountryEnum country)
        {
            switch (country)
            {
                case CountryEnum.Denmark:
                {
                    BramezoGlobals.LanguageCode = "da-DK";
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("da-DK");
                    // CurrentCulture is given the same object as CurrentUICulture, so number and
                    // date formatting follow the chosen language too.
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                    AppResources.Culture = Thread.CurrentThread.CurrentUICulture;
                    TmResources.Culture = Thread.CurrentThread.CurrentUICulture;
                
                    break;
                }
                case CountryEnum.Norway:
                {
                    BramezoGlobals.LanguageCode = "nb-NO"; 
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("nb-NO");
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                    AppResources.Culture = Thread.CurrentThread.CurrentUICulture;
                    TmResources.Culture = Thread.CurrentThread.CurrentUICulture;
                
                    break;
                }
                case CountryEnum.Finland:
                {
                    BramezoGlobals.LanguageCode = "fi-FI";
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("fi-FI");
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                    AppResources.Culture = Thread.CurrentThread.CurrentUICulture;
                    TmResources.Culture = Thread.CurrentThread.CurrentUICulture;
                
                    break;
                }
                // Undefined, Sweden and any value not listed all fall into the Swedish branch; a
                // stored byte outside the enum lands here. The position of the default label among
                // the cases has no effect, so EnglishGlobal still gets its own branch.
                case CountryEnum.Undefined:
                case CountryEnum.Sweden:
                default:
                {
                    BramezoGlobals.LanguageCode = "sv-SE";
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("sv-SE");
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                    AppResources.Culture = Thread.CurrentThread.CurrentUICulture;
                    TmResources.Culture = Thread.CurrentThread.CurrentUICulture;
                    
                    break;
                }
                case CountryEnum.EnglishGlobal:
                {
                    BramezoGlobals.LanguageCode = "en-US";
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                    Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                    AppResources.Culture = Thread.CurrentThread.CurrentUICulture;
                    TmResources.Culture = Thread.CurrentThread.CurrentUICulture;
                    break;
                }
            }
            
            // Read only after the resource culture has been set, so the title comes out in the
            // newly chosen language.
            BramezoGlobals.ApplicationTitle = AppResources.GarriTix;
        }


        public int OneTimeMessageNumber
        {
            get => Preferences.Get(OneTimeMessageNumberIdProperty, 0);
            set => Preferences.Set(OneTimeMessageNumberIdProperty, value);
        }

        public string LoginUserPassword
        {
            get
            {
                var encryptedPassword = Preferences.Get(LoginUserPasswordProperty, string.Empty);
                return string.IsNullOrEmpty(encryptedPassword)
                    ? string.Empty
                    : encryptedPassword.Decrypt(SecretKey);
            }
            // Uses the same encryption and empty-value handling as AuthAccessToken under its own
            // key. Aes.Create picks a fresh IV on each write, so saving the same password twice
            // stores different text.
            set => Preferences.Set(LoginUserPasswordProperty,
                string.IsNullOrEmpty(value)
                    ? value
                    : value.Encrypt(SecretKey));
        }

        /// <summary>
        /// Raw JSON view of the same key that FilterRequest uses; storing a string that is not
        /// valid FilterRequest JSON makes the FilterRequest getter throw when it deserializes.
        /// </summary>
        public string SavedFilterRequest
        {
            get => Preferences.Get(FilterRequestProperty, _filterRequestDefault);
            set => Preferences.Set(FilterRequestProperty, value);
        }

        public bool IsFilterApplied
        {
            get => Preferences.Get(IsFilterAppliedProperty, false);
            set => Preferences.Set(IsFilterAppliedProperty, value);
        }

        public FilterRequest FilterRequest
        {
            get
            {
                var savedFilterString = Preferences.Get(FilterRequestProperty, _filterRequestDefault);
                return JsonSerializer.Deserialize<FilterRequest>(savedFilterString)!;
            }
            set
            {
                var filterString = JsonSerializer.Serialize(value);
                Preferences.Set(FilterRequestProperty, filterString);
            }
        }

        public bool IsFilterDataAvailable
        {
            get => Preferences.Get(IsFilterDataAvailableProperty, false);
            set => Preferences.Set(IsFilterDataAvailableProperty, value);
        }

        /// <summary>
        /// Reading this property has side effects, so callers should read it once per decision. It
        /// may reset the yearly counters, and when it returns true it counts the prompt and stamps
        /// the time. The setter ignores any value given.
        /// </summary>
        public bool DisplayAppRating
        {
            get
            {
                try
                {
                    // Computed once, before any reset, so the 30-day test below still uses the old
                    // gap. For example, a last prompt 400 days ago resets the count to 0, then
                    // passes the test with 400 > 30 and returns true in the same read, leaving the
                    // count at 1.
                    var timeSince = (DateTime.Now - LastTimeAskedForRating).TotalDays;
                    if (timeSince > 365)
                    {
                        LastTimeAskedForRating = DateTime.Now;
                        AskedForRatingCount = 0;
                        // This reset also re-enables prompting if it had been turned off, so a
                        // stored false lasts only until a year has passed since the last prompt.
                        AllowAskForRating = true;
                    }

                    // All four must hold: prompting allowed, fewer than 4 prompts so far, more
                    // than 5 app openings, and more than 30 days since the stored time. With
                    // nothing stored, the time defaults to 31 days ago, so the first prompt can
                    // come once AppOpenedCount reaches 6. The next prompt comes at least 30 days
                    // later, and after 4 prompts it stays false until the yearly reset.
                    if (AllowAskForRating && AskedForRatingCount < 4 && AppOpenedCount > 5 && timeSince > 30)
                    {
                        AskedForRatingCount += 1;
                        LastTimeAskedForRating = DateTime.Now;
                        return true;
                    }

                    return false;
                }
                catch (Exception ex)
                {
                    // Any exception, such as a failing Preferences read, is reported through the
                    // ILogService that ServiceHelper resolves and is treated as not showing the
                    // prompt.
                    ServiceHelper.GetService<ILogService>().ReportError(ex, "Error in DisplayAppRating property");
                    return false;
                }
            }
            set { }
        }

        public DateTime LastTimeAskedForRating
        {
            get
            {
                try
                {
                    // The 31-day default puts a fresh install just past the 30-day gap that
                    // DisplayAppRating requires.
                    return Preferences.Get(LastTimeAskedForRatingUnixTimeProperty, DateTime.Now.AddDays(-31));
                }
                catch (Exception)
                {
                    // When reading throws, the key is rewritten to one day ago, which falls inside
                    // the 30-day gap, so no prompt follows for about another 30 days.
                    var lean = DateTime.Now.AddDays(-1);
                    Preferences.Set(LastTimeAskedForRatingUnixTimeProperty, lean);
                    return lean;
                }
            }
            set => Preferences.Set(LastTimeAskedForRatingUnixTimeProperty, value);
        }

        public int AskedForRatingCount
        {
            get => Preferences.Get(AskedForRatingCountProperty, 0);
            set => Preferences.Set(AskedForRatingCountProperty, value);
        }

        public int AppOpenedCount
        {
            // DisplayAppRating requires this to be above 5, and nothing in this class increments
            // it.
            get => Preferences.Get(AppOpenedCountProperty, 0);
            set => Preferences.Set(AppOpenedCountProperty, value);
        }

        public bool AllowAskForRating
        {
            get => Preferences.Get(AllowAskForRatingProperty, true);
            set => Preferences.Set(AllowAskForRatingProperty, value);
        }

        public bool LikesTheApp
        {
            get => Preferences.Get(LikesTheAppProperty, false);
            set => Preferences.Set(LikesTheAppProperty, value);
        }

        public bool AllowAskForPregnancyNameChange
        {
            get => Preferences.Get(AllowAskForPregnancyNameChangeProperty, true);
            set => Preferences.Set(AllowAskForPregnancyNameChangeProperty, value);
        }

        public bool HideConvertPregnancyInStoryFeed
        {
            get => Preferences.Get(HideConvertPregnancyInStoryFeedProperty, false);
            set => Preferences.Set(HideConvertPregnancyInStoryFeedProperty, value);
        }
        
        public bool HasGotten100PointsFromDiaperGame
        {
            get => Preferences.Get(HasGotten100PointsFromDiaperGameProperty, false);
            set => Preferences.Set(HasGotten100PointsFromDiaperGameProperty, value);
        }
    }

    /// <summary>
    /// Extension methods that turn a string into "Base64 ciphertext;Base64 IV" and back with AES,
    /// using a key derived from a passphrase through Rfc2898DeriveBytes. Both directions must be
    /// given the same passphrase.
    /// </summary>
    public static class WelreVik
    {
        public static string Decrypt(this string encryptedValue, string encryptionKey)
        {
            // Splits at the first ';', taking the part after it as the IV and the part before it
            // as the ciphertext. Base64 text never contains ';', so the first one is the
            // separator. With no ';', IndexOf returns -1 and the Substring(0, -1) call on the next
            // line throws ArgumentOutOfRangeException.
            var iv = encryptedValue.Substring(encryptedValue.IndexOf(';') + 1
                , encryptedValue.Length - encryptedValue.IndexOf(';') - 1);
            encryptedValue = encryptedValue.Substring(0, encryptedValue.IndexOf(';'));
            return AesDecryptStringFromBytes(Convert.FromBase64String(encryptedValue)
                , CreateKey(encryptionKey), Convert.FromBase64String(iv));
        }


        public static string Encrypt(this string clearValue, string encryptionKey)
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                // The key is derived again on each call. The random IV that Aes.Create supplies is
                // appended after the ';' so Decrypt can recover it.
                aes.Key = CreateKey(encryptionKey);
                var clearBytes = AesEncryptStringToBytes(clearValue, aes.Key, aes.IV);
                return Convert.ToBase64String(clearBytes) + ";" + Convert.ToBase64String(aes.IV);
            }
        }

        /// <summary>
        /// Derives keyBytes bytes (32 by default, giving a 256-bit AES key) with 300 iterations
        /// over a fixed salt. Because the salt is fixed, the same password always yields the same
        /// key, which is what lets Decrypt rebuild the key used by Encrypt.
        /// </summary>
        private static byte[] CreateKey(string password, int keyBytes = 32)
        {
            var saltStringBytes = System.Text.Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");
            var iterations = 300;
            var keyGeneration = new System.Security.Cryptography.Rfc2898DeriveBytes(password, saltStringBytes, iterations);

            return keyGeneration.GetBytes(keyBytes);
        }

        private static byte[] AesEncryptStringToBytes(string plainText, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
            {
                // Empty text is rejected here along with null, which is why the settings
                // properties skip encryption for empty values.
                throw new System.ArgumentNullException(nameof(plainText));
            }
            if (key == null || key.Length == 0)
            {
                throw new System.ArgumentNullException(nameof(key));
            }
            if (iv == null || iv.Length == 0)
            {
                throw new System.ArgumentNullException(nameof(iv));
            }

            // Create an encryptor to perform the stream transform.
            using (var aesAlg = System.Security.Cryptography.Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;

                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                var msEncrypt = new System.IO.MemoryStream();
                // Disposing the writer and then the CryptoStream writes the final padded block
                // into msEncrypt before it is read. ToArray still works after the CryptoStream has
                // disposed the MemoryStream it wraps.
                using (var csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    using (var swEncrypt = new System.IO.StreamWriter(csEncrypt))
                    {
                        //Write all data to the stream.
                        swEncrypt.Write(plainText);
                    }
                }

                // Return the encrypted bytes from the memory stream.
                return msEncrypt.ToArray();
            }
        }

        /// <summary>
        /// Mirror of AesEncryptStringToBytes: it needs the same key and IV, reads through a
        /// CryptoStream, and decodes with the StreamReader default of UTF-8, matching the writer's
        /// default.
        /// </summary>
        private static string AesDecryptStringFromBytes(byte[] cipherText, byte[] key, byte[] iv)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
            {
                throw new System.ArgumentNullException(nameof(cipherText));
            }
            if (key == null || key.Length == 0)
            {
                throw new System.ArgumentNullException(nameof(key));
            }
            if (iv == null || iv.Length == 0)
            {
                throw new System.ArgumentNullException(nameof(iv));
            }

            // Declare the Aes object
            // used to decrypt the data.
            var aesAlg = System.Security.Cryptography.Aes.Create();

            // The finally block disposes the Aes object even when decryption throws.
            try
            {
                // Declare the string used to hold
                // the decrypted text.
                string plaintext;

                // Create a decryptor to perform the stream transform.
                aesAlg.Key = key;
                aesAlg.IV = iv;
                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (var msDecrypt = new System.IO.MemoryStream(cipherText))
                {
                    using (var csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new System.IO.StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }

                return plaintext;
            }
            finally
            {
                // Clear the Aes object.
                aesAlg?.Dispose();
            }
        }
    }
}
