namespace KSoIamenBD.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKSoIamenWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKSoIamenWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKSoIamenWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/AS_GetRecords", ReplyAction="http://kactus/IKSoIamenWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/AS_DataRequest", ReplyAction="http://kactus/IKSoIamenWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKSoIamenWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/AS_GetParams", ReplyAction="http://kactus/IKSoIamenWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/AS_RowRequest", ReplyAction="http://kactus/IKSoIamenWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/AS_Execute", ReplyAction="http://kactus/IKSoIamenWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/ProgramLogin", ReplyAction="http://kactus/IKSoIamenWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/Generic", ReplyAction="http://kactus/IKSoIamenWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKSoIamenWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/ActualizarSalidas", ReplyAction="http://kactus/IKSoIamenWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKSoIamenWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/GenerarRMT", ReplyAction="http://kactus/IKSoIamenWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[]  pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/AsignaEmpresa", ReplyAction="http://kactus/IKSoIamenWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[]  pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoIamenWCF/EjecutarSQL", ReplyAction="http://kactus/IKSoIamenWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[]  pDataIN, out object[] pDataOUT, out string pStError);
    }
}
