/*
 * Entity mapped to the UpdateLog table. Each row records one update request: when it was made, the
 * license and its sequence, the user and company, the version the update brings and the version
 * the client had before, the client machine's network and system details, and the module
 * concerned. It links through foreign keys to the service contract and to the update object that
 * were applied, and it can carry an error message and code.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{


    #region Server Model Classes

    /// <summary>
    /// The Table attribute maps this class to "UpdateLog" rather than a table named after the
    /// class.
    /// </summary>
    [Table("UpdateLog")]
    public class ServerUpdateLogModels
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }
        [Required]
        public DateTime RequestDate { get; set; }
        [Required]
        public string License_Number { get; set; }
        [Required]
        public int License_sequence { get; set; }
        [Required]
        public int User_Identifier { get; set; }
        [Required]
        public string User_Company_Name { get; set; }
        public string User_HeadQuater { get; set; }
        [Required]
        public string PMUser { get; set; }
        /// <summary>
        /// The error message and code are the only fields here without Required, apart from the
        /// headquarters, so a successful request can leave them empty.
        /// </summary>
        public string errorMsg { get; set; }
        public Gartetix7ErrorCodeInstallation errorcode { get; set; }
        /// <summary>
        /// The Update_ fields hold the version being delivered, while the oldClientVersion_ fields
        /// below hold the version the client reported before updating.
        /// </summary>
        [Required]
        public int Update_VersionMajor { get; set; }
        [Required]
        public int Update_VersionMinor { get; set; }
        [Required]
        public int Update_VersionBild { get; set; }
        [Required]
        public int oldClientVersion_Major { get; set; }
        [Required]
        public int oldClientVersion_Minor { get; set; }
        [Required]
        public int oldClientVersion_Build { get; set; }
        [Required]
        public string RequestIPAdress { get; set; }
        [Required]
        public string RequestLocalIPAdress { get; set; }
        [Required]
        public string ClientSystemFingerPrint { get; set; }
        [Required]
        public string ClientOSVerion { get; set; }
        [Required]
        public string OSArchitecture { get; set; }
        [Required]
        public string Processorname { get; set; }
        [Required]
        public string ComputerName { get; set; }
        [Required]
        public string Workgroup { get; set; }
        [Required]
        public string OSSystemServicePack { get; set; }
        [Required]
        public string LocalIPAddr { get; set; }
        [Required]
        public string CientIEVersion { get; set; }
        [Required]
        public string Network_Pool_Location { get; set; }
        [Required]
        public LicenseForModuleUpdateEnum ForModule { get; set; }
        /// <summary>
        /// The required integer keys carry the relation, and each ForeignKey attribute binds its
        /// navigation property to that column, so every log row must point at an existing contract
        /// and update.
        /// </summary>
        [Required]
        public int License_Service_Contract_Object_ID { get; set; }
        [ForeignKey("License_Service_Contract_Object_ID")]
        public ServerLicenseServiceContract AppliedServiceContractObject { get; set; }
        [Required]
        public int UpdateObject_ID { get; set; }
        [ForeignKey("UpdateObject_ID")]
        public ServerUpdateModels AppliedUpdateObject { get; set; }
    }

    #endregion
}
