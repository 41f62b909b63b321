/*
 * A list cell laid out in compiled XAML that, on a tap, hands the tapped sender to
 * GeneralMethods.AnimateView.
 */
using System;
using GarviRo.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.LiveWall.CustomCells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImageCell : ViewCell
	{
		public ImageCell()
		{
			// Builds the XAML-defined content, so it must run before the cell is shown.
			InitializeComponent();
		}

		private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
            GeneralMethods.AnimateView(sender);

		}
	}
}
