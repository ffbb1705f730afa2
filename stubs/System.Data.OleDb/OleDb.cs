// Stand-in for System.Data.OleDb and the SQL Server behind it: System.Data.OleDb works on Windows
// only, and no SQL Server is to be had here. Only the members that the project calls are here,
// and they hand the work on to SQLite through Microsoft.Data.Sqlite. The Data Source of the
// OLE DB connection string names the SQLite file.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : SqliteConnection
    {
        public OleDbConnection(string connectionString)
            : base(new SqliteConnectionStringBuilder { DataSource = (string)new DbConnectionStringBuilder { ConnectionString = connectionString }["Data Source"] }.ToString())
        {
        }

        // DbCommandBuilder.GetInsertCommand(true) reads these to name parameters after columns.
        public override DataTable GetSchema(string collectionName)
        {
            if (collectionName != DbMetaDataCollectionNames.DataSourceInformation)
                return base.GetSchema(collectionName);
            DataTable informacion = new DataTable(collectionName);
            informacion.Columns.Add(DbMetaDataColumnNames.ParameterMarkerFormat, typeof(string));
            informacion.Columns.Add(DbMetaDataColumnNames.ParameterNameMaxLength, typeof(int));
            informacion.Columns.Add(DbMetaDataColumnNames.ParameterNamePattern, typeof(string));
            informacion.Rows.Add("{0}", 128, @"^[\p{L}_][\p{L}\p{Nd}_]*$");
            return informacion;
        }
    }

    public class OleDbCommand : SqliteCommand
    {
        private static readonly Regex Convert103 = new Regex(@"CONVERT\s*\(\s*DATETIME\s*,\s*'(\d{2})/(\d{2})/(\d{4})'\s*,\s*103\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Marcador = new Regex(@"\?(?!\d)");

        public OleDbCommand(string cmdText, OleDbConnection connection)
            : base(cmdText, connection)
        {
        }

        // ExecuteNonQuery and the data adapter both run the command through here.
        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            // SQLite holds a day as the text 'yyyy-mm-dd 00:00:00'.
            CommandText = Convert103.Replace(CommandText, "'$3-$2-$1 00:00:00'");
            // SQLite binds no unnamed ? marker: number the markers and their parameters in order.
            if (Parameters.Count > 0)
            {
                int numero = 0;
                CommandText = Marcador.Replace(CommandText, m => "?" + ++numero);
                for (int i = 0; i < numero; i++)
                    Parameters[i].ParameterName = "?" + (i + 1);
            }
            return base.ExecuteReader(behavior);
        }
    }

    public class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public OleDbDataAdapter(string selectCommandText, string selectConnectionString)
            : this(new OleDbCommand(selectCommandText, new OleDbConnection(selectConnectionString)))
        {
        }

        // SQLite answers a DATETIME column as text; a new table gets a DateTime column for it, as
        // under OLE DB, so that its dates go back to the database as 'yyyy-mm-dd hh:mm:ss'.
        protected override int Fill(DataTable[] dataTables, IDataReader dataReader, int startRecord, int maxRecords)
        {
            if (dataTables.Length == 1 && dataTables[0].Columns.Count == 0)
                for (int i = 0; i < dataReader.FieldCount; i++)
                    dataTables[0].Columns.Add(dataReader.GetName(i), dataReader.GetDataTypeName(i) == "DATETIME" ? typeof(DateTime) : dataReader.GetFieldType(i));
            return base.Fill(dataTables, dataReader, startRecord, maxRecords);
        }
    }

    public class OleDbCommandBuilder : DbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            DataAdapter = adapter;
        }

        // The builder leaves Size at 0, which SQLite takes as a limit of no characters: -1 lifts it.
        protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
        {
            parameter.Size = -1;
        }

        protected override string GetParameterName(int parameterOrdinal)
        {
            return "@p" + parameterOrdinal;
        }

        protected override string GetParameterName(string parameterName)
        {
            return "@" + parameterName;
        }

        protected override string GetParameterPlaceholder(int parameterOrdinal)
        {
            return GetParameterName(parameterOrdinal);
        }

        // The project sets the adapter's InsertCommand itself, so no command is built while rows
        // are written.
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
        }
    }
}
