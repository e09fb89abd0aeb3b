// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TaskWatchItem nicht enthielt.
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Beobachtungseintrag eines Benutzers für den Terminplaner (Tabelle dbo.TaskWatchItems):
    /// genau eine der Zuordnungen (Merkmal, Merkmaloption, Mitarbeiter, Firma, Projektadressen, Projekt) ist gesetzt.
    /// </summary>
    public partial class TaskWatchItem : ModelBase
    {
        #region ModelBase functionalities
        /// <summary>
        /// This is the identity key, assigned by the database. It is 0 until the entry has been
        /// saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskWatchItemID { get; set; }

        [NotMapped]
        public override int ID => TaskWatchItemID;
        #endregion ModelBase functionalities

        #region TaskWatchItem - Benutzer
        /// <summary>
        /// This is the watching user and is always required. The watched entity is held in the
        /// nullable keys below.
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// The inverse is named by the string "TaskWatchItems" and must match User's collection
        /// property by hand.
        /// </summary>
        [ForeignKey(nameof(UserID))]
        [InverseProperty("TaskWatchItems")]
        public virtual User User { get; set; }

        /// <summary>Ist die beobachtete Entität der Benutzer selbst (z. B. sein Mitarbeiter-Eintrag)?</summary>
        public bool EntityIsUser { get; set; }
        #endregion TaskWatchItem - Benutzer

        #region TaskWatchItem - beobachtete Entität
        /// <summary>
        /// There are seven optional foreign keys for the watched entity. The summary says exactly
        /// one is set, but nothing in this class enforces that; WatchType only picks one by a fixed
        /// order.
        /// </summary>
        public int? AttributeID { get; set; }

        [ForeignKey(nameof(AttributeID))]
        public virtual Attribute Attribute { get; set; }

        public int? AttributeOptionID { get; set; }

        [ForeignKey(nameof(AttributeOptionID))]
        public virtual AttributeOption AttributeOption { get; set; }

        public int? EmployeeID { get; set; }

        [ForeignKey(nameof(EmployeeID))]
        public virtual Employee Employee { get; set; }

        public int? EmployeeProjectDataID { get; set; }

        [ForeignKey(nameof(EmployeeProjectDataID))]
        public virtual EmployeeProjectData EmployeeProjectData { get; set; }

        public int? CompanyID { get; set; }

        [ForeignKey(nameof(CompanyID))]
        public virtual Company Company { get; set; }

        public int? CompanyProjectDataID { get; set; }

        [ForeignKey(nameof(CompanyProjectDataID))]
        public virtual CompanyProjectData CompanyProjectData { get; set; }

        public int? ProjectID { get; set; }

        [ForeignKey(nameof(ProjectID))]
        public virtual Project Project { get; set; }
        #endregion TaskWatchItem - beobachtete Entität

        #region TaskWatchItem - berechnete Werte
        /// <summary>Art der beobachteten Entität, abgeleitet aus der gesetzten Zuordnung (null, wenn keine gesetzt ist).</summary>
        [NotMapped]
        public TaskWatchType? WatchType
        {
            // The keys are checked in a fixed order: AttributeOption, Attribute,
            // EmployeeProjectData, Employee, CompanyProjectData, Company, Project. The more
            // specific key wins over its general one. Example: with AttributeID 5 and
            // AttributeOptionID 9 both set, the result is AttributeOption. With
            // CompanyProjectDataID and ProjectID both set, it is CompanyProjectData.
            get
            {
                // Because AttributeOption is tested first, an entry that also has AttributeID set
                // is never reported as Attribute. The two Attribute flags below are then false,
                // even when Attribute is loaded.
                if (AttributeOptionID.HasValue)
                {
                    return TaskWatchType.AttributeOption;
                }
                if (AttributeID.HasValue)
                {
                    return TaskWatchType.Attribute;
                }
                if (EmployeeProjectDataID.HasValue)
                {
                    return TaskWatchType.EmployeeProjectData;
                }
                if (EmployeeID.HasValue)
                {
                    return TaskWatchType.Employee;
                }
                if (CompanyProjectDataID.HasValue)
                {
                    return TaskWatchType.CompanyProjectData;
                }
                if (CompanyID.HasValue)
                {
                    return TaskWatchType.Company;
                }
                if (ProjectID.HasValue)
                {
                    return TaskWatchType.Project;
                }
                // When no key is set, the result is null. Every comparison against a TaskWatchType
                // is then false, so both Attribute flags below return false.
                return null;
            }
        }

        /// <summary>Beobachtetes Merkmal, das für Aufgaben gilt.</summary>
        [NotMapped]
        public bool TaskWatchItemIsAttributeAndTaskItem => WatchType == TaskWatchType.Attribute && Attribute != null && Attribute.IsTaskItem;

        /// <summary>Beobachtetes Merkmal, das für Protokollpunkte gilt.</summary>
        [NotMapped]
        public bool TaskWatchItemIsAttributeAndReportItem => WatchType == TaskWatchType.Attribute && Attribute != null && Attribute.IsReportItem;
        #endregion TaskWatchItem - berechnete Werte
    }
}
