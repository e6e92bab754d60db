/*
 * xUnit tests that run the AppServer stub in process on a free loopback port and drive a KNmActen
 * proxy against it. They check results, how DBNull arguments are sent, how server faults surface
 * as COMException and how a lost session is recovered. xUnit builds a new instance per test, so
 * each test gets its own host and proxy. The server's tables are static and outlive any host, so
 * each test uses a freshly named provider, and data survives LoseSession.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmActenBD;
using Xunit;

public class KNmActenTests : IDisposable
{
    private readonly string port;
    private ServiceHost host;
    private readonly KNmActen proxy = new KNmActen();
    private object dataOut, ownerData, parameters;
    private string error;
    private int count;

    public KNmActenTests()
    {
        // Binding to port 0 lets the system pick a free port; the listener is stopped so the host
        // can bind that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        port = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
        free.Stop();
        host = AppServer.AppServer.Host(port);
        proxy.Set_Appserver("127.0.0.1", port);
    }

    public void Dispose()
    {
        host.Abort();
    }

    private int Login(string password = "clave")
    {
        return proxy.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
    }

    private string Table(params object[][] rows)
    {
        // Format N gives 32 hex digits with no hyphens, so names don't collide across tests and
        // contain no comma, which the AS_GetProviderNames check splits on.
        string provider = "p" + Guid.NewGuid().ToString("N");
        // The server returns null here, and the proxy is expected to hand back DBNull.Value.
        Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates(provider, rows.ToArray<object>(), 0, out count, ref ownerData));
        Assert.Equal(0, count);
        return provider;
    }

    private void LoseSession()
    {
        // Aborting drops the per-session login and leaves the proxy with a dead channel; the new
        // host on the same port still sees the static tables.
        host.Abort();
        host = AppServer.AppServer.Host(port);
    }

    [Fact]
    public void SetAppserverConnectsAndFailsWhereNothingListens()
    {
        Assert.Equal(0, Login());
        host.Abort();
        // A fresh proxy's Set_Appserver is expected to fail at once when nothing listens.
        Assert.ThrowsAny<Exception>(() => new KNmActen().Set_Appserver("127.0.0.1", port));
    }

    [Fact]
    public void ProgramLogin()
    {
        Assert.Equal(0, Login());
        Assert.Equal(new object[] { "ana" }, dataOut);
        Assert.Equal(1, Login(""));
        Assert.Equal(new object[0], dataOut);
        Assert.Equal("User and password are required", error);
    }

    [Fact]
    public void ApplyUpdatesThenGetRecordsWithNullCommandTextAndDBNullParams()
    {
        Login();
        string provider = Table(new object[] { 1, "uno" }, new object[] { 2, "dos" });
        parameters = DBNull.Value;
        object records = proxy.AS_GetRecords(provider, 1, out count, 0, null, ref parameters, ref ownerData);
        Assert.Equal(new object[] { new object[] { 1, "uno" } }, records);
        Assert.Equal(1, count);
        // With Count 1 only the first of the two rows comes back; the DBNull parameters come back
        // as an empty string, and AS_GetParams shows an array holding one empty string.
        Assert.Equal("", parameters);
        Assert.Equal(new object[] { "" }, proxy.AS_GetParams(provider, ref ownerData));
    }

    [Fact]
    public void DataRequestSendsDBNullAsEmptyString()
    {
        Login();
        string provider = Table(new object[] { "", "vacio" }, new object[] { 2, "dos" });
        Assert.Equal(new object[] { new object[] { 2, "dos" } }, proxy.AS_DataRequest(provider, new object[] { 2 }));
        // DBNull passed as data is sent as an empty string, which matches the row keyed by an
        // empty string.
        Assert.Equal(new object[] { new object[] { "", "vacio" } }, proxy.AS_DataRequest(provider, DBNull.Value));
    }

    [Fact]
    public void ProviderNamesParamsAndRowRequest()
    {
        Login();
        string provider = Table(new object[] { 1, "uno" }, new object[] { 2, "dos" });
        Assert.Contains(provider, ((string)proxy.AS_GetProviderNames()).Split(','));
        parameters = new object[] { "x", 3 };
        proxy.AS_GetRecords(provider, -1, out count, 0, "", ref parameters, ref ownerData);
        Assert.Equal(2, count);
        Assert.Equal(new object[] { "x", 3 }, proxy.AS_GetParams(provider, ref ownerData));
        Assert.Equal(new object[] { 2, "dos" }, proxy.AS_RowRequest(provider, new object[] { 2 }, 0, ref ownerData));
    }

    [Fact]
    public void ExecuteDeletesAndAFaultIsACOMExceptionWithItsText()
    {
        Login();
        string provider = Table(new object[] { 1, "uno" });
        parameters = new object[] { "todos" };
        proxy.AS_Execute(provider, "DELETE", ref parameters, ref ownerData);
        parameters = DBNull.Value;
        Assert.Empty((object[])proxy.AS_GetRecords(provider, -1, out count, 0, null, ref parameters, ref ownerData));
        // The FaultException text becomes the COMException message.
        Assert.Equal("Unknown command DROP", Assert.Throws<COMException>(() => proxy.AS_Execute(provider, "DROP", ref parameters, ref ownerData)).Message);
        Assert.Equal("Unknown provider nada", Assert.Throws<COMException>(() => proxy.AS_GetRecords("nada", -1, out count, 0, null, ref parameters, ref ownerData)).Message);
    }

    [Fact]
    public void GenericSendsDBNullAsEmptyString()
    {
        Login();
        Assert.Equal(2, proxy.Generic(new object[] { "a", 1 }, out dataOut));
        Assert.Equal(new object[] { "a", 1 }, dataOut);
        // DBNull arrives as a one-element array, so the server returns length 1 and echoes an
        // array holding one empty string.
        Assert.Equal(1, proxy.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
    }

    [Fact]
    public void BuscarFechaServidor()
    {
        Login();
        Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas()
    {
        Login();
        // The in-process server writes to Console.Out, so output is captured here and the original
        // writer is restored in finally even if the call throws.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            proxy.ActualizarSalidas("NOMINA");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("exit of NOMINA by ana", log.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo()
    {
        Login();
        proxy.BuscarPathProgramaArreglo(new object[] { "NOMINA", "ACTIVOS" }, "/p", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "NOMINA.exe /p", "ACTIVOS.exe /p" }, dataOut);
    }

    [Fact]
    public void GenerarRMT()
    {
        Login();
        Assert.Equal(3, proxy.GenerarRMT(new object[] { "r1", "r2", "r3" }));
    }

    [Fact]
    public void AsignaEmpresaThenEjecutarSQL()
    {
        Login();
        proxy.AsignaEmpresa(new object[] { "EMP01" });
        Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        // The company set by AsignaEmpresa stays in the server session and is echoed after the SQL
        // text.
        Assert.Equal(new object[] { "SELECT 1", "EMP01" }, dataOut);
        Assert.Equal(1, proxy.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Equal("Empty SQL", error);
    }

    [Fact]
    public void LostSessionReconnectsLogsInAgainAndRetries()
    {
        Login();
        string provider = Table(new object[] { 1, "uno" });
        LoseSession();
        parameters = DBNull.Value;
        // After the restart, the proxy is expected to reconnect, log in again and retry, and to
        // find the row kept in the static table.
        Assert.Equal(new object[] { new object[] { 1, "uno" } }, proxy.AS_GetRecords(provider, -1, out count, 0, null, ref parameters, ref ownerData));
        LoseSession();
        // Success here needs a new login on the restarted host; without one, the server would
        // fault with no login in this session.
        Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 2" }, out dataOut, out error));
    }

    [Fact]
    public void RefusedNewLoginIsACOMExceptionWithItsText()
    {
        Login();
        Login("");
        LoseSession();
        // The last credentials given were the refused ones, so the re-login after the loss is
        // expected to fail, with its error text as the COMException message.
        Assert.Equal("User and password are required", Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "SELECT 3" }, out dataOut, out error)).Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login();
        proxy.Dispose();
        // After Dispose, calls are expected to fail until Set_Appserver connects again.
        Assert.Throws<COMException>(() => proxy.GenerarRMT(new object[0]));
        proxy.Set_Appserver("127.0.0.1", port);
        Login();
        LoseSession();
        Assert.Throws<COMException>(() => proxy.GenerarRMT(new object[0]));
        proxy.Dispose();
    }
}
