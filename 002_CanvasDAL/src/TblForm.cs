/*
 * Gives static access to the Form table and to per-form summaries built by joining Form with
 * AppFolder and Response. Fetch, Save, the two Update overloads and Delete each run one command on
 * the connection from CanvasDCDatabase.GetConnection. Save and the full Update share BuildParams,
 * so both bind the same fourteen values. The app-list queries group responses per form and count
 * them by state into five named columns. Most methods let errors reach the caller, but
 * GetFormNameByFormID and GetLocalAppList swallow any exception and return an empty result.
 */
using System;
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using Canvas.Common;


namespace CanvasDAL
{
    public class TblForm : SqLiteBaseRepository
    {
        #region Queries

        /// <summary>
        /// Fetch a record from Form table using formid
        /// </summary>
        /// <param name="FormId">FormId to filter the data</param>
        /// <returns>Formid,FormName</returns>
        public static DataTable Fetch(long? FormId)
        {
            DataTable dbDataTableObj = new DataTable(); // create an object of type DataTable/
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
					
				// The join to AppFolder adds no columns to f.*, yet it yields one row per matching
				// AppFolder row. A form filed in two folders therefore comes back twice, while a
				// form in no folder still comes back once.
				string commandText = "SELECT f.* FROM Form f left outer join AppFolder af on f.FormID=af.FormID WHERE f.FormID =@FormId";
				// A null FormId drops the WHERE clause and loads every form.
				if (!FormId.HasValue)
				{
					commandText = "SELECT f.* FROM Form f left outer join AppFolder af on f.FormID=af.FormID";
				}
				using (SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
				{
					if (FormId.HasValue)
					{
						cmd.Parameters.AddWithValue("@FormId", FormId.Value);
					}
					using (SQLiteDataReader reader = cmd.ExecuteReader()) // get all rows
					{
						dbDataTableObj.Load(reader);
					}
				}

            }
            catch (SQLiteException)// for sqlite specific errors
            {
                throw;
            }

            return dbDataTableObj;
        }

        #endregion

        #region Insert
        /// <summary>
        /// Save - function will save the Form objec to Database 
        /// </summary>
        /// <returns>resultId - failure = -1 success = 0/greater then 0 for number of rows inserted </returns>
        public static int Save(Int64 FormID, int FormVersion, string FormName, int FormAllowEmail, string FormUsername, Int64 ImageID, string Status, int FormShowMenu, int FormEditable, Int64 FormParentID, Int64 FormWorkFlowID, int RemRecall, int FormImageSizeMax, int FormImageQuality)
        {
            int resultID = -1;
			
            using (var command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                command.CommandText = "INSERT INTO Form(FormID, FormVersion,FormName,FormAllowEmail,FormUsername,ImageID, Status, FormShowMenu, FormEditable, FormParentID, FormWorkFlowID, FormRemRecall, FormImageSizeMax, FormImageQuality)" +
                                " VALUES (@FormID, @FormVersion,@FormName,@FormAllowEmail,@FormUsername,@ImageID,@Status, @FormShowMenu, @FormEditable, @FormParentID, @FormWorkFlowID, @RemRecall, @FormImageSizeMax, @FormImageQuality)";
				
                command.Prepare();

                // BuildParams binds all fourteen named parameters. The SQL text and the bindings
                // are matched by name, so the arguments here only need to follow BuildParams' own
                // signature.
                BuildParams(command, FormID, FormVersion, FormName, FormAllowEmail, FormUsername, ImageID, Status, FormShowMenu, FormEditable, FormParentID, FormWorkFlowID,  RemRecall,  FormImageSizeMax, FormImageQuality);
				
                try
                {
                    resultID = command.ExecuteNonQuery(); // if 1 means one successfully  inserted 
                }
                catch (SQLiteException )
                {
					throw;
                }
            }

            return resultID;
        }


        #endregion

        #region Update
        /// <summary>
        /// Overwrites every column of the form except FormID, so callers must pass the current
        /// values for any fields they do not mean to change. Returns 0 when no form has that
        /// FormID.
        /// </summary>
        public static int Update(Int64 FormID, int FormVersion, string FormName, int FormAllowEmail, string FormUsername, Int64 ImageID, string Status, int FormShowMenu, int FormEditable, Int64 FormParentID, Int64 FormWorkFlowID, int RemRecall, int FormImageSizeMax, int FormImageQuality)
        {
            int resultID = -1;
			
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
           
            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "UPDATE Form SET FormName = @FormName, FormVersion=@FormVersion, FormAllowEmail=@FormAllowEmail, FormUsername=@FormUsername,ImageID = @ImageID, Status=@Status, FormShowMenu=@FormShowMenu, FormEditable=@FormEditable,FormParentID=@FormParentID,FormWorkFlowID=@FormWorkFlowID, FormRemRecall=@RemRecall, FormImageSizeMax=@FormImageSizeMax, FormImageQuality=@FormImageQuality WHERE FormID = @FormID";
				
                command.Prepare();
                BuildParams(command, FormID,FormVersion, FormName, FormAllowEmail, FormUsername,  ImageID, Status,FormShowMenu, FormEditable, FormParentID, FormWorkFlowID, 
                    RemRecall, FormImageSizeMax, FormImageQuality);
				
                try
                {
                    resultID = command.ExecuteNonQuery(); // if 1 means one successfully  updated
                }
                catch (SQLiteException )
                {
					throw;
                }
            }

            return resultID;
        }

		/// <summary>
		/// Parameters are bound by name, so the AddWithValue order need not follow the column
		/// order: RemRecall is added last, though it comes earlier in both statements, and it fills
		/// the FormRemRecall column. A new column needs its placeholder in both the Save and the
		/// full Update text, plus a matching AddWithValue here.
		/// </summary>
		static void BuildParams(SQLiteCommand cmd, Int64 FormID, int FormVersion, string FormName, int FormAllowEmail, string FormUsername, Int64 ImageID, string Status, int FormShowMenu, int FormEditable, Int64 FormParentID, Int64 FormWorkFlowID, int RemRecall, int FormImageSizeMax, int FormImageQuality)
		{
			cmd.Parameters.AddWithValue("@FormID", FormID);
			cmd.Parameters.AddWithValue("@FormVersion", FormVersion);
			cmd.Parameters.AddWithValue("@FormName", FormName);
			cmd.Parameters.AddWithValue("@FormAllowEmail", FormAllowEmail);
			cmd.Parameters.AddWithValue("@FormUsername", FormUsername);
			cmd.Parameters.AddWithValue("@ImageID", ImageID);
			cmd.Parameters.AddWithValue("@Status", Status);
			cmd.Parameters.AddWithValue("@FormShowMenu", FormShowMenu);
			cmd.Parameters.AddWithValue("@FormEditable", FormEditable);
			cmd.Parameters.AddWithValue("@FormParentID", FormParentID);
			cmd.Parameters.AddWithValue("@FormWorkFlowID", FormWorkFlowID);
			cmd.Parameters.AddWithValue("@FormImageSizeMax", FormImageSizeMax);
			cmd.Parameters.AddWithValue("@FormImageQuality", FormImageQuality);
			cmd.Parameters.AddWithValue("@RemRecall", RemRecall);
		}
        #endregion

        #region Update Some Columns
        /// <summary>
        /// Renames a form and leaves every other column as it was; returns 0 when no form has that
        /// id.
        /// </summary>
        public static int Update(Int64 FormId, string FormName)
        {
            int resultID = -1;
			
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            
            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "UPDATE Form SET FormName = @FormName WHERE FormId = @FormId";

                command.Prepare();
                command.Parameters.AddWithValue("@FormId", FormId);
                command.Parameters.AddWithValue("@FormName", FormName);
				
                try
                {
                    resultID = command.ExecuteNonQuery(); // if 1 means one successfully  updated
                }
                catch (SQLiteException )
                {
					throw;
                }
            }

            return resultID;
        }
        #endregion
        #region Delete
        public static int Delete(Int64 FormId)
        {
            int resultID = -1;
			
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            
            using (var command = new SQLiteCommand(conn))
            {
                // A FormId of zero or below removes every form, not just one: Delete(0) empties
                // the Form table and returns how many rows it held. Only a positive id narrows the
                // delete to that form.
                if (FormId > 0)
                {
                    command.CommandText = "DELETE FROM Form WHERE FormId = @FormId";
                }
                else
                {
                    command.CommandText = "DELETE FROM Form";
                }
                command.Prepare();
                command.Parameters.AddWithValue("@FormId", FormId);
				
                try
                {
                    resultID = command.ExecuteNonQuery(); // number of rows deleted
                }
                catch (SQLiteException )
                {
					throw;
                }
            }

            return resultID;
        }
        #endregion

        /// <summary>
        /// Returns the Form Name of a given formID from the local Database
        /// </summary>
        /// <param name="formid">Long FormID of the form to get the name</param>
        /// <returns>String Form Name of the Given formID</returns>
        public static string GetFormNameByFormID(long formid)
        {
            // Stays empty when no row matches or when any exception occurs, because the catch
            // below is empty. A NULL FormName also gives "" because DBNull converts to an empty
            // string.
            string fname = "";
            DataTable dt;


            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "SELECT FORMNAME FROM FORM WHERE FORMID=@FORMID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@FORMID", formid);
                try
                {
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        dt = new DataTable();
                        dt.Load(reader);

                        if(dt.Rows.Count>0)
                        {
                            // If several rows match, only the first row's first column is used.
                            fname = dt.Rows[0][0].ToString();
                        }
                    }
                    return fname;
                }
                catch
                {
                }
            }
            return fname;
        }
		
        /// <summary>
        /// Returns list of all App Name and FormID's that are in the local Device and are valid
        /// </summary>
        /// <returns>Data Table which has FormID and Name of the App </returns>
        public static DataTable GetLocalAppList()
        {
            // Returned empty instead of an exception when the query fails, since the catch below
            // ignores any exception.
            DataTable pTable = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {
                    string commandText = "SELECT f.*, FolderID, FolderName, ";

					// Each sum counts the responses in one state. Where the left join found no
					// response, the row carries NULLs, so every comparison is NULL and the CASE
					// falls to 0. A form with no responses therefore shows 0 in all five counts.
					commandText += "sum(CASE when resp.ResponseStatus=1 THEN 1 ELSE 0 END) CompletedCount, ";

					// A response counts as saved only when it is not completed, not dispatched,
					// not handed off and not rejected. For example, status 0 with dispatch id 0,
					// handoff id 0 and rejected 0 counts here and in no other column.
					commandText += "sum(CASE when resp.responsedispatchid=0 AND resp.responsehandoffid=0 AND resp.ResponseStatus!=1 AND resp.ResponseHandoffRejected=0 THEN 1 ELSE 0 END) SavedCount, ";

					// The states overlap. A non-completed response with both a dispatch id and a
					// handoff id above 0 counts in both DispatchCount and WorkflowCount. One
					// rejected after handoff counts in both WorkflowCount and
					// WorkFlowRejectedCount. Completed responses appear only in CompletedCount.
					commandText += "sum(CASE WHEN resp.responsedispatchid>0 AND resp.ResponseStatus!=1 THEN 1 ELSE 0 END) DispatchCount, ";

					commandText += "sum(CASE when resp.responsehandoffid>0 AND resp.ResponseStatus!=1 THEN 1 ELSE 0 END) WorkflowCount, ";

					commandText += "sum(CASE when resp.ResponseHandoffRejected>0 AND resp.ResponseStatus!=1 THEN 1 ELSE 0 END) WorkFlowRejectedCount ";

					// Grouping by f.FormID gives one row per form. FolderID and FolderName are not
					// aggregated, so SQLite takes them from one of the group's rows. Sorting by
					// LOWER(FormName) ignores case, and FormParentID then FormVersion order the
					// forms that share a name.
					commandText += "FROM Form f left outer join AppFolder af on f.FormID=af.FormID  left outer join Response resp on f.FormID=resp.ResponseFormID group by f.FormID order by LOWER(f.FormName), f.FormParentID, f.FormVersion";

					cmd.CommandText = commandText;
                    cmd.Prepare();

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        pTable.Load(reader);
                    }
                }
            }
            catch
            {
            }

            return pTable;
        }

		public static DataTable GetAppListByFolderID(long folderID)
		{
			// Stays null only if the reader is null; otherwise the loaded table is returned,
			// possibly with zero rows.
			DataTable pTable = null;
			try
			{
				SQLiteConnection conn = CanvasDCDatabase.GetConnection();
				
				using (SQLiteCommand cmd = new SQLiteCommand(conn))
				{
					string commandText = "SELECT f.*, FolderID, ";

					commandText += "sum(CASE when resp.ResponseStatus=1 THEN 1 ELSE 0 END) CompletedCount, ";

					commandText += "sum(CASE when resp.responsedispatchid=0 AND resp.responsehandoffid=0 AND resp.ResponseStatus!=1 AND resp.ResponseHandoffRejected=0 THEN 1 ELSE 0 END) SavedCount, ";

					commandText += "sum(CASE WHEN resp.responsedispatchid>0 AND resp.ResponseStatus!=1 THEN 1 ELSE 0 END) DispatchCount, ";

					commandText += "sum(CASE when resp.responsehandoffid>0 AND resp.ResponseStatus!=1 THEN 1 ELSE 0 END) WorkflowCount, ";

					commandText += "sum(CASE when resp.ResponseHandoffRejected>0 AND resp.ResponseStatus!=1 THEN 1 ELSE 0 END) WorkFlowRejectedCount ";

					// Filtering on af.FolderID in the WHERE clause discards rows where the
					// AppFolder join found nothing, so forms without a folder never appear here,
					// unlike in GetLocalAppList.
					commandText += "FROM Form f left outer join AppFolder af on f.FormID=af.FormID left outer join Response resp on f.FormID=resp.ResponseFormID where af.FolderID=@FolderID group by f.FormID order by LOWER(f.FormName), f.FormParentID, f.FormVersion";

					
					cmd.CommandText = commandText;

					cmd.Parameters.AddWithValue("@FolderID", folderID);

					cmd.Prepare();

					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						if (reader != null)
						{
							pTable = new DataTable();
							pTable.Load(reader);
						}
					}
				}

				return pTable;
			}
			catch(Exception e)
			{
				// Any exception, SQLite or not, is passed on to the caller.
				throw e;
			}
		}

		public static DataTable GetAppListByFolderName(string folderName)
		{
			DataTable pTable = null;
			try
			{
				SQLiteConnection conn = CanvasDCDatabase.GetConnection();
				
				using (SQLiteCommand cmd = new SQLiteCommand(conn))
				{
					string commandText = "SELECT f.*, FolderID, FolderName, ";

					commandText += "sum(CASE when resp.ResponseStatus=1 THEN 1 ELSE 0 END) CompletedCount, ";

					commandText += "sum(CASE when resp.responsedispatchid=0 AND resp.responsehandoffid=0 AND resp.ResponseStatus!=1 AND resp.ResponseHandoffRejected=0 THEN 1 ELSE 0 END) SavedCount, ";

					commandText += "sum(CASE WHEN resp.responsedispatchid>0 AND resp.ResponseStatus!=1 THEN 1 ELSE 0 END) DispatchCount, ";

					commandText += "sum(CASE when resp.responsehandoffid>0 AND resp.ResponseStatus!=1 THEN 1 ELSE 0 END) WorkflowCount, ";

					commandText += "sum(CASE when resp.ResponseHandoffRejected>0 AND resp.ResponseStatus!=1 THEN 1 ELSE 0 END) WorkFlowRejectedCount ";

					// Unlike the other two app lists, this one sorts by f.FormName with plain
					// comparison, so case affects the order: "beta" sorts after "Zeta". The folder
					// name must also match exactly, including case.
					commandText += "FROM Form f left outer join AppFolder af on f.FormID=af.FormID left outer join Response resp on f.FormID=resp.ResponseFormID where af.FolderName=@FolderName group by f.FormID order by f.FormName";

					
					cmd.CommandText = commandText;

					cmd.Parameters.AddWithValue("@FolderName", folderName);

					cmd.Prepare();

					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						if (reader != null)
						{
							pTable = new DataTable();
							pTable.Load(reader);
						}
					}
				}

				return pTable;
			}
			catch(Exception e)
			{
				throw e;
			}
		}
        			/// <summary>
			/// Returns formid from a given workflowid
			/// </summary>
			/// <param name="workFlowID"> the current workflowid </param>
			/// <returns> the corresponding FormID </returns>
			public static DataTable GetFormIDByWorkFlowID(long workFlowID)
			{
				DataTable pTable = new DataTable();
				try
				{
					SQLiteConnection conn = CanvasDCDatabase.GetConnection();

					using (SQLiteCommand cmd = new SQLiteCommand(conn))
					{
						// Returns a table with a single formid column and one row per form that
						// uses the workflow id. It is empty when no form uses the id, and lists
						// every form when several share it.
						cmd.CommandText = "select formid from form where formworkflowid=@WorkFlowID";
						cmd.Parameters.AddWithValue("@WorkFlowID", workFlowID);
						cmd.Prepare();

						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							pTable.Load(reader);
						}
					}
				}
				catch
				{
					throw;
				}

				return pTable;
			}
    }
}
