/*
 * A menu entry that pairs a MenuItemType id with a title and a login-required flag.
 */
namespace GarviRo.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }

        public bool LoginRequired { get; set; }
    }
}
