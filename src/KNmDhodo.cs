/*
 * Lets COM clients use a remote data service: KNmDhodo implements IDataGateway and the Midas
 * IAppServer members by forwarding each call to an IKNmDhodoWCF channel taken from ServiceWrapper.
 * Set_Appserver must run first to create that channel, and ProgramLogin should follow, because it
 * records the login input that a reconnect replays. Inputs that arrive as COM variants are
 * reshaped into the contract's object[] form, and several members turn DBNull into a one-element
 * array holding an empty string. Failures inside each call's try block are reported as
 * COMException, except in ProgramLogin, which returns 1 for communication and timeout errors. For
 * several members a CommunicationException first runs InicializaServer, which rebuilds the channel
 * and logs in again so the call can be repeated once.
 */
using System.ServiceModel;
using System;
using KNmDhodoBD.ServiceReference;
using System.ServiceModel.Description;
using KactusDiscovery;

namespace KNmDhodoBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("8571F8B5-C0CE-4C2B-8B3B-A0132286B89E")]
    [System.Runtime.InteropServices.ProgId("KNmDhodoBD.KNmDhodo")]
    public class KNmDhodo : IDataGateway, Midas.IAppServer, IDisposable
    {

        IKNmDhodoWCF com;
        /// <summary>
        /// Appended to the exception type name when a communication or timeout error is reported to
        /// COM callers.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// Last input passed to ProgramLogin, which InicializaServer replays after a reconnect; the
        /// next two fields receive that relogin's output and error text.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint values from the last Set_Appserver call, reused to rebuild the channel on
        /// reconnect.
        /// </summary>
        string g_valueA;
        string g_valueB;


        /// <summary>
        /// Leaves com null, so a service call made before Set_Appserver fails with a
        /// NullReferenceException inside its try, which reaches the caller as a COMException.
        /// </summary>
        public KNmDhodo()
        {

        }

        /// <summary>
        /// Rebuilds the channel and logs in again; callers then repeat their own operation once on
        /// the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            // Relogin replays the last input that went through ProgramLogin, so a login must have
            // run on this instance before reconnect can work. A return of 1, which a communication
            // or timeout failure during relogin also gives, is taken as failure and turned into a
            // COMException.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }


        /// <summary>
        /// InicializaServer also calls this with the stored values, so a reconnect reuses exactly
        /// the caller's last endpoint choice.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The endpoint values are kept so InicializaServer can build a fresh channel after a
            // fault. The old channel is aborted, since after a fault Close would throw or wait.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKNmDhodoWCF>(valueA, valueB).Channel;
        }

        #region IAppServer Members
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            object retVal;

            try
            {

                retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant.
                return retVal != null ? retVal : System.DBNull.Value;

            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // ahead of the CommunicationException one, or service faults would trigger a
                // reconnect and a second call.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {

                // Reconnects and logs in again, then sends the same delta once more; ErrorCount
                // and OwnerData come from this second call.
                InicializaServer();

                retVal = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return retVal != null ? retVal : System.DBNull.Value;

            }
            catch (TimeoutException e)
            {
                // Not retried: the server may already have applied the delta.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // The exception type name is followed directly by its message, with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object value;
            object[] ParamsArray;


            if (CommandText == null) CommandText = "";
            // A DBNull Params becomes "" and is wrapped below, so the service receives { "" }.
            if (Params is System.DBNull) Params = "";

            // An object[] is passed as it is; any other value, e.g. 5, is sent as { 5 } because
            // the contract takes object[].
            if (Params is object[] && !(Params is System.DBNull))
                ParamsArray = (object[])Params;
            else
            {
                ParamsArray = new object[1];
                ParamsArray[0] = Params;
            }


            try
            {
                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArray, ref OwnerData);
                // Params is reset to "" on return, so changes the service makes to the parameter
                // array do not reach the caller.
                Params = "";
                return value;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {

                InicializaServer();

                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArray, ref OwnerData);

                Params = "";

                return value;

            }
            catch (TimeoutException)
            {
                // Unlike the other AS_ members, a timeout here also reconnects and retries once.
                InicializaServer();
                value = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ParamsArray, ref OwnerData);

                Params = "";

                return value;

            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] myData;

            // Any Data that is not DBNull must be an object[]; the cast runs before the try, so an
            // InvalidCastException reaches the caller as it is.
            if (!(Data is System.DBNull))
                myData = (object[])Data;
            else
            {
                // DBNull is sent as { "" }.
                myData = new object[1];
                myData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, myData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {

                // Reconnects, then repeats the request with the same converted array.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, myData);

            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Takes no input, so the retry after a reconnect repeats the call unchanged; a timeout is
        /// not retried.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {

                InicializaServer();

                return com.AS_GetProviderNames();

            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {

                // Reconnects and retries once; OwnerData is passed by reference in both attempts.
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Row is passed through without conversion, unlike Data in AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType,
            ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {

                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// The only AS_ member with no reconnect: a communication error becomes a COMException
        /// carrying that error's own message, and Params is passed as it is rather than wrapped in
        /// an array.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion


        /// <summary>
        /// Returns the service result code; InicializaServer treats 1 as failure. On a
        /// communication or timeout error this returns 1 with the error text in p_txtError and
        /// p_data_out set to 0, rather than throwing.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            int retVal;
            object[] pDataIN;
            object[] pDataOUT;

            try
            {
                // Stored before the cast and the call, so even a failed login sets the input that
                // InicializaServer will replay.
                g_data_in = p_data_in;
                // Input must be an object[]; anything else throws InvalidCastException, which the
                // general catch reports as a COMException with only its message.
                pDataIN = (object[])p_data_in;

                retVal = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;

                return retVal;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {

                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {

                p_data_out = 0;
                p_txtError = e.Message;
                return 1;

            }
            catch (Exception e)
            {
                // Unlike the other members, only the message is kept here, without the exception
                // type name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }


        }


        public int Generic(object pDataIN, out object pDataOUT)
        {
            int retVal;
            object[] pDataIN_A;
            object[] pDataOUT_A;

            // DBNull is sent as { "" }; any other value must be an object[] and is cast before the
            // try.
            if (pDataIN is System.DBNull)
            {
                pDataIN_A = new object[1];
                pDataIN_A[0] = "";
            }
            else
            {
                pDataIN_A = (object[])pDataIN;
            }


            try
            {

                retVal = com.Generic(pDataIN_A, out pDataOUT_A);

                pDataOUT = pDataOUT_A;

                return retVal;


            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect here; communication errors and timeouts both give the type name
                // followed directly by Message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }


        }

        /// <summary>
        /// Passes the service's DateTime through unchanged, with no reconnect. Errors here join the
        /// type name and the text with two spaces, unlike the AS_ members.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {

            try
            {

                return com.BuscarFechaServidor();


            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Has no result and no reconnect; any exception from the call becomes a COMException.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {

                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array pArrPrograma, DBNull included,
                // becomes a COMException through the general catch.
                object[] pArrPrograma_A = (object[])pArrPrograma;
                object[] pDataOUT_A;

                com.BuscarPathProgramaArreglo(pArrPrograma_A, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_A);

                // pDataOUT is only assigned on success; every failure path throws instead.
                pDataOUT = pDataOUT_A;

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }
        /// <summary>
        /// Returns the service's integer result unchanged; the input must be an object[], and a
        /// cast failure is reported as a COMException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataIN_A = (object[])pDataIN;

                return com.GenerarRMT(pDataIN_A);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }
        /// <summary>
        /// Input must be an object[]; no reconnect is attempted, so a lost session surfaces as a
        /// COMException carrying Message.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDataIN_A = (object[])pDataIN;


                com.AsignaEmpresa(pDataIN_A);



            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        /// <summary>
        /// Retried once after a reconnect on a communication error. A timeout is not retried,
        /// since the statement may already have run on the server.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataIN_A = (object[])pDataIN;
                object[] pDataOUT_A;

                int retVal = com.EjecutarSQL(pDataIN_A, out pDataOUT_A, out pStError);

                pDataOUT = pDataOUT_A;

                return retVal;

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {

                // The reconnect replays the login before the statement is sent again, so the retry
                // runs on a new channel and its new session.
                InicializaServer();

                // The input is cast again because locals declared in the try block are not in
                // scope inside this catch.
                object[] pDataIN_A = (object[])pDataIN;
                object[] pDataOUT_A;

                int retVal = com.EjecutarSQL(pDataIN_A, out pDataOUT_A, out pStError);

                pDataOUT = pDataOUT_A;

                return retVal;
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted, because Close on it would throw; a channel in any
                // other state is closed gracefully.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }

        }
    }
}
