// Does the legacy COM client's part: Example.exe HOST PORT USER [PASSWORD]
using System;
using System.Runtime.InteropServices;
using KNmDhodoBD;

namespace Example
{
    class Program
    {
        /// <summary>
        /// HOST, PORT and USER come from args[0] to args[2], and the optional PASSWORD from
        /// args[3], which becomes an empty string when absent; with fewer than three arguments an
        /// IndexOutOfRangeException is thrown before anything is sent.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the client on every exit, including the early return after
            // a refused login.
            using (KNmDhodo servidor = new KNmDhodo())
            {
                servidor.Set_Appserver(args[0], args[1]);

                object datos;
                string error;
                int codigo = servidor.ProgramLogin(new object[] { args[2], args.Length > 3 ? args[3] : "" }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + codigo + " " + error);
                // Any code other than 0 ends the run here, so no later call is made without a
                // session.
                if (codigo != 0)
                    return;

                int recsOut, errorCount;
                // The lambdas below capture these two variables and pass them by ref, so whatever
                // one call writes back into them is what the next call sends.
                object parametros = "p1", ownerData = "owner";
                Mostrar("AS_GetRecords", () => servidor.AS_GetRecords("Empleados", 10, out recsOut, 0, "SELECT", ref parametros, ref ownerData) + " RecsOut=" + recsOut);
                Mostrar("AS_ApplyUpdates", () => servidor.AS_ApplyUpdates("Empleados", "delta", 0, out errorCount, ref ownerData) + " ErrorCount=" + errorCount);
                Mostrar("AS_DataRequest", () => servidor.AS_DataRequest("Empleados", new object[] { "d1", "d2" }));
                Mostrar("AS_GetProviderNames", () => servidor.AS_GetProviderNames());
                Mostrar("AS_GetParams", () => servidor.AS_GetParams("Empleados", ref ownerData));
                Mostrar("AS_RowRequest", () => servidor.AS_RowRequest("Empleados", "fila", 1, ref ownerData));
                // Void operations return the word hecho, so Mostrar still has a value to print.
                Mostrar("AS_Execute", () => { servidor.AS_Execute("Empleados", "UPDATE", ref parametros, ref ownerData); return "hecho"; });
                Mostrar("Generic", () => servidor.Generic(new object[] { "g1", "g2" }, out datos) + " " + Lista(datos));
                Mostrar("BuscarFechaServidor", () => servidor.BuscarFechaServidor());
                Mostrar("ActualizarSalidas", () => { servidor.ActualizarSalidas("PROG01"); return "hecho"; });
                Mostrar("BuscarPathProgramaArreglo", () => { servidor.BuscarPathProgramaArreglo(new object[] { "PROG01" }, "", "U", args[2], out datos); return Lista(datos); });
                Mostrar("GenerarRMT", () => servidor.GenerarRMT(new object[] { "2026", "12" }));
                Mostrar("AsignaEmpresa", () => { servidor.AsignaEmpresa(new object[] { "EMP01" }); return "hecho"; });
                Mostrar("EjecutarSQL", () => servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error) + " " + Lista(datos) + " " + error);
            }
        }

        /// <summary>
        /// Prints the operation name with the call's result, and a null result prints as nothing
        /// after the colon. Only COMException is caught, so one failed call still lets the
        /// following ones run, while any other exception ends Main.
        /// </summary>
        static void Mostrar(string operacion, Func<object> llamada)
        {
            try
            {
                Console.WriteLine(operacion + ": " + llamada());
            }
            catch (COMException e)
            {
                Console.WriteLine(operacion + ": " + e.Message);
            }
        }

        /// <summary>
        /// Joins the items of an object[] with commas; a datos of any other type throws
        /// InvalidCastException, and a null one throws ArgumentNullException.
        /// </summary>
        static string Lista(object datos)
        {
            return string.Join(",", (object[])datos);
        }
    }
}
