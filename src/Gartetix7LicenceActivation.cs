using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Gartetix.GartetixX.Data;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Each row ties one licence, one workstation and one GartetixVersion together. All three keys
    /// are non-nullable ints, so none of these links can be left out when the row is saved.
    /// </summary>
    [DataContract]
    public class Gartetix7LicenceActivation
    {
        [DataMember]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Gartetix7LicenceActivationID { get; set; }

        /// <summary>
        /// Must hold the same key as Gartetix7Licence. It is not nullable, so an activation cannot
        /// be stored without its licence.
        /// </summary>
        [DataMember]
        public int Gartetix7LicenceID { get; set; }

        [DataMember]
        [ForeignKey("Gartetix7LicenceID")]
        public Gartetix7Licence Gartetix7Licence { get; set; }

        /// <summary>
        /// Welcher Arbeitsplatz hat die Lizenz benutzt?
        /// </summary>
        [DataMember]
        public int Gartetix7LicenceWorkstationID { get; set; }
        /// <summary>
        /// Its inverse is Gartetix7LicenceWorkstation.Gartetix7LicenceActivations, so one row
        /// appears both under its licence and under its workstation.
        /// </summary>
        [DataMember]
        [ForeignKey("Gartetix7LicenceWorkstationID")]
        public Gartetix7LicenceWorkstation Gartetix7LicenceWorkstation { get; set; }

        /// <summary>
        /// Die IP-Adresse des Arbeitsplatzes
        /// </summary>
        [DataMember]
        public string LocalIPAddress { get; set; }

        /// <summary>
        /// Das Aktivierungs-Erstellungsdatum
        /// </summary>
        [DataMember]
        public DateTime? CreationDate { get; set; }

        /// <summary>
        /// Datum und Uhrzeit, an dem authentisch verbunden wurde
        /// </summary>
        [DataMember]
        public DateTime? ClientConnectionDate { get; set; }

        /// <summary>
        /// Stored as plain text with no foreign key, so no user record is checked on save.
        /// </summary>
        [DataMember]
        public string GartetixUserName { get; set; }

        /// <summary>
        /// Auf diesem Arbeitsplatz verwendete Internet Explorer version
        /// <br />(kann nicht via gECLIENT::Browser[Name] verwendet werden, weil das Programm nicht innerhalb von ASP.NET läuft).
        /// </summary>
        [DataMember]
        public string InternetExplorerVersion { get; set; }

        /// <summary>
        /// Client IP-Adresse die die Aktivierung ausgeführt hat
        /// </summary>
        [DataMember]
        public string ClientIPAddress { get; set; }

        /// <summary>
        /// Die sGARTETIX X-Version
        /// </summary>
        [DataMember]
        public string GartetixXVersion { get; set; }

        /// <summary>
        /// The Gartetix version identifier
        /// </summary>
        [DataMember]
        public int GartetixVersionID { get; set; }

        /// <summary>
        /// The Gartetix version used for the login
        /// </summary>
        [DataMember]
        [ForeignKey("GartetixVersionID")]
        public GartetixVersion GartetixVersion { get; set; }

        /// <summary>
        /// Is the license in the laptop checked out mode
        /// </summary>
        [DataMember]
        public bool IsCurrentlyInLaptopMode { get; set; }
    }
}
