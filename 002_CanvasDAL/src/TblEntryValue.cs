/*
 * Reads and writes rows of the EntryValue table in SQLite, keyed by ValueEntryID. Each static
 * method takes a connection from CanvasDCDatabase.GetConnection, builds one command inside a using
 * block, and then either loads the result into a DataTable or returns the row count from
 * ExecuteNonQuery. The connection itself is not disposed here, so its lifetime stays with
 * CanvasDCDatabase. SQLite errors reach the caller in every method, and nothing is retried.
 */
using System;
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using Canvas.Common;

namespace CanvasDAL
{
	public class TblEntryValue : SqLiteBaseRepository
	{
        #region Queries
        /// <summary>
        /// Fetch 
        /// </summary>
        /// <param name="ValueEntryID">ValueEntryID</param>
        public static DataTable FetchEntryValues(long? ValueEntryID)
        {
            DataTable dbDataTableObj = new DataTable(); // create an object of type DataTable/
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                
                string commandText = "SELECT * FROM EntryValue WHERE ValueEntryId = @EntryValueId";
                // A null ValueEntryID switches to the unfiltered query, so FetchEntryValues(null)
                // loads every EntryValue row; the parameter is bound only when the text contains
                // it.
                if (!ValueEntryID.HasValue)
                {
                    commandText = "SELECT * FROM EntryValue";
                }
                
                using (SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
                {
                    if (ValueEntryID.HasValue)
                    {
                        cmd.Parameters.AddWithValue("@EntryValueId", ValueEntryID.Value);
                    }
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // Load takes both the column schema and every row from the reader, so with
                        // no matching rows the table still has its columns but zero rows.
                        dbDataTableObj.Load(reader);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                throw ex;
            }
           
            return dbDataTableObj;
        }

        #endregion

        #region Insert
        /// <summary>
        /// Inserts one value for an entry with no duplicate check here, so whether a second call
        /// with the same ValueEntryID and ValueIndex fails or adds a row depends on the table's
        /// constraints. A successful insert returns 1.
        /// </summary>
        public static int SaveEntryValue(long ValueEntryID, long ValueFormID, int ValueIndex, string ValueValue)
        {
            int resultID = -1;
			
            using (var command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                command.CommandText = "INSERT INTO EntryValue(ValueEntryID,ValueFormID,ValueIndex,ValueValue)" +
                " VALUES (@ValueEntryID,@ValueFormID,@ValueIndex,@ValueValue)";
                
                command.Prepare();
                command.Parameters.AddWithValue("@ValueEntryID", ValueEntryID);
                command.Parameters.AddWithValue("@ValueFormID", ValueFormID);
                command.Parameters.AddWithValue("@ValueIndex", ValueIndex);
                command.Parameters.AddWithValue("@ValueValue", ValueValue);
				
                try
                {
                    resultID = command.ExecuteNonQuery(); // if 1 means one successfully  inserted 
                }
                catch (SQLiteException)
                {
					throw;
                }
            }

            return resultID;
        }
        #endregion


        #region Update
        /// <summary>
        /// Moves every EntryValue row of the entry to the new ValueFormID, not just one: an entry
        /// with values at indices 0, 1 and 2 reports 3. An unknown ValueEntryID returns 0 rather
        /// than throwing.
        /// </summary>
        public static int UpdateEntryValue(Int64 ValueEntryID, Int64 ValueFormID)
        {
            int resultID = -1;
          
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
           
            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "UPDATE EntryValue SET ValueFormID = @ValueFormID WHERE ValueEntryID = @ValueEntryID" ;
               
                command.Prepare();
                command.Parameters.AddWithValue("@ValueFormID", ValueFormID);
                command.Parameters.AddWithValue("@ValueEntryID", ValueEntryID);
				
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
        /// Removes all values of the entry in one statement and returns how many went, which is 0
        /// when the entry had none.
        /// </summary>
        public static int DeleteEntryValue(long ValueEntryID)
        {
            int resultID = -1;

            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            
            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "DELETE FROM EntryValue WHERE ValueEntryID = @ValueEntryID";
               
                command.Prepare();
                command.Parameters.AddWithValue("@ValueEntryID", ValueEntryID);
				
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
