/*
 * Keeps one SQLite connection that the data access classes share. It is created on first use, and
 * foreign key enforcement is switched on for it once.
 */
namespace CanvasDAL.BaseRepository
{
    using System.Data.SQLite;
    using CanvasDAL.Properties;

    public class CanvasDCDatabase : SqLiteBaseRepository
    {
        private static SQLiteConnection _connection;

        private CanvasDCDatabase()
        {
        }

        /// <summary>
        /// Provide some encapsulation and a central point of truth.
        /// </summary>
        public static SQLiteConnection GetConnection()
        {
            if (_connection == null)
            {
                _connection = NewConnection();
                using (SQLiteCommand mycommand =
                    new SQLiteCommand("PRAGMA foreign_keys = ON;", _connection))
                {
                    mycommand.ExecuteNonQuery();
                }
            }
            return _connection;
        }
    }
}
