// Stand-in for the remote cooperation service DevXAdapter.BkmService (not available here): its wire contract as CoorRemoteClient calls it.
using System.ServiceModel;

namespace DevXAdapter.BkmService
{
    /// <summary>
    /// Same contract name, namespace (http://tempuri.org/), actions and parameter names as Gartetix.GartetixX.Data.CoorRemote.ICoorRemote,
    /// without the client's *Async twins (they share the action of the synchronous operation).
    /// </summary>
    [ServiceContract(Name = "ICoorRemote", Namespace = "http://tempuri.org/")]
    public interface ICoorRemote
    {
        [OperationContract] bool LogOn(string sMandant);
        [OperationContract] bool LogOnDefault();
        [OperationContract] bool LogOnMandant(string sServer, string sDatabase, string sMandant, string sUser, string sPwd);
        [OperationContract] bool LogOnUser(string sServer, string sDatabase, string sUser, string sPwd);
        [OperationContract] bool LogOnTrusted(string sServer, string sDatabase);
        [OperationContract] bool LogOff();
        [OperationContract] bool BeginTransaction();
        [OperationContract] bool Commit();
        [OperationContract] bool Rollback();
        [OperationContract] void SetExternalSystem(string sName);
        [OperationContract] string[] GetErrorList();
        [OperationContract] string[] GetLogList();
        [OperationContract] void SetTraceMode(bool bTrace);
        [OperationContract] void ClearTrace();
        [OperationContract] bool WriteContact(ContactData[] oData);
        [OperationContract] ContactData[] ReadContact(ContactData oFilter);
        [OperationContract] bool WriteProject(ProjectData[] oData);
        [OperationContract] ProjectData[] ReadProject(ProjectData oFilter);
        [OperationContract] bool WriteOrder(OrderData[] oData);
        [OperationContract] OrderData[] ReadOrder(OrderData oFilter);
        [OperationContract] OrderData[] ReadOrderByNumber(string sOrderNumber, string sCostObjectNumber);
        [OperationContract] bool WriteInvoice(InvoiceData[] oData);
        [OperationContract] InvoiceData[] ReadInvoice(InvoiceData oFilter);
        [OperationContract] bool WriteParish(ParishData[] oData);
        [OperationContract] ParishData[] ReadParish(ParishData oFilter);
    }
}
