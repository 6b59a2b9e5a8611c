using System; 
using System.CodeDom.Compiler; 
using System.ServiceModel; 

namespace KNmPlinpBD.ServiceReference { 
   [GeneratedCode("System.ServiceModel", "4.0.0.0")] 
   [ServiceContract(ConfigurationName="ServiceReference.IKNmPlinpWCF", Namespace="http://kactus", SessionMode=SessionMode.Required)] 
   public interface IKNmPlinpWCF 
   { 
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/AS_ApplyUpdates", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/AS_ApplyUpdatesResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        object AS_ApplyUpdates(
                    string ProviderName, 
                    object Delta, 
                    int MaxErrors, 
                    out int ErrorCount, 
                    ref object OwnerData); 

        [OperationContract(Action="http://kactus/IKNmPlinpWCF/AS_GetRecords", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/AS_GetRecordsResponse")]  
        [ServiceKnownType(typeof(object[]))] 
        object AS_GetRecords(
                    string ProviderName, 
                    int Count, 
                    out int RecsOut, 
                    int Options, 
                    string CommandText, 
                    ref object[] Params, 
                    ref object OwnerData); 
        
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/AS_DataRequest", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/AS_DataRequestResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        object AS_DataRequest(
                    string ProviderName, 
                    object[] Data); 
        
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/AS_GetProviderNames", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/AS_GetProviderNamesResponse")] 
        object AS_GetProviderNames(); 

        [OperationContract(Action="http://kactus/IKNmPlinpWCF/AS_GetParams", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/AS_GetParamsResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        object AS_GetParams(
                    string ProviderName, 
                    ref object OwnerData); 

        [OperationContract(Action="http://kactus/IKNmPlinpWCF/AS_RowRequest", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/AS_RowRequestResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        object AS_RowRequest(
                    string ProviderName, 
                    object Row, 
                    int RequestType, 
                    ref object OwnerData); 

        [OperationContract(Action="http://kactus/IKNmPlinpWCF/AS_Execute", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/AS_ExecuteResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        void AS_Execute(
                    string ProviderName, 
                    string CommandText, 
                    ref object Params, 
                    ref object OwnerData); 
        
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/ProgramLogin", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/ProgramLoginResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        int ProgramLogin(
                    object[] pDataIN, 
                    out object[] pDataOUT, 
                    out string pStError); 

        [OperationContract(Action="http://kactus/IKNmPlinpWCF/Generic", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/GenericResponse")]
        [ServiceKnownType(typeof(object[]))] 
        int Generic(
                    object[] pDataIN, 
                    out object[] pDataOUT); 
        
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/BuscarFechaServidor", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/BuscarFechaServidorResponse")] 
        System.DateTime BuscarFechaServidor(); 
        
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/ActualizarSalidas", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/ActualizarSalidasResponse")] 
        void ActualizarSalidas(string pStCodProg); 
        
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/BuscarPathProgramaArreglo", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/BuscarPathProgramaArregloResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        void BuscarPathProgramaArreglo(
                    object[] pArrPrograma, 
                    string pStParams, 
                    string pStTipUsua, 
                    string pStCodUsua, 
                    out object[] pDataOUT); 
        
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/GenerarRMT", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/GenerarRMTResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        int GenerarRMT(object[] pDataIN); 
        
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/AsignaEmpresa", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/AsignaEmpresaResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        void AsignaEmpresa(object[] pDataIN); 
        
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/EjecutarSQL", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/EjecutarSQLResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        int EjecutarSQL(
                    object[] pDataIN, 
                    out object[] pDataOUT, 
                    out string pStError);
       
        [OperationContract(Action="http://kactus/IKNmPlinpWCF/Procesar", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/ProcesarResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        int Procesar(
                    object[] pDataIn, 
                    out object[] pDataOut, 
                    out string pStError); 

        [OperationContract(Action="http://kactus/IKNmPlinpWCF/Sucursales", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/SucursalesResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        int Sucursales(
                    object[] pDataIn, 
                    out object[] pDataOut, 
                    out string pStErrorr); 

        [OperationContract(Action="http://kactus/IKNmPlinpWCF/Progreso", 
                           ReplyAction="http://kactus/IKNmPlinpWCF/ProgresoResponse")] 
        [ServiceKnownType(typeof(object[]))] 
        int Progreso(
                    object[] pDataIn, 
                    out object[] pDataOut, 
                    out string pStError); 
   } 
} 
