/*
 * Reads and writes rows of the AppFolder table, where each row links a FormID to a FolderID and a
 * FolderName. Every method gets its connection from CanvasDCDatabase.GetConnection() and disposes
 * only the command and reader it creates. The two fetch methods build their SQL text from the ID
 * and load the result into a new DataTable. The save, update and delete methods bind their values
 * as parameters and return the affected-row count from ExecuteNonQuery. Rows are added and removed
 * per form, but a rename is matched by FolderID alone.
 */
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using System.Data;

namespace CanvasDAL
{
    public class TblAppFolder : SqLiteBaseRepository
    {

        /// <summary>
        /// With an ID, returns the distinct FolderID and FolderName pairs for that folder, highest
        /// name first. For FolderID 5 the query reads WHERE FolderID = 5 order by FolderName desc.
        /// A null ID switches to the grouped query below.
        /// </summary>
        public static DataTable FetchAppFolder(int? FolderID)
        {
            DataTable table = new DataTable();
            try
            {
                
                string strSQL = "SELECT DISTINCT FolderID,FolderName FROM AppFolder WHERE FolderID = " + FolderID + 
                    " order by FolderName desc";
                // When the ID is null, the string built above ends in "FolderID = " with nothing
                // after it, so it has to be replaced before it runs. The grouped query returns one
                // row per folder name. group_concat joins every distinct FolderID sharing that
                // name, so two IDs with one name come back as a single row whose FolderID is
                // comma-joined text. In this case callers must read FolderID as text.
                if (FolderID == null)
                {
                    strSQL = "SELECT   group_concat(DISTINCT FolderID) as FolderID,FolderName FROM AppFolder group by FolderName " +
                        " order by FolderName desc";
                }
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                using (var command = new SQLiteCommand(strSQL, conn))
                {
                    //Reader to read results
                    using (SQLiteDataReader rdr = command.ExecuteReader())
                    {
                        //Load reader as datatable returned out of func
                        table.Load(rdr);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                
            }
            return table;
        }

        /// <summary>
        /// Returns every AppFolder column for each row saved under this form. A form with no folder
        /// rows still yields a table that has the reader's columns but no rows.
        /// </summary>
        public static DataTable FetchAppFolderByFormID(long formID)
        {
            DataTable table = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string strSQL = "SELECT * FROM AppFolder WHERE FormID = "+ formID;
                using (var command = new SQLiteCommand(strSQL, conn))
                {
                    //Reader to read results
                    using (SQLiteDataReader rdr = command.ExecuteReader())
                    {
                        //Load reader as datatable returned out of func
                        table.Load(rdr);
                    }
                }
            }
            catch (SQLiteException ex)
            {
                
            }
            return table;
        }
    
        /// <summary>
        /// Inserts one form-to-folder link and returns the count from ExecuteNonQuery, which is 1
        /// for a single inserted row. A failed insert rethrows the SQLiteException unchanged, so
        /// the initial -1 never reaches the caller.
        /// </summary>
        public static int SaveAppFolder(long FormID, long FolderID, string FolderName)
        {
            int ret = -1;
            using (SQLiteCommand command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                command.CommandText = @"INSERT INTO AppFolder(FormID,FolderID,FolderName) VALUES (@FormID, @FolderID,@FolderName)";
                command.Prepare();
                command.Parameters.AddWithValue("@FormID", FormID);
                command.Parameters.AddWithValue("@FolderID", FolderID);
                command.Parameters.AddWithValue("@FolderName", FolderName);
                try
                {
                    ret = command.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    throw;
                }
                
            }
            return ret;
        }
       
        /// <summary>
        /// Renames every AppFolder row with this FolderID, whichever form it belongs to. Returns
        /// how many rows changed, and 0 means no row had that ID.
        /// </summary>
        public static int UpdateAppFolder(long FolderID, string FolderName)
        {
            int ret = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand command = new SQLiteCommand(conn))
            {
                command.CommandText = @"UPDATE AppFolder SET FolderName = @FolderName WHERE FolderID = @FolderID";
                command.Prepare();
                command.Parameters.AddWithValue("@FolderName", FolderName);
                command.Parameters.AddWithValue("@FolderID", FolderID);
                try
                {
                    ret = command.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    throw;
                }
                
            }
            return ret;
        }

        /// <summary>
        /// Removes all folder links of one form at once, not a single folder. Returns the number of
        /// deleted rows, 0 if the form had none.
        /// </summary>
        public static int DeleteAppFolder(long FormID)
        {
            int ret = -1;
            using (SQLiteCommand command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                command.CommandText = @"DELETE FROM AppFolder WHERE FormID = @FormID";
                command.Prepare();
                command.Parameters.AddWithValue("@FormID", FormID);
                try
                {
                    ret = command.ExecuteNonQuery(); 
                }
                catch (SQLiteException ex)
                {
                    throw;
                }

                
            }
            return ret;
        }

    }
}
