/*
 * Shows a checkbox holding the inverse of the visibility flag passed in, and on button press saves
 * the inverse of the checkbox for the current event and closes the page.
 */
using System;
using GarviRo.B2B.Models;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.B2B.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisibiltySettingsPage : ContentPage
    {
        bool _visibility;

        public VisibiltySettingsPage(bool visibility)
        {
            InitializeComponent();
            _visibility = visibility;
            BindingContext = this;
        }

        public VisibiltySettingsModel SettingsModel { get; set; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                IsBusy = true;
                // Inverted, so true leaves the box unchecked and a checked box means not visible.
                Checked.Checked = !_visibility;
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally { IsBusy = false; }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                IsBusy = true;
                // Inverting again restores the visibility sense, so an unchecked box sends true.
                // The page pops only if this call succeeds; on failure the error is tracked and
                // the page stays open.
                await ApiCalls.ChangeVisibilitySettings(Convert.ToString(CommonData.EventId), !Checked.Checked);
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
            finally { IsBusy = false; }
        }
    }
}
