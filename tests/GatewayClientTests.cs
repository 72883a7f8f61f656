using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using ProgramGateway;
using Xunit;

namespace ProgramGateway.Tests
{
    /// <summary>
    /// Runs the stand-in application server as a user does, mono AppServer.exe PORT, on a free port.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly string Port;
        Process server;

        public ServerFixture()
        {
            // Port 0 lets the system choose a free port; the listener stops at once so the server
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        void Start()
        {
            server = Process.Start(new ProcessStartInfo("mono", "AppServer.exe " + Port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            // Waiting for this line keeps a test from calling before the server's host is open.
            Assert.Contains("listening", Line());
        }

        /// <summary>The next line that the server prints.</summary>
        public string Line()
        {
            var line = server.StandardOutput.ReadLineAsync();
            // A server that hangs fails the test after 30 seconds instead of blocking the run.
            Assert.True(line.Wait(30000), "the server printed nothing");
            return line.Result;
        }

        public void Restart()
        {
            // The new process keeps none of the old one's sessions, so clients must reconnect.
            Dispose();
            Start();
        }

        public void Dispose()
        {
            server.Kill();
            // Waiting for the exit lets the port be taken again by the next Start.
            server.WaitForExit();
        }
    }

    /// <summary>
    /// Each test closes its client: under Mono the server serves no new session while one that
    /// connected has sent nothing.
    /// </summary>
    public class GatewayClientTests : IClassFixture<ServerFixture>, IDisposable
    {
        readonly ServerFixture server;
        /// <summary>
        /// xUnit builds a new test class, and so a new client, for every test, while one server
        /// serves the whole class.
        /// </summary>
        readonly GatewayClient client = new GatewayClient();
        object salida, owner = "";
        string error;
        int filas, errores;

        public GatewayClientTests(ServerFixture server)
        {
            this.server = server;
            client.Set_Appserver("localhost", server.Port);
        }

        public void Dispose()
        {
            client.Dispose();
        }

        static string Rows(string table, params string[] rows)
        {
            // Builds the shape DataTable XML has: a DocumentElement root holding one element per
            // row, named after the table.
            return "<DocumentElement>" + string.Concat(rows.Select(r => "<" + table + ">" + r + "</" + table + ">")) + "</DocumentElement>";
        }

        string Records(string provider, string commandText, object pars)
        {
            // Count -1 asks for every row; filas is set as a side effect for the test to check.
            return (string)client.AS_GetRecords(provider, -1, out filas, 0, commandText, ref pars, ref owner);
        }

        [Fact]
        public void ProgramLoginNeedsUserAndPassword()
        {
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, (object[])salida);
            Assert.Equal(1, client.ProgramLogin(new object[] { "", "clave" }, out salida, out error));
            Assert.Contains("obligatorios", error);
        }

        [Fact]
        public void AppServerCallsWriteAndReadProviderRows()
        {
            // Each test uses its own table name because every test in the class shares one server.
            client.EjecutarSQL(new object[] { "CREATE TABLE libros (id INTEGER, titulo TEXT)" }, out salida, out error);
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("libros", Rows("libros", "<id>1</id><titulo>Uno</titulo>", "<id>2</id><titulo>Dos</titulo>"), -1, out errores, ref owner));
            Assert.Equal(0, errores);
            object pars = DBNull.Value;
            string datos = (string)client.AS_GetRecords("libros", -1, out filas, 0, null, ref pars, ref owner);
            Assert.Equal(2, filas);
            Assert.Contains("<titulo>Uno</titulo>", datos);
            Assert.Contains("<titulo>Dos</titulo>", datos);
            // The ref argument comes back changed: the DBNull.Value sent returns as an empty
            // string.
            Assert.Equal("", pars);
            Assert.Contains("<name>libros</name>", (string)client.AS_GetProviderNames());
            Assert.Contains("<name>titulo</name>", (string)client.AS_GetParams("libros", ref owner));
            Assert.Contains("<titulo>Dos</titulo>", (string)client.AS_RowRequest("libros", 2, 0, ref owner));
            object id = 1;
            // A single value passed by ref is bound as @p1.
            client.AS_Execute("libros", "DELETE FROM libros WHERE id = @p1", ref id, ref owner);
            Assert.DoesNotContain("Uno", Records("libros", "", DBNull.Value));
            // One of the two rows is left after the delete.
            Assert.Equal(1, filas);
            Assert.Equal("a,b", client.AS_DataRequest("libros", new object[] { "a", "b" }));
        }

        [Fact]
        public void EjecutarSQLReturnsRowsOrTheSqliteError()
        {
            // 41 is bound as @p1, so the query gives 41 + 1 = 42.
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT @p1 + 1 AS total", 41 }, out salida, out error));
            Assert.Contains("<total>42</total>", (string)((object[])salida)[0]);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELEC 1" }, out salida, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void GenericReturnsCountAndItems()
        {
            Assert.Equal(2, client.Generic(new object[] { "a", 7 }, out salida));
            Assert.Equal(new object[] { "a", 7 }, (object[])salida);
        }

        [Fact]
        public void OlderCallsReachTheServer()
        {
            // The server runs on this machine, so its clock should agree with this one to within a
            // minute.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            client.BuscarPathProgramaArreglo(new object[] { "nomina", "caja" }, "", "", "", out salida);
            var paths = (object[])salida;
            Assert.Equal(2, paths.Length);
            Assert.EndsWith("nomina.exe", (string)paths[0]);
            Assert.EndsWith("caja.exe", (string)paths[1]);
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
            // Each call's line is read right after it, so the server's lines must come in the
            // order of the calls.
            Assert.Equal("GenerarRMT 1,2,3", server.Line());
            client.AsignaEmpresa(new object[] { "ACME" });
            Assert.Equal("AsignaEmpresa ACME", server.Line());
            client.ActualizarSalidas("nomina");
            Assert.Equal("ActualizarSalidas nomina", server.Line());
        }

        [Fact]
        public void GetRecordsReconnectsAndSignsInAgainAfterTheServerRestarts()
        {
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            // After this the client's old connection and sign-in are gone; the next call must
            // reconnect and sign in again.
            server.Restart();
            Assert.Contains("<cinco>5</cinco>", Records("x", "SELECT 5 AS cinco", DBNull.Value));
        }

        [Fact]
        public void CallAfterDisposeThrowsComException()
        {
            client.Dispose();
            Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out salida));
        }

        [Fact]
        public void CallBeforeSetAppserverThrowsComExceptionNamingNullReference()
        {
            var e = Assert.Throws<COMException>(() => new GatewayClient().Generic(new object[] { 1 }, out salida));
            Assert.Contains("NullReferenceException", e.Message);
        }

        [Fact]
        public void ServerFaultReachesClientWithItsText()
        {
            object pars = null;
            var e = Assert.Throws<COMException>(() => client.AS_Execute("nada", "DELETE FROM nada", ref pars, ref owner));
            Assert.Contains("no such table: nada", e.Message);
        }

        [Fact]
        public void SingleValuesAndDBNullAreSentAsArrays()
        {
            Assert.Contains("<doble>10</doble>", Records("x", "SELECT @p1 * 2 AS doble", 5));
            Assert.Contains("<tipo>text</tipo>", Records("x", "SELECT typeof(@p1) AS tipo", DBNull.Value));
            // DBNull.Value is sent as a one-item array holding an empty string, so the count is 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
            Assert.Equal("", client.AS_DataRequest("x", DBNull.Value));
        }

        [Fact]
        public void ApplyUpdatesReturnsTheErrorOfARowThatFails()
        {
            client.EjecutarSQL(new object[] { "CREATE TABLE unicos (id INTEGER PRIMARY KEY)" }, out salida, out error);
            // The second row repeats id 1 and fails; with MaxErrors -1 the error is returned
            // instead of stopping the call.
            Assert.Contains("UNIQUE", (string)client.AS_ApplyUpdates("unicos", Rows("unicos", "<id>1</id>", "<id>1</id>"), -1, out errores, ref owner));
            Assert.Equal(1, errores);
        }

        /// <summary>
        /// Another client's query keeps the server's database busy for some seconds, so the call
        /// reaches the server and waits there while its reply times out.
        /// </summary>
        async Task WhileTheServerIsBusy(Action call)
        {
            // The client's channel is read from its private field com so that its reply timeout
            // can be cut to one second.
            var channel = (IContextChannel)typeof(GatewayClient).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            channel.OperationTimeout = TimeSpan.FromSeconds(1);
            using (var otro = new GatewayClient())
            {
                object s;
                string e;
                otro.Set_Appserver("localhost", server.Port);
                otro.ProgramLogin(new object[] { "ana", "clave" }, out s, out e);
                var lento = Task.Run(() => otro.EjecutarSQL(new object[] { "WITH RECURSIVE c(n) AS (SELECT 1 UNION ALL SELECT n + 1 FROM c WHERE n < 20000000) SELECT count(*) FROM c" }, out s, out e));
                // The pause lets the slow query reach the server before the call under test.
                Thread.Sleep(300);
                Assert.Throws<COMException>(call);
                // Awaiting keeps the other client open until its own call has ended.
                await lento;
            }
        }

        [Fact]
        public async Task WritesWhoseReplyTimesOutAreNotSentAgain()
        {
            // The writes below need a signed-in session.
            client.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error);
            client.EjecutarSQL(new object[] { "CREATE TABLE lentos (id INTEGER)" }, out salida, out error);
            await WhileTheServerIsBusy(() => client.AS_ApplyUpdates("lentos", Rows("lentos", "<id>1</id>"), -1, out errores, ref owner));
            await WhileTheServerIsBusy(() => client.EjecutarSQL(new object[] { "INSERT INTO lentos VALUES (2)" }, out salida, out error));
            // The writes whose reply timed out run on the server when the long query ends,
            // which may be after the client's next call.
            Thread.Sleep(1000);
            Records("lentos", "", DBNull.Value);
            // One row per write: a write sent again after its timeout would leave more than two
            // rows.
            Assert.Equal(2, filas);
        }

        [Fact]
        public void OlderCallGivenNoArrayPutsTwoSpacesBeforeTheMessage()
        {
            var e = Assert.Throws<COMException>(() => client.GenerarRMT("x"));
            // The call gets a string instead of an array, and the server's error text then holds
            // two spaces after the exception name.
            Assert.Contains("InvalidCastException  ", e.Message);
        }
    }
}
