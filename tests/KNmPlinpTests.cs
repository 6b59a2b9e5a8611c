using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KNmPlinpBD;
using Xunit;

namespace Tests
{
   // Each test opens the stand-in server on a loopback port of its own and calls KNmPlinp as the
   // desktop application does.
   public class KNmPlinpTests : IDisposable
   {
       private readonly int _port;
       private ServiceHost _host;

       public KNmPlinpTests()
       {
           // Binding to port 0 makes the system pick a free port. The listener is stopped before
           // the host opens so the port is free for it.
           var listener = new TcpListener(IPAddress.Loopback, 0);
           listener.Start();
           _port = ((IPEndPoint)listener.LocalEndpoint).Port;
           listener.Stop();
           _host = AppServer.Server.Open(_port);
       }

       public void Dispose()
       {
           // Abort does not wait for open client sessions to finish. It also ends a host that a
           // test has already replaced on the same port.
           _host.Abort();
       }

       private KNmPlinp SignIn(string user)
       {
           var client = new KNmPlinp();
           client.Set_Appserver("127.0.0.1", _port.ToString());
           object dataOut;
           string error;
           Assert.Equal(0, client.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error));
           Assert.Equal(new object[] { user }, (object[])dataOut);
           return client;
       }

       // What the stand-in server prints while the calls run: one line per call it gets.
       private static string ServerLog(Action calls)
       {
           // The server runs in this process, so its Console.WriteLine lines land in this writer.
           // The finally block puts the real console back even when an assertion inside calls
           // fails.
           var log = new StringWriter();
           var console = Console.Out;
           Console.SetOut(log);
           try
           {
               calls();
           }
           finally
           {
               Console.SetOut(console);
           }
           return log.ToString();
       }

       [Fact]
       public void ProgramLogin_SignsIn_RefusesAnEmptyUser_AndReportsADroppedSession()
       {
           var client = SignIn("ana");
           object dataOut;
           string error;
           // A second login on the same client with an empty user is refused with the server's
           // text.
           Assert.Equal(1, client.ProgramLogin(new object[] { "", "secret" }, out dataOut, out error));
           Assert.Equal("Login refused: no user given", error);

           // Once the host is gone, the test expects no exception. The call returns 0, dataOut is
           // the int 0 rather than an array, and the failure shows only in error.
           _host.Close();
           Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
           Assert.Equal(0, dataOut);
           Assert.NotEmpty(error);
       }

       [Fact]
       public void Generic_SendsDBNullAsOneEmptyItem()
       {
           object dataOut;
           // DBNull becomes a single empty string, so the echoed count is 1.
           Assert.Equal(1, SignIn("ana").Generic(DBNull.Value, out dataOut));
           Assert.Equal(new object[] { "" }, (object[])dataOut);
       }

       [Fact]
       public void BuscarFechaServidor_ReturnsTheServersClock()
       {
           // Server and test share one machine clock, so a one-minute window is enough.
           Assert.InRange(SignIn("ana").BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
       }

       [Fact]
       public void EjecutarSQL_ReturnsTheServersRows()
       {
           object dataOut;
           string error;
           Assert.Equal(1, SignIn("ana").EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
           Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
           Assert.Equal("", error);
       }

       [Fact]
       public void BuscarPathProgramaArreglo_AndActualizarSalidas()
       {
           var client = SignIn("ana");
           object paths;
           // The server turns each program into one path, so two in gives two out.
           // ActualizarSalidas only has to return without a fault.
           client.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "U", "ana", out paths);
           Assert.Equal(2, ((object[])paths).Length);
           client.ActualizarSalidas("P1");
       }

       [Fact]
       public void AsignaEmpresa_AndSucursales()
       {
           var client = SignIn("ana");
           client.AsignaEmpresa(new object[] { "01" });
           object dataOut;
           string error;
           Assert.Equal(2, client.Sucursales(new object[] { "01", "02" }, out dataOut, out error));
           Assert.Equal(new object[] { "01", "02" }, (object[])dataOut);
       }

       [Fact]
       public void Procesar_Progreso_AndGenerarRMT()
       {
           var client = SignIn("ana");
           object dataOut;
           string error;
           Assert.Equal(1, client.Procesar(new object[] { "job" }, out dataOut, out error));
           Assert.Equal(new object[] { "job" }, (object[])dataOut);
           Assert.Equal(2, client.Progreso(new object[] { "job", 50 }, out dataOut, out error));
           Assert.Equal(new object[] { "job", 50 }, (object[])dataOut);
           // GenerarRMT returns the number of items sent: three.
           Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
       }

       [Fact]
       public void ReadsThroughAProvider_WrappingParamsAndHandingThemBackEmpty()
       {
           var client = SignIn("ana");
           int errorCount;
           // "owner" appears in every server log line below, and AS_GetParams hands it back
           // unchanged.
           object ownerData = "owner";
           client.AS_ApplyUpdates("Read", Encoding.UTF8.GetBytes("packet"), 0, out errorCount, ref ownerData);
           // Providers is static on the server class, so names written by other tests in the
           // process can also appear; hence Contains rather than Equal.
           Assert.Contains("Read", ((string)client.AS_GetProviderNames()).Split(','));
           Assert.Equal("owner", client.AS_GetParams("Read", ref ownerData));

           int recsOut = 0;
           // Each triple holds the parameter sent, how the server prints it, and the expected
           // RecsOut. For example, 5 is wrapped as [5] and gives 1, { 1, 2 } gives 2, and DBNull
           // arrives as one empty item, printed [] with RecsOut 1.
           foreach (var sent in new[] { new object[] { DBNull.Value, "[]", 1 }, new object[] { 5, "[5]", 1 }, new object[] { new object[] { 1, 2 }, "[1, 2]", 2 } })
           {
               object parameters = sent[0], records = null;
               // The null CommandText prints as nothing between the commas.
               Assert.Equal("AS_GetRecords(Read, -1, 0, , " + sent[1] + ", owner)" + Environment.NewLine,
                            ServerLog(() => records = client.AS_GetRecords("Read", -1, out recsOut, 0, null, ref parameters, ref ownerData)));
               Assert.Equal("packet", Encoding.UTF8.GetString((byte[])records));
               Assert.Equal(sent[2], recsOut);
               // Whatever was sent, parameters comes back as an empty string.
               Assert.Equal("", parameters);
           }

           Assert.Equal("row", client.AS_RowRequest("Read", "row", 0, ref ownerData));
           // The server joins the items with commas.
           Assert.Equal("a,b", client.AS_DataRequest("Read", new object[] { "a", "b" }));
       }

       [Fact]
       public void WritesThroughAProvider_NullResultReachesTheCallerAsDBNull()
       {
           var client = SignIn("ana");
           int errorCount;
           object ownerData = null;
           // The server returns null here; the client is expected to turn it into DBNull.
           Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Write", new byte[] { 1 }, 0, out errorCount, ref ownerData));
           Assert.Equal(0, errorCount);
           object parameters = "p";
           client.AS_Execute("Write", "UPDATE", ref parameters, ref ownerData);
           // AS_Execute hands parameters back unchanged.
           Assert.Equal("p", parameters);

           // Under Mono a server restart reaches the client as a timeout. A timeout leaves it unknown
           // whether the server applied the delta, so it is not sent again.
           _host.Close();
           // The host is reopened on the same port, so a resend could have succeeded; the throw
           // shows that none was made.
           _host = AppServer.Server.Open(_port);
           var ex = Assert.Throws<COMException>(() => client.AS_ApplyUpdates("Write", new byte[] { 2 }, 0, out errorCount, ref ownerData));
           // EndsWith, because the message may carry text before the fixed idle-session sentence.
           Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
       }

       [Fact]
       public void ServerFault_ReachesTheCallerAsCOMExceptionWithTheServersText()
       {
           int recsOut;
           object parameters = DBNull.Value, ownerData = null;
           // The FaultException text from the server becomes the whole message, not just its end.
           var ex = Assert.Throws<COMException>(() => SignIn("ana").AS_GetRecords("Nobody", -1, out recsOut, 0, "", ref parameters, ref ownerData));
           Assert.Equal("Provider Nobody has no data", ex.Message);
       }

       [Fact]
       public void AfterAServerRestart_RetryingMethodsSignInAgain_OthersReportTheIdleSession()
       {
           var retrying = SignIn("ana");
           var other = SignIn("eva");
           _host.Close();
           _host = AppServer.Server.Open(_port);

           object dataOut;
           string error;
           // The log starting with the login shows that the client signed in again with its stored
           // user and password before running the query. The query then returns its echoed count
           // of 1.
           Assert.StartsWith("ProgramLogin(ana, secret)",
                             ServerLog(() => Assert.Equal(1, retrying.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error))));

           // Both clients were logged in before the restart, yet only the retrying method
           // recovers; this one throws the idle-session message.
           var ex = Assert.Throws<COMException>(() => other.BuscarFechaServidor());
           Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", ex.Message);
       }

       [Fact]
       public void Dispose_ClosesTheChannel_EvenAfterTheServerHasGone()
       {
           var client = SignIn("ana");
           client.Dispose();
           // A disposed client no longer reaches the server and reports this as a COMException.
           Assert.Throws<COMException>(() => client.BuscarFechaServidor());

           client = SignIn("ana");
           _host.Close();
           // This test passes only if Dispose does not throw once the host has been closed.
           client.Dispose();
       }
   }
}
