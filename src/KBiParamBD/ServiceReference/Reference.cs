namespace KBiParamBD.ServiceReference {
    
    
    /// <summary>
    /// Representa la interfaz de contrato de servicio IKBiParamWCF.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBiParamWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKBiParamWCF {
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.AS_ApplyUpdates.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBiParamWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(
                    string ProviderName, 
                    object Delta, 
                    int MaxErrors, 
                    out int ErrorCount, 
                    ref object OwnerData);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.AS_GetRecords.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/AS_GetRecords", ReplyAction="http://kactus/IKBiParamWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(
                    string ProviderName, 
                    int Count, 
                    out int RecsOut, 
                    int Options, 
                    string CommandText, 
                    ref object[] Params, 
                    ref object OwnerData);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.AS_DataRequest.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/AS_DataRequest", ReplyAction="http://kactus/IKBiParamWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.AS_GetProviderNames.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBiParamWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.AS_GetParams.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/AS_GetParams", ReplyAction="http://kactus/IKBiParamWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.AS_RowRequest.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/AS_RowRequest", ReplyAction="http://kactus/IKBiParamWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(
                    string ProviderName, 
                    object Row, 
                    int RequestType, 
                    ref object OwnerData);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.AS_Execute.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/AS_Execute", ReplyAction="http://kactus/IKBiParamWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(
                    string ProviderName, 
                    string CommandText, 
                    ref object Params, 
                    ref object OwnerData);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.ProgramLogin.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/ProgramLogin", ReplyAction="http://kactus/IKBiParamWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(
                    object[] pDataIN, 
                        out object[] pDataOUT, 
                        out string pStError);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.Generic.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/Generic", ReplyAction="http://kactus/IKBiParamWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.BuscarFechaServidor.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKBiParamWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.ActualizarSalidas.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/ActualizarSalidas", ReplyAction="http://kactus/IKBiParamWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.BuscarPathProgramaArreglo.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKBiParamWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(
                    object[] pArrPrograma, 
                    string pStParams, 
                    string pStTipUsua, 
                    string pStCodUsua, 
                    out object[] pDataOUT);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.GenerarRMT.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/GenerarRMT", ReplyAction="http://kactus/IKBiParamWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.AsignaEmpresa.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/AsignaEmpresa", ReplyAction="http://kactus/IKBiParamWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// Implementa la operación de contrato de servicio IKBiParamWCF.EjecutarSQL.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiParamWCF/EjecutarSQL", ReplyAction="http://kactus/IKBiParamWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(
                    object[] pDataIN, 
                        out object[] pDataOUT, 
                        out string pStError);
    }
}
