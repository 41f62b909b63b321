/*
 * One media entry with name, title, date, plain and HTML descriptions, image, and an Index for
 * PagingList's IIndexedItemsSource. Date is kept as a string.
 */
using System;
using PagingList;

namespace GarviRo.Models
{
    public class Media: IIndexedItemsSource
    {
		public string Name { get; set; }
		public string Title { get; set; }
		public string Date { get; set; }
        public string Description { get; set; }
		public string HtmlDescription { get; set; }
		public string Image { get; set; }
        public int  Index { get; set; }
    }
}
