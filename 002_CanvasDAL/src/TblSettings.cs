#region

using System;
using System.Collections;
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;

#endregion

namespace CanvasDAL
{
    public class TblSettings : SqLiteBaseRepository
    {
        #region public methods
        /// <summary>
        /// Get the Settings table values from the database. If the value is not provided
        /// as a parameter to the method that means we require all the settings key/ value 
        /// pairs for initialization, else will get information for the particular key
        /// specified, in this case the setting key parameter will atleast be required.
        /// </summary>
        /// <param name="settingkey">Settings Key parameter is to get particular Settings 
        /// values pair from the database else leave this parameter as string.empty</param>
        /// <returns>Returns a hashtable with result as
        /// required settings information from the database.</returns>
        public static Hashtable Fetch(string settingkey)
        {
            var result = new Hashtable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                // Each row becomes an entry keyed by its first column and valued by its second,
                // both read as strings. A duplicate key makes Hashtable.Add throw, and a non-text
                // column makes GetString throw.
                string query = "SELECT * FROM Settings WHERE SettingKey = @settingkey";
                if (string.IsNullOrEmpty(settingkey))
                {
                    query = "SELECT * FROM Settings";
                }
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@settingkey", settingkey);
                    using (SQLiteDataReader sqldr = cmd.ExecuteReader())
                    {
                        while (sqldr.Read())
                        {
                            result.Add(sqldr.GetString(0), sqldr.GetString(1));
                        }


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
        /// This method is used to save the key value pair into the sqlite.
        /// </summary>
        /// <param name="settingkey">Column 1</param>
        /// <param name="settingvalue">Colum 2</param>
        public static int Update(string settingkey, string settingvalue)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                cmd.CommandText = "UPDATE Settings SET SettingValue = @settingvalue WHERE SettingKey = @settingkey";
                cmd.Prepare();
                cmd.Parameters.AddWithValue("@settingvalue", settingvalue);
                cmd.Parameters.AddWithValue("@settingkey", settingkey);
                try
                {
                    // Update is tried first; when no row matched, the same command is rebuilt as
                    // an INSERT. Otherwise the UPDATE simply runs a second time, and its row count
                    // is returned.
                    status = cmd.ExecuteNonQuery();
                    if (status == 0)
                    {
                        cmd.CommandText = "INSERT INTO Settings (SettingKey, SettingValue) VALUES (@settingkey, @settingvalue)";
                        cmd.Prepare();
                        // The parameters are added again with the same names on a command that
                        // already holds them.
                        cmd.Parameters.AddWithValue("@settingvalue", settingvalue);
                        cmd.Parameters.AddWithValue("@settingkey", settingkey);
                    }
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
        /// This method is used to delete the selected data into the sqlite.
        /// </summary>
        /// <param name="SettingKey">Column 1</param>
        public static int DeletebyID(string SettingKey)
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            string query = "DELETE FROM Settings WHERE SettingKey = @SettingKey";
            // A null or empty key deletes every setting, including DATABASE_VERSION.
            if (string.IsNullOrEmpty(SettingKey))
            {
                query = "DELETE FROM Settings";
            }

            using (var cmd = new SQLiteCommand(query, conn))
            {
                try
                {
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@SettingKey", SettingKey);
                    status = cmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {

                    throw;
                }
            }

            return status;
        }

        public static int Delete()
        {
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();

            using (var cmd = new SQLiteCommand(conn))
            {
                // Clears all settings except DATABASE_VERSION, so the stored schema version
                // outlives a reset.
                cmd.CommandText = "DELETE FROM Settings WHERE SettingKey != 'DATABASE_VERSION'";
                cmd.Prepare();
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
        /// This method is needed to cater the login process
        /// check whether the username and password are correct or not.
        /// </summary>
        /// <param name="settingkey">settingkey is generally username here
        /// based on which we will find the database is holding valid information
        /// or not</param>
        /// <returns></returns>
        public static DataTable FetchbyId(string settingkey)
        {
            var result = new DataTable();
            try
            {
                SQLiteConnection conn = CanvasDCDatabase.GetConnection();
                string query = "SELECT * FROM Settings WHERE SettingKey = @settingkey";
                if (string.IsNullOrEmpty(settingkey))
                {
                    query = "SELECT * FROM Settings";
                }

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Prepare();
                    cmd.Parameters.AddWithValue("@SettingKey", settingkey);
                    using (SQLiteDataReader sqldr = cmd.ExecuteReader())
                    {

                        // The table is loaded only when rows exist, so an unknown key yields a
                        // table with no columns as well as no rows.
                        if (sqldr.HasRows)
                        {
                            result.Load(sqldr);
                        }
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
        /// Method to save  a Dictionary Collection non String values i.e., Bool, Long, Double etc
        /// </summary>
        /// <param name="settings">Adding a new user using the dictionary
        /// collection as well</param>
        public static int SaveSettings(Hashtable settings)
        {
            // Always returns -1; success is signalled only by the absence of an exception.
            var status = -1;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                try
                {
                    // One transaction covers every pair, so the batch is written entirely or not
                    // at all.
                    using (SQLiteTransaction objTxn = conn.BeginTransaction())
                    {
                        foreach (DictionaryEntry de in settings)
                        {
                            cmd.CommandText = "INSERT OR REPLACE INTO Settings" +
                                                "(SettingKey,SettingValue)" +
                                                " VALUES (@Key, @Value);";
                            cmd.Prepare();
                            cmd.Parameters.AddWithValue("@Key", de.Key.ToString());
                            // Values are stored as text via Convert.ToString, so bool, long and
                            // double values are read back as their string forms.
                            cmd.Parameters.AddWithValue("@Value", Convert.ToString(de.Value));
                            cmd.ExecuteNonQuery();
                        }

                        objTxn.Commit();
                    }
                }


                catch (Exception)
                {

                    throw;
                }
            }
            return status;
        }

        /// <summary>
        /// Update a Dictionary collection of settings values
        /// </summary>
        /// <param name="values">Dictionary collection of the values to be updated</param>
        /// <returns>
        /// Return the integer status of the settings
        /// return &lt; 0 for error
        /// Return = 0 for no updated row
        /// Return &gt; 0 for number of rows updated
        /// </returns>
        public static int UpdateConfiguration(Hashtable values)
        {
            // Returns the number of rows updated. Keys that are missing from Settings are
            // silently skipped, not inserted.
            var status = 0;
            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            using (var cmd = new SQLiteCommand(conn))
            {
                try
                {
                    using (SQLiteTransaction objTxn = conn.BeginTransaction())
                    {
                        foreach (DictionaryEntry de in values)
                        {
                            cmd.CommandText = "UPDATE Settings SET SettingValue = @Value WHERE SettingKey = @Key";
                            // AddWithValue is called on every loop pass on the same command, so
                            // parameters pile up rather than being replaced each time.
                            cmd.Parameters.AddWithValue("@Value", de.Value);
                            cmd.Parameters.AddWithValue("@Key", de.Key);
                            status += cmd.ExecuteNonQuery();
                        }
                        objTxn.Commit();
                    }
                }


                catch (Exception)
                {

                    throw;
                }
            }
            return status;
        }
        #endregion
    }
}
