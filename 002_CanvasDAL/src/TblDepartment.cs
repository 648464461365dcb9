/*
 * Reads and writes rows of the Department table, where each row holds a FormID, a DeptID and a
 * DeptName. Each call gets its connection from CanvasDCDatabase.GetConnection() and disposes only
 * its own command and reader. The fetches build their SQL from the ID and load the rows into a new
 * DataTable. Insert, update and delete bind parameters and return the affected-row count. SQLite
 * errors are rethrown unchanged to the caller. Departments can be removed one DeptID at a time or
 * as a whole form.
 */
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using System.Data;

namespace CanvasDAL
{
    public class TblDepartment : SqLiteBaseRepository
    {
        /// <summary>
        /// With a DeptID, returns the rows for that department; for DeptID 4 the query reads WHERE
        /// DeptID = 4. With null, returns every department sorted by DeptName.
        /// </summary>
        public static DataTable Fetch(int? DeptID)
        {
            DataTable table = new DataTable();
            try
            {
                
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string strSQL = "SELECT * FROM Department WHERE DeptID = "+ DeptID;
                // A null DeptID turns into an empty string in the concatenation above, which
                // leaves "DeptID = " with no value. That text has to be replaced here before the
                // command is built.
                if (DeptID == null)
                {
                    strSQL = "SELECT * FROM Department Order by DeptName";
                }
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
                throw ;
            }
           
            return table;
        }

        /// <summary>
        /// Returns the departments of one form sorted by DeptName. For FormID 9 the query reads
        /// WHERE FormID = 9 Order by DeptName. A form with no departments yields an empty table.
        /// </summary>
        public static DataTable FetchByFormID(long FormID)
        {
            DataTable table = new DataTable();
            try
            {

                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string strSQL = "SELECT * FROM Department WHERE FormID = " + FormID + " Order by DeptName";
               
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
                throw;
            }

            return table;
        }
    
        /// <summary>
        /// Insert department name to Dept table.
        /// </summary>
        /// <param name="FormID"></param>
        /// <param name="DeptID"></param>
        /// <param name="DeptName"></param>
        /// <returns></returns>
        public static int SaveDepartment(long FormID, long DeptID, string DeptName)
        {
            int ret = -1;
            using (SQLiteCommand command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                // DeptID is supplied by the caller rather than generated here, and nothing checks
                // for an existing row first. Any uniqueness rule comes from the table itself, and
                // a violation reaches the caller as the rethrown SQLiteException.
                command.CommandText = @"INSERT INTO Department(FormID,DeptID,DeptName) VALUES (@FormID,@DeptID,@DeptName)";
                command.Prepare();
                command.Parameters.AddWithValue("@FormID", FormID);
                command.Parameters.AddWithValue("@DeptID", DeptID);
                command.Parameters.AddWithValue("@DeptName", DeptName);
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
        /// The WHERE clause matches DeptID only, so every Department row with that DeptID is
        /// renamed, whatever its FormID. Returns the number of renamed rows, 0 if none matched.
        /// </summary>
        public static int UpdateDepartment(int FormID, int DeptID, string DeptName)
        {
            int ret = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand command = new SQLiteCommand(conn))
            {
                command.CommandText = @"UPDATE Department SET DeptName = @DeptName WHERE DeptID = @DeptID";
                command.Prepare();
                command.Parameters.AddWithValue("@DeptID", DeptID);
                command.Parameters.AddWithValue("@DeptName", DeptName);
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
        /// Deletes by DeptID, so it removes that department from every form that stores it. Returns
        /// the number of deleted rows.
        /// </summary>
        public static int DeleteDepartment(long DeptID)
        {
            int ret = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand command = new SQLiteCommand(conn))
            {
                command.CommandText = @"DELETE FROM Department WHERE DeptID = @DeptID";
                command.Prepare();
                command.Parameters.AddWithValue("@DeptID", DeptID);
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
        /// Deletes every department row of one form, matched by FormID. Returns how many rows were
        /// removed, 0 when the form had none.
        /// </summary>
        public static int DeleteFormDepartments(long formID)
        {
            int rowsAffected = -1;
           
            using (SQLiteCommand command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                command.CommandText = @"DELETE FROM Department WHERE FormID = @formID";
                command.Prepare();
                command.Parameters.AddWithValue("@formID", formID);

                try
                {
                    rowsAffected = command.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                    throw;
                }
                
            }

            return rowsAffected;
            
        }

    }
}
