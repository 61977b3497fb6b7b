/*
 * xUnit tests that start the in-process KactusServer on a free loopback port and log in one shared
 * KSoIamen session. They check each call against that server's in-memory SQLite database, usually
 * by reading the tables back through EjecutarSQL. All tests share the database, so each test
 * creates tables under names no other test uses. A repeated CREATE TABLE without IF NOT EXISTS
 * would fail.
 */
namespace KSoIamenBD.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.Text;
    using Xunit;

    public class KSoIamenTests
    {
        /// <summary>
        /// Static initializers run in textual order, so port is set before Conecta reads it.
        /// </summary>
        private static readonly int port = Start();
        //una sola sesion para todas las pruebas: con Mono, el servidor pierde a veces la conexion que llega mientras cierra otra sesion
        private static readonly KSoIamen k = Conecta();

        private static int Start()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped so the server
            // can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            KactusServer.KactusServer.Start(free, "kactus", "secreto");
            return free;
        }

        private static KSoIamen Conecta()
        {
            KSoIamen sesion = new KSoIamen();
            sesion.Set_Appserver("localhost", port.ToString());
            object salida;
            string error;
            // The login result is not checked here; ConectaEIngresa asserts the same credentials
            // succeed.
            sesion.ProgramLogin(new object[] { "kactus", "secreto" }, out salida, out error);
            return sesion;
        }

        /// <summary>
        /// Fails the test unless EjecutarSQL returns 0. The output holds the affected-row count for
        /// statements, or one tab-joined string per row for queries.
        /// </summary>
        private object[] Sql(params object[] sql)
        {
            object salida;
            string error;
            Assert.Equal(0, k.EjecutarSQL(sql, out salida, out error));
            return (object[])salida;
        }

        private static string Texto(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void ConectaEIngresa()
        {
            object salida;
            string error;
            Assert.Equal(0, k.ProgramLogin(new object[] { "kactus", "secreto" }, out salida, out error));
            Assert.Equal(new object[] { "kactus" }, (object[])salida);
            // A wrong password must give a nonzero result and the server's rejection message.
            Assert.NotEqual(0, k.ProgramLogin(new object[] { "kactus", "otra" }, out salida, out error));
            Assert.Contains("incorrect", error);
            //un servidor que acepta la conexion, confirma el preambulo de net.tcp (0x0B) y no responde mas: el ingreso vence y no cuenta como exitoso
            TcpListener mudo = new TcpListener(IPAddress.Loopback, 0);
            mudo.Start();
            // Only the first connection is accepted, and its socket is left open, so the client
            // waits for a reply.
            mudo.BeginAcceptSocket(ar => mudo.EndAcceptSocket(ar).Send(new byte[] { 0x0B }), null);
            KSoIamen otro = new KSoIamen();
            otro.Set_Appserver("localhost", ((IPEndPoint)mudo.LocalEndpoint).Port.ToString());
            ((IContextChannel)typeof(KSoIamen).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(otro)).OperationTimeout = TimeSpan.FromSeconds(1);
            Assert.NotEqual(0, otro.ProgramLogin(new object[] { "kactus", "secreto" }, out salida, out error));
            Assert.Contains("timed out", error);
            mudo.Stop();
        }

        [Fact]
        public void ProveedoresYRegistros()
        {
            Sql("CREATE TABLE clientes(codigo, nombre)");
            Sql("INSERT INTO clientes VALUES ('1', 'Ana'), ('2', 'Luis'), ('3', 'Eva')");
            // The provider-name packet starts with a header line, so a table name follows a
            // newline.
            Assert.Contains("\nclientes", Texto(k.AS_GetProviderNames()));
            int recs;
            object pars = DBNull.Value, owner = null;
            // Count 2 keeps the header and two of the three rows, so Eva is left out and recs is
            // 2.
            Assert.Equal("codigo\tnombre\n1\tAna\n2\tLuis", Texto(k.AS_GetRecords("clientes", 2, out recs, 0, null, ref pars, ref owner)));
            Assert.Equal(2, recs);
            // The DBNull.Value passed in is expected back as an empty string.
            Assert.Equal("", pars);
            pars = new object[] { "3" };
            // The one parameter fills the ? in the explicit command text. Count -1 sets no limit.
            Assert.Equal("nombre\nEva", Texto(k.AS_GetRecords("clientes", -1, out recs, 0, "SELECT nombre FROM clientes WHERE codigo = ?", ref pars, ref owner)));
            Assert.Equal(1, recs);
            Assert.Equal("", pars);
        }

        [Fact]
        public void PaqueteGrande()
        {
            Sql("CREATE TABLE textos(texto)");
            Sql("INSERT INTO textos VALUES (?)", new string('x', 100000));
            int recs;
            object pars = DBNull.Value, owner = null;
            // That is 100006 bytes: the header texto (5), one newline and 100000 one-byte x
            // characters.
            Assert.Equal(100006, ((byte[])k.AS_GetRecords("textos", -1, out recs, 0, "", ref pars, ref owner)).Length);
        }

        [Fact]
        public void AplicaCambios()
        {
            Sql("CREATE TABLE cargos(codigo PRIMARY KEY, nombre)");
            int errores;
            object owner = null;
            // A delta packet with a header and two rows. With no failed row the call gives
            // DBNull.Value and zero errors.
            Assert.Equal(DBNull.Value, k.AS_ApplyUpdates("cargos", Encoding.UTF8.GetBytes("codigo\tnombre\n1\tJefe\n2\tAuxiliar"), -1, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { "1\tJefe", "2\tAuxiliar" }, Sql("SELECT * FROM cargos"));
            // Row 1 breaks the primary key and reports a UNIQUE error, but row 3 is still
            // inserted. So errores is 1 and the table ends with 3 rows.
            Assert.Contains("UNIQUE", Texto(k.AS_ApplyUpdates("cargos", Encoding.UTF8.GetBytes("codigo\tnombre\n1\tOtro\n3\tAnalista"), -1, out errores, ref owner)));
            Assert.Equal(1, errores);
            Assert.Equal(3, Sql("SELECT * FROM cargos").Length);
        }

        [Fact]
        public void ParametrosFilasYEjecucion()
        {
            Sql("CREATE TABLE areas(codigo TEXT, nombre TEXT)");
            Sql("INSERT INTO areas VALUES ('1', 'Ventas'), ('2', 'Compras')");
            object owner = null;
            // Column names and declared types of areas, under the header Nombre, Tipo.
            Assert.Equal("Nombre\tTipo\ncodigo\tTEXT\nnombre\tTEXT", Texto(k.AS_GetParams("areas", ref owner)));
            // The row packet codigo / 2 selects the rows whose codigo equals 2.
            Assert.Equal("codigo\tnombre\n2\tCompras", Texto(k.AS_RowRequest("areas", Encoding.UTF8.GetBytes("codigo\n2"), 0, ref owner)));
            // The count comes back as a long, and both forms of Data give the same result.
            Assert.Equal(2L, k.AS_DataRequest("areas", new object[] { "" }));
            Assert.Equal(2L, k.AS_DataRequest("areas", DBNull.Value));
            object pars = "Ventas";
            k.AS_Execute("areas", "DELETE FROM areas WHERE nombre = ?", ref pars, ref owner);
            // owner receives the affected-row count, 1 for the single Ventas row.
            Assert.Equal(1, owner);
            Assert.Equal(1L, k.AS_DataRequest("areas", DBNull.Value));
        }

        [Fact]
        public void ProveedorInexistente()
        {
            int recs;
            object pars = DBNull.Value, owner = null;
            // A server fault for an unknown table reaches the caller as a COMException carrying
            // the SQLite message.
            Assert.Contains("no such table: nada", Assert.Throws<COMException>(() => k.AS_GetRecords("nada", -1, out recs, 0, "", ref pars, ref owner)).Message);
        }

        [Fact]
        public void Generico()
        {
            object salida;
            Assert.Equal(2, k.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "a", "b" }, (object[])salida);
            // DBNull.Value is expected to arrive as a one-element array holding an empty string,
            // so the echo count is 1.
            Assert.Equal(1, k.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
        }

        [Fact]
        public void FechaServidor()
        {
            // Server and test share one machine, so a minute either way is enough.
            Assert.InRange(k.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutaSql()
        {
            Sql("CREATE TABLE sedes(codigo, nombre)");
            // For a statement the output is its affected-row count: 2 rows inserted.
            Assert.Equal(new object[] { 2 }, Sql("INSERT INTO sedes VALUES (?, ?), (?, ?)", "1", "Norte", "2", "Sur"));
            Assert.Equal(new object[] { "2\tSur" }, Sql("SELECT * FROM sedes WHERE nombre = ?", "Sur"));
            object salida;
            string error;
            // Called directly rather than through Sql, since a malformed statement must return 1
            // with SQLite's syntax error.
            Assert.Equal(1, k.EjecutarSQL(new object[] { "SELEC 1" }, out salida, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void SalidasYRmtDeLaEmpresa()
        {
            k.AsignaEmpresa(new object[] { "E01" });
            k.ActualizarSalidas("NOMINA");
            // The exit record carries the logged-in user and the company set just before. char(9)
            // joins them with a tab.
            Assert.Equal(new object[] { "kactus\tE01" }, Sql("SELECT usuario || char(9) || empresa FROM salidas WHERE programa = 'NOMINA'"));
            int id = k.GenerarRMT(new object[] { "x", "y" });
            Assert.Equal(new object[] { "E01\tx\ty" }, Sql("SELECT empresa || char(9) || datos FROM rmt WHERE id = ?", id));
            // The ids come from an integer primary key, so the next insertion gets id + 1.
            Assert.Equal(id + 1, k.GenerarRMT(new object[] { "z" }));
        }

        [Fact]
        public void RutasDeProgramas()
        {
            Sql("INSERT INTO programas VALUES ('NM', '/kactus/nm.exe')");
            object salida;
            k.BuscarPathProgramaArreglo(new object[] { "NM", "XX" }, "-e 1", "A", "kactus", out salida);
            // A known code gives its route, a space and the parameters. The unknown XX gives an
            // empty string.
            Assert.Equal(new object[] { "/kactus/nm.exe -e 1", "" }, (object[])salida);
        }

        [Fact]
        public void CierraElCanal()
        {
            // A separate session, so disposing it leaves k usable for the other tests.
            KSoIamen sesion = Conecta();
            sesion.Dispose();
            // After Dispose, any call is expected to fail with COMException.
            Assert.Throws<COMException>(() => sesion.BuscarFechaServidor());
        }
    }
}
