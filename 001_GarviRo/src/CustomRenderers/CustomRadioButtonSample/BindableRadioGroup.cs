using Xamarin.Forms;

namespace GarviRo.CustomRenderers.CustomRadioButtonSample
{
    /// <summary>
    /// The layout that holds a group of radio buttons.
    /// </summary>
    public class BindableRadioGroup : StackLayout
    {
    }
}
