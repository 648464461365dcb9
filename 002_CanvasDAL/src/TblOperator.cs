/*
 * Handles rows of the Operator table, each of which ties an operator to a form and entries through
 * several IDs. Fetch selects by OpOperationEntryID, Update keys on OpID and Delete keys on
 * OpEntryID, so the three methods address rows through three different columns. Each method runs
 * one parameterised command on the connection from CanvasDCDatabase.GetConnection and lets SQLite
 * errors reach the caller.
 */
using System;
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using Canvas.Common;


namespace CanvasDAL
{
    public class TblOperator : SqLiteBaseRepository
    {
        #region Queries
        /// <summary>
        /// Fetch 
        /// </summary>
        /// <param name="OpOperationEntryID">OpOperationEntryID</param>
        public static DataTable Fetch(long OpOperationEntryID)
        {
            DataTable dbDataTableObj = new DataTable(); // create an object of type DataTable/
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                
                // Unlike the other Fetch methods there is no null case, so every call filters; an
                // unmatched id yields a table with zero rows.
                string commandText = "SELECT * FROM Operator WHERE OpOperationEntryID = @OpOperationEntryID";
                
                using (SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
                {
                    cmd.Parameters.AddWithValue("@OpOperationEntryID", OpOperationEntryID);
                    using (SQLiteDataReader reader = cmd.ExecuteReader()) // get all rows
                    {
                        dbDataTableObj.Load(reader);
                    }
                }
            }
            catch (SQLiteException )
            {
				throw;
            }

            return dbDataTableObj;
        }

        #endregion

        #region Insert
        /// <summary>
        /// Inserts one operator with all eight columns, including OpID, supplied by the caller, so
        /// the caller must provide an OpID that does not clash with an existing row. Returns 1 on
        /// success.
        /// </summary>
        public static int Save(long OpID, long OpFormID, long OpEntryID, int OpIndex, int OpTypeID, string OpOperationValue, int OpOperationTypeID, long OpOperationEntryID)
        {
            int resultID = -1;
			
            using (var command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                command.CommandText = "INSERT INTO Operator(OpID,OpFormID,OpEntryID, OpIndex, OpTypeID, OpOperationValue,OpOperationTypeID, OpOperationEntryID)" +
                " VALUES (@OpID,@OpFormID,@OpEntryID, @OpIndex, @OpTypeID, @OpOperationValue, @OpOperationTypeID, @OpOperationEntryID)";

                command.Prepare();
                command.Parameters.AddWithValue("@OpID", OpID);
                command.Parameters.AddWithValue("@OpFormID", OpFormID);
                command.Parameters.AddWithValue("@OpEntryID", OpEntryID);
                command.Parameters.AddWithValue("@OpIndex", OpIndex);
                command.Parameters.AddWithValue("@OpTypeID", OpTypeID);
                command.Parameters.AddWithValue("@OpOperationValue", OpOperationValue);
                command.Parameters.AddWithValue("@OpOperationTypeID", OpOperationTypeID);
                command.Parameters.AddWithValue("@OpOperationEntryID", OpOperationEntryID);
				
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
        /// Sets OpFormID for the operator with that OpID. OpFormID is taken as int here while Save
        /// takes a long, so form IDs above int.MaxValue cannot be passed to this method.
        /// </summary>
        public static int Update(Int64 OpID, int OpFormID)
        {
            int resultID = -1;

            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
			
            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "UPDATE Operator SET OpFormID = @OpFormID WHERE OpID = @OpID";

                command.Prepare();
                command.Parameters.AddWithValue("@OpFormID", OpFormID);
				command.Parameters.AddWithValue("@OpID", OpID);
				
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
        /// <summary>
        /// Removes every operator of the entry in one statement and returns how many rows went: an
        /// entry with three operators returns 3, and an unknown entry returns 0.
        /// </summary>
        public static int Delete(Int64 OpEntryID)
        {
            int resultID = -1;
			
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();

            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "DELETE FROM Operator WHERE OpEntryID = @OpEntryID";
				
                command.Prepare();
                command.Parameters.AddWithValue("@OpEntryID", OpEntryID);
				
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
    }
}
