/*
 * Maps a licence element to the LicenceElement table: the module it covers, its validity in days,
 * limits on PC transfers, projects and four kinds of installation, flags for student, educational
 * and SQL Server use, and lists of status entries and installation records. Several properties
 * read and write private fields with initializers. A new instance therefore starts with its
 * construction time and a transfer limit of 5 instead of zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    [Serializable]
    [Table("LicenceElement")]
    public class ServerLicenseElement
    {
        #region PrivateParameter
        /// <summary>
        /// DateTime.Now is read once, in local time, when the object is constructed; loading a
        /// stored row replaces it through the setter.
        /// </summary>
        private DateTime _CreationDateTime = DateTime.Now;
        private int _ValidForDays;
        /// <summary>
        /// Only this limit has a non-zero default; _ValidForDays and _MaxProjects start at 0.
        /// </summary>
        private int _MaxPCTransfer =5;
        private int _MaxProjects;
        #endregion
        #region Id
        [Key()]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int LicenceElement_ID { get; set; }
        #endregion
        /// <summary>
        /// Entity Framework takes the column name from the property, so the column is called
        /// CreationDatenTime.
        /// </summary>
        [Required()]
        public DateTime CreationDatenTime
        {
            get
            {
                return this._CreationDateTime;
            }
            set
            {
                this._CreationDateTime = value;
            }
        }
        [Required()]
        public bool privateWorkplace { get; set; }
        [Required()]
        public Gartetix7LicenseForModuleEnum LicenceModule { get; set; }
        /// <summary>
        /// The setter accepts any int, including 0 or negative values.
        /// </summary>
        [Required()]
        public int ValidForDays
        {
            get
            {
                return this._ValidForDays;
            }
            set
            {
                this._ValidForDays = value;
            }
        }
        [Required()]
        public int MaxPCTransfer
        {
            get
            {
                return this._MaxPCTransfer;
            }
            set
            {
                this._MaxPCTransfer = value;
            }
        }
        [Required()]
        public int MaxProjects
        {
            get
            {
                return this._MaxProjects;
            }
            set
            {
                this._MaxProjects = value;
            }
        }
        /// <summary>
        /// ServerLicenseStatus declares no key back to this class, so the relation's key column on
        /// LicenseStatus is added by convention.
        /// </summary>
        public virtual ICollection<ServerLicenseStatus> StatusList { get; set; }
        #region MaxInstallations
        /// <summary>
        /// The four maximum counts pair with the four installation lists below; nothing in this
        /// class checks a list's size against its maximum.
        /// </summary>
        [Required()]
        public int Max_MobileArbeitsplatz_Licenses { get; set; }
        [Required()]
        public int Max_Arbeitsplatz_Licenses { get; set; }
        [Required()]
        public int Max_Network_Licenses { get; set; }
        [Required()]
        public int Max_Web_Licenses { get; set; }
        /// <summary>
        /// All four lists share one type and no InverseProperty, so Entity Framework gives each its
        /// own convention-named key column on LicenseInstallations, and the column that is set
        /// decides which list a row appears in.
        /// </summary>
        public virtual ICollection<ServerLicenseInstallations> InstallationsArbeitsplatz { get; set; }
        public virtual ICollection<ServerLicenseInstallations> InstallationsMobileArbeitsplatz { get; set; }
        public virtual ICollection<ServerLicenseInstallations> InstallationsNetworkPoolLocation { get; set; }
        public virtual ICollection<ServerLicenseInstallations> InstallationsWebPoolLocation { get; set; }
        [Required()]
        public bool Studentlicense { get; set; }
        [Required()]
        public bool Educationallicense { get; set; }
        [Required()]
        public bool MSSQLDatabase { get; set; }
        #endregion
    }
}
