/*
 * SponsorList groups sponsor categories, each with a background image and a list of sponsor image
 * strings, plus an integer SlidTime.
 */
using System.Collections.Generic;

namespace GarviRo.Models
{
    public class SponsorDetails
    {
        public string BackgroundImages { get; set; }
        public string SponsorCategories { get; set; }
        public List<string> SponsorImages { get; set; }
    }
    public class SponsorList
    {
        public List<SponsorDetails> SponsorDetails { get; set; }
        public int SlidTime { get; set; }
    }
}
