/*
 * A list cell whose layout is built from compiled XAML; tapping an element inside it hands that
 * element to a shared animation helper.
 */
using GarviRo.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.LiveWall.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageAndTextCell : ViewCell
    {
        public ImageAndTextCell()
        {
            // Builds the elements declared in the XAML, so it has to run before any of them are
            // used.
            InitializeComponent();
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            GeneralMethods.AnimateView(sender);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.BindingContext = this.BindingContext;
        }
    }
}
