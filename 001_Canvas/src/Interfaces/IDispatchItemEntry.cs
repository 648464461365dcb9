/*
 * Declares a contract for an entry with three settable long identifiers and a settable string
 * value.
 */
using System;

namespace Canvas.Interfaces
{
    public interface IDispatchItemEntry
    {
        long EntryID { set; get; }
        long ServerValueID { set; get; }
        long ServerParentID { set; get; }
        String Value { set; get; }
    }
}
