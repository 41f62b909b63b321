/*
 * RegisterButton describes a register button's look and whether it shows a popup alert or
 * redirects to a URL. SocailMediaModel is one pageable social-media post with title, description,
 * link, image, logo, timestamp string and type.
 */
using System;
using PagingList;

namespace GarviRo.Models
{
    public class RegisterButton
    {
        public string Name { get; set; }
        public string TextColor { get; set; }
        public string BGColor { get; set; }
        public int CornerRadious { get; set; }
        public bool IsPopUp { get; set; }
        public string PopUpAlert { get; set; }
        public bool IsRedirect { get; set; }
        public string RedirectUrl { get; set; }
    }

    public class SocailMediaModel: IIndexedItemsSource
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Url { get; set; }
        public string Image { get; set; }
        public string DateTime { get; set; }
        /// <summary>
        /// IsImage and IsLogo are true only for non-empty strings. Assignments to them are
        /// discarded, so they always follow Image and Logo.
        /// </summary>
        public bool IsImage { get { if (!string.IsNullOrEmpty(Image))return true; return false; } set { } }
        public string Logo { get; set; }
        public bool IsLogo { get { if (!string.IsNullOrEmpty(Logo))return true; return false; } set { } }
        public int  Index { get; set; }
        public string Type { get; set; }
    }
}
