/*
 * Contract for list items that hold their own position index.
 */
namespace GarviRo.Helpers
{
    public interface IIndexedItemsSource
    {
        int Index { get; set; }
    }
}
