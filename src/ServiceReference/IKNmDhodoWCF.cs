using System;
using System.ServiceModel;

namespace KNmDhodoBD.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmDhodoWCF", SessionMode = SessionMode.Required)]
    public interface IKNmDhodoWCF
    {
        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmDhodoWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmDhodoWCF/AS_GetRecordsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [ServiceKnownTypeAttribute(typeof(object[]))]
        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmDhodoWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);

        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmDhodoWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmDhodoWCF/AS_GetParamsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmDhodoWCF/AS_RowRequestResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [ServiceKnownTypeAttribute(typeof(object[]))]
        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/AS_Execute", ReplyAction = "http://kactus/IKNmDhodoWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [ServiceKnownTypeAttribute(typeof(object[]))]
        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmDhodoWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/Generic", ReplyAction = "http://kactus/IKNmDhodoWCF/GenericResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmDhodoWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmDhodoWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmDhodoWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [ServiceKnownTypeAttribute(typeof(object[]))]
        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmDhodoWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);

        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmDhodoWCF/AsignaEmpresaResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [ServiceKnownTypeAttribute(typeof(object[]))]
        [OperationContractAttribute(Action = "http://kactus/IKNmDhodoWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmDhodoWCF/EjecutarSQLResponse")]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
