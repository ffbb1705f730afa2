/*
 * Builds a new SQLite file in the temp folder for each instance, loads the schema and the given
 * scripts into it, runs the report on it and reads the results back as text. Ejecutar and Filas
 * each open their own connection on the file named by ruta. Informe points both report connections
 * at that same file, so the report reads the test rows and writes its tables where Filas looks.
 * Dispose clears the connection pools before deleting the file, so no pooled connection still
 * holds it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Utilidades;

namespace Listados_Caja_Ventas_Tpv.Tests
{
    /// <summary>
    /// A SQLite file made from src/BaseDatos.sql and the given rows, and the report run on it as a
    /// caller runs it.
    /// </summary>
    public sealed class BaseDePrueba : IDisposable
    {
        /// <summary>
        /// This column order fixes the order of the COLUMN=value pairs that Filas writes for each
        /// listing row.
        /// </summary>
        public const string Listado = "SELECT ARTICULO, GRUPO, IMPORTE, IMPORTE2, IMPORTE3, IMPORTE4, GRUPO2, GRUPO3, GRUPO4 FROM TEMP_LISTADOCAJA";
        public const string Resultado = "SELECT * FROM TEMP_RESULTADO";
        /// <summary>
        /// Read once, from the test output folder, and passed to the constructor as scripts.
        /// </summary>
        public static readonly string Familias = Leer("Familias.sql");
        public static readonly string Datos = Leer("Datos.sql");

        /// <summary>
        /// A new GUID per instance gives each test its own file, so no test sees another's rows.
        /// </summary>
        private readonly string ruta = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");

        public BaseDePrueba(params string[] sql)
        {
            // The schema runs first so that the given scripts find its tables; they then run in
            // the order given.
            Ejecutar(Leer("BaseDatos.sql"));
            foreach (string texto in sql)
                Ejecutar(texto);
        }

        private static string Leer(string fichero)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, fichero));
        }

        private SqliteConnection Abrir()
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=" + ruta);
            conexion.Open();
            return conexion;
        }

        private void Ejecutar(string sql)
        {
            using (SqliteConnection conexion = Abrir())
                new SqliteCommand(sql, conexion).ExecuteNonQuery();
        }

        /// <summary>
        /// Runs the report for 14/12/2026, every till and employee, after ajustar has set the
        /// caller's fields that the test changes.
        /// </summary>
        public void Informe(Action<Listados_Caja> ajustar = null)
        {
            // The report's connections take only the Data Source from this string, so they open
            // the file Abrir opens.
            string cadena = "Provider=SQLOLEDB;Data Source=" + ruta;
            Listados_Caja listado = new Listados_Caja
            {
                conexion = new ConexionBD(cadena),
                conexionTemporal = new ConexionBD(cadena),
                cPosGEN = cadena,
                StartDay = new DateTime(2026, 12, 14),
                EndDay = new DateTime(2026, 12, 14),
                codCaja = -1,
                sqlcaja = "[TODAS]",
                vCaja = "TODAS",
            };
            // Runs after the defaults so that it can override any of them.
            ajustar?.Invoke(listado);
            Ejecutar("DELETE FROM TEMP_LISTADOCAJA; DELETE FROM TEMP_RESULTADO;");
            listado.CrearListadoCajaDiariaGeneralxEmpleados();
        }

        /// <summary>
        /// The rows of a query, one string a row, as COLUMN=value pairs of the columns not NULL.
        /// </summary>
        public string[] Filas(string sql)
        {
            using (SqliteConnection conexion = Abrir())
            using (SqliteDataReader lector = new SqliteCommand(sql, conexion).ExecuteReader())
            {
                List<string> filas = new List<string>();
                // Doubles print with at most two decimals, so 96.8000001 reads 96.8.
                while (lector.Read())
                    filas.Add(string.Join(" ", Enumerable.Range(0, lector.FieldCount).Where(i => !lector.IsDBNull(i)).Select(i => lector.GetName(i) + "=" + (lector.GetValue(i) is double numero ? numero.ToString("0.##", CultureInfo.InvariantCulture) : lector.GetValue(i)))));
                return filas.ToArray();
            }
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            File.Delete(ruta);
        }
    }
}
