/*
 * Runs SQL Server stored procedures through SqlHelper, with one class per configured database.
 * ConexionBDGT reads the BDGTConnectionString entry and ConexionBD reads the
 * EdificarConnectionString entry; otherwise their methods are the same. Select returns the first
 * result table, while Update and Delete run the procedure and discard what it returns. In every
 * method a SqlException's message is copied into the caller's ref error string. Select then
 * swallows the exception and returns null, whereas Update and Delete rethrow it.
 */
using System.Data;
using System.Configuration;
using Microsoft.ApplicationBlocks.Data;
using System.Data.SqlClient;


namespace Edificar10.BD
{
    public class ConexionBDGT
    {
        /// <summary>
        /// Read once, when the object is constructed. If the named entry is absent from the
        /// configuration, the indexer yields null and construction fails with a
        /// NullReferenceException.
        /// </summary>
        private string SqlconString = ConfigurationManager.ConnectionStrings["BDGTConnectionString"].ConnectionString;

        public DataTable Select(string procedimiento, SqlParameter[] Parametros, ref string error)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(SqlconString, CommandType.StoredProcedure, procedimiento, Parametros);
                // Only the first result set is used. A procedure that returns no result set leaves
                // Tables empty, so this index throws instead of reaching the null return below.
                return ds.Tables[0];
            }
            catch (SqlException ex)
            {
                error = ex.Message;
            }
            return null;
        }
        public void Update(string procedimiento, SqlParameter[] Parametros, ref string error)
        {
            try
            {
                SqlHelper.ExecuteDataset(SqlconString, CommandType.StoredProcedure, procedimiento, Parametros);
            }
            catch (SqlException ex)
            {
                error = ex.Message;
                // Because the exception is rethrown after the message is recorded, callers receive
                // both the error text and the exception, and they must catch it themselves.
                throw;
            }
        }
        public void Delete(string procedimiento, SqlParameter[] Parametros, ref string error)
        {
            try
            {
                SqlHelper.ExecuteDataset(SqlconString, CommandType.StoredProcedure, procedimiento, Parametros);
            }
            catch (SqlException ex)
            {
                error = ex.Message;
                throw;
            }

        }

    }
    public class ConexionBD
    {
        private string SqlconString = ConfigurationManager.ConnectionStrings["EdificarConnectionString"].ConnectionString;

        public DataTable Select(string procedimiento, SqlParameter[] Parametros, ref string error)
        {
            try
            {
                DataSet ds = SqlHelper.ExecuteDataset(SqlconString, CommandType.StoredProcedure, procedimiento, Parametros);
                return ds.Tables[0];
            }
            catch (SqlException ex)
            {
                error = ex.Message;
            }
            return null;
        }
        public void Update(string procedimiento, SqlParameter[] Parametros, ref string error)
        {
            try
            {
                SqlHelper.ExecuteDataset(SqlconString, CommandType.StoredProcedure, procedimiento, Parametros);
            }
            catch (SqlException ex)
            {
                error = ex.Message;
                throw;
            }
        }
        public void Delete(string procedimiento, SqlParameter[] Parametros, ref string error)
        {
            try
            {
                SqlHelper.ExecuteDataset(SqlconString, CommandType.StoredProcedure, procedimiento, Parametros);
            }
            catch (SqlException ex)
            {
                error = ex.Message;
                throw;
            }

        }



    }
}
