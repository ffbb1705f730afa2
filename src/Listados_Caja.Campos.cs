using System;
using Utilidades;

namespace Listados_Caja_Ventas_Tpv
{
    public partial class Listados_Caja
    {
        // First and last day of the report, both included.
        public DateTime StartDay;
        public DateTime EndDay;
        // Till number; -1 means every till.
        public int codCaja;
        // Till label written in the codcaja column of every report row.
        public string vCaja = "";
        // Till selection text: "[TODAS]", "*", a till number, "-1"...
        public string sqlcaja = "";
        // Employee code; an empty value means every employee.
        public string sqlGrupo = "";
        public string idioma = "ESPAÑOL";
        public bool impuestoincluido = true;
        public bool incluirEncargos;
        public bool FacturasPeruChile;
        // The date form that CONVERT(DATETIME, ..., 103) reads.
        public string formatoFechaBD = "dd/MM/yyyy";
        // The blank date written in the fecha column of every report row.
        public string espacio = " ";
        // The shop's data.
        public ConexionBD conexion;
        // The report tables TEMP_LISTADOCAJA and TEMP_RESULTADO.
        public ConexionBD conexionTemporal;
        // Connection string that the TEMP_LISTADOCAJA adapter uses.
        public string cPosGEN = "";
    }
}
