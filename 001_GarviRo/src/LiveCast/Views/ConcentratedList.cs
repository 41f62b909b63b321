using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GarviRo.LiveCast.Model;

namespace GarviRo.LiveCast.Views
{
    /// <summary>
    /// Groups broadcasts under a key for a grouped list; the type parameter named LiveCastModel
    /// hides the model class, so any element type is accepted.
    /// </summary>
    public class ConcentratedList<K, LiveCastModel> : ObservableCollection<LiveCastModel>
    {
        public String ShortName { get; set; } = "";

        public ConcentratedList(K key, IEnumerable<LiveCastModel> items)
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
