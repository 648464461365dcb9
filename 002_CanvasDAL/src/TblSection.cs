/*
 * Reads and writes rows of the Section table in the SQLite database through the connection from
 * CanvasDCDatabase.GetConnection, with one static method per operation and no state of its own.
 * The two Fetch overloads load query results into a DataTable and swallow SQLite errors. Save,
 * Update and Delete bind parameters, run one non-query and rethrow SQLite errors, returning the
 * count of rows the statement changed.
 */
#region

using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;

#endregion

namespace CanvasDAL
{
    public class TblSection :  SqLiteBaseRepository
    {
        #region public methods
        /// <summary>
        /// Get the Section information from the database. This method
        /// will get the information from the Section table for the section ID passed as the input,
        /// or all sections when no ID is given
        /// </summary>
        /// <param name="sectionId">Section ID parameter to pass the basic Section ID information of an Section</param>
        /// <returns>Returns a data table object with result as
        /// required Section information from the database.</returns>
        public static DataTable Fetch(long? sectionId)
        {
            var result = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // The section ID is appended to the SQL text as a number; when sectionId is null
                // this leaves a WHERE clause with nothing after the equals sign, which the next
                // step replaces with a query for every section.
                string query = "SELECT * FROM Section WHERE SecId = " + sectionId;
                if (!sectionId.HasValue)
                {
                    query = "SELECT * FROM Section";
                }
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
            // On a SQLiteException the table is returned with whatever rows had loaded, possibly
            // none, so a caller cannot tell an error from an empty result.
            return result;
        }

        /// <summary>
        /// Returns one form's sections ordered by SecIndex. A plain long argument resolves to this
        /// overload rather than Fetch(long?), so Fetch(7) filters by SecFormID 7; pass a long? to
        /// look up by section ID.
        /// </summary>
        public static DataTable Fetch(long SecFormID)
        {
            var result = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string query = "SELECT * FROM Section WHERE SecFormID = " + SecFormID + " order by SecIndex";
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
        /// Uses a plain INSERT, so a row that breaks a constraint of the Section table raises a
        /// SQLiteException that is rethrown rather than replacing the existing row.
        /// </summary>
        public static int Save(long SecID, long SecFormID, int SecIndex, int SecTypeID, string SecName)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "INSERT INTO Section(SecID,SecFormID,SecIndex,SecTypeID,SecName) VALUES (@SecID,@SecFormID,@SecIndex,@SecTypeID,@SecName)";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@SecID", SecID);
                cmd.Parameters.AddWithValue("@SecFormID", SecFormID);
                cmd.Parameters.AddWithValue("@SecIndex", SecIndex);
                cmd.Parameters.AddWithValue("@SecTypeID", SecTypeID);
                cmd.Parameters.AddWithValue("@SecName", SecName);
                try
                {
                    status = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {

                    throw;
                }
            }
            // The initial -1 is never returned: either ExecuteNonQuery sets status or its
            // exception propagates.
            return status;
        }

        /// <summary>
        /// Rewrites every column except SecID for the matching section; returns 0 when no row has
        /// that ID.
        /// </summary>
        public static int Update(long secid, long secformid, int secidx, int sectypeid, string secname)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "UPDATE Section SET SecFormID = @secformid, SecIndex = @secidx, SecTypeID = @sectypeid, SecName = @secname WHERE SecID = @secid";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@secformid", secformid);
                cmd.Parameters.AddWithValue("@secidx", secidx);
                cmd.Parameters.AddWithValue("@sectypeid", sectypeid);
                cmd.Parameters.AddWithValue("@secname", secname);
                cmd.Parameters.AddWithValue("@secid", secid);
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
        /// Removes only the Section row and returns how many rows were deleted, 0 when secid is
        /// unknown.
        /// </summary>
        public static int Delete(long secid)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "DELETE FROM Section WHERE SecID = @secid";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@secid", secid);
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
