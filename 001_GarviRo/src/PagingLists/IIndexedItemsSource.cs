/*
 * Index-carrying list item contract; a separate type from the Helpers one.
 */
namespace GarviRo.PagingLists
{
    public interface IIndexedItemsSource
    {
        int Index { get; set; }
    }
}
