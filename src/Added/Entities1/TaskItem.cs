// Eigener Projektcode: ergänzt, weil der erste Commit die Entität TaskItem nicht enthielt.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Eine Aufgabe / ein Termin (Tabelle dbo.TaskItems) mit Beteiligten, Bildern, Dokumenten,
    /// Kommentaren, Protokoll, Prüfanfragen und verknüpften Protokollpunkten.
    /// </summary>
    public partial class TaskItem : ModelBase
    {
        /// <summary>
        /// The constructor creates all nine collections, so a new task can take involved parties,
        /// images, documents, comments, logs, review requests, report items and readers before it
        /// is saved. Each getter below also rebuilds its field if the field is null.
        /// </summary>
        public TaskItem()
        {
            _taskItemAttributeValues = new List<TaskItemAttributeValue>();
            _taskItemImages = new HashSet<TaskItemImage>();
            _taskItemInvolvedEntities = new HashSet<TaskItemInvolved>();
            _taskItemDocuments = new HashSet<TaskItemDocument>();
            _taskItemComments = new HashSet<TaskItemComment>();
            _taskItemLogs = new HashSet<TaskItemLog>();
            _taskItemReviewRequests = new HashSet<TaskItemReviewRequest>();
            _reportItems = new HashSet<ReportItem>();
            _alreadyReadByUsers = new HashSet<User>();
        }

        #region ModelBase functionalities
        /// <summary>
        /// This is the identity key, assigned by the database. It is 0 for a task that has not been
        /// saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int TaskItemID { get; set; }

        /// <summary>
        /// JSON writes ID under the name "TaskItemID".
        /// </summary>
        [JsonProperty(nameof(TaskItemID))]
        [NotMapped]
        public override int ID => TaskItemID;
        #endregion ModelBase functionalities

        #region TaskItem - Kerndaten
        /// <summary>
        /// TaskItemCode is stored without any project prefix. TaskItemCodeFormatted and DisplayCode
        /// add the prefix only when read.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string TaskItemCode { get; set; }

        /// <summary>Code mit vorangestelltem Projektkürzel, soweit das Projekt geladen ist.</summary>
        [NotMapped]
        public string TaskItemCodeFormatted
        {
            get
            {
                // If the Project navigation is not loaded, the runtime-only BindingProject is used
                // instead. Example: with ProjectShort "P1" and TaskItemCode "17", the result is
                // "P1.17". If no project is available or ProjectShort is blank, the bare code is
                // returned, and that may be null.
                Project lProject = Project ?? BindingProject;
                return lProject != null && !string.IsNullOrWhiteSpace(lProject.ProjectShort) ? $"{lProject.ProjectShort}.{TaskItemCode}" : TaskItemCode;
            }
        }

        /// <summary>Anzeigecode der Aufgabe (z. B. für verknüpfte Protokollpunkte).</summary>
        [NotMapped]
        public string DisplayCode => TaskItemCodeFormatted;

        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string Subject { get; set; }

        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string Description { get; set; }

        /// <summary>
        /// Description and DescriptionRTF are independent columns. The same holds for
        /// InternalAnnotation and InternalAnnotationRTF, and nothing here derives one from the
        /// other.
        /// </summary>
        [MaxLength]
        public string DescriptionRTF { get; set; }

        [Column(TypeName = "nvarchar")]
        public string InternalAnnotation { get; set; }

        [MaxLength]
        public string InternalAnnotationRTF { get; set; }

        [Column(TypeName = "nvarchar")]
        public string Location { get; set; }

        [Column(TypeName = "nvarchar")]
        public string Mail { get; set; }

        [Column(TypeName = "nvarchar")]
        public string Phone { get; set; }

        /// <summary>
        /// Nothing in this class checks that StartDateTime comes before EndDateTime, or how
        /// IsAllDay affects the times.
        /// </summary>
        [JsonProperty]
        public DateTime StartDateTime { get; set; }

        [JsonProperty]
        public DateTime EndDateTime { get; set; }

        [JsonProperty]
        public bool IsAllDay { get; set; }

        /// <summary>
        /// The reminder offset is stored as raw TimeSpan ticks and can be turned back with
        /// TimeSpan.FromTicks. Null and 0 are different stored values.
        /// </summary>
        public long? ReminderTimeSpanTicks { get; set; }

        public bool ReadByInvolved { get; set; }

        /// <summary>
        /// LockedForInvolved is read by CurrentUserHasRightsByLock together with the runtime flag
        /// CurrentUserIsEntity.
        /// </summary>
        public bool LockedForInvolved { get; set; }
        #endregion TaskItem - Kerndaten

        #region TaskItem - Projekt, Status, Typ, Priorität
        /// <summary>
        /// Project, status, type and priority all use non-nullable int keys, so each must be set
        /// before the task is saved.
        /// </summary>
        public int ProjectID { get; set; }

        [ForeignKey(nameof(ProjectID))]
        public virtual Project Project { get; set; }

        public int TaskItemStatusID { get; set; }

        [ForeignKey(nameof(TaskItemStatusID))]
        public virtual TaskItemStatus TaskItemStatus { get; set; }

        public int TaskItemTypeID { get; set; }

        [ForeignKey(nameof(TaskItemTypeID))]
        public virtual TaskItemType TaskItemType { get; set; }

        public int TaskItemPriorityID { get; set; }

        [ForeignKey(nameof(TaskItemPriorityID))]
        public virtual TaskItemPriority TaskItemPriority { get; set; }
        #endregion TaskItem - Projekt, Status, Typ, Priorität

        #region TaskItem - Sammlungen
        private ICollection<TaskItemAttributeValue> _taskItemAttributeValues;
        [InverseProperty(nameof(TaskItemAttributeValue.TaskItem))]
        public virtual ICollection<TaskItemAttributeValue> TaskItemAttributeValues
        {
            // The attribute values use a List, while every other collection here uses a HashSet.
            get => _taskItemAttributeValues ?? (_taskItemAttributeValues = new List<TaskItemAttributeValue>());
            set => _taskItemAttributeValues = value;
        }

        private ICollection<TaskItemImage> _taskItemImages;
        [InverseProperty(nameof(TaskItemImage.TaskItem))]
        public virtual ICollection<TaskItemImage> TaskItemImages
        {
            get => _taskItemImages ?? (_taskItemImages = new HashSet<TaskItemImage>());
            set => _taskItemImages = value;
        }

        private ICollection<TaskItemInvolved> _taskItemInvolvedEntities;
        /// <summary>
        /// The inverse is named by the string "TaskItem" rather than by nameof. If
        /// TaskItemInvolved.TaskItem is renamed, this string must be changed by hand, because the
        /// compiler will not flag it.
        /// </summary>
        [InverseProperty("TaskItem")]
        public virtual ICollection<TaskItemInvolved> TaskItemInvolvedEntities
        {
            get => _taskItemInvolvedEntities ?? (_taskItemInvolvedEntities = new HashSet<TaskItemInvolved>());
            set => _taskItemInvolvedEntities = value;
        }

        private ICollection<TaskItemDocument> _taskItemDocuments;
        [InverseProperty(nameof(TaskItemDocument.TaskItem))]
        public virtual ICollection<TaskItemDocument> TaskItemDocuments
        {
            get => _taskItemDocuments ?? (_taskItemDocuments = new HashSet<TaskItemDocument>());
            set => _taskItemDocuments = value;
        }

        private ICollection<TaskItemComment> _taskItemComments;
        [InverseProperty(nameof(TaskItemComment.TaskItem))]
        public virtual ICollection<TaskItemComment> TaskItemComments
        {
            get => _taskItemComments ?? (_taskItemComments = new HashSet<TaskItemComment>());
            set => _taskItemComments = value;
        }

        private ICollection<TaskItemLog> _taskItemLogs;
        [InverseProperty(nameof(TaskItemLog.TaskItem))]
        public virtual ICollection<TaskItemLog> TaskItemLogs
        {
            get => _taskItemLogs ?? (_taskItemLogs = new HashSet<TaskItemLog>());
            set => _taskItemLogs = value;
        }

        private ICollection<TaskItemReviewRequest> _taskItemReviewRequests;
        [InverseProperty(nameof(TaskItemReviewRequest.TaskItem))]
        public virtual ICollection<TaskItemReviewRequest> TaskItemReviewRequests
        {
            get => _taskItemReviewRequests ?? (_taskItemReviewRequests = new HashSet<TaskItemReviewRequest>());
            set => _taskItemReviewRequests = value;
        }

        private ICollection<ReportItem> _reportItems;
        /// <summary>
        /// This is also a string-named inverse, pointing to ReportItem.TaskItem. It must be kept in
        /// step by hand if that property is renamed.
        /// </summary>
        [InverseProperty("TaskItem")]
        public virtual ICollection<ReportItem> ReportItems
        {
            get => _reportItems ?? (_reportItems = new HashSet<ReportItem>());
            set => _reportItems = value;
        }

        /// <summary>Benutzer, die die Aufgabe bereits gelesen haben (Tabelle dbo.TaskItemUsers).</summary>
        private ICollection<User> _alreadyReadByUsers;
        /// <summary>
        /// This is the inverse of User.AlreadyReadTaskItems, so both sides describe one
        /// many-to-many link and share one join table.
        /// </summary>
        [InverseProperty(nameof(User.AlreadyReadTaskItems))]
        public virtual ICollection<User> AlreadyReadByUsers
        {
            get => _alreadyReadByUsers ?? (_alreadyReadByUsers = new HashSet<User>());
            set => _alreadyReadByUsers = value;
        }
        #endregion TaskItem - Sammlungen

        #region TaskItem - berechnete Werte
        /// <summary>Der (erste nicht gelöschte) Beteiligte der Aufgabe.</summary>
        [NotMapped]
        public TaskItemInvolved TaskItemInvolved => TaskItemInvolvedEntities.FirstOrDefault(s => s != null && !s.IsDeleted);

        /// <summary>Gibt es eine nicht gelöschte Prüfanfrage?</summary>
        [NotMapped]
        public bool ReviewRequestPresent => TaskItemReviewRequests.Any(s => s != null && !s.IsDeleted);

        /// <summary>Hat der aktuelle Benutzer trotz Sperre für Beteiligte Rechte an der Aufgabe?</summary>
        [NotMapped]
        public bool CurrentUserHasRightsByLock => !(LockedForInvolved && CurrentUserIsEntity);
        #endregion TaskItem - berechnete Werte

        #region TaskItem - Laufzeitwerte (Terminplaner)
        /// <summary>Zusätzlich zugeordnete Entität (Protokollpunkt oder Beteiligter), nur zur Laufzeit.</summary>
        [NotMapped]
        public ModelBase AdditionalMappingEntity { get; set; }

        /// <summary>
        /// This ID and AdditionalMappingType are only held in memory. They are set by the caller
        /// alongside AdditionalMappingEntity, and nothing in this class keeps the three consistent.
        /// </summary>
        [NotMapped]
        public int? AdditionalMappingID { get; set; }

        [NotMapped]
        public TaskItemEntityType AdditionalMappingType { get; set; }

        /// <summary>
        /// BindingProject is only held in memory. It is the fallback that TaskItemCodeFormatted
        /// uses when the Project navigation is null.
        /// </summary>
        [NotMapped]
        public Project BindingProject { get; set; }

        [NotMapped]
        public bool BindingReviewRequestPending { get; set; }

        /// <summary>
        /// This flag is only held in memory. CurrentUserHasRightsByLock turns false only when this
        /// flag and LockedForInvolved are both true; any other combination leaves the rights in
        /// place.
        /// </summary>
        [NotMapped]
        public bool CurrentUserIsEntity { get; set; }

        /// <summary>
        /// This flag and PriorityReminderAlert are only held in memory. Nothing in this class reads
        /// them, and they are lost when the task is reloaded.
        /// </summary>
        [NotMapped]
        public bool ResponsibleReminderDiscarded { get; set; }

        [NotMapped]
        public DateTime? PriorityReminderAlert { get; set; }
        #endregion TaskItem - Laufzeitwerte (Terminplaner)
    }
}
