#region

using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;

#endregion

namespace CanvasDAL
{
    public class TblSheet :  SqLiteBaseRepository
    {
        #region public methods
        /// <summary>
        /// Get the Sheet information from the database. This method
        /// will get the information from the Sheet table for the section ID passed as the input
        /// </summary>
        /// <param name="sheetSecid">Section ID of the sheets to be fetched</param>
        /// <returns>Returns a data table object with result as
        /// required Sheet information from the database.</returns>
        public static DataTable Fetch(long sheetSecid)
        {
            var result = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // The section ID is concatenated into the SQL text; it is a long, so only digits
                // and a sign can appear.
                string query = "SELECT * FROM Sheet WHERE SheetSecID = " + sheetSecid;
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    using (SQLiteDataReader sqldr = cmd.ExecuteReader())
                    {
                        result.Load(sqldr);
                    }
                }
            }
            catch (SQLiteException)
            {
            }
            return result;
        }

        /// <summary>
        /// This method is used to save the sheet information into the sqlite database.
        /// </summary>
        public static int Save(long SheetID, long SheetFormID, long SheetSecID, long SheetMultiSecID, int SheetIndex, int SheetTypeID, int SheetAllowDuplicates, string SheetName, int sheetStyle, long SheetDisplayEntryID)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                // Plain INSERT; an existing SheetID makes this fail with a constraint error. The
                // DisplayEntryID column takes the SheetDisplayEntryID argument.
                cmd.CommandText = "INSERT INTO Sheet(SheetID, SheetFormID,SheetSecID,SheetMultiSecID,SheetIndex,SheetTypeID,SheetAllowDuplicates,SheetName,SheetStyle,DisplayEntryID) VALUES (@SheetID, @SheetFormID, @SheetSecID, @SheetMultiSecID , @SheetIndex, @SheetTypeID, @SheetAllowDuplicates, @SheetName,@SheetStyle,@SheetDisplayEntryID)";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@SheetID", SheetID);
                cmd.Parameters.AddWithValue("@SheetFormID", SheetFormID);
                cmd.Parameters.AddWithValue("@SheetSecID", SheetSecID);
                cmd.Parameters.AddWithValue("@SheetMultiSecID", SheetMultiSecID);
                cmd.Parameters.AddWithValue("@SheetIndex", SheetIndex);
                cmd.Parameters.AddWithValue("@SheetTypeID", SheetTypeID);
                cmd.Parameters.AddWithValue("@SheetAllowDuplicates", SheetAllowDuplicates);
                cmd.Parameters.AddWithValue("@SheetName", SheetName);
                cmd.Parameters.AddWithValue("@SheetStyle", sheetStyle);
                cmd.Parameters.AddWithValue("@SheetDisplayEntryID", SheetDisplayEntryID);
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
        /// set the title of the sheet with the user specified
        /// sheet
        /// </summary>
        /// <param name="sheetid">Sheet ID of the sheet</param>
        /// <param name="sheetname">name of the sheet shown to the user</param>
        public static int Update(long sheetid, string sheetname)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                // Only the sheet name changes; returns 0 when no sheet has that ID.
                cmd.CommandText = "UPDATE Sheet SET sheetname = @sheetname WHERE sheetid = @sheetid";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@sheetid", sheetid);
                cmd.Parameters.AddWithValue("@sheetname", sheetname);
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
        /// Delete the data provided by the user.
        /// </summary>
        /// <param name="sheetid">Sheet ID of the sheet to be deleted</param>
        public static int Delete(long sheetid)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                // Deletes only the sheet row itself; response data tied to it is not removed here.
                cmd.CommandText = "DELETE FROM Sheet WHERE sheetid = @sheetid";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@sheetid", sheetid);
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
