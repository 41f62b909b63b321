/*
 * Shows a speaker's profile in a popup, binding the grid to the speaker and loading its HTML
 * description into a web view; tapping close dismisses the popup.
 */
using GarviRo.Models;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeakerProfilePopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        private HtmlWebViewSource html;

        public SpeakerProfilePopUp(Speaker speaker)
        {
            InitializeComponent();

            MainGrid.BindingContext = speaker;

            // On iOS the description's 14px font size is raised to 45px; this rewrites the passed
            // Speaker's own Description, and the null check avoids calling Replace on null.
            if(Device.RuntimePlatform == "iOS" && speaker.Description != null)
            {
                speaker.Description = speaker.Description.Replace("font-size:14px", "font-size:45px");
            }

            html = new HtmlWebViewSource
            {
                Html = speaker.Description
            };
            Description.Source = html;
        }


        async void Close_Tapped(System.Object sender, System.EventArgs e)
        {
            // Removes the topmost popup from the navigation stack.
            await Navigation.PopPopupAsync();
        }

    }
}
