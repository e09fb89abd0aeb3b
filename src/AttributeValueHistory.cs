/*
 * Entity row recording one change to an attribute value: which value (AttributeValueID, qualified
 * by AttributeValueType because the id alone does not name the kind), the ids it changed from and
 * to, when, and by which user.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class AttributeValueHistory
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int AttributeValueHistoryID { get; set; }

        public int AttributeValueID { get; set; }

        public AttributeValueCollectionType AttributeValueType { get; set; }

        public int ChangedFromID { get; set; }

        public int ChangedToID { get; set; }

        public DateTime ChangeDate { get; set; }

        public int ChangedByID { get; set; }

        /// <summary>
        /// ChangedByID serves as the foreign key for this user navigation.
        /// </summary>
        [ForeignKey("ChangedByID")]
        public User? ChangedBy { get; set; }
    }

}
