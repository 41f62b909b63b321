/*
 * Menu and page identifiers with explicit values from 1 to 33, so stored or received numbers map
 * straight onto members.
 */
namespace GarviRo.Models
{
    public enum MenuItemType
    {
        TheEltaTo = 1,
        Programme = 2,
        Delegates = 3,
        ProjectOpportunities = 4,
        Partners = 5,
        Sponsers = 6,
        Venue = 7,
        B2B = 8,
        Chat = 9,
        SocialFeed = 10,
        LiveCast = 11,
        Publication = 12,
        KnowledgeBank = 13,
        Contactus = 14,
        LatestUpdate = 15,
        FocusSector = 16,
        ProgramSchedule = 17,
        Speakers = 18,
        PhotoGallery = 19,
        VideoGallery = 20,
        Home = 21,
        LogIn = 22,
        Notifications = 23,
        Retrospective = 24,
        Feedback = 25,
        /// <summary>
        /// No member has the value 27, so casting 27 gives an unnamed value rather than any of
        /// these.
        /// </summary>
        Speaker = 26,
        SocialMedia = 28,
        Media = 29,
        Register = 30,
        LayOut = 31,
        MySchedule = 32,
        Profile = 33,
    }
}
