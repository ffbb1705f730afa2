using System;
using System.Collections.Generic;
using System.Data;
using Utilidades;
using Microsoft.VisualBasic.CompilerServices;

namespace Listados_Caja_Ventas_Tpv
{
    public static class FuncionesListados
    {
        /// <summary>
        /// The TRADUCCION of texto in TRADUCCIONES; texto itself when it has none.
        /// </summary>
        public static string Traducir(ConexionBD conexion, string texto)
        {
            DataTableReader tReader = conexion.ConsultaBD_DataTableReader("SELECT TRADUCCION FROM TRADUCCIONES WHERE TEXTO = ?", texto);
            if (tReader.Read() && !tReader.IsDBNull(0))
                return Conversions.ToString(tReader["TRADUCCION"]);
            return texto;
        }

        /// <summary>
        /// The payment method of a till and operation code as it stood when the payment was made:
        /// the FORMASPAGO row with the latest CTIMESTAMP not after ctimestamp. Returns its
        /// CODFORMAPAGO and puts its DESCRIPCION into descripcion. With no such row, returns
        /// codigoperacion and leaves descripcion as it came.
        /// </summary>
        public static string ObtenerFormaPago(ConexionBD conexion, long idcaja, long ctimestamp, string codigoperacion, ref string descripcion)
        {
            DataTableReader tReader = conexion.ConsultaBD_DataTableReader("SELECT CODFORMAPAGO, DESCRIPCION FROM FORMASPAGO WHERE IDCAJA = ? AND CODIGOPERACION = ? AND CTIMESTAMP <= ? ORDER BY CTIMESTAMP DESC", idcaja, codigoperacion, ctimestamp);
            if (!tReader.Read())
                return codigoperacion;
            if (!tReader.IsDBNull(1))
                descripcion = Conversions.ToString(tReader["DESCRIPCION"]);
            return Conversions.ToString(tReader["CODFORMAPAGO"]);
        }

        /// <summary>
        /// The discount given on the sale lines of the days desde to hasta.
        /// </summary>
        public static double ObtenerDescuentos(ConexionBD conexion, DateTime desde, DateTime hasta, string codCaja, string sqlGrupo)
        {
            return SumarVentas(conexion, "SELECT SUM(LINEASVENTA.IMPORTE * LINEASVENTA.DESCUENTO / 100) FROM LINEASVENTA LINEASVENTA INNER JOIN VENTA VENTA ON LINEASVENTA.NUMSERIE = VENTA.NUMSERIE AND LINEASVENTA.NUMFACTURA = VENTA.NUMFACTURA", desde, hasta, codCaja, sqlGrupo);
        }

        /// <summary>
        /// The interest charged on the sales of the days desde to hasta.
        /// </summary>
        public static double ObtenerIntereses(ConexionBD conexion, DateTime desde, DateTime hasta, string codCaja, string sqlGrupo)
        {
            return SumarVentas(conexion, "SELECT SUM(VENTA.INTERESES) FROM VENTA VENTA", desde, hasta, codCaja, sqlGrupo);
        }

        // Runs a sum over the sales of those days, narrowed to the till when codCaja is above -1
        // and to the employee, in any of the three seller columns, when sqlGrupo is not empty.
        private static double SumarVentas(ConexionBD conexion, string sql, DateTime desde, DateTime hasta, string codCaja, string sqlGrupo)
        {
            List<object> parametros = new List<object> { desde, hasta };
            sql = sql + " WHERE VENTA.FECHA >= ? AND VENTA.FECHA <= ?";
            if (Conversions.ToInteger(codCaja) > -1)
            {
                sql = sql + " AND VENTA.CODCAJA = ?";
                parametros.Add(Conversions.ToInteger(codCaja));
            }
            if (!string.IsNullOrEmpty(sqlGrupo))
            {
                sql = sql + " AND (VENTA.CODVENDEDOR = ? OR VENTA.CODVENDEDOR2 = ? OR VENTA.CODVENDEDOR3 = ?)";
                parametros.AddRange(new object[] { sqlGrupo, sqlGrupo, sqlGrupo });
            }
            DataTableReader tReader = conexion.ConsultaBD_DataTableReader(sql, parametros.ToArray());
            if (tReader.Read() && !tReader.IsDBNull(0))
                return Conversions.ToDouble(tReader[0]);
            return 0;
        }
    }
}
