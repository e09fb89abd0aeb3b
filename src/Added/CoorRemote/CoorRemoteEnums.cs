// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
// Werte unbekannt: Der Code verwendet nur die Typen (ParishData.Type, ContactData.StatusId).
namespace Gartetix.GartetixX.Data.CoorRemote {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ParishType", Namespace="http://schemas.datacontract.org/2004/07/DevXAdapter.BkmService")]
    public enum ParishType : int {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ContactStatus", Namespace="http://schemas.datacontract.org/2004/07/DevXAdapter.BkmService")]
    public enum ContactStatus : int {
    }
}
