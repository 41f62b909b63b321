using System.Text.RegularExpressions;
using GarviRo.Helpers;
using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// A label for text that may hold a web link: a tap opens the first link in the text in the
    /// browser; text without a link ignores the tap.
    /// </summary>
    public class LinkLabel : Label
    {
        private static readonly Regex LinkPattern = new Regex(@"(https?://|www\.)[^\s<>""]+", RegexOptions.IgnoreCase);

        public LinkLabel()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => OpenLink();
            GestureRecognizers.Add(tap);
        }

        private void OpenLink()
        {
            var match = string.IsNullOrEmpty(Text) ? null : LinkPattern.Match(Text);
            if (match == null || !match.Success)
            {
                return;
            }
            var link = match.Value.TrimEnd('.', ',', ')', ';', ':', '!', '?');
            GeneralMethods.OpenLink(link.StartsWith("www.", System.StringComparison.OrdinalIgnoreCase) ? "http://" + link : link);
        }
    }
}
