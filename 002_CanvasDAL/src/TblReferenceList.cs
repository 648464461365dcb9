/*
 * Keeps reference lists, each stored as a header row in ReferenceList with up to 25 column names,
 * and reads them back together with their column data. Fetch joins ReferenceListColumnData when
 * given an id, and Save writes the header with INSERT OR REPLACE. Update and Delete change or
 * remove the header by RefListID. Fetch drops SQLite errors and returns what it loaded, while the
 * other methods let errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using Canvas.Common;

namespace CanvasDAL
{
    public class TblReferenceList : SqLiteBaseRepository
    {
        #region Queries
        /// <summary>
        /// Fetch 
        /// </summary>
        /// <param name="ReferenceListId">ReferenceListId</param>
        public static DataTable Fetch(long? ReferenceListId)
        {
            DataTable dbDataTableObj = new DataTable(); // create an object of type DataTable/
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                
				// With an id, the result holds one row per column-data row of that list, ordered
				// by RefDataColumnIndex, and each row also carries the header columns. A list with
				// no column data returns no rows at all. Without an id only header rows come back,
				// so the two cases give tables of different shape.
				string commandText = "select * from ReferenceList rl inner join ReferenceListColumnData rlcd on rl.RefListID = rlcd.RefDataListID where rl.RefListID=@RefListID order by rlcd.RefDataColumnIndex;";
				if (!ReferenceListId.HasValue)
				{
					commandText = "SELECT * FROM ReferenceList";
				}
				using (SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
				{
					if (ReferenceListId.HasValue)
					{
						cmd.Parameters.AddWithValue("@RefListID", ReferenceListId.Value);
					}
					using (SQLiteDataReader reader = cmd.ExecuteReader()) // get all rows
					{
						dbDataTableObj.Load(reader);
					}
				}

            }
            catch (SQLiteException )// for sqlite specific errors
            {
            }

            return dbDataTableObj;
        }
        #endregion

        #region Insert
        public static int Save(long RefListID, string RefListVersion, int RefListColumns, string RefListName, List<string> RefListColNames)
        {
            int resultID = -1;
			
			using (var command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
			{
				//create sql query after validating parms entered
				
				int paramcount = (RefListColNames.Count > 25) ? 25 : RefListColNames.Count;
				// Names past the 25th are dropped without error because paramcount is capped at
				// 25. RefListColumns is stored as given and need not equal the number of names.
				List<String> columnNames = new List<string>();
				List<String> placeholderNames = new List<string>();
				

				command.Parameters.AddWithValue("@RefListID", RefListID);
				command.Parameters.AddWithValue("@RefListVersion", RefListVersion);
				command.Parameters.AddWithValue("@RefListColumns", RefListColumns);
				command.Parameters.AddWithValue("@RefListName", RefListName);

				
				// Columns and placeholders are numbered from 1 while the list is read from 0: with
				// names ["A", " B "], the loop binds @RefListColName1 = "A" and @RefListColName2 =
				// "B" after trimming. A null entry makes Trim throw.
				for (int i = 1; i <= paramcount; i++)
				{
					columnNames.Add(",RefListColName" + i);
					placeholderNames.Add(",@RefListColName" + i);
					
					command.Parameters.AddWithValue("@RefListColName" + i, RefListColNames[i-1].Trim());
				}

				// The SQL is built only after the loop, because the column list depends on how
				// many names there are (none for an empty list). Only generated names go into the
				// text; the values stay as parameters.
				command.CommandText = string.Format("INSERT OR REPLACE INTO ReferenceList(RefListID,RefListVersion,RefListColumns,RefListName{0}) VALUES (@RefListID,@RefListVersion,@RefListColumns,@RefListName{1})",
							string.Concat(columnNames), string.Concat(placeholderNames));

				command.Prepare();
                
                try
                {
                    // When the new row clashes on a unique or primary key, INSERT OR REPLACE
                    // removes the old row before inserting. Name columns not listed in this call
                    // then take their defaults instead of keeping old values: saving three names
                    // over a list that had five leaves columns 4 and 5 at their defaults.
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
        /// Sets the version of the list with the given id.
        /// </summary>
        public static int Update(Int64 RefListID, int RefListVersion)
        {
            // Only the version changes. RefListVersion is an int here although Save takes it as a
            // string. Returns 0 when no list has that id.
            int resultID = -1;

            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
			
            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "UPDATE ReferenceList SET RefListVersion = @RefListVersion WHERE RefListID = @RefListID";

                command.Prepare();
                command.Parameters.AddWithValue("@RefListID", RefListID);
				command.Parameters.AddWithValue("@RefListVersion", RefListVersion);
				
                try
                {
                    resultID = command.ExecuteNonQuery(); // 0 if no updations, else 1 if successful.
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
        /// This statement removes only the header row; rows in ReferenceListColumnData are not
        /// touched.
        /// </summary>
        public static int Delete(Int64 RefListID)
        {
            int resultID = -1;
			
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            
            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "DELETE FROM ReferenceList WHERE RefListID = @RefListID";

                command.Prepare();
                command.Parameters.AddWithValue("@RefListID", RefListID);
				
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
