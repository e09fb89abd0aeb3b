// Eigener Projektcode: ergänzt, weil der erste Commit die Entität ProjectLock nicht enthielt.
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Sperre eines Projekts (Tabelle dbo.ProjectLocks). LockID ist zugleich Schlüssel und Fremdschlüssel
    /// auf das gesperrte Projekt (1:0..1, Project.Lock).
    /// </summary>
    public partial class ProjectLock : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [ForeignKey(nameof(Project))]
        public int LockID { get; set; }

        [NotMapped]
        public override int ID => LockID;

        public virtual Project Project { get; set; }

        /// <summary>Benutzer, der die Sperre hält.</summary>
        public int UserID { get; set; }

        [ForeignKey(nameof(UserID))]
        public virtual User User { get; set; }

        public DateTime LockDate { get; set; }

        [Column(TypeName = "nvarchar")]
        public string PCName { get; set; }
    }
}
