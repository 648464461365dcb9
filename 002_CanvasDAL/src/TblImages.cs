/*
 * Stores images as strings in the Images table, keyed by ImageID. Save works as a replace: it
 * first deletes any row with the same positive ID through Delete, then inserts the new row. Fetch
 * drops SQLite errors and returns whatever it had loaded, while Save, Update and Delete let those
 * errors reach the caller.
 */
using System.Data;
using System.Data.SQLite;
using CanvasDAL.BaseRepository;
using Canvas.Common;


namespace CanvasDAL
{
    public class TblImages : SqLiteBaseRepository
    {
        #region Queries
        /// <summary>
        /// Fetch 
        /// </summary>
        /// <param name="ImageId">ImageId</param>
        public static DataTable Fetch(long? ImageId)
        {
            DataTable dbDataTableObj = new DataTable(); // create an object of type DataTable/
            try
            {
                 SQLiteConnection conn = CanvasDCDatabase.GetConnection();
					
				string commandText = "SELECT * FROM Images WHERE ImageId = @ImageId";
				// A null ImageId loads every image.
				if (!ImageId.HasValue)
				{
					commandText = "SELECT * FROM Images";
				}
				using (SQLiteCommand cmd = new SQLiteCommand(commandText, conn))
				{
					if (ImageId.HasValue)
					{
						cmd.Parameters.AddWithValue("@ImageId", ImageId.Value);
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

            // After a SQLite error the table is returned as loaded so far, and no error is
            // signalled to the caller.
            return dbDataTableObj;
        }

        #endregion

 
        #region Insert
        public static int Save(long ImageID, int ImageVersion, string ImageString)
        {
            int resultID = -1;
			// The delete runs before the length check, so an empty ImageString still removes the
			// stored image: Save(7, 1, "") deletes image 7 and returns -1 without inserting. A
			// null ImageString throws at the Length check, after that delete has run. IDs of 0 or
			// below skip the delete.
			if (ImageID > 0)
			{
				//first delete the duplicate image from local Database. 
				Delete(ImageID);
			}

			if (ImageString.Length > 0)
			{
				using (var command = new SQLiteCommand(CanvasDCDatabase.GetConnection()))
				{
					command.CommandText = "INSERT INTO Images(ImageID,ImageVersion,ImageString)" +
					" VALUES (@ImageID,@ImageVersion,@ImageString)";

					command.Prepare();
					command.Parameters.AddWithValue("@ImageID", ImageID);
					command.Parameters.AddWithValue("@ImageVersion", ImageVersion);
					command.Parameters.AddWithValue("@ImageString", ImageString);

					try
					{
						resultID = command.ExecuteNonQuery(); // if 1 means one successfully  inserted 
					}
					catch (SQLiteException)
					{
						throw;
					}
				}
			}

            return resultID;
        }
        #endregion


        #region Update
        /// <summary>
        /// Replaces only ImageString; the ImageVersion argument is not written. Returns 0 when no
        /// image has that ID.
        /// </summary>
        public static int Update(long ImageID, int ImageVersion, string ImageString)
        {
            int resultID = -1;

            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
			
            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "UPDATE Images SET ImageString = @ImageString WHERE ImageID = @ImageID";

                command.Prepare();
                command.Parameters.AddWithValue("@ImageString", ImageString);
				command.Parameters.AddWithValue("@ImageID", ImageID);
				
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
        /// Returns 0 when no image has that ID; Save calls this and ignores the count, so a missing
        /// image does not stop the insert.
        /// </summary>
        public static int Delete(long ImageID)
        {
            int resultID = -1;

            SQLiteConnection conn = CanvasDCDatabase.GetConnection();
            
            using (var command = new SQLiteCommand(conn))
            {
                command.CommandText = "DELETE FROM Images WHERE ImageID = @ImageID";

                command.Prepare();
                command.Parameters.AddWithValue("@ImageID", ImageID);
				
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
