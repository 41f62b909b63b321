using GarviRo.LiveWall.Model;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.LiveWall
{
    /// <summary>
    /// Everyone who liked a post, in the order the detail page received them. The detail page
    /// shows at most six avatars and opens this page for the full list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WallLike : ContentPage
    {
        public WallLike(List<LiketDetail> likes)
        {
            InitializeComponent();
            LikeList.ItemsSource = likes;
        }
    }
}
