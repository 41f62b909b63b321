using static GarviRo.Helper.InteractionHelper;
using static GarviRo.Helper.GraphQLHelper;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using static GarviRo.Helper.AppSettings;
using GarviRo.Common.Model;
using GarviRo.LiveWall.Model;
using GarviRo.LiveWall.Rest;
using GarviRo.LiveWall.Others;
using Xamarin.Essentials;
using static GarviRo.CustomRenderers.CustomFFImageLoading;
using Xamarin.Forms;
using static GarviRo.Common.Model.ViewConstants;
using Plugin.FilePicker;
using System.IO.Compression;
using Plugin.FilePicker.Abstractions;
using Refractored.XamForms.PullToRefresh;
using PagingList;
using GarviRo.Helper;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;

namespace GarviRo.LiveWall
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : ContentPage
    {

        /// <summary>
        /// Captured once, when the page is constructed, so the value does not follow later changes
        /// to App.ScreenWidth.
        /// </summary>
        double width = App.ScreenWidth;
        /// <summary>
        /// The page argument is accepted but not stored or read here.
        /// </summary>
        public DetailPage(object page)
        {
            // Must run first in the constructor, since it creates the XAML-declared views that
            // later code refers to.
            InitializeComponent();

        }


    }
}
