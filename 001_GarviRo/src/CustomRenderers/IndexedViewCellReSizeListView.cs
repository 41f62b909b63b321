/*
 * An indexed paging list that carries a parameterless ForceUpdateReSeize event, along with a
 * public method that lets outside code raise it.
 */
using PagingList;
namespace GarviRo.CustomRenderers
{
    public class IndexedViewCellReSizeListView : IndexedListView
    {
        #region Events

        public event System.Action ForceUpdateReSeize;

        #endregion Events

        #region Methods

        public void InvokeForceUpdateReSeizeEvent()
        {
            ForceUpdateReSeize?.Invoke();
        }

        #endregion Methods
    }
}
