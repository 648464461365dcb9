/*
 * Reads and writes rows of the WorkFlow table in the SQLite database reached through
 * CanvasDCDatabase.GetConnection, with one static method per SQL statement. Each method builds a
 * parameterized SQLiteCommand on that connection and runs it. Queries load the data reader into a
 * new DataTable, and the other statements return the affected-row count from ExecuteNonQuery. A
 * SQLiteException is rethrown unchanged, so callers see database failures directly. The class
 * declares no fields, so apart from the connection the helper returns, the methods share no state.
 */
using System;

using System.Data.Common;
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using Canvas.Common;
namespace CanvasDAL
{
    public class TblWorkFlow : SqLiteBaseRepository
    {
        #region A Get Fetch Functions
        /// <summary>
        /// Passing null drops the WHERE clause and returns every WorkFlow row. Any other value
        /// returns only the rows whose FlowID equals it, which is an empty table when none match.
        /// </summary>
        public static DataTable FetchWorkFlow(long? FlowID)
        {
            DataTable table = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string SQLQuery = "SELECT * FROM WorkFlow WHERE FlowID  = @FlowID";
                if (FlowID == null)
                {
                    SQLQuery = "SELECT * FROM WorkFlow";
                }

                using (SQLiteCommand cmd = new SQLiteCommand(SQLQuery, conn))
                {
                    cmd.Parameters.AddWithValue("@FlowID", FlowID);
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        // Load copies both the reader's rows and its column schema into the table,
                        // so the result stays usable after the reader and command are disposed.
                        table.Load(rdr);
                    }
                }
            }
            catch (SQLiteException)
            {

                // A bare throw keeps the original stack trace, and because the exception leaves
                // the method, no partly filled table is ever returned.
                throw;
            }
            return table;
        }

        #endregion

        #region B Save,Update,Delte
        public static int SaveWorkFlow(long flowID, long flowFormID, int version, string flowInitialState)
        {
            // The -1 is replaced by the ExecuteNonQuery result whenever the statement runs,
            // because a failure leaves the method through the rethrow below.
            int rowsupdated = -1;
            using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                cmd.CommandText = "INSERT INTO WorkFlow(FlowID,FlowFormID,FlowVersion,FlowInitialState) VALUES (@FlowID,@FlowFormID,@Version,@FlowInitialState)";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@FlowID", flowID);
                cmd.Parameters.AddWithValue("@FlowFormID", flowFormID);
                cmd.Parameters.AddWithValue("@Version", version);
                cmd.Parameters.AddWithValue("@FlowInitialState", flowInitialState);
                try
                {
                    rowsupdated = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }

            return rowsupdated;
        }

        /// <summary>
        /// Changes only FlowFormID, for every row whose FlowID matches, and returns the number
        /// changed, so 0 means no WorkFlow row has that FlowID.
        /// </summary>
        public static int UpdateWorkFlow(long FlowID, long FlowFormID)
        {
            int rowsupdated = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "UPDATE WorkFlow SET FlowFormID = @FlowFormID WHERE FlowID = @FlowID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@FlowFormID", FlowFormID);
                cmd.Parameters.AddWithValue("@FlowID", FlowID);
                try
                {
                    rowsupdated = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                { throw; }
            }

            return rowsupdated;
        }

        /// <summary>
        /// Removes the rows matching FlowID and returns how many were removed, which is 0 when
        /// nothing matched.
        /// </summary>
        public static int DeleteWorkFlow(long FlowID)
        {
            int rowsupdated = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "DELETE FROM WorkFlow WHERE FlowID = @FlowID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@FlowID", FlowID);
                try
                {
                    rowsupdated = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }

            return rowsupdated;
        }

        /// <summary>
        /// Empties the whole WorkFlow table with no filter and returns the number of rows deleted.
        /// </summary>
        public static int DeleteAll()
        {
            int rowsupdated = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "DELETE FROM WorkFlow";
                cmd.Prepare();
                try
                {
                    rowsupdated = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }
            return rowsupdated;
        }
        /// Name        : FetchWorkFlowByFormID
        /// Created On  : 11-May-2012
        /// Descripton  : Fetching workflow list with Formid
        public static DataTable FetchWorkFlowByFormID(long formID)
        {
            // Filters on FlowFormID rather than FlowID, so one form ID can yield several WorkFlow
            // rows. The uppercase WORKFLOW and FLOWFORMID name the same table and column because
            // SQLite identifiers are case-insensitive.
            DataTable table = new DataTable();
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "SELECT * FROM WORKFLOW WHERE FLOWFORMID=@FORMID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@FormID", formID);
                try
                {
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        table.Load(rdr);
                    }
                }
                catch (SQLiteException)
                {
                    throw;
                }
                // The return sits inside the using block, so the command is disposed as the method
                // exits, after the table has been filled.
                return table;
            }
        }
        #endregion
    }
}
