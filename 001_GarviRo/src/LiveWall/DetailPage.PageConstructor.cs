using Xamarin.Forms.Xaml;
using FFImageLoading;
using GarviRo.LiveWall.Model;
using Xamarin.Essentials;
using static GarviRo.CustomRenderers.CustomFFImageLoading;
using Xamarin.Forms;
using Plugin.FilePicker;
using System.IO.Compression;
using Plugin.FilePicker.Abstractions;
using Refractored.XamForms.PullToRefresh;
using PagingList;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Distribute;

namespace GarviRo.LiveWall
{
    public partial class DetailPage : ContentPage
    {

        /// <summary>
        /// Captured once, when the page is constructed, so the value does not follow later changes
        /// to App.Width.
        /// </summary>
        double width = App.Width;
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
