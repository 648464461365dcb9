using System;
using System.Collections.Generic;
using System.Data;
using CanvasDAL;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// A reference (lookup) list: its header row in ReferenceList and one ReferenceListColumnData
    /// row per column.
    /// </summary>
    public class VMRefDataLists
    {
        public VMRefDataLists(long id, string version)
        {
            ID = id;
            Version = version;
            ColumnsNamesAndData = new List<VMRefDataListsColumn>();
        }

        public long ID { get; set; }

        public string Version { get; set; }

        public string Name { get; set; }

        public int ColumnCount { get; set; }

        /// <summary>
        /// The columns in column order
        /// </summary>
        public List<VMRefDataListsColumn> ColumnsNamesAndData { get; set; }

        /// <summary>
        /// Writes the list and its columns, replacing a stored list with the same id.
        /// </summary>
        public int Save()
        {
            TblReferenceListColumnData.Delete(ID);
            int result = TblReferenceList.Save(ID, Version, ColumnCount, Name, ColumnsNamesAndData.ConvertAll(c => c.Name));
            for (int i = 0; i < ColumnsNamesAndData.Count; i++)
            {
                TblReferenceListColumnData.Save(ID, i, ColumnsNamesAndData[i].Data);
            }
            return result;
        }

        /// <summary>
        /// Removes the list and its columns from the database.
        /// </summary>
        public int Destroy()
        {
            TblReferenceListColumnData.Delete(ID);
            return TblReferenceList.Delete(ID);
        }

        /// <summary>
        /// Reads a stored list with its columns; null when it is not stored.
        /// </summary>
        public static VMRefDataLists Fetch(long id)
        {
            DataTable rows = TblReferenceList.Fetch(id);
            if (rows.Rows.Count == 0)
            {
                return null;
            }

            DataRow first = rows.Rows[0];
            VMRefDataLists list = new VMRefDataLists(id, Convert.ToString(first["RefListVersion"]))
            {
                Name = Convert.ToString(first["RefListName"]),
                ColumnCount = Convert.ToInt32(first["RefListColumns"])
            };
            foreach (DataRow row in rows.Rows)
            {
                int index = Convert.ToInt32(row["RefDataColumnIndex"]);
                VMRefDataListsColumn column = new VMRefDataListsColumn(Convert.ToString(first["RefListColName" + (index + 1)]));
                column.Data = Convert.ToString(row["RefDataColumnData"]);
                list.ColumnsNamesAndData.Add(column);
            }
            return list;
        }
    }
}
