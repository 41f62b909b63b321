/*
 * Holds the data for a contact page. ContactUsDetails carries the organisation's own phone,
 * mobile, email, fax, address and social links, plus a list of ContsctUsMemberDetail entries for
 * individual people. Each Is* flag is worked out on every read from its matching string and is
 * true only when that string is neither null nor empty, so a view can hide a channel that has no
 * value. Assigning to a flag has no effect.
 */
using System.Collections.Generic;

namespace GarviRo.Models
{
	public class ContsctUsMemberDetail
	{
		public string Name { get; set; }
		public string Email { get; set; }
		public string Mobile { get; set; }
		public string Phone { get; set; }
		public string ContactFrom { get; set; }

		/// <summary>
		/// Backing store for Image. It stays null until something is assigned.
		/// </summary>
		string SetImage;
		/// <summary>
		/// Falls back to "Person.png" when the stored value is null or empty. For example, after
		/// Image = "" it still reads back "Person.png".
		/// </summary>
		public string Image { get { if (!string.IsNullOrEmpty(SetImage))return SetImage; return "Person.png"; } set { SetImage = value; } }

		public string Designation { get; set; }

		public bool IsEmail { get { if (string.IsNullOrEmpty(Email))return false; return true; } set { } }
		public bool IsPhone { get { if (string.IsNullOrEmpty(Phone))return false; return true; } set { } }
		public bool IsMobile { get { if (string.IsNullOrEmpty(Mobile))return false; return true; } set { } }
	}
	public class ContactUsDetails
	{
		/// <summary>
		/// This list is not created here, so it is null until a caller or deserializer sets it.
		/// </summary>
		public List<ContsctUsMemberDetail> MemberDetails { get; set; }
		public string ClientName { get; set; }
		public string Address { get; set; }
		public string Phone { get; set; }
		public string Mobile { get; set; }
		public string Email { get; set; }
		public string Fax { get; set; }
		public string FacebookURL { get; set; }
		public string LinkedINURL { get; set; }
		public string TwitterURL { get; set; }
		public string YoutubeURL { get; set; }

		public bool IsFacebookURL { get { if (string.IsNullOrEmpty(FacebookURL))return false; return true; } set { } }
		public bool IsLinkedINURL { get { if (string.IsNullOrEmpty(LinkedINURL))return false; return true; } set { } }
		public bool IsTwitterURL { get { if (string.IsNullOrEmpty(TwitterURL))return false; return true; } set { } }
		public bool IsEmail { get { if (string.IsNullOrEmpty(Email))return false; return true; } set { } }
		public bool IsYoutubeURL { get { if (string.IsNullOrEmpty(YoutubeURL))return false; return true; } set { } }
		public bool IsPhone { get { if (string.IsNullOrEmpty(Phone))return false; return true; } set { } }
		public bool IsMobile { get { if (string.IsNullOrEmpty(Mobile))return false; return true; } set { } }
		public bool IsFax { get { if (string.IsNullOrEmpty(Fax))return false; return true; } set { } }
	}
}
