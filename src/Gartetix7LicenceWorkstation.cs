using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// A workstation can hold many activations and can be placed under a parent workstation in the
    /// same table.
    /// </summary>
    [DataContract]
    public class Gartetix7LicenceWorkstation
    {
        /// <summary>
        /// Both backing lists start null; each property getter creates its list on the first read.
        /// </summary>
        private List<Gartetix7LicenceActivation> _gartetix7LicenceActivations;
        private List<Gartetix7LicenceWorkstation> _childGartetix7LicenceWorkstations;

        /// <summary>
        /// The database assigns this on insert.
        /// Gartetix7LicenceActivation.Gartetix7LicenceWorkstationID and the parent ID of child
        /// workstations refer to it.
        /// </summary>
        [DataMember]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Gartetix7LicenceWorkstationID { get; set; }

        /// <summary>
        /// Der Name des Arbeitsplatzes
        /// </summary>
        [DataMember]
        public string ComputerName { get; set; }

        /// <summary>
        /// Hardware-Merkmalname des Arbeitsplatzes
        /// </summary>
        [DataMember]
        public string SystemFingerprint { get; set; }

        /// <summary>
        /// Erstellungsdatum
        /// </summary>
        [DataMember]
        public DateTime? CreationDate { get; set; }

        /// <summary>
        /// Betriebssystemversion
        /// </summary>
        [DataMember]
        public string OSVersion { get; set; }

        /// <summary>
        /// Ob das Betriebssystem auf diesem Arbeitsplatz eine 64-Bit-Architektur hat
        /// </summary>
        [DataMember]
        public bool OSIs64Bit { get; set; }

        /// <summary>
        /// Der Typ des Prozessors dieses Arbeitsplatzes
        /// </summary>
        [DataMember]
        public string ProcessorName { get; set; }

        [DataMember]
        public string WorkgroupOrDomainName { get; set; }

        /// <summary>
        /// Poollocation für Netzwerkakivierung
        /// </summary>
        [DataMember]
        public string Gartetix7PoolLocation { get; set; }

        /// <summary>
        /// Ob auf diesem Arbeitsplatz der "Laptop"-Modus aktiviert werden darf
        /// </summary>
        [DataMember]
        public bool LaptopModeAvailable { get; set; }

        /// <summary>
        /// The un-encrypted SQL Server connection string of the server
        /// </summary>
        [DataMember]
        public string ConnectionString { get; set; }

        /// <summary>
        /// Ob dieser Arbeitsplatz deaktiviert ist
        /// </summary>
        [DataMember]
        public bool IsDeactivated { get; set; }

        /// <summary>
        /// Kommentar, in dem bspw. eine Aktualisierung vermerkt werden kann
        /// </summary>
        [DataMember]
        public string Comment { get; set; }


        /// <summary>
        /// Die Aktivierungen dieses Arbeitsplatzes
        /// </summary>
        [DataMember]
        [InverseProperty("Gartetix7LicenceWorkstation")]
        public virtual List<Gartetix7LicenceActivation> Gartetix7LicenceActivations
        {
            // Holds the activations whose Gartetix7LicenceWorkstationID equals this ID. It is
            // created on the first read, so a workstation without activations reads as an empty
            // list.
            get { return _gartetix7LicenceActivations = _gartetix7LicenceActivations ?? new List<Gartetix7LicenceActivation>(); }
            set { _gartetix7LicenceActivations = value; }
        }

        #region Hierarchische Arbeitsplätze
        /// <summary>
        /// Angabe, ob es sich bei der Lizenz um die übergeordnete Lizenz oder um eine Unterlizenz handetl
        /// </summary>
        [DataMember]
        public int? ParentGartetix7LicenceWorkstationID { get; set; }

        /// <summary>
        /// Verknüpfung auf die ceckeling Gartetix7ieLicneceWorkstation
        /// </summary>
        [DataMember]
        [ForeignKey("ParentGartetix7LicenceWorkstationID")]
        public Gartetix7LicenceWorkstation ParentGartetix7LicenceWorkstation { get; set; }

        /// <summary>
        /// Self-reference. The children point here through ParentGartetix7LicenceWorkstationID, and
        /// a workstation whose parent ID is null sits at the top.
        /// </summary>
        [DataMember]
        [InverseProperty("ParentGartetix7LicenceWorkstation")]
        public virtual List<Gartetix7LicenceWorkstation> ChildGartetix7LicenceWorkstations
        {
            // Never null when read; assigning null yields a new empty list on the next read.
            get { return _childGartetix7LicenceWorkstations = _childGartetix7LicenceWorkstations ?? new List<Gartetix7LicenceWorkstation>(); }
            set { _childGartetix7LicenceWorkstations = value; }
        }
        #endregion
    }
}
