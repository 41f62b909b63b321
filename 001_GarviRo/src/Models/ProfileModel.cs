/*
 * Profile is a short summary with name, email, mobile and image. ProfileDetails holds a fuller
 * profile whose read-only Is* properties tell a view which fields to show. Each flag is true only
 * when its string has at least one non-whitespace character, so null, "" and "  " all count as
 * absent. Name has no flag.
 */
namespace GarviRo.Models
{
    public class Profile
    {

        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }

        public string Image { get; set; }
    }

    public class ProfileDetails
    {
        public string Name { get; set; }
        public string Fax { get; set; }
        public string CompanyName { get; set; }
        public string Designation { get; set; }

        public string ContactNo { get; set; }
        public string Email { get; set; }

        public string Address { get; set; }

        public string DelegateType { get; set; }

        public string PersonalProfile { get; set; }

        public string CompanyProfile { get; set; }

        public string ObjectiveOfParticipation { get; set; }

        public string SectorsofInterest { get; set; }

        /// <summary>
        /// Starts as "Person.png", but assigning null or "" replaces it with no fallback. This
        /// differs from ContsctUsMemberDetail.Image, which falls back on read.
        /// </summary>
        public string ProfilePicture { get; set; } = "Person.png";

        public bool IsCompanyName { get { return !string.IsNullOrWhiteSpace(CompanyName); } }
        public bool IsDesignation { get { return !string.IsNullOrWhiteSpace(Designation); } }
        public bool IsContactNo { get { return !string.IsNullOrWhiteSpace(ContactNo); } }
        public bool IsEmail { get { return !string.IsNullOrWhiteSpace(Email); } }
        public bool IsPersonalProfile { get { return !string.IsNullOrWhiteSpace(PersonalProfile); } }
        public bool IsSectorsofInterest { get { return !string.IsNullOrWhiteSpace(SectorsofInterest); } }
        public bool IsFax { get { return !string.IsNullOrWhiteSpace(Fax); } }
        public bool IsAddress { get { return !string.IsNullOrWhiteSpace(Address); } }
        public bool IsCompanyProfile { get { return !string.IsNullOrWhiteSpace(CompanyProfile); } }
        public bool IsObjectiveOfParticipation { get { return !string.IsNullOrWhiteSpace(ObjectiveOfParticipation); } }
        public bool IsDelegateType { get { return !string.IsNullOrWhiteSpace(DelegateType); } }

    }
}
