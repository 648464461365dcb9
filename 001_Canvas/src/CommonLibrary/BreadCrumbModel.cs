/*
 * Data for one breadcrumb item: an ID, a caption, an item type and a last-item flag.
 */
using System;
using static Canvas.Common.ApplicationEnums;

namespace Canvas.CommonLibrary
{
    public class BreadCrumbModel
    {
        public Int64 ID { get; set; }
        public String Caption { get; set; }
        public ItemType ItemType { get; set; }
        public bool IsLastItem { get; set; }
    }
}
