/*
 * A list cell whose layout comes from its compiled XAML. A tap gesture in that layout passes the
 * tapped view to GeneralMethods.AnimateView.
 */
using GarviRo.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace GarviRo.LiveWall.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnlyTextCell : ViewCell
    {
        public OnlyTextCell()
        {
            InitializeComponent();
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            GeneralMethods.AnimateView(sender);
        }
    }
}
