/*
 * Logs one client update request in the UpdateRequestLog table. It records when the request
 * arrived, which licence and user sent it, the client's previous version as major, minor and
 * build, an optional error message and code, the client's hardware, OS and network details, and
 * the module requested. Unlike ServerLicenseInstallations, almost every client field is Required,
 * and Required rejects empty strings by default, so a row with an empty Workgroup fails
 * validation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Gartetix.GartetixX.Data
{
    [Table("UpdateRequestLog")]
    public class ServerUpdateRequestLogModels
    {
        #region UserSite
        [Key()]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ID { get; set; }
        [Required()]
        public DateTime RequestDate { get; set; }
        [Required()]
        public string License_Number { get; set; }
        [Required()]
        public int License_sequence { get; set; }
        /// <summary>
        /// Plain int, not a foreign key, so no relation to ServerUserModels is declared.
        /// </summary>
        [Required()]
        public int User_Identifier { get; set; }
        [Required()]
        public string User_Company_Name { get; set; }
        public string User_HeadQuarter { get; set; }
        [Required()]
        public string PMUser { get; set; }
        /// <summary>
        /// Both error fields are optional, so a row can be saved without any error information.
        /// </summary>
        public string errorMsg { get; set; }
        public Gartetix7ErrorCodeInstallation errorcode { get; set; }
        /// <summary>
        /// The previous version is kept as three separate int columns, so each part can be queried
        /// on its own.
        /// </summary>
        [Required()]
        public int oldClientVersion_Major { get; set; }
        [Required()]
        public int oldClientVersion_Minor { get; set; }
        [Required()]
        public int oldClientVersion_Build { get; set; }
        #endregion

        #region ClientSite
        [Required()]
        public string RequestIPAdress { get; set; }
        [Required()]
        public string ClientSystemFingerPrint { get; set; }
        [Required()]
        public string ClientOSVerion { get; set; }
        [Required()]
        public string OSArchitecture { get; set; }
        [Required()]
        public string Processorname { get; set; }
        [Required()]
        public string ComputerName { get; set; }
        [Required()]
        public string Workgroup { get; set; }
        [Required()]
        public string OSSystemServicePack { get; set; }
        [Required()]
        public string LocalIPAddr { get; set; }
        [Required()]
        public string CientIEVersion { get; set; }
        [Required()]
        public string Network_Pool_Location { get; set; }
        /// <summary>
        /// Non-nullable enum, so a value is always stored even if never set.
        /// </summary>
        [Required()]
        public LicenseForModuleUpdateEnum ForModule { get; set; }
        #endregion
    }
}
