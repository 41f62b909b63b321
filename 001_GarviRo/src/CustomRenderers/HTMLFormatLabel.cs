using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// A label whose Text is HTML (the descriptions of the knowledge bank).
    /// </summary>
    public class HTMLFormatLabel : Label
    {
        public HTMLFormatLabel()
        {
            TextType = TextType.Html;
        }
    }
}
