/*
 * Reads and writes rows of the EntryCondition table, where each row ties an entry to a condition
 * entry, a value, an operator and an index within its form. Every method uses the connection from
 * CanvasDCDatabase.GetConnection(), disposes only its own command and reader, and rethrows SQLite
 * errors unchanged. Fetch and delete work on all conditions of one owning entry at once, matched
 * by EntryCondEntryID. Update works on a single condition, matched by EntryCondID.
 */
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using System.Data;

namespace CanvasDAL
{
    public class TblEntryCondition : SqLiteBaseRepository
    {
        /// <summary>
        /// Returns every condition owned by one entry, with all columns, in table order. For entry
        /// 12 the query reads WHERE EntryCondEntryID = 12. An entry without conditions yields an
        /// empty table.
        /// </summary>
        public static DataTable FetchEntryConditions(long EntryCondEntryID)
        {
            DataTable table = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string strSQL = "SELECT * FROM EntryCondition WHERE EntryCondEntryID = "+ EntryCondEntryID;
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
        /// Inserts one condition with a caller-chosen EntryCondID, and the operator is stored as a
        /// plain int. Returns 1 for the inserted row. An ID clash with an existing row surfaces as
        /// the rethrown SQLiteException.
        /// </summary>
        public static int SaveEntryCondition(long EntryCondID, long EntryCondFormID, long EntryCondEntryID, long EntryCondConditionEntryID, string EntryCondValue, int EntryCondIndex, int EntryCondOperator)
        {
            int ret = -1;
            using (SQLiteCommand command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                command.CommandText = @"INSERT INTO EntryCondition(EntryCondID ,EntryCondFormID,EntryCondEntryID, EntryCondConditionEntryID, EntryCondValue, EntryCondIndex, EntryCondOperator) VALUES (@EntryCondID, @EntryCondFormID, @EntryCondEntryID, @EntryCondConditionEntryID, @EntryCondValue, @EntryCondIndex, @EntryCondOperator)";
                command.Prepare();
                command.Parameters.AddWithValue("@EntryCondID", EntryCondID);
                command.Parameters.AddWithValue("@EntryCondFormID", EntryCondFormID);
                command.Parameters.AddWithValue("@EntryCondEntryID", EntryCondEntryID);
                command.Parameters.AddWithValue("@EntryCondConditionEntryID", EntryCondConditionEntryID);
                command.Parameters.AddWithValue("@EntryCondValue", EntryCondValue);
                command.Parameters.AddWithValue("@EntryCondIndex", EntryCondIndex);
                command.Parameters.AddWithValue("@EntryCondOperator", EntryCondOperator);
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
        /// Moves one condition, found by its own EntryCondID, to another form by rewriting
        /// EntryCondFormID. Returns the number of matched rows, 0 for an unknown ID.
        /// </summary>
        public static int UpdateEntryCondition(long EntryCondID, long EntryCondFormID)
        {
            int ret = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand command = new SQLiteCommand(conn))
            {
                command.CommandText = @"UPDATE EntryCondition SET EntryCondFormID = @EntryCondFormID WHERE EntryCondID = @EntryCondID";
                command.Prepare();
                command.Parameters.AddWithValue("@EntryCondFormID", EntryCondFormID);
                command.Parameters.AddWithValue("@EntryCondID", EntryCondID);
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
        /// Despite the singular name, this deletes every condition owned by the given entry,
        /// because it matches EntryCondEntryID and not EntryCondID. Returns how many rows were
        /// removed.
        /// </summary>
        public static int DeleteEntryCondition(long EntryCondEntryID)
        {
            int ret = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand command = new SQLiteCommand(conn))
            {
                command.CommandText = @"DELETE FROM EntryCondition WHERE EntryCondEntryID = @EntryCondEntryID";
                command.Prepare();
                command.Parameters.AddWithValue("@EntryCondEntryID", EntryCondEntryID);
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
