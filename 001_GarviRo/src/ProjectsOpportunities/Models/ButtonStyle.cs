/*
 * Holds a button's text, whether it redirects and to which URL, whether it is active, and warning
 * and error alert texts.
 */
namespace GarviRo.ProjectsOpportunities.Models
{
    public class ButtonStyle
    {

        public string ButtonText { get; set; }

        public bool IsRedirect { get; set; }

        public string RedirectURL { get; set; }

        public bool IsActive { get; set; }

        public string WarningAlert { get; set; }
        public string ErrorAlert { get; set; }

    }
}
