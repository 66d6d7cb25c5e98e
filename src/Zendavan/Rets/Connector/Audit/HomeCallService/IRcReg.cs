namespace Zendavan.Rets.Connector.Audit.HomeCallService {
    
    
    /// <summary>
    /// The home-call (registration) service: each call carries the machine id, the product
    /// version and the client's time, and is answered with the machine's registration.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="HomeCallService.IRcReg")]
    public interface IRcReg {
        
        [System.ServiceModel.OperationContractAttribute()]
        RcRegResponse GetReg(string MachineID, string Version, System.DateTime ClientTime);
        
        [System.ServiceModel.OperationContractAttribute()]
        RcRegResponse Audit(string MachineID, string Version, System.DateTime ClientTime, AuditData data);
        
        [System.ServiceModel.OperationContractAttribute()]
        RcRegResponse SetContactInfo(string MachineID, string Version, System.DateTime ClientTime, string Code);
    }
}
