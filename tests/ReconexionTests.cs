using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmDhodoBD.Tests
{
    /// <summary>
    /// A lost session is made by stopping and starting the stand-in server, so each test runs its
    /// own.
    /// </summary>
    public class ReconexionTests
    {
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        static readonly Dictionary<string, Action<KNmDhodo>> Operaciones = new Dictionary<string, Action<KNmDhodo>>
        {
            { "AS_GetRecords", c => { int r; object p = "p", o = "o"; c.AS_GetRecords("Emp", 1, out r, 0, "SEL", ref p, ref o); } },
            { "AS_ApplyUpdates", c => { int e; object o = "o"; c.AS_ApplyUpdates("Emp", "delta", 0, out e, ref o); } },
            { "AS_DataRequest", c => c.AS_DataRequest("Emp", new object[] { "d" }) },
            { "AS_GetProviderNames", c => c.AS_GetProviderNames() },
            { "AS_GetParams", c => { object o = "o"; c.AS_GetParams("Emp", ref o); } },
            { "AS_RowRequest", c => { object o = "o"; c.AS_RowRequest("Emp", "fila", 1, ref o); } },
            { "EjecutarSQL", c => { object d; string e; c.EjecutarSQL(new object[] { "SELECT" }, out d, out e); } },
            { "AS_Execute", c => { object p = "p", o = "o"; c.AS_Execute("Emp", "UPD", ref p, ref o); } },
            { "Generic", c => { object d; c.Generic(new object[] { "g" }, out d); } },
            { "BuscarFechaServidor", c => c.BuscarFechaServidor() },
            { "ActualizarSalidas", c => c.ActualizarSalidas("P") },
            { "BuscarPathProgramaArreglo", c => { object d; c.BuscarPathProgramaArreglo(new object[] { "P" }, "", "U", "u", out d); } },
            { "GenerarRMT", c => c.GenerarRMT(new object[] { "r" }) },
            { "AsignaEmpresa", c => c.AsignaEmpresa(new object[] { "e" }) }
        };

        /// <summary>
        /// Logs one client in for each operation, as the user named after it, restarts the server
        /// and calls each operation once: those in reintentan must succeed through a new login
        /// with that user's input, the others must throw with the inactivity message.
        /// </summary>
        static void PerderLaSesion(bool canalFallido, params string[] reintentan)
        {
            using (ServidorDePrueba servidor = new ServidorDePrueba())
            {
                Dictionary<string, KNmDhodo> clientes = Operaciones.Keys.ToDictionary(o => o, servidor.Conectar);
                servidor.Detener();
                servidor.Iniciar();
                foreach (KeyValuePair<string, Action<KNmDhodo>> operacion in Operaciones)
                {
                    KNmDhodo cliente = clientes[operacion.Key];
                    if (canalFallido)
                        ServidorDePrueba.FallarCanal(cliente);
                    if (reintentan.Contains(operacion.Key))
                    {
                        operacion.Value(cliente);
                        servidor.Esperar("ProgramLogin(" + operacion.Key + ",clave)");
                    }
                    else
                    {
                        string mensaje = Assert.Throws<COMException>(() => operacion.Value(cliente)).Message;
                        // AS_Execute passes a communication error on with its own text.
                        if (!(canalFallido && operacion.Key == "AS_Execute"))
                            Assert.Contains(Inactividad, mensaje);
                    }
                }
            }
        }

        [Fact]
        public void TrasUnErrorDeComunicacionReintentanConUnNuevoLogin()
        {
            PerderLaSesion(true, "AS_GetRecords", "AS_ApplyUpdates", "AS_DataRequest", "AS_GetProviderNames", "AS_GetParams", "AS_RowRequest", "EjecutarSQL");
        }

        [Fact]
        public void TrasUnTimeoutSoloReintentaAS_GetRecords()
        {
            // Mono reports a session lost with the server as a TimeoutException. AS_ApplyUpdates
            // and EjecutarSQL may already have run, so they give the inactivity message.
            PerderLaSesion(false, "AS_GetRecords");
        }

        [Fact]
        public void ProgramLoginDevuelveUnoYElErrorSiElServidorNoResponde()
        {
            using (ServidorDePrueba servidor = new ServidorDePrueba())
            {
                KNmDhodo cliente = servidor.Conectar("ana");
                servidor.Detener();
                object datos;
                string error;
                Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
                Assert.Equal(0, datos);
                Assert.NotEmpty(error);
                // Dispose stops the server, so it must be running again.
                servidor.Iniciar();
            }
        }

        [Fact]
        public void UnReloginRechazadoLanzaElTextoDelServidor()
        {
            using (ServidorDePrueba servidor = new ServidorDePrueba())
            {
                KNmDhodo cliente = servidor.Conectar("ana");
                object datos;
                string error;
                cliente.ProgramLogin(new object[] { "" }, out datos, out error);
                servidor.Detener();
                servidor.Iniciar();
                ServidorDePrueba.FallarCanal(cliente);
                Assert.Equal("Falta el usuario", Assert.Throws<COMException>(() => cliente.AS_GetProviderNames()).Message);
            }
        }
    }
}
