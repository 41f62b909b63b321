/*
 * Shows a fixed image by giving the page's web view HTML built from an image file name; the
 * data-loading override does no work.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PagingList;
using GarviRo.Helpers;
using Microsoft.AppCenter.Analytics;
using GarviRo.CustomRenderers;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutPage : BaseContentPage
    {
        public LayoutPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the webview control this line sets.
            webview.Source = new HtmlWebViewSource { Html = GeneralMethods.GetImageHtml("LayoutImage.jpg") };
        }

        protected override Task LoadDataAsync()
        {
            // An already-finished task lets any awaiting caller continue at once.
            return Task.CompletedTask;
        }
    }
}
