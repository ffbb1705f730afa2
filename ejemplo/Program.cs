/*
 * Fills Listados_Caja from the arguments, defaulting the optional ones to -1, empty, ESPAÑOL, true
 * and false. It then empties TEMP_LISTADOCAJA and TEMP_RESULTADO so only this run's rows remain,
 * runs the report, and prints each row as name=value pairs. Both connections share one connection
 * string, so the report tables and the shop data are in the same file.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using Listados_Caja_Ventas_Tpv;
using Utilidades;

// Builds the till report by employee on a SQLite file and prints both report tables.
// Arguments: BASE DESDE HASTA [CAJA] [EMPLEADO] [IDIOMA] [IMPUESTOINCLUIDO] [ENCARGOS]
if (args.Length < 3)
{
    Console.Error.WriteLine("uso: BASE DESDE HASTA [CAJA] [EMPLEADO] [IDIOMA] [IMPUESTOINCLUIDO] [ENCARGOS]");
    return 1;
}
string Argumento(int i, string porDefecto) => args.Length > i ? args[i] : porDefecto;

string cadena = "Provider=SQLOLEDB;Data Source=" + args[0];
Listados_Caja listado = new Listados_Caja();
listado.conexion = new ConexionBD(cadena);
listado.conexionTemporal = new ConexionBD(cadena);
listado.cPosGEN = cadena;
// Only the exact form dd/MM/yyyy parses; any other text throws and ends the run.
listado.StartDay = DateTime.ParseExact(args[1], "dd/MM/yyyy", CultureInfo.InvariantCulture);
listado.EndDay = DateTime.ParseExact(args[2], "dd/MM/yyyy", CultureInfo.InvariantCulture);
listado.codCaja = int.Parse(Argumento(3, "-1"));
// The default -1 gives [TODAS] and TODAS; till 2 gives 2 in both.
listado.sqlcaja = listado.codCaja == -1 ? "[TODAS]" : listado.codCaja.ToString();
listado.vCaja = listado.codCaja == -1 ? "TODAS" : listado.codCaja.ToString();
listado.sqlGrupo = Argumento(4, "");
listado.idioma = Argumento(5, "ESPAÑOL");
listado.impuestoincluido = bool.Parse(Argumento(6, "true"));
listado.incluirEncargos = bool.Parse(Argumento(7, "false"));

listado.conexionTemporal.GrabacionBD("DELETE FROM TEMP_LISTADOCAJA");
listado.conexionTemporal.GrabacionBD("DELETE FROM TEMP_RESULTADO");
listado.CrearListadoCajaDiariaGeneralxEmpleados();

foreach (string tabla in new[] { "TEMP_LISTADOCAJA", "TEMP_RESULTADO" })
{
    Console.WriteLine(tabla);
    DataTableReader filas = listado.conexionTemporal.ConsultaBD_DataTableReader("SELECT * FROM " + tabla);
    // Values print with invariant culture, so 60.5 never becomes 60,5.
    while (filas.Read())
        Console.WriteLine(string.Join(" ", Enumerable.Range(0, filas.FieldCount).Select(i => filas.GetName(i) + "=" + Convert.ToString(filas[i], CultureInfo.InvariantCulture))));
}
return 0;
