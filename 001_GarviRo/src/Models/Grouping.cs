/*
 * An observable collection tagged with a Key, used to group items under a heading value.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using GarviRo.ProgramSchedule.Models;

namespace GarviRo.Models
{
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; private set; }
        /// <summary>
        /// Items go through the inner Items list, so no change notifications fire during
        /// construction. A null items argument throws.
        /// </summary>
        public Grouping(K key, IEnumerable<T> items) { Key = key; foreach (var item in items) this.Items.Add(item); }
        
    } 
}
