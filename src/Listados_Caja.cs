/*
 * Builds the data for a caja listing by vendor over the StartDay to EndDay range, in two report
 * tables: per-key amount rows in TEMP_LISTADOCAJA and single-figure totals in TEMP_RESULTADO. A
 * fixed sequence of SQL aggregations runs over the VENTA, DEVOLUCIONES, ABONOS and ENCARGOS lines
 * and their payments, each narrowed by till (codCaja) and vendor text (sqlGrupo). The results
 * collect in an in-memory DataTable keyed on its articulo column, and successive blocks fill four
 * amount columns: importe, importe2, importe3 and importe4. That table goes back to the database
 * in one adapter Update. Cash figures gathered along the way feed a till total. Order matters: the
 * NULL amounts are zeroed only after the Update, and the total is set on TEMP_RESULTADO before the
 * marker and label rows are inserted.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Utilidades;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Listados_Caja_Ventas_Tpv
{
    public partial class Listados_Caja
    {

        /// <summary>
        /// Takes no parameters; every filter comes from class members: the period bounds StartDay
        /// and EndDay, codCaja, sqlGrupo, sqlcaja, impuestoincluido, incluirEncargos and idioma.
        /// The work runs in this order: family totals into importe, invoiced totals and payments
        /// into importe2, TIPO 'E' movements into importe3, TIPO 'S' movements into importe4, then
        /// the scalar cash totals, the Update, the TEMP_RESULTADO rows, and the translated labels
        /// when the language is not ESPAÑOL. Each block builds its SQL by appending AND clauses to
        /// a base SELECT and only adds GROUP BY and ORDER BY at the end.
        /// </summary>
        public void CrearListadoCajaDiariaGeneralxEmpleados()
        {
            // These locals hold the single-figure totals for the till balance. Each stays 0 when
            // its query returns no row or a NULL sum, so a missing source simply drops out of the
            // final formula.
            double salidaefectivo = 0;
            double descuentos = 0;
            double intereses = 0;
            double entradaefectivo = 0;
            // aperturacaja and cierrecaja are read only for a one-day listing and otherwise stay 0
            // in the total.
            double aperturacaja = 0;
            double cierrecaja = 0;
            double entregacliente = 0;
            double vueltacliente = 0;
            // Single quotes are doubled so the vendor text can sit inside the quoted SQL literals
            // below. For example, A'B becomes A''B. Every vendor filter uses this copy, and the
            // raw sqlGrupo is kept for the emptiness checks.
            string grupoSql = Strings.Replace(sqlGrupo, "'", "''");
            // Two lock statements go through conexionTemporal, share mode first and then exclusive
            // mode, both on LINEASVENTA. The SELECT queries later in the method run on conexion
            // instead.
            conexionTemporal.GrabacionBD("SET LOCK TABLE LINEASVENTA IN SHARE MODE");
            conexionTemporal.GrabacionBD("SET LOCK TABLE LINEASVENTA IN EXCLUSIVE MODE");
            // dSTARTotal is the working copy of TEMP_LISTADOCAJA. Every block below appends rows
            // to it or updates rows in it, and nothing reaches the table until the single Update
            // near the end. If an exception is thrown before that point, none of the rows built
            // here are written.
            DataTable dSTARTotal = new DataTable();
            // The adapter works on cPosGEN, a different connection from the conexion used for the
            // report queries.
            OleDbDataAdapter ad_SQL = new OleDbDataAdapter("SELECT * FROM TEMP_LISTADOCAJA", cPosGEN);
            OleDbCommandBuilder cb = new OleDbCommandBuilder(ad_SQL);
            // GetInsertCommand(true) names the parameters after the source columns. The adapter
            // uses this command for the rows added here when Update runs.
            ad_SQL.InsertCommand = cb.GetInsertCommand(true);
            // Fill also gives the empty DataTable its columns. NewRow and the named column
            // indexers below depend on them, so Fill must run before the first row is built. Any
            // rows already in TEMP_LISTADOCAJA are loaded too and take part in the articulo
            // lookups.
            ad_SQL.Fill(dSTARTotal);

            // ventas por familias
            string sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASVENTA.IMPORTE * ((100 - LINEASVENTA.DESCUENTO) / 100)) AS TOTALBRUTO, SUM(ROUND(((LINEASVENTA.IMPORTE * ((100 - LINEASVENTA.DESCUENTO) / 100) / (1 + (LINEASVENTA.IVA / 100)))) * (LINEASVENTA.IVA / 100), 2)) AS IVA, SUM(((IMPORTE * ((100 - DESCUENTO) / 100))) + (IMPORTE * ((100 - DESCUENTO) / 100) - FAMILIAS.COSTO) - ((((IMPORTE * ((100 - DESCUENTO) / 100) / (1 + LINEASVENTA.IVA / 100)) * ((((((LINEASVENTA.IVA / 100) + 1) * 100) - 100) + (((((LINEASVENTA.IVA / 100) + 1) * 100) - 100) * ArticulosFamilias.TipoGenerarPrecio)) / 100 / (1 + (((LINEASVENTA.IVA / 100) + 1) * 100) / 100)))) - ((((IMPORTE * ((100 - DESCUENTO) / 100) / (1 + LINEASVENTA.IVA / 100)) * ((((((LINEASVENTA.IVA / 100) + 1) * 100) - 100) + 20) / 100 / (1 + (((LINEASVENTA.IVA / 100) + 1) * 100) / 100)))))) + ((((IMPORTE * ((100 - DESCUENTO) / 100) / (1 + LINEASVENTA.IVA / 100)) * ((((((LINEASVENTA.IVA / 100) + 1) * 100) - 100) + 20) / 100 / (1 + (((LINEASVENTA.IVA / 100) + 1) * 100) / 100)))))) AS TOTALBENEFICIO, FAMILIAS.N2 FROM ARTICULOS ARTICULOS INNER JOIN LINEASVENTA LINEASVENTA ON ARTICULOS.CODARTICULO = LINEASVENTA.CODARTICULO INNER JOIN VENTA VENTA ON LINEASVENTA.NUMSERIE = VENTA.NUMSERIE AND LINEASVENTA.NUMFACTURA = VENTA.NUMFACTURA AND LINEASVENTA.FECHA = VENTA.FECHA INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON ARTICULOS.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN N3 N3 ON ARTICULOSFAMILIAS.N3 = N3.CODIGONIVEL3 INNER JOIN N2 N2 ON N3.CODIGONIVEL2 = N2.CODIGONIVEL2 INNER JOIN N1 N1 ON N2.CODIGONIVEL1 = N1.CODIGONIVEL1 INNER JOIN BASEIMPUESTOS BASEIMPUESTOS ON LINEASVENTA.FECHA = BASEIMPUESTOS.FECHA AND LINEASVENTA.NUMFACTURA = BASEIMPUESTOS.NUMFACTURA AND LINEASVENTA.NUMSERIE = BASEIMPUESTOS.NUMSERIE INNER JOIN FAMILIAS FAMILIAS ON N2.CODIGONIVEL2 = FAMILIAS.CODIGONIVEL2 WHERE LINEASVENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND LINEASVENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            // The default query sums the discounted line amount with tax. When impuestoincluido is
            // false, this replacement divides each line by 1 + IVA/100. Example: IMPORTE 121,
            // DESCUENTO 10 and IVA 21 give 121 × 90/100 = 108.9 with tax, or 108.9 / 1.21 = 90
            // without. The replacement selects MAX(LINEASVENTA.IVA), the rate, as IVA, while the
            // default query's IVA column is a summed rounded tax amount. Whichever one runs, that
            // column becomes the row key.
            if (impuestoincluido == false)
            {
                sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASVENTA.IMPORTE * ((100 - LINEASVENTA.DESCUENTO) / 100) / (1 + (LINEASVENTA.IVA / 100))) AS TOTALBRUTO, MAX(LINEASVENTA.IVA) AS IVA, FAMILIAS.N2 FROM LINEASVENTA LINEASVENTA INNER JOIN VENTA VENTA ON LINEASVENTA.NUMSERIE = VENTA.NUMSERIE AND LINEASVENTA.NUMFACTURA = VENTA.NUMFACTURA AND LINEASVENTA.FECHA = VENTA.FECHA INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASVENTA.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE LINEASVENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND LINEASVENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            }
            // A codCaja of -1 or lower keeps every till. Any code from 0 up adds a CODCAJA
            // equality, joined with AND after the date range.
            if (codCaja > -1)
            {
                sql = sql + " AND VENTA.CODCAJA = " + Conversions.ToString(codCaja);
            }
            // An empty or null sqlGrupo leaves the vendor filter off. Otherwise a sale counts when
            // any one of the three vendor columns equals the escaped text.
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (VENTA.CODVENDEDOR = '" + grupoSql + "' OR VENTA.CODVENDEDOR2 = '" + grupoSql + "' OR VENTA.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            // GROUP BY and ORDER BY are added last because the filters above keep extending the
            // WHERE clause. Rows arrive in FAMILIAS.DORDEN then N2 order, which is also the order
            // in which new rows are appended to the DataTable.
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            // tReader is reused by every later query. Each reassignment replaces the previous
            // reader once its loop has read it to the end.
            var tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                // Sales rows are appended with no lookup, one per family group. This block can
                // therefore leave several rows that share the same articulo key.
                DataRow nRow = dSTARTotal.NewRow();
                // Every row created in this method gets the same four header values: vCaja,
                // espacio and the two period bounds.
                nRow["codcaja"] = vCaja;
                nRow["fecha"] = espacio;
                nRow["FECHAINICIAL"] = StartDay;
                nRow["FECHAFINAL"] = EndDay;
                // The IVA value stored in articulo is the key that every later block searches with
                // DataTable.Select.
                nRow["articulo"] = tReader["IVA"];
                // An IVA value of -1 labels the row INTERNET, and any other value uses the family
                // code N2 as its group. ConditionalCompareObjectEqual compares by value across
                // numeric types, so a decimal -1 matches as well.
                if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                    nRow["grupo"] = "INTERNET";
                else
                    nRow["grupo"] = tReader["N2"];
                nRow["importe"] = tReader["TOTALBRUTO"];
                dSTARTotal.Rows.Add(nRow);
            }

            // familias con devoluciones
            sql = "SELECT FAMILIAS.INTERNET, SUM(DEVOLUCIONES.IMPORTE * ((100 - DEVOLUCIONES.DESCUENTO) / 100)) AS TOTALBRUTO, SUM(ROUND(((DEVOLUCIONES.IMPORTE * ((100 - DEVOLUCIONES.DESCUENTO) / 100) / (1 + (DEVOLUCIONES.IVA / 100)))) * (DEVOLUCIONES.IVA / 100), 2)) AS IVA, SUM((IMPORTE * ((100 - DESCUENTO) / 100)) - FAMILIAS.COSTO - ((((IMPORTE * ((100 - DESCUENTO) / 100) / (1 + IVA / 100)) * ((((((IVA / 100) + 1) * 100) - 100) + (((((IVA / 100) + 1) * 100) - 100) * ArticulosFamilias.TipoGenerarPrecio)) / 100 / (1 + (((IVA / 100) + 1) * 100) / 100)))) - ((((IMPORTE * ((100 - DESCUENTO) / 100) / (1 + IVA / 100)) * ((((((DEVOLUCIONES.IVA / 100) + 1) * 100) - 100) + 20) / 100 / (1 + (((DEVOLUCIONES.IVA / 100) + 1) * 100) / 100)))))) + ((((IMPORTE * ((100 - DESCUENTO) / 100) / (1 + IVA / 100)) * ((((((DEVOLUCIONES.IVA / 100) + 1) * 100) - 100) + 20) / 100 / (1 + (((DEVOLUCIONES.IVA / 100) + 1) * 100) / 100)))))) AS TOTALBENEFICIO, FAMILIAS.N2 FROM ARTICULOS ARTICULOS INNER JOIN DEVOLUCIONES DEVOLUCIONES ON ARTICULOS.CODARTICULO = DEVOLUCIONES.CODARTICULO INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON ARTICULOS.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN N3 N3 ON ARTICULOSFAMILIAS.N3 = N3.CODIGONIVEL3 INNER JOIN N2 N2 ON N3.CODIGONIVEL2 = N2.CODIGONIVEL2 INNER JOIN N1 N1 ON N2.CODIGONIVEL1 = N1.CODIGONIVEL1 INNER JOIN BASEIMPUESTOS BASEIMPUESTOS ON DEVOLUCIONES.FECHA = BASEIMPUESTOS.FECHA AND DEVOLUCIONES.NUMFACTURA = BASEIMPUESTOS.NUMFACTURA AND DEVOLUCIONES.NUMSERIE = BASEIMPUESTOS.NUMSERIE INNER JOIN FAMILIAS FAMILIAS ON N2.CODIGONIVEL2 = FAMILIAS.CODIGONIVEL2 WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            // Returns follow the same pattern as sales. They have their own tax-excluded variant,
            // which divides by 1 + DEVOLUCIONES.IVA/100 and joins FAMILIAS directly on N2.
            if (impuestoincluido == false)
            {
                sql = "SELECT FAMILIAS.INTERNET, SUM(DEVOLUCIONES.IMPORTE * ((100 - DEVOLUCIONES.DESCUENTO) / 100) / (1 + (DEVOLUCIONES.IVA / 100))) AS TOTALBRUTO, MAX(DEVOLUCIONES.IVA) AS IVA, FAMILIAS.N2 FROM DEVOLUCIONES DEVOLUCIONES INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON DEVOLUCIONES.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            }
            if (codCaja > -1)
            {
                sql = sql + " AND DEVOLUCIONES.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (DEVOLUCIONES.CODVENDEDOR = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR2 = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                // Return groups are appended as separate rows with their sum as given, not
                // negated, and without looking for an existing row with the same key.
                DataRow nRow = dSTARTotal.NewRow();
                nRow["codcaja"] = vCaja;
                nRow["fecha"] = espacio;
                nRow["FECHAINICIAL"] = StartDay;
                nRow["FECHAFINAL"] = EndDay;
                nRow["articulo"] = tReader["IVA"];
                // Only in this block does the -1 label depend on FacturasPeruChile: INTERNET when
                // it is true, VENTA WEB when it is false.
                if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                    nRow["grupo"] = Interaction.IIf(FacturasPeruChile, "INTERNET", "VENTA WEB");
                else
                    nRow["grupo"] = tReader["N2"];
                nRow["importe"] = tReader["TOTALBRUTO"];
                dSTARTotal.Rows.Add(nRow);
            }

            // familias con abonos
            sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASABONO.IMPORTE * ((100 - LINEASABONO.DESCUENTO) / 100)) AS TOTALBRUTO, MAX(LINEASABONO.IVA) AS IVA, FAMILIAS.N2 FROM LINEASABONO LINEASABONO INNER JOIN ABONOS ABONOS ON LINEASABONO.NUMSERIE = ABONOS.NUMSERIE AND LINEASABONO.NUMABONO = ABONOS.NUMABONO INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASABONO.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE ABONOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ABONOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            // Abono lines have no tax-excluded variant, so their TOTALBRUTO keeps tax whatever
            // impuestoincluido says. They are matched to existing rows rather than always
            // appended.
            if (codCaja > -1)
            {
                sql = sql + " AND ABONOS.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (ABONOS.CODVENDEDOR = '" + grupoSql + "' OR ABONOS.CODVENDEDOR2 = '" + grupoSql + "' OR ABONOS.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                // The filter text is built from the reader's IVA value, for example articulo='21',
                // so the match depends on that value's text form.
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                // A merge happens only on exactly one match. With no row, or with two or more rows
                // already carrying the key (possible after the sales and returns blocks), a new
                // row is added instead.
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    // An abono reduces the matched amount. A sales row of 100 with a 30 abono
                    // under the same key becomes 70.
                    nRow["importe"] = Operators.SubtractObject(nRow["importe"], tReader["TOTALBRUTO"]);
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    // With no single match, the abono opens its own row holding the negated sum,
                    // for example -30.
                    nRow["importe"] = Operators.NegateObject(tReader["TOTALBRUTO"]);
                    dSTARTotal.Rows.Add(nRow);
                }
            }

            // familias con encargos
            if (incluirEncargos)
            {
                // Encargo lines are read only when incluirEncargos is set. They have no
                // tax-excluded variant and add to importe, so an encargo of 40 on a row holding 70
                // gives 110.
                sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASENCARGO.IMPORTE * ((100 - LINEASENCARGO.DESCUENTO) / 100)) AS TOTALBRUTO, MAX(LINEASENCARGO.IVA) AS IVA, FAMILIAS.N2 FROM LINEASENCARGO LINEASENCARGO INNER JOIN ENCARGOS ENCARGOS ON LINEASENCARGO.NUMENCARGO = ENCARGOS.NUMENCARGO INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASENCARGO.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE ENCARGOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ENCARGOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
                if (codCaja > -1)
                {
                    sql = sql + " AND ENCARGOS.CODCAJA = " + Conversions.ToString(codCaja);
                }
                if (!string.IsNullOrEmpty(sqlGrupo))
                {
                    sql = sql + " AND (ENCARGOS.CODVENDEDOR = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR2 = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR3 = '" + grupoSql + "')";
                }
                sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
                tReader = conexion.ConsultaBD_DataTableReader(sql);
                while (tReader.Read())
                {
                    DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                    if (filterresult.Count() == 1)
                    {
                        DataRow nRow = filterresult[0];
                        nRow["importe"] = Operators.AddObject(nRow["importe"], tReader["TOTALBRUTO"]);
                    }
                    else
                    {
                        DataRow nRow = dSTARTotal.NewRow();
                        nRow["codcaja"] = vCaja;
                        nRow["fecha"] = espacio;
                        nRow["FECHAINICIAL"] = StartDay;
                        nRow["FECHAFINAL"] = EndDay;
                        nRow["articulo"] = tReader["IVA"];
                        if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                            nRow["grupo"] = "INTERNET";
                        else
                            nRow["grupo"] = tReader["N2"];
                        nRow["importe"] = tReader["TOTALBRUTO"];
                        dSTARTotal.Rows.Add(nRow);
                    }
                }
            }

            // facturas
            sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASVENTA.TOTAL) AS TOTALBRUTO, MAX(LINEASVENTA.IVA) AS IVA, FAMILIAS.N2 FROM LINEASVENTA LINEASVENTA INNER JOIN VENTA VENTA ON LINEASVENTA.NUMSERIE = VENTA.NUMSERIE AND LINEASVENTA.NUMFACTURA = VENTA.NUMFACTURA INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASVENTA.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND VENTA.FACTURADO = 1";
            // Invoiced sales only (VENTA.FACTURADO = 1), summed from LINEASVENTA.TOTAL. This join
            // matches NUMSERIE and NUMFACTURA but not FECHA. The results go into importe2 and
            // grupo2, a second column pair on the same keyed rows, so importe keeps the first
            // block's totals.
            if (impuestoincluido == false)
            {
                sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASVENTA.TOTAL / (1 + LINEASVENTA.IVA / 100)) AS TOTALBRUTO, MAX(LINEASVENTA.IVA) AS IVA, FAMILIAS.N2 FROM LINEASVENTA LINEASVENTA INNER JOIN VENTA VENTA ON LINEASVENTA.NUMSERIE = VENTA.NUMSERIE AND LINEASVENTA.NUMFACTURA = VENTA.NUMFACTURA INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASVENTA.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND VENTA.FACTURADO = 1";
            }
            if (codCaja > -1)
            {
                sql = sql + " AND VENTA.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (VENTA.CODVENDEDOR = '" + grupoSql + "' OR VENTA.CODVENDEDOR2 = '" + grupoSql + "' OR VENTA.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                // The same exactly-one-match rule applies, now against every row the first block
                // created, sales, returns, abonos and encargos alike.
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    // Rows created by the first block still hold DBNull in importe2. IIf swaps it
                    // for 0 before the addition, so the first invoiced amount of 250 simply gives
                    // 250.
                    nRow["importe2"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe2"]), 0, nRow["importe2"]), tReader["TOTALBRUTO"]);
                    // grupo2 is set on both the merge and the create paths, so every row with an
                    // importe2 value carries the Subtotal Facturas label.
                    nRow["grupo2"] = "Subtotal Facturas";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    nRow["importe2"] = tReader["TOTALBRUTO"];
                    nRow["grupo2"] = "Subtotal Facturas";
                    dSTARTotal.Rows.Add(nRow);
                }
            }

            // formas de pago de las ventas
            sql = "SELECT PAGOSVENTA.IDCAJA, PAGOSVENTA.CTIMESTAMP, PAGOSVENTA.CODIGOPERACION, PAGOSVENTA.TOTALAENTREGADO FROM PAGOSVENTA PAGOSVENTA INNER JOIN VENTA VENTA ON PAGOSVENTA.NUMSERIE = VENTA.NUMSERIE AND PAGOSVENTA.NUMFACTURA = VENTA.NUMFACTURA WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            // Payments are not grouped, and the reader yields one row per payment. The
            // tax-excluded variant divides TOTALAENTREGADO by 1 + VENTA.IVA/100. Unlike the line
            // queries, the vendor filter checks only CODVENDEDOR and CODVENDEDOR2.
            if (impuestoincluido == false)
            {
                sql = "SELECT PAGOSVENTA.IDCAJA, PAGOSVENTA.CTIMESTAMP, PAGOSVENTA.CODIGOPERACION, PAGOSVENTA.TOTALAENTREGADO / (1 + VENTA.IVA / 100) AS TOTALAENTREGADO FROM PAGOSVENTA PAGOSVENTA INNER JOIN VENTA VENTA ON PAGOSVENTA.NUMSERIE = VENTA.NUMSERIE AND PAGOSVENTA.NUMFACTURA = VENTA.NUMFACTURA WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            }
            if (codCaja > -1)
            {
                sql = sql + " AND VENTA.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (VENTA.CODVENDEDOR = '" + grupoSql + "' OR VENTA.CODVENDEDOR2 = '" + grupoSql + "')";
            }
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                string descripcion = "";
                long idcaja = Conversions.ToLong(tReader["IDCAJA"]);
                long ctimestamp = Conversions.ToLong(tReader["CTIMESTAMP"]);
                // ObtenerFormaPago returns the key for this payment and writes a description into
                // descripcion through ref. That key is stored in articulo, the same column the
                // IVA-keyed rows use, so a payment key whose text equals an IVA key merges into
                // that row.
                string formapago = FuncionesListados.ObtenerFormaPago(conexion, idcaja, ctimestamp, Conversions.ToString(Interaction.IIf(Information.IsDBNull(tReader["CODIGOPERACION"]), "", tReader["CODIGOPERACION"])), ref descripcion);
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + formapago + "'");
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    // The existing importe2 is read into a double, staying 0 when it is DBNull,
                    // before the payment amount is added to it.
                    double importe = 0;
                    if (!Information.IsDBNull(nRow["importe2"]))
                        importe = Conversions.ToDouble(nRow["importe2"]);
                    nRow["importe2"] = Operators.AddObject(importe, tReader["TOTALAENTREGADO"]);
                    nRow["grupo2"] = "Subtotal Facturas";
                }
                else
                {
                    // A new payment row takes descripcion as its group. On the merge path the
                    // existing group label is left as it was, and descripcion is discarded.
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = formapago;
                    nRow["grupo"] = descripcion;
                    nRow["importe2"] = tReader["TOTALAENTREGADO"];
                    nRow["grupo2"] = "Subtotal Facturas";
                    dSTARTotal.Rows.Add(nRow);
                }
            }

            // devoluciones
            sql = "SELECT FAMILIAS.INTERNET, SUM(DEVOLUCIONES.TOTAL) AS TOTALBRUTO, MAX(DEVOLUCIONES.IVA) AS IVA, FAMILIAS.N2 FROM DEVOLUCIONES DEVOLUCIONES INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON DEVOLUCIONES.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FACTURADO = 1";
            // Invoiced returns (FACTURADO = 1) are read straight from DEVOLUCIONES with no header
            // join. They are added into importe2 like sales, not subtracted.
            if (impuestoincluido == false)
            {
                sql = "SELECT FAMILIAS.INTERNET, SUM(DEVOLUCIONES.TOTAL / (1 + DEVOLUCIONES.IVA / 100)) AS TOTALBRUTO, MAX(DEVOLUCIONES.IVA) AS IVA, FAMILIAS.N2 FROM DEVOLUCIONES DEVOLUCIONES INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON DEVOLUCIONES.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FACTURADO = 1";
            }
            if (codCaja > -1)
            {
                sql = sql + " AND DEVOLUCIONES.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (DEVOLUCIONES.CODVENDEDOR = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR2 = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                // Merging here uses the same DBNull-to-0 guard as the invoiced sales block, so a
                // return of 20 on a row with no importe2 gives 20.
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    nRow["importe2"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe2"]), 0, nRow["importe2"]), tReader["TOTALBRUTO"]);
                    nRow["grupo2"] = "Subtotal Facturas";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    nRow["importe2"] = tReader["TOTALBRUTO"];
                    nRow["grupo2"] = "Subtotal Facturas";
                    dSTARTotal.Rows.Add(nRow);
                }
            }

            // formas de pago de las devoluciones
            sql = "SELECT PAGOSDEVOLUCION.IDCAJA, PAGOSDEVOLUCION.CTIMESTAMP, PAGOSDEVOLUCION.CODIGOPERACION, PAGOSDEVOLUCION.TOTALAENTREGADO FROM PAGOSDEVOLUCION PAGOSDEVOLUCION INNER JOIN DEVOLUCIONES DEVOLUCIONES ON PAGOSDEVOLUCION.NUMSERIE = DEVOLUCIONES.NUMSERIE AND PAGOSDEVOLUCION.NUMFACTURA = DEVOLUCIONES.NUMFACTURA WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            // Return payments go through ObtenerFormaPago like sale payments and are also added to
            // importe2, joined to DEVOLUCIONES on NUMSERIE and NUMFACTURA.
            if (impuestoincluido == false)
            {
                sql = "SELECT PAGOSDEVOLUCION.IDCAJA, PAGOSDEVOLUCION.CTIMESTAMP, PAGOSDEVOLUCION.CODIGOPERACION, PAGOSDEVOLUCION.TOTALAENTREGADO / (1 + DEVOLUCIONES.IVA / 100) AS TOTALAENTREGADO FROM PAGOSDEVOLUCION PAGOSDEVOLUCION INNER JOIN DEVOLUCIONES DEVOLUCIONES ON PAGOSDEVOLUCION.NUMSERIE = DEVOLUCIONES.NUMSERIE AND PAGOSDEVOLUCION.NUMFACTURA = DEVOLUCIONES.NUMFACTURA WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            }
            if (codCaja > -1)
            {
                sql = sql + " AND DEVOLUCIONES.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                // As with sale payments, only two vendor columns are checked here.
                sql = sql + " AND (DEVOLUCIONES.CODVENDEDOR = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR2 = '" + grupoSql + "')";
            }
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                string descripcion = "";
                long idcaja = Conversions.ToLong(tReader["IDCAJA"]);
                long ctimestamp = Conversions.ToLong(tReader["CTIMESTAMP"]);
                string formapago = FuncionesListados.ObtenerFormaPago(conexion, idcaja, ctimestamp, Conversions.ToString(Interaction.IIf(Information.IsDBNull(tReader["CODIGOPERACION"]), "", tReader["CODIGOPERACION"])), ref descripcion);
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + formapago + "'");
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    double importe = 0;
                    if (!Information.IsDBNull(nRow["importe2"]))
                        importe = Conversions.ToDouble(nRow["importe2"]);
                    nRow["importe2"] = Operators.AddObject(importe, tReader["TOTALAENTREGADO"]);
                    nRow["grupo2"] = "Subtotal Facturas";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = formapago;
                    nRow["grupo"] = descripcion;
                    nRow["importe2"] = tReader["TOTALAENTREGADO"];
                    nRow["grupo2"] = "Subtotal Facturas";
                    dSTARTotal.Rows.Add(nRow);
                }
            }

            // abonos
            sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASABONO.TOTAL) AS TOTALBRUTO, MAX(LINEASABONO.IVA) AS IVA, FAMILIAS.N2 FROM LINEASABONO LINEASABONO INNER JOIN ABONOS ABONOS ON LINEASABONO.NUMSERIE = ABONOS.NUMSERIE AND LINEASABONO.NUMABONO = ABONOS.NUMABONO INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASABONO.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE ABONOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ABONOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND ABONOS.FACTURADO = 1";
            // Invoiced abonos have no tax-excluded variant. They subtract from importe2, or start
            // a new row at minus their sum: 250 in importe2 minus a 30 abono leaves 220.
            if (codCaja > -1)
            {
                sql = sql + " AND ABONOS.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (ABONOS.CODVENDEDOR = '" + grupoSql + "' OR ABONOS.CODVENDEDOR2 = '" + grupoSql + "' OR ABONOS.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    nRow["importe2"] = Operators.SubtractObject(Interaction.IIf(Information.IsDBNull(nRow["importe2"]), 0, nRow["importe2"]), tReader["TOTALBRUTO"]);
                    nRow["grupo2"] = "Subtotal Facturas";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    // NegateObject flips the abono sum for a new row, so 30 is stored as -30.
                    nRow["importe2"] = Operators.NegateObject(tReader["TOTALBRUTO"]);
                    nRow["grupo2"] = "Subtotal Facturas";
                    dSTARTotal.Rows.Add(nRow);
                }
            }

            // Invoiced encargos and their payments join importe2 only when incluirEncargos is set.
            // Neither query has a tax-excluded variant.
            if (incluirEncargos)
            {
                // encargos
                sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASENCARGO.TOTAL) AS TOTALBRUTO, MAX(LINEASENCARGO.IVA) AS IVA, FAMILIAS.N2 FROM LINEASENCARGO LINEASENCARGO INNER JOIN ENCARGOS ENCARGOS ON LINEASENCARGO.NUMENCARGO = ENCARGOS.NUMENCARGO INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASENCARGO.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE ENCARGOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ENCARGOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND ENCARGOS.FACTURADO = 1";
                if (codCaja > -1)
                {
                    sql = sql + " AND ENCARGOS.CODCAJA = " + Conversions.ToString(codCaja);
                }
                if (!string.IsNullOrEmpty(sqlGrupo))
                {
                    sql = sql + " AND (ENCARGOS.CODVENDEDOR = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR2 = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR3 = '" + grupoSql + "')";
                }
                sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
                tReader = conexion.ConsultaBD_DataTableReader(sql);
                while (tReader.Read())
                {
                    DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                    if (filterresult.Count() == 1)
                    {
                        DataRow nRow = filterresult[0];
                        // Invoiced encargo amounts are added, using the same DBNull-to-0 start as
                        // the other importe2 blocks.
                        nRow["importe2"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe2"]), 0, nRow["importe2"]), tReader["TOTALBRUTO"]);
                        nRow["grupo2"] = "Subtotal Facturas";
                    }
                    else
                    {
                        DataRow nRow = dSTARTotal.NewRow();
                        nRow["codcaja"] = vCaja;
                        nRow["fecha"] = espacio;
                        nRow["FECHAINICIAL"] = StartDay;
                        nRow["FECHAFINAL"] = EndDay;
                        nRow["articulo"] = tReader["IVA"];
                        if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                            nRow["grupo"] = "INTERNET";
                        else
                            nRow["grupo"] = tReader["N2"];
                        nRow["importe2"] = tReader["TOTALBRUTO"];
                        nRow["grupo2"] = "Subtotal Facturas";
                        dSTARTotal.Rows.Add(nRow);
                    }
                }

                // formas de pago de los encargos
                sql = "SELECT PAGOSENCARGO.IDCAJA, PAGOSENCARGO.CTIMESTAMP, PAGOSENCARGO.CODIGOPERACION, PAGOSENCARGO.TOTALAENTREGADO FROM PAGOSENCARGO PAGOSENCARGO INNER JOIN ENCARGOS ENCARGOS ON PAGOSENCARGO.NUMENCARGO = ENCARGOS.NUMENCARGO WHERE ENCARGOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ENCARGOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
                // Encargo payments are joined to ENCARGOS on NUMENCARGO alone and are added to
                // importe2 without any tax adjustment.
                if (codCaja > -1)
                {
                    sql = sql + " AND ENCARGOS.CODCAJA = " + Conversions.ToString(codCaja);
                }
                if (!string.IsNullOrEmpty(sqlGrupo))
                {
                    sql = sql + " AND (ENCARGOS.CODVENDEDOR = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR2 = '" + grupoSql + "')";
                }
                tReader = conexion.ConsultaBD_DataTableReader(sql);
                while (tReader.Read())
                {
                    string descripcion = "";
                    long idcaja = Conversions.ToLong(tReader["IDCAJA"]);
                    long ctimestamp = Conversions.ToLong(tReader["CTIMESTAMP"]);
                    // A NULL code reaches ObtenerFormaPago as an empty string.
                    string formapago = FuncionesListados.ObtenerFormaPago(conexion, idcaja, ctimestamp, Conversions.ToString(Interaction.IIf(Information.IsDBNull(tReader["CODIGOPERACION"]), "", tReader["CODIGOPERACION"])), ref descripcion);
                    DataRow[] filterresult = dSTARTotal.Select("articulo='" + formapago + "'");
                    if (filterresult.Count() == 1)
                    {
                        DataRow nRow = filterresult[0];
                        // Unlike the sale and return payment blocks, this one folds DBNull to 0
                        // with IIf rather than with a local double. The result is the same.
                        nRow["importe2"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe2"]), 0, nRow["importe2"]), tReader["TOTALAENTREGADO"]);
                        nRow["grupo2"] = "Subtotal Facturas";
                    }
                    else
                    {
                        DataRow nRow = dSTARTotal.NewRow();
                        nRow["codcaja"] = vCaja;
                        nRow["fecha"] = espacio;
                        nRow["FECHAINICIAL"] = StartDay;
                        nRow["FECHAFINAL"] = EndDay;
                        nRow["articulo"] = formapago;
                        nRow["grupo"] = descripcion;
                        nRow["importe2"] = tReader["TOTALAENTREGADO"];
                        nRow["grupo2"] = "Subtotal Facturas";
                        dSTARTotal.Rows.Add(nRow);
                    }
                }
            }

            // totales entregados por los clientes
            sql = "SELECT SUM(VENTA.TOTALNETO) AS TOTALBRUTO FROM VENTA VENTA WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            // entregacliente sums the header totals: TOTALNETO with tax, or TOTALBASE when
            // impuestoincluido is false. The aggregate returns a single row whose sum is NULL when
            // no sale matches, and that NULL is read as 0.
            if (impuestoincluido == false)
            {
                sql = "SELECT SUM(VENTA.TOTALBASE) AS TOTALBRUTO FROM VENTA VENTA WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            }
            if (codCaja > -1)
            {
                sql = sql + " AND VENTA.CODCAJA = " + Conversions.ToString(codCaja);
            }
            // The scalar totals filter on CODVENDEDOR and CODVENDEDOR2 only, never on the third
            // vendor column.
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (VENTA.CODVENDEDOR = '" + grupoSql + "' OR VENTA.CODVENDEDOR2 = '" + grupoSql + "')";
            }
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            if (tReader.Read())
            {
                entregacliente = Conversions.ToDouble(Operators.AddObject(entregacliente, Interaction.IIf(Information.IsDBNull(tReader["TOTALBRUTO"]), 0, tReader["TOTALBRUTO"])));
            }
            // Returns are added to entregacliente, not subtracted, and switch to TOTALBASE under
            // the same flag.
            sql = "SELECT SUM(DEVOLUCIONES.TOTALNETO) AS TOTALBRUTO FROM DEVOLUCIONES DEVOLUCIONES WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            if (impuestoincluido == false)
            {
                sql = "SELECT SUM(DEVOLUCIONES.TOTALBASE) AS TOTALBRUTO FROM DEVOLUCIONES DEVOLUCIONES WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            }
            if (codCaja > -1)
            {
                sql = sql + " AND DEVOLUCIONES.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (DEVOLUCIONES.CODVENDEDOR = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR2 = '" + grupoSql + "')";
            }
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            if (tReader.Read())
            {
                entregacliente = Conversions.ToDouble(Operators.AddObject(entregacliente, Interaction.IIf(Information.IsDBNull(tReader["TOTALBRUTO"]), 0, tReader["TOTALBRUTO"])));
            }
            // Abonos always use TOTALNETO whatever the tax flag says, and are subtracted from
            // entregacliente.
            sql = "SELECT SUM(ABONOS.TOTALNETO) AS TOTALBRUTO FROM ABONOS ABONOS WHERE ABONOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ABONOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            if (codCaja > -1)
            {
                sql = sql + " AND ABONOS.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (ABONOS.CODVENDEDOR = '" + grupoSql + "' OR ABONOS.CODVENDEDOR2 = '" + grupoSql + "')";
            }
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            if (tReader.Read())
            {
                entregacliente = Conversions.ToDouble(Operators.SubtractObject(entregacliente, Interaction.IIf(Information.IsDBNull(tReader["TOTALBRUTO"]), 0, tReader["TOTALBRUTO"])));
            }
            if (incluirEncargos)
            {
                // Encargos are added when included. Example: sales 500, returns 50, abonos 20 and
                // encargos 30 give 500 + 50 - 20 + 30 = 560.
                sql = "SELECT SUM(ENCARGOS.TOTALNETO) AS TOTALBRUTO FROM ENCARGOS ENCARGOS WHERE ENCARGOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ENCARGOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
                if (codCaja > -1)
                {
                    sql = sql + " AND ENCARGOS.CODCAJA = " + Conversions.ToString(codCaja);
                }
                if (!string.IsNullOrEmpty(sqlGrupo))
                {
                    sql = sql + " AND (ENCARGOS.CODVENDEDOR = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR2 = '" + grupoSql + "')";
                }
                tReader = conexion.ConsultaBD_DataTableReader(sql);
                if (tReader.Read())
                {
                    entregacliente = Conversions.ToDouble(Operators.AddObject(entregacliente, Interaction.IIf(Information.IsDBNull(tReader["TOTALBRUTO"]), 0, tReader["TOTALBRUTO"])));
                }
            }

            // descuentos and intereses take their totals from the helper functions.
            // codCaja is passed as text, so "all tills" arrives as "-1". The raw sqlGrupo is
            // passed, not the escaped copy.
            descuentos = FuncionesListados.ObtenerDescuentos(conexion, StartDay, EndDay, Conversions.ToString(codCaja), sqlGrupo);
            intereses = FuncionesListados.ObtenerIntereses(conexion, StartDay, EndDay, Conversions.ToString(codCaja), sqlGrupo);

            // entradas de efectivo
            sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASVENTA.TOTAL) AS TOTALBRUTO, MAX(LINEASVENTA.IVA) AS IVA, FAMILIAS.N2 FROM LINEASVENTA LINEASVENTA INNER JOIN VENTA VENTA ON LINEASVENTA.NUMSERIE = VENTA.NUMSERIE AND LINEASVENTA.NUMFACTURA = VENTA.NUMFACTURA INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASVENTA.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND VENTA.TIPO = 'E'";
            // Movements with TIPO 'E' fill importe3 and grupo3 on the keyed rows. Only this sales
            // query has a tax-excluded variant.
            if (impuestoincluido == false)
            {
                sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASVENTA.TOTAL / (1 + LINEASVENTA.IVA / 100)) AS TOTALBRUTO, MAX(LINEASVENTA.IVA) AS IVA, FAMILIAS.N2 FROM LINEASVENTA LINEASVENTA INNER JOIN VENTA VENTA ON LINEASVENTA.NUMSERIE = VENTA.NUMSERIE AND LINEASVENTA.NUMFACTURA = VENTA.NUMFACTURA INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASVENTA.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND VENTA.TIPO = 'E'";
            }
            if (codCaja > -1)
            {
                sql = sql + " AND VENTA.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (VENTA.CODVENDEDOR = '" + grupoSql + "' OR VENTA.CODVENDEDOR2 = '" + grupoSql + "' OR VENTA.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    nRow["importe3"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe3"]), 0, nRow["importe3"]), tReader["TOTALBRUTO"]);
                    nRow["grupo3"] = "Entradas Efectivo";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    nRow["importe3"] = tReader["TOTALBRUTO"];
                    nRow["grupo3"] = "Entradas Efectivo";
                    dSTARTotal.Rows.Add(nRow);
                }
            }
            // Abono lines with TIPO 'E' subtract from importe3, or open a row at minus their sum.
            sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASABONO.TOTAL) AS TOTALBRUTO, MAX(LINEASABONO.IVA) AS IVA, FAMILIAS.N2 FROM LINEASABONO LINEASABONO INNER JOIN ABONOS ABONOS ON LINEASABONO.NUMSERIE = ABONOS.NUMSERIE AND LINEASABONO.NUMABONO = ABONOS.NUMABONO INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASABONO.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE ABONOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ABONOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND ABONOS.TIPO = 'E'";
            if (codCaja > -1)
            {
                sql = sql + " AND ABONOS.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (ABONOS.CODVENDEDOR = '" + grupoSql + "' OR ABONOS.CODVENDEDOR2 = '" + grupoSql + "' OR ABONOS.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    nRow["importe3"] = Operators.SubtractObject(Interaction.IIf(Information.IsDBNull(nRow["importe3"]), 0, nRow["importe3"]), tReader["TOTALBRUTO"]);
                    nRow["grupo3"] = "Entradas Efectivo";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    nRow["importe3"] = Operators.NegateObject(tReader["TOTALBRUTO"]);
                    nRow["grupo3"] = "Entradas Efectivo";
                    dSTARTotal.Rows.Add(nRow);
                }
            }
            // Return lines with TIPO 'E' are added into importe3. This query has no tax-excluded
            // variant.
            sql = "SELECT FAMILIAS.INTERNET, SUM(DEVOLUCIONES.TOTAL) AS TOTALBRUTO, MAX(DEVOLUCIONES.IVA) AS IVA, FAMILIAS.N2 FROM DEVOLUCIONES DEVOLUCIONES INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON DEVOLUCIONES.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.TIPO = 'E'";
            if (codCaja > -1)
            {
                sql = sql + " AND DEVOLUCIONES.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (DEVOLUCIONES.CODVENDEDOR = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR2 = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    nRow["importe3"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe3"]), 0, nRow["importe3"]), tReader["TOTALBRUTO"]);
                    nRow["grupo3"] = "Entradas Efectivo";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    nRow["importe3"] = tReader["TOTALBRUTO"];
                    nRow["grupo3"] = "Entradas Efectivo";
                    dSTARTotal.Rows.Add(nRow);
                }
            }
            if (incluirEncargos)
            {
                // Encargo lines with TIPO 'E' are added into importe3 only when incluirEncargos is
                // set.
                sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASENCARGO.TOTAL) AS TOTALBRUTO, MAX(LINEASENCARGO.IVA) AS IVA, FAMILIAS.N2 FROM LINEASENCARGO LINEASENCARGO INNER JOIN ENCARGOS ENCARGOS ON LINEASENCARGO.NUMENCARGO = ENCARGOS.NUMENCARGO INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASENCARGO.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE ENCARGOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ENCARGOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND ENCARGOS.TIPO = 'E'";
                if (codCaja > -1)
                {
                    sql = sql + " AND ENCARGOS.CODCAJA = " + Conversions.ToString(codCaja);
                }
                if (!string.IsNullOrEmpty(sqlGrupo))
                {
                    sql = sql + " AND (ENCARGOS.CODVENDEDOR = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR2 = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR3 = '" + grupoSql + "')";
                }
                sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
                tReader = conexion.ConsultaBD_DataTableReader(sql);
                while (tReader.Read())
                {
                    DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                    if (filterresult.Count() == 1)
                    {
                        DataRow nRow = filterresult[0];
                        nRow["importe3"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe3"]), 0, nRow["importe3"]), tReader["TOTALBRUTO"]);
                        nRow["grupo3"] = "Entradas Efectivo";
                    }
                    else
                    {
                        DataRow nRow = dSTARTotal.NewRow();
                        nRow["codcaja"] = vCaja;
                        nRow["fecha"] = espacio;
                        nRow["FECHAINICIAL"] = StartDay;
                        nRow["FECHAFINAL"] = EndDay;
                        nRow["articulo"] = tReader["IVA"];
                        if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                            nRow["grupo"] = "INTERNET";
                        else
                            nRow["grupo"] = tReader["N2"];
                        nRow["importe3"] = tReader["TOTALBRUTO"];
                        nRow["grupo3"] = "Entradas Efectivo";
                        dSTARTotal.Rows.Add(nRow);
                    }
                }
            }

            // salidas de efectivo
            sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASVENTA.TOTAL) AS TOTALBRUTO, MAX(LINEASVENTA.IVA) AS IVA, FAMILIAS.N2 FROM LINEASVENTA LINEASVENTA INNER JOIN VENTA VENTA ON LINEASVENTA.NUMSERIE = VENTA.NUMSERIE AND LINEASVENTA.NUMFACTURA = VENTA.NUMFACTURA INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASVENTA.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND VENTA.TIPO = 'S'";
            // Movements with TIPO 'S' fill importe4 and grupo4. None of the four queries in this
            // block has a tax-excluded variant.
            if (codCaja > -1)
            {
                sql = sql + " AND VENTA.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (VENTA.CODVENDEDOR = '" + grupoSql + "' OR VENTA.CODVENDEDOR2 = '" + grupoSql + "' OR VENTA.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    nRow["importe4"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe4"]), 0, nRow["importe4"]), tReader["TOTALBRUTO"]);
                    nRow["grupo4"] = "Salida Efectivo";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    nRow["importe4"] = tReader["TOTALBRUTO"];
                    nRow["grupo4"] = "Salida Efectivo";
                    dSTARTotal.Rows.Add(nRow);
                }
            }
            sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASABONO.TOTAL) AS TOTALBRUTO, MAX(LINEASABONO.IVA) AS IVA, FAMILIAS.N2 FROM LINEASABONO LINEASABONO INNER JOIN ABONOS ABONOS ON LINEASABONO.NUMSERIE = ABONOS.NUMSERIE AND LINEASABONO.NUMABONO = ABONOS.NUMABONO INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASABONO.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE ABONOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ABONOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND ABONOS.TIPO = 'S'";
            if (codCaja > -1)
            {
                sql = sql + " AND ABONOS.CODCAJA = " + Conversions.ToString(codCaja);
            }
            // Only this abono query excludes rows with ANULADO set. Because every condition is
            // joined with AND, its position before the vendor filter does not change the result.
            sql = sql + " AND ABONOS.ANULADO = 0";
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (ABONOS.CODVENDEDOR = '" + grupoSql + "' OR ABONOS.CODVENDEDOR2 = '" + grupoSql + "' OR ABONOS.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    // Abonos with TIPO 'S' subtract from importe4, so a row of 80 with a 10 abono
                    // becomes 70.
                    nRow["importe4"] = Operators.SubtractObject(Interaction.IIf(Information.IsDBNull(nRow["importe4"]), 0, nRow["importe4"]), tReader["TOTALBRUTO"]);
                    nRow["grupo4"] = "Salida Efectivo";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    nRow["importe4"] = Operators.NegateObject(tReader["TOTALBRUTO"]);
                    nRow["grupo4"] = "Salida Efectivo";
                    dSTARTotal.Rows.Add(nRow);
                }
            }
            // Returns with TIPO 'S' add into importe4 on the same DBNull-to-0 pattern.
            sql = "SELECT FAMILIAS.INTERNET, SUM(DEVOLUCIONES.TOTAL) AS TOTALBRUTO, MAX(DEVOLUCIONES.IVA) AS IVA, FAMILIAS.N2 FROM DEVOLUCIONES DEVOLUCIONES INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON DEVOLUCIONES.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.TIPO = 'S'";
            if (codCaja > -1)
            {
                sql = sql + " AND DEVOLUCIONES.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (DEVOLUCIONES.CODVENDEDOR = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR2 = '" + grupoSql + "' OR DEVOLUCIONES.CODVENDEDOR3 = '" + grupoSql + "')";
            }
            sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            while (tReader.Read())
            {
                DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                if (filterresult.Count() == 1)
                {
                    DataRow nRow = filterresult[0];
                    nRow["importe4"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe4"]), 0, nRow["importe4"]), tReader["TOTALBRUTO"]);
                    nRow["grupo4"] = "Salida Efectivo";
                }
                else
                {
                    DataRow nRow = dSTARTotal.NewRow();
                    nRow["codcaja"] = vCaja;
                    nRow["fecha"] = espacio;
                    nRow["FECHAINICIAL"] = StartDay;
                    nRow["FECHAFINAL"] = EndDay;
                    nRow["articulo"] = tReader["IVA"];
                    if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                        nRow["grupo"] = "INTERNET";
                    else
                        nRow["grupo"] = tReader["N2"];
                    nRow["importe4"] = tReader["TOTALBRUTO"];
                    nRow["grupo4"] = "Salida Efectivo";
                    dSTARTotal.Rows.Add(nRow);
                }
            }
            if (incluirEncargos)
            {
                // Encargos with TIPO 'S' add into importe4 when included.
                sql = "SELECT FAMILIAS.INTERNET, SUM(LINEASENCARGO.TOTAL) AS TOTALBRUTO, MAX(LINEASENCARGO.IVA) AS IVA, FAMILIAS.N2 FROM LINEASENCARGO LINEASENCARGO INNER JOIN ENCARGOS ENCARGOS ON LINEASENCARGO.NUMENCARGO = ENCARGOS.NUMENCARGO INNER JOIN ARTICULOSFAMILIAS ARTICULOSFAMILIAS ON LINEASENCARGO.CODARTICULO = ARTICULOSFAMILIAS.CODARTICULO INNER JOIN FAMILIAS FAMILIAS ON ARTICULOSFAMILIAS.N2 = FAMILIAS.N2 WHERE ENCARGOS.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND ENCARGOS.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103) AND ENCARGOS.TIPO = 'S'";
                if (codCaja > -1)
                {
                    sql = sql + " AND ENCARGOS.CODCAJA = " + Conversions.ToString(codCaja);
                }
                if (!string.IsNullOrEmpty(sqlGrupo))
                {
                    sql = sql + " AND (ENCARGOS.CODVENDEDOR = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR2 = '" + grupoSql + "' OR ENCARGOS.CODVENDEDOR3 = '" + grupoSql + "')";
                }
                sql = sql + " GROUP BY FAMILIAS.INTERNET, FAMILIAS.DORDEN, FAMILIAS.N2 ORDER BY FAMILIAS.DORDEN, FAMILIAS.N2";
                tReader = conexion.ConsultaBD_DataTableReader(sql);
                while (tReader.Read())
                {
                    DataRow[] filterresult = dSTARTotal.Select("articulo='" + tReader["IVA"] + "'");
                    if (filterresult.Count() == 1)
                    {
                        DataRow nRow = filterresult[0];
                        nRow["importe4"] = Operators.AddObject(Interaction.IIf(Information.IsDBNull(nRow["importe4"]), 0, nRow["importe4"]), tReader["TOTALBRUTO"]);
                        nRow["grupo4"] = "Salida Efectivo";
                    }
                    else
                    {
                        DataRow nRow = dSTARTotal.NewRow();
                        nRow["codcaja"] = vCaja;
                        nRow["fecha"] = espacio;
                        nRow["FECHAINICIAL"] = StartDay;
                        nRow["FECHAFINAL"] = EndDay;
                        nRow["articulo"] = tReader["IVA"];
                        if (Operators.ConditionalCompareObjectEqual(tReader["IVA"], -1, false))
                            nRow["grupo"] = "INTERNET";
                        else
                            nRow["grupo"] = tReader["N2"];
                        nRow["importe4"] = tReader["TOTALBRUTO"];
                        nRow["grupo4"] = "Salida Efectivo";
                        dSTARTotal.Rows.Add(nRow);
                    }
                }
            }

            // cambio devuelto a los clientes
            sql = "SELECT SUM(VENTA.CAMBIO) AS IMPORTE FROM VENTA VENTA WHERE VENTA.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND VENTA.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            // The change given back is summed from VENTA.CAMBIO. Here the vendor filter pairs
            // CODVENDEDOR with CODCOBRADOR instead of the other vendor columns.
            if (codCaja > -1)
            {
                sql = sql + " AND VENTA.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (VENTA.CODVENDEDOR = '" + grupoSql + "' OR VENTA.CODCOBRADOR = '" + grupoSql + "')";
            }
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            if (tReader.Read())
            {
                // This assignment replaces vueltacliente rather than adding to it, so it has to
                // run before the returns query below adds to it.
                vueltacliente = Conversions.ToDouble(Interaction.IIf(Information.IsDBNull(tReader["IMPORTE"]), 0, tReader["IMPORTE"]));
            }
            sql = "SELECT SUM(DEVOLUCIONES.CAMBIO) AS IMPORTE FROM DEVOLUCIONES DEVOLUCIONES WHERE DEVOLUCIONES.FECHA >= CONVERT(DATETIME,'" + Strings.Format(StartDay, formatoFechaBD) + "',103) AND DEVOLUCIONES.FECHA <= CONVERT(DATETIME,'" + Strings.Format(EndDay, formatoFechaBD) + "',103)";
            if (codCaja > -1)
            {
                sql = sql + " AND DEVOLUCIONES.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (DEVOLUCIONES.CODVENDEDOR = '" + grupoSql + "' OR DEVOLUCIONES.CODCOBRADOR = '" + grupoSql + "')";
            }
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            if (tReader.Read())
            {
                // Change from returns is added on top of the sales figure, for example 10 + 5 =
                // 15.
                vueltacliente = Conversions.ToDouble(Operators.AddObject(vueltacliente, Interaction.IIf(Information.IsDBNull(tReader["IMPORTE"]), 0, tReader["IMPORTE"])));
            }

            // entradas y salidas de efectivo de la caja
            sql = "SELECT SUM(ENTRADADEEFECTIVO.TOTALFACTURA) AS TOTAL FROM ENTRADADEEFECTIVO ENTRADADEEFECTIVO WHERE FECHA >= CONVERT(DATETIME, '" + Strings.Format(StartDay, formatoFechaBD) + "', 103) AND FECHA <= CONVERT(DATETIME, '" + Strings.Format(EndDay, formatoFechaBD) + "', 103)";
            // Cash entries are summed from ENTRADADEEFECTIVO.TOTALFACTURA. The FECHA column is
            // unqualified, and a single vendor column is matched.
            if (codCaja > -1)
            {
                sql = sql + " AND ENTRADADEEFECTIVO.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND ENTRADADEEFECTIVO.CODVENDEDOR = '" + grupoSql + "'";
            }
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            if (tReader.Read())
            {
                entradaefectivo = Conversions.ToDouble(Interaction.IIf(Information.IsDBNull(tReader["TOTAL"]), 0, tReader["TOTAL"]));
            }
            // Cash exits come from SALIDADEEFECTIVO in the same form, and their sum is subtracted
            // in the till total.
            sql = "SELECT SUM(SALIDADEEFECTIVO.TOTALFACTURA) AS TOTAL FROM SALIDADEEFECTIVO SALIDADEEFECTIVO WHERE FECHA >= CONVERT(DATETIME, '" + Strings.Format(StartDay, formatoFechaBD) + "', 103) AND FECHA <= CONVERT(DATETIME, '" + Strings.Format(EndDay, formatoFechaBD) + "', 103)";
            if (codCaja > -1)
            {
                sql = sql + " AND SALIDADEEFECTIVO.CODCAJA = " + Conversions.ToString(codCaja);
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND SALIDADEEFECTIVO.CODVENDEDOR = '" + grupoSql + "'";
            }
            tReader = conexion.ConsultaBD_DataTableReader(sql);
            if (tReader.Read())
            {
                salidaefectivo = Conversions.ToDouble(Interaction.IIf(Information.IsDBNull(tReader["TOTAL"]), 0, tReader["TOTAL"]));
            }

            // apertura y cierre cuando el listado es de un solo dia
            if (StartDay == EndDay)
            {
                // The equality test requires StartDay and EndDay to be the same DateTime, time
                // part included. Any wider range leaves the opening and closing amounts at 0.
                sql = "SELECT SUM(CIERRECAJA.IMPORTE) AS TOTAL FROM CIERRECAJA CIERRECAJA WHERE CIERRECAJA.FECHA = CONVERT(DATETIME, '" + Strings.Format(StartDay, formatoFechaBD) + "', 103)";
                if (codCaja > -1)
                {
                    sql = sql + " AND CIERRECAJA.CODCAJA = " + Conversions.ToString(codCaja);
                }
                if (!string.IsNullOrEmpty(sqlGrupo))
                {
                    sql = sql + " AND CIERRECAJA.CODVENDEDOR = '" + grupoSql + "'";
                }
                tReader = conexion.ConsultaBD_DataTableReader(sql);
                if (tReader.Read())
                {
                    // The closing and the opening amounts both match the day by exact date
                    // equality.
                    cierrecaja = Conversions.ToDouble(Interaction.IIf(Information.IsDBNull(tReader["TOTAL"]), 0, tReader["TOTAL"]));
                }
                // The opening amount uses the same date, till and vendor filters as the closing
                // amount.
                sql = "SELECT SUM(APERTURACAJA.IMPORTE) AS TOTAL FROM APERTURACAJA APERTURACAJA WHERE APERTURACAJA.FECHA = CONVERT(DATETIME, '" + Strings.Format(StartDay, formatoFechaBD) + "', 103)";
                if (codCaja > -1)
                {
                    sql = sql + " AND APERTURACAJA.CODCAJA = " + Conversions.ToString(codCaja);
                }
                if (!string.IsNullOrEmpty(sqlGrupo))
                {
                    sql = sql + " AND APERTURACAJA.CODVENDEDOR = '" + grupoSql + "'";
                }
                tReader = conexion.ConsultaBD_DataTableReader(sql);
                if (tReader.Read())
                {
                    aperturacaja = Conversions.ToDouble(Interaction.IIf(Information.IsDBNull(tReader["TOTAL"]), 0, tReader["TOTAL"]));
                }
            }

            // Update writes the rows added to dSTARTotal into TEMP_LISTADOCAJA through the insert
            // command built earlier. It must run before the NULL-to-zero updates below so that
            // those updates reach these rows.
            ad_SQL.Update(dSTARTotal);
            // Example: entries 50 + opening 100 - closing 0 + entregacliente 560 - change 15 -
            // exits 40 = 655.
            double total = entradaefectivo + aperturacaja - cierrecaja + entregacliente - vueltacliente - salidaefectivo;
            // Continuing the example, 655 - discounts 10 - interest 5 = 640 is the till total.
            total = total - descuentos - intereses;
            // Each positive figure is inserted as its own TEMP_RESULTADO row with a single column
            // filled. A zero or negative figure writes no row. Conversions.ToString follows the
            // current culture, so the comma is replaced: 12,5 becomes 12.5, a numeric literal SQL
            // accepts.
            if (descuentos > 0)
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (DESCUENTOS) VALUES (" + Strings.Replace(Conversions.ToString(descuentos), ",", ".") + ")");
            }
            if (intereses > 0)
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (INTERES) VALUES (" + Strings.Replace(Conversions.ToString(intereses), ",", ".") + ")");
            }
            if (vueltacliente > 0)
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (CASCARILLA) VALUES (" + Strings.Replace(Conversions.ToString(vueltacliente), ",", ".") + ")");
            }
            if (salidaefectivo > 0)
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (NETO) VALUES (" + Strings.Replace(Conversions.ToString(salidaefectivo), ",", ".") + ")");
            }
            if (entradaefectivo > 0)
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (TOTAL) VALUES (" + Strings.Replace(Conversions.ToString(entradaefectivo), ",", ".") + ")");
            }
            if (aperturacaja > 0)
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (TOTALBRUTO) VALUES (" + Strings.Replace(Conversions.ToString(aperturacaja), ",", ".") + ")");
            }
            if (entregacliente > 0)
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (CUOTA) VALUES (" + Strings.Replace(Conversions.ToString(entregacliente), ",", ".") + ")");
            }
            if (cierrecaja > 0)
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (TIPOIVA) VALUES (" + Strings.Replace(Conversions.ToString(cierrecaja), ",", ".") + ")");
            }
            // This UPDATE has no WHERE clause, so TOTALCAJA lands on every row TEMP_RESULTADO
            // holds at this point. The DTOPP and DTOPP1 rows inserted afterwards do not receive
            // it.
            conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TOTALCAJA = " + Strings.Replace(Conversions.ToString(total), ",", "."));
            // Testing for "[" already covers "[TODAS]", so any sqlcaja containing an opening
            // bracket writes the TODAS row here.
            bool todasCajas = sqlcaja.Contains("[TODAS]") | sqlcaja.Contains("[");
            if (todasCajas) conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (DTOPP) VALUES ('TODAS')");
            // The other markers, "]" and "*", add it here, only when the check above did not, so
            // the row is written once.
            bool variasCajas = sqlcaja.Contains("[TODAS]") | sqlcaja.Contains("]");
            if (!todasCajas & (variasCajas | sqlcaja == "*"))
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (DTOPP) VALUES ('TODAS')");
            }
            // Example: with sqlcaja "*", the check above adds one TODAS row and this branch adds a
            // second DTOPP row, (*)GENERAL POR IVAS. With "[TODAS]" only the single TODAS row is
            // written.
            if (sqlcaja == "*")
            {
                conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (DTOPP) VALUES ('(*)GENERAL POR IVAS')");
            }
            // DTOPP1 gets the escaped vendor text, again as a separate row.
            if (sqlGrupo.Length > 0) conexionTemporal.GrabacionBD("INSERT INTO TEMP_RESULTADO (DTOPP1) VALUES ('" + grupoSql + "')");
            // Each block set only its own amount column, so a row created by a payment has
            // importe2 and NULL in the other three. These updates turn every remaining NULL into 0
            // across the whole table, including rows that were already there before this run.
            conexionTemporal.GrabacionBD("UPDATE TEMP_LISTADOCAJA SET IMPORTE = 0 WHERE IMPORTE IS NULL");
            conexionTemporal.GrabacionBD("UPDATE TEMP_LISTADOCAJA SET IMPORTE2 = 0 WHERE IMPORTE2 IS NULL");
            conexionTemporal.GrabacionBD("UPDATE TEMP_LISTADOCAJA SET IMPORTE3 = 0 WHERE IMPORTE3 IS NULL");
            conexionTemporal.GrabacionBD("UPDATE TEMP_LISTADOCAJA SET IMPORTE4 = 0 WHERE IMPORTE4 IS NULL");

            // textos del listado en el idioma del usuario
            if (idioma != "ESPAÑOL")
            {
                // Labels are written only when idioma is not ESPAÑOL. Each text passes through
                // Traducir and then has its quotes doubled, because it is embedded in a quoted SQL
                // literal.
                conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TITULO = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "LISTADO DE CAJA POR EMPLEADOS"), "'", "''") + "'");
                conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TEXTOCAJA = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "Caja"), "'", "''") + "'");
                conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TEXTOEMPLEADO = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "Empleado"), "'", "''") + "'");
                conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TEXTOIMPORTE = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "Importe"), "'", "''") + "'");
                conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TEXTOTOTAL = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "Total"), "'", "''") + "'");
                // The translated word is followed by the date from ToShortDateString, which
                // formats in the current culture.
                conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TEXTODESDE = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "Desde"), "'", "''") + " " + StartDay.ToShortDateString() + "'");
                conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TEXTOHASTA = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "Hasta"), "'", "''") + " " + EndDay.ToShortDateString() + "'");
                // "-1" must match exactly, while the other codes from -2 to -7 match anywhere in
                // sqlcaja through Contains. If any of them matches, no group labels are written.
                // Example: "-1" or "[-3]" skips them, and "3" writes TEXTOGRUPO2.
                bool cajaEspecial = sqlcaja.Contains("-2") | sqlcaja == "-1" | sqlcaja.Contains("-3") | sqlcaja.Contains("-4") | sqlcaja.Contains("-5");
                if (!(cajaEspecial | sqlcaja.Contains("-6") | sqlcaja.Contains("-7")))
                {
                    conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TEXTOGRUPO2 = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "Subtotal Facturas"), "'", "''") + "'");
                    // The cash entry and exit labels are added only for the [TODAS], "*" and "]"
                    // forms of sqlcaja, the same markers that produce the TODAS row.
                    if (sqlcaja.Contains("[TODAS]") | sqlcaja == "*" | sqlcaja.Contains("]"))
                    {
                        conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TEXTOGRUPO3 = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "Entradas Efectivo"), "'", "''") + "'");
                        conexionTemporal.GrabacionBD("UPDATE TEMP_RESULTADO SET TEXTOGRUPO4 = '" + Strings.Replace(FuncionesListados.Traducir(conexion, "Salida Efectivo"), "'", "''") + "'");
                    }
                }
            }
        }
    }
}
