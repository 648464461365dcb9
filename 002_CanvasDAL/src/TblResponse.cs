/*
 * Reads and writes rows of the Response table in the local SQLite database. Queries come back as
 * DataTables, and writes return affected-row counts. Rows can be filtered by status, submission
 * type, form, dispatch id, workflow and parent GUID. Every method is static and, apart from
 * FetchCountForWorkflow, asks CanvasDCDatabase.GetConnection for its connection on each call, so
 * the class keeps no state of its own. The delete methods clear the ResponseDataExtra,
 * ResponseDataChunk and ResponseData rows before the Response row inside one transaction.
 * DeleteSiblings combines FetchByParentID with the single-id Delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using Canvas.Common.Enumeration;
using CanvasDAL.BaseRepository;

namespace CanvasDAL
{
    /// <summary>
    /// Data access class. Includes all functionality related to saving response
    /// </summary>
    public class TblResponse : SqLiteBaseRepository
    {
        /// <summary>
        /// Gets listing of stored responses
        /// </summary>
        /// <param name="subType"></param>
        /// <returns></returns>
        public static DataTable Fetch(SUBMISSION_TYPE subType, long formId = 0, string formName = "")
        {
            // The table is filled by Load from the reader, so its columns come from the query even
            // when no row matches.
            DataTable tblResponse = new DataTable();
            string whereClause = string.Empty;
            // Each submission type maps to one WHERE clause. HANDOFF keeps pending rows tied to a
            // workflow, DISPATCH keeps pending rows tied to a dispatch, and LOCAL keeps pending
            // rows tied to neither (both ids 0). SQLite reads == as =, so the HANDOFF clause is a
            // plain equality test.
            if (subType ==SUBMISSION_TYPE.HANDOFF)
            {
                whereClause = "ResponseWorkflowID != 0 and ResponseStatus==" + (int)RESPONSE_STATUS.PENDING;
            }
            else if (subType == SUBMISSION_TYPE.DISPATCH)
            {
                whereClause = "ResponseDispatchID != 0 AND ResponseStatus=" + (int)RESPONSE_STATUS.PENDING;
            }
            else if (subType == SUBMISSION_TYPE.LOCAL)
            {
                whereClause = string.Format("ResponseStatus={0} AND ResponseDispatchID=0 AND ResponseWorkFlowID=0", (int)RESPONSE_STATUS.PENDING);
            }
            else if (subType == SUBMISSION_TYPE.SENT)
            {
                whereClause = string.Format("ResponseStatus in ({0})", (int)RESPONSE_STATUS.PENDING);
            }
            else if (subType == SUBMISSION_TYPE.FAILED)
            {
                whereClause = "ResponseStatus in (1)";
            }
            // A positive formId narrows the chosen clause to rows whose form or parent form has
            // that id and whose form name matches. Single quotes in the name are doubled so they
            // stay inside the literal: formId 12 and name A'B append AND ((ResponseFormID ='12' OR
            // FormParentID ='12') AND FormName = 'A''B').
            if (formId > 0)
            {
                formName = formName.Replace("'", "''");
                whereClause += string.Format(" AND ((ResponseFormID ='{0}' OR FormParentID ='{0}') AND FormName = '{1}')", formId, formName);
            }
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // The inner join keeps only responses whose Form row exists and adds FormVersion
                // to every row. Rows sort by ResponseScheduledAt ascending, then by ResponseName
                // ignoring case, then by ResponseDT descending.
                string sql = string.Format("SELECT R1.*,Form.FormVersion FROM Response R1 inner join FORM on R1.ResponseFormID=Form.FormID  WHERE {0} ORDER BY R1.ResponseScheduledAt, R1.ResponseName COLLATE NOCASE, R1.ResponseDT DESC", whereClause);
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblResponse.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                // A bare throw hands the SQLiteException to the caller with its stack intact;
                // nothing is logged or swallowed here, and the same holds for the other catch
                // blocks in this class.
                throw;
            }

            return tblResponse;
        }

        /// <summary>
        /// Gets number of responses and forms associated with the workflow
        /// </summary>
        /// <param name="workflowID"></param>
        /// <returns></returns>
        public static long FetchCountForWorkflow(long workflowID)
        {
            // The result adds two separate counts: the responses that carry the workflow id and
            // the forms that belong to it. Three responses and two forms give 5, so zero means
            // neither table refers to the workflow.
            long responseCount = CanvasDAL.DataBase.DBHelper.GetCount("SELECT count(*) from Response WHERE ResponseWorkflowID = " + workflowID);
            long formcount = CanvasDAL.DataBase.DBHelper.GetCount("SELECT count(*) from Form WHERE FormWorkflowID = " + workflowID);
            return responseCount + formcount;
        }
        /// <summary>
        /// Gets listing of stored responses
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public static DataTable Fetch(RESPONSE_STATUS status, long formId = 0)
        {
            DataTable tblResponse = new DataTable();
            // The extra condition starts with AND so it can follow the status test. formId 7
            // yields WHERE ResponseStatus = n AND ResponseFormID = 7 ORDER BY RESPONSEDT DESC,
            // while 0 or a negative id adds nothing.
            string whereClause = formId > 0 ? string.Format("AND ResponseFormID = {0}", formId) : string.Empty;
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Unlike the submission-type overload there is no join, so rows carry only
                // Response columns and are returned even when their form row is absent.
                string sql = string.Format("SELECT * FROM Response WHERE ResponseStatus = {0} {1} ORDER BY RESPONSEDT DESC", (int) status, whereClause);
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblResponse.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                throw;
            }
            return tblResponse;
        }

        /// <summary>
        /// Gets count of available responses by status
        /// </summary>
        /// <param name="status">response status</param>
        /// <returns>count</returns>
        public static int Count(RESPONSE_STATUS status)
        {
            object count;
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();

                string sql = "SELECT count(*) FROM Response";
                // RESPONSE_STATUS.ALL leaves out the WHERE clause and counts every row; any other
                // status counts only rows holding that status's integer value.
                if (status != RESPONSE_STATUS.ALL)
                {
                    sql = string.Format("{0} WHERE ResponseStatus = {1}", sql, (int) status);
                }

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    count = cmd.ExecuteScalar();
                }
            }
            catch
            {
                throw;
            }

            // ExecuteScalar returns the count as an object, which is turned into text and parsed
            // back into an int.
            return Convert.ToInt32(count.ToString());
        }

        /// <summary>
        /// Executes the select statement for fetching a row for a given responseid in the response table.
        /// It establishes the connection and executes a SQL statement.
        /// </summary>
        /// <param name="responseId"> Response ID. </param>
        /// <returns>
        /// Returns the matching response rows.
        /// </returns>
        public static DataTable FetchByID(string responseId)
        {
            DataTable tblResponse = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string sql = "SELECT * FROM Response WHERE ResponseID = @ResponseID";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    // A null id is bound as an empty string, so the query still runs and returns
                    // only rows whose ResponseID is empty.
                    cmd.Parameters.AddWithValue("@ResponseID", responseId ?? string.Empty);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblResponse.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                throw;
            }
            return tblResponse;
        }

      /// <summary>
        /// Gets associated records to the provided response ID and parent ID
        /// </summary>
        /// <param name="responseID"></param>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public static DataTable FetchByParentID(string responseID, string parentID)
        {
            DataTable tblResponse = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // With a parent id the result holds the parent row and every row pointing to it,
                // so the caller's own response appears among its siblings. Rows whose
                // ResponseStatus is 1 are left out in both versions of the query.
                string sql = "SELECT * FROM Response WHERE (ResponseParentGUID = @ParentID OR ResponseID = @ParentID) AND (ResponseStatus != 1)";
                // Without a parent id the given response is treated as the parent. Only rows whose
                // ResponseParentGUID equals responseID are returned, not that response itself.
                if (String.IsNullOrEmpty(parentID))
                {
                    sql = "SELECT * FROM Response WHERE (ResponseParentGUID = @ResponseID) AND (ResponseStatus != 1)";
                }
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    // Both parameters are bound on every call, with nulls turned into empty
                    // strings, although each query text refers to only one of them.
                    cmd.Parameters.AddWithValue("@ParentID", parentID ?? string.Empty);
                    cmd.Parameters.AddWithValue("@ResponseID", responseID ?? string.Empty);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblResponse.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                throw;
            }
            return tblResponse;
        }

        /// <summary>
        /// Gets the parent response and all records associated to the provided parent ID
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public static DataTable FetchByParentID(string parentID)
        {
            DataTable tblResponse = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Unlike the two-argument overload, this one applies no status filter and includes
                // the parent row itself whenever it exists.
                string sql = "SELECT * FROM Response WHERE (ResponseParentGUID = @ParentID OR ResponseID = @ParentID)";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@ParentID", parentID ?? string.Empty);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblResponse.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                throw;
            }
            return tblResponse;
        }

        /// <summary>
        /// Gets the responses with the provided dispatch ID
        /// </summary>
        /// <param name="dispatchID"></param>
        /// <returns></returns>
        public static DataTable FetchByDispatchID(long dispatchID)
        {
            DataTable tblResponse = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Rows for the dispatch are returned whatever their status, with every Response
                // column and no join.
                string sql = "SELECT * FROM Response WHERE ResponseDispatchID ='" + dispatchID + "'";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblResponse.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                throw;
            }
            return tblResponse;
        }


         /// <summary>
        /// Inserts the row to the database response table with all the form details.
        /// </summary>
        /// <param name="ResponseFormID"> Response FormID. </param>
        /// <param name="ResponseStatus"> Response Status.</param>
        /// <returns>
        /// Returns the number of inserted rows
        /// </returns>
         public static int Save(long ResponseFormID, int ResponseStatus)
        {
            // The starting -1 is replaced by ExecuteNonQuery's count whenever the insert runs; a
            // failure rethrows instead of returning.
            int inserted = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                // Only the form id and status are written; every other Response column gets
                // whatever value the table gives an unspecified column.
                cmd.CommandText = "INSERT INTO Response(ResponseFormID,ResponseStatus) VALUES (@ResponseFormID,@ResponseStatus)";
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@ResponseFormID", ResponseFormID);
                cmd.Parameters.AddWithValue("@ResponseStatus", ResponseStatus);

                try
                {
                    inserted = cmd.ExecuteNonQuery();
                }
                catch(SQLiteException)
                {
                    throw;
                }
            }

            return inserted;
        }

        /// <summary>
        /// Saves the record to the response table in the local database. 
        /// It opens the database connection execute the insert statement and closes the connection.
        /// </summary>
        /// <param name="ResponseDispatchID">Dispatch ID.</param>
        /// <param name="ResponseDT">Response date.</param>
        /// <returns>
        /// Returns the number of inserted or replaced rows
        /// </returns>
        public static int Save(string ResponseID, string ResponseName, long ResponseFormID, int ResponseStatus, string ResponseEmailAddress, string ResponseDT, Int64 ResponseDispatchID, int ResponseSavedSectionIndex, int ResponseSavedSheetIndex, int ResponseType, Int64 ResponseWorkFlowID, Int64 ResponseHandOffID, Int64 ResponseHandOffUserID, string ResponseHandOffEmail, int ResponseHandOffRejected, string ResponseHandOffRejectNote, string ResponseHandOffRejectName, string ResponseMasterGUID, string ResponseParentGUID, long ResponseDeptID, long ResponseScheduledAt, string ResponseSheetStatuses)
        {
            int inserted = -1;

            using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                // INSERT OR REPLACE removes a row that clashes on the primary key or a unique key
                // and writes a new one. Because all 22 listed columns are set from the arguments,
                // resaving a response overwrites each of them, so a caller must pass the current
                // value of any field it does not mean to change.
                cmd.CommandText = "INSERT OR REPLACE INTO Response(ResponseID, ResponseName, ResponseFormID, ResponseStatus, ResponseEmailAddress, ResponseDT, ResponseDispatchID, ResponseSavedSectionIndex, ResponseSavedSheetIndex, ResponseType, ResponseWorkFlowID, ResponseHandOffID, ResponseHandOffUserID, ResponseHandOffEmail, ResponseHandOffRejected, ResponseHandOffRejectNote, ResponseHandOffRejectName, ResponseMasterGUID, ResponseParentGUID, ResponseDeptID, ResponseScheduledAt, ResponseSheetStatuses) VALUES (@ResponseID, @ResponseName, @ResponseFormID, @ResponseStatus, @ResponseEmailAddress, @ResponseDT, @ResponseDispatchID, @ResponseSavedSectionIndex, @ResponseSavedSheetIndex, @ResponseType, @ResponseWorkFlowID, @ResponseHandOffID, @ResponseHandOffUserID, @ResponseHandOffEmail, @ResponseHandOffRejected, @ResponseHandOffRejectNote, @ResponseHandOffRejectName, @ResponseMasterGUID, @ResponseParentGUID, @ResponseDeptID, @ResponseScheduledAt, @ResponseSheetStatuses)";
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@ResponseID", ResponseID);
                cmd.Parameters.AddWithValue("@ResponseName", ResponseName);
                cmd.Parameters.AddWithValue("@ResponseFormID", ResponseFormID);
                cmd.Parameters.AddWithValue("@ResponseStatus", ResponseStatus);
                cmd.Parameters.AddWithValue("@ResponseEmailAddress", ResponseEmailAddress);
                // ResponseDT and ResponseSheetStatuses arrive as strings and are stored as given,
                // with no parsing or checking here.
                cmd.Parameters.AddWithValue("@ResponseDT", ResponseDT);
                cmd.Parameters.AddWithValue("@ResponseDispatchID", ResponseDispatchID);
                cmd.Parameters.AddWithValue("@ResponseSavedSectionIndex", ResponseSavedSectionIndex);
                cmd.Parameters.AddWithValue("@ResponseSavedSheetIndex", ResponseSavedSheetIndex);
                cmd.Parameters.AddWithValue("@ResponseType", ResponseType);
                cmd.Parameters.AddWithValue("@ResponseWorkFlowID", ResponseWorkFlowID);
                cmd.Parameters.AddWithValue("@ResponseHandOffID", ResponseHandOffID);
                cmd.Parameters.AddWithValue("@ResponseHandOffUserID", ResponseHandOffUserID);
                cmd.Parameters.AddWithValue("@ResponseHandOffEmail", ResponseHandOffEmail);
                cmd.Parameters.AddWithValue("@ResponseHandOffRejected", ResponseHandOffRejected);
                cmd.Parameters.AddWithValue("@ResponseHandOffRejectNote", ResponseHandOffRejectNote);
                cmd.Parameters.AddWithValue("@ResponseHandOffRejectName", ResponseHandOffRejectName);
                cmd.Parameters.AddWithValue("@ResponseMasterGUID", ResponseMasterGUID);
                cmd.Parameters.AddWithValue("@ResponseParentGUID", ResponseParentGUID);
                cmd.Parameters.AddWithValue("@ResponseDeptID", ResponseDeptID);
                cmd.Parameters.AddWithValue("@ResponseScheduledAt", ResponseScheduledAt);
                cmd.Parameters.AddWithValue("@ResponseSheetStatuses", ResponseSheetStatuses);
      
                try
                {
                    inserted = cmd.ExecuteNonQuery();
                }
                catch(SQLiteException)
                {
                    throw;
                }
            }

            return inserted;
        }

        /// <summary>
        /// Updates the Responses table in the database. It opens the database connection execute the update statement and closes the connection.
        /// </summary>
        /// <param name="ResponseID">Response ID.</param>
        /// <param name="ResponseStatus">Response Status.</param>
        /// <returns>
        /// Returns the number of updated rows
        /// </returns>
        public static int Update(string ResponseID, int ResponseStatus)
        {
            // The result is the number of rows that carry the id and had their status set, or 0
            // when no row has that ResponseID.
            int updated = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                // Only ResponseStatus changes, and every other column keeps its value, unlike a
                // resave through the long Save overload.
                cmd.CommandText = "UPDATE Response SET ResponseStatus= @ResponseStatus WHERE ResponseID = @ResponseID";
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@ResponseID", ResponseID);
                cmd.Parameters.AddWithValue("@ResponseStatus", ResponseStatus);
                try
                {
                    updated = cmd.ExecuteNonQuery();
                }
                catch(SQLiteException)
                {
                    throw;
                }
            }
            return updated;
        }

        /// <summary>
        /// Updates the section and sheet for resuming
        /// </summary>
        /// <param name="ResponseName"></param>
        /// <param name="ResponseID"></param>
        /// <param name="sectionIndex"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="ResponseDT"></param>
        /// <returns></returns>
        public static int UpdateSectionAndSheet(string ResponseName,string ResponseID, int sectionIndex, int sheetIndex, string ResponseDT, string ResponseSheetStatuses)
        {
            int updated = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                // The section and sheet indexes are written in one statement with the name, sheet
                // statuses and ResponseDT, so these five values change together. Status, ids and
                // hand-off fields are not touched.
                cmd.CommandText = "UPDATE Response SET ResponseSavedSectionIndex= @ResponseSavedSectionIndex, ResponseSavedSheetIndex= @ResponseSavedSheetIndex, ResponseName= @ResponseName, ResponseSheetStatuses = @ResponseSheetStatuses, ResponseDT= @ResponseDT WHERE ResponseID = @ResponseID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@ResponseID", ResponseID);
                cmd.Parameters.AddWithValue("@ResponseSavedSectionIndex", sectionIndex);
                cmd.Parameters.AddWithValue("@ResponseSavedSheetIndex", sheetIndex);
                cmd.Parameters.AddWithValue("@ResponseName", ResponseName);
                cmd.Parameters.AddWithValue("@ResponseSheetStatuses", ResponseSheetStatuses);
                cmd.Parameters.AddWithValue("@ResponseDT", ResponseDT);
                try
                {
                    updated = cmd.ExecuteNonQuery();
                }
                catch(SQLiteException)
                {
                    throw;
                }
            }
            return updated;
        }

        /// <summary>
        /// Updates the response dispatch ID.
        /// </summary>
        /// <param name="responseId">The response ID.</param>
        /// <param name="responseDispatchID">The response dispatch ID.</param>
        public static void UpdateResponseDispatchID(string responseId, Int64 responseDispatchID)
        {
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                // Nothing is returned, so an id that matches no row passes silently and the caller
                // cannot tell whether the dispatch id was set.
                cmd.CommandText = "Update Response Set ResponseDispatchID=@responseDispatchID WHERE ResponseID = @responseId";
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@responseDispatchID", responseDispatchID);
                cmd.Parameters.AddWithValue("@responseId", responseId);
                try
                {
                    cmd.ExecuteNonQuery();
                }catch{
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes a response with the selected ID, form ID and response type.
        /// </summary>
        /// <param name="ResponseID">Response ID.</param>
        /// <param name="ResponseFormID">Response FormID.</param>
        /// <param name="ResponseType">Response Type to differentiate dispatch, hand off and local responses.</param>
        /// <returns>
        /// Returns the number of deleted rows
        /// </returns>
        public static int Delete(string ResponseID, Int64 ResponseFormID, int ResponseType)
        {
            int deleted = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                // All three conditions must hold, so the right id with the wrong form id or
                // response type deletes nothing and returns 0. Only the Response row is removed;
                // its rows in the data tables stay, unlike Delete(string).
                cmd.CommandText = "DELETE FROM Response WHERE ResponseID = @ResponseID AND ResponseFormID =@ResponseFormID AND ResponseType= @ResponseType";
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@ResponseID", ResponseID);
                cmd.Parameters.AddWithValue("@ResponseFormID", ResponseFormID);
                cmd.Parameters.AddWithValue("@ResponseType", ResponseType);
                try
                {
                    deleted = cmd.ExecuteNonQuery();
                }
                catch(SQLiteException)
                {
                    throw;
                }
            }
            return deleted;
        }

        /// <summary>
        /// Deletes the selected record and its data from the database.
        /// </summary>
        /// <param name="ResponseID">Response ID.</param>
        /// <returns>
        /// Returns the number of response rows deleted by the last statement
        /// </returns>
        public static int Delete(string ResponseID)
        {
            int deleted = -1;
            // The four deletes share one transaction. A SQLiteException on any of them rolls back
            // the earlier ones before it is rethrown, and Commit runs only after all four have
            // run.
            using (var transaction = CanvasDCDatabase.GetConnection().BeginTransaction())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
                {
                    try
                    {
                        // Dependent rows in the extra, chunk and data tables are removed before
                        // the Response row itself, each matched by the response GUID column of its
                        // own table.
                        cmd.CommandText = "DELETE FROM ResponseDataExtra WHERE RespDataExtraResponseGUID = @ResponseID";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@ResponseID", ResponseID);
                        deleted = cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM ResponseDataChunk WHERE RespChunkResponseGUID = @ResponseID";
                        cmd.Prepare();
                        cmd.Parameters.AddWithValue("@ResponseID", ResponseID);
                        deleted = cmd.ExecuteNonQuery();

                        // This statement and the next add no parameter of their own and rely on
                        // the @ResponseID value already bound to the command.
                        cmd.CommandText = "DELETE FROM ResponseData WHERE RespDataResponseGUID = @ResponseID";
                        deleted = cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM Response WHERE ResponseID = @ResponseID";
                        deleted = cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException)
                    {
                        // The rollback happens inside the catch, so the partial deletes are undone
                        // before the exception leaves the method.
                        transaction.Rollback();
                        throw;
                    }
                }
                transaction.Commit();
            }

            return deleted;
        }

        /// <summary>
        /// Deletes the selected siblings record from the database, calls this function to do the action.
        /// </summary>
        /// <param name="ResponseID">Response ID.</param>
        /// <returns>
        /// Returns boolean value. True if deleted successfully else False
        /// </returns>
        public static bool DeleteSiblings(string ResponseID, string ParentID)
        {
            bool deleted = true;
            // Siblings are read before the transaction starts. For ResponseID A with ParentID P,
            // the list holds P and every row whose parent is P, except rows with status 1. Every
            // id other than A, including P, is then deleted. With an empty ParentID, only rows
            // whose parent is A are deleted.
            DataTable siblings = FetchByParentID(ResponseID, ParentID);
            using (var transaction = CanvasDCDatabase.GetConnection().BeginTransaction())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
                {
                    try
                    {
                        if (siblings != null && siblings.Rows.Count > 0)
                        {
                            foreach (DataRow row in siblings.Rows)
                            {
                                string id = row["ResponseID"].ToString();
                                // The comparison is ordinal and case-sensitive, so only an exact
                                // match of the given id is spared.
                                if (!id.Equals(ResponseID))
                                {
                                    // Delete(string) removes each sibling together with its rows
                                    // in the three data tables.
                                    int result = Delete(id);
                                    // The flag is overwritten on each pass, so it reflects only
                                    // the last sibling deleted. With no sibling to delete it stays
                                    // true.
                                    deleted = result == -1 ? false : true;
                                }
                            }
                        }
 
                    }
                    catch (SQLiteException)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
                transaction.Commit();
            }
            return deleted;
        }

        /// <summary>
        /// Deletes all the records form the Response table and its data tables in the database.
        /// </summary>
        /// <returns>
        /// Returns the number of response rows deleted by the last statement
        /// </returns>
        public static int Delete()
        {
            int deleted = -1;
            // Every row of all four tables is removed in one transaction, data tables first and
            // Response last; a SQLiteException on any step undoes the whole purge.
            using (var transaction = CanvasDCDatabase.GetConnection().BeginTransaction())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
                {
                    try
                    {
                        cmd.CommandText = "DELETE FROM ResponseDataExtra";
                        cmd.Prepare();
                        deleted = cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM ResponseDataChunk";
                        cmd.Prepare();
                        deleted = cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM ResponseData";
                        deleted = cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM Response";
                        deleted = cmd.ExecuteNonQuery();
                    }
                    catch (SQLiteException)
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
                transaction.Commit();
            }

            return deleted;
        }

        /// <summary>
        /// Executes the SELECT SQL statement for Fetching process.
        /// </summary>
        /// <param name="formId">The form id.</param>
        /// <returns></returns>
        /// <exception cref="System.Data.SQLite.SQLiteException"></exception>
        public static DataTable FetchSubmission(string formId)
        {
            DataTable dt = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Only rows with response type 1, 2 or 3 for the form are returned, sorted by
                // ResponseDT descending. A null formId is bound as an empty string.
                string sql = "SELECT * FROM Response WHERE ResponseFormID = @FormID AND RESPONSETYPE IN (1,2,3) ORDER BY RESPONSEDT DESC";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@FormID", formId ?? string.Empty);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Executes the SELECT SQL statement for fetching the responses of a form with the given response type.
        /// </summary>
        /// <param name="formId">The form id.</param>
        /// <returns></returns>
        /// <exception cref="System.Data.SQLite.SQLiteException"></exception>
        public static DataTable GetResponseCountByResponseType(string formId, int responseType)
        {
            DataTable dt = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Only ResponseFormID is selected, one row per matching response, so the row count
                // of the returned table is the number of responses of that type for the form.
                string sql = "SELECT ResponseFormID FROM Response WHERE ResponseFormID = @FormID AND RESPONSETYPE ='" + responseType + "' ORDER BY RESPONSEDT DESC";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@FormID", formId ?? string.Empty);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Gets the dispatched responses for the given dispatch IDs and deletes them from the database
        /// </summary>
        /// <param name="responseDispatchIDs">List of dispatch IDs</param>
        /// <returns></returns>
        public static DataTable DeleteResponses(List<int> responseDispatchIDs)
        {
            DataTable tblResponse;
            try
            {
                tblResponse = new DataTable();
                StringBuilder sqlParamString = new StringBuilder();
                // A null list returns an empty table and deletes nothing. An empty list returns
                // every dispatched response, without the name column, and deletes every row whose
                // dispatch id is not 0.
                if (responseDispatchIDs != null)
                {
                    StringBuilder parameterDispatchIdString = new StringBuilder();
                    // The ids are joined by commas with no trailing comma. A list of 4 and 9
                    // becomes 4,9, which the statements below read as IN (4,9).
                    for (int i = 0; i < responseDispatchIDs.Count; i++)
                    {
                        parameterDispatchIdString.Append(responseDispatchIDs[i].ToString());
                        if (i < responseDispatchIDs.Count - 1)
                        {
                            parameterDispatchIdString.Append(",");
                        }
                    }
                    SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                    string selectSql;

                    if (responseDispatchIDs.Count > 0)
                    {
                        selectSql = "SELECT RESPONSENAME, ResponseFormID, ResponseDispatchID FROM RESPONSE WHERE ResponseDispatchID IN (" + parameterDispatchIdString + ")";
                    }
                    else
                    {
                        selectSql = "SELECT ResponseFormID, ResponseDispatchID FROM RESPONSE WHERE ResponseDispatchID!=0";
                    }
                    // The rows are read before the delete, so the returned table describes the
                    // responses that the following statement removes.
                    using (SQLiteCommand cmd = new SQLiteCommand(selectSql, conn))
                    {
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            tblResponse.Load(reader);
                        }
                    }

                    string RemoveSql;
                    if (responseDispatchIDs.Count > 0)
                    {
                        RemoveSql = "DELETE FROM Response WHERE ResponseDispatchID IN (" + parameterDispatchIdString + ")";
                    }
                    else
                    {
                        RemoveSql = "DELETE FROM Response WHERE RESPONSEDISPATCHID!=0";
                    }
                    TblResponseData.DeleteResponseNotFound(sqlParamString.ToString());
                    using (SQLiteCommand cmd = new SQLiteCommand(RemoveSql, conn))
                    {
                        // ExecuteScalar runs the DELETE and its result is discarded; the caller
                        // gets the table read above, not a count.
                        cmd.ExecuteScalar();
                    }

                }
            }
            catch
            {
                throw;
            }

            return tblResponse;
        }
        /// <summary>
        /// Function to get all the Dispatch
        /// </summary>
        /// <returns></returns>
        public static DataTable FetchAllDispatches()
        {
            DataTable tblResponse = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Rows tied to a dispatch are returned while they are pending or sending; any
                // other status is left out.
                string sql = "SELECT * FROM Response WHERE ResponseDispatchID!=0 AND (ResponseStatus=" + (int)RESPONSE_STATUS.PENDING + " OR ResponseStatus=" + (int)RESPONSE_STATUS.SENDING + ")";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblResponse.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                throw;
            }
            return tblResponse;
        }

        /// <summary>
        /// Check whether the response has any dispatched associated with the FormID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool FormHasDispatchCount(long id)
        {
            object count;
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Any row with a dispatch id other than 0 (the id of a local response) counts. A
                // result of 1 or more returns true.
                string sql = "SELECT count(*) FROM Response WHERE ResponseFormID=@FormID and ResponseDispatchID!=0";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@FormID", id);
                    count = cmd.ExecuteScalar();
                }
            }
            catch
            {
                throw;
            }
            int result = Convert.ToInt32(count.ToString());
            if (result < 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets All Workflow IDs from local database.
        /// </summary>
        /// <returns></returns>
        public static DataTable FetchAllWorkFlowIDs()
        {
            DataTable tblWorkflow = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // This query reads the Workflow table rather than Response and returns one FlowID
                // column, with a row for every workflow stored locally.
                string sql = "SELECT FlowID FROM Workflow";
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblWorkflow.Load(reader);
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                throw;
            }
            return tblWorkflow;
        }

        /// <summary>
        /// Gets available incoming hand-offs from local databse.
        /// </summary>
        /// <returns></returns>
        public static DataTable GetAvailableHandoffs()
        {
            DataTable tblHandoffs = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();

                // Pending rows with a non-zero workflow id are returned with four columns: the
                // response id, its workflow id, its hand-off id and its master GUID.
                string sql = "SELECT ResponseID,ResponseWorkFlowID,ResponseHandoffID,ResponseMasterGUID FROM Response WHERE ResponseStatus="+(int)RESPONSE_STATUS.PENDING+" AND ResponseWorkFlowID!=0 ";

                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Prepare();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblHandoffs.Load(reader);
                    }
                }            
            }
            catch
            {
                throw;
            }
            return tblHandoffs;
        }

        /// <summary>
        /// Gets all workflow handoffs
        /// </summary>
        /// <returns></returns>
        public static DataTable GetAllAssignedHandOffs()
        {
            DataTable tblHandoffs = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Unlike GetAvailableHandoffs, a pending workflow row is kept only when its
                // hand-off id is above 0 or its rejected flag is 1, and the flag itself is
                // returned as a column.
                string sql = "SELECT ResponseWorkFlowID, ResponseHandoffID, ResponseHandOffRejected, ResponseID, ResponseMasterGUID FROM Response WHERE ResponseWorkFlowID != 0 AND ResponseStatus="+(int)RESPONSE_STATUS.PENDING+" AND (ResponseHandoffID > 0 OR ResponseHandOffRejected=1)";
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    cmd.CommandText = sql;
                    cmd.Prepare();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        tblHandoffs.Load(reader);
                    }
                }
            }
            catch
            {
                throw;
            }
            return tblHandoffs;
        }
    }
}
