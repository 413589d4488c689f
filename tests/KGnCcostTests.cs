using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KGnCcostBD;
using Xunit;

// The tests share the console and the stand-in's stored rows, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class KGnCcostTests : IDisposable
{
    readonly string port;
    ServiceHost host;
    readonly KGnCcost server = new KGnCcost();
    /// <summary>
    /// These are the shared out and ref targets. ownerData starts as "", and several tests assert
    /// on what a call writes into it.
    /// </summary>
    object data, ownerData = "";
    string error;
    int count;

    public KGnCcostTests()
    {
        // Port 0 lets the system pick a free port. The listener is stopped so that the host can
        // bind the same number.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        port = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
        free.Stop();
        host = AppServer.Server.Start(port);
        server.Set_Appserver("localhost", port);
    }

    public void Dispose()
    {
        // Abort ends the host at once, without waiting for the client's open session to close.
        host.Abort();
    }

    void Login()
    {
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
    }

    /// <summary>
    /// The new host listens on the same port, so the client's address still fits. The old sessions,
    /// and the user each one held, are gone, but the static rows survive.
    /// </summary>
    void RestartServer()
    {
        host.Abort();
        host = AppServer.Server.Start(port);
    }

    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

    ICommunicationObject Channel()
    {
        // Reads the private field "com" of KGnCcost. The timeout test also casts it to
        // IContextChannel to shorten its OperationTimeout.
        return (ICommunicationObject)typeof(KGnCcost).GetField("com", Hidden).GetValue(server);
    }

    // What the library offers.

    [Fact]
    public void Connect_opens_a_channel_that_Dispose_closes()
    {
        Login();
        Assert.Equal(CommunicationState.Opened, Channel().State);
        server.Dispose();
        // Reading the field after Dispose shows that the client still holds the same channel, now
        // Closed.
        Assert.Equal(CommunicationState.Closed, Channel().State);
    }

    [Fact]
    public void ProgramLogin_returns_the_servers_data()
    {
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
        Assert.Equal(new object[] { "ana" }, data);
        Assert.Equal("", error);
    }

    [Fact]
    public void ApplyUpdates_stores_rows_that_GetRecords_reads_back()
    {
        Login();
        object rows = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" }, new object[] { 3, "Eva" } };
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("CLIENTES", rows, 0, out count, ref ownerData));
        Assert.Equal(0, count);
        object parameters = 5;
        object records = server.AS_GetRecords("CLIENTES", 2, out count, 0, "SELECT", ref parameters, ref ownerData);
        Assert.Equal(2, count);
        Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, records);
        Assert.Equal("", parameters);
        Assert.Equal(new object[] { "ana", null, "SELECT", new object[] { 5 } }, ownerData);
    }

    [Fact]
    public void AS_Execute_sends_the_command_and_hands_back_Params()
    {
        Login();
        object parameters = new object[] { 7 };
        server.AS_Execute("CLIENTES", "RECALCULAR", ref parameters, ref ownerData);
        // parameters is replaced by the echo: user, null company, provider, command, and the {7}
        // that was sent.
        Assert.Equal(new object[] { "ana", null, "CLIENTES", "RECALCULAR", new object[] { 7 } }, parameters);
    }

    [Fact]
    public void Provider_metadata_and_requests_reach_the_server()
    {
        Login();
        server.AS_ApplyUpdates("PROVEEDORES", new object[] { 1 }, 0, out count, ref ownerData);
        // Because the rows are static, other tests' providers may also be listed. The check
        // therefore splits on commas and only looks for PROVEEDORES.
        Assert.Contains("PROVEEDORES", ((string)server.AS_GetProviderNames()).Split(','));
        ownerData = "dueño";
        Assert.Equal(new object[] { "ana", null, "P", "dueño" }, server.AS_GetParams("P", ref ownerData));
        Assert.Equal(new object[] { "ana", null, "P", 4, 2, "dueño" }, server.AS_RowRequest("P", 4, 2, ref ownerData));
        Assert.Equal(new object[] { "ana", null, "P", new object[] { "" } }, server.AS_DataRequest("P", DBNull.Value));
    }

    [Fact]
    public void Generic_sends_DBNull_as_an_empty_string()
    {
        Login();
        Assert.Equal(0, server.Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { "ana", null, "" }, data);
    }

    [Fact]
    public void BuscarFechaServidor_returns_the_servers_clock()
    {
        Assert.True((DateTime.Now - server.BuscarFechaServidor()).Duration() < TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_reaches_the_server()
    {
        Login();
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            server.ActualizarSalidas("PROG01");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("programa PROG01, usuario ana", output.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo_returns_the_servers_answer()
    {
        Login();
        server.BuscarPathProgramaArreglo(new object[] { "PROG01" }, "p", "A", "ana", out data);
        Assert.Equal(new object[] { "ana", null, new object[] { "PROG01" }, "p", "A", "ana" }, data);
    }

    [Fact]
    public void GenerarRMT_returns_the_servers_code()
    {
        Login();
        Assert.Equal(2, server.GenerarRMT(new object[] { "RMT", 2026 }));
    }

    [Fact]
    public void AsignaEmpresa_selects_the_company_for_the_session()
    {
        Login();
        server.AsignaEmpresa(new object[] { "EMP1" });
        server.Generic(new object[] { 1 }, out data);
        // The company stored by AsignaEmpresa in this session shows up second in the echo.
        Assert.Equal(new object[] { "ana", "EMP1", 1 }, data);
    }

    [Fact]
    public void EjecutarSQL_returns_code_rows_and_error()
    {
        Login();
        Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        Assert.Equal(new object[] { "ana", null, "SELECT 1" }, data);
        Assert.Equal("", error);
        Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out data, out error));
        Assert.Equal("La sentencia SQL está vacía", error);
    }

    // What the library converts.

    [Fact]
    public void GetRecords_sends_null_CommandText_as_empty_and_DBNull_Params_as_an_empty_string()
    {
        Login();
        object parameters = DBNull.Value;
        server.AS_GetRecords("VACIO", -1, out count, 0, null, ref parameters, ref ownerData);
        Assert.Equal(new object[] { "ana", null, "", new object[] { "" } }, ownerData);
        Assert.Equal("", parameters);
    }

    // Errors.

    [Fact]
    public void A_server_fault_reaches_the_caller_with_its_message()
    {
        COMException ex = Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { 1 }));
        Assert.Equal("Sesión sin ingreso: llame ProgramLogin primero", ex.Message);
    }

    [Fact]
    public void A_call_before_Set_Appserver_is_a_COMException()
    {
        // A client that never got Set_Appserver fails with a COMException whose message begins
        // with the NullReferenceException type name.
        COMException ex = Assert.Throws<COMException>(() => new KGnCcost().AS_GetProviderNames());
        Assert.StartsWith("System.NullReferenceException", ex.Message);
    }

    [Fact]
    public void A_refused_login_returns_1_and_the_servers_text()
    {
        Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out data, out error));
        Assert.Equal("Usuario y clave son obligatorios", error);
    }

    // Reconnect.

    [Fact]
    public void Retrying_calls_log_in_again_after_the_server_restarts()
    {
        Login();
        server.AS_ApplyUpdates("RECONEXION", new object[] { 1 }, 0, out count, ref ownerData);
        RestartServer();
        object parameters = "";
        // The row stored before the restart is still there because the row store is static. The
        // call succeeding at all means the library logged in again on the new session.
        Assert.Equal(new object[] { 1 }, server.AS_GetRecords("RECONEXION", -1, out count, 0, "", ref parameters, ref ownerData));
        RestartServer();
        Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        // The echoed user "ana" after the second restart shows that the new session was logged in
        // again with the earlier credentials.
        Assert.Equal(new object[] { "ana", null, "SELECT 1" }, data);
    }

    [Fact]
    public void ApplyUpdates_that_times_out_is_not_sent_again()
    {
        Login();
        // The stand-in waits on its rows past the client's timeout, then applies the delta.
        object rows = typeof(AppServer.Server).GetField("Rows", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        ManualResetEvent held = new ManualResetEvent(false);
        Thread holder = new Thread(() => { lock (rows) { held.Set(); Thread.Sleep(1000); } });
        holder.Start();
        // Waiting until the holder owns the lock ensures that the call really blocks.
        held.WaitOne();
        ((IContextChannel)Channel()).OperationTimeout = TimeSpan.FromMilliseconds(300);
        Assert.Throws<COMException>(() => server.AS_ApplyUpdates("DEMORA", new object[] { 1 }, 0, out count, ref ownerData));
        holder.Join();
        // Mono's host may take no new connection once a timed-out channel is dropped, so the rows
        // are read through a fresh one.
        RestartServer();
        server.Set_Appserver("localhost", port);
        Login();
        object parameters = "";
        // Exactly one row {1} is found. A resent delta would have stored a second 1, so this shows
        // the timed-out call was not sent again.
        Assert.Equal(new object[] { 1 }, server.AS_GetRecords("DEMORA", -1, out count, 0, "", ref parameters, ref ownerData));
    }

    [Fact]
    public void AS_Execute_and_Generic_do_not_retry()
    {
        Login();
        RestartServer();
        object parameters = "";
        // After the restart, AS_Execute fails instead of reconnecting.
        Assert.Throws<COMException>(() => server.AS_Execute("P", "X", ref parameters, ref ownerData));
        // The client reconnects and logs in again so that Generic's failure comes from the second
        // restart alone.
        server.Set_Appserver("localhost", port);
        Login();
        RestartServer();
        Assert.Throws<COMException>(() => server.Generic(new object[] { 1 }, out data));
    }

    [Fact]
    public void ProgramLogin_reports_a_lost_server_as_0_with_its_text()
    {
        Login();
        host.Abort();
        Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
        // With the host gone, ProgramLogin does not throw. It returns 0, data 0 and a non-empty
        // error text.
        Assert.Equal(0, data);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void Dispose_aborts_a_faulted_channel()
    {
        Login();
        // Mono's channel stays Opened when its connection is lost, so the test faults it itself.
        object proxy = RemotingServices.GetRealProxy(Channel());
        object channel = proxy.GetType().GetField("channel", Hidden).GetValue(proxy);
        // Invokes the protected Fault method on the real channel behind the transparent proxy,
        // found through its private "channel" field.
        typeof(System.ServiceModel.Channels.CommunicationObject).GetMethod("Fault", Hidden).Invoke(channel, null);
        Assert.Equal(CommunicationState.Faulted, Channel().State);
        server.Dispose();
        // Dispose leaves even a faulted channel Closed.
        Assert.Equal(CommunicationState.Closed, Channel().State);
    }
}
