using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GarviRo.LiveCast.Model;

namespace GarviRo.LiveCast.Views
{
    /// <summary>
    /// Groups broadcasts under a key for a grouped list; the element type is the type parameter
    /// T, so any element type is accepted.
    /// </summary>
    public class ConcentratedList<K, T> : ObservableCollection<T>
    {
        public String ShortName { get; set; } = "";

        public ConcentratedList(K key, IEnumerable<T> items)
        {
            this.Key = key;
            foreach (var item in items)
            {
                // Adding to Items directly skips per-item change notifications; the collection is
                // filled before any view binds.
                this.Items.Add(item);
            }
        }

        public K Key { get; private set; }
    }
}
