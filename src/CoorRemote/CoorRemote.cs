namespace Gartetix.GartetixX.Data.CoorRemote {
    using System.Runtime.Serialization;
    using System;

    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ParishData", Namespace="http://schemas.datacontract.org/2004/07/DevXAdapter.BkmService")]
    [System.SerializableAttribute()]
    public partial class ParishData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Gartetix.GartetixX.Data.CoorRemote.ParishData[] ChildsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CodeField;
        
        private string ExternalKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FaxField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HomepageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LinkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MailField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ManagerCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ManagerNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ParishField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PatronField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PhoneField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string RemarkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StateCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StreetField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private Gartetix.GartetixX.Data.CoorRemote.ParishType TypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ZipCodeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Gartetix.GartetixX.Data.CoorRemote.ParishData[] Childs {
            get {
                return this.ChildsField;
            }
            set {
                if ((object.ReferenceEquals(this.ChildsField, value) != true)) {
                    this.ChildsField = value;
                    this.RaisePropertyChanged("Childs");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string City {
            get {
                return this.CityField;
            }
            set {
                if ((object.ReferenceEquals(this.CityField, value) != true)) {
                    this.CityField = value;
                    this.RaisePropertyChanged("City");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Code {
            get {
                return this.CodeField;
            }
            set {
                if ((object.ReferenceEquals(this.CodeField, value) != true)) {
                    this.CodeField = value;
                    this.RaisePropertyChanged("Code");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string ExternalKey {
            get {
                return this.ExternalKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.ExternalKeyField, value) != true)) {
                    this.ExternalKeyField = value;
                    this.RaisePropertyChanged("ExternalKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Fax {
            get {
                return this.FaxField;
            }
            set {
                if ((object.ReferenceEquals(this.FaxField, value) != true)) {
                    this.FaxField = value;
                    this.RaisePropertyChanged("Fax");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Homepage {
            get {
                return this.HomepageField;
            }
            set {
                if ((object.ReferenceEquals(this.HomepageField, value) != true)) {
                    this.HomepageField = value;
                    this.RaisePropertyChanged("Homepage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Link {
            get {
                return this.LinkField;
            }
            set {
                if ((object.ReferenceEquals(this.LinkField, value) != true)) {
                    this.LinkField = value;
                    this.RaisePropertyChanged("Link");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Mail {
            get {
                return this.MailField;
            }
            set {
                if ((object.ReferenceEquals(this.MailField, value) != true)) {
                    this.MailField = value;
                    this.RaisePropertyChanged("Mail");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ManagerCode {
            get {
                return this.ManagerCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.ManagerCodeField, value) != true)) {
                    this.ManagerCodeField = value;
                    this.RaisePropertyChanged("ManagerCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ManagerName {
            get {
                return this.ManagerNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ManagerNameField, value) != true)) {
                    this.ManagerNameField = value;
                    this.RaisePropertyChanged("ManagerName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Parish {
            get {
                return this.ParishField;
            }
            set {
                if ((object.ReferenceEquals(this.ParishField, value) != true)) {
                    this.ParishField = value;
                    this.RaisePropertyChanged("Parish");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Patron {
            get {
                return this.PatronField;
            }
            set {
                if ((object.ReferenceEquals(this.PatronField, value) != true)) {
                    this.PatronField = value;
                    this.RaisePropertyChanged("Patron");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Phone {
            get {
                return this.PhoneField;
            }
            set {
                if ((object.ReferenceEquals(this.PhoneField, value) != true)) {
                    this.PhoneField = value;
                    this.RaisePropertyChanged("Phone");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Remark {
            get {
                return this.RemarkField;
            }
            set {
                if ((object.ReferenceEquals(this.RemarkField, value) != true)) {
                    this.RemarkField = value;
                    this.RaisePropertyChanged("Remark");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StateCode {
            get {
                return this.StateCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.StateCodeField, value) != true)) {
                    this.StateCodeField = value;
                    this.RaisePropertyChanged("StateCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Street {
            get {
                return this.StreetField;
            }
            set {
                if ((object.ReferenceEquals(this.StreetField, value) != true)) {
                    this.StreetField = value;
                    this.RaisePropertyChanged("Street");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Gartetix.GartetixX.Data.CoorRemote.ParishType Type {
            get {
                return this.TypeField;
            }
            set {
                if ((this.TypeField.Equals(value) != true)) {
                    this.TypeField = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ZipCode {
            get {
                return this.ZipCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.ZipCodeField, value) != true)) {
                    this.ZipCodeField = value;
                    this.RaisePropertyChanged("ZipCode");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class CoorRemoteClient : System.ServiceModel.ClientBase<Gartetix.GartetixX.Data.CoorRemote.ICoorRemote>, Gartetix.GartetixX.Data.CoorRemote.ICoorRemote {
        
        public CoorRemoteClient() : 
                base() {
        }
        
        public CoorRemoteClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CoorRemoteClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CoorRemoteClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CoorRemoteClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool LogOn(string sMandant) {
            return base.Channel.LogOn(sMandant);
        }
        
        public System.Threading.Tasks.Task<bool> LogOnAsync(string sMandant) {
            return base.Channel.LogOnAsync(sMandant);
        }
        
        public bool LogOnDefault() {
            return base.Channel.LogOnDefault();
        }
        
        public System.Threading.Tasks.Task<bool> LogOnDefaultAsync() {
            return base.Channel.LogOnDefaultAsync();
        }
        
        public bool LogOnMandant(string sServer, string sDatabase, string sMandant, string sUser, string sPwd) {
            return base.Channel.LogOnMandant(sServer, sDatabase, sMandant, sUser, sPwd);
        }
        
        public System.Threading.Tasks.Task<bool> LogOnMandantAsync(string sServer, string sDatabase, string sMandant, string sUser, string sPwd) {
            return base.Channel.LogOnMandantAsync(sServer, sDatabase, sMandant, sUser, sPwd);
        }
        
        public bool LogOnUser(string sServer, string sDatabase, string sUser, string sPwd) {
            return base.Channel.LogOnUser(sServer, sDatabase, sUser, sPwd);
        }
        
        public System.Threading.Tasks.Task<bool> LogOnUserAsync(string sServer, string sDatabase, string sUser, string sPwd) {
            return base.Channel.LogOnUserAsync(sServer, sDatabase, sUser, sPwd);
        }
        
        public bool LogOnTrusted(string sServer, string sDatabase) {
            return base.Channel.LogOnTrusted(sServer, sDatabase);
        }
        
        public System.Threading.Tasks.Task<bool> LogOnTrustedAsync(string sServer, string sDatabase) {
            return base.Channel.LogOnTrustedAsync(sServer, sDatabase);
        }
        
        public bool LogOff() {
            return base.Channel.LogOff();
        }
        
        public System.Threading.Tasks.Task<bool> LogOffAsync() {
            return base.Channel.LogOffAsync();
        }
        
        public bool BeginTransaction() {
            return base.Channel.BeginTransaction();
        }
        
        public System.Threading.Tasks.Task<bool> BeginTransactionAsync() {
            return base.Channel.BeginTransactionAsync();
        }
        
        public bool Commit() {
            return base.Channel.Commit();
        }
        
        public System.Threading.Tasks.Task<bool> CommitAsync() {
            return base.Channel.CommitAsync();
        }
        
        public bool Rollback() {
            return base.Channel.Rollback();
        }
        
        public System.Threading.Tasks.Task<bool> RollbackAsync() {
            return base.Channel.RollbackAsync();
        }
        
        public void SetExternalSystem(string sName) {
            base.Channel.SetExternalSystem(sName);
        }
        
        public System.Threading.Tasks.Task SetExternalSystemAsync(string sName) {
            return base.Channel.SetExternalSystemAsync(sName);
        }
        
        public string[] GetErrorList() {
            return base.Channel.GetErrorList();
        }
        
        public System.Threading.Tasks.Task<string[]> GetErrorListAsync() {
            return base.Channel.GetErrorListAsync();
        }
        
        public string[] GetLogList() {
            return base.Channel.GetLogList();
        }
        
        public System.Threading.Tasks.Task<string[]> GetLogListAsync() {
            return base.Channel.GetLogListAsync();
        }
        
        public void SetTraceMode(bool bTrace) {
            base.Channel.SetTraceMode(bTrace);
        }
        
        public System.Threading.Tasks.Task SetTraceModeAsync(bool bTrace) {
            return base.Channel.SetTraceModeAsync(bTrace);
        }
        
        public void ClearTrace() {
            base.Channel.ClearTrace();
        }
        
        public System.Threading.Tasks.Task ClearTraceAsync() {
            return base.Channel.ClearTraceAsync();
        }
        
        public bool WriteContact(Gartetix.GartetixX.Data.CoorRemote.ContactData[] oData) {
            return base.Channel.WriteContact(oData);
        }
        
        public System.Threading.Tasks.Task<bool> WriteContactAsync(Gartetix.GartetixX.Data.CoorRemote.ContactData[] oData) {
            return base.Channel.WriteContactAsync(oData);
        }
        
        public Gartetix.GartetixX.Data.CoorRemote.ContactData[] ReadContact(Gartetix.GartetixX.Data.CoorRemote.ContactData oFilter) {
            return base.Channel.ReadContact(oFilter);
        }
        
        public System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.ContactData[]> ReadContactAsync(Gartetix.GartetixX.Data.CoorRemote.ContactData oFilter) {
            return base.Channel.ReadContactAsync(oFilter);
        }
        
        public bool WriteProject(Gartetix.GartetixX.Data.CoorRemote.ProjectData[] oData) {
            return base.Channel.WriteProject(oData);
        }
        
        public System.Threading.Tasks.Task<bool> WriteProjectAsync(Gartetix.GartetixX.Data.CoorRemote.ProjectData[] oData) {
            return base.Channel.WriteProjectAsync(oData);
        }
        
        public Gartetix.GartetixX.Data.CoorRemote.ProjectData[] ReadProject(Gartetix.GartetixX.Data.CoorRemote.ProjectData oFilter) {
            return base.Channel.ReadProject(oFilter);
        }
        
        public System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.ProjectData[]> ReadProjectAsync(Gartetix.GartetixX.Data.CoorRemote.ProjectData oFilter) {
            return base.Channel.ReadProjectAsync(oFilter);
        }
        
        public bool WriteOrder(Gartetix.GartetixX.Data.CoorRemote.OrderData[] oData) {
            return base.Channel.WriteOrder(oData);
        }
        
        public System.Threading.Tasks.Task<bool> WriteOrderAsync(Gartetix.GartetixX.Data.CoorRemote.OrderData[] oData) {
            return base.Channel.WriteOrderAsync(oData);
        }
        
        public Gartetix.GartetixX.Data.CoorRemote.OrderData[] ReadOrder(Gartetix.GartetixX.Data.CoorRemote.OrderData oFilter) {
            return base.Channel.ReadOrder(oFilter);
        }
        
        public System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.OrderData[]> ReadOrderAsync(Gartetix.GartetixX.Data.CoorRemote.OrderData oFilter) {
            return base.Channel.ReadOrderAsync(oFilter);
        }
        
        public Gartetix.GartetixX.Data.CoorRemote.OrderData[] ReadOrderByNumber(string sOrderNumber, string sCostObjectNumber) {
            return base.Channel.ReadOrderByNumber(sOrderNumber, sCostObjectNumber);
        }
        
        public System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.OrderData[]> ReadOrderByNumberAsync(string sOrderNumber, string sCostObjectNumber) {
            return base.Channel.ReadOrderByNumberAsync(sOrderNumber, sCostObjectNumber);
        }
        
        public bool WriteInvoice(Gartetix.GartetixX.Data.CoorRemote.InvoiceData[] oData) {
            return base.Channel.WriteInvoice(oData);
        }
        
        public System.Threading.Tasks.Task<bool> WriteInvoiceAsync(Gartetix.GartetixX.Data.CoorRemote.InvoiceData[] oData) {
            return base.Channel.WriteInvoiceAsync(oData);
        }
        
        public Gartetix.GartetixX.Data.CoorRemote.InvoiceData[] ReadInvoice(Gartetix.GartetixX.Data.CoorRemote.InvoiceData oFilter) {
            return base.Channel.ReadInvoice(oFilter);
        }
        
        public System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.InvoiceData[]> ReadInvoiceAsync(Gartetix.GartetixX.Data.CoorRemote.InvoiceData oFilter) {
            return base.Channel.ReadInvoiceAsync(oFilter);
        }
        
        public bool WriteParish(Gartetix.GartetixX.Data.CoorRemote.ParishData[] oData) {
            return base.Channel.WriteParish(oData);
        }
        
        public System.Threading.Tasks.Task<bool> WriteParishAsync(Gartetix.GartetixX.Data.CoorRemote.ParishData[] oData) {
            return base.Channel.WriteParishAsync(oData);
        }
        
        public Gartetix.GartetixX.Data.CoorRemote.ParishData[] ReadParish(Gartetix.GartetixX.Data.CoorRemote.ParishData oFilter) {
            return base.Channel.ReadParish(oFilter);
        }
        
        public System.Threading.Tasks.Task<Gartetix.GartetixX.Data.CoorRemote.ParishData[]> ReadParishAsync(Gartetix.GartetixX.Data.CoorRemote.ParishData oFilter) {
            return base.Channel.ReadParishAsync(oFilter);
        }
    }
}
