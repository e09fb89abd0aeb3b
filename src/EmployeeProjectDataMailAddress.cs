/*
 * Entity for an e-mail address belonging to one EmployeeProjectData row, with a factory that fills
 * in the audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Gartetix.GartetixX.Data
{
    public class EmployeeProjectDataMailAddress : MailAddress
    {
        #region ModelBase functionalities
        [Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int EmployeeProjectDataMailAddressID { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override int ID => EmployeeProjectDataMailAddressID;

        #endregion ModelBase functionalities

        #region EmployeeProjectDataMailAddress - Project

        /// <summary>
        /// Non-nullable foreign key, so every address belongs to an EmployeeProjectData row.
        /// </summary>
        public int EmployeeProjectDataID { get; set; }
        public EmployeeProjectData EmployeeProjectData { get; set; }

        /// <summary>
        /// Builds a new, unsaved address that the caller adds to a context. Creator and last
        /// modifier both get the current user's UserID, and the navigation properties stay null so
        /// only the IDs are written. RightsManager.UserEnvironment.CurrentUser must be set, or this
        /// throws NullReferenceException.
        /// </summary>
        public static EmployeeProjectDataMailAddress CreateAddress(EmailAddressType aType, string anAddress, int anEmployeeProjectDataID, bool aDefaultFlag)
        {
            return new EmployeeProjectDataMailAddress
            {
                CreatedBy = null,
                CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                CreationDate = System.DateTime.Now,
                LastModifiedBy = null,
                LastModifiedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                Type = aType,
                Address = anAddress,
                EmployeeProjectDataID = anEmployeeProjectDataID,
                IsDefault = aDefaultFlag
            };
        }

        #endregion EmployeeProjectDataMailAddress - Project
    }
}
