/*
 * One speaker entry for a pageable list, with display text, image and flag strings, plus Is* flags
 * that let a view hide empty fields. Each flag is recomputed on read and is true only when its
 * string is neither null nor empty. Whitespace counts as content here, unlike in ProfileDetails.
 * The setters discard values, so setting a flag never hides a field that has text.
 */
using System;
using PagingList;

namespace GarviRo.Models
{
    public class Speaker: IIndexedItemsSource
    {
		public string Name { get; set; }
		public string Designation { get; set; }
		public string CompanyName { get; set; }
        public string Country { get; set; }
		public string Image { get; set; }
        public string Flag { get; set; }
        public string Organisation { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// For example, a CompanyName of " " gives true, while null or "" gives false.
        /// </summary>
        public bool IsCompany { get { if (!string.IsNullOrEmpty(CompanyName))return true; return false; } set { } }
        public bool IsDesignation
        {
            get
            {
                if (!string.IsNullOrEmpty(Designation))
                    return true;
                return false;
            }
            set { }
        }

        public bool IsCountry
        {
            get
            {
                if (!string.IsNullOrEmpty(Country))
                    return true;
                return false;
            }
            set { }
        }

        public bool IsOrganisation
        {
            get
            {
                if (!string.IsNullOrEmpty(Organisation))
                    return true;
                return false;
            }
            set { }
        }

        public bool IsDescription
        {
            get
            {
                if (!string.IsNullOrEmpty(Description))
                    return true;
                return false;
            }
            set { }
        }

        /// <summary>
        /// Sits apart from the other text fields but follows the same rule through IsSessionName.
        /// </summary>
        public string SessionName { get; set; }

        public bool IsSessionName
        {
            get
            {
                if (!string.IsNullOrEmpty(SessionName))
                    return true;
                return false;
            }
            set { }
        }


        /// <summary>
        /// Every item carries an Index, as do the other IIndexedItemsSource models here.
        /// </summary>
        public int Index { get; set; }
    }
}
