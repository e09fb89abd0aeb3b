using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Gartetix.GartetixX.Data;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// KnownType lets the licence list type be resolved when deserializing; only members marked
    /// DataMember are written.
    /// </summary>
    [DataContract]
    [KnownType(typeof(List<Gartetix7Licence>))]
    public class Gartetix7LicenceCustomer
    {
        /// <summary>
        /// All four backing lists start null and are created on the first read of their properties,
        /// so the properties never return null.
        /// </summary>
        private List<Gartetix7Licence> _gartetix7Licences;
        private List<Gartetix7LicenceCustomer> _childGartetix7LicenceCustomers;
        private List<GartetixVersion> _gartetixVersions;
        private List<GartetixService> _gartetixServices;

        #region Eigenschaften

        /// <summary>
        /// The database assigns this on insert. A new object keeps 0 here until it has been saved.
        /// </summary>
        [DataMember]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Gartetix7LicenceCustomerID { get; set; }

        /// <summary>
        /// Kundenkuerzel und Kunde
        /// </summary>
        [DataMember]
        public string Gartetix7LicenceCustomerCode { get; set; }

        /// <summary>
        /// Kundenkuerzel
        /// </summary>
        [DataMember]
        public string Gartetix7LicenceCustomerShort { get; set; }

        /// <summary>
        /// Kunde
        /// </summary>
        [DataMember]
        public string Gartetix7LicenceCustomerLong { get; set; }

        /// <summary>
        /// Ansprechpartner bei diesem Kunden
        /// </summary>
        [DataMember]
        public string Gartetix7LicenceCustomerPerson { get; set; }

        /// <summary>
        /// Handelt es sich bei diesem Kunden um eine Person?
        /// </summary>
        [DataMember]
        public bool CustomerIsPerson { get; set; }

        /// <summary>
        /// Gibt es Lizenzen dieses Kunden?
        /// </summary>
        [DataMember]
        [InverseProperty("Gartetix7LicenceCustomer")]
        public virtual List<Gartetix7Licence> Gartetix7Licences
        {
            // The licences whose Gartetix7LicenceCustomerID holds this ID. A customer without
            // licences reads as an empty list.
            get { return _gartetix7Licences = _gartetix7Licences ?? new List<Gartetix7Licence>(); }
            set { _gartetix7Licences = value; }
        }

        /// <summary>
        /// Erstellungsdatum
        /// </summary>
        [DataMember]
        public DateTime? CreationDate { get; set; }

        #endregion

        #region Hierarchische Lizenzen

        /// <summary>
        /// Angabe, ob es sich bei der Lizenz um die übergeordnete Lizenz oder um eine Unterlizenz handetl
        /// </summary>
        [DataMember]
        public int? ParentGartetix7LicenceCustomerID { get; set; }

        /// <summary>
        /// Verknüpfung auf die ceckeling Gartetix7ieLicneceCustomer
        /// </summary>
        [DataMember]
        [ForeignKey("ParentGartetix7LicenceCustomerID")]
        public Gartetix7LicenceCustomer ParentGartetix7LicenceCustomer { get; set; }

        /// <summary>
        /// The customers whose ParentGartetix7LicenceCustomerID equals this ID. A null parent ID
        /// marks a top-level customer.
        /// </summary>
        [DataMember]
        [InverseProperty("ParentGartetix7LicenceCustomer")]
        public virtual List<Gartetix7LicenceCustomer> ChildGartetix7LicenceCustomers
        {
            // Assigning null only resets the list; the next read yields a new empty one.
            get { return _childGartetix7LicenceCustomers = _childGartetix7LicenceCustomers ?? new List<Gartetix7LicenceCustomer>(); }
            set { _childGartetix7LicenceCustomers = value; }
        }

        #endregion

        /// <summary>
        /// Zuordnung der in diesem Mandanten einsetzbaren sGARTETIX X Versionen
        /// </summary>
        [DataMember]
        [InverseProperty("Gartetix7LicenceCustomers")]
        public virtual List<GartetixVersion> GartetixVersions
        {
            // Many-to-many with GartetixVersion.Gartetix7LicenceCustomers. Both sides name each
            // other in InverseProperty, so Entity Framework maps them as one relationship through
            // a join table.
            get { return _gartetixVersions = _gartetixVersions ?? new List<GartetixVersion>(); }
            set { _gartetixVersions = value; }
        }


        /// <summary>
        /// Zuordnung der in diesem Mandanten einsetzbaren sGARTETIX X Services
        /// </summary>
        [DataMember]
        [InverseProperty("Gartetix7LicenceCustomer")]
        public virtual List<GartetixService> GartetixServices
        {
            // One-to-many. Each GartetixService holds this customer's ID in its non-nullable
            // Gartetix7LicenceCustomerID.
            get { return _gartetixServices = _gartetixServices ?? new List<GartetixService>(); }
            set { _gartetixServices = value; }
        }

        /// <summary>
        /// A plain int with no range check here; zero is used when it is never set.
        /// </summary>
        [DataMember]
        public int UpdatePriority { get; set; }
    }
}
