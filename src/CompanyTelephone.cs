/*
 * Telephone entity owned by a Company, with its own identity key and a CompanyID foreign key. ID
 * maps the base-class identifier to that key without adding a column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;

namespace Gartetix.GartetixX.Data
{
    public class CompanyTelephone : Telephone
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int CompanyTelephoneID { get; set; }
        [NotMapped]
        public override int ID => CompanyTelephoneID;

        public int CompanyID { get; set; }
        public Company Company { get; set; }
    }
}
