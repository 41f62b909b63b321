/*
 * A Button subclass adding no members, so it behaves as a plain Button.
 */
using Xamarin.Forms;
namespace GarviRo.CustomRenderers.CustomButton
{
    public class BorderedButton:Button
    {
        public BorderedButton() { }
    }
}
