/*
 * Groups colour settings for buttons, titles, three main colour shades and the landing page, each
 * kept as a plain string. The class has no access modifier, so it is internal to its assembly.
 */
namespace GarviRo.Models
{
    class CustomStyles
    {

        public string ButtonColor { get; set; }
        public string MainColor { get; set; }
        public string MediumMainColor { get; set; }
        public string LightMainColor { get; set; }
        public string TitleColor { get; set; }
        public string ButtonTextColor { get; set; }
        public string LandingPageTextColor { get; set; }
        public string LandingPageBannerColor { get; set; }
        public string LandingPageBackGroundColor { get; set; }

    }
}
