/*
 * Reads and writes ResponseDataExtra, where each response data item can have extra records
 * numbered by an index. Each record carries a type, a status, a content GUID and the response
 * GUID. All methods use the shared connection from CanvasDCDatabase and pass SQLiteException to
 * the caller. Fetches return rows in index order. SaveResponseDataExtra replaces the row for one
 * data ID and index by deleting before inserting. The delete methods remove either one such pair
 * or all extras of a data item.
 */
namespace CanvasDAL
{
    using System.Data;
    using System.Data.SQLite;
    using Canvas.Common.Common;
    using CanvasDAL.BaseRepository;

    /// <summary>
    /// this class contains the table functions, table structures, and data
    /// access layer for the ResponseDataExtra table
    /// </summary>
    public class TblResponseDataExtra : SqLiteBaseRepository
    {
        /// <summary>
        /// Returns all extras of one response, sorted by index only, so extras of different data
        /// items that share an index come in no set order relative to each other.
        /// </summary>
        public static DataTable FetchResponseExtras(string responseID)
        {
            DataTable dt = new DataTable();
            try
            {
                SQLiteConnection cnn = CanvasDCDatabase.GetConnection();
                string sql = "SELECT  RespDataExtraRespDataID, RespDataExtraIndex, RespDataExtraType, "
                    + "RespDataExtraStatus, RespDataExtraContentGUID, RespDataExtraResponseGUID FROM ResponseDataExtra "
                    + "where RespDataExtraResponseGUID= @responseID order by RespDataExtraIndex";
                using (SQLiteCommand mycommand = new SQLiteCommand(sql, cnn))
                {
                    mycommand.Parameters.AddWithValue("@responseID", responseID);
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
            }
            catch (SQLiteException) {
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Returns the extras of one data item in index order; a data ID with no extras gives an
        /// empty table.
        /// </summary>
        public static DataTable FetchResponseDataExtrasForDataID(string responseDataID)
        {
            DataTable dt = new DataTable();
            try
            {
                SQLiteConnection cnn = CanvasDCDatabase.GetConnection();
                string sql = "SELECT RespDataExtraRespDataID, RespDataExtraIndex, RespDataExtraType, "
                    + "RespDataExtraStatus, RespDataExtraContentGUID, RespDataExtraResponseGUID FROM ResponseDataExtra "
                              + "where RespDataExtraRespDataID = @responseDataID order by RespDataExtraIndex";
                using (SQLiteCommand mycommand = new SQLiteCommand(sql, cnn))
                {
                    mycommand.Parameters.AddWithValue("@responseDataID", responseDataID);
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
            }
            catch (SQLiteException)
            {
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Saving index 2 of a data item twice leaves one row, holding the second call's status and
        /// content GUID. The delete and the insert run with no transaction, so if the insert
        /// throws, the delete has already taken effect. The result is 1 after a successful insert.
        /// </summary>
        public static int SaveResponseDataExtra(
            string responseID,
            string responseDataID,
            int index,
            string status,
            string contentguid)
        {
            int rowsAffected = -1;

            SQLiteConnection cnn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand sqlCmd = new SQLiteCommand(cnn))
            {
                // delete data before saving data
                sqlCmd.CommandText = "DELETE FROM ResponseDataExtra WHERE "
                    + "RespDataExtraRespDataID = @RespDataExtraRespDataID AND "
                    + "RespDataExtraIndex = @RespDataExtraIndex";
                sqlCmd.Prepare();
                sqlCmd.Parameters.AddWithValue("@RespDataExtraRespDataID", responseDataID);
                sqlCmd.Parameters.AddWithValue("@RespDataExtraIndex", index);
                rowsAffected = sqlCmd.ExecuteNonQuery();
                // A DELETE reports zero or more rows, so the insert runs whether or not an earlier
                // row existed.
                if (rowsAffected != -1)
                {
                    sqlCmd.CommandText = "INSERT INTO ResponseDataExtra(RespDataExtraRespDataID, RespDataExtraIndex, "
                        + "RespDataExtraType, RespDataExtraStatus, RespDataExtraContentGUID, RespDataExtraResponseGUID) VALUES "
                        + "(@RespDataExtraRespDataID, @RespDataExtraIndex, @RespDataExtraType, @RespDataExtraStatus, "
                        + "@RespDataExtraContentGUID, @RespDataExtraResponseGUID)";
                    sqlCmd.Prepare();
                    sqlCmd.Parameters.AddWithValue("@RespDataExtraRespDataID", responseDataID);
                    sqlCmd.Parameters.AddWithValue("@RespDataExtraIndex", index);
					// we currently only deal with images
                    sqlCmd.Parameters.AddWithValue("@RespDataExtraType", "image");
                    sqlCmd.Parameters.AddWithValue("@RespDataExtraStatus", status);
                    sqlCmd.Parameters.AddWithValue("@RespDataExtraContentGUiD", contentguid);
                    // Storing the response GUID on each row lets FetchResponseExtras select by
                    // response without a join.
                    sqlCmd.Parameters.AddWithValue("@RespDataExtraResponseGUID", responseID);

                    try
                    {
                        rowsAffected = sqlCmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException)
                    {
                        throw;
                    }
                }
            }
            return rowsAffected;
        }

        /// <summary>
        /// Deletes by the same data ID and index key that SaveResponseDataExtra replaces, and
        /// returns the number of rows removed, 0 when none matched.
        /// </summary>
        public static int DeleteByResponseDataIDAndIndex(string RespDataID, int index, SQLiteConnection conn = null)
        {
            int rowsAffected = -1;
            SQLiteConnection local = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand sqlCmd = new SQLiteCommand(local))
            {
                sqlCmd.CommandText = "DELETE FROM ResponseDataExtra WHERE " 
                    +"RespDataExtraRespDataID = @RespDataID and "
                    + "RespDataExtraIndex = @RespDataExtraIndex";
                sqlCmd.Prepare();
                sqlCmd.Parameters.AddWithValue("@RespDataID", RespDataID);
                sqlCmd.Parameters.AddWithValue("@RespDataExtraIndex", index);

                try
                {
                    rowsAffected = sqlCmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }
            return rowsAffected;
        }

        /// <summary>
        /// Deletes every extra of one data item at any index and returns the number removed.
        /// </summary>
        public static int DeleteByResponseDataID(string RespDataID)
        {
            int rowsAffected = -1;
            SQLiteConnection local = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand sqlCmd = new SQLiteCommand(local))
            {
                sqlCmd.CommandText = "DELETE FROM ResponseDataExtra WHERE RespDataExtraRespDataID = @RespDataID";
                sqlCmd.Prepare();
                sqlCmd.Parameters.AddWithValue("@RespDataID", RespDataID);

                try
                {
                    rowsAffected = sqlCmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }
            return rowsAffected;
        }
	}
}
