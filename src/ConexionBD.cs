using System;
using System.Data;
using System.Data.OleDb;

namespace Utilidades
{
    /// <summary>
    /// Runs SQL against the database that an OLE DB connection string names.
    /// </summary>
    public class ConexionBD
    {
        private readonly string cadenaConexion;

        public ConexionBD(string cadenaConexion)
        {
            this.cadenaConexion = cadenaConexion;
        }

        /// <summary>
        /// Runs one statement and returns the rows it changed. A statement that the database
        /// refuses returns -1 instead of raising, and the caller goes on.
        /// </summary>
        public int GrabacionBD(string sql)
        {
            using (OleDbConnection conexion = new OleDbConnection(cadenaConexion))
            {
                try
                {
                    conexion.Open();
                    return new OleDbCommand(sql, conexion).ExecuteNonQuery();
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Runs a query, binding parametros in order to its ? markers, and returns a reader over
        /// the rows, read into memory first. Errors are raised.
        /// </summary>
        public DataTableReader ConsultaBD_DataTableReader(string sql, params object[] parametros)
        {
            using (OleDbConnection conexion = new OleDbConnection(cadenaConexion))
            {
                OleDbCommand comando = new OleDbCommand(sql, conexion);
                foreach (object parametro in parametros)
                    comando.Parameters.AddWithValue("?", parametro);
                DataTable tabla = new DataTable();
                new OleDbDataAdapter(comando).Fill(tabla);
                return tabla.CreateDataReader();
            }
        }
    }
}
