/*
 * Opens new connections to the SQLCipher-encrypted SQLite file. CanvasDCDatabase calls
 * NewConnection once, and the table classes share the result.
 */
namespace CanvasDAL
{
    using System;
    using System.Data;
    using System.Data.SQLite;
    using Canvas.Common.Common;
    using CanvasDAL.Properties;

    public class SqLiteBaseRepository
    {
        /// <summary>
        /// Read once, when the class is first used, from the application settings, and placed in
        /// every connection string built below.
        /// </summary>
        private static string _password = Settings.Default.DB_PASSWORD;

#pragma warning disable 1702
        private static string _license =
            "YOUR_SQLCIPHER_LICENSE_KEY";
#pragma warning restore 1702

        /// <summary>
        /// Path of the database file
        /// </summary>
        protected static string DbFile
        {
            get { return AppEnv.DBFilePath; }
        }

        /// <summary>
        /// Returns a open raw SQLiteConnection object.
        /// </summary>
        protected static SQLiteConnection NewConnection()
        {
            SQLiteConnection conn = null;
            try
            {
                conn =
                    new SQLiteConnection("Data Source=" + DbFile + ";" +
                                         "foreign keys=true; PRAGMA synchronous=off; PRAGMA journal_mode=WAL;" +
                                         "Password=" + _password +
                                         ";SetDefaults=false;");
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                }

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = $"PRAGMA cipher_license = '{_license}';";
                    cmd.ExecuteScalar();
                }

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA cipher_version;";
                    cmd.ExecuteScalar();
                    cmd.CommandText = "PRAGMA cipher_fips_status;";
                    cmd.ExecuteScalar();
                    // The results of cipher_version and cipher_fips_status are read and discarded.
                    // cipher_migrate upgrades, in place, a file written in an older SQLCipher
                    // format.
                    cmd.CommandText = "PRAGMA cipher_migrate;";
                    cmd.ExecuteScalar();
                }

                return conn;
            }
            catch (Exception ex)
            {
                // A failure is shown in a Windows Forms message box and is not rethrown. The
                // method then returns whatever conn holds: null if construction failed, or a
                // connection whose setup did not finish.
                System.Windows.Forms.MessageBox.Show(ex.Message, "SQLiteConnection error,");
            }

            return conn;
        }
    }
}
