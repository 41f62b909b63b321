/*
 * Paging collection that overrides the base Equals hook to treat items as equal when their unique
 * ID strings match; a null ID selector is rejected at construction.
 */
using System;

namespace GarviRo.Helpers
{
    class PagingCollection<TRequest, TResult> : PagingList.Core.ObservablePagingCollection<TResult>
    {
        readonly Func<TResult, string> GetUniqueId;

        public PagingCollection(Func<TResult, string> GetUniqueId)
        {
            this.GetUniqueId = GetUniqueId ?? throw new ArgumentNullException(nameof(GetUniqueId));
        }
        protected override bool Equals(TResult x, TResult y) => GetUniqueId(x) == GetUniqueId(y);
    }
}
