/*
 * Entity for an employee's phone number, the Employee counterpart of EmployeeProjectDataTelephone,
 * with a factory that fills in the audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Gartetix.GartetixX.Data
{
    public class EmployeeTelephone : Telephone
    {
        #region ModelBase functionalities
        [Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int EmployeeTelephoneID { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public override int ID => EmployeeTelephoneID;

        #endregion ModelBase functionalities

        #region Employee
        /// <summary>
        /// Creates an unsaved number for anEmployeeID, timestamped now, with the current user as
        /// both creator and last modifier. Only the ID fields are set, and the caller adds the
        /// result to a context.
        /// </summary>
        public static EmployeeTelephone CreateNumber(PhoneNumberType aType, string aNumber, int anEmployeeID, bool aDefaultFlag)
        {
            return new EmployeeTelephone
            {
                CreatedBy = null,
                CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                CreationDate = System.DateTime.Now,
                LastModifiedBy = null,
                LastModifiedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                Type = aType,
                Number = aNumber,
                EmployeeID = anEmployeeID,
                IsDefault = aDefaultFlag
            };
        }

        /// <summary>
        /// Required foreign key to Employee.
        /// </summary>
        public int EmployeeID { get; set; }
        public Employee Employee { get; set; }

        #endregion Employee
    }
}
