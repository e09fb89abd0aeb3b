/*
 * Entity for one email address owned by a CompanyProjectData record, built on the MailAddress base
 * type with its own identity key and a foreign key to the owner. The static factory fills the
 * audit and content fields from its arguments and the current user. It returns an object that no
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
    public class CompanyProjectDataMailAddress : MailAddress
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CompanyProjectDataMailAddressID { get; set; }
        /// <summary>
        /// Maps the base-class ID to this table's key. NotMapped keeps it out of the schema, and
        /// JsonProperty serialises it under the key column's name.
        /// </summary>
        [NotMapped]
        [JsonProperty("CompanyProjectDataMailAddressID")]
        public override int ID => CompanyProjectDataMailAddressID;

        public int CompanyProjectDataID { get; set; }
        public CompanyProjectData CompanyProjectData { get; set; }
        /// <summary>
        /// Reads RightsManager.UserEnvironment.CurrentUser, so a current user must exist when this
        /// is called. Navigation properties stay null and only IDs are set. The caller must add the
        /// result to a context and save it.
        /// </summary>
        public static CompanyProjectDataMailAddress CreateAddress(EmailAddressType aType, string anAddress, int aCompanyProjectDataID, bool aDefaultFlag)
        {
            return new CompanyProjectDataMailAddress()
            {
                CreatedBy = null,
                CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                CreationDate = DateTime.Now,
                LastModifiedBy = null,
                LastModifiedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                Type = aType,
                Address = anAddress,
                CompanyProjectDataID = aCompanyProjectDataID,
                IsDefault = aDefaultFlag,
            };
        }
    }
}
