/*
 * Shows one focus sector item bound to ViewData and bolds its title when the data's IsTitleBold is
 * set. Tapping the frame opens the item's RedirectUrl only when IsClick is set.
 */
using GarviRo.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FS=GarviRo.Models.FocusSector;

namespace GarviRo.Views.FocusSector
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FocusSectorView : ContentView
    {
        public FocusSectorView(object Data)
        {
            InitializeComponent();
            ViewData.BindingContext = Data;
            // A binding does not turn IsBold's text into FontAttributes: the flag sets it here.
            if (Data is FS fs && fs.IsTitleBold)
                TitleLabel.FontAttributes = FontAttributes.Bold;
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Any other binding context, or IsClick being false, leaves the tap without effect.
            if ((sender as Frame).BindingContext is FS fs && fs.IsClick)
            {
                Helpers.GeneralMethods.OpenLink(fs.RedirectUrl);
            }
        }
    }
}
