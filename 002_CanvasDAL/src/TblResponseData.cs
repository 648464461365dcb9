#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;

#endregion

namespace CanvasDAL
{
    public class TblResponseData : SqLiteBaseRepository
    {
       
        /// <summary>
        /// Process-wide cache of RespDataIDs already saved in this run, so later saves of the same
        /// ID take the UPDATE path. It only grows, nothing shown clears it, and HashSet is not
        /// thread-safe, so concurrent saves need outside locking.
        /// </summary>
        public static readonly HashSet<string> ResponseIDList = new HashSet<string>();

       
        #region public methods
        /// <summary>
        /// Get the Response data information from the database. This method
        /// will get the information from the Response table for GUID passed as the input
        /// ResponseGUID
        /// </summary>
        /// <param name="RespDataResponseGUID">RespDataGUID parameter to pass the basic GUID information of a form</param>
        /// <returns>Returns a data table object with result as
        /// required Section information from the database.</returns>
        public static DataTable Fetch(string RespDataResponseGUID)
        {
            var result = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string query = "SELECT response.* FROM ResponseData as response";
                if (!string.IsNullOrEmpty(RespDataResponseGUID))
                {
                    // The join is added only when a GUID is given. With a null or empty GUID every
                    // ResponseData row is returned unordered, and the bound parameter is simply
                    // unused.
                    query = query  
                            + " join Entry e on response.RespDataEntryID = e.EntryID WHERE response.RespDataResponseGUID = @RespDataResponseGUID"
                            + " order by e.EntryIndex"; 
                }
                // The connection comes from CanvasDCDatabase and is not disposed here, so its
                // lifetime belongs to that class; only the command and reader are released.
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@RespDataResponseGUID", RespDataResponseGUID);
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
        /// This method is used to save the responses that are collected in
        /// the response data from the forms into the sqlite database.
        /// </summary>
        /// <param name="RespDataID">GUID value of the Data</param>
        /// <param name="RespDataResponseGUID">GUID value of the response</param>
        /// <param name="RespDataEntryID">GUID value of the Entry</param>
        /// <param name="RespDataParentDataID">Data Parent ID</param>
        /// <param name="RespDataFilename">System reference file name</param>
        /// <param name="RespDataMultiKey">Multikey parent ID in case of multikeys</param>
        /// <param name="RespDataContentGUID">GUID of the content</param>
        /// <param name="RespDataValue">Lets all have the values stored as a text</param>
        /// <param name="RespDataBlob">Image data need to be stored as a byte value</param>
        /// <param name="RespDataIndex">order index for the data</param>
        /// <param name="RespDataSysValueID">The SysValueID this data corresponds to</param>
        /// <param name="RespDataSysParentID">The Content SysValueID for this Sheet or Section that contains this data</param>
        /// <param name="RespDataDisplayed">Column displayed on the sheet, set at save time</param>
        /// <param name="RespDataContentGUIDTemp">Column for the GUID of the content field that</param>
        public static int Save(string RespDataID, string RespDataResponseGUID, long RespDataEntryID, string RespDataParentDataID, string RespDataFilename,
                                string RespDataMultiKey, string RespDataContentGUID, string RespDataValue, string RespDataBlob, int RespDataIndex,
                                long RespDataSysValueID, long RespDataSysParentID, int RespDataDisplayed, string RespDataContentGUIDTemp)
        {
            // Routes through ExecuteSave so that the in-memory ID cache decides between insert and
            // update.
            return ExecuteSave(CanvasDCDatabase.GetConnection(), RespDataID, RespDataResponseGUID, RespDataEntryID, RespDataParentDataID, RespDataFilename,
                                RespDataMultiKey, RespDataContentGUID, RespDataValue, RespDataBlob, RespDataIndex, RespDataSysValueID,
                                RespDataSysParentID, RespDataDisplayed, RespDataContentGUIDTemp);
        }

     

        /// <summary>
        /// Update the response data with new response GUID value
        /// </summary>
        /// <param name="RespDataID">Response data ID</param>
        /// <param name="RespDataResponseGUID">Response GUID to be updated</param>
        /// <returns>>-1 or 0 in case of failure, +ve number in case of success</returns>
        public static int Update(string RespDataID, string RespDataResponseGUID)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "UPDATE ResponseData SET RespDataResponseGUID = @RespDataResponseGUID WHERE RespDataID = @RespDataID";
                // Prepare runs before the parameters are added; values are bound at execution, so
                // this order still works.
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@RespDataResponseGUID", RespDataResponseGUID);
                cmd.Parameters.AddWithValue("@RespDataID", RespDataID);
                try
                {
                    // Returns the number of rows changed; 0 means no row had that RespDataID.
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
        /// Method to delete the response data with the user provided resposeGUID 
        /// </summary>
        /// <param name="RespDataResponseGUID">GUID for the response that need to be deleted</param>
        public static int Delete(string RespDataResponseGUID)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                // Removes every data row of the response, including child rows, in one statement.
                cmd.CommandText = "DELETE FROM ResponseData WHERE RespDataResponseGUID = @RespDataResponseGUID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@RespDataResponseGUID", RespDataResponseGUID);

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
        /// Method to delete the response data with the user provided resposeGUID if response not on server
        /// </summary>
        /// <param name="RespDataResponseGUID">GUID for the response that need to be deleted</param>
        public static int DeleteResponseNotFound(string RespDataResponseGUID)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                // IN with a single bound parameter matches exactly one GUID value. A
                // comma-separated string is compared as one literal text, not split into a list.
                cmd.CommandText = "DELETE FROM ResponseData WHERE RespDataResponseGUID IN( @RespDataResponseGUID)";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@RespDataResponseGUID", RespDataResponseGUID);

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

        #region Private Methods

        /// <summary>
        /// Insert the response into the database and while doing so check if the ID of the response exists in the
        /// response ID list or not. If the response ID is not present in the response table, insert the response ID
        /// and then execute the update query.
        /// Perform insert and update on the data.
        /// </summary>
        /// <param name="conn">database connection</param>
        /// <param name="RespDataID">Response data ID</param>
        /// <param name="RespDataResponseGUID">Response GUID</param>
        /// <param name="RespDataEntryID">Entry ID</param>
        /// <param name="RespDataParentDataID">Response parent data to be saved</param>
        /// <param name="RespDataFilename">Response file name to be saved</param>
        /// <param name="RespDataMultiKey">Response multikey to be saved</param>
        /// <param name="RespDataContentGUID">Response content GUID to be saved</param>
        /// <param name="RespDataValue">RespDataValue to be saved</param>
        /// <param name="RespDataBlob">RespDataBlob to be saved</param>
        /// <param name="RespDataIndex">RespDataIndex to be saved</param>
        /// <param name="RespDataSysValueID">RespDataSysValueID to be saved</param>
        /// <param name="RespDataSysParentID">RespDataSysParentID to be saved</param>
        /// <param name="RespDataDisplayed">RespDataDisplayed to be saved</param>
        /// <param name="RespDataContentGUIDTemp">RespDataContentGUIDTemp to be displayable</param>
        /// <returns>>-1 or 0 in case of failure, +ve number in case of success</returns>
        private static int ExecuteSave(SQLiteConnection conn, string RespDataID, string RespDataResponseGUID, long RespDataEntryID, string RespDataParentDataID, string RespDataFilename,
                                string RespDataMultiKey, string RespDataContentGUID, string RespDataValue, string RespDataBlob, int RespDataIndex,
                                long RespDataSysValueID, long RespDataSysParentID, int RespDataDisplayed, string RespDataContentGUIDTemp)
        {
            var ret = 0;

            // INSERT OR REPLACE lets the first save in a new run overwrite a row left from an
            // earlier run, since the cache starts empty at each process start.
            string insertQuery = "INSERT OR REPLACE INTO RESPONSEDATA(RespDataID, RespDataResponseGUID,RespDataEntryID, RespDataParentDataID, RespDataFilename, RespDataMultiKey, RespDataContentGUID, RespDataValue, RespDataBlob, RespDataIndex, RespDataSysValueID, RespDataSysParentID, RespDataDisplayed, RespDataContentGUIDTemp) VALUES (@RespDataID, @RespDataResponseGUID, @RespDataEntryID, @RespDataParentDataID, @RespDataFilename, @RespDataMultiKey, @RespDataContentGUID, @RespDataValue, @RespDataBlob, @RespDataIndex, @RespDataSysValueID, @RespDataSysParentID, @RespDataDisplayed, @RespDataContentGUIDTemp)";

            // The check also records the ID, so the first call for an ID in this process inserts
            // and every later call updates.
            if (!IsCheckResponseIDExist(RespDataID))
            {
                ret = InsertOrUpdate(conn, RespDataID, RespDataResponseGUID, RespDataEntryID, RespDataParentDataID, RespDataFilename,
                                RespDataMultiKey, RespDataContentGUID, RespDataValue, RespDataBlob, RespDataIndex, RespDataSysValueID,
                                RespDataSysParentID, RespDataDisplayed, RespDataContentGUIDTemp, insertQuery);
            }

            else
            {
                string updateQuery = "UPDATE RESPONSEDATA SET RespDataResponseGUID =@RespDataResponseGUID, RespDataEntryID=@RespDataEntryID, RespDataParentDataID=@RespDataParentDataID, RespDataFilename = @RespDataFilename, RespDataMultiKey = @RespDataMultiKey, RespDataContentGUID = @RespDataContentGUID, RespDataValue = @RespDataValue, RespDataBlob = @RespDataBlob,RespDataIndex =  @RespDataIndex, RespDataSysValueID = @RespDataSysValueID, RespDataSysParentID = @RespDataSysParentID,RespDataDisplayed =  @RespDataDisplayed, RespDataContentGUIDTemp = @RespDataContentGUIDTemp WHERE RespDataID = @RespDataID";
                ret = InsertOrUpdate(conn, RespDataID, RespDataResponseGUID, RespDataEntryID, RespDataParentDataID, RespDataFilename,
                                RespDataMultiKey, RespDataContentGUID, RespDataValue, RespDataBlob, RespDataIndex, RespDataSysValueID,
                                RespDataSysParentID, RespDataDisplayed, RespDataContentGUIDTemp, updateQuery);
                // An update that matched no row (the row was deleted, or its first insert failed)
                // inserts the row instead.
                if (ret == 0) ret = InsertOrUpdate(conn, RespDataID, RespDataResponseGUID, RespDataEntryID, RespDataParentDataID, RespDataFilename,
                                RespDataMultiKey, RespDataContentGUID, RespDataValue, RespDataBlob, RespDataIndex, RespDataSysValueID,
                                RespDataSysParentID, RespDataDisplayed, RespDataContentGUIDTemp, insertQuery);

            }

            return ret;
        }

        /// <summary>
        /// Check if the response ID exist or not in the response ID list.
        /// In case the response ID does not exist, add the response ID
        /// into the response list and return false else just return true.
        /// </summary>
        /// <param name="RespDataID">Response data ID to be checked</param>
        /// <returns>true or false</returns>
        private static bool IsCheckResponseIDExist(string RespDataID)
        {
            // Returns false and adds the ID when it is unseen, so a second call with the same ID
            // returns true. A null ID is accepted by HashSet and is cached like any other value.
            if (!ResponseIDList.Contains(RespDataID))
            {
                ResponseIDList.Add(RespDataID);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Do update query for response
        /// </summary>
        /// <param name="conn">database connection</param>
        /// <param name="RespDataID">Response data ID</param>
        /// <param name="RespDataResponseGUID">Response GUID</param>
        /// <param name="RespDataEntryID">Entry ID</param>
        /// <param name="RespDataParentDataID">Response parent data to be saved</param>
        /// <param name="RespDataFilename">Response file name to be saved</param>
        /// <param name="RespDataMultiKey">Response multikey to be saved</param>
        /// <param name="RespDataContentGUID">Response content GUID to be saved</param>
        /// <param name="RespDataValue">RespDataValue to be saved</param>
        /// <param name="RespDataBlob">RespDataBlob to be saved</param>
        /// <param name="RespDataIndex">RespDataIndex to be saved</param>
        /// <param name="RespDataSysValueID">RespDataSysValueID to be saved</param>
        /// <param name="RespDataSysParentID">RespDataSysParentID to be saved</param>
        /// <param name="RespDataDisplayed">RespDataDisplayed to be saved</param>
        /// <param name="RespDataContentGUIDTemp">RespDataContentGUIDTemp to be displayable</param>
        /// <param name="query">Insert or Update Query</param>
        /// <returns>>-1 or 0 in case of failure, +ve number in case of success</returns>
        private static int InsertOrUpdate(SQLiteConnection conn, string RespDataID, string RespDataResponseGUID, long RespDataEntryID, string RespDataParentDataID, string RespDataFilename,
                                string RespDataMultiKey, string RespDataContentGUID, string RespDataValue, string RespDataBlob, int RespDataIndex,
                                long RespDataSysValueID, long RespDataSysParentID, int RespDataDisplayed, string RespDataContentGUIDTemp, string query)
        {
            // Shared by the insert and update statements; both name the same fourteen parameters,
            // so both queries must keep these exact parameter names.
            int ret;
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = query;
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@RespDataID", RespDataID);
                cmd.Parameters.AddWithValue("@RespDataResponseGUID", RespDataResponseGUID);
                cmd.Parameters.AddWithValue("@RespDataEntryID", RespDataEntryID);
                cmd.Parameters.AddWithValue("@RespDataParentDataID", RespDataParentDataID);
                cmd.Parameters.AddWithValue("@RespDataFilename", RespDataFilename);
                cmd.Parameters.AddWithValue("@RespDataMultiKey", RespDataMultiKey);
                cmd.Parameters.AddWithValue("@RespDataContentGUID", RespDataContentGUID);
                cmd.Parameters.AddWithValue("@RespDataValue", RespDataValue);
                cmd.Parameters.AddWithValue("@RespDataBlob", RespDataBlob);
                cmd.Parameters.AddWithValue("@RespDataIndex", RespDataIndex);
                cmd.Parameters.AddWithValue("@RespDataSysValueID", RespDataSysValueID);
                cmd.Parameters.AddWithValue("@RespDataSysParentID", RespDataSysParentID);
                cmd.Parameters.AddWithValue("@RespDataDisplayed", RespDataDisplayed);
                cmd.Parameters.AddWithValue("@RespDataContentGUIDTemp", RespDataContentGUIDTemp);

                try
                {
                    ret = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }
            return ret;
        }
        #endregion

        #region Delete a response By RespDataID and its child RESPONSEDATA



        /// <summary>
        /// Method to delete the response data with the user provided response data ID and its child data
        /// </summary>
        /// <param name="RespDataID">ID of the response data that need to be deleted</param>
        public static int DeleteByID(string RespDataID)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                // Deletes the row and its direct children only. Grandchildren whose parent is a
                // child row are left in place.
                cmd.CommandText = "DELETE FROM ResponseData WHERE RespDataID = @RespDataID or RespDataParentDataID = @RespDataID";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@RespDataID", RespDataID);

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
