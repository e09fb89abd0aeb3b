/*
 * Stores one status entry in the LicenseStatus table: a licence state, an optional comment and the
 * time it was set, which defaults to construction time. ServerLicenseModels, ServerLicenseElement
 * and ServerLicenseInstallations each hold lists of these.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Gartetix.GartetixX.Data
{
    [Serializable]
    [Table("LicenseStatus")]
    public class ServerLicenseStatus
    {
        #region PrivateParameter
        private DateTime _SetOnDate = DateTime.Now;
        #endregion
        #region PrimaryKey
        [Key()]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int StatusID { get; set; }
        #endregion
        #region Properties
        [Required()]
        public Gartetix7LicenseStateEnum Status { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// Not marked Required, but being a non-nullable DateTime it still maps to a non-null
        /// column.
        /// </summary>
        public DateTime SetOnDate
        {
            get
            {
                return this._SetOnDate;
            }
            set
            {
                this._SetOnDate = value;
            }
        }
        #endregion
    }
}
