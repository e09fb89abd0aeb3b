// Eigener Projektcode: ergänzt, weil der erste Commit die Entität ReportCollectionLock nicht enthielt.
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Sperre einer Protokollsammlung (Tabelle dbo.ReportCollectionLocks). LockID ist zugleich Schlüssel und Fremdschlüssel
    /// auf die gesperrte ReportCollection (1:0..1, ReportCollection.Lock).
    /// </summary>
    public partial class ReportCollectionLock : ModelBase
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [ForeignKey(nameof(ReportCollection))]
        public int LockID { get; set; }

        [NotMapped]
        public override int ID => LockID;

        public virtual ReportCollection ReportCollection { get; set; }

        /// <summary>Benutzer, der die Sperre hält.</summary>
        public int UserID { get; set; }

        [ForeignKey(nameof(UserID))]
        public virtual User User { get; set; }

        public DateTime LockDate { get; set; }

        [Column(TypeName = "nvarchar")]
        public string PCName { get; set; }
    }
}
