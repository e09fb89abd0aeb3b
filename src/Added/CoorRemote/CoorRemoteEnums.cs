// Eigener Projektcode: ergänzt, weil der erste Commit ihn nicht enthielt.
// Werte unbekannt: Der Code verwendet nur die Typen (ParishData.Type, ContactData.StatusId). Der DataContractSerializer
// schreibt ein Enum über den Namen seines [EnumMember]; ohne Mitglied für 0 scheitert schon das Senden eines neuen
// ContactData/ParishData. Der Name "Unknown" ist angenommen, nicht aus der WSDL des Dienstes.
namespace Gartetix.GartetixX.Data.CoorRemote {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ParishType", Namespace="http://schemas.datacontract.org/2004/07/DevXAdapter.BkmService")]
    public enum ParishType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ContactStatus", Namespace="http://schemas.datacontract.org/2004/07/DevXAdapter.BkmService")]
    public enum ContactStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
    }
}
