// Eigener Projektcode: ergänzt, weil der erste Commit die Entität FolderLock nicht enthielt.
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Sperre eines Ordners (Tabelle dbo.FolderLocks). LockID ist zugleich Schlüssel und Fremdschlüssel
    /// auf den gesperrten Ordner (1:0..1, Folder.Lock).
    /// </summary>
    public partial class FolderLock : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [ForeignKey(nameof(Folder))]
        public int LockID { get; set; }

        [NotMapped]
        public override int ID => LockID;

        public virtual Folder Folder { get; set; }

        /// <summary>Benutzer, der die Sperre hält.</summary>
        public int UserID { get; set; }

        [ForeignKey(nameof(UserID))]
        public virtual User User { get; set; }

        public DateTime LockDate { get; set; }

        [Column(TypeName = "nvarchar")]
        public string PCName { get; set; }
    }
}
