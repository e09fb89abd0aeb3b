/*
 * Entity row recording one status change of a report item: the status IDs it changed from and to,
 * when it changed, and the user who changed it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using Gartetix.GartetixX;

namespace Gartetix.GartetixX.Data
{
    public class StatusHistory
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int StatusHistoryID { get; set; }

        public int ReportItemID { get; set; }

        public int ChangedFromID { get; set; }

        public int ChangedToID { get; set; }

        public DateTime ChangeDate { get; set; }

        public int ChangedByID { get; set; }

        /// <summary>
        /// The ForeignKey attribute makes ChangedByID the key column behind this navigation, so
        /// both always refer to the same user row.
        /// </summary>
        [ForeignKey("ChangedByID")]
        public User ChangedBy { get; set; }
    }
}
