/*
 * Stores one mail address owned by a single employee through EmployeeID. A factory builds new rows
 * with audit fields stamped from the current user and the local clock.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class EmployeeMailAddress : MailAddress
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int EmployeeMailAddressID { get; set; }

        /// <summary>
        /// Maps the identity key onto the base class ID without an extra column.
        /// </summary>
        [NotMapped]
        public override int ID { get => EmployeeMailAddressID; }

        public int EmployeeID { get; set; }
        public Employee Employee { get; set; }

        /// <summary>
        /// Sets only the creator and modifier IDs, both taken from the current user, and leaves the
        /// navigations null. CreationDate uses local time.
        /// </summary>
        public static EmployeeMailAddress CreateAddress(EmailAddressType aType, string anAddress, int anEmployeeID, bool aDefaultFlag)
        {
            return new EmployeeMailAddress
            {
                CreatedBy = null,
                CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                CreationDate = DateTime.Now,
                LastModifiedBy = null,
                LastModifiedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                Type = aType,
                Address = anAddress,
                EmployeeID = anEmployeeID,
                IsDefault = aDefaultFlag
            };
        }
    }
}
