/*
 * Displays a media item's HTML description in a popup web view, binds the item to the grid and
 * closes the popup on the button click.
 */
using System;
using GarviRo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views.Media
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticalPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        HtmlWebViewSource html;
        public ArticalPopup(Models.Media media)
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Changes the caller's media object itself, so the enlarged iOS font size persists
                // after the popup closes.
                media.HtmlDescription = media.HtmlDescription.ToString().Replace("font-size:14px", "font-size:45px");
            }


            html = new HtmlWebViewSource();

            html.Html = media.HtmlDescription;

            Description.Source = html;
            MainGrid.BindingContext = media;
        }
        private async void Button_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(Navigation);
        }
    }
}
