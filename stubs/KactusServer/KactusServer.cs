// Stand-in for the Kactus application server, a whole host program that can't be had here.
// It serves IKSoIamenWCF over net.tcp from one in-memory SQLite database shared by all sessions.
// A data packet is UTF-8 text as byte[]: a line of field names, then a line per record, fields separated by tabs.
namespace KactusServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Text;
    using System.Xml;
    using KSoIamenBD.ServiceReference;
    using Mono.Data.Sqlite;

    //Mono solo entrega el mensaje de un FaultException con IncludeExceptionDetailInFaults
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusServer : IKSoIamenWCF
    {
        private static SqliteConnection db;
        private static string g_user, g_password;
        private string usuario, empresa;

        public static ServiceHost Start(int port, string user, string password)
        {
            g_user = user;
            g_password = password;
            db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            Run("CREATE TABLE salidas(programa, usuario, empresa, fecha); CREATE TABLE programas(codigo, ruta); CREATE TABLE rmt(id integer primary key, empresa, datos)");
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            ServiceHost host = new ServiceHost(typeof(KactusServer));
            host.AddServiceEndpoint(typeof(IKSoIamenWCF), binding, "net.tcp://localhost:" + port + "/KSoIamenWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Start(int.Parse(args[0]), args[1], args[2]);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address + " (Enter para terminar)");
            Console.ReadLine();
            host.Close();
        }

        //Ejecuta sql con los parametros en orden: los nombres de los campos y un registro por fila,
        //o, si no es una consulta, ningun nombre y las filas afectadas
        private static List<object[]> Run(string sql, params object[] pars)
        {
            lock (db)
            {
                try
                {
                    using (SqliteCommand cmd = new SqliteCommand(sql, db))
                    {
                        foreach (object p in pars) cmd.Parameters.Add(new SqliteParameter { Value = p });
                        using (SqliteDataReader r = cmd.ExecuteReader())
                        {
                            List<object[]> rows = new List<object[]> { Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray() };
                            while (r.Read())
                            {
                                object[] row = new object[r.FieldCount];
                                r.GetValues(row);
                                rows.Add(row);
                            }
                            r.Close();
                            if (rows[0].Length == 0) rows.Add(new object[] { r.RecordsAffected });
                            return rows;
                        }
                    }
                }
                catch (SqliteException e)
                {
                    throw new FaultException(e.Message);
                }
            }
        }

        private static byte[] Packet(IEnumerable<object[]> rows)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", rows.Select(r => string.Join("\t", r))));
        }

        private static string[][] Rows(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet).Split('\n').Select(l => l.Split('\t')).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            string[][] rows = Rows(Delta);
            string sql = "INSERT INTO " + ProviderName + " (" + string.Join(", ", rows[0]) + ") VALUES (" + string.Join(", ", rows[0].Select(f => "?")) + ")";
            List<object[]> errors = new List<object[]> { new object[] { "Error" } };
            foreach (string[] row in rows.Skip(1))
            {
                try { Run(sql, row); }
                catch (FaultException e) { errors.Add(new object[] { e.Message }); }
            }
            ErrorCount = errors.Count - 1;
            return ErrorCount == 0 ? null : Packet(errors);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<object[]> rows = Run(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Params.Where(p => p != null && p.ToString() != "").ToArray());
            if (Count >= 0 && rows.Count > Count + 1) rows.RemoveRange(Count + 1, rows.Count - Count - 1);
            RecsOut = rows.Count - 1;
            return Packet(rows);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Run("SELECT count(*) FROM " + ProviderName)[1][0];
        }

        public object AS_GetProviderNames()
        {
            return Packet(Run("SELECT name AS Proveedor FROM sqlite_master WHERE type = 'table'"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Run("SELECT * FROM " + ProviderName + " WHERE 0");
            return Packet(Run("SELECT name AS Nombre, type AS Tipo FROM pragma_table_info(?)", ProviderName));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            string[][] rows = Rows(Row);
            return Packet(Run("SELECT * FROM " + ProviderName + " WHERE " + string.Join(" AND ", rows[0].Select(f => f + " = ?")), rows[1]));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            OwnerData = Run(CommandText, Params == null ? new object[0] : new[] { Params })[1][0];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (g_user.Equals(pDataIN[0]) && g_password.Equals(pDataIN[1]))
            {
                usuario = g_user;
                pDataOUT = new object[] { usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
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
            Run("INSERT INTO salidas VALUES (?, ?, ?, ?)", pStCodProg, usuario, empresa, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => Run("SELECT ruta FROM programas WHERE codigo = ?", p).Skip(1).Select(r => r[0] + " " + pStParams).FirstOrDefault() ?? "").ToArray<object>();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Convert.ToInt32(Run("INSERT INTO rmt (empresa, datos) VALUES (?, ?) RETURNING id", empresa, string.Join("\t", pDataIN))[1][0]);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                List<object[]> rows = Run((string)pDataIN[0], pDataIN.Skip(1).ToArray());
                pDataOUT = rows[0].Length == 0 ? rows[1] : rows.Skip(1).Select(r => string.Join("\t", r)).ToArray<object>();
                pStError = "";
                return 0;
            }
            catch (FaultException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }
    }
}
