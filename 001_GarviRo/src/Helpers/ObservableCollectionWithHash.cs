/*
 * Extends ObservableCollection with a HashSet of item IDs, kept in step by overriding insert,
 * remove, replace and clear, so IsItemPresentInCollection checks membership by ID in constant time
 * instead of scanning the items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GarviRo.Helpers
{
    class ObservableCollectionWithHash<T> : ObservableCollection<T>
    {
        readonly HashSet<string> hashset;
        readonly Func<T, string> GetID;
        public ObservableCollectionWithHash(Func<T, string> GetID)
        {
            this.GetID = GetID;
            hashset = new HashSet<string>();
        }
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            hashset.Add(GetID(item));
        }

        protected override void RemoveItem(int index)
        {
            // The ID is read before the base removal because the item is gone afterwards. Items
            // that share an ID share one set entry, so removing either one makes the other look
            // absent.
            hashset.Remove(GetID(this[index]));
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            hashset.Remove(GetID(this[index]));
            base.SetItem(index, item);
            hashset.Add(GetID(item));
        }

        protected override void ClearItems()
        {
            hashset.Clear();
            base.ClearItems();
        }

        public bool IsItemPresentInCollection(T item)
        {
            return hashset.Contains(GetID(item));
        }
    }
}
