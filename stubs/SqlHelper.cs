// Stand-in for Microsoft.ApplicationBlocks.Data.SqlHelper (the application block is not served on
// NuGet and SQL Server cannot run here). It runs each stored procedure as the PostgreSQL function
// of the same name through Npgsql, and hands a database error on as a SqlException. A function that
// returns void gives an empty table, as a procedure without a result set does.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Npgsql;
using NpgsqlTypes;

namespace Microsoft.ApplicationBlocks.Data
{
    public static class SqlHelper
    {
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
        {
            var entrada = (commandParameters ?? new SqlParameter[0])
                .Where(p => p != null && p.Direction != ParameterDirection.Output).ToList();
            var argumentos = new List<string>();
            var tabla = new DataTable();
            using (var con = new NpgsqlConnection(connectionString))
            using (var cmd = new NpgsqlCommand { Connection = con })
            {
                for (int i = 0; i < entrada.Count; i++)
                {
                    argumentos.Add("\"" + entrada[i].ParameterName.TrimStart('@').ToLowerInvariant() + "\" => @p" + i);
                    cmd.Parameters.Add(new NpgsqlParameter("p" + i, NpgsqlDbType.Unknown) { Value = Texto(entrada[i].Value) });
                }
                cmd.CommandText = "select * from " + commandText.ToLowerInvariant() + "(" + string.Join(", ", argumentos) + ")";
                try
                {
                    con.Open();
                    using (var lector = cmd.ExecuteReader())
                        if (lector.FieldCount != 1 || lector.GetDataTypeName(0) != "void") tabla.Load(lector);
                }
                catch (NpgsqlException ex)
                {
                    throw Error((ex as PostgresException)?.MessageText ?? ex.Message);
                }
            }
            foreach (SqlParameter p in commandParameters ?? new SqlParameter[0])
            {
                string columna = p?.ParameterName.TrimStart('@').ToLowerInvariant();
                if (p != null && p.Direction != ParameterDirection.Input && tabla.Rows.Count > 0 && tabla.Columns.Contains(columna))
                    p.Value = tabla.Rows[0][columna];
            }
            var ds = new DataSet();
            ds.Tables.Add(tabla);
            return ds;
        }

        private static object Texto(object valor)
        {
            if (valor == null || valor is DBNull) return DBNull.Value;
            if (valor is bool) return (bool)valor ? "true" : "false";
            if (valor is DateTime) return ((DateTime)valor).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return Convert.ToString(valor, CultureInfo.InvariantCulture);
        }

        // SqlException has no public constructor: one is made empty and given the message.
        private static SqlException Error(string mensaje)
        {
            var ex = (SqlException)FormatterServices.GetUninitializedObject(typeof(SqlException));
            typeof(Exception).GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ex, mensaje);
            return ex;
        }
    }
}
