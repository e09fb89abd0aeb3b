/*
 * Entity for one telephone number owned by a CompanyProjectData record, built on the Telephone
 * base type with its own identity key and a foreign key to the owner. The static factory fills the
 * audit and number fields from its arguments and the current user. It returns an object that no
 * context tracks yet.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    public class CompanyProjectDataTelephone : Telephone
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CompanyProjectDataTelephoneID { get; set; }
        /// <summary>
        /// Exposes the key as the base-class ID without storing it twice. The JSON name matches the
        /// key column.
        /// </summary>
        [NotMapped]
        [JsonProperty("CompanyProjectDataTelephoneID")]
        public override int ID => CompanyProjectDataTelephoneID;

        public int CompanyProjectDataID { get; set; }
        public CompanyProjectData CompanyProjectData { get; set; }
        /// <summary>
        /// Needs a current user in RightsManager.UserEnvironment to supply creator and modifier
        /// IDs. Creator and modifier navigations are left null. The caller adds the object to a
        /// context and saves it.
        /// </summary>
        public static CompanyProjectDataTelephone CreateNumber(PhoneNumberType aType, string aNumber, int aCompanyProjectDataID, bool aDefaultFlag)
        {
            return new CompanyProjectDataTelephone()
            {
                CreatedBy = null,
                CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                CreationDate = DateTime.Now,
                LastModifiedBy = null,
                LastModifiedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                Type = aType,
                Number = aNumber,
                CompanyProjectDataID = aCompanyProjectDataID,
                IsDefault = aDefaultFlag,
            };
        }
    }
}
