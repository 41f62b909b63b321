using Xamarin.Forms;

namespace GarviRo.Delegates.Views
{
    public partial class DelegatesPage : ContentPage
    {
    }
}
