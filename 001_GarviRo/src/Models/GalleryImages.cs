/*
 * Pairs a full image string with a thumbnail and an Index, implementing PagingList's
 * IIndexedItemsSource.
 */
using System;
using PagingList;

namespace GarviRo.Models
{
    public class GalleryImages: IIndexedItemsSource
    {
        public string Images { get; set; }
        public string ThumbImg { get; set; }

        public int Index { get; set; }
    }
}
