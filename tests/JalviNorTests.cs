using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using Xunit;

namespace QualeNia.Tests
{
    /// <summary>
    /// Drives JalviNor as the COM client does, against the stand-in server hosted in-process on a
    /// free loopback port; each test starts with a channel that has logged in as "ana".
    /// </summary>
    public class JalviNorTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly JalviNor server = new JalviNor();

        public JalviNorTests()
        {
            // Binding to port 0 lets the operating system pick an unused port; the listener is
            // stopped so that the service host can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = JalviNorService.Start(port);
            server.Set_Appserver("localhost", port.ToString());
            // Every test relies on this login, so a failure here fails the test before its own
            // steps run.
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secret" }, out _, out _));
        }

        public void Dispose()
        {
            // Abort ends the host at once, without waiting for open sessions to close.
            host.Abort();
        }

        /// <summary>
        /// The service is per-session, so a new host holds no logged-in session; the next call from
        /// JalviNor meets a server that does not know it. Passing a subclass of JalviNorService as
        /// service swaps in one of the reply-losing variants below.
        /// </summary>
        void RestartServer(Type service = null)
        {
            host.Abort();
            host = JalviNorService.Start(port, service);
        }

        /// <summary>
        /// Throws if the result is not a byte array, which fails the test.
        /// </summary>
        static string Text(object packet)
        {
            return Encoding.UTF8.GetString((byte[])packet);
        }

        [Fact]
        public void LogsInAndReportsARefusedLogin()
        {
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secret" }, out object dataOut, out _));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out _, out string error));
            Assert.Equal("User and password are required", error);
        }

        [Fact]
        public void ReadsProviderData()
        {
            object ownerData = "owner";
            object parameters = new object[] { 1, "b" };
            Assert.Equal("Providers of ana", server.AS_GetProviderNames());
            Assert.Equal("Params|dsp", Text(server.AS_GetParams("dsp", ref ownerData)));
            // Packet joins provider, command text and Describe(params) with "|", and Describe
            // gives the count, a colon and the items: two items give "2:1,b", and RecsOut is that
            // same count, 2.
            Assert.Equal("dsp|select|2:1,b", Text(server.AS_GetRecords("dsp", -1, out int recsOut, 0, "select", ref parameters, ref ownerData)));
            Assert.Equal(2, recsOut);
            Assert.Equal("dsp|row|3", Text(server.AS_RowRequest("dsp", "row", 3, ref ownerData)));
            Assert.Equal("dsp|2:a,2", server.AS_DataRequest("dsp", new object[] { "a", 2 }));
        }

        [Fact]
        public void GetRecordsNormalisesParamsAndCommandText()
        {
            object ownerData = null;
            object parameters = 5;
            // A lone 5 arrives as a one-item array ("1:5"), and a null command text arrives as
            // empty, leaving nothing between the two bars. JalviNor then sets the ref argument to
            // string.Empty.
            Assert.Equal("dsp||1:5", Text(server.AS_GetRecords("dsp", -1, out _, 0, null, ref parameters, ref ownerData)));
            Assert.Equal(string.Empty, parameters);
            parameters = DBNull.Value;
            // DBNull goes out as one empty item, so Describe gives "1:" and RecsOut is 1.
            Assert.Equal("dsp|q|1:", Text(server.AS_GetRecords("dsp", -1, out int recsOut, 0, "q", ref parameters, ref ownerData)));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void WritesProviderData()
        {
            object ownerData = "owner";
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("dsp", new byte[] { 1 }, 0, out int errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            object parameters = "p";
            server.AS_Execute("dsp", "update", ref parameters, ref ownerData);
            Assert.Equal("dsp|update|p", ownerData);
        }

        [Fact]
        public void GenericCallsTheServer()
        {
            Assert.Equal(2, server.Generic(new object[] { "x", "y" }, out object dataOut));
            Assert.Equal(new object[] { "y", "x" }, (object[])dataOut);
        }

        [Fact]
        public void DBNullIsSentAsOneEmptyItem()
        {
            Assert.Equal("dsp|1:", server.AS_DataRequest("dsp", DBNull.Value));
            // DBNull again becomes one empty item, so the count is 1 and the reversed array is one
            // empty string.
            Assert.Equal(1, server.Generic(DBNull.Value, out object dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void ReturnsTheServerDate()
        {
            // Client and server run on one machine, so a minute either way only allows for the
            // time the call takes.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void CallsTheProgramServices()
        {
            server.ActualizarSalidas("P1");
            server.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-q", "A", "ana", out object paths);
            // Each path is built as type/user/program followed by a space and the parameters.
            Assert.Equal(new object[] { "A/ana/P1 -q", "A/ana/P2 -q" }, (object[])paths);
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
            server.AsignaEmpresa(new object[] { "ACME" });
        }

        [Fact]
        public void ExecutesSql()
        {
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out object rows, out _));
            Assert.Equal(new object[] { "1:select 1" }, (object[])rows);
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out _, out string error));
            Assert.Equal("The SQL statement is empty", error);
        }

        [Fact]
        public void ReconnectsAndLogsInAgainButAsExecuteDoesNot()
        {
            // The count is read before the restart so that only the logins made by this test are
            // measured.
            int logins = JalviNorService.Logins;
            RestartServer();
            Assert.Equal(0, server.EjecutarSQL(new object[] { "select 1" }, out _, out _));
            // EjecutarSQL succeeded on the new host, and exactly one more login was made, so
            // JalviNor connected again and logged in once before repeating the call.
            Assert.Equal(logins + 1, JalviNorService.Logins);
            RestartServer();
            object parameters = null, ownerData = null;
            // After a second restart, AS_Execute gets no such retry and fails.
            Assert.Throws<COMException>(() => server.AS_Execute("dsp", "update", ref parameters, ref ownerData));
        }

        [Fact]
        public void ARefusedReloginIsACOMExceptionWithTheServerText()
        {
            // The refused login data ("ana" with an empty password) becomes what JalviNor repeats
            // when it logs in again.
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out _, out _));
            RestartServer();
            object parameters = 1, ownerData = null;
            var e = Assert.Throws<COMException>(() => server.AS_GetRecords("dsp", -1, out _, 0, "q", ref parameters, ref ownerData));
            // The repeated login is refused, and the server's refusal text becomes the exception
            // message.
            Assert.Equal("User and password are required", e.Message);
        }

        [Fact]
        public void AServerFaultIsACOMExceptionWithItsText()
        {
            var other = new JalviNor();
            other.Set_Appserver("localhost", port.ToString());
            var e = Assert.Throws<COMException>(() => other.AS_GetProviderNames());
            Assert.Equal("The session has not logged in", e.Message);
            other.Dispose();
        }

        [Fact]
        public void ProgramLoginAfterTheServerHasGoneReturnsOneWithTheErrorText()
        {
            host.Abort();
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "secret" }, out object dataOut, out string error));
            // With the host gone, the login fails inside JalviNor: dataOut comes back as 0, not
            // null, and error holds the failure text.
            Assert.Equal(0, dataOut);
            Assert.False(string.IsNullOrEmpty(error));
        }

        /// <summary>Logs in as the stand-in does, then drops the connection before replying.</summary>
        public class LosesTheLoginReply : JalviNorService, ServiceReference.IJalviNorWCF
        {
            /// <summary>
            /// Listing the interface again and implementing the member explicitly makes WCF
            /// dispatch ProgramLogin here. The base class's public method still does the login
            /// before the channel is dropped.
            /// </summary>
            int ServiceReference.IJalviNorWCF.ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
            {
                int result = ProgramLogin(pDataIN, out pDataOUT, out pStError);
                OperationContext.Current.Channel.Abort();
                return result;
            }
        }

        [Fact]
        public void AReloginWhoseReplyIsLostIsACOMException()
        {
            RestartServer(typeof(LosesTheLoginReply));
            object parameters = 1, ownerData = null;
            // The restart forces a repeated login, and the loss of its reply is reported as a
            // COMException rather than retried.
            Assert.Throws<COMException>(() => server.AS_GetRecords("dsp", -1, out _, 0, "q", ref parameters, ref ownerData));
        }

        /// <summary>Applies each update as the stand-in does, then drops the connection before replying.</summary>
        public class LosesTheUpdateReply : JalviNorService, ServiceReference.IJalviNorWCF
        {
            object ServiceReference.IJalviNorWCF.AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
            {
                // The update is counted before the channel is aborted, so the server has done the
                // work even though the client gets no reply.
                AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                OperationContext.Current.Channel.Abort();
                return null;
            }
        }

        [Fact]
        public void AnUpdateWhoseReplyIsLostIsNotSentAgain()
        {
            RestartServer(typeof(LosesTheUpdateReply));
            // Connecting and logging in explicitly on the restarted host means the update goes out
            // on a session that is already logged in.
            server.Set_Appserver("localhost", port.ToString());
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secret" }, out _, out _));
            int updates = JalviNorService.Updates;
            object ownerData = null;
            Assert.Throws<COMException>(() => server.AS_ApplyUpdates("dsp", new byte[] { 1 }, 0, out _, ref ownerData));
            // Exactly one more update was counted, so JalviNor did not send the update again after
            // losing its reply.
            Assert.Equal(updates + 1, JalviNorService.Updates);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            // After Dispose, any further call fails with a COMException.
            server.Dispose();
            Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { 1 }));
        }
    }
}
