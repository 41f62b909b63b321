/*
 * Holds user account data: ids, name, password, token, photo, email, mobile and registration
 * status.
 */
using Newtonsoft.Json;

namespace GarviRo.Models
{
    public class UserDetails
    {
        public int UserId { get; set; }
        public int EventId { get; set; }
        /// <summary>
        /// Every string except UserToken starts empty instead of null, so ISMobile is false for a
        /// new instance.
        /// </summary>
        public string UserName { get; set; } = "";
        public string Password { get; set; } = "";
        public string UserToken { get; set; }
        public string UserPhoto { get; set; } = "";
        public string Email { get; set; } = "";
        public string Mobile { get; set; } = "";

        public bool ISMobile { get { return !string.IsNullOrEmpty(Mobile); } }
        public bool IsRegComplete { set; get; }
    }
}
