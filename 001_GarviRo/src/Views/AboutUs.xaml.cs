using GarviRo.BusinessLogic;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    /// <summary>
    /// About the event (MenuItemType.TheEltaTo): banner, title, dates, venue and the HTML
    /// description from the server.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutUs : BaseContentPage
    {
        public AboutUs()
        {
            InitializeComponent();
        }

        protected override async Task LoadDataAsync()
        {
            try
            {
                Indicator.IsVisible = true;
                var eventDetail = await ApiCalls.GetEventDetail(CommonData.EventId);
                if (eventDetail != null)
                {
                    MainStack.BindingContext = eventDetail;
                    // iOS has its own copy of the description.
                    DescriptionLabel.Text = Device.RuntimePlatform == Device.iOS ? eventDetail.DescForiOS : eventDetail.Description;
                }
            }
            catch (Exception e)
            {
                e.TrackError();
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }
    }
}
