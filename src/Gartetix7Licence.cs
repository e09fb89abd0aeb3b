/*
 * Stores and serializes one licence record: its number and type, company and contact strings,
 * numeric limits, and links to a customer, a parent licence, its child licences and its
 * activations. The DataContract and DataMember attributes choose which members a
 * DataContractSerializer writes. The Key, ForeignKey and InverseProperty attributes tell Entity
 * Framework how this table relates to the customer table, the activation table and to itself. Both
 * collection properties create an empty list on first read, so callers can add items without
 * checking for null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// KnownType registers List&lt;Gartetix7LicenceActivation&gt; with the data contract serializer
    /// so the activation collection can be written and read back.
    /// </summary>
    [DataContract]
    [KnownType(typeof(List<Gartetix7LicenceActivation>))]
    public class Gartetix7Licence
    {
        /// <summary>
        /// Backing field for Gartetix7LicenceActivations; it stays null until the getter first runs
        /// or the setter assigns it.
        /// </summary>
        private List<Gartetix7LicenceActivation> _gartetix7LicenceActivation;


        /// <summary>
        /// Identity key filled in by the database on insert, so a new instance holds 0 until it is
        /// saved.
        /// </summary>
        [DataMember]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Gartetix7LicenceID { get; set; }

        [DataMember]
        public string LicenceNumber { get; set; }

        [DataMember]
        public LicenceTypes LicenceType { get; set; }

        [DataMember]
        public string CompanyString { get; set; }

        [DataMember]
        public string CompanyCode { get; set; }

        [DataMember]
        public string CompanyShortString { get; set; }

        [DataMember]
        public string Person { get; set; }

        /// <summary>
        /// Non-nullable int, so every licence must reference a customer row through this key.
        /// </summary>
        [DataMember]
        public int Gartetix7LicenceCustomerID { get; set; }

        /// <summary>
        /// The customer's Gartetix7Licences collection is the other side of this relation, so both
        /// navigations share one key column.
        /// </summary>
        [DataMember]
        [ForeignKey("Gartetix7LicenceCustomerID")]
        public Gartetix7LicenceCustomer Gartetix7LicenceCustomer { get; set; }

        [DataMember]
        public int AvailableLicences { get; set; }

        [DataMember]
        public int LicenceDays { get; set; }

        [DataMember]
        public int AvailableProjects { get; set; }

        [DataMember]
        public int SqlServerAvailable { get; set; }

        /// <summary>
        /// Is this the light version of sGARTETIX X?
        /// </summary>
        [DataMember]
        public int LightVersion { get; set; }

        [DataMember]
        public string CustomInfo { get;set; }

        /// <summary>
        /// InverseProperty pairs this list with Gartetix7LicenceActivation.Gartetix7Licence, so an
        /// activation's Gartetix7LicenceID decides which licence's list it appears in.
        /// </summary>
        [DataMember]
        [InverseProperty("Gartetix7Licence")]
        public virtual List<Gartetix7LicenceActivation> Gartetix7LicenceActivations
        {
            // Reading never returns null: the first read stores a new empty list and later reads
            // return that same instance; assigning null makes the next read create a fresh empty
            // list.
            get { return _gartetix7LicenceActivation = _gartetix7LicenceActivation ?? new List<Gartetix7LicenceActivation>(); }
            set { _gartetix7LicenceActivation = value; }
        }

        [DataMember]
        public string Comment { get; set; }

        /// <summary>
        /// Erstellungsdatum
        /// </summary>
        [DataMember]
        public DateTime? CreationDate { get; set; }

        #region Hierarchische Lizenzen

        /// <summary>
        /// Nullable, so a top-level licence with no parent stores null here.
        /// </summary>
        [DataMember]
        public int? ParentGartetix7LicenceID { get; set; }

        /// <summary>
        /// Self-reference to the parent licence, paired with ChildGartetix7Licences through
        /// InverseProperty.
        /// </summary>
        [DataMember]
        [ForeignKey("ParentGartetix7LicenceID")]
        public Gartetix7Licence ParentGartetix7Licence { get; set; }

        private List<Gartetix7Licence> _childGartetix7Licence;
        [DataMember]
        [InverseProperty("ParentGartetix7Licence")]
        public virtual List<Gartetix7Licence> ChildGartetix7Licences
        {
            // Same lazy creation as the activation list, so an unloaded or leaf licence yields an
            // empty list.
            get { return _childGartetix7Licence = _childGartetix7Licence ?? new List<Gartetix7Licence>(); }
            set { _childGartetix7Licence = value; }
        }


        /// <summary>
        /// Sieht nur das Feld 'AvailableReadonlyLicences' weil man sowieso immer den Maximum-Wert nimmt (wenn einer der Platzhalter)
        /// </summary>
        [NotMapped]
        public int AvailableReadonlyLicences { get; set; }

        #endregion
    }
}
