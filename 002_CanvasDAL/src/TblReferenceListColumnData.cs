/*
 * Reads and writes rows of the ReferenceListColumnData table through static methods. Each method
 * takes the shared connection from CanvasDCDatabase.GetConnection and runs one command on it. Rows
 * are grouped by RefDataListID: Fetch loads them into a DataTable, Save inserts one cell for one
 * column index, and Update and Delete act on a whole group at once. SQLite errors pass on to the
 * caller.
 */
namespace CanvasDAL
{
    using System.Data;
    using System.Data.SQLite;
    using CanvasDAL.BaseRepository;

    public class TblReferenceListColumnData : SqLiteBaseRepository
    {
        /// <summary>
        /// Returns every column of the matching rows; a null ID loads the whole table instead of
        /// filtering by list.
        /// </summary>
        public static DataTable Fetch(int? RefDataListID)
        {
            var dataTable = new DataTable();
            try
            {
                var conn = CanvasDCDatabase.GetConnection();

                // The ID is joined in as text, so 5 gives "... WHERE RefDataListID = 5". With null
                // the string ends in "= ", and the next step replaces it before it runs.
                var strSQL = "SELECT * FROM ReferenceListColumnData WHERE RefDataListID = " + RefDataListID;
                if (!RefDataListID.HasValue)
                {
                    strSQL = "SELECT * FROM ReferenceListColumnData";
                }

                using (var cmd = new SQLiteCommand(strSQL, conn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Load reads the reader to its end, so the table is filled before the
                        // reader and command are disposed.
                        dataTable.Load(reader);
                    }
                }
            }
            catch (SQLiteException)
            {
                throw;
            }

            return dataTable;
        }

        /// <summary>
        /// Inserts one row for a single column index of a list and returns the row count from
        /// ExecuteNonQuery, which is 1 on success.
        /// </summary>
        public static int Save(long listID, int RefDataColumnIndex, string RefDataColumnData)
        {
            var returnValue = -1;

            var conn = CanvasDCDatabase.GetConnection();

            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "INSERT INTO ReferenceListColumnData(RefDataListID, RefDataColumnIndex,RefDataColumnData) VALUES (@RefDataListID, @RefDataColumnIndex,@RefDataColumnData)";

                cmd.Prepare();

                // Each value binds to its named placeholder in CommandText, so the column data
                // goes in as a parameter rather than as SQL text.
                cmd.Parameters.AddWithValue("@RefDataListID", listID);
                cmd.Parameters.AddWithValue("@RefDataColumnIndex", RefDataColumnIndex);
                cmd.Parameters.AddWithValue("@RefDataColumnData", RefDataColumnData);

                try
                {
                    returnValue = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// No column index is filtered on, so every row of the list gets the same
        /// RefDataColumnData. The result is how many rows changed, or 0 if the list has none.
        /// </summary>
        public static int Update(long RefDataListID, string RefDataColumnData)
        {
            var returnValue = -1;

            var conn = CanvasDCDatabase.GetConnection();

            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "UPDATE ReferenceListColumnData SET RefDataColumnData = @RefDataColumnData WHERE RefDataListID = @RefDataListID";

                cmd.Prepare();

                cmd.Parameters.AddWithValue("@RefDataColumnData", RefDataColumnData);
                cmd.Parameters.AddWithValue("@RefDataListID", RefDataListID);

                try
                {
                    returnValue = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Removes all column rows of the list and returns how many were deleted.
        /// </summary>
        public static int Delete(long RefDataListID)
        {
            var returnValue = -1;

            var conn = CanvasDCDatabase.GetConnection();

            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "DELETE FROM ReferenceListColumnData WHERE RefDataListID = @RefDataListID";

                cmd.Prepare();

                cmd.Parameters.AddWithValue("@RefDataListID", RefDataListID);

                try
                {
                    returnValue = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }

            return returnValue;
        }
    }
}
