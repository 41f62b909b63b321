using Xamarin.Forms;

namespace GarviRo.CustomRenderers.CustomRadioButtonSample.Extensions
{
    public static class BindableObjectExtensions
    {
        /// <summary>
        /// Reads a bindable property already cast to its type.
        /// </summary>
        public static T GetValue<T>(this BindableObject bindable, BindableProperty property)
        {
            return (T)bindable.GetValue(property);
        }
    }
}
