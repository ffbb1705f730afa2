using Xunit;

namespace Listados_Caja_Ventas_Tpv.Tests
{
    /// <summary>
    /// One test for each job of the report, on the day of Datos.sql. The figures are worked out
    /// by hand in the comments.
    /// </summary>
    public class TrabajosTests
    {
        [Fact]
        public void ListadoDiarioDeTodasLasCajasConImpuestos()
        {
            using (BaseDePrueba datos = new BaseDePrueba(BaseDePrueba.Familias, BaseDePrueba.Datos,
                "INSERT INTO PAGOSVENTA VALUES ('T', 2, 2, 100, NULL, 5); INSERT INTO PAGOSDEVOLUCION VALUES ('R', 1, 1, 100, NULL, -2);"))
            {
                datos.Informe();

                // Key 21, the tax of both sales (10.5 + 10.5): sales 60.5 + 60.5 less the credit
                // note 24.2; the invoiced sale; the cash-in sale; the cash-out return. Key -10.5:
                // the return. Cash 01 (the method before its redefinition): 72.6 - 60.5 paid back.
                // Card TJ of till 2 has no method row: its code and a blank label. Payments with no
                // operation code, 5 of a sale and -2 of a return, share a row with a blank key.
                Assert.Equal(new[]
                {
                    "ARTICULO=21 GRUPO=F1 IMPORTE=96.8 IMPORTE2=60.5 IMPORTE3=60.5 IMPORTE4=-60.5 GRUPO2=Subtotal Facturas GRUPO3=Entradas Efectivo GRUPO4=Salida Efectivo",
                    "ARTICULO=-10.5 GRUPO=F1 IMPORTE=-60.5 IMPORTE2=0 IMPORTE3=0 IMPORTE4=0",
                    "ARTICULO=01 GRUPO=EFECTIVO IMPORTE=0 IMPORTE2=12.1 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                    "ARTICULO= GRUPO= IMPORTE=0 IMPORTE2=3 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                    "ARTICULO=TJ GRUPO= IMPORTE=0 IMPORTE2=60.5 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                }, datos.Filas(BaseDePrueba.Listado));
                Assert.Equal(new[] { "CODCAJA=TODAS FECHA=  FECHAINICIAL=2026-12-14 00:00:00 FECHAFINAL=2026-12-14 00:00:00" },
                    datos.Filas("SELECT DISTINCT CODCAJA, FECHA, FECHAINICIAL, FECHAFINAL FROM TEMP_LISTADOCAJA"));
                // Customers: 60.5 + 60.5 - 60.5 - 24.2 = 36.3. Till: 100 in + 70 opening - 30
                // closing + 36.3 - 12.1 change - 40 out - 60.5 discount - 3 interest = 60.7.
                Assert.Equal(new[]
                {
                    "DESCUENTOS=60.5 TOTALCAJA=60.7", "INTERES=3 TOTALCAJA=60.7", "CASCARILLA=12.1 TOTALCAJA=60.7",
                    "NETO=40 TOTALCAJA=60.7", "TOTAL=100 TOTALCAJA=60.7", "TOTALBRUTO=70 TOTALCAJA=60.7",
                    "CUOTA=36.3 TOTALCAJA=60.7", "TIPOIVA=30 TOTALCAJA=60.7", "DTOPP=TODAS",
                }, datos.Filas(BaseDePrueba.Resultado));
            }
        }

        [Fact]
        public void UnaCajaYUnEmpleadoEnVariosDias()
        {
            using (BaseDePrueba datos = new BaseDePrueba(BaseDePrueba.Familias, BaseDePrueba.Datos))
            {
                datos.Informe(l => { l.EndDay = new System.DateTime(2026, 12, 15); l.codCaja = 2; l.sqlcaja = "2"; l.vCaja = "2"; l.sqlGrupo = "O'NEIL"; });

                // Only O'NEIL's sales of till 2 on both days: 60.5 + 121, tax 10.5 + 21.
                Assert.Equal(new[]
                {
                    "ARTICULO=31.5 GRUPO=F1 IMPORTE=181.5 IMPORTE2=0 IMPORTE3=0 IMPORTE4=0",
                    "ARTICULO=TJ GRUPO= IMPORTE=0 IMPORTE2=181.5 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                    "ARTICULO=21 GRUPO=F1 IMPORTE=0 IMPORTE2=0 IMPORTE3=60.5 IMPORTE4=0 GRUPO3=Entradas Efectivo",
                }, datos.Filas(BaseDePrueba.Listado));
                // No opening or closing over two days: 181.5 - 40 out - 3 interest = 138.5.
                Assert.Equal(new[] { "INTERES=3 TOTALCAJA=138.5", "NETO=40 TOTALCAJA=138.5", "CUOTA=181.5 TOTALCAJA=138.5", "DTOPP1=O'NEIL" },
                    datos.Filas(BaseDePrueba.Resultado));
            }
        }

        [Fact]
        public void ImportesSinImpuestos()
        {
            using (BaseDePrueba datos = new BaseDePrueba(BaseDePrueba.Familias, BaseDePrueba.Datos))
            {
                datos.Informe(l => l.impuestoincluido = false);

                // Without tax every section keys its rows on the rate, 21. The returns section adds
                // its row without looking, so later sections find two rows and add their own.
                // Sales, returns, invoices, payments and cash-in lose the 21%; the cash-out return
                // and the credit note keep it.
                Assert.Equal(new[]
                {
                    "ARTICULO=21 GRUPO=F1 IMPORTE=100 IMPORTE2=0 IMPORTE3=0 IMPORTE4=0",
                    "ARTICULO=21 GRUPO=F1 IMPORTE=-50 IMPORTE2=0 IMPORTE3=0 IMPORTE4=0",
                    "ARTICULO=21 GRUPO=F1 IMPORTE=-24.2 IMPORTE2=0 IMPORTE3=0 IMPORTE4=0",
                    "ARTICULO=21 GRUPO=F1 IMPORTE=0 IMPORTE2=50 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                    "ARTICULO=01 GRUPO=EFECTIVO IMPORTE=0 IMPORTE2=10 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                    "ARTICULO=TJ GRUPO= IMPORTE=0 IMPORTE2=50 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                    "ARTICULO=21 GRUPO=F1 IMPORTE=0 IMPORTE2=0 IMPORTE3=50 IMPORTE4=0 GRUPO3=Entradas Efectivo",
                    "ARTICULO=21 GRUPO=F1 IMPORTE=0 IMPORTE2=0 IMPORTE3=0 IMPORTE4=-60.5 GRUPO4=Salida Efectivo",
                }, datos.Filas(BaseDePrueba.Listado));
                // Customers on the bases: 50 + 50 - 50 - 24.2 = 25.8; the till 60.7 - 36.3 + 25.8.
                Assert.Equal(new[] { "CUOTA=25.8 TOTALCAJA=50.2" }, datos.Filas("SELECT CUOTA, TOTALCAJA FROM TEMP_RESULTADO WHERE CUOTA IS NOT NULL"));
            }
        }

        [Fact]
        public void ConEncargos()
        {
            using (BaseDePrueba datos = new BaseDePrueba(BaseDePrueba.Familias, BaseDePrueba.Datos, "INSERT INTO PAGOSENCARGO VALUES (1, 1, 100, NULL, 5);"))
            {
                datos.Informe(l => l.incluirEncargos = true);

                // The invoiced cash-out order of 30.25, paid in cash, adds to the day without
                // orders: sales, invoices, cash 01 and the cash-out column, still headed as such.
                // A payment of 5 with no operation code gets a row of its own, with a blank key.
                Assert.Equal(new[]
                {
                    "ARTICULO=21 GRUPO=F1 IMPORTE=127.05 IMPORTE2=90.75 IMPORTE3=60.5 IMPORTE4=-30.25 GRUPO2=Subtotal Facturas GRUPO3=Entradas Efectivo GRUPO4=Salida Efectivo",
                    "ARTICULO=-10.5 GRUPO=F1 IMPORTE=-60.5 IMPORTE2=0 IMPORTE3=0 IMPORTE4=0",
                    "ARTICULO=01 GRUPO=EFECTIVO IMPORTE=0 IMPORTE2=42.35 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                    "ARTICULO=TJ GRUPO= IMPORTE=0 IMPORTE2=60.5 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                    "ARTICULO= GRUPO= IMPORTE=0 IMPORTE2=5 IMPORTE3=0 IMPORTE4=0 GRUPO2=Subtotal Facturas",
                }, datos.Filas(BaseDePrueba.Listado));
                Assert.Equal(new[] { "CUOTA=66.55 TOTALCAJA=90.95" }, datos.Filas("SELECT CUOTA, TOTALCAJA FROM TEMP_RESULTADO WHERE CUOTA IS NOT NULL"));
            }
        }

        [Fact]
        public void TextosEnElIdiomaDelUsuario()
        {
            using (BaseDePrueba datos = new BaseDePrueba(BaseDePrueba.Familias, BaseDePrueba.Datos,
                "INSERT INTO TRADUCCIONES VALUES ('LISTADO DE CAJA POR EMPLEADOS', 'TILL REPORT BY EMPLOYEE'), ('Caja', 'Till'), ('Empleado', NULL), ('Salida Efectivo', 'Sortida d''efectiu');"))
            {
                datos.Informe(l => l.idioma = "ENGLISH");

                // Empleado has a NULL translation and Total none: both stay as they are.
                Assert.Equal(new[] { "TITULO=TILL REPORT BY EMPLOYEE TEXTOCAJA=Till TEXTOEMPLEADO=Empleado TEXTOTOTAL=Total TEXTOGRUPO2=Subtotal Facturas TEXTOGRUPO4=Sortida d'efectiu" },
                    datos.Filas("SELECT DISTINCT TITULO, TEXTOCAJA, TEXTOEMPLEADO, TEXTOTOTAL, TEXTOGRUPO2, TEXTOGRUPO4 FROM TEMP_RESULTADO"));
            }
        }
    }
}
