/*
 * Reads and writes the WorkFlowHandOffEmail table, whose rows tie an e-mail display text and
 * address to a hand-off (EmailHandOffID), a workflow (EmailFlowID) and a user (EmailUserID). Each
 * static method runs one parameterized statement on the connection from
 * CanvasDCDatabase.GetConnection. Queries load their results into a new DataTable, and the other
 * statements return the affected-row count from ExecuteNonQuery. Two selectors widen to the whole
 * table: a null ID in the general fetch, and a non-positive flow ID in the delete. A
 * SQLiteException is passed to the caller unchanged.
 */
using System.Data.Common;
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using Canvas.Common;
namespace CanvasDAL
{
    public class TblWorkFlowHandOffEmail : SqLiteBaseRepository
    {
        #region A Fetch Function
        /// <summary>
        /// A null EmailHandOffID returns every e-mail row, and otherwise the method returns the
        /// rows for that hand-off, which can be more than one. Unlike the hand-off fetch, 0 here is
        /// a real filter value and does not mean all rows.
        /// </summary>
        public static DataTable FetchWorkFlowHandOffEmail(int? EmailHandOffID)
        {
            DataTable table = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string SQLQuery = "SELECT * FROM WorkFlowHandOffEmail WHERE EmailHandOffID = @EmailHandOffID";
                if (EmailHandOffID == null)
                {
                    SQLQuery = "SELECT * FROM WorkFlowHandOffEmail";
                }

                using (SQLiteCommand cmd = new SQLiteCommand(SQLQuery, conn))
                {
                    cmd.Parameters.AddWithValue("@EmailHandOffID", EmailHandOffID);
                    using (SQLiteDataReader rdr = cmd.ExecuteReader())
                    {
                        table.Load(rdr);
                    }
                }
            }
            catch (SQLiteException)
            {

                // A bare throw keeps the stack trace, and no partly loaded table is returned.
                throw;
            }
            return table;
        }
        #endregion

        #region B Save,Update,Delete
        /// <summary>
        /// Inserts one e-mail row, with handOffID filling EmailHandOffID and workflowID filling
        /// EmailFlowID. EmailFlowID is the column DeleteWorkFlowHandOffEmail filters on when it
        /// clears one workflow's e-mails.
        /// </summary>
        public static int SaveWorkFlowHandOffEmail(long handOffID, long workflowID, long userID, string emailDisplayText, string emailAddress)
        {
            int rowsupdated = -1;

            using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                cmd.CommandText = "INSERT INTO WorkFlowHandOffEmail(EmailHandOffID,EmailFlowID, EmailUserID,EmailDisplayText, EmailAddress) VALUES (@EmailHandOffID,@EmailFlowID, @EmailUserID,@emailDisplayText, @EmailAddress)";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@EmailHandOffID", handOffID);
                cmd.Parameters.AddWithValue("@EmailFlowID", workflowID);
                cmd.Parameters.AddWithValue("@EmailUserID", userID);
                // These two values are added in a different order from the VALUES list, which does
                // not matter because parameters bind by name.
                cmd.Parameters.AddWithValue("@EmailAddress", emailAddress);
                cmd.Parameters.AddWithValue("@emailDisplayText", emailDisplayText);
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
        /// Reassigns EmailUserID on every row of the given hand-off, so afterwards all of its
        /// e-mail entries point to the same user. It returns the number of rows changed.
        /// </summary>
        public static int UpdateWorkFlowHandOffEmail(long EmailHandOffID, long EmailUserID)
        {
            int rowsupdated = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "UPDATE WorkFlowHandOffEmail SET EmailUserID = @EmailUserID WHERE EmailHandOffID = @EmailHandOffID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@EmailHandOffID", EmailHandOffID);
                cmd.Parameters.AddWithValue("@EmailUserID", EmailUserID);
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
        /// With the default 0, or any negative flowID, the unfiltered DELETE empties the whole
        /// table. A positive flowID removes only that workflow's entries; for example, flowID 7
        /// deletes the rows whose EmailFlowID is 7.
        /// </summary>
        public static int DeleteWorkFlowHandOffEmail(long flowID = 0)
        {
            int rowsupdated = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                // This branch decides whether the statement is scoped at all. Calling the method
                // with no argument wipes the whole table, so pass the workflow ID whenever only
                // one flow should be cleared.
                if (flowID > 0)
                {
                    cmd.CommandText = "DELETE FROM WorkFlowHandOffEmail WHERE EmailFlowID = @FlowID";
                }
                else
                {
                    cmd.CommandText = "DELETE FROM WorkFlowHandOffEmail";
                }
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@FlowID", flowID);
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
        #endregion

        #region C Get Email Functions
        /// Name        :FetchWorkFlowHandoffEmailsByHandoffID
        /// Created On  : 11-May-2012
        /// Descripton  : Fetching FlowHandOffEmail list with HandoffFlowID
        public static DataTable FetchWorkFlowHandoffEmailsByHandoffID(long handoffID)
        {
            // Despite the @HandoffFlowID name, the placeholder is compared with EmailHandoffID, so
            // the argument must be a hand-off ID and not a workflow ID.
            DataTable table = new DataTable();
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "SELECT * FROM WorkFlowHandoffEmail WHERE EmailHandoffID=@HandoffFlowID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@HandoffFlowID", handoffID);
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
                // The table is returned from inside the using block after Load has copied the
                // rows, so disposing the command leaves the table intact.
                return table;
            }
        }

        #endregion
    }
}
