using System;
using System.Data;

namespace Canvas.BusinessLayer.Model
{
    /// <summary>
    /// Reads the columns of the rows the Tbl* queries return; a NULL column reads as 0 or "".
    /// </summary>
    internal static class RowValue
    {
        internal static long Long(DataRow row, string column)
        {
            return row[column] == DBNull.Value ? 0 : Convert.ToInt64(row[column]);
        }

        internal static int Int(DataRow row, string column)
        {
            return row[column] == DBNull.Value ? 0 : Convert.ToInt32(row[column]);
        }

        internal static string Str(DataRow row, string column)
        {
            return row[column] == DBNull.Value ? string.Empty : Convert.ToString(row[column]);
        }
    }
}
