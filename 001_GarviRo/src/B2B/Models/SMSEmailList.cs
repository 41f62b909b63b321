/*
 * One SMS or email message in a list, carrying an Index for the list and a flag for whether it has
 * a subject.
 */
using PagingList;
using System;

namespace GarviRo.B2B.Models
{
    public class SMSEmailList : IIndexedItemsSource
    {
        public string Subject { get; set; }
        public bool IsSubject
        {
            get 
            { 
                if(!string.IsNullOrEmpty(Subject))
                    return true;
                return false;
                
            }
            // The setter ignores its value, so IsSubject is true exactly when Subject is neither
            // null nor empty.
            set { ; } }
        public string Description { get; set; }
        public string PostedBy { get; set; }
        public string PostedOn { get; set; }
        public int Index { get; set; }
    }
}
