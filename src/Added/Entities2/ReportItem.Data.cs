// Eigener Projektcode: ergänzt, weil der erste Commit den EF-Datenteil von ReportItem nicht enthielt.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Newtonsoft.Json;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Datenteil (Spalten, Fremdschlüssel, Navigationen) eines Protokollpunkts.
    /// </summary>
    public partial class ReportItem
    {
        #region fields
        /// <summary>
        /// These are backing fields for the collection navigations. Each getter creates an empty
        /// collection on first read, so callers get a collection even when EF has loaded nothing.
        /// </summary>
        private ICollection<ReportItem> _childReportItems;
        private ICollection<ReportItem> _chainReportItems;
        private ICollection<InvolvedEntity> _involvedEntities;
        private ICollection<ReportItemImage> _reportItemImages;
        private ICollection<ReportItemDocument> _reportItemDocuments;
        private ICollection<ReportItemAttributeValue> _reportItemAttributeValues;
        private ICollection<ReportItemComment> _reportItemComments;
        private ICollection<ReportItemLog> _reportItemLogs;
        private ICollection<User> _alreadyReadByUsers;
        private ICollection<User> _commentsAlreadyReadByUsers;

        private bool _itemSelected;
        private bool _parentForOrphanedItem;
        private bool _doNotPrintAsHistoricItem;
        private bool _bindingIsParentItem;
        private bool _bindingIsLastChild;
        private List<ReportItem> _bindingListAllHistoricItemsForReport;
        private ReportCollectionSetting _alternateSettingForPrint;
        private TaskItem _linkedRootTaskItem;
        /// <summary>
        /// Only LoadSuccessors fills this field. It stays null until that method runs, and also
        /// when no successor exists.
        /// </summary>
        private ReportItem _successor;
        #endregion

        #region key
        /// <summary>
        /// The database assigns the key on insert. LoadSuccessors and ParseIdList-based lists refer
        /// to items by this value.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [JsonProperty]
        public int ReportItemID { get; set; }

        /// <summary>
        /// Maps ModelBase's ID to the column key. NotMapped prevents a second column.
        /// </summary>
        [NotMapped]
        public override int ID => ReportItemID;
        #endregion

        #region foreign keys and navigations
        [JsonProperty]
        public int ReportID { get; set; }

        [ForeignKey("ReportID")]
        public Report Report { get; set; }

        /// <summary>
        /// ParentReportItemID is null for top-level items. It pairs with ChildReportItems through
        /// the InverseProperty on that collection.
        /// </summary>
        [JsonProperty]
        public int? ParentReportItemID { get; set; }

        [ForeignKey("ParentReportItemID")]
        public ReportItem ParentReportItem { get; set; }

        /// <summary>
        /// Erster Punkt der Kette (null beim Wurzelpunkt selbst).
        /// </summary>
        [JsonProperty]
        public int? RootID { get; set; }

        /// <summary>
        /// This navigation pairs with ChainReportItems. CommentsToDisplay reads it to reach the
        /// comments stored on the root.
        /// </summary>
        [ForeignKey("RootID")]
        public ReportItem Root { get; set; }

        /// <summary>
        /// Gleicher Punkt im vorhergehenden Protokoll.
        /// </summary>
        [JsonProperty]
        public int? PredecessorID { get; set; }

        /// <summary>
        /// No collection points back at Predecessor. Successors are therefore found by query in
        /// LoadSuccessors rather than by navigation.
        /// </summary>
        [ForeignKey("PredecessorID")]
        public ReportItem Predecessor { get; set; }

        [JsonProperty]
        public int? ChapterID { get; set; }

        [ForeignKey("ChapterID")]
        public Chapter Chapter { get; set; }

        [JsonProperty]
        public int ItemStatusID { get; set; }

        /// <summary>
        /// ReportItemStatus has a ReportItems collection, and InverseProperty names it so EF pairs
        /// it with this navigation.
        /// </summary>
        [ForeignKey("ItemStatusID")]
        [InverseProperty("ReportItems")]
        public ReportItemStatus ItemStatus { get; set; }

        /// <summary>
        /// The link to a task is optional, so TaskItemID may be null.
        /// </summary>
        public int? TaskItemID { get; set; }

        [ForeignKey("TaskItemID")]
        public TaskItem TaskItem { get; set; }

        public NormalizedReportItem NormalizedReportItem { get; set; }

        [InverseProperty("ParentReportItem")]
        public virtual ICollection<ReportItem> ChildReportItems
        {
            // The setter lets EF assign its own collection. The getter only creates a HashSet when
            // nothing has been assigned.
            get { return _childReportItems ?? (_childReportItems = new HashSet<ReportItem>()); }
            set { _childReportItems = value; }
        }

        /// <summary>
        /// Die späteren Versionen dieses Wurzelpunkts (Punkte mit RootID = ReportItemID). Gegenstück zu Root;
        /// ohne diese Navigation deutet EF Root und Predecessor als ein 1:1-Paar und kann das Modell nicht bauen.
        /// </summary>
        [InverseProperty("Root")]
        public virtual ICollection<ReportItem> ChainReportItems
        {
            get { return _chainReportItems ?? (_chainReportItems = new HashSet<ReportItem>()); }
            set { _chainReportItems = value; }
        }

        [InverseProperty("ReportItem")]
        public virtual ICollection<InvolvedEntity> InvolvedEntities
        {
            get { return _involvedEntities ?? (_involvedEntities = new HashSet<InvolvedEntity>()); }
            set { _involvedEntities = value; }
        }

        [InverseProperty("ReportItem")]
        public virtual ICollection<ReportItemImage> ReportItemImages
        {
            get { return _reportItemImages ?? (_reportItemImages = new HashSet<ReportItemImage>()); }
            set { _reportItemImages = value; }
        }

        [InverseProperty("ReportItem")]
        public virtual ICollection<ReportItemDocument> ReportItemDocuments
        {
            get { return _reportItemDocuments ?? (_reportItemDocuments = new HashSet<ReportItemDocument>()); }
            set { _reportItemDocuments = value; }
        }

        [InverseProperty("ReportItem")]
        public virtual ICollection<ReportItemAttributeValue> ReportItemAttributeValues
        {
            // Unlike the other navigations, this one creates a List. A List keeps insertion order
            // and does not reject a second Add of the same object.
            get { return _reportItemAttributeValues ?? (_reportItemAttributeValues = new List<ReportItemAttributeValue>()); }
            set { _reportItemAttributeValues = value; }
        }

        [InverseProperty("ReportItem")]
        public virtual ICollection<ReportItemComment> ReportItemComments
        {
            // CommentBase.AddItemLogsToEntity resolves its ReportItem and then adds logs to
            // ReportItemLogs, which is created empty here if needed.
            get { return _reportItemComments ?? (_reportItemComments = new HashSet<ReportItemComment>()); }
            set { _reportItemComments = value; }
        }

        [InverseProperty("ReportItem")]
        public virtual ICollection<ReportItemLog> ReportItemLogs
        {
            get { return _reportItemLogs ?? (_reportItemLogs = new HashSet<ReportItemLog>()); }
            set { _reportItemLogs = value; }
        }

        /// <summary>
        /// Benutzer, die den Punkt bereits gelesen haben.
        /// </summary>
        [InverseProperty("AlreadyReadReportItems")]
        public virtual ICollection<User> AlreadyReadByUsers
        {
            get { return _alreadyReadByUsers ?? (_alreadyReadByUsers = new HashSet<User>()); }
            set { _alreadyReadByUsers = value; }
        }

        /// <summary>
        /// Benutzer, die die Kommentare des Punkts bereits gelesen haben.
        /// </summary>
        [InverseProperty("AlreadyReadReportItemComments")]
        public virtual ICollection<User> CommentsAlreadyReadByUsers
        {
            get { return _commentsAlreadyReadByUsers ?? (_commentsAlreadyReadByUsers = new HashSet<User>()); }
            set { _commentsAlreadyReadByUsers = value; }
        }
        #endregion

        #region columns
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string ReportItemCode { get; set; }

        /// <summary>
        /// At two bytes per nvarchar character, 850 characters occupy at most 1700 bytes in the
        /// index key.
        /// </summary>
        [Column(TypeName = "nvarchar")]
        [MaxLength(850)]
        [Index]
        [JsonProperty]
        public string ReportItemShort { get; set; }

        [MaxLength]
        [JsonProperty]
        public string ReportItemContentText { get; set; }

        [MaxLength]
        public string ReportItemContentRTF { get; set; }

        [MaxLength]
        [JsonProperty]
        public string ReportItemComment { get; set; }

        [MaxLength]
        public string ReportItemCommentRTF { get; set; }

        [MaxLength]
        [JsonProperty]
        public string ReportItemFreeText { get; set; }

        [MaxLength]
        public string ReportItemFreeTextRTF { get; set; }

        [Column(TypeName = "nvarchar")]
        public string StatusText { get; set; }

        /// <summary>
        /// CommentsToDisplay reads IsRoot to decide whether comments come from this item or from
        /// Root.
        /// </summary>
        [JsonProperty]
        public bool IsRoot { get; set; }

        /// <summary>
        /// <c>true</c> für Unterpunkte (ParentReportItemID gesetzt); Spalte IsSubReportItem.
        /// </summary>
        [Column("IsSubReportItem")]
        public bool _IsSubReportItem { get; set; }

        public DateTime? StatusCompletedDate { get; set; }

        public DateTime? DeferredUntil { get; set; }

        public bool Reactivated { get; set; }

        public DateTime? ReactivationDate { get; set; }

        public bool PermanentReportItem { get; set; }

        /// <summary>
        /// Termine als Tag (sonst als Kalenderwoche) anzeigen.
        /// </summary>
        public bool UseDayFormat { get; set; }

        public bool NotPrintWholeItem { get; set; }

        public bool ChangesWereMade { get; set; }

        public bool AdditionalChangesWereMade { get; set; }

        public bool IsHistoryCompleted { get; set; }

        public DateTime? HistoryCompletedDate { get; set; }

        public float EstimatedFoldPanelHeight { get; set; }

        /// <summary>
        /// Kommagetrennte IDs der historischen Punkte, die nicht gedruckt werden.
        /// </summary>
        [MaxLength]
        public string HistoricItemIdsToNotBePrintedAsString { get; set; }

        /// <summary>
        /// Kommagetrennte IDs der historischen Punkte, deren Bilder nicht gedruckt werden.
        /// </summary>
        [MaxLength]
        public string HistoricItemIdsToNotPrintImagesAsString { get; set; }

        /// <summary>
        /// Kommagetrennte IDs der Beteiligten, deren Termine durchgestrichen gedruckt werden.
        /// </summary>
        [MaxLength]
        public string HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString { get; set; }
        #endregion

        #region calculated properties
        [NotMapped]
        public HashSet<int> HistoricItemIdsNotToBePrinted
        {
            // Each read parses the string again and returns a new set, so adding to the returned
            // set changes nothing. To persist a change, assign the set back. For example,
            // "3,7,x,7" reads as {3,7}.
            get { return ParseIdList(HistoricItemIdsToNotBePrintedAsString); }
            // Writing null stores null, and writing an empty set stores an empty string. Both read
            // back as an empty set through ParseIdList.
            set { HistoricItemIdsToNotBePrintedAsString = value == null ? null : string.Join(",", value); }
        }

        [NotMapped]
        public HashSet<int> HistoricItemIdsToNotPrintImages
        {
            // This follows the same pattern: reading returns a fresh parsed copy, and only
            // assignment writes the comma-separated string back.
            get { return ParseIdList(HistoricItemIdsToNotPrintImagesAsString); }
            set { HistoricItemIdsToNotPrintImagesAsString = value == null ? null : string.Join(",", value); }
        }

        [NotMapped]
        public HashSet<int> HistoricInvolvedIdsToBeCrossedThroughDateTime
        {
            // This also follows the pattern. The _ForReport string below is separate and is not
            // updated by this setter.
            get { return ParseIdList(HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString); }
            set { HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString = value == null ? null : string.Join(",", value); }
        }

        /// <summary>
        /// Stand der durchgestrichenen Beteiligten, wie er für den Druck geladen wurde.
        /// </summary>
        [NotMapped]
        public string HistoricInvolvedIdsToBeCrossedThroughDateTimeAsString_ForReport { get; set; }

        /// <summary>
        /// Dokumente des Punkts als Momentaufnahme (die Navigation darf beim Durchlaufen verändert werden).
        /// </summary>
        [NotMapped]
        public IEnumerable<ReportItemDocument> ActualReportItemDocuments
        {
            // ToList copies the collection. Code that loops over this copy can add to or remove
            // from ReportItemDocuments without the enumeration failing because the collection was
            // modified.
            get { return ReportItemDocuments.ToList(); }
        }

        /// <summary>
        /// Kommentare der Punktkette; sie hängen immer am Wurzelpunkt.
        /// </summary>
        [NotMapped]
        public IEnumerable<CommentBase> CommentsToDisplay
        {
            get
            {
                // A non-root item returns the root's comments, but only when Root is loaded. If
                // Root is null, for example because it was not loaded, the item falls back to its
                // own ReportItemComments.
                if (!IsRoot && Root != null)
                {
                    return Root.ReportItemComments;
                }
                return ReportItemComments;
            }
        }

        /// <summary>
        /// Nur für den Druck: Version ohne Sitzungsdatum ausgeben.
        /// </summary>
        [NotMapped]
        public bool DoNotApplyDateToReportItemVersion { get; set; }

        /// <summary>
        /// <c>false</c>, wenn der Punkt nach den Druckbedingungen der Historie nicht gedruckt wird.
        /// </summary>
        [NotMapped]
        public bool PrintThisItemByHistory => !BindingDoNotPrintByHistory;

        /// <summary>
        /// Nachfolger im nächsten Protokoll, geladen über <see cref="LoadSuccessors"/>.
        /// </summary>
        [NotMapped]
        public ReportItem Successor => _successor;
        #endregion

        #region methods
        /// <summary>
        /// Lädt die Kette der Nachfolger dieses Punkts (nicht gelöschte Punkte mit PredecessorID = ReportItemID).
        /// </summary>
        /// <param name="aContext">Datenbankkontext</param>
        public void LoadSuccessors(Entities aContext)
        {
            // This query takes the first undeleted item whose PredecessorID equals this key.
            // Without an ordering, which item comes first among several matches is up to the
            // database.
            _successor = aContext.ReportItems.FirstOrDefault(ri => ri.PredecessorID == ReportItemID && ri.IsDeleted == false);
            if (_successor != null)
            {
                // The recursion walks the chain one query per link. For A→B→C, the method runs
                // four queries, and the last one returns null, which ends the walk.
                _successor.LoadSuccessors(aContext);
            }
        }

        /// <summary>
        /// Übernimmt die vererbbaren Merkmalswerte, ohne sofort zu speichern.
        /// </summary>
        /// <param name="aEnvironment">Benutzerumgebung</param>
        /// <param name="aContext">Datenbankkontext</param>
        public Tuple<int, int> InheritAttributeValues(CurrentUserEnvironment aEnvironment, Entities aContext)
        {
            // Forwards to the three-argument overload with false as the third argument.
            return InheritAttributeValues(aEnvironment, aContext, false);
        }

        /// <summary>
        /// Null or whitespace input yields an empty set. Parts that do not parse as int are
        /// skipped, and duplicates collapse into one entry.
        /// </summary>
        private static HashSet<int> ParseIdList(string aIdList)
        {
            HashSet<int> lResult = new HashSet<int>();
            if (!string.IsNullOrWhiteSpace(aIdList))
            {
                foreach (string lPart in aIdList.Split(','))
                {
                    int lId;
                    // With default number styles, int.TryParse accepts surrounding whitespace, so
                    // " 3, 7" yields {3,7}. Empty parts such as those in "3,,7" fail to parse and
                    // are dropped.
                    if (int.TryParse(lPart, out lId))
                    {
                        lResult.Add(lId);
                    }
                }
            }
            // The method always returns a new set and never null, so the NotMapped getters can be
            // enumerated without a null check.
            return lResult;
        }
        #endregion
    }
}
