/*
 * Records one installation of a licence on a client machine in the LicenseInstallations table:
 * when it was installed and last active, the licence number and sequence used, and hardware, OS
 * and network details from the client. Only the two dates, the licence number, the sequence and
 * the system fingerprint are required, so the other client details may be null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Gartetix.GartetixX.Data
{
    [Serializable]
    [Table("LicenseInstallations")]
    public class ServerLicenseInstallations
    {
        #region PrimaryKey
        [Key()]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int LicenseInstallation_ID { get; set; }
        #endregion
        #region ClientSite
        [Required()]
        public DateTime InstallationDate { get; set; }
        [Required()]
        public DateTime LastAtivity { get; set; }
        /// <summary>
        /// Number and sequence are plain values, not a foreign key, so no database constraint ties
        /// them to a ServerLicenseModels row.
        /// </summary>
        [Required()]
        public string Licence_Number { get; set; }
        [Required()]
        public int License_sequence { get; set; }
        public string PMUser { get; set; }
        public string RequestIPAdress { get; set; }
        [Required()]
        public string ClientSystemFingerPrint { get; set; }
        public string ClientOSVerion { get; set; }
        public string OSArchitecture { get; set; }
        public string Processorname { get; set; }
        public string ComputerName { get; set; }
        public string Workgroup { get; set; }
        public string OSSystemServicePack { get; set; }
        public string LocalIPAddr { get; set; }
        public string CientIEVersion { get; set; }
        public string Network_Pool_Location { get; set; }
        /// <summary>
        /// Status history of this installation, linked like ServerLicenseElement.StatusList through
        /// a convention key column on LicenseStatus.
        /// </summary>
        public virtual ICollection<ServerLicenseStatus> StatusList { get; set; }
        #endregion
    }
}
