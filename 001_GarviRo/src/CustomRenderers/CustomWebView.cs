using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// The web view of the venue layout page, which shows the layout image as HTML.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
