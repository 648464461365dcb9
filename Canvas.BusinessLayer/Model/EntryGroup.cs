using System.Collections.Generic;
using System.Linq;
using Canvas.BusinessLayer.Services;
using Canvas.Common.Enumeration;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A run of address entries (city, state, zip code) that follow each other on a sheet. The
    /// entries of a run share the id of its first entry as GroupID, and the last of them carries
    /// the map link (AddressEntryType.MAP_LINK) that opens the whole address.
    /// </summary>
    public class EntryGroup
    {
        public EntryGroup()
        {
            Entries = new List<VMEntry>();
        }

        public long GroupID { get; set; }

        /// <summary>
        /// The entries of the group in sheet order
        /// </summary>
        public List<VMEntry> Entries { get; private set; }

        /// <summary>
        /// Sets the group fields of an entry read in sheet order. An address entry directly after
        /// the last entry of the current group joins it and takes over the map link; another
        /// address entry starts a new group; any other entry ends the group.
        /// </summary>
        public static void SetGroupInfo(VMEntry entry, ref EntryGroup entryGroup)
        {
            if (entry.Type != ENTRY_TYPE.City && entry.Type != ENTRY_TYPE.State && entry.Type != ENTRY_TYPE.ZipCode)
            {
                entryGroup = new EntryGroup();
                return;
            }

            int count = entryGroup.Entries.Count;
            if (count == 0 || entryGroup.Entries[count - 1].Index != entry.Index - 1)
            {
                entryGroup = new EntryGroup() { GroupID = entry.ID };
            }
            else
            {
                entryGroup.Entries[count - 1].AddressEntryType = AddressEntryType.None;
            }

            entry.GroupID = entryGroup.GroupID;
            entry.GroupType = GroupType.Address;
            entry.AddressEntryType = AddressEntryType.MAP_LINK;
            entryGroup.Entries.Add(entry);
        }

        /// <summary>
        /// The address the map link of a group opens: the values the response holds for the
        /// entries of the group of the given value (in the same row; top level whether a dispatch
        /// wrote its parent as empty or the form left it unset), in sheet order, joined by ", ".
        /// A value of an entry outside any group is returned as it is.
        /// </summary>
        public static string GetAddressString(ResponseDataViewModel data, List<ResponseDataViewModel> responseData)
        {
            VMEntry entry = ResponseManager.CurrentForm.GetEntry(data.RespDataEntryID);
            if (entry == null || entry.GroupID == 0)
            {
                return data.RespDataValue;
            }

            IEnumerable<VMEntry> group = ResponseManager.CurrentForm.SectionList.SelectMany(s => s.SheetList)
                .SelectMany(s => s.EntryList).Where(e => e.GroupID == entry.GroupID).OrderBy(e => e.Index);
            List<string> parts = new List<string>();
            foreach (VMEntry part in group)
            {
                ResponseDataViewModel value = responseData.FirstOrDefault(r => r.RespDataEntryID == part.ID &&
                                                                              (r.RespDataParentDataID ?? string.Empty) == (data.RespDataParentDataID ?? string.Empty));
                if (value != null && !string.IsNullOrEmpty(value.RespDataValue))
                {
                    parts.Add(value.RespDataValue);
                }
            }
            return string.Join(", ", parts);
        }
    }
}
