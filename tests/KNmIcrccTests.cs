/*
 * xUnit tests that run KNmIcrcc against a real AppService host on a loopback port. They cover
 * login results, echoed data, MIDAS calls, server faults raised as COMException, logging in again
 * after the host restarts, and calls after Dispose. xUnit builds a new instance per test, so each
 * test gets its own host. AppService's static user list and provider table are still shared by
 * every test in the process.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmIcrccBD;
using Xunit;

public class KNmIcrccTests : IDisposable
{
    readonly int port;
    ServiceHost host;

    public KNmIcrccTests()
    {
        // Port 0 makes the system pick a free loopback port, which is read and then released for
        // AppService.Start to bind.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Start overwrites AppService's static user list, so only ana:secreto can log in until the
        // next Start.
        host = AppService.Start(port, "ana:secreto");
    }

    public void Dispose()
    {
        // Abort drops the host without waiting for open sessions; the restart test relies on this
        // to cut the client's session.
        host.Abort();
    }

    KNmIcrcc Login()
    {
        KNmIcrcc kactus = new KNmIcrcc();
        kactus.Set_Appserver("localhost", port.ToString());
        object dataOut;
        string error;
        Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        // The server replies with the user name first and a session count second, and only the
        // name is checked.
        Assert.Equal("ana", ((object[])dataOut)[0]);
        return kactus;
    }

    [Fact]
    public void ProgramLoginRefusedReturnsOneWithTheServerError()
    {
        KNmIcrcc kactus = new KNmIcrcc();
        kactus.Set_Appserver("localhost", port.ToString());
        object dataOut;
        string error;
        // The server returns 1 and its message with the user name appended, and KNmIcrcc is
        // expected to pass both back without throwing.
        Assert.Equal(1, kactus.ProgramLogin(new object[] { "ana", "mala" }, out dataOut, out error));
        Assert.Equal("Usuario o clave incorrectos: ana", error);
    }

    [Fact]
    public void GenericSendsDataAndDBNullAsEmptyString()
    {
        KNmIcrcc kactus = Login();
        object dataOut;
        Assert.Equal(2, kactus.Generic(new object[] { "a", 7 }, out dataOut));
        Assert.Equal(new object[] { "a", 7 }, dataOut);
        // DBNull.Value is expected to reach the server as a one-item array holding an empty
        // string, so the echoed count is 1.
        Assert.Equal(1, kactus.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "" }, dataOut);
    }

    [Fact]
    public void ProgramCallsReachTheServer()
    {
        KNmIcrcc kactus = Login();
        Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        kactus.ActualizarSalidas("NOM001");
        kactus.AsignaEmpresa(new object[] { "EMP1" });
        object paths;
        // Each code becomes "/" + user type + "/" + user + "/" + code + " " + params, so NOM001
        // gives /A/ana/NOM001 -x.
        kactus.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "-x", "A", "ana", out paths);
        Assert.Equal(new object[] { "/A/ana/NOM001 -x", "/A/ana/NOM002 -x" }, paths);
        Assert.Equal(3, kactus.GenerarRMT(new object[] { 1, 2, 3 }));
        object rows;
        string error;
        Assert.Equal(1, kactus.EjecutarSQL(new object[] { "select 1" }, out rows, out error));
        Assert.Equal(new object[] { "select 1" }, rows);
        Assert.Equal("", error);
    }

    [Fact]
    public void MidasWritesThenReads()
    {
        KNmIcrcc kactus = Login();
        int errors;
        object owner = "dueno";
        object rows = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
        // The server appends both rows under empleados and returns null, which is expected back as
        // DBNull.Value.
        Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("empleados", rows, 0, out errors, ref owner));
        Assert.Equal(0, errors);
        // The server overwrites OwnerData with provider and command, and that ref value is
        // expected to come back in owner.
        kactus.AS_Execute("empleados", "delete", ref rows, ref owner);
        Assert.Equal("empleados: delete", owner);

        Assert.Contains("empleados", (object[])kactus.AS_GetProviderNames());
        int recsOut;
        object param = DBNull.Value;
        // Count 1 takes only the first of the two stored rows, and param, sent as DBNull.Value, is
        // expected back as an empty string.
        Assert.Equal(new object[] { new object[] { 1, "uno" } }, kactus.AS_GetRecords("empleados", 1, out recsOut, 0, null, ref param, ref owner));
        Assert.Equal(1, recsOut);
        Assert.Equal("", param);
        Assert.Equal(owner, kactus.AS_GetParams("empleados", ref owner));
        Assert.Equal(5, kactus.AS_RowRequest("empleados", 5, 0, ref owner));
        Assert.Equal(new object[] { "" }, kactus.AS_DataRequest("empleados", DBNull.Value));
    }

    [Fact]
    public void ServerFaultBecomesComException()
    {
        KNmIcrcc kactus = Login();
        int recsOut;
        object param = "p", owner = null;
        // No provider named nadie exists, so Rows raises a FaultException, which is expected to
        // arrive as a COMException with the same text.
        COMException ex = Assert.Throws<COMException>(() => kactus.AS_GetRecords("nadie", -1, out recsOut, 0, "", ref param, ref owner));
        Assert.Equal("Proveedor desconocido: nadie", ex.Message);
    }

    [Fact]
    public void LostSessionLogsInAgainAndRetries()
    {
        KNmIcrcc kactus = Login();
        int errors, recsOut;
        object owner = null, param = null;
        // The row goes into the static provider table, which keeps it across the host restarts
        // below.
        kactus.AS_ApplyUpdates("cargos", new object[] { "jefe" }, 0, out errors, ref owner);
        host.Abort();
        host = AppService.Start(port, "ana:secreto");
        object rows;
        string error;
        // After the restart the server has no user for this session, so success here means
        // KNmIcrcc logged in again and retried.
        Assert.Equal(1, kactus.EjecutarSQL(new object[] { "select 2" }, out rows, out error));
        host.Abort();
        host = AppService.Start(port, "ana:secreto");
        Assert.Equal(new object[] { "jefe" }, kactus.AS_GetRecords("cargos", -1, out recsOut, 0, "", ref param, ref owner));
        host.Abort();
        // With ana no longer a user, the new login fails and its error text is expected as the
        // exception message.
        host = AppService.Start(port, "otro:clave");
        COMException ex = Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "select 3" }, out rows, out error));
        Assert.Equal("Usuario o clave incorrectos: ana", ex.Message);
        host.Abort();
        host = AppService.Start(port, "ana:secreto");
        // With ana allowed again, this call is still expected to fail, with a message ending in
        // the given phrase.
        Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => kactus.Generic(DBNull.Value, out rows)).Message);
    }

    [Fact]
    public void CallAfterDisposeThrowsComException()
    {
        KNmIcrcc kactus = Login();
        kactus.Dispose();
        // After Dispose, a call is expected to throw COMException rather than reach the server.
        Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
    }
}
