/*
 * Entity for one licence log row: which PC and user took a licence, when it started and ended, how
 * it ended (clean shutdown, unsuccessful, taken offline by an admin or by absence) and how many
 * licences remained at check-in.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace Gartetix.GartetixX.Data
{
    public class LicenceLog
    {
        /// <summary>
        /// The database assigns this identity value on insert, so new rows leave it at zero.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int LicenceLogID { get; set; }

        [Column(TypeName = "nvarchar")]
        public string PCName { get; set; }

        public int? UserID { get; set; }

        /// <summary>
        /// UserID is nullable, so a log row can exist without a linked user.
        /// </summary>
        [ForeignKey("UserID")]
        public User User { get; set; }

        public DateTime? StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public bool IsLaptopModus { get; set; }

        /// <summary>
        /// Wenn SSO an ist sind Personen im Laptopmodus nicht bekannt.
        /// Diese Information ist hier damit wird sie nicht untergebutttert
        /// </summary>
        public bool WasLaptopModus { get; set; }

        public bool CleanShutdown { get; set; }

        public bool Unsuccessful { get; set; }

        public bool TakenOfflineByAdmin { get; set; }

        public bool TakenOfflineByAbsence { get; set; }

        public int? TakenOfflineByID { get; set; }

        /// <summary>
        /// A second link to User, kept apart from User by its own key TakenOfflineByID.
        /// </summary>
        [ForeignKey("TakenOfflineByID")]
        public User TakenOfflineBy { get; set; }

        public string IpAddress { get; set; }

        public LicenceTypes LicenceType { get; set; }

        public int RemainingLicencesAtCheckIn { get; set; }
    }
}
