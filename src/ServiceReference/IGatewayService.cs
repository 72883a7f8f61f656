namespace ProgramGateway.ServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKRlWregiWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IGatewayService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKRlWregiWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/AS_GetRecords", ReplyAction="http://kactus/IKRlWregiWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/AS_DataRequest", ReplyAction="http://kactus/IKRlWregiWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKRlWregiWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/AS_GetParams", ReplyAction="http://kactus/IKRlWregiWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/AS_RowRequest", ReplyAction="http://kactus/IKRlWregiWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/AS_Execute", ReplyAction="http://kactus/IKRlWregiWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
		
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/ProgramLogin", ReplyAction="http://kactus/IKRlWregiWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/Generic", ReplyAction="http://kactus/IKRlWregiWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
		
        #region "FUNCIONES OBSOLETAS PARA COMPATIBILIDAD"
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKRlWregiWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/ActualizarSalidas", ReplyAction="http://kactus/IKRlWregiWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKRlWregiWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/GenerarRMT", ReplyAction="http://kactus/IKRlWregiWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/AsignaEmpresa", ReplyAction="http://kactus/IKRlWregiWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
		#endregion
        
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKRlWregiWCF/EjecutarSQL", ReplyAction="http://kactus/IKRlWregiWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
