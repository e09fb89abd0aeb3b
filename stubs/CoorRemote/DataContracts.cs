// Stand-in for the remote cooperation service DevXAdapter.BkmService (not available here): its data contracts.
using System.Runtime.Serialization;

namespace DevXAdapter.BkmService
{
    // Same contract names and namespace as the client's types. The stand-in only needs the key (ExternalKey, required);
    // every other member the client sends (Name1, City, StatusId, Childs ...) is kept as ExtensionData and sent back unchanged.
    public interface IRecord : IExtensibleDataObject
    {
        string ExternalKey { get; }
    }

    [DataContract(Name = "ContactData", Namespace = Contract.Ns)]
    public class ContactData : IRecord
    {
        [DataMember(IsRequired = true)] public string ExternalKey { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
    }

    [DataContract(Name = "ProjectData", Namespace = Contract.Ns)]
    public class ProjectData : IRecord
    {
        [DataMember(IsRequired = true)] public string ExternalKey { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
    }

    [DataContract(Name = "OrderData", Namespace = Contract.Ns)]
    public class OrderData : IRecord
    {
        [DataMember(IsRequired = true)] public string ExternalKey { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
    }

    [DataContract(Name = "InvoiceData", Namespace = Contract.Ns)]
    public class InvoiceData : IRecord
    {
        [DataMember(IsRequired = true)] public string ExternalKey { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
    }

    [DataContract(Name = "ParishData", Namespace = Contract.Ns)]
    public class ParishData : IRecord
    {
        [DataMember(IsRequired = true)] public string ExternalKey { get; set; }
        public ExtensionDataObject ExtensionData { get; set; }
    }

    internal static class Contract
    {
        public const string Ns = "http://schemas.datacontract.org/2004/07/DevXAdapter.BkmService";
    }
}
