// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
namespace Gartetix.GartetixX.Data.CoorRemote {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CoorRemote.ICoorRemote")]
    public interface ICoorRemote {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOn", ReplyAction="http://tempuri.org/ICoorRemote/LogOnResponse")]
        bool LogOn(string sMandant);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOn", ReplyAction="http://tempuri.org/ICoorRemote/LogOnResponse")]
        System.Threading.Tasks.Task<bool> LogOnAsync(string sMandant);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOnDefault", ReplyAction="http://tempuri.org/ICoorRemote/LogOnDefaultResponse")]
        bool LogOnDefault();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOnDefault", ReplyAction="http://tempuri.org/ICoorRemote/LogOnDefaultResponse")]
        System.Threading.Tasks.Task<bool> LogOnDefaultAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOnMandant", ReplyAction="http://tempuri.org/ICoorRemote/LogOnMandantResponse")]
        bool LogOnMandant(string sServer, string sDatabase, string sMandant, string sUser, string sPwd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOnMandant", ReplyAction="http://tempuri.org/ICoorRemote/LogOnMandantResponse")]
        System.Threading.Tasks.Task<bool> LogOnMandantAsync(string sServer, string sDatabase, string sMandant, string sUser, string sPwd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOnUser", ReplyAction="http://tempuri.org/ICoorRemote/LogOnUserResponse")]
        bool LogOnUser(string sServer, string sDatabase, string sUser, string sPwd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOnUser", ReplyAction="http://tempuri.org/ICoorRemote/LogOnUserResponse")]
        System.Threading.Tasks.Task<bool> LogOnUserAsync(string sServer, string sDatabase, string sUser, string sPwd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOnTrusted", ReplyAction="http://tempuri.org/ICoorRemote/LogOnTrustedResponse")]
        bool LogOnTrusted(string sServer, string sDatabase);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOnTrusted", ReplyAction="http://tempuri.org/ICoorRemote/LogOnTrustedResponse")]
        System.Threading.Tasks.Task<bool> LogOnTrustedAsync(string sServer, string sDatabase);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOff", ReplyAction="http://tempuri.org/ICoorRemote/LogOffResponse")]
        bool LogOff();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/LogOff", ReplyAction="http://tempuri.org/ICoorRemote/LogOffResponse")]
        System.Threading.Tasks.Task<bool> LogOffAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/BeginTransaction", ReplyAction="http://tempuri.org/ICoorRemote/BeginTransactionResponse")]
        bool BeginTransaction();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/BeginTransaction", ReplyAction="http://tempuri.org/ICoorRemote/BeginTransactionResponse")]
        System.Threading.Tasks.Task<bool> BeginTransactionAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/Commit", ReplyAction="http://tempuri.org/ICoorRemote/CommitResponse")]
        bool Commit();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/Commit", ReplyAction="http://tempuri.org/ICoorRemote/CommitResponse")]
        System.Threading.Tasks.Task<bool> CommitAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/Rollback", ReplyAction="http://tempuri.org/ICoorRemote/RollbackResponse")]
        bool Rollback();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/Rollback", ReplyAction="http://tempuri.org/ICoorRemote/RollbackResponse")]
        System.Threading.Tasks.Task<bool> RollbackAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/SetExternalSystem", ReplyAction="http://tempuri.org/ICoorRemote/SetExternalSystemResponse")]
        void SetExternalSystem(string sName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/SetExternalSystem", ReplyAction="http://tempuri.org/ICoorRemote/SetExternalSystemResponse")]
        System.Threading.Tasks.Task SetExternalSystemAsync(string sName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/GetErrorList", ReplyAction="http://tempuri.org/ICoorRemote/GetErrorListResponse")]
        string[] GetErrorList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/GetErrorList", ReplyAction="http://tempuri.org/ICoorRemote/GetErrorListResponse")]
        System.Threading.Tasks.Task<string[]> GetErrorListAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/GetLogList", ReplyAction="http://tempuri.org/ICoorRemote/GetLogListResponse")]
        string[] GetLogList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/GetLogList", ReplyAction="http://tempuri.org/ICoorRemote/GetLogListResponse")]
        System.Threading.Tasks.Task<string[]> GetLogListAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/SetTraceMode", ReplyAction="http://tempuri.org/ICoorRemote/SetTraceModeResponse")]
        void SetTraceMode(bool bTrace);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/SetTraceMode", ReplyAction="http://tempuri.org/ICoorRemote/SetTraceModeResponse")]
        System.Threading.Tasks.Task SetTraceModeAsync(bool bTrace);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ClearTrace", ReplyAction="http://tempuri.org/ICoorRemote/ClearTraceResponse")]
        void ClearTrace();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ClearTrace", ReplyAction="http://tempuri.org/ICoorRemote/ClearTraceResponse")]
        System.Threading.Tasks.Task ClearTraceAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteContact", ReplyAction="http://tempuri.org/ICoorRemote/WriteContactResponse")]
        bool WriteContact(Gartetix.GartetixX.Data.CoorRemote.ContactData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteContact", ReplyAction="http://tempuri.org/ICoorRemote/WriteContactResponse")]
        System.Threading.Tasks.Task<bool> WriteContactAsync(Gartetix.GartetixX.Data.CoorRemote.ContactData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadContact", ReplyAction="http://tempuri.org/ICoorRemote/ReadContactResponse")]
        Gartetix.GartetixX.Data.CoorRemote.ContactData[] ReadContact(Gartetix.GartetixX.Data.CoorRemote.ContactData oFilter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadContact", ReplyAction="http://tempuri.org/ICoorRemote/ReadContactResponse")]
        System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.ContactData[]> ReadContactAsync(Gartetix.GartetixX.Data.CoorRemote.ContactData oFilter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteProject", ReplyAction="http://tempuri.org/ICoorRemote/WriteProjectResponse")]
        bool WriteProject(Gartetix.GartetixX.Data.CoorRemote.ProjectData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteProject", ReplyAction="http://tempuri.org/ICoorRemote/WriteProjectResponse")]
        System.Threading.Tasks.Task<bool> WriteProjectAsync(Gartetix.GartetixX.Data.CoorRemote.ProjectData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadProject", ReplyAction="http://tempuri.org/ICoorRemote/ReadProjectResponse")]
        Gartetix.GartetixX.Data.CoorRemote.ProjectData[] ReadProject(Gartetix.GartetixX.Data.CoorRemote.ProjectData oFilter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadProject", ReplyAction="http://tempuri.org/ICoorRemote/ReadProjectResponse")]
        System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.ProjectData[]> ReadProjectAsync(Gartetix.GartetixX.Data.CoorRemote.ProjectData oFilter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteOrder", ReplyAction="http://tempuri.org/ICoorRemote/WriteOrderResponse")]
        bool WriteOrder(Gartetix.GartetixX.Data.CoorRemote.OrderData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteOrder", ReplyAction="http://tempuri.org/ICoorRemote/WriteOrderResponse")]
        System.Threading.Tasks.Task<bool> WriteOrderAsync(Gartetix.GartetixX.Data.CoorRemote.OrderData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadOrder", ReplyAction="http://tempuri.org/ICoorRemote/ReadOrderResponse")]
        Gartetix.GartetixX.Data.CoorRemote.OrderData[] ReadOrder(Gartetix.GartetixX.Data.CoorRemote.OrderData oFilter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadOrder", ReplyAction="http://tempuri.org/ICoorRemote/ReadOrderResponse")]
        System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.OrderData[]> ReadOrderAsync(Gartetix.GartetixX.Data.CoorRemote.OrderData oFilter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadOrderByNumber", ReplyAction="http://tempuri.org/ICoorRemote/ReadOrderByNumberResponse")]
        Gartetix.GartetixX.Data.CoorRemote.OrderData[] ReadOrderByNumber(string sOrderNumber, string sCostObjectNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadOrderByNumber", ReplyAction="http://tempuri.org/ICoorRemote/ReadOrderByNumberResponse")]
        System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.OrderData[]> ReadOrderByNumberAsync(string sOrderNumber, string sCostObjectNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteInvoice", ReplyAction="http://tempuri.org/ICoorRemote/WriteInvoiceResponse")]
        bool WriteInvoice(Gartetix.GartetixX.Data.CoorRemote.InvoiceData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteInvoice", ReplyAction="http://tempuri.org/ICoorRemote/WriteInvoiceResponse")]
        System.Threading.Tasks.Task<bool> WriteInvoiceAsync(Gartetix.GartetixX.Data.CoorRemote.InvoiceData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadInvoice", ReplyAction="http://tempuri.org/ICoorRemote/ReadInvoiceResponse")]
        Gartetix.GartetixX.Data.CoorRemote.InvoiceData[] ReadInvoice(Gartetix.GartetixX.Data.CoorRemote.InvoiceData oFilter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadInvoice", ReplyAction="http://tempuri.org/ICoorRemote/ReadInvoiceResponse")]
        System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.InvoiceData[]> ReadInvoiceAsync(Gartetix.GartetixX.Data.CoorRemote.InvoiceData oFilter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteParish", ReplyAction="http://tempuri.org/ICoorRemote/WriteParishResponse")]
        bool WriteParish(Gartetix.GartetixX.Data.CoorRemote.ParishData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/WriteParish", ReplyAction="http://tempuri.org/ICoorRemote/WriteParishResponse")]
        System.Threading.Tasks.Task<bool> WriteParishAsync(Gartetix.GartetixX.Data.CoorRemote.ParishData[] oData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadParish", ReplyAction="http://tempuri.org/ICoorRemote/ReadParishResponse")]
        Gartetix.GartetixX.Data.CoorRemote.ParishData[] ReadParish(Gartetix.GartetixX.Data.CoorRemote.ParishData oFilter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICoorRemote/ReadParish", ReplyAction="http://tempuri.org/ICoorRemote/ReadParishResponse")]
        System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.ParishData[]> ReadParishAsync(Gartetix.GartetixX.Data.CoorRemote.ParishData oFilter);
    }
}
