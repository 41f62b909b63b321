/*
 * A radio group preset to lay its buttons out in one row that fills the available width, with zero
 * padding and margin.
 */
using Xamarin.Forms;

namespace GarviRo.CustomRenderers.CustomRadioButtonSample
{
    public class HorizontalRadioButton : BindableRadioGroup
    {
        public HorizontalRadioButton()
        {
            Padding = 0;
            Margin = 0;
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }
}
