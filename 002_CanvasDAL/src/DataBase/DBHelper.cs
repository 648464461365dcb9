/*
 * Manages the database schema and offers small query helpers over the shared connection from
 * CanvasDCDatabase. UpdateDatabase is the entry point. It calls CreateDatabase, which builds the
 * tables from the embedded Schema.sql when no Settings table exists. It then reads or seeds the
 * DATABASE_VERSION setting and runs versioned upgrade steps in order, each in its own transaction.
 * A step adds columns or tables only where IsColumnExist or IsTableExist show they are missing,
 * and records the new version through UpdateDatabaseVersion. ExecuteSQL, GetDataTable and GetCount
 * turn a SQLiteException into false, an empty table or -1, and ClearDatabase builds on them.
 */
namespace CanvasDAL.DataBase
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Data.SQLite;
    using System.IO;
    using Canvas.Common;
    using static Canvas.Common.ApplicationEnums;
    using Canvas.Common.Common;
    using CanvasDAL.BaseRepository;

    /// <summary>
    /// this class contains Database helper functions
    /// </summary>
    public class DBHelper : SqLiteBaseRepository
    {
        /// <summary>
        /// Clears the database
        /// </summary>
        public static void ClearDatabase(bool clearSettings = false)
        {
            // Lists every table in sqlite_master and deletes all of its rows, keeping the schema.
            // Settings, matched case-insensitively, is skipped unless clearSettings is true, so
            // the stored version survives a normal clear. If the listing query fails, GetDataTable
            // returns an empty table and nothing is deleted.
            DataTable dt =
                GetDataTable("SELECT name FROM main.sqlite_master WHERE type='table'");
            foreach (DataRow r in dt.Rows)
            {
                string name = r[0].ToString();
                if (clearSettings || !name.Equals("Settings", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Doubling embedded double quotes keeps the name a valid quoted identifier, so
                    // a"b becomes "a""b". A delete that raises SQLiteException makes ExecuteSQL
                    // return false, which is ignored here, and the loop goes on to the next table.
                    ExecuteSQL("DELETE from \"" + name.Replace("\"", "\"\"") + "\"");
                }
            }
        }

        /// <summary>
        /// Runs one non-query with the given parameters on the shared connection. It returns false
        /// when SQLite throws, and otherwise true for any non-negative affected-row count, so an
        /// UPDATE that matches no row still counts as success. SQLite transactions belong to the
        /// connection, so a call made while a transaction is open on it runs inside that
        /// transaction.
        /// </summary>
        private static bool ExecuteSQL(string sql, params SQLiteParameter[] parameters)
        {
            int rowsAffected = -1;
            try
            {
                using (SQLiteCommand mycommand = new SQLiteCommand(sql, CanvasDCDatabase.GetConnection()))
                {
                    mycommand.Parameters.AddRange(parameters);
                    rowsAffected = mycommand.ExecuteNonQuery();
                }
            }
            catch (SQLiteException)
            {
                return false;
            }

            return rowsAffected >= 0;
        }

        /// <summary>
        /// Returns the scalar result as a long, or -1 when the query yields null or throws
        /// SQLiteException. The value is cast straight to long, so the query must yield a 64-bit
        /// integer. For example, SELECT COUNT(*) over a table of 5 rows returns 5.
        /// </summary>
        public static long GetCount(string sql)
        {
            long rtn = -1;
            try
            {
                using (SQLiteCommand mycommand = new SQLiteCommand(sql, CanvasDCDatabase.GetConnection()))
                {
                    object count = mycommand.ExecuteScalar();
                    rtn = count == null ? rtn : (long)count;
                }
            }
            catch (SQLiteException)
            {
            }

            return rtn;
        }

        /// <summary>
        /// Loads a query's full result into a new DataTable. A SQLiteException is swallowed and an
        /// empty table comes back, so a failed query looks the same as one with no rows.
        /// </summary>
        private static DataTable GetDataTable(string sql)
        {
            DataTable dt = new DataTable();
            try
            {
                SQLiteConnection cnn = CanvasDCDatabase.GetConnection();
                using (SQLiteCommand mycommand = new SQLiteCommand(sql, cnn))
                {
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
            }
            catch (SQLiteException)
            {
            }

            return dt;
        }

        /// <summary>
        /// Only updates an existing DATABASE_VERSION row. UpdateDatabase seeds that row first,
        /// because an UPDATE that matches nothing still returns true through ExecuteSQL.
        /// </summary>
        private static bool UpdateDatabaseVersion(string version)
        {
            Logging.LogMessage("DBHelper", "updateDatabaseVersion",
                "Updating database version to: " + version, LOG_LEVEL.ALL);
            return ExecuteSQL("Update Settings set SettingValue = @version where SettingKey = 'DATABASE_VERSION'",
                              new SQLiteParameter("@version", version));
        }

        /// <summary>
        /// Creates the tables of a new database file from the Schema.sql resource, in the shape that
        /// UpdateDatabase upgrades from. A database that already has a Settings table is left as it is.
        /// </summary>
        private static bool CreateDatabase()
        {
            // Settings marks an initialised file: when it exists the whole script is skipped, so
            // columns and tables added by later upgrade steps are never created here.
            if (IsTableExist("Settings"))
            {
                return true;
            }

            Logging.LogMessage("DBHelper", "createDatabase", "Creating the database tables", LOG_LEVEL.ALL);
            string sqlString;
            using (StreamReader reader = new StreamReader(
                typeof(DBHelper).Assembly.GetManifestResourceStream("CanvasDAL.Schema.sql")))
            {
                sqlString = reader.ReadToEnd();
            }

            // The script runs as one ExecuteSQL call inside a transaction. A failure rolls back
            // any tables already made, leaving no Settings table, so a later call tries the script
            // again.
            using (SQLiteTransaction trans = CanvasDCDatabase.GetConnection().BeginTransaction())
            {
                if (!ExecuteSQL(sqlString))
                {
                    trans.Rollback();
                    return false;
                }
                trans.Commit();
            }

            return true;
        }

        /// <summary>
        /// Checks the database version
        /// </summary>
        public static bool UpdateDatabase()
        {
            // This will require updates every time against the database
            // and breaks the concept of a generic database version.
            try
            {
                // The tables must exist before the Settings row can be read, so creation runs
                // first, and its failure ends the upgrade with false.
                if (!CreateDatabase())
                {
                    Logging.LogMessage("DBHelper", "updateDatabase", "Unable to create the database tables", LOG_LEVEL.OFF);
                    return false;
                }

                Hashtable schemaVersion = TblSettings.Fetch("DATABASE_VERSION");
                string dbVersion = "0.0.0.0";
                if (schemaVersion.Count > 0)
                {
                    dbVersion = schemaVersion["DATABASE_VERSION"].ToString();
                }
                else
                {
                    if (!ExecuteSQL
                        ("Insert into Settings (SettingKey, SettingValue) values ('DATABASE_VERSION', @version)",
                         new SQLiteParameter("@version", dbVersion)))
                    {
                        Logging.LogMessage("DBHelper",
                            "updateDatabase",
                            "Unable to update database version to version: " + dbVersion, LOG_LEVEL.OFF);
                        return false;
                    }
                }

                Logging.LogMessage("DBHelper", "updateDatabase",
                    "Database version: " + dbVersion, LOG_LEVEL.ALL);

                //Version 8.3.0.1
                string upgradeVersion = "8.3.0.1";
                // Each step has its own transaction. A failure rolls back only that step and
                // returns false, while earlier steps stay committed, so a later call resumes from
                // the last version written.
                using (SQLiteTransaction trans = CanvasDCDatabase.GetConnection().BeginTransaction())
                {
                    if (dbVersion.CompareTo(upgradeVersion) < 0)
                    {
                        // This step has no catch of its own. An exception here leaves through the
                        // outer catch, which logs it and returns false.
                        bool bResult = true;
                        // When ResponseSheetStatuses already exists, only the stored version is
                        // raised, so rerunning the step is harmless.
                        if (!IsColumnExist("Response", "ResponseSheetStatuses"))
                        {
                            Logging.LogMessage("DBHelper", "updateDatabase",
                                "Performing update to database version: " + upgradeVersion, LOG_LEVEL.ALL);
                            // SQLite can add a NOT NULL column to a table only if it has a
                            // non-null default. Existing rows receive the empty string.
                            string sqlString = "ALTER TABLE Response ADD ResponseSheetStatuses TEXT NOT NULL DEFAULT ''";
                            bResult = ExecuteSQL(sqlString);
                            if (bResult)
                            {
                                bResult = UpdateDatabaseVersion(upgradeVersion);
                            }
                            if (!bResult)
                            {
                                trans.Rollback();
                                return bResult;
                            }
                            dbVersion = upgradeVersion;
                            Logging.LogMessage("DBHelper", "updateDatabase",
                                "Database version: " + dbVersion, LOG_LEVEL.ALL);
                        }
                        else if (!UpdateDatabaseVersion(upgradeVersion))
                        {
                            trans.Rollback();
                            return false;
                        }
                    }
                    trans.Commit();
                }

                Logging.LogMessage("DBHelper", "updateDatabase",
                    "Database version: " + dbVersion, LOG_LEVEL.ALL);
                //Version 9.3.0.1
                upgradeVersion = "9.3.0.1";
                using (SQLiteTransaction trans = CanvasDCDatabase.GetConnection().BeginTransaction())
                {
                    try
                    {
                        bool bResult = true;
                        if (dbVersion.CompareTo(upgradeVersion) < 0)
                        {
                            // Only GroupID is tested. If it exists, none of the three ALTER
                            // statements runs and only the version is raised, so the three columns
                            // are treated as added together.
                            if (!IsColumnExist("Entry", "GroupID"))
                            {
                                Logging.LogMessage("DBHelper", "updateDatabase",
                                    "Performing update to database version: " + upgradeVersion, LOG_LEVEL.ALL);
                                string sqlString = "ALTER TABLE Entry ADD GroupID BIGINT";
                                // SQLite schema changes are transactional, so a failing ALTER here
                                // rolls back the columns this step already added.
                                bResult = ExecuteSQL(sqlString);
                                if (!bResult)
                                {
                                    trans.Rollback();
                                    return bResult;
                                }
                                sqlString = "ALTER TABLE Entry ADD GroupType INTEGER";
                                bResult = ExecuteSQL(sqlString);
                                if (!bResult)
                                {
                                    trans.Rollback();
                                    return bResult;
                                }
                                sqlString = "ALTER TABLE Entry ADD GroupEntryType INTEGER";
                                bResult = ExecuteSQL(sqlString);
                                if (!bResult)
                                {
                                    trans.Rollback();
                                    return bResult;
                                }
                                bResult = UpdateDatabaseVersion(upgradeVersion);
                                if (!bResult)
                                {
                                    trans.Rollback();
                                    return bResult;
                                }
                                dbVersion = upgradeVersion;
                            }
                            else
                            {
                                bResult = UpdateDatabaseVersion(upgradeVersion);
                            }
                        }
                        if (!bResult)
                        {
                            trans.Rollback();
                            return bResult;
                        }
                        trans.Commit();
                        Logging.LogMessage("DBHelper", "updateDatabase",
                            "Database version: " + dbVersion, LOG_LEVEL.ALL);
                    }
                    catch (Exception ex)
                    {
                        // An exception inside this step is logged with its stack trace, the step
                        // is rolled back, and the upgrade stops with false.
                        Logging.LogMessage("DBHelper", "updateDatabase", ex.StackTrace, LOG_LEVEL.OFF);
                        trans.Rollback();
                        return false;
                    }
                }

                Logging.LogMessage("DBHelper", "updateDatabase",
                    "Database version: " + dbVersion, LOG_LEVEL.ALL);
                //Version 9.4.0.1
                upgradeVersion = "9.4.0.1";
                using (SQLiteTransaction trans = CanvasDCDatabase.GetConnection().BeginTransaction())
                {
                    try
                    {
                        bool bResult = true;
                        if (dbVersion.CompareTo(upgradeVersion) < 0)
                        {
                            // The column and the table are checked separately, so each is added
                            // only if missing. The version is raised whenever the stored value is
                            // older, even when both already existed.
                            if (!IsColumnExist("ResponseDataChunk", "RespChunkMultiIndex"))
                            {
                                Logging.LogMessage("DBHelper", "updateDatabase",
                                    "Performing update to database version: " + upgradeVersion, LOG_LEVEL.ALL);
                                string sqlString = "ALTER TABLE ResponseDataChunk ADD RespChunkMultiIndex INTEGER DEFAULT 0";
                                bResult = ExecuteSQL(sqlString);
                                if (!bResult)
                                {
                                    trans.Rollback(); return bResult;
                                }
                            }

                            if (!IsTableExist("ResponseDataExtra"))
                            {
                                // No key is declared on this table. One row per data ID and index
                                // is kept only by the delete-before-insert in
                                // TblResponseDataExtra.
                                string sqlString = @"CREATE TABLE ResponseDataExtra (RespDataExtraRespDataID VARCHAR NOT NULL, " +
                                    "RespDataExtraIndex INTEGER NOT NULL, RespDataExtraType VARCHAR NOT NULL, RespDataExtraStatus VARCHAR NOT NULL, " +
                                      "RespDataExtraContentGUID VARCHAR, RespDataExtraResponseGUID VARCHAR NOT NULL);";
                                    bResult = ExecuteSQL(sqlString);
                                if (!bResult)
                                {
                                    trans.Rollback(); return bResult;
                                }
                            }

                            bResult = UpdateDatabaseVersion(upgradeVersion);
                            if (!bResult) { trans.Rollback(); return bResult; }
                            dbVersion = upgradeVersion;
                        }

                        trans.Commit();
                        Logging.LogMessage("DBHelper", "updateDatabase",
                                "Database version: " + dbVersion, LOG_LEVEL.ALL);
                    }
                    catch (Exception ex)
                    {
                        Logging.LogMessage("DBHelper", "updateDatabase", ex.StackTrace, LOG_LEVEL.OFF);
                        trans.Rollback();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-step handlers are logged and reported as a failed upgrade.
                Logging.LogMessage("DBHelper", "updateDatabase", ex.StackTrace, LOG_LEVEL.OFF);
                return false;
            }

            // Reached only after every step has either committed or been skipped as already
            // applied.
            return true;
        }

        private static bool IsColumnExist(string table, string colName)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                cmd.CommandText = string.Format("PRAGMA table_info({0})", table);

                using (SQLiteDataReader rdr = cmd.ExecuteReader())
                {
                    int nameIndex = rdr.GetOrdinal("Name");
                    while (rdr.Read())
                    {
                        if (rdr.GetString(nameIndex).Equals(colName))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private static bool IsTableExist(string table)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
            {
                cmd.CommandText = string.Format("PRAGMA table_info({0})", table);

                using (SQLiteDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
