using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// The sGARTETIX X version class
    /// </summary>
    public class GartetixVersion
    {
        /// <summary>
        /// Stays null until the property getter first reads it; the getter then stores a new list
        /// here.
        /// </summary>
        private List<Gartetix7LicenceCustomer> _gartetix7LicenceCustomers;

        #region Properties

        /// <summary>
        /// Versionsnummer
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int GartetixVersionID { get; set; }

        /// <summary>
        /// Der update-Pfad
        /// </summary>
        public string UpdatePath { get; set; }

        /// <summary>
        /// Der release-note-Pfad
        /// </summary>
        public string ReleaseNotePath { get; set; }

        /// <summary>
        /// Hier steht, was an dieser version verändert oder erneuert wurde
        /// </summary>
        public string PatchNotes { get; set; }

        /// <summary>
        /// Die Versionsnummer
        /// </summary>
        public string VersionNumber { get; set; }

        /// <summary>
        /// Der Update-Typ (live, debug, usw.)
        /// </summary>
        public UpdateType UpdateType { get; set; }

        /// <summary>
        /// The release date range of the sGARTETIX X version
        /// </summary>
        public DateTime? ReleaseDate { get; set; }

        /// <summary>
        /// Erstellungsdatum
        /// </summary>
        public DateTime? CreationDate { get; set; }

        /// <summary>
        /// Beispiel: Testzwecke
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Wer hat diese Version?
        /// </summary>
        [InverseProperty("GartetixVersions")]
        public virtual List<Gartetix7LicenceCustomer> Gartetix7LicenceCustomers
        {
            // The first read creates and stores an empty list, so this never returns null and
            // callers can add items without a null check. Later reads return the same list.
            get { return _gartetix7LicenceCustomers = _gartetix7LicenceCustomers ?? new List<Gartetix7LicenceCustomer>(); }
            // Null may be assigned, but the next read replaces it with a new empty list.
            set { _gartetix7LicenceCustomers = value; }
        }

        /// <summary>
        /// The update priority of the version
        /// </summary>
        public int UpdatePriority { get; set; }
        #endregion
    }
}
