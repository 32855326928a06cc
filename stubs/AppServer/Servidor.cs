// Plain stand-in for the KNmDhodo application server, which can't be had here. It hosts
// IKNmDhodoWCF over net.tcp, one instance per session, prints a line for each call and answers
// from what the call sends. Usage: AppServer.exe HOST PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using KNmDhodoBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class Servidor : IKNmDhodoWCF
    {
        string usuario;

        static void Main(string[] args)
        {
            string direccion = "net.tcp://" + args[0] + ":" + args[1] + "/IKNmDhodoWCF";
            ServiceHost host = new ServiceHost(typeof(Servidor));
            host.AddServiceEndpoint(typeof(IKNmDhodoWCF), new NetTcpBinding(SecurityMode.None), direccion);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            // Mono stops accepting sessions at the lower of these two; its defaults let fewer than ten in.
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 100, MaxConcurrentCalls = 100 });
            host.Open();
            // Mono's net.tcp listener compares each new connection with the sessions it has
            // accepted; when one of them is closing that throws, and the new connection is dropped
            // while its client waits for ever. The listener here keeps no such list.
            BindingFlags privado = BindingFlags.NonPublic | BindingFlags.Instance;
            object escucha = host.ChannelDispatchers[0].Listener;
            escucha = escucha.GetType().GetField("inner_listener", privado).GetValue(escucha);
            escucha.GetType().GetField("accepted_channels", privado).SetValue(escucha, new SinSesiones());
            Console.WriteLine("Escuchando en " + direccion);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// A list of accepted sessions that keeps none.
        /// </summary>
        class SinSesiones : SynchronizedCollection<IDuplexSessionChannel>
        {
            protected override void InsertItem(int index, IDuplexSessionChannel item)
            {
            }
        }

        /// <summary>
        /// Joins the values with commas; an array shows as its items between braces, null as "null".
        /// </summary>
        static string Texto(params object[] valores)
        {
            if (valores == null)
                return "null";
            return string.Join(",", valores.Select(v => v is object[] ? "{" + Texto((object[])v) + "}" : v == null ? "null" : v.ToString()));
        }

        /// <summary>
        /// Prints the call, then refuses it when the session has not logged in or, for a provider
        /// call, when the provider is empty.
        /// </summary>
        void Registrar(string operacion, bool conProveedor, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + Texto(argumentos) + ") usuario=" + usuario);
            if (usuario == null)
                throw new FaultException("La sesion no ha iniciado: ejecute ProgramLogin");
            if (conProveedor && string.IsNullOrEmpty((string)argumentos[0]))
                throw new FaultException("No se indico el proveedor");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ") usuario=" + usuario);
            string usuarioNuevo = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuarioNuevo == "")
            {
                pDataOUT = new object[0];
                pStError = "Falta el usuario";
                return 1;
            }
            usuario = usuarioNuevo;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", true, ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", true, ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return Texto(ProviderName, CommandText, Params, usuario);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", true, ProviderName, Data);
            return Texto(ProviderName, Data, usuario);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames", false);
            return usuario;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", true, ProviderName, OwnerData);
            return Texto(ProviderName, usuario);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", true, ProviderName, Row, RequestType, OwnerData);
            return Texto(ProviderName, Row, usuario);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", true, ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", false, pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", false);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", false, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", false, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", false, pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", false, pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", false, pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
