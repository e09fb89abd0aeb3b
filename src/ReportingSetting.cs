/*
 * Stores one named block of report settings in a single unbounded text column, owned by a user and
 * optionally tied to a project.
 */
using Gartetix.GartetixX.Data;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    public class ReportingSetting : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ReportingSettingID { get; set; }

        [NotMapped]
        public override int ID
        {
            get => ReportingSettingID;
        }

        [Column(TypeName = "nvarchar")]
        public string SettingName { get; set; }

        [MaxLength]
        public string Settings { get; set; }

        /// <summary>
        /// Nullable, so a setting can exist without a project, while the non-nullable UserID means
        /// every row needs a user.
        /// </summary>
        public int? ProjectID { get; set; }

        [ForeignKey("ProjectID")]
        public Project Project { get; set; }

        public int UserID { get; set; }

        [ForeignKey("UserID")]
        public User User { get; set; }
    }
}
