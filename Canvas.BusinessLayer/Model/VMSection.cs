using System.Collections.Generic;
using System.Data;
using Canvas.Common.Enumeration;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// One section of a form with its sheets (a Section row).
    /// </summary>
    public class VMSection
    {
        public VMSection(long id, long formID, int index, SECTION_TYPE type, string name)
        {
            ID = id;
            SecFormID = formID;
            SecIndex = index;
            Type = type;
            Name = name;
            SheetList = new List<VMSheet>();
        }

        public long ID { get; set; }

        public long SecFormID { get; set; }

        public int SecIndex { get; set; }

        public SECTION_TYPE Type { get; set; }

        /// <summary>
        /// The section type as the number stored for it
        /// </summary>
        public long SecTypeID
        {
            get { return (long)Type; }
        }

        public string Name { get; set; }

        public List<VMSheet> SheetList { get; set; }

        /// <summary>
        /// Writes the section row; the sheets are written by their own Save.
        /// </summary>
        public int Save(long id, long formID, int index, long typeID, string name)
        {
            return TblSection.Save(id, formID, index, (int)typeID, name);
        }

        /// <summary>
        /// The sections of a form in form order, with their sheets.
        /// </summary>
        internal static List<VMSection> FetchFormSections(long formID)
        {
            List<VMSection> sections = new List<VMSection>();
            foreach (DataRow row in TblSection.Fetch(formID).Rows)
            {
                VMSection section = new VMSection(RowValue.Long(row, "SecID"), formID, RowValue.Int(row, "SecIndex"),
                    (SECTION_TYPE)RowValue.Int(row, "SecTypeID"), RowValue.Str(row, "SecName"));
                section.SheetList = VMSheet.FetchSectionSheets(section);
                sections.Add(section);
            }
            return sections;
        }
    }
}
