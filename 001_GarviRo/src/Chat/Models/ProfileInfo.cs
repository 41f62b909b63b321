/*
 * Holds a contact's card as read from JSON and derives the values a view binds to: an opacity for
 * each action and whether the profile text shows. Only IsFavourite raises change notifications,
 * for itself and for FavouriteOpacity. The other properties raise none, so their derived values
 * are whatever the properties hold when read.
 */
using Newtonsoft.Json;
namespace GarviRo.Chat.Models
{
    /// <summary>
    /// A contact's card. The actions whose detail is missing (no mobile, no mail, no social link)
    /// are dimmed, and so is the favourite star while the contact is not a favourite.
    /// </summary>
    public class ProfileInfo : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Opacity values: 1 draws an action at full strength and 0.3 draws it dimmed.
        /// </summary>
        private const double Enabled = 1, Dimmed = 0.3;
        private bool _IsFavourite;

        [JsonProperty("ContactId")]
        public string ContactId { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Designation")]
        public string Designation { get; set; }

        [JsonProperty("CompanyName")]
        public string CompanyName { get; set; }

        [JsonProperty("Mobile")]
        public string Mobile { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("ProfofileImageSource")]
        public string ProfofileImageSource { get; set; }

        [JsonProperty("FacebookURL")]
        public string FacebookURL { get; set; }

        [JsonProperty("LinkedinURL")]
        public string LinkedinURL { get; set; }

        [JsonProperty("TwitterURL")]
        public string TwitterURL { get; set; }

        [JsonProperty("Profile")]
        public string Profile { get; set; }

        [JsonProperty("IsFavourite")]
        public bool IsFavourite
        {
            get { return _IsFavourite; }
            set
            {
                _IsFavourite = value;
                // FavouriteOpacity is computed from this flag, so it is raised here too to keep
                // the star in step.
                OnPropertyChanged(nameof(IsFavourite));
                OnPropertyChanged(nameof(FavouriteOpacity));
            }
        }

        /// <summary>
        /// Example: a null or "" Mobile gives 0.3, while any other text, even a single space, gives
        /// 1.
        /// </summary>
        [JsonIgnore]
        public double PhoneOpacity => string.IsNullOrEmpty(Mobile) ? Dimmed : Enabled;

        [JsonIgnore]
        public double MailOpacity => string.IsNullOrEmpty(Email) ? Dimmed : Enabled;

        [JsonIgnore]
        public double FacebookOpacity => string.IsNullOrEmpty(FacebookURL) ? Dimmed : Enabled;

        [JsonIgnore]
        public double LinkedinOpacity => string.IsNullOrEmpty(LinkedinURL) ? Dimmed : Enabled;

        [JsonIgnore]
        public double TwitterOpacity => string.IsNullOrEmpty(TwitterURL) ? Dimmed : Enabled;

        [JsonIgnore]
        public double FavouriteOpacity => IsFavourite ? Enabled : Dimmed;

        /// <summary>
        /// The profile text shows only when Profile is neither null nor empty, so a lone space
        /// still shows it.
        /// </summary>
        [JsonIgnore]
        public bool ProfileTextVisible => !string.IsNullOrEmpty(Profile);
    }
}
