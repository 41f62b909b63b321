/*
 * Where an item binds: Home, Drawer, or Both, which equals 3.
 */
namespace GarviRo.Models
{
    public enum BindIn
    {
        Home = 1,
        Drawer = 2,
        Both = 3,
    }
}
