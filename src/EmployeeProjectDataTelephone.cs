/*
 * Entity for a phone number belonging to one EmployeeProjectData row, with a factory that fills in
 * the audit fields from the current user.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Gartetix.GartetixX.Data
{
    public class EmployeeProjectDataTelephone : Telephone
    {
        #region ModelBase functionalities
        [Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int EmployeeProjectDataTelephoneID { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override int ID => EmployeeProjectDataTelephoneID;

        #endregion ModelBase functionalities

        /// <summary>
        /// Returns a new, unsaved number stamped with the current time. CreatedByID and
        /// LastModifiedByID both take the current user's UserID while the navigation properties
        /// stay null, so a null CurrentUser raises NullReferenceException here.
        /// </summary>
        public static EmployeeProjectDataTelephone CreateNumber(PhoneNumberType aType, string aNumber, int anEmployeeProjectDataID, bool aDefaultFlag)
        {
            return new EmployeeProjectDataTelephone
            {
                CreatedBy = null,
                CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                CreationDate = System.DateTime.Now,
                LastModifiedBy = null,
                LastModifiedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                Type = aType,
                Number = aNumber,
                EmployeeProjectDataID = anEmployeeProjectDataID,
                IsDefault = aDefaultFlag
            };
        }
        #region EmployeeProjectDataTelephone - Project

        /// <summary>
        /// Non-nullable, so each number must reference an EmployeeProjectData row.
        /// </summary>
        public int EmployeeProjectDataID { get; set; }

        public EmployeeProjectData EmployeeProjectData { get; set; }

        #endregion EmployeeProjectDataTelephone - Project
    }
}
