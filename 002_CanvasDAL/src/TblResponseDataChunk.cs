/*
 * Reads and writes ResponseDataChunk, where a response data item's content is kept as an ordered
 * run of text chunks. Each chunk has a data ID, content GUID, index, last flag, response GUID and
 * multi index. Every method uses the shared connection from CanvasDCDatabase and lets
 * SQLiteException reach the caller. Fetches sort by content GUID and then index, so a reader can
 * join each content's chunks in order up to the row whose last flag is 1. SaveResponseDataChunks
 * replaces a content's chunks, and the other methods copy or delete chunks by data ID or response
 * GUID.
 */
namespace CanvasDAL
{
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using Canvas.Common.Common;
    using CanvasDAL.BaseRepository;

    /// <summary>
    /// this class contains the table functions, table structures, and data
    /// access layer for the ResponseDataChunk table
    /// </summary>
    public class TblResponseDataChunk : SqLiteBaseRepository
    {
        /// <summary>
        /// Returns the chunks of every response whose ResponseStatus is 1, 2 or 3. The inner joins
        /// add RespDataEntryID from ResponseData and drop any chunk whose data ID or response GUID
        /// has no matching row.
        /// </summary>
        public static DataTable FetchAllPendingChunks()
        {
            DataTable dt = new DataTable();
            try
            {
				SQLiteConnection cnn = CanvasDCDatabase.GetConnection();
                string sql =
                    "SELECT rdc.RespChunkRespDataID, rd.RespDataEntryID, rdc.RespChunkContentGUID,rdc.RespChunkIndex, rdc.RespChunkLast, rdc.RespChunkData, "
                    +
                    "rdc.RespChunkResponseGUID, rdc.RespChunkMultiIndex FROM ResponseDataChunk rdc join ResponseData rd on rdc.RespChunkRespDataID = "
                    +
                    "rd.RespDataID join Response on Response.ResponseID = rdc.RespChunkResponseGUID where Response.ResponseStatus in (1,2,3) " +
                    "order by rdc.RespChunkContentGUID, rdc.RespChunkIndex";

                using (SQLiteCommand mycommand = new SQLiteCommand(sql, cnn))
                {
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
            }
            catch (SQLiteException) {
                // Rethrowing keeps the exception and its stack trace, so callers see the failure
                // rather than an empty table.
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Returns the chunks of one response, joined to ResponseData on the data ID to add
        /// RespDataEntryID. Chunks with no matching data row are left out.
        /// </summary>
        public static DataTable FetchResponseChunks(string responseID)
        {
            DataTable dt = new DataTable();
            try
            {
                SQLiteConnection cnn = CanvasDCDatabase.GetConnection();
                string sql = "SELECT rdc.RespChunkRespDataID, rd.RespDataEntryID, rdc.RespChunkContentGUID,"
                                  + "rdc.RespChunkIndex, rdc.RespChunkLast, rdc.RespChunkData, rdc.RespChunkResponseGUID, "
                                  + "rdc.RespChunkMultiIndex FROM ResponseDataChunk rdc join ResponseData rd on "
                                  + "rdc.RespChunkRespDataID = rd.RespDataID where RespChunkResponseGUID= @responseID "
                    + "order by rdc.RespChunkContentGUID, rdc.RespChunkIndex";
                using (SQLiteCommand mycommand = new SQLiteCommand(sql, cnn))
                {
                    mycommand.Parameters.AddWithValue("@responseID", responseID);
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
            }
            catch (SQLiteException) {
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Unlike the other fetches, this joins on the content GUID. Each chunk therefore appears
        /// once per ResponseData row sharing that GUID: two such rows and three chunks give six
        /// rows.
        /// </summary>
        public static DataTable FetchResponseDataChunks(string responseDataContentGUID)
        {
            DataTable dt = new DataTable();
            try
            {
                SQLiteConnection cnn = CanvasDCDatabase.GetConnection();
                string sql = "SELECT rdc.RespChunkRespDataID, rd.RespDataEntryID, rdc.RespChunkContentGUID,"
                                  + "rdc.RespChunkIndex, rdc.RespChunkLast, rdc.RespChunkData, rdc.RespChunkResponseGUID, "
                                  + "rdc.RespChunkMultiIndex FROM ResponseDataChunk rdc join ResponseData rd on "
                                  + "rdc.RespChunkContentGUID = rd.RespDataContentGUID where "
                                  + "RespChunkContentGUID= @responseDataContentGUID order by rdc.RespChunkContentGUID, rdc.RespChunkIndex";
                using (SQLiteCommand mycommand = new SQLiteCommand(sql, cnn))
                {
                    mycommand.Parameters.AddWithValue("@responseDataContentGUID", responseDataContentGUID);
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
            }
            catch (SQLiteException)
            {
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Reads the chunk table alone, so no join drops rows, but the result has no
        /// RespDataEntryID column.
        /// </summary>
        public static DataTable FetchResponseDataChunksForDataID(string responseDataID)
        {
            DataTable dt = new DataTable();
            try
            {
                SQLiteConnection cnn = CanvasDCDatabase.GetConnection();
                string sql = "SELECT RespChunkRespDataID, RespChunkContentGUID,"
                                  + "RespChunkIndex, RespChunkLast, RespChunkData, RespChunkResponseGUID, "
                                  + "RespChunkMultiIndex FROM ResponseDataChunk where "
                                  + "RespChunkRespDataID = @responseDataID order by RespChunkContentGUID, RespChunkIndex";
                using (SQLiteCommand mycommand = new SQLiteCommand(sql, cnn))
                {
                    mycommand.Parameters.AddWithValue("@responseDataID", responseDataID);
                    using (SQLiteDataReader reader = mycommand.ExecuteReader())
                    {
                        dt.Load(reader);
                    }
                }
            }
            catch (SQLiteException)
            {
                throw;
            }

            return dt;
        }

        /// <summary>
        /// Replaces one content's chunks: rows under either GUID are deleted, then each string in
        /// responseChunks becomes one row. The method returns the count from the last statement
        /// run. That is 1 after a successful insert, or the delete count when the list is null or
        /// empty, in which case the content is simply cleared.
        /// </summary>
        public static int SaveResponseDataChunks(string responseID, string responseDataID, 
            string responseContentGUID, string respDataContentGUIDTemp, List<string> responseChunks, long multiphotoindex)
        {
            int rowsAffected = -1;

            SQLiteConnection cnn = CanvasDCDatabase.GetConnection();
            // The delete and the inserts share one transaction, so a failed insert keeps the old
            // chunks.
            using (SQLiteTransaction transaction = cnn.BeginTransaction())
            using (SQLiteCommand sqlCmd = new SQLiteCommand(cnn))
            {
                // delete data before saving data
                sqlCmd.CommandText = "DELETE FROM ResponseDataChunk WHERE RespChunkContentGUID = @RespChunkContentGUID " +
                    "or RespChunkContentGUID = @RespDataContentGUIDTemp";
                sqlCmd.Prepare();
                sqlCmd.Parameters.AddWithValue("@RespChunkContentGUID", responseContentGUID);
                sqlCmd.Parameters.AddWithValue("@RespDataContentGUIDTemp", respDataContentGUIDTemp);

                // Rows under respDataContentGUIDTemp are removed too, but new rows are written
                // only under responseContentGUID, so after the save the chunks sit under that one
                // GUID.
                rowsAffected = sqlCmd.ExecuteNonQuery();

                if (rowsAffected != -1 && responseChunks != null)
                {
                    for (int i = 0; i < responseChunks.Count; i++ ) // each string in the list is considered a "chunk"
                    {
                        sqlCmd.CommandText = "INSERT INTO ResponseDataChunk(RespChunkRespDataID, RespChunkContentGUID, "
                            + "RespChunkIndex, RespChunkLast, RespChunkData, RespChunkResponseGUID, RespChunkMultiIndex) VALUES (" +
                                 "@RespChunkRespDataID, @RespChunkContentGUID, @RespChunkIndex, " +
                                 "@RespChunkLast, @RespChunkData, @RespChunkResponseGUID, @RespChunkMultiPhotoIndex)";
                        sqlCmd.Prepare();
                        sqlCmd.Parameters.AddWithValue("@RespChunkRespDataID", responseDataID);
                        sqlCmd.Parameters.AddWithValue("@RespChunkContentGUID", responseContentGUID);
                        sqlCmd.Parameters.AddWithValue("@RespChunkIndex", i);
                        // Indexes count from 0 and only the final chunk is flagged: three chunks
                        // get indexes 0, 1, 2 with RespChunkLast 0, 0, 1.
                        sqlCmd.Parameters.AddWithValue("@RespChunkLast", i == responseChunks.Count-1 ? 1 : 0);
                        sqlCmd.Parameters.AddWithValue("@RespChunkData", responseChunks[i]);
                        sqlCmd.Parameters.AddWithValue("@RespChunkResponseGUID", responseID);
                        // Every chunk written by one call gets the same multiphotoindex value.
                        sqlCmd.Parameters.AddWithValue("@RespChunkMultiPhotoIndex", multiphotoindex);

                        try
                        {
                            rowsAffected = sqlCmd.ExecuteNonQuery();
                        }
                        catch (SQLiteException)
                        {
                            throw;
                        }
                    }
                }
                // Reached only if no statement threw. An exception leaves the using blocks without
                // a commit.
                transaction.Commit();
            }
            return rowsAffected;
        }

        /// <summary>
        /// Deletes every chunk whose data ID matches, whatever its content GUID, and returns the
        /// number of rows removed.
        /// </summary>
        public static int DeleteByResponseDataID(string RespChunkRespDataID, SQLiteConnection conn = null)
        {
            int rowsAffected = -1;
            SQLiteConnection local = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand sqlCmd = new SQLiteCommand(local))
            {
                sqlCmd.CommandText = "DELETE FROM ResponseDataChunk WHERE RespChunkRespDataID = @RespChunkRespDataID";
                sqlCmd.Prepare();
                sqlCmd.Parameters.AddWithValue("@RespChunkRespDataID", RespChunkRespDataID);

                try
                {
                    rowsAffected = sqlCmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }
            return rowsAffected;
        }

        /// <summary>
        /// Copies the chunks of a data item, under the same content GUID, to a data item of another
        /// response, and returns the number of rows copied.
        /// </summary>
        public static int CopyByResponseDataID(string RespChunkRespDataID, string NewRespDataID, string NewResponseGUID)
        {
            // One INSERT ... SELECT copies all matching rows and keeps their content GUID, index,
            // last flag, data and multi index. Only the data ID and response GUID are replaced,
            // and the source rows stay. A source with no chunks gives 0.
            int rowsAffected = -1;
            SQLiteConnection local = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand sqlCmd = new SQLiteCommand(local))
            {
                sqlCmd.CommandText = "INSERT INTO ResponseDataChunk(RespChunkRespDataID, RespChunkContentGUID, RespChunkIndex, RespChunkLast, "
                    + "RespChunkData, RespChunkResponseGUID, RespChunkMultiIndex) SELECT @NewRespDataID, RespChunkContentGUID, RespChunkIndex, "
                    + "RespChunkLast, RespChunkData, @NewResponseGUID, RespChunkMultiIndex FROM ResponseDataChunk "
                    + "WHERE RespChunkRespDataID = @RespChunkRespDataID";
                sqlCmd.Prepare();
                sqlCmd.Parameters.AddWithValue("@RespChunkRespDataID", RespChunkRespDataID);
                sqlCmd.Parameters.AddWithValue("@NewRespDataID", NewRespDataID);
                sqlCmd.Parameters.AddWithValue("@NewResponseGUID", NewResponseGUID);
                rowsAffected = sqlCmd.ExecuteNonQuery();
            }
            return rowsAffected;
        }

        /// <summary>
        /// Deletes the chunks of every data item of one response and returns the number removed; an
        /// unknown GUID gives 0.
        /// </summary>
        public static int DeleteByResponseID(string RespGUID)
        {
            int rowsAffected = -1;
           SQLiteConnection local = CanvasDCDatabase.GetConnection();
            using (SQLiteCommand sqlCmd = new SQLiteCommand(local))
            {
                sqlCmd.CommandText = "DELETE FROM ResponseDataChunk WHERE RespChunkResponseGUID = @RespGUID";
                sqlCmd.Prepare();
                sqlCmd.Parameters.AddWithValue("@RespGUID", RespGUID);

                try
                {
                    rowsAffected = sqlCmd.ExecuteNonQuery();
                }
                catch (SQLiteException)
                {
                    throw;
                }
            }
            return rowsAffected;
        }
    }
}
