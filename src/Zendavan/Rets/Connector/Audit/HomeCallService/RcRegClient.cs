namespace Zendavan.Rets.Connector.Audit.HomeCallService {
    
    
    /// <summary>
    /// The client of the home-call service. The default constructor takes its endpoint (address
    /// and basicHttpBinding) from the program's configuration, contract "HomeCallService.IRcReg".
    /// Disposing closes the channel, or aborts it when it has faulted.
    /// </summary>
    public class RcRegClient : System.ServiceModel.ClientBase<IRcReg>, IRcReg, System.IDisposable {
        
        public RcRegClient() {
        }
        
        public RcRegResponse GetReg(string MachineID, string Version, System.DateTime ClientTime) {
            return base.Channel.GetReg(MachineID, Version, ClientTime);
        }
        
        public RcRegResponse Audit(string MachineID, string Version, System.DateTime ClientTime, AuditData data) {
            return base.Channel.Audit(MachineID, Version, ClientTime, data);
        }
        
        public RcRegResponse SetContactInfo(string MachineID, string Version, System.DateTime ClientTime, string Code) {
            return base.Channel.SetContactInfo(MachineID, Version, ClientTime, Code);
        }
        
        void System.IDisposable.Dispose() {
            if (this.State == System.ServiceModel.CommunicationState.Faulted) {
                this.Abort();
            }
            else {
                try {
                    this.Close();
                }
                catch (System.Exception) {
                    this.Abort();
                }
            }
        }
    }
}
