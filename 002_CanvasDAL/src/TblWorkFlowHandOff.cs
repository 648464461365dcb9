/*
 * Reads and writes rows of the WorkFlowHandOff table, whose rows carry a workflow reference in the
 * HandOffFlowID column, through static methods on the SQLite connection from
 * CanvasDCDatabase.GetConnection. Fetches fill a new DataTable from a data reader, while save,
 * update and delete return the affected-row count from ExecuteNonQuery. The single-row fetch looks
 * rows up by HandOffID. The update, the delete and the by-workflow fetch all key on HandOffFlowID,
 * so they act on every hand-off of one workflow at once. A SQLiteException is rethrown unchanged.
 */
using System.Data.Common;
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using Canvas.Common;
namespace CanvasDAL
{
    public class TblWorkFlowHandOff : SqLiteBaseRepository
    {
        #region AFetchFunctions
        /// <summary>
        /// A HandOffID of zero or below selects every hand-off row, so 0 and -1 both return the
        /// full table, and a positive value returns only the rows with that HandOffID. This is a
        /// numeric sentinel, unlike the null used by FetchWorkFlow.
        /// </summary>
        public static DataTable FetchWorkFlowHandOff(long HandOffID)
        {
            DataTable table = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string SQLQuery = "SELECT * FROM WorkFlowHandOff WHERE HandOffID = @HandOffID";
                if (HandOffID <= 0)
                {
                    SQLQuery = "SELECT * FROM WorkFlowHandOff";
                }

                using (SQLiteCommand cmd = new SQLiteCommand(SQLQuery, conn))
                {
                    cmd.Parameters.AddWithValue("@HandOffID", HandOffID);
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

        #region BUpdate,Save
        /// <summary>
        /// Watch the mapping here. The handOffID argument fills the HandOffID column, and
        /// workflowID fills the HandOffFlowID column. handOffStateName is stored as
        /// HandOffStateName. canEdit and canReject are stored as the integers given. When no e-mail
        /// entry is passed, HandOffEmailEntryID is stored as 0.
        /// </summary>
        public static int SaveWorkFlowHandOff(long handOffID, long workflowID, long sheetID, long handOffStartSheetID, string handOffStateName, int canEdit, int canReject, long handOffEmailEntryID = 0)
        {
            // This becomes 1 after a successful single-row insert. A failure never reaches the
            // return, because it leaves through the rethrow below.
            int rowsupdated = -1;

            using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                // Values bind by placeholder name, not by position. The VALUES list must therefore
                // stay aligned with the column list, but the AddWithValue calls may come in any
                // order. Renaming a placeholder here means renaming it in the matching
                // AddWithValue call as well.
                cmd.CommandText = "INSERT INTO WorkFlowHandOff(HandOffID,HandOffFlowID,HandOffSheetID,HandOffStartSheetID,HandOffStateName,HandOffCanEdit,HandOffCanReject,HandOffEmailEntryID) VALUES (@HandOffFlowID,@workflowID,@sheetID,@handOffStartSheetID,@handOffSheetName,@canEdit,@canReject,@handOffEmailEntryID)";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@HandOffFlowID", handOffID);
                cmd.Parameters.AddWithValue("@workflowID", workflowID);
                cmd.Parameters.AddWithValue("@sheetID", sheetID);
                cmd.Parameters.AddWithValue("@handOffStartSheetID", handOffStartSheetID);
                cmd.Parameters.AddWithValue("@handOffSheetName", handOffStateName);
                cmd.Parameters.AddWithValue("@canEdit", canEdit);
                cmd.Parameters.AddWithValue("@canReject", canReject);
                cmd.Parameters.AddWithValue("@handOffEmailEntryID", handOffEmailEntryID);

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
        /// Sets the state name on every hand-off whose HandOffFlowID equals the argument, which
        /// means all hand-offs of one workflow rather than a single hand-off. For example, a
        /// workflow with three hand-offs returns 3, and all three get the same name.
        /// </summary>
        public static int UpdateWorkFlowHandOff(long HandOffFlowID, string HandOffStateName)
        {
            int rowsupdated = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "UPDATE WorkFlowHandOff SET HandOffStateName = @HandOffStateName WHERE HandOffFlowID = @HandOffFlowID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@HandOffStateName", HandOffStateName);
                cmd.Parameters.AddWithValue("@HandOffFlowID", HandOffFlowID);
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
        /// Deletes by HandOffFlowID, which removes all hand-offs of the given workflow. It returns
        /// how many rows were removed, or 0 when the workflow had none.
        /// </summary>
        public static int DeleteWorkFlowHandOff(long HandOffFlowID)
        {
            int rowsupdated = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "DELETE FROM WorkFlowHandOff WHERE HandOffFlowID = @HandOffFlowID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@HandOffFlowID", HandOffFlowID);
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
        /// Name        : FetchWorkFlowHandoffByWorkFlowID
        /// Created On  : 11-May-2012
        /// Descripton  : Fetching workflow Handoff list with WorkflowID
        public static DataTable FetchWorkFlowHandoffByWorkFlowID(long workFlowID)
        {
            // This uses the same filter column as the update and delete above, so for a given
            // workflow ID it returns exactly the rows those methods act on. WORKFLOWHANDOFF names
            // the WorkFlowHandOff table because SQLite identifiers are case-insensitive.
            DataTable table = new DataTable();
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "SELECT * FROM WORKFLOWHANDOFF WHERE HANDOFFFLOWID=@WorkFlowID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@WorkFlowID", workFlowID);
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
                // The table is returned from inside the using block, so the command is disposed as
                // the method exits, after Load has already copied the rows.
                return table;
            }
        }

        #endregion
    }
}
