/*
 * Reads and writes rows of the Entry table, where each row describes one entry placed on a form
 * and a sheet. Every method takes its connection from CanvasDCDatabase.GetConnection() and
 * disposes only its own command and reader, and SQLite errors are rethrown unchanged. The fetches
 * return DataTables, filtered by ID or sheet, and one method builds a dictionary from EntryID to
 * the entry's type and default value for a whole form. There are two inserts: the full Save writes
 * every column including EntryID, and the short Save writes only form, sheet, type and label.
 */
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using System.Data;

namespace CanvasDAL
{
    public class TblEntry : SqLiteBaseRepository
    {
        /// <summary>
        /// With an ID, returns that entry's row; for EntryID 12 the query reads WHERE EntryID = 12.
        /// A null ID leaves "EntryID = " with no value in the first string, so it is replaced below
        /// by a query that returns every entry.
        /// </summary>
        public static DataTable Fetch(long? EntryID)
        {            
            DataTable table = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string strSQL = "SELECT * FROM Entry WHERE EntryID = " + EntryID;
                 if (EntryID == null)
                 {
                     strSQL = "SELECT * FROM Entry";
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
                throw;
            }
            return table;
        }

        /// <summary>
        /// Returns all entries of one sheet in EntryIndex order, so the rows come back in the order
        /// given by each entry's index. An unknown SheetID yields an empty table.
        /// </summary>
        public static DataTable FetchSheetEntries(long SheetID)
        {
            DataTable table = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string strSQL = "SELECT * FROM Entry WHERE EntrySheetID = "+ SheetID + " ORDER BY EntryIndex";
                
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
        /// Inserts one complete entry and returns 1 when the row is written. All 26 arguments are
        /// bound, and the caller chooses EntryID, so it has to be unique by whatever rule the table
        /// enforces. Flags such as EntryReadOnly, EntryRequired, EntryVisible and EntryGPSRequired
        /// are passed as ints, not bools.
        /// </summary>
        public static int Save(long EntryID, long EntryFormID, long EntrySheetID, int EntryTypeID, string EntryLabel, int EntryIndex,
                    string EntryMin, string EntryMax, int EntryLength, string EntryMask, int EntryReadOnly, string EntryDefault,
                    int EntryRequired, string EntryStyle, string EntryReceiptLabel, int EntryVisible, long EntrySourceID,
                    long EntryRefListID, string EntryRefColumn, long EntryRefEntryID, int EntryGPSRequired, int EntryGPSAccuracy, 
                    int EntryGPSTimeout, long groupID, Canvas.Common.Enumeration.GroupType groupType, 
                    Canvas.Common.Enumeration.AddressEntryType entryType)
        {
            int ret = -1;
            using (SQLiteCommand command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                // Columns and values are paired by position, not by name. GroupEntryType receives
                // @AddressEntryType, so adding or moving a column means changing both lists in the
                // same place.
                command.CommandText = "INSERT INTO Entry(EntryID, EntryFormID,EntrySheetID, EntryTypeID, EntryLabel, EntryIndex, " +
                                      "EntryMin, EntryMax, EntryLength,EntryMask, EntryReadOnly, EntryDefault,EntryRequired, EntryStyle, EntryReceiptLabel,EntryVisible,EntrySourceID, " +
                                      "EntryRefListID,EntryRefColumn, EntryRefEntryID, EntryGPSRequired, EntryGPSAccuracy, EntryGPSTimeout,GroupID,GroupType,GroupEntryType) " +
                                      "VALUES (@EntryID, @EntryFormID,@EntrySheetID, @EntryTypeID, @EntryLabel, @EntryIndex, @EntryMin, @EntryMax, @EntryLength,@EntryMask, @EntryReadOnly, @EntryDefault,@EntryRequired, @EntryStyle, @EntryReceiptLabel,@EntryVisible,@EntrySourceID, " +
                                      "@EntryRefListID,@EntryRefColumn, @EntryRefEntryID, @EntryGPSRequired, @EntryGPSAccuracy, @EntryGPSTimeout,@GroupID,@GroupType,@AddressEntryType)";
                command.Prepare();
                command.Parameters.AddWithValue("@EntryID", EntryID);
                command.Parameters.AddWithValue("@EntryFormID", EntryFormID);
                command.Parameters.AddWithValue("@EntrySheetID", EntrySheetID);
                command.Parameters.AddWithValue("@EntryTypeID", EntryTypeID);
                command.Parameters.AddWithValue("@EntryLabel", EntryLabel);
                command.Parameters.AddWithValue("@EntryIndex", EntryIndex);
                command.Parameters.AddWithValue("@EntryMin", EntryMin);
                command.Parameters.AddWithValue("@EntryMax", EntryMax);
                command.Parameters.AddWithValue("@EntryLength", EntryLength);
                command.Parameters.AddWithValue("@EntryMask", EntryMask);
                command.Parameters.AddWithValue("@EntryReadOnly", EntryReadOnly);
                command.Parameters.AddWithValue("@EntryDefault", EntryDefault);
                command.Parameters.AddWithValue("@EntryRequired", EntryRequired);
                command.Parameters.AddWithValue("@EntryStyle", EntryStyle);
                command.Parameters.AddWithValue("@EntryReceiptLabel", EntryReceiptLabel);
                command.Parameters.AddWithValue("@EntryVisible", EntryVisible);
                command.Parameters.AddWithValue("@EntrySourceID", EntrySourceID);
                command.Parameters.AddWithValue("@EntryRefListID", EntryRefListID);
                command.Parameters.AddWithValue("@EntryRefColumn", EntryRefColumn);
                command.Parameters.AddWithValue("@EntryRefEntryID", EntryRefEntryID);
                command.Parameters.AddWithValue("@EntryGPSRequired", EntryGPSRequired);
                command.Parameters.AddWithValue("@EntryGPSAccuracy", EntryGPSAccuracy);
                command.Parameters.AddWithValue("@EntryGPSTimeout", EntryGPSTimeout);
                command.Parameters.AddWithValue("@GroupID", groupID);
                // Both enums are cast to int before binding, so the table stores their numeric
                // values. Renumbering either enum changes what existing rows mean.
                command.Parameters.AddWithValue("@GroupType", (int)groupType);
                command.Parameters.AddWithValue("@AddressEntryType", (int)entryType);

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
        /// Insert an entry with only its form, sheet, type and label.
        /// </summary>
        /// <param name="EntryFormID"></param>
        /// <param name="EntrySheetID"></param>
        /// <param name="EntryTypeID"></param>
        /// <param name="EntryLabel"></param>
        /// <returns></returns>
        public static int Save(long EntryFormID, long EntrySheetID, int EntryTypeID, string EntryLabel)
        {
            int ret = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand command = new SQLiteCommand(conn))
            {
                // Only four columns are written. Every other column, EntryID included, takes what
                // the table declares, or NULL where nothing is declared. Returns 1 for the
                // inserted row.
                command.CommandText = "INSERT INTO Entry(EntryFormID, EntrySheetID,EntryTypeID,EntryLabel) " +
                                      "VALUES (@EntryFormID,@EntrySheetID,@EntryTypeID,@EntryLabel)";
                command.Prepare();
                command.Parameters.AddWithValue("@EntryFormID", EntryFormID);
                command.Parameters.AddWithValue("@EntrySheetID", EntrySheetID);
                command.Parameters.AddWithValue("@EntryTypeID", EntryTypeID);
                command.Parameters.AddWithValue("@EntryLabel", EntryLabel);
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
        /// Only EntryFormID is rewritten, on the row found by EntryID; no other column is changed.
        /// Returns the number of matched rows, 0 if the ID does not exist.
        /// </summary>
        public static int Update(long EntryID, long EntryFormID, long EntrySheetID, int EntryTypeID, string EntryLabel)
        {
            int ret = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand command = new SQLiteCommand(conn))
            {
                command.CommandText = @"UPDATE Entry SET EntryFormID = @EntryFormID WHERE EntryID = @EntryID";
                command.Prepare();
                command.Parameters.AddWithValue("@EntryFormID", EntryFormID);
                command.Parameters.AddWithValue("@EntryID", EntryID);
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
        /// Deletes the single entry with this ID and returns the deleted-row count. Rows in other
        /// tables that refer to the entry, such as its EntryCondition rows, are not touched here.
        /// </summary>
        public static int Delete(long EntryID)
        {
            int ret = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand command = new SQLiteCommand(conn))
            {
                command.CommandText = @"DELETE FROM Entry WHERE EntryID = @EntryID";
                command.Prepare();
                command.Parameters.AddWithValue("@EntryID", EntryID);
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
        /// Builds a lookup for one form from EntryID to the entry's type and default value by
        /// reading the rows one at a time instead of loading a DataTable. A form with no matching
        /// entries returns an empty dictionary.
        /// </summary>
        public static Dictionary<long, Canvas.Common.EntryWithDefaultValue> FetchFormEntryTypeHash(long FormID)
        {
            Dictionary<long, Canvas.Common.EntryWithDefaultValue> ret = new Dictionary<long, Canvas.Common.EntryWithDefaultValue>();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Only the three columns read below are selected. Their positions 0, 1 and 2 are
                // what the reader's ordinal calls rely on, so reordering the SELECT list breaks
                // the mapping. An entry saved without an ID (the four-argument Save) has no key
                // to be looked up by, so it is left out; a missing default is read as null.
                string strSQL = "SELECT EntryID, EntryTypeID,EntryDefault FROM Entry WHERE EntryFormID = " + FormID + " AND EntryID IS NOT NULL";
                using (var command = new SQLiteCommand(strSQL, conn))
                {
                    //Reader to read results
                    using (SQLiteDataReader rdr = command.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // EntryTypeID is read as a 16-bit integer and cast to ENTRY_TYPE, so
                            // its stored value has to fit in Int16. For example, a row (12, 3,
                            // NULL) becomes key 12 with EntryType (ENTRY_TYPE)3 and a null
                            // default.
                            Canvas.Common.EntryWithDefaultValue entryWithDefault = new Canvas.Common.EntryWithDefaultValue()
                            {
                                EntryType = (Canvas.Common.Enumeration.ENTRY_TYPE)rdr.GetInt16(1),
                                EntryDefaultValue = rdr.IsDBNull(2) ? null : rdr.GetString(2)
                            };
                            // Dictionary.Add throws ArgumentException if two rows of the form
                            // share an EntryID. That exception is not the SQLiteException caught
                            // below, so it reaches the caller and the partly built dictionary is
                            // dropped.
                            ret.Add(rdr.GetInt64(0), entryWithDefault);
                        }
                    }
                }

            }
            catch (SQLiteException ex)
            {
                throw;
            }
            return ret;
        }
    }
}
