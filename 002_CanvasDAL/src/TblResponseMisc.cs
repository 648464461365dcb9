#region

using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;

#endregion

namespace CanvasDAL
{
    public class TblResponseMisc :  SqLiteBaseRepository
    {

        #region public methods
        /// <summary>
        /// Get the Response Misc information from the database. This method
        /// will get the information from the ResponseMisc table if the section name 
        /// is missing, else will get information for the particular sheet
        /// </summary>
        /// <param name="DataTypeID">TypeID of the misc collected</param>
        /// <param name="DataKey">DataKey is to get the EMail Address specific to the user</param>
        /// <returns>Returns a data table object with result as
        /// required Misc information from the database.</returns>
        public static DataTable Fetch(int DataTypeID, string DataKey = null)
        {
            var result = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // With a key the row is matched on both MiscID and MiscTypeID. Without one, all
                // rows of the type are returned.
                string query = "SELECT MiscID, MiscResponseText FROM ResponseMisc WHERE MiscID=@MiscID and MiscTypeID=@MiscTypeID";
                if (string.IsNullOrEmpty(DataKey))
                {
                    query = "SELECT MiscID, MiscResponseText FROM ResponseMisc where MiscTypeID=@MiscTypeID";
                }
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    // Both parameters are always added even when the query uses only one; the
                    // unused one is ignored.
                    cmd.Parameters.AddWithValue("@MiscID", DataKey);
                    cmd.Parameters.AddWithValue("@MiscTypeID", DataTypeID);
                    using (SQLiteDataReader sqldr = cmd.ExecuteReader())
                    {
                        result.Load(sqldr);
                    }
                }
            }
            catch (SQLiteException)
            {

                throw;
            }
            return result;
        }

        /// <summary>
        /// This method is used to save the misc data into the sqlite database.
        /// </summary>
        /// <param name="DataKey">Key column for the data, if applicable</param>
        /// <param name="DataTypeID">The type of data being stored, from tbl_DataType</param>
        /// <param name="Data">The data being stored</param>
        public static int Save(string DataKey, int DataTypeID, string Data)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                // INSERT OR REPLACE makes Save an upsert: a row with the same key is replaced, not
                // duplicated.
                cmd.CommandText = "INSERT OR REPLACE INTO ResponseMisc(MiscID, MiscTypeID,MiscResponseText) VALUES (@MiscID, @MiscTypeID,@MiscResponseText)";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@MiscID", DataKey);
                cmd.Parameters.AddWithValue("@MiscTypeID", DataTypeID);
                cmd.Parameters.AddWithValue("@MiscResponseText", Data);
                try
                {
                    status = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {

                    throw;
                }
            }
            return status;
        }

        /// <summary>
        /// Update the misc data into the sqlite database.
        /// </summary>
        /// <param name="DataKey">Key column for the data, if applicable</param>
        /// <param name="DataTypeID">The type of data being stored, from tbl_DataType</param>
        /// <param name="Data">The data being updated</param>
        public static int Update(string DataKey, int DataTypeID, string Data)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                // Returns 0 when no row matches the key and type; this method does not insert.
                cmd.CommandText = "UPDATE ResponseMisc SET MiscResponseText = @MiscResponseText WHERE MiscID = @MiscID and MiscTypeID= @MiscTypeID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@MiscID", DataKey);
                cmd.Parameters.AddWithValue("@MiscTypeID", DataTypeID);
                cmd.Parameters.AddWithValue("@MiscResponseText", Data);
                try
                {
                    status = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {

                    throw;
                }
            }
            return status;
        }

        /// <summary>
        /// Removes the single entry for this key and type and returns the count deleted.
        /// </summary>
        public static int Delete(string DataKey, int DataTypeID)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "DELETE FROM ResponseMisc WHERE MiscID = @MiscID and MiscTypeID = @MiscTypeID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@MiscTypeID", DataTypeID);
                cmd.Parameters.AddWithValue("@MiscID", DataKey);
                try
                {
                    status = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {

                    throw;
                }
            }
            return status;
        }
        #endregion
    }
}
