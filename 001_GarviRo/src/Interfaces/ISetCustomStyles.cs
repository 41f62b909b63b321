/*
 * Contract for setting the tab bar's selected and background colors.
 */
using Xamarin.Forms;

namespace GarviRo.Interfaces
{
    public interface ISetCustomStyles
    {
        void SetTabBarBackgroundColor(Color selectedItemColor, Color BackGroundColor);
    }
}
