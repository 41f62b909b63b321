using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// An Entry drawn without its underline; the frame around it in the page gives the border.
    /// </summary>
    public class EntryWithoutLine : Entry
    {
    }
}
