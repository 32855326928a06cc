/*
 * Checks each KNmDhodo operation end to end against one AppServer process, which xUnit starts once
 * for the whole class through ServidorDePrueba. Every test opens its own client, mostly through
 * Conectar, which logs in as the given user, so the server keeps a separate session and user for
 * each test. Assertions look at return values, at out and ref results, or at a line the server
 * printed, which Esperar waits for. Expected strings follow the server's Texto format: items are
 * joined with commas, nested arrays sit between braces, and provider calls end with the session's
 * user.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmDhodoBD.Tests
{
    /// <summary>
    /// One test a job, each through its own session on one stand-in server.
    /// </summary>
    public class KNmDhodoTests : IClassFixture<ServidorDePrueba>
    {
        readonly ServidorDePrueba servidor;

        public KNmDhodoTests(ServidorDePrueba servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void ProgramLoginDevuelveElCodigoYLosDatosDelServidor()
        {
            // Built by hand rather than through Conectar, because this test makes its own logins
            // and checks their results.
            using (KNmDhodo cliente = new KNmDhodo())
            {
                cliente.Set_Appserver("127.0.0.1", servidor.Puerto);
                object datos;
                string error;
                Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
                Assert.Equal(new object[] { "ana" }, datos);
                // A second login with an empty user is refused with code 1, and the server's
                // pStError text comes back through error.
                Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
                Assert.Equal("Falta el usuario", error);
            }
        }

        [Fact]
        public void AS_GetRecordsEnviaParamsComoArreglo()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                int recsOut;
                object ownerData = "o";
                object parametros = new object[] { "a", "b" };
                // Worked case: a null CommandText prints as nothing between two commas and the
                // two-item array prints as {a,b}, which gives Emp,,{a,b},ana; RecsOut echoes
                // Count, so it is 7.
                Assert.Equal("Emp,,{a,b},ana", cliente.AS_GetRecords("Emp", 7, out recsOut, 0, null, ref parametros, ref ownerData));
                Assert.Equal(7, recsOut);
                // Whatever was sent, the ref Params is expected to come back as an empty string.
                Assert.Equal("", parametros);
                parametros = 5;
                // A single value is expected to reach the server as a one-item array, {5}, and
                // DBNull as an empty one, {}.
                Assert.Equal("Emp,SEL,{5},ana", cliente.AS_GetRecords("Emp", 1, out recsOut, 0, "SEL", ref parametros, ref ownerData));
                parametros = DBNull.Value;
                Assert.Equal("Emp,SEL,{},ana", cliente.AS_GetRecords("Emp", 1, out recsOut, 0, "SEL", ref parametros, ref ownerData));
            }
        }

        [Fact]
        public void AS_ApplyUpdatesDevuelveDBNullYErrorCount()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                int errorCount = -1;
                object ownerData = "o";
                // The server returns null, and the test expects DBNull.Value from the client;
                // errorCount starts at -1 so that the check proves the out value was written.
                Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("Emp", "delta1", 3, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
                // The logged line lists ProviderName, Delta, MaxErrors and OwnerData in that
                // order, followed by the session user.
                servidor.Esperar("AS_ApplyUpdates(Emp,delta1,3,o) usuario=ana");
            }
        }

        [Fact]
        public void AS_GetProviderNamesYAS_GetParams()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                object ownerData = "o";
                // The server answers this call with the session's user name, so ana shows that the
                // login reached this same session.
                Assert.Equal("ana", cliente.AS_GetProviderNames());
                Assert.Equal("Emp,ana", cliente.AS_GetParams("Emp", ref ownerData));
            }
        }

        [Fact]
        public void AS_DataRequestYAS_RowRequest()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                object ownerData = "o";
                Assert.Equal("Emp,{d1,d2},ana", cliente.AS_DataRequest("Emp", new object[] { "d1", "d2" }));
                // DBNull passed as Data is expected to arrive as an empty array, unlike Generic,
                // where it becomes one empty string.
                Assert.Equal("Emp,{},ana", cliente.AS_DataRequest("Emp", DBNull.Value));
                Assert.Equal("Emp,fila,ana", cliente.AS_RowRequest("Emp", "fila", 2, ref ownerData));
            }
        }

        [Fact]
        public void AS_ExecuteLlegaAlServidor()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                object parametros = "p1", ownerData = "o";
                cliente.AS_Execute("Emp", "UPDATE 1", ref parametros, ref ownerData);
                servidor.Esperar("AS_Execute(Emp,UPDATE 1,p1,o) usuario=ana");
            }
        }

        [Fact]
        public void GenericEnviaDBNullComoTextoVacio()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                object datos;
                // The server echoes pDataIN and returns its length, so the results 1 and a single
                // empty string show that DBNull was sent as a one-item array.
                Assert.Equal(1, cliente.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "" }, datos);
                Assert.Equal(2, cliente.Generic(new object[] { "g1", "g2" }, out datos));
                Assert.Equal(new object[] { "g1", "g2" }, datos);
            }
        }

        [Fact]
        public void BuscarFechaServidorDevuelveElReloj()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                // The server runs as another process on the same machine, so its clock only has to
                // be within a minute of the test's.
                Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidasLlegaAlServidor()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                cliente.ActualizarSalidas("PROG07");
                servidor.Esperar("ActualizarSalidas(PROG07) usuario=ana");
            }
        }

        [Fact]
        public void BuscarPathProgramaArregloLlegaAlServidor()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                object datos;
                cliente.BuscarPathProgramaArreglo(new object[] { "PROG08" }, "x", "U", "ana", out datos);
                Assert.Equal(new object[] { "PROG08" }, datos);
                // Here pArrPrograma is one of several arguments to Registrar, so it prints nested
                // as {PROG08}.
                servidor.Esperar("BuscarPathProgramaArreglo({PROG08},x,U,ana) usuario=ana");
            }
        }

        [Fact]
        public void GenerarRMTLlegaAlServidor()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                // Here the array is Registrar's only argument and expands into its params, so the
                // items print without braces, as GenerarRMT(2026,11).
                Assert.Equal(2, cliente.GenerarRMT(new object[] { "2026", "11" }));
                servidor.Esperar("GenerarRMT(2026,11) usuario=ana");
            }
        }

        [Fact]
        public void AsignaEmpresaLlegaAlServidor()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                cliente.AsignaEmpresa(new object[] { "EMP12" });
                servidor.Esperar("AsignaEmpresa(EMP12) usuario=ana");
            }
        }

        [Fact]
        public void EjecutarSQLDevuelveResultadoDatosYError()
        {
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                object datos;
                string error;
                Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT 13" }, out datos, out error));
                Assert.Equal(new object[] { "SELECT 13" }, datos);
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void DisposeCierraElCanalYLoAbortaSiFallo()
        {
            KNmDhodo cliente = servidor.Conectar("ana");
            cliente.Dispose();
            // After Dispose, a call is expected to fail with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => cliente.BuscarFechaServidor()).Message);

            cliente = servidor.Conectar("ana");
            // FallarCanal puts the channel into the Faulted state, in which a normal Close throws;
            // Dispose is still expected to leave it Closed.
            System.ServiceModel.ICommunicationObject canal = ServidorDePrueba.FallarCanal(cliente);
            cliente.Dispose();
            Assert.Equal(System.ServiceModel.CommunicationState.Closed, canal.State);
        }

        [Fact]
        public void UnFaultLlegaComoCOMExceptionConElTextoDelServidor()
        {
            using (KNmDhodo cliente = new KNmDhodo())
            {
                cliente.Set_Appserver("127.0.0.1", servidor.Puerto);
                // This client never logged in, so Registrar throws its no-session fault, and that
                // text is expected unchanged as the COMException message.
                Assert.Equal("La sesion no ha iniciado: ejecute ProgramLogin", Assert.Throws<COMException>(() => cliente.AS_GetProviderNames()).Message);
            }
            using (KNmDhodo cliente = servidor.Conectar("ana"))
            {
                object ownerData = "o";
                // An empty provider name fails Registrar's second check.
                Assert.Equal("No se indico el proveedor", Assert.Throws<COMException>(() => cliente.AS_GetParams("", ref ownerData)).Message);
            }
        }
    }
}
