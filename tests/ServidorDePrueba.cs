using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace KNmDhodoBD.Tests
{
    /// <summary>
    /// Runs the stand-in AppServer.exe as its own process on a free loopback port and keeps the
    /// lines it prints.
    /// </summary>
    public class ServidorDePrueba : IDisposable
    {
        public readonly string Puerto;
        readonly List<string> lineas = new List<string>();
        Process proceso;

        public ServidorDePrueba()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            lock (lineas) lineas.Clear();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            proceso = new Process();
            proceso.StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" 127.0.0.1 " + Puerto)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            proceso.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lineas) lineas.Add(e.Data); };
            proceso.Start();
            proceso.BeginOutputReadLine();
            Esperar("Escuchando");
        }

        /// <summary>
        /// A KNmDhodo on this server, logged in as { usuario, "clave" }.
        /// </summary>
        public KNmDhodo Conectar(string usuario)
        {
            KNmDhodo cliente = new KNmDhodo();
            cliente.Set_Appserver("127.0.0.1", Puerto);
            object datos;
            string error;
            cliente.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
            return cliente;
        }

        /// <summary>
        /// Faults the client's channel, as .NET does when a session is lost, so that the next call
        /// fails with a CommunicationException. Mono reports the loss as a timeout and never
        /// faults a channel, so the test does it through Mono's channel object.
        /// </summary>
        public static ICommunicationObject FallarCanal(KNmDhodo cliente)
        {
            BindingFlags privado = BindingFlags.NonPublic | BindingFlags.Instance;
            object proxy = RemotingServices.GetRealProxy(typeof(KNmDhodo).GetField("com", privado).GetValue(cliente));
            object canal = proxy.GetType().GetField("channel", privado).GetValue(proxy);
            typeof(CommunicationObject).GetMethod("Fault", privado).Invoke(canal, null);
            return (ICommunicationObject)canal;
        }

        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        /// <summary>
        /// Waits up to ten seconds for a printed line that contains the text.
        /// </summary>
        public void Esperar(string texto)
        {
            for (int i = 0; i < 100; i++)
            {
                lock (lineas)
                {
                    if (lineas.Any(l => l.Contains(texto)))
                        return;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("El servidor no imprimio: " + texto);
        }

        public void Dispose()
        {
            Detener();
        }
    }
}
