// Stand-in for the application server that GatewayClient calls: it implements the library's own
// contract over NetTcp and computes each answer from what it is sent, on one SQLite database in
// memory that all sessions share. A provider is a table of that name; rows travel as the XML
// that DataTable.WriteXml writes. It checks sign-in only for a user and a password.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mono.Data.Sqlite;
using ProgramGateway.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IGatewayService
    {
        static readonly SqliteConnection Db = new SqliteConnection("Data Source=:memory:");
        object empresa;

        static void Main(string[] args)
        {
            Db.Open();
            var host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IGatewayService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/");
            host.Open();
            Console.WriteLine("AppServer listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        // Runs sql with pars bound as @p1, @p2, ...; the rows come back in a table named name,
        // and changed is how many rows the statement changed.
        static DataTable Run(string sql, object[] pars, string name, out int changed)
        {
            lock (Db)
            {
                using (var cmd = new SqliteCommand(sql, Db))
                {
                    for (int i = 0; pars != null && i < pars.Length; i++)
                        cmd.Parameters.AddWithValue("@p" + (i + 1), pars[i]);
                    var table = new DataTable(name);
                    using (var reader = cmd.ExecuteReader())
                    {
                        table.Load(reader);
                        changed = reader.RecordsAffected;
                    }
                    return table;
                }
            }
        }

        static DataTable Run(string sql, object[] pars, string name)
        {
            int changed;
            return Run(sql, pars, name, out changed);
        }

        static string Xml(DataTable table)
        {
            var text = new StringWriter();
            table.WriteXml(text);
            return text.ToString();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            var rows = new DataSet();
            rows.ReadXml(new StringReader((string)Delta));
            string errors = null;
            ErrorCount = 0;
            var columns = rows.Tables[0].Columns.Cast<DataColumn>().Select(c => "\"" + c.ColumnName + "\"");
            var values = Enumerable.Range(1, rows.Tables[0].Columns.Count).Select(i => "@p" + i);
            string insert = "INSERT INTO \"" + ProviderName + "\" (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
            foreach (DataRow row in rows.Tables[0].Rows)
            {
                try
                {
                    Run(insert, row.ItemArray, ProviderName);
                }
                catch (SqliteException e)
                {
                    errors += e.Message + Environment.NewLine;
                    if (++ErrorCount > MaxErrors && MaxErrors != -1) break;
                }
            }
            return errors;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var table = Run(CommandText == "" ? "SELECT * FROM \"" + ProviderName + "\"" : CommandText, Params, ProviderName);
            while (Count != -1 && table.Rows.Count > Count) table.Rows.RemoveAt(Count);
            RecsOut = table.Rows.Count;
            return Xml(table);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            return Xml(Run("SELECT name FROM sqlite_master WHERE type = 'table'", null, "Providers"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Xml(Run("SELECT name || '' AS name, type || '' AS type FROM pragma_table_info(@p1)", new[] { ProviderName }, ProviderName));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Xml(Run("SELECT * FROM \"" + ProviderName + "\" WHERE rowid = @p1", new[] { Row }, ProviderName));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                Run(CommandText, Params == null ? null : new[] { Params }, ProviderName);
            }
            catch (SqliteException e)
            {
                throw new FaultException(e.Message);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario y contraseña son obligatorios";
                return 1;
            }
            pDataOUT = new[] { pDataIN[0] };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(code => (object)Path.Combine(Environment.CurrentDirectory, code + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Console.WriteLine("GenerarRMT " + string.Join(",", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = pDataIN[0];
            Console.WriteLine("AsignaEmpresa " + empresa);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            try
            {
                int changed;
                var table = Run((string)pDataIN[0], pDataIN.Skip(1).ToArray(), "Resultado", out changed);
                pDataOUT = new object[] { table.Columns.Count > 0 ? (object)Xml(table) : changed };
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }
    }
}
