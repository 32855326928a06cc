/*
 * Declares the COM-visible operations that KNmDhodo forwards to the remote service. Parameters are
 * typed object, and the implementation casts them to object[] before calling the service.
 */
namespace KNmDhodoBD
{

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("44AD41BC-29D4-4E3C-95E7-D1FF7F8C9050")]
    public interface IDataGateway
    {
        /// <summary>
        /// Must be called before any other member, since in KNmDhodo it creates the channel every
        /// other call uses.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
