using GarviRo.Helpers;
using GarviRo.LiveCast.Views;
using GarviRo.LiveWall.Model;
using GarviRo.Service;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.LiveWall
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wall : BaseContentPage
    {
        public Wall()
        {
            // The page's item template binds its like, comment, edit and menu commands to this
            // page through x:Reference.
            InitializeComponent();
        }
    }
}
