/*
 * Tests single rules of the till report with xUnit. Each test fills a BaseDePrueba from SQL
 * scripts inside a using block and runs the report through datos.Informe, optionally after a
 * lambda sets fields of Listados_Caja. It then compares the rows that datos.Filas returns for a
 * query with expected text. Filas leaves out NULL columns, so a missing pair means NULL.
 */
using Xunit;

namespace Listados_Caja_Ventas_Tpv.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class ReglasTests
    {
        [Fact]
        public void UnAbonoSinFilaQueLeCorrespondaEmpiezaEnNegativo()
        {
            // Only Familias and one credit note are loaded; its single line of 24.2 keys on 21,
            // and no earlier section has made a row with that key to add to.
            using (BaseDePrueba datos = new BaseDePrueba(BaseDePrueba.Familias,
                "INSERT INTO ABONOS VALUES ('A', 1, '2026-12-14 00:00:00', 1, 'ANA', NULL, NULL, 1, 'E', 0, 24.2); INSERT INTO LINEASABONO VALUES ('A', 1, 'A1', 24.2, 0, 21, 24.2);"))
            {
                datos.Informe();

                // The sales, invoice and cash-in columns of its new row all start at -24.2.
                Assert.Equal(new[] { "ARTICULO=21 GRUPO=F1 IMPORTE=-24.2 IMPORTE2=-24.2 IMPORTE3=-24.2 IMPORTE4=0 GRUPO2=Subtotal Facturas GRUPO3=Entradas Efectivo" },
                    datos.Filas(BaseDePrueba.Listado));
            }
        }

        [Fact]
        public void UnDiaSinMovimientosCuentaCero()
        {
            using (BaseDePrueba datos = new BaseDePrueba(BaseDePrueba.Familias, BaseDePrueba.Datos))
            {
                // Both ends fall on one day with no movement; incluirEncargos also brings the
                // order tables in.
                datos.Informe(l => { l.StartDay = l.EndDay = new System.DateTime(2026, 12, 16); l.incluirEncargos = true; });

                Assert.Empty(datos.Filas(BaseDePrueba.Listado));
                // TEMP_RESULTADO still gets its till label row, but no zero totals.
                Assert.Equal(new[] { "DTOPP=TODAS" }, datos.Filas(BaseDePrueba.Resultado));
            }
        }

        [Theory]
        [InlineData("*", "DTOPP=TODAS|DTOPP=(*)GENERAL POR IVAS", "TEXTOGRUPO2=Subtotal Facturas TEXTOGRUPO3=Entradas Efectivo TEXTOGRUPO4=Salida Efectivo")]
        [InlineData("1", "", "TEXTOGRUPO2=Subtotal Facturas")]
        [InlineData("-3", "", "")]
        public void LaSeleccionDeCajasDecideEtiquetasYSubtitulos(string sqlcaja, string etiquetas, string subtitulos)
        {
            using (BaseDePrueba datos = new BaseDePrueba(BaseDePrueba.Familias, BaseDePrueba.Datos))
            {
                // No translation matches, so the texts stay Spanish under ENGLISH.
                datos.Informe(l => { l.sqlcaja = sqlcaja; l.idioma = "ENGLISH"; });

                // Rows are joined with |, so an empty string means no DTOPP row at all.
                Assert.Equal(etiquetas, string.Join("|", datos.Filas("SELECT DTOPP FROM TEMP_RESULTADO WHERE DTOPP IS NOT NULL")));
                // DISTINCT yields one entry, so every row shares the same subtitles; for -3 all
                // three are NULL.
                Assert.Equal(new[] { subtitulos }, datos.Filas("SELECT DISTINCT TEXTOGRUPO2, TEXTOGRUPO3, TEXTOGRUPO4 FROM TEMP_RESULTADO"));
            }
        }

        [Theory]
        [InlineData(false, "VENTA WEB")]
        [InlineData(true, "INTERNET")]
        public void LaEtiquetaInternetDeLasDevolucionesSigueAFacturasPeruChile(bool facturasPeruChile, string etiqueta)
        {
            // A tax of -1 (a return of 2 at 100%) marks Internet sales.
            using (BaseDePrueba datos = new BaseDePrueba(BaseDePrueba.Familias,
                "INSERT INTO DEVOLUCIONES VALUES ('R', 1, '2026-12-14 00:00:00', 1, 'ANA', NULL, NULL, 'ANA', 0, 'N', 'A1', -2, 0, 100, -2, -1, -2, 0); INSERT INTO BASEIMPUESTOS VALUES ('R', 1, '2026-12-14 00:00:00');"))
            {
                datos.Informe(l => l.FacturasPeruChile = facturasPeruChile);

                // The return makes the only listing row, and its GRUPO carries the label.
                Assert.Equal(new[] { "GRUPO=" + etiqueta }, datos.Filas("SELECT GRUPO FROM TEMP_LISTADOCAJA"));
            }
        }

        [Fact]
        public void DescuentosEInteresesDeUnaCajaYUnEmpleado()
        {
            // ANA as third seller in till 1 counts; BEA's sale in till 1, ANA's in till 2 and
            // ANA's of the next day do not.
            using (BaseDePrueba datos = new BaseDePrueba(
                "INSERT INTO VENTA (NUMSERIE, NUMFACTURA, FECHA, CODCAJA, CODVENDEDOR, CODVENDEDOR3, INTERESES) VALUES ('T', 1, '2026-12-14 00:00:00', 1, 'BEA', 'ANA', 1), ('T', 2, '2026-12-14 00:00:00', 1, 'BEA', NULL, 2), ('T', 3, '2026-12-14 00:00:00', 2, 'ANA', NULL, 4), ('T', 4, '2026-12-15 00:00:00', 1, 'ANA', NULL, 8);",
                "INSERT INTO LINEASVENTA (NUMSERIE, NUMFACTURA, FECHA, IMPORTE, DESCUENTO) VALUES ('T', 1, '2026-12-14 00:00:00', 100, 10), ('T', 2, '2026-12-14 00:00:00', 100, 20), ('T', 3, '2026-12-14 00:00:00', 100, 40), ('T', 4, '2026-12-15 00:00:00', 100, 80);"))
            {
                datos.Informe(l => { l.codCaja = 1; l.sqlcaja = "1"; l.sqlGrupo = "ANA"; });

                // Only sale 1 passes both filters, through CODVENDEDOR3: discount 100 * 10 / 100 =
                // 10 and interest 1, so TOTALCAJA = -10 - 1 = -11.
                Assert.Equal(new[] { "DESCUENTOS=10 TOTALCAJA=-11", "INTERES=1 TOTALCAJA=-11", "DTOPP1=ANA" }, datos.Filas(BaseDePrueba.Resultado));
            }
        }
    }
}
