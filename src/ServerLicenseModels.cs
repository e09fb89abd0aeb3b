/*
 * Maps a licence model to the LicenseModel table. It identifies the model by number and sequence
 * and ties it to one user through UserModelsID. It also holds lists of status entries, licence
 * elements and service contracts, and CreationDatenTime defaults to construction time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Gartetix.GartetixX.Data
{
    [Serializable]
    [Table("LicenseModel")]
    public class ServerLicenseModels
    {
        #region PrivateParameter
        private DateTime _CreationDateTime = DateTime.Now;
        #endregion
        #region PrimaryKey
        [Key()]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int LicenseID { get; set; }
        #endregion
        [Required()]
        public int Licence_Sequence { get; set; }
        [Required()]
        public string Licence_Number { get; set; }
        /// <summary>
        /// Required on a collection makes data-annotation validation reject a null list; an empty
        /// list passes.
        /// </summary>
        [Required()]
        public virtual ICollection<ServerLicenseStatus> StatusList { get; set; }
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
        /// <summary>
        /// Non-nullable, so every licence model must belong to a user; UserObj is loaded through
        /// this key.
        /// </summary>
        [Required()]
        public int UserModelsID { get; set; }
        [ForeignKey("UserModelsID")]
        public virtual ServerUserModels UserObj { get; set; }
        /// <summary>
        /// Elements and contracts declare no key back to this class, so their link columns are
        /// added by convention.
        /// </summary>
        public virtual ICollection<ServerLicenseElement> LicenseElementList { get; set; }
        public virtual ICollection<ServerLicenseServiceContract> LicenseServiceContractList { get; set; }
    }
}
