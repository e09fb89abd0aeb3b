/*
 * Maps a meeting report that belongs to a report collection and sits in a chain linked by
 * PredecessorID and RootID. CreateSuccessorTransaction wraps CreateSuccessor, which picks the
 * collection's last report without a successor and builds and saves the next report from its
 * follow-up meeting data; successor report items are then created and the transaction committed.
 * GetMacroEntities or the ID-based overload load project, collection, predecessor and agenda,
 * which CreateDocumentNumberMacroList turns into placeholder/value pairs for
 * DocumentNumberInPlainText. Other members give lazily created collections, display strings
 * formatted through SettingForPrint, an RTF follow-up meeting table and attribute inheritance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Gartetix.GartetixX.Log;
using System.Data.Entity;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Tools;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace Gartetix.GartetixX.Data
{

    /// <summary>
    /// Entity Framework entity for the Reports table. Its navigation collections are created on
    /// first read, so a fresh instance can be filled before it is saved. IUsableByPropertyGrid is
    /// met by the three ...ForPropertyGrid members near the end of the class.
    /// </summary>
    public class Report : ModelBase, IUsableByPropertyGrid
    {
        /// <summary>
        /// Not mapped and not loaded by Entity Framework; it stays null until LoadSuccessors fills
        /// it, and Successor exposes it read-only.
        /// </summary>
        private Report _successor;

        /// <summary>
        /// Backing fields for the navigation collections. Each getter creates an empty set on first
        /// access, so callers can Add to a new report's collections without a null check unless a
        /// setter has assigned null.
        /// </summary>
        private ICollection<Report> _followUpReports;
        private ICollection<ParticipantMailingItem> _participantMailingItems;
        private ICollection<ReportTextBlock> _reportTextBlocks;
        private ICollection<FinalizedReport> _finalizedReports;
        private ICollection<Agenda> _agendas;
        private ICollection<ReportItem> _reportItems;
        private ICollection<DocumentTag> _documentTags;
        
        /// <summary>
        /// Unlike the other backing collections, the getter for this one creates a List rather than
        /// a HashSet.
        /// </summary>
        private ICollection<ReportAttributeValue> _reportAttributeValues;
        private ICollection<EmailDiagnostic> _emailDiagnostics;


        /// <summary>
        /// Database-generated identity: it stays 0 on a new instance until SaveChanges runs, which
        /// is why CreateSuccessor saves the report before anything else needs its ID.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ReportID { get; set; }

        // for working together with a model in a controller which implements IWithId
        [NotMapped]
        [JsonProperty(PropertyName = "ReportId")]
        public override int ID => ReportID;

        /// <summary>
        /// Indexed nvarchar code, zero-padded to the collection's NumberOfDigitsForReportCode when
        /// CreateSuccessor generates it, e.g. "001". Because codes in one chain share a width,
        /// ordering by this string in CreateSuccessor puts them in numeric order.
        /// </summary>
        [Index]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string ReportCode { get; set; }

        /// <summary>
        /// Index based on creation or manual ordering.
        /// The report with index 0 is the original report.
        /// </summary>
        [Index]
        public int Sequence { get; set; }


        /// <summary>
        /// Copied unchanged into each successor and substituted for the
        /// &lt;&lt;ReportAuthorSign&gt;&gt; placeholder.
        /// </summary>
        [Index]
        [Column(TypeName = "nvarchar")]
        public string AuthorSign { get; set; }

        /// <summary>
        /// DefaultValue is component-model metadata and does not initialize the property; a new
        /// instance is false only because bool defaults to false.
        /// </summary>
        [DefaultValue(false)]
        public bool ExportedReadOnly { get; set; }

        /// <summary>
        /// Serialized to JSON. CreateSuccessor fills it from the predecessor's FollowUpMeetingDate,
        /// from the current time, or leaves it null, depending on the source report and the
        /// collection setting.
        /// </summary>
        [JsonProperty]
        public DateTime? MeetingDate { get; set; }

        // from
        public DateTime? MeetingDateTimeFrom { get; set; }

        // until
        public DateTime? MeetingDateTimeTill { get; set; }

        // moderator
        public int? MeetingLeaderID { get; set; }
        /// <summary>
        /// Navigation for MeetingLeaderID; substituted for the &lt;&lt;ReportMeetingLeader&gt;&gt;
        /// and &lt;&lt;ReportMeetingLeaderFull&gt;&gt; placeholders when it is loaded.
        /// </summary>
        [ForeignKey("MeetingLeaderID")]
        public EmployeeProjectData MeetingLeader { get; set; }

        // author
        public int? AuthorID { get; set; }
        [ForeignKey("AuthorID")]
        public EmployeeProjectData Author { get; set; }

        // Whether the report is finalized or not
        public bool IsFinalized { get; set; }

        // whether the report is the root of the report history or not
        public bool IsRoot { get; set; }

        // reference to the root report
        public int? RootID { get; set; }

        /// <summary>
        /// For a root report RootID is null and IsRoot is true. CreateSuccessor points every later
        /// report at the chain's first report, so all members of a chain share one RootID.
        /// </summary>
        [ForeignKey("RootID")]
        public Report Root { get; set; }

        // reference to the predecessor report
        public int? PredecessorID { get; set; }

        /// <summary>
        /// Navigation to the report this one was created from; CreateSuccessor sets PredecessorID
        /// to the source report's ID.
        /// </summary>
        [ForeignKey("PredecessorID")]
        public Report Predecessor { get; set; }

        /// <summary>
        /// Walks the chain backwards with one query per step and assigns each Predecessor on the
        /// way, so after the call the full chain is reachable through Predecessor; the recursion
        /// depth equals the number of ancestors.
        /// </summary>
        public void LoadAllPredecessors(Entities aContext)
        {
            if (PredecessorID != null)
            {
                // A plain query without Include, so the loaded predecessors carry only their
                // scalar columns and whatever the context already tracks.
                Predecessor = aContext.Reports.FirstOrDefault(ri => ri.ReportID == PredecessorID);
                Predecessor.LoadAllPredecessors(aContext);
            }
        }

        /// <summary>
        /// Loads the chain forwards into the unmapped successor field. A null count loads to the
        /// end of the chain; count 2 loads this report's successor, recurses with 1 to load the
        /// next, then recurses with 0 and stops. Because null minus one stays null, the unlimited
        /// case keeps recursing until no successor is found.
        /// </summary>
        public void LoadSuccessors(Entities context, int? count = null)
        {
            if (count != null && count <= 0)
            {
                return;
            }

            // Only a report that is not deleted and names this report as predecessor counts; if
            // several match, FirstOrDefault takes one of them. Attribute values with their
            // attributes and options are eager-loaded with it.
            _successor = context.Reports.Include("ReportAttributeValues.Attribute.AttributeOptions").FirstOrDefault(ri => ri.PredecessorID == ReportID && ri.IsDeleted == false);
            if (_successor != null)
            {
                _successor.LoadSuccessors(context, count - 1);
            }
        }

        /// <summary>
        /// This method will create a new report, copying all relevant report items and refering to the report item copy as the successor report item.
        /// </summary>
        /// <param name="aEnvironment"></param>
        /// <param name="aReportCollectionID"></param>
        /// <param name="aContext"></param>
        /// <param name="aNewReport"></param>
        /// <returns></returns>
        public static bool CreateSuccessorTransaction(CurrentUserEnvironment aEnvironment, int aReportCollectionID, Entities aContext, out Report aNewReport)
        {
           

            // Returns false on any failure after logging it. A true result with a null aNewReport
            // is possible: CreateSuccessor reports success without building anything for a
            // one-time collection that already has reports, so callers must check aNewReport.
            bool lSuccess = false;
            aNewReport = null;

            // The transaction covers the SaveChanges calls inside CreateSuccessor and the item
            // creation below, so a failure at any step undoes the new report, its group and any
            // successor items together.
            using (var lTransaction = aContext.Database.BeginTransaction())
            {
                try
                {
                    aEnvironment.Log(ErrorLogLevel.Debug, "Report.CreateNewReportTransaction", "Begin CreateSuccessor for CollectionID: " + aReportCollectionID, null);


                    // The collection is looked up here to read ProtocolType and to fail early with
                    // a clear message when the ID is unknown.
                    var lReportCollection = aContext.ReportCollections.FirstOrDefault(s => s.ReportCollectionID == aReportCollectionID);
                    if (lReportCollection != null)
                    {
                        Report lSourceReport;
                        // CreateSuccessor has already saved the new report, so aNewReport.ReportID
                        // is a real identity value that the item successors below can reference.
                        lSuccess = CreateSuccessor(aEnvironment, aReportCollectionID, aContext, out aNewReport, out lSourceReport);

                        if (lSuccess)
                        {
                            // A null source means the new report starts a new chain, so there are
                            // no items to carry over and no deferred-item handling.
                            if (lSourceReport != null)
                            {
                                // Each item of the source report gets a successor item in the new
                                // report; the first failure throws, which rolls back everything
                                // done so far.
                                foreach (var lSourceReportItem in lSourceReport.ReportItems)
                                {
                                    ReportItem lNewReportItem;
                                    Status_ReportItemLoading lStatus;
                                    lSuccess = ReportItem.CreateSuccessor(aEnvironment, lSourceReportItem.ReportItemID, aNewReport.ReportID, aContext, true, out lNewReportItem, out lStatus, lReportCollection.ProtocolType);
                                    if (!lSuccess)
                                    {
                                        throw new Exception("Creating successor failed.");
                                    }
                                }


                                // Only process protocol meetings run the deferred/resubmission
                                // step; it receives the open transaction so its work is committed
                                // or rolled back with the rest.
                                if (lReportCollection.ProtocolType == ProtocolType.ProcessProtocolMeeting)
                                {
                                    List<ReportItem> lRootItems;
                                    Status_ReportItemSaving lStatus;
                                    lSuccess = XControllerSave.HandleDeferredAndResubmissionReportItems(aEnvironment, aNewReport.ReportID, aContext, out lRootItems, out lStatus, null,
                                        lTransaction);
                                }

                                // lSuccess holds the result of the deferred step when it ran,
                                // otherwise the last item result, which is already known to be
                                // true at this point.
                                if (!lSuccess)
                                {
                                    throw new Exception("Handling deffered and resubmission report items.");
                                }
                            }
                        }
                        else
                        {
                            throw new Exception("Create new report failed.");
                        }
                    }
                    else
                    {
                        throw new Exception(string.Format("ReportCollection with ID: {0} not found ", aReportCollectionID));
                    }

                    // Commit happens only after every step above succeeded.
                    aContext.CommitAndDispose(lTransaction);
                }
                catch (Exception lCriticalException)
                {
                    // Rollback is attempted only while the transaction still has its underlying
                    // connection; the exception is not rethrown, so the caller sees only the false
                    // return and the critical log entry.
                    if (lTransaction != null && lTransaction.UnderlyingTransaction != null &&
                        lTransaction.UnderlyingTransaction.Connection != null)
                    {
                        lTransaction.Rollback();
                        lTransaction.Dispose();
                    }
                    aEnvironment.Log(ErrorLogLevel.Critical, "Report.CreateNewReportTransaction", "Critical error while adding new report.", lCriticalException);
                    lSuccess = false;
                }

                return lSuccess;
            }
        }

        /// <summary>
        /// Finds the source report, builds a new Report from it, saves it and adds an
        /// all-participants group. Returns false if the source lookup fails or the block that adds
        /// text blocks and participants throws; exceptions from code-length widening or attribute
        /// inheritance propagate to the caller. It returns true without creating anything for a
        /// one-time collection that already has reports.
        /// </summary>
        public static bool CreateSuccessor(CurrentUserEnvironment aEnvironment, int aReportCollectionId, Entities aContext, out Report aNewReport, out Report lSourceReport)
        {

            lSourceReport = null;
            ReportCollection lReportCollection = null;
            Report lNewReport = null;
            aNewReport = null;
            List<ParticipantMailingItem> lAddedParticipantMailingItems = new List<ParticipantMailingItem>();

            // Despite its name, true means a new report is built; it becomes false only for a
            // OneTimeReport collection that already holds reports.
            bool lDoNotCreateNewReport = true;
            try
            {

                aEnvironment.Log(ErrorLogLevel.Debug, "Report.CreateNewReport", "Begin CreateSuccessor for CollectionID: " + aReportCollectionId, null);

                // The setting is loaded eagerly because the code-length rules and the date
                // defaults below read it.
                lReportCollection = aContext.ReportCollections
                    .Include(rc => rc.ReportCollectionSetting)
                    .FirstOrDefault(rc => rc.ReportCollectionID == aReportCollectionId);

                // The default text blocks and their templates are loaded into the tracked
                // collection; later lookups of the same collection in this context resolve to this
                // tracked entity, so GetDefaultReportTextBlocks works from these loaded blocks.
                aContext.Entry(lReportCollection).Collection(rc => rc.DefaultReportCollectionTextBlocks).Load();
                foreach (var lRct in lReportCollection.DefaultReportCollectionTextBlocks)
                {
                    aContext.Entry(lRct).Reference(drctb => drctb.TextBlockTemplate).Load();
                }

                if (lReportCollection != null)
                {
                    // Ordered by ReportCode so the loop below ends on the highest code; with
                    // equal-width zero-padded codes such as "009" and "010" the string order
                    // matches the numeric order.
                    ICollection<Report> lReportsOfCollection =
                        aContext.Reports
                        .Include(r => r.ReportCollection)
                        .Include(r => r.ReportCollection.Folder)
                        .Where(r => r.ReportCollectionID == aReportCollectionId).OrderBy(r => r.ReportCode).ToList();

                    if (lReportsOfCollection.Any())
                    {
                        // One-time collections get no successor once a report exists; every other
                        // protocol type continues the chain.
                        if (lReportCollection.ProtocolType != ProtocolType.OneTimeReport)
                        {
                            // Each report that has no live successor overwrites lSourceReport, so
                            // the last such report in code order wins. Example: codes 001, 002,
                            // 003 where 001 points to 002 and 002 to 003; only 003 has no
                            // successor and becomes the source. If every report has a successor,
                            // the source stays null and a new root is created.
                            foreach (var lReport in lReportsOfCollection)
                            {
                                // This query runs once per report in the collection, so the cost
                                // grows with the collection size.
                                if (aContext.Reports.Include("ReportAttributeValues.Attribute.AttributeOptions").FirstOrDefault(
                                    ri => ri.PredecessorID == lReport.ReportID && ri.IsDeleted == false) == null)
                                {
                                    lSourceReport = lReport;
                                    // Items and participant entries are loaded only for the chosen
                                    // source, since only these are copied into the new report.
                                    aContext.Entry(lSourceReport).Collection(s => s.ReportItems).Load();
                                    aContext.Entry(lSourceReport).Collection(s => s.ParticipantMailingItems).Load();
                                }
                            }
                        }
                        else
                        {
                            // The one-time case with existing reports skips creation entirely and
                            // leaves both out parameters null.
                            lDoNotCreateNewReport = false;
                        }
                    }
                    else
                    {
                        lSourceReport = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failure here happens before any entity is added, so nothing needs to be undone.
                aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.CreateNewReport", "Error while finding the last report.", ex);
                return false;
            }

            if (lDoNotCreateNewReport)
            {
                // Audit fields are stamped with the current user and local time.
                lNewReport = new Report();
                lNewReport.LastModifiedDate = DateTime.Now;
                lNewReport.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                lNewReport.CreationDate = DateTime.Now;
                lNewReport.CreatedByID = aEnvironment.CurrentUser.UserID;
                lNewReport.ReportCreationDate = DateTime.Now;

                lNewReport.ReportCollectionID = aReportCollectionId;

                if (lSourceReport != null)
                {
                    lNewReport.InviteTextFontSize = lSourceReport.InviteTextFontSize;

                    // A source that is itself a root makes the source the new root; otherwise the
                    // source's root is inherited. Example: source 12 with RootID null gives RootID
                    // 12; source 15 with RootID 12 also gives 12.
                    lNewReport.RootID = lSourceReport.RootID.HasValue ? lSourceReport.RootID : lSourceReport.ReportID;
                    lNewReport.PredecessorID = lSourceReport.ReportID;
                    lNewReport.MeetingLeaderID = lSourceReport.MeetingLeaderID;
                    lNewReport.AuthorID = lSourceReport.AuthorID;
                    lNewReport.AuthorSign = lSourceReport.AuthorSign;
                    lNewReport.CompanyID = lSourceReport.CompanyID;
                    lNewReport.FollowUpMeetingCompanyID = lSourceReport.FollowUpMeetingCompanyID;
                    lNewReport.MeetingPlace = lSourceReport.MeetingPlace;
                    lNewReport.FollowUpMeetingMeetingPlace = lSourceReport.FollowUpMeetingMeetingPlace;
                }
                else
                {
                    // With no source the report starts a new chain: font size 10, no root or
                    // predecessor, no people or companies, and empty meeting places.
                    lNewReport.InviteTextFontSize = 10f;

                    lNewReport.RootID = null;
                    lNewReport.PredecessorID = null;
                    lNewReport.MeetingLeaderID = null;
                    lNewReport.AuthorID = null;
                    lNewReport.AuthorSign = null;
                    lNewReport.CompanyID = null;
                    lNewReport.FollowUpMeetingCompanyID = null;
                    lNewReport.MeetingPlace = string.Empty;
                    lNewReport.FollowUpMeetingMeetingPlace = string.Empty;
                }
                // Every new report starts as a technical draft with no business status, whatever
                // status the source had.
                lNewReport.ReportTechnicalStatus = ReportTechnicalStatus.Draft;
                lNewReport.ReportStatusID = null;
                lNewReport.ReportStatusModel = null;
                // Derived from RootID, so IsRoot is true exactly for the no-source case above.
                lNewReport.IsRoot = lNewReport.RootID == null;

                // Code selection: the source's planned follow-up code is used when it is greater
                // than the source's own code; otherwise the source code is incremented. Example:
                // source "004" with follow-up "006" gives "006"; follow-up "003" compares lower
                // than "004", so the incremented source code is used instead.
                if (lSourceReport != null && !string.IsNullOrWhiteSpace(lSourceReport.FollowUpMeetingReportCode) &&
                    !string.IsNullOrWhiteSpace(lSourceReport.ReportCode))
                {
                    lNewReport.ReportCode = lSourceReport.FollowUpMeetingReportCode;
                    if (lNewReport.ReportCode.CompareTo(lSourceReport.ReportCode) <= 0)
                    {
                        lNewReport.ReportCode =
                            StringTools.IncreaseNumericStringByOne(lSourceReport.ReportCode);
                    }
                }
                else if (lSourceReport == null || string.IsNullOrWhiteSpace(lSourceReport.ReportCode))
                {
                    // A new chain starts at "1" left-padded to the configured width, e.g. width 3
                    // gives "001".
                    lNewReport.ReportCode = "1".PadLeft(lReportCollection.ReportCollectionSetting.NumberOfDigitsForReportCode, '0');
                }
                else
                {
                    lNewReport.ReportCode =
                        StringTools.IncreaseNumericStringByOne(lSourceReport.ReportCode);
                }

                // The next code is pre-planned now, so the next successor can take it from
                // FollowUpMeetingReportCode.
                lNewReport.FollowUpMeetingReportCode = StringTools.IncreaseNumericStringByOne(lNewReport.ReportCode);

                // A code that outgrew the configured width widens the whole chain. This runs
                // outside the try blocks, so its exception reaches CreateSuccessorTransaction,
                // which rolls back and returns false.
                if (lNewReport.ReportCode.Length > lReportCollection.ReportCollectionSetting.NumberOfDigitsForReportCode)
                {

                    // Codes longer than four characters abort the creation.
                    if (lNewReport.ReportCode.Length > 4)
                    {
                        throw new Exception("ReportCodeLength is at max. 3 digits");
                    }

                    // Only chains with a root are widened: the setting grows by one digit, and the
                    // root and every report sharing its RootID that are shorter are re-padded.
                    // Example: width 3 and new code "1000" give width 4, and "099" becomes "99"
                    // and then "0099". The tracked changes are written by the SaveChanges below.
                    if (lNewReport.RootID != null)
                    {
                        lReportCollection.ReportCollectionSetting.NumberOfDigitsForReportCode += 1;
                        foreach (Report localReport in aContext.Reports.Where(s => s.ReportID == lNewReport.RootID.Value || s.RootID == lNewReport.RootID.Value).ToList())
                        {
                            if (localReport.ReportCode.Length < lReportCollection.ReportCollectionSetting.NumberOfDigitsForReportCode)
                            {
                                var localized = localReport.ReportCode.TrimStart('0');
                                localReport.ReportCode = localized.PadLeft(lReportCollection.ReportCollectionSetting.NumberOfDigitsForReportCode, '0');
                            }
                        }
                    }
                }

                // An agenda of this collection that belongs to the chain's root report is moved to
                // the new report by reassigning its navigation; the change is saved together with
                // the report.
                if (aContext.Agendas.Any(s => s.ReportCollectionID == aReportCollectionId && s.ReportID == lNewReport.RootID))
                {
                    var agenda =
                        aContext.Agendas.FirstOrDefault(s => s.ReportCollectionID == aReportCollectionId && s.ReportID == lNewReport.RootID);
                    if (agenda != null)
                    {
                        agenda.Report = lNewReport;
                    }
                }

                // The subject comes from the subject planned for the follow-up meeting, otherwise
                // it is empty rather than null.
                if (lSourceReport != null && !string.IsNullOrWhiteSpace(lSourceReport.FollowUpMeetingReportSubject))
                {
                    lNewReport.ReportSubject = lSourceReport.FollowUpMeetingReportSubject;
                }
                else
                {
                    lNewReport.ReportSubject = string.Empty;
                }

                // The planned follow-up date becomes this meeting's date, and the next follow-up
                // is proposed one week later: a follow-up set for a Monday yields a meeting that
                // Monday and a next follow-up the Monday after.
                if (lSourceReport != null && lSourceReport.FollowUpMeetingDate != null)
                {
                    lNewReport.MeetingDate = lSourceReport.FollowUpMeetingDate;
                    lNewReport.FollowUpMeetingDate = lNewReport.MeetingDate.Value.AddDays(7);
                }
                else
                {
                    // Without a planned date, the collection setting decides between today (with
                    // next week as follow-up) and leaving both dates empty.
                    if (lReportCollection.ReportCollectionSetting.DefaultReportDateTime ==
                        ReportDateTimeOption.SetReportDateToExportDate)
                    {
                        lNewReport.MeetingDate = DateTime.Now;
                        lNewReport.FollowUpMeetingDate = lNewReport.MeetingDate.Value.AddDays(7);
                    }
                    else
                    {
                        lNewReport.MeetingDate = null;
                        lNewReport.FollowUpMeetingDate = null;
                    }
                }

                // The start time joins the calendar day of the planned follow-up date, or today's
                // date if none is planned, with the time of day from FollowUpMeetingDateHourFrom.
                // Example: a planned day with hour-from 09:30 gives MeetingDateTimeFrom at 09:30
                // that day and a next follow-up start at 09:30 seven days later.
                if (lSourceReport != null && lSourceReport.FollowUpMeetingDateHourFrom != null)
                {
                    DateTime lDateToUse = DateTime.Now;
                    if (lSourceReport.FollowUpMeetingDate != null)
                    {
                        lDateToUse = lSourceReport.FollowUpMeetingDate.Value;
                    }

                    lNewReport.MeetingDateTimeFrom = new DateTime(lDateToUse.Year, lDateToUse.Month, lDateToUse.Day,
                        lSourceReport.FollowUpMeetingDateHourFrom.Value.Hour,
                        lSourceReport.FollowUpMeetingDateHourFrom.Value.Minute,
                        lSourceReport.FollowUpMeetingDateHourFrom.Value.Second);
                    lNewReport.FollowUpMeetingDateHourFrom = lNewReport.MeetingDateTimeFrom.Value.AddDays(7);
                }
                else
                {
                    lNewReport.MeetingDateTimeFrom = null;
                    lNewReport.FollowUpMeetingDateHourFrom = null;
                }

                // Same combination as the start time, applied to the end time.
                if (lSourceReport != null && lSourceReport.FollowUpMeetingDateHourTill != null)
                {
                    DateTime lDateToUse = DateTime.Now;
                    if (lSourceReport.FollowUpMeetingDate != null)
                    {
                        lDateToUse = lSourceReport.FollowUpMeetingDate.Value;
                    }

                    lNewReport.MeetingDateTimeTill = new DateTime(lDateToUse.Year, lDateToUse.Month, lDateToUse.Day,
                        lSourceReport.FollowUpMeetingDateHourTill.Value.Hour,
                        lSourceReport.FollowUpMeetingDateHourTill.Value.Minute,
                        lSourceReport.FollowUpMeetingDateHourTill.Value.Second);
                    lNewReport.FollowUpMeetingDateHourTill = lNewReport.MeetingDateTimeTill.Value.AddDays(7);
                }
                else
                {
                    lNewReport.MeetingDateTimeTill = null;
                    lNewReport.FollowUpMeetingDateHourTill = null;
                }
                // Runs after the copied fields are set because it overwrites DocumentNumber,
                // FollowUpMeetingAsTextBlock and FollowUpMeetingPrintPositionOrHide with the
                // collection defaults.
                lNewReport.FillReportWithDefaultsFromCollection(aContext);
                // Adds inherited attribute values to the context without saving; they are written
                // by the SaveChanges after the report is added. PredecessorID must already be set
                // here, since predecessor inheritance reads it. Exceptions thrown here are not
                // caught by CreateSuccessor.
                lNewReport.InheritAttributeValues(aEnvironment, aContext, false, null);

                // Failures inside this block are logged, the copied participant entries are
                // removed and false is returned before the report is added to the context.
                try
                {
                    List<ReportTextBlock> lDefaultReportTextBlocks = null;
                    // Template copies are requested only when the collection defines default text
                    // blocks.
                    if (lReportCollection.DefaultReportCollectionTextBlocks != null &&
                        lReportCollection.DefaultReportCollectionTextBlocks.Any())
                    {
                        lDefaultReportTextBlocks = lNewReport.GetDefaultReportTextBlocks(aContext, aEnvironment);
                    }

                        if (lDefaultReportTextBlocks != null && lDefaultReportTextBlocks.Any())
                    {
                        // When the source printed its follow-up meeting as a text block, the new
                        // report keeps that choice only if one of the default blocks uses a
                        // NextMeeting template; otherwise the collection default set earlier
                        // stays.
                        if (lSourceReport != null && lSourceReport.FollowUpMeetingAsTextBlock)
                        {
                            if (lDefaultReportTextBlocks.FirstOrDefault(x =>
                            x.TextBlockTemplate != null &&
                            x.TextBlockTemplate.TextBlockTemplateType == TextBlockTemplateType.NextMeeting) != null)
                            {
                                lNewReport.FollowUpMeetingAsTextBlock = true;
                            }
                            else
                            {
                                lNewReport.FollowUpMeetingAsTextBlock = false;
                            }
                        }

                        // The copies are attached through the navigation collection, so they are
                        // inserted together with the report.
                        foreach (ReportTextBlock lReportTextBlock in lDefaultReportTextBlocks)
                        {
                           lNewReport.ReportTextBlocks.Add(lReportTextBlock);
                        }
                    }

                    if (lSourceReport != null)
                    {
                        // Only participants marked as default carry over, keeping their order
                        // number, person and mail flag; attendance is reset because it belongs to
                        // the new meeting.
                        foreach (ParticipantMailingItem lParticipantMailingItem in lSourceReport.ParticipantMailingItems.Where(x => x.IsDefault))
                        {
                            ParticipantMailingItem lNewParticipantMailingItem = new ParticipantMailingItem();
                            lNewParticipantMailingItem.CreationDate = DateTime.Now;
                            lNewParticipantMailingItem.CreatedByID = aEnvironment.CurrentUser.UserID;
                            lNewParticipantMailingItem.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                            lNewParticipantMailingItem.SortingNumber = lParticipantMailingItem.SortingNumber;
                            lNewParticipantMailingItem.EmployeeProjectDataID = lParticipantMailingItem.EmployeeProjectDataID;
                            lNewParticipantMailingItem.Excused = false;
                            lNewParticipantMailingItem.IsDefault = lParticipantMailingItem.IsDefault;
                            lNewParticipantMailingItem.Present = false;
                            lNewParticipantMailingItem.ReceivesMail = lParticipantMailingItem.ReceivesMail;

                            lNewReport.ParticipantMailingItems.Add(lNewParticipantMailingItem);
                            // Tracked separately so the failure path below can remove exactly
                            // these entries.
                            lAddedParticipantMailingItems.Add(lNewParticipantMailingItem);
                        }

                       
                            // A source item without ItemStatusID aborts the creation: every such
                            // item is logged by code and short text, and the exception sends
                            // control to the catch below, which returns false.
                            if (lSourceReport.ReportItems.Any(s => s.ItemStatusID == null))
                            {
                                List<string> lReportItemsNotInitializedProperly = new List<string>();
                                foreach (var lReportItem in lSourceReport.ReportItems.Where(s => s.ItemStatusID == null))
                                {
                                    lReportItemsNotInitializedProperly.Add(string.Format(" Code: {0} - Short: {1} ", lReportItem.ReportAndReportItemCode, lReportItem.ReportItemShort));
                                }

                                aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.CreateNewReport",
                                    string.Format("ReportItems without Status present:{0}", string.Join("|", lReportItemsNotInitializedProperly)));

                                throw new Exception("Corrupted ReportItems found, can't create Report properly.");
                }
                    }
                }

                catch (Exception ex)
                {
                    aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.CreateNewReport", "Error while adding new report.", ex);
                    foreach (var lParticipantMailingItem in lAddedParticipantMailingItems)
                    {
                        aContext.ParticipantMailingItems.Remove(lParticipantMailingItem);
                    }
                    return false;
                }
                // The report is added and saved first so its identity ReportID exists for the
                // group below and for the successor items created by the caller.
                aContext.Reports.Add(lNewReport);
                aContext.SaveChanges();
                // Each new report gets one group flagged IsAllParticipants; the short and long
                // names are stored as fixed strings.
                var group = new EmployeeProjectDataGroup
                {
                    GroupShortName = "DefaultGroupAllParticipantsGroupShort",
                    GroupLongName = "DefaultGroupAllParticipantsGroupLong",
                    IsAllParticipants = true,
                    CreationDate = DateTime.Now,
                    LastModifiedDate = DateTime.Now,
                    CreatedByID = aEnvironment.CurrentUser.UserID,
                    LastModifiedByID =
                        aEnvironment.CurrentUser.UserID,
                    ReportID = lNewReport.ReportID
                };
                aContext.EmployeeProjectDataGroups.Add(group);
                // The query returns the tracked instance, which the caller then uses for the
                // report ID.
                aNewReport = aContext.Reports.FirstOrDefault(nr => nr.ReportID == lNewReport.ReportID);
                aContext.SaveChanges();

            }

            return true;
        }

        /// <summary>
        /// Null until LoadSuccessors has run; not persisted.
        /// </summary>
        [NotMapped]
        public Report Successor => _successor;

        /// <summary>
        ///The succeeding reports which where made from this one.
        ///Not to be confused with Successor.
        /// </summary>
        [InverseProperty("Root")]
        public virtual ICollection<Report> FollowUpReports
        {
            // Because the inverse is Root, this holds every report whose RootID points here, i.e.
            // the whole chain after a root, not just the direct successor.
            get => _followUpReports ?? (_followUpReports = new HashSet<Report>());
            set => _followUpReports = value;
        }

        /// <summary>
        /// Participant mailing entries; CreateSuccessor copies only the default ones into a
        /// successor.
        /// </summary>
        [InverseProperty("Report")]
        public virtual ICollection<ParticipantMailingItem> ParticipantMailingItems
        {
            get => _participantMailingItems ?? (_participantMailingItems = new HashSet<ParticipantMailingItem>());
            set => _participantMailingItems = value;
        }

        [InverseProperty("Report")]
        public virtual ICollection<ReportTextBlock> ReportTextBlocks
        {
            get => _reportTextBlocks ?? (_reportTextBlocks = new HashSet<ReportTextBlock>());
            set => _reportTextBlocks = value;
        }

        [InverseProperty("Report")]
        public virtual ICollection<FinalizedReport> FinalizedReports
        {
            get => _finalizedReports ?? (_finalizedReports = new HashSet<FinalizedReport>());
            set => _finalizedReports = value;
        }

        //When the report was created.
        //For printing..
        public DateTime? ReportCreationDate { get; set; }

        public DateTime? PrintDate { get; set; }

       
       
        // the next meeting ID (will only exist in final minutes)
        [Column(TypeName = "nvarchar")]
        public string FollowUpMeetingReportCode { get; set; }

        /// <summary>
        /// Planned date of the next meeting; CreateSuccessor moves it into the successor's
        /// MeetingDate and proposes a date seven days later for the one after.
        /// </summary>
        public DateTime? FollowUpMeetingDate { get; set; }
        /// <summary>
        /// Only the time of day is used when the successor's start time is built; the date part
        /// comes from FollowUpMeetingDate.
        /// </summary>
        public DateTime? FollowUpMeetingDateHourFrom { get; set; }

        public DateTime? FollowUpMeetingDateHourTill { get; set; }

        /// <summary>
        /// The DefaultValue attribute only describes the default; CreateSuccessor sets the value
        /// from the collection's DefaultFollowUpMeetingPrintPosition.
        /// </summary>
        [DefaultValue(FollowUpMeetingPrintPositionOrHide.DontPrint)]
        public FollowUpMeetingPrintPositionOrHide FollowUpMeetingPrintPositionOrHide { get; set; }

        /// <summary>
        /// The IT... IDs each pair with a navigation and a date field below; this class only maps
        /// them.
        /// </summary>
        public int? ITAuthorID { get; set; }

        [ForeignKey("ITAuthorID")]
        public EmployeeProjectData ITAuthor { get; set; }

        public int? ITReleasedByID { get; set; }

        [ForeignKey("ITReleasedByID")]
        public EmployeeProjectData ITReleasedBy { get; set; }

        public int? ITSentByID { get; set; }

        [ForeignKey("ITSentByID")]
        public EmployeeProjectData ITSentBy { get; set; }

        public DateTime? ITAuthorCreationDate { get; set; }
        public DateTime? ITReleasedByCreationDate { get; set; }
        public DateTime? ITSentByCreationDate { get; set; }

        // list of ChapterIDs, which shall not be printed
        public String ChaptersIdsToNotBePrintedAsString { get; set; }

        /// <summary>
        /// Returns a new set on each read, so adding to the returned set changes nothing; the
        /// modified set must be assigned back. Entries that do not parse as integers are skipped
        /// and duplicates collapse. Example: "3, 7,x,7" gives {3, 7}, since int.TryParse accepts
        /// surrounding whitespace.
        /// </summary>
        [NotMapped]
        public HashSet<int> ChaptersIdsNotToBePrinted
        {
            get
            {
                List<int> lChaptersIdsNotToBePrinted = new List<int>();

                if (!string.IsNullOrWhiteSpace(ChaptersIdsToNotBePrintedAsString))
                {
                    List<string> lChapterIds = ChaptersIdsToNotBePrintedAsString.Split(',').ToList();

                    foreach (var lStringChapterId in lChapterIds)
                    {
                        Int32 lChapterId;

                        if (int.TryParse(lStringChapterId, out lChapterId))
                        {
                            lChaptersIdsNotToBePrinted.Add(lChapterId);
                        }
                    }

                }


                return new HashSet<int>(lChaptersIdsNotToBePrinted);
            }
            // Stores the set as comma-separated text in the set's enumeration order.
            set => ChaptersIdsToNotBePrintedAsString = string.Join(",", value);
        }

        [InverseProperty("Report")]
        public virtual ICollection<Agenda> Agendas
        {
            // Same lazy creation as the other collections, written as an assignment expression.
            get => _agendas = _agendas ?? new HashSet<Agenda>();
            set => _agendas = value;
        }

        // Dokumentennummer
        [Column(TypeName = "nvarchar")]
        public string DocumentNumber { get; set; }

        // Dokumentenversion
        [Column(TypeName = "nvarchar")]
        public string DocumentVersion { get; set; }

        // Ausgangspostnummer
        [Column(TypeName = "nvarchar")]
        public string OutgoingMailCode { get; set; }

        /// <summary>
        /// Business status chosen by users, separate from ReportTechnicalStatus; CreateSuccessor
        /// clears both the ID and the navigation for a new report.
        /// </summary>
        public int? ReportStatusID { get; set; }

        [ForeignKey("ReportStatusID")]
        [JsonProperty]
        public ReportStatus ReportStatusModel { get; set; }

        /// <summary>
        /// The DefaultValue attribute says Published, but CreateSuccessor sets Draft on every
        /// report it creates.
        /// </summary>
        [DefaultValue(ReportTechnicalStatus.Published)]
        public ReportTechnicalStatus ReportTechnicalStatus { get; set; }

        public int? CompanyID { get; set; }

        [ForeignKey("CompanyID")]
        public CompanyProjectData Company { get; set; }

        public int? FollowUpMeetingCompanyID { get; set; }

        [ForeignKey("FollowUpMeetingCompanyID")]
        public CompanyProjectData FollowUpMeetingCompany { get; set; }

        [Column(TypeName = "nvarchar")]
        public string ReportSubject { get; set; }

        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string MeetingPlace { get; set; }

        [Column(TypeName = "nvarchar")]
        public string Comment { get; set; }

        [Column(TypeName = "nvarchar")]
        public string FollowUpMeetingMeetingPlace { get; set; }

        [Column(TypeName = "nvarchar")]
        public string FollowUpMeetingReportSubject { get; set; }

        [MaxLength]
        public string IndividualTextOneText { get; set; }

        [MaxLength]
        public string IndividualTextOneRTF { get; set; }

        [MaxLength]
        public string IndividualTextTwoText { get; set; }

        [MaxLength]
        public string IndividualTextTwoRTF { get; set; }

        [MaxLength]
        public string IndividualTextEndText { get; set; }

        [MaxLength]
        public string IndividualTextEndRTF { get; set; }

        [Column(TypeName = "nvarchar")]
        public string MailSubject { get; set; }

        public bool HideMailingListInPrint { get; set; }

        /// <summary>
        /// When true, the follow-up meeting is printed as a text block;
        /// CreateDefaultFollowUpMeetingTextBlock builds its RTF.
        /// </summary>
        public bool FollowUpMeetingAsTextBlock { get; set; }

        /// <summary>
        /// The ISO week is taken from MeetingDateTimeFrom, not from MeetingDate, so a report with a
        /// date but no start time returns null.
        /// </summary>
        [NotMapped]
        public int? CalenderWeek
        {
            get
            {
                if (MeetingDateTimeFrom != null)
                    return MeetingDateTimeFrom.GetIso8601WeekOfYear();

                return null;
            }
        }

        //  for working together with a model in an controller which implements IWithCode
        //  for JSON
        [JsonProperty]
        public int ReportCollectionID { get; set; }

        /// <summary>
        /// Mapped to ReportCollectionID by the Entity Framework naming convention. Many members
        /// read it and assume it is loaded.
        /// </summary>
        public ReportCollection ReportCollection { get; set; }

        // link to the task item
        public Nullable<Int32> TaskItemID { get; set; }

        [ForeignKey("TaskItemID")]
        public TaskItem TaskItem { get; set; }

        /// <summary>
        /// ReportCollection must be loaded; otherwise reading this throws a NullReferenceException.
        /// </summary>
        [NotMapped]
        public virtual ICollection<Chapter> Chapters => this.ReportCollection.Chapters;

        [InverseProperty("Report")]
        public virtual ICollection<ReportItem> ReportItems
        {
            get => _reportItems ?? (_reportItems = new HashSet<ReportItem>());
            set => _reportItems = value;
        }

        [InverseProperty("Report")]
        public virtual ICollection<DocumentTag> DocumentTags
        {
            get => _documentTags ?? (_documentTags = new HashSet<DocumentTag>());
            set => _documentTags = value;
        }

        [InverseProperty("Report")]
        public virtual ICollection<ReportAttributeValue> ReportAttributeValues
        {
            get => _reportAttributeValues ?? (_reportAttributeValues = new List<ReportAttributeValue>());
            set => _reportAttributeValues = value;
        }

        [InverseProperty("Report")]
        public virtual ICollection<EmailDiagnostic> EmailDiagnostic
        {
            get => _emailDiagnostics ?? (_emailDiagnostics = new HashSet<EmailDiagnostic>());
            set => _emailDiagnostics = value;
        }

        /// <summary>
        /// A new wrapper over ReportAttributeValues is built on each read, and ProjectID is -1 when
        /// the collection is not loaded.
        /// </summary>
        [NotMapped]
        [LocalDisplayName("ReportAttributes")]
        [LocalDescription("DescriptReportAttributes")]
        [TypeConverter(typeof(AttributeValueCollectionConverter))]
        public virtual AttributeValueCollection AttributeValuesForPropertyGrid =>
            new AttributeValueCollection(this.ReportAttributeValues,
                this.ReportID, this.ProjectID);

        [NotMapped]
        public virtual int IdForPropertyGrid => this.ReportID;

        [NotMapped]
        public virtual AttributeValueCollectionType TypeForPropertyGrid =>
            AttributeValueCollectionType.Report;



        /// <summary>
        /// Returns the bare code, which can be null for an unsaved report.
        /// </summary>
        public override string ToString()
        {
            return this.ReportCode;
        }

        

        /// <summary>
        /// Serialized as ProjectId; -1 signals that ReportCollection is not loaded rather than a
        /// real project.
        /// </summary>
        [NotMapped]
        [JsonProperty("ProjectId")]
        public int ProjectID
        {
            get
            {
                if (this.ReportCollection != null)
                {
                    return this.ReportCollection.ProjectID;
                }

                return -1;
            }
        }

        /// <summary>
        /// Example: code "005" with an empty subject and a meeting date gives "(005) " followed by
        /// the short date.
        /// </summary>
        [NotMapped]
        public string ReportCompleteName
        {
            get
            {
                return string.Format("({0}) {1}",
                    ReportCode, BindingSubjectOrDate);
            }
        }

        /// <summary>
        /// Builds the display order of top-level items (no parent). Items without a chapter come
        /// first, then chaptered items grouped by chapter in SortingNumber and ChapterShort order.
        /// Inside each group, items carried over from earlier reports (Root set) come first, sorted
        /// by their root report's code then item code, followed by items new to this report sorted
        /// by item code. A new list is computed on every read.
        /// </summary>
        [NotMapped]
        public List<ReportItem> BindingListReportItems
        {
            get
            {


                List<ReportItem> lListOfReportItems = new List<ReportItem>();
                List<ReportItem> lListOfReportItemsWithoutParents = new List<ReportItem>();

                // Nested items are left out; they are expected to be shown under their parent.
                List<ReportItem> lListOfReportItemsNotNested = this.ReportItems.Where(s => s.ParentReportItemID == null).ToList();

                List<ReportItem> lListOfReportItemsWithNullChapter = lListOfReportItemsNotNested.Where(c => c.Chapter == null).ToList();

                if (lListOfReportItemsWithNullChapter != null)
                {
                    if (lListOfReportItemsWithNullChapter.Any(s => s.Root != null))
                    {

                        // Root.Report is read null-safely here, while the chapter groups below
                        // read Root.Report.ReportCode directly, so that navigation must be loaded
                        // for carried-over chaptered items.
                        lListOfReportItemsWithoutParents.AddRange(lListOfReportItemsWithNullChapter
                            .Where(s => s.Root != null).OrderBy(s => s.Root.Report?.ReportCode).ThenBy(s => s.ReportItemCode));
                    }

                    lListOfReportItemsWithoutParents.AddRange(lListOfReportItemsWithNullChapter
                        .Where(s => s.Root == null)
                        .OrderBy(s => s.ReportItemCode));

                    // The no-chapter items are taken out of the working list so that every
                    // remaining item has a Chapter, which the sort below relies on.
                    for (int i = lListOfReportItemsWithNullChapter.Count - 1; i >= 0; i--)
                    {
                        ReportItem lReportItem = lListOfReportItemsWithNullChapter[i];
                        lListOfReportItemsNotNested.Remove(lReportItem);
                    }
                }

                if (lListOfReportItemsNotNested.Any())
                {
                    // Items of one chapter are adjacent after this sort, so a change of ChapterID
                    // marks the end of a group.
                    var lListReportItemsGroupedByChapter = lListOfReportItemsNotNested.OrderBy(s => s.Chapter.SortingNumber).ThenBy(s => s.Chapter.ChapterShort).ToList();

                    // Starts with the first item's chapter, so the first item is added through the
                    // else branch and the current group is never empty when the chapter changes.
                    int? lMyChapterID = lListReportItemsGroupedByChapter.First().ChapterID;

                    foreach (var lReportItem in lListReportItemsGroupedByChapter)
                    {
                        // On a chapter change the finished group is flushed into the result and a
                        // new group starts with the current item.
                        if (lMyChapterID != lReportItem.ChapterID)
                        {
                            if (lListOfReportItems.Any())
                            {
                                if (lListOfReportItems.Any(s => s.Root != null))
                                {
                                    lListOfReportItemsWithoutParents.AddRange(lListOfReportItems
                                        .Where(s => s.Root != null).OrderBy(s => s.Root.Report.ReportCode).ThenBy(s => s.ReportItemCode));
                                }

                                lListOfReportItemsWithoutParents.AddRange(lListOfReportItems
                                    .Where(s => s.Root == null)
                                    .OrderBy(s => s.ReportItemCode));

                                lListOfReportItems = new List<ReportItem>();
                                lMyChapterID = lReportItem.ChapterID;
                                lListOfReportItems.Add(lReportItem);
                            }
                        }
                        else
                        {
                            lListOfReportItems.Add(lReportItem);
                        }
                    }
                    // Flushes the last group, which the loop never closes itself.
                    if (lListOfReportItems.Any())
                    {
                        if (lListOfReportItems.Any(s => s.Root != null))
                        {
                            lListOfReportItemsWithoutParents.AddRange(lListOfReportItems
                                .Where(s => s.Root != null).OrderBy(s => s.Root.Report.ReportCode).ThenBy(s => s.ReportItemCode));
                        }

                        lListOfReportItemsWithoutParents.AddRange(lListOfReportItems
                            .Where(s => s.Root == null)
                            .OrderBy(s => s.ReportItemCode));
                    }
                }

                return lListOfReportItemsWithoutParents;
            }
        }

        /// <summary>
        /// The subject when it is set; otherwise the meeting date as a short date in the current
        /// culture; otherwise the empty or whitespace subject itself.
        /// </summary>
        [NotMapped]
        public string BindingSubjectOrDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.ReportSubject))
                {
                    if (MeetingDate != null)
                    {
                        return ((DateTime)MeetingDate).ToShortDateString();
                    }
                }

                return this.ReportSubject;
            }
        }

        /// <summary>
        /// Uses the print setting's formatted date pattern when one is available, otherwise the
        /// short date of the current culture; an unset date gives an empty string.
        /// </summary>
        [NotMapped]
        public string MeetingDateAsShortDateTimeString
        {
            get
            {
                if (MeetingDate != null)
                {
                    if (this.SettingForPrint != null && !string.IsNullOrWhiteSpace(this.SettingForPrint.DateFormatForColumns_Formatted))
                    {
                        return ((DateTime)MeetingDate).ToString(this.SettingForPrint.DateFormatForColumns_Formatted);
                    }
                   
                    return ((DateTime)MeetingDate).ToShortDateString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The time strings here and below use the current culture's short time pattern and ignore
        /// the print setting.
        /// </summary>
        [NotMapped]
        public string MeetingDateTimeFromAsShortTimeString
        {
            get
            {
                if (MeetingDateTimeFrom != null)
                {
                    return ((DateTime)MeetingDateTimeFrom).ToShortTimeString();
                }
                return string.Empty;
            }
        }

        [NotMapped]
        public string MeetingDateTimeTillAsShortTimeString
        {
            get
            {
                if (MeetingDateTimeTill != null)
                {
                    return ((DateTime)MeetingDateTimeTill).ToShortTimeString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Follows the same fallback as the meeting date; the follow-up date is empty while no next
        /// meeting is planned.
        /// </summary>
        [NotMapped]
        public string FollowUpMeetingDateAsShortDateTimeString
        {
            get
            {
                if (FollowUpMeetingDate != null)
                {
                    if (this.SettingForPrint != null && !string.IsNullOrWhiteSpace(this.SettingForPrint.DateFormatForColumns))
                    {
                        return ((DateTime)FollowUpMeetingDate).ToString(this.SettingForPrint.DateFormatForColumns_Formatted);
                    }

                    return ((DateTime)FollowUpMeetingDate).ToShortDateString();
                }
                return string.Empty;
            }
        }

        [NotMapped]
        public string FollowUpMeetingDateTimeFromAsShortTimeString
        {
            get
            {
                if (FollowUpMeetingDateHourFrom != null)
                {
                    return ((DateTime)FollowUpMeetingDateHourFrom).ToShortTimeString();
                }
                return string.Empty;
            }
        }

        [NotMapped]
        public string FollowUpMeetingDateTimeTillAsShortTimeString
        {
            get
            {
                if (FollowUpMeetingDateHourTill != null)
                {
                    return ((DateTime)FollowUpMeetingDateHourTill).ToShortTimeString();
                }
                return string.Empty;
            }
        }

        [NotMapped]
        public string ReportCreationDateAsShortDateTimeString
        {
            get
            {
                if (this.ReportCreationDate != null)
                {
                    if (this.SettingForPrint != null && !string.IsNullOrWhiteSpace(this.SettingForPrint.DateFormatForColumns))
                    {
                        return ((DateTime)this.ReportCreationDate).ToString(this.SettingForPrint.DateFormatForColumns_Formatted);
                        
                    }
                    return ((DateTime)this.ReportCreationDate).ToShortDateString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 10 for a new chain; successors copy the source's size.
        /// </summary>
        public float InviteTextFontSize { get; set; }

        /// <summary>
        /// Renders DocumentNumber with its macros replaced. Every alternate argument overrides the
        /// matching navigation, so a caller holding detached entities from GetMacroEntities can
        /// pass them in. Without alternates, ReportCollection with its Folder.Project must be
        /// loaded, or reading them throws.
        /// </summary>
        public string DocumentNumberInPlainText(Project aAlternateProject = null,
                                                Report aAlternatePredecessor = null,
                                                ReportCollection aAlternateCollection = null,
                                                Agenda aAlternateAgenda = null,
                                                ReportCollectionSetting aAlternateSetting = null,
                                                string aAlternateDocumentNumber = null)
        {
            Report lPredecessor = aAlternatePredecessor ?? this.Predecessor;
            ReportCollection lCollection = aAlternateCollection ?? this.ReportCollection;
            ReportCollectionSetting lSetting = aAlternateSetting ?? lCollection.ReportCollectionSetting;
            // Without an alternate, the first agenda of type Default is used, or none.
            Agenda lAgenda = aAlternateAgenda ?? (this.Agendas != null && this.Agendas.Any() ? this.Agendas.FirstOrDefault(s => s.InvitationType == AgendaType.Default) : null);
            Project lProject = aAlternateProject ?? lCollection.Folder.Project;
            // An alternate document number replaces DocumentNumber only when it is not blank.
            string lDcHelper = string.IsNullOrWhiteSpace(aAlternateDocumentNumber) ? this.DocumentNumber : aAlternateDocumentNumber;

            // The collection's print culture formats localized parts; with no setting the current
            // thread's culture is used.
            return StringTools.ExchangeMacroForText(this.CreateDocumentNumberMacroList(lProject, lPredecessor, lCollection, lSetting != null ? lSetting.CultureInfoForPrinting : Thread.CurrentThread.CurrentCulture, lAgenda), lDcHelper);
        }

        public string FileNameFromDocumentNumber(Project aAlternateProject = null,
                                                Report aAlternatePredecessor = null,
                                                ReportCollection aAlternateCollection = null,
                                                Agenda aAlternateAgenda = null,
                                                ReportCollectionSetting aAlternateSetting = null,
                                                string aAlternateDocumentNumber = null)
        {
            // Falls back to "print" when this report's own DocumentNumber is blank, even when an
            // alternate number is passed; otherwise the rendered number is made file-name safe.
            return string.IsNullOrWhiteSpace(this.DocumentNumber) ? "print" : StringTools.SanitizeFileName(this.DocumentNumberInPlainText(aAlternateProject, aAlternatePredecessor, aAlternateCollection, aAlternateAgenda, aAlternateSetting, aAlternateDocumentNumber));
        }

        /// <summary>
        /// Builds the placeholder/value pairs that StringTools.ExchangeMacroForText substitutes.
        /// Text fields come in pairs: the mixed-case name gives the value and the upper-case name
        /// ending in C gives it upper-cased. Missing values become empty strings. Any exception is
        /// logged and the pairs added up to that point are returned, so later placeholders then
        /// stay unreplaced.
        /// </summary>
        public List<Tuple<string, string>> CreateDocumentNumberMacroList(Project aProject,
                                                                         Report aPredecessor,
                                                                         ReportCollection aReportCollection,
                                                                         CultureInfo aCulture,
                                                                         Agenda aAgenda)
        {
            var lMacroList = new List<Tuple<string, string>>();

            try
            {
                // aProject and aReportCollection must not be null; dereferencing them throws,
                // which the catch turns into a partial list.
                lMacroList.Add(new Tuple<string, string>("<<ProjectShort>>", string.IsNullOrWhiteSpace(aProject.ProjectShort) ? string.Empty : aProject.ProjectShort));
                lMacroList.Add(new Tuple<string, string>("<<PROJECTSHORTC>>", string.IsNullOrWhiteSpace(aProject.ProjectShort) ? string.Empty : aProject.ProjectShort.ToUpper()));

                lMacroList.Add(new Tuple<string, string>("<<ProjectLong>>", string.IsNullOrWhiteSpace(aProject.ProjectLong) ? string.Empty : aProject.ProjectLong));
                lMacroList.Add(new Tuple<string, string>("<<PROJECTLONGC>>", string.IsNullOrWhiteSpace(aProject.ProjectLong) ? string.Empty : aProject.ProjectLong.ToUpper()));

                lMacroList.Add(new Tuple<string, string>("<<ProjectShortDesc>>", string.IsNullOrWhiteSpace(aProject.ProjectDescriptionBrief) ? string.Empty : aProject.ProjectDescriptionBrief));
                lMacroList.Add(new Tuple<string, string>("<<PROJECTSHORTDESCC>>", string.IsNullOrWhiteSpace(aProject.ProjectDescriptionBrief) ? string.Empty : aProject.ProjectDescriptionBrief.ToUpper()));

                lMacroList.Add(new Tuple<string, string>("<<ProjectAuthorCode>>", string.IsNullOrWhiteSpace(aProject.ProjectCodeOfClient) ? string.Empty : aProject.ProjectCodeOfClient));
                lMacroList.Add(new Tuple<string, string>("<<PROJECTAUTHORCODEC>>", string.IsNullOrWhiteSpace(aProject.ProjectCodeOfClient) ? string.Empty : aProject.ProjectCodeOfClient.ToUpper()));

                lMacroList.Add(new Tuple<string, string>("<<ProjectAuthor>>", aProject.ProjectAuthor == null ? string.Empty : aProject.ProjectAuthor.CompanyShort));
                lMacroList.Add(new Tuple<string, string>("<<PROJECTAUTHORC>>", aProject.ProjectAuthor == null ? string.Empty : aProject.ProjectAuthor.CompanyShort?.ToUpper()));
                lMacroList.Add(new Tuple<string, string>("<<ProjectClient>>", aProject.Client == null ? string.Empty : aProject.Client.CompanyShort));
                lMacroList.Add(new Tuple<string, string>("<<PROJECTCLIENTC>>", aProject.Client == null ? string.Empty : aProject.Client.CompanyShort.ToUpper()));

                lMacroList.Add(new Tuple<string, string>("<<CollectionLong>>", string.IsNullOrWhiteSpace(aReportCollection.CollectionLong) ? string.Empty : aReportCollection.CollectionLong));
                lMacroList.Add(new Tuple<string, string>("<<COLLECTIONLONGC>>", string.IsNullOrWhiteSpace(aReportCollection.CollectionLong) ? string.Empty : aReportCollection.CollectionLong.ToUpper()));
                lMacroList.Add(new Tuple<string, string>("<<CollectionShort>>", string.IsNullOrWhiteSpace(aReportCollection.CollectionShort) ? string.Empty : aReportCollection.CollectionShort));
                lMacroList.Add(new Tuple<string, string>("<<COLLECTIONSHORTC>>", string.IsNullOrWhiteSpace(aReportCollection.CollectionShort) ? string.Empty : aReportCollection.CollectionShort.ToUpper()));

                lMacroList.Add(new Tuple<string, string>("<<ReportCode>>", string.IsNullOrWhiteSpace(this.ReportCode) ? string.Empty : this.ReportCode));
                // Leading zeros are stripped, e.g. "007" gives "7".
                lMacroList.Add(new Tuple<string, string>("<<ReportCodeNoPadding>>", string.IsNullOrWhiteSpace(this.ReportCode) ? string.Empty : this.ReportCode.TrimStart('0')));
                lMacroList.Add(new Tuple<string, string>("<<ReportMeetingLeader>>", this.MeetingLeader == null ? string.Empty : this.MeetingLeader.EmployeeShort));
                lMacroList.Add(new Tuple<string, string>("<<ReportMeetingLeaderFull>>", this.MeetingLeader == null ? string.Empty : this.MeetingLeader.EmployeeLongName));
                lMacroList.Add(new Tuple<string, string>("<<ReportAuthor>>", this.Author == null ? string.Empty : this.Author.EmployeeShort));
                lMacroList.Add(new Tuple<string, string>("<<ReportAuthorFull>>", this.Author == null ? string.Empty : this.Author.EmployeeLongName));
                lMacroList.Add(new Tuple<string, string>("<<ReportSubject>>", string.IsNullOrWhiteSpace(this.ReportSubject) ? string.Empty : this.ReportSubject));
                lMacroList.Add(new Tuple<string, string>("<<ReportVersion>>", string.IsNullOrWhiteSpace(this.DocumentVersion) ? string.Empty : this.DocumentVersion));

                // Uses the plain resource keys rather than the _ForPrint variants.
                string lReportStatusForPrint = GetReportStatusLocalizedString(aCulture, false);

                lMacroList.Add(new Tuple<string, string>("<<ReportStatus>>", lReportStatusForPrint));
                lMacroList.Add(new Tuple<string, string>("<<REPORTSTATUSC>>", !string.IsNullOrWhiteSpace(lReportStatusForPrint) ? lReportStatusForPrint.ToUpper() : string.Empty));

                // With no predecessor both predecessor placeholders resolve to empty strings.
                string lPredReportCode = string.Empty;
                string lPredReportCodeNoPadding = string.Empty;

                if (aPredecessor != null)
                {
                    lPredReportCode = string.IsNullOrWhiteSpace(aPredecessor.ReportCode) ? string.Empty : aPredecessor.ReportCode;
                    lPredReportCodeNoPadding = string.IsNullOrWhiteSpace(aPredecessor.ReportCode) ? string.Empty : aPredecessor.ReportCode.TrimStart('0');
                }

                lMacroList.Add(new Tuple<string, string>("<<PredecessorReportCode>>", lPredReportCode));
                lMacroList.Add(new Tuple<string, string>("<<PredecessorReportCodeNoPadding>>", lPredReportCodeNoPadding));

                lMacroList.Add(new Tuple<string, string>("<<ReportAuthorSign>>", string.IsNullOrWhiteSpace(this.AuthorSign) ? string.Empty : this.AuthorSign));

                string lReportCreationDate = string.Empty;
                string lReportCreationDateLeadingZero = string.Empty;
                string lReportCreationDateYear = string.Empty;
                string lReportCreationDateMonth = string.Empty;
                string lReportCreationDateDay = string.Empty;

                // Date parts come from the creation date: the full date uses the collection
                // setting's pattern or the short date; month and day are zero-padded to two
                // digits, so month 3 gives "03".
                if (this.ReportCreationDate != null)
                {
                    if (aReportCollection.ReportCollectionSetting != null && !string.IsNullOrWhiteSpace(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted))
                    {
                        lReportCreationDate = ((DateTime)this.ReportCreationDate).ToString(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted);
                        lReportCreationDateLeadingZero = ((DateTime)this.ReportCreationDate).ToString(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted);
                    }
                    else
                    {
                        lReportCreationDate = ((DateTime)this.ReportCreationDate).ToShortDateString();
                        lReportCreationDateLeadingZero = ((DateTime)this.ReportCreationDate).ToShortDateString();
                    }

                    lReportCreationDateYear = ((DateTime)this.ReportCreationDate).Year.ToString();
                    lReportCreationDateMonth = ((DateTime)this.ReportCreationDate).Month.ToString("D2");
                    lReportCreationDateDay = ((DateTime)this.ReportCreationDate).Day.ToString("D2");
                }
                lMacroList.Add(new Tuple<string, string>("<<ReportCreationDate>>", lReportCreationDate));
                lMacroList.Add(new Tuple<string, string>("<<ReportCreationDateLeadingZero>>", lReportCreationDateLeadingZero));
                lMacroList.Add(new Tuple<string, string>("<<RCD_Year>>", lReportCreationDateYear));
                // A four-digit year keeps only its last two digits; a year of two digits or fewer
                // is kept as is, and an empty value stays empty.
                lMacroList.Add(new Tuple<string, string>("<<RCD_YearShort>>", lReportCreationDateYear.Length > 2 ? lReportCreationDateYear.Substring(2) : lReportCreationDateYear));
                lMacroList.Add(new Tuple<string, string>("<<RCD_Month>>", lReportCreationDateMonth));
                lMacroList.Add(new Tuple<string, string>("<<RCD_Day>>", lReportCreationDateDay));

                string lReportMeetingDate = string.Empty;
                string lReportMeetingDateLeadingZero = string.Empty;
                string lReportMeetingDateYear = string.Empty;
                string lReportMeetingDateMonth = string.Empty;
                string lReportMeetingDateDay = string.Empty;

                if (this.MeetingDate != null)
                {
                    if (aReportCollection.ReportCollectionSetting != null && !string.IsNullOrWhiteSpace(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted))
                    {
                        lReportMeetingDate = ((DateTime)this.MeetingDate).ToString(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted);
                        lReportMeetingDateLeadingZero = ((DateTime)this.MeetingDate).ToString(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted);
                    }
                    else
                    {
                        lReportMeetingDate = ((DateTime)this.MeetingDate).ToShortDateString();
                        lReportMeetingDateLeadingZero = ((DateTime)this.MeetingDate).ToShortDateString();
                    }

                    lReportMeetingDateYear = ((DateTime)this.MeetingDate).Year.ToString();
                    lReportMeetingDateMonth = ((DateTime)this.MeetingDate).Month.ToString("D2");
                    lReportMeetingDateDay = ((DateTime)this.MeetingDate).Day.ToString("D2");
                }

                lMacroList.Add(new Tuple<string, string>("<<ReportMeetingDate>>", lReportMeetingDate));
                lMacroList.Add(new Tuple<string, string>("<<ReportMeetingDateLeadingZero>>", lReportMeetingDateLeadingZero));
                lMacroList.Add(new Tuple<string, string>("<<RMD_Year>>", lReportMeetingDateYear));
                lMacroList.Add(new Tuple<string, string>("<<RMD_YearShort>>", lReportMeetingDateYear.Length > 2 ? lReportMeetingDateYear.Substring(2) : lReportMeetingDateYear));
                lMacroList.Add(new Tuple<string, string>("<<RMD_Month>>", lReportMeetingDateMonth));
                lMacroList.Add(new Tuple<string, string>("<<RMD_Day>>", lReportMeetingDateDay));


                lMacroList.Add(new Tuple<string, string>("<<CollectionGlobalTitle>>", string.IsNullOrWhiteSpace(aReportCollection.GlobalReportTitle) ? string.Empty : aReportCollection.GlobalReportTitle));
                lMacroList.Add(new Tuple<string, string>("<<COLLECTIONGLOBALTITLEC>>", string.IsNullOrWhiteSpace(aReportCollection.GlobalReportTitle) ? string.Empty : aReportCollection.GlobalReportTitle.ToUpper()));

                lMacroList.Add(new Tuple<string, string>("<<OutgoingMailCode>>", string.IsNullOrWhiteSpace(this.OutgoingMailCode) ? string.Empty : this.OutgoingMailCode));

                // The next-meeting date uses the same pattern fallback as the other dates.
                string lDateNextMeeting = string.Empty;
                if (this.FollowUpMeetingDate != null)
                {
                    if (aReportCollection.ReportCollectionSetting != null && !string.IsNullOrWhiteSpace(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted))
                    {
                        lDateNextMeeting = ((DateTime)this.FollowUpMeetingDate).ToString(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted);
                    }
                    else
                    {
                        lDateNextMeeting = ((DateTime)this.FollowUpMeetingDate).ToShortDateString();
                    }
                }
                lMacroList.Add(new Tuple<string, string>("<<NM_Date>>", lDateNextMeeting));
                lMacroList.Add(new Tuple<string, string>("<<NM_ReportCode>>", string.IsNullOrWhiteSpace(this.FollowUpMeetingReportCode) ? string.Empty : this.FollowUpMeetingReportCode));
                lMacroList.Add(new Tuple<string, string>("<<NM_Place>>", string.IsNullOrWhiteSpace(this.FollowUpMeetingMeetingPlace) ? string.Empty : this.FollowUpMeetingMeetingPlace));
                lMacroList.Add(new Tuple<string, string>("<<NM_Subject>>", string.IsNullOrWhiteSpace(this.FollowUpMeetingReportSubject) ? string.Empty : this.FollowUpMeetingReportSubject));
                string lTimeNextMeeting = string.Empty;
                // Builds a localized "From h:mm" text, adding a trailing space only when an end
                // time follows. Hours are not padded, and a zero minute is written "00", so 9:00
                // gives "9:00" and 9:30 gives "9:30".
                if (this.FollowUpMeetingDateHourFrom != null)
                {
                    lTimeNextMeeting = string.Format("{0} {1}:{2}{3}",
                        ProLocalization.resMan.GetString("From", aCulture),
                        this.FollowUpMeetingDateHourFrom.Value.Hour,
                        this.FollowUpMeetingDateHourFrom.Value.Minute == 0 ? "00" : this.FollowUpMeetingDateHourFrom.Value.Minute.ToString(),
                        this.FollowUpMeetingDateHourTill != null ? " " : "");
                }

                // Appends the localized "Till" part to whatever start text exists, so only an end
                // time yields just the "Till" text.
                if (this.FollowUpMeetingDateHourTill != null)
                {
                    lTimeNextMeeting = string.Format("{0}{1} {2}:{3}",
                        lTimeNextMeeting,
                        ProLocalization.resMan.GetString("Till", aCulture),
                        this.FollowUpMeetingDateHourTill.Value.Hour,
                        this.FollowUpMeetingDateHourTill.Value.Minute == 0 ? "00" : this.FollowUpMeetingDateHourTill.Value.Minute.ToString());
                }
                lMacroList.Add(new Tuple<string, string>("<<NM_Time>>", lTimeNextMeeting));


                string lDateAgenda = string.Empty;
                string lDateLeadingZeroAgenda = string.Empty;
                string lDateYearAgenda = string.Empty;
                string lDateMonthAgenda = string.Empty;
                string lDayAgenda = string.Empty;
                string lTimeAgenda = string.Empty;
                string lTitleAgenda = string.Empty;
                string lDesignationAgenda = string.Empty;
                string lCompanyAgenda = string.Empty;
                // Without an agenda every agenda placeholder resolves to an empty string.
                if (aAgenda != null)
                {

                    if (aAgenda.AgendaDate != null)
                    {
                        if (aReportCollection.ReportCollectionSetting != null && !string.IsNullOrWhiteSpace(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted))
                        {
                            lDateAgenda = ((DateTime)aAgenda.AgendaDate).ToString(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted);
                            lDateLeadingZeroAgenda = ((DateTime)aAgenda.AgendaDate).ToString(aReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted);
                        }
                        else
                        {
                            lDateAgenda = ((DateTime)aAgenda.AgendaDate).ToShortDateString();
                            lDateLeadingZeroAgenda = ((DateTime)aAgenda.AgendaDate).ToShortDateString();
                        }
                        lDateYearAgenda = ((DateTime)aAgenda.AgendaDate).Year.ToString();
                        lDateMonthAgenda = ((DateTime)aAgenda.AgendaDate).Month.ToString("D2");
                        lDayAgenda = ((DateTime)aAgenda.AgendaDate).Day.ToString("D2");
                    }

                    if (aAgenda.AgendaDateTimeFrom != null)
                    {
                        lTimeAgenda = string.Format("{0} {1}:{2}{3}",
                            ProLocalization.resMan.GetString("From", aCulture),
                            aAgenda.AgendaDateTimeFrom.Value.Hour,
                            aAgenda.AgendaDateTimeFrom.Value.Minute == 0 ? "00" : aAgenda.AgendaDateTimeFrom.Value.Minute.ToString(),
                            aAgenda.AgendaDateTimeTill != null ? " " : "");
                    }

                    if (aAgenda.AgendaDateTimeTill != null)
                    {
                        lTimeAgenda = string.Format("{0}{1} {2}:{3}",
                            lTimeAgenda,
                            ProLocalization.resMan.GetString("Till", aCulture),
                            aAgenda.AgendaDateTimeTill.Value.Hour,
                            aAgenda.AgendaDateTimeTill.Value.Minute == 0 ? "00" : aAgenda.AgendaDateTimeTill.Value.Minute.ToString());
                    }
                    // The agenda title and company short name feed AG_Title, AG_TITLEC and
                    // AG_CompanyShort; AG_Type is the resource string under the key "Agenda".
                    lTitleAgenda = aAgenda.AgendaHeadline;
                    lDesignationAgenda = aAgenda.InvitationType == AgendaType.Default ? ProLocalization.resMan.GetString("Agenda") : ProLocalization.resMan.GetString("Agenda");
                    lCompanyAgenda = aAgenda.AgendaCompany != null ? aAgenda.AgendaCompany.CompanyShort : string.Empty;
                }

                lMacroList.Add(new Tuple<string, string>("<<AG_Date>>", string.IsNullOrWhiteSpace(lDateAgenda) ? string.Empty : lDateAgenda));
                lMacroList.Add(new Tuple<string, string>("<<AG_DateLeadingZero>>", string.IsNullOrWhiteSpace(lDateLeadingZeroAgenda) ? string.Empty : lDateLeadingZeroAgenda));
                lMacroList.Add(new Tuple<string, string>("<<AG_Date_Year>>", string.IsNullOrWhiteSpace(lDateYearAgenda) ? string.Empty : lDateYearAgenda));
                lMacroList.Add(new Tuple<string, string>("<<AG_Date_YearShort>>", string.IsNullOrWhiteSpace(lDateYearAgenda) ? string.Empty : lDateYearAgenda.Length > 2 ? lDateYearAgenda.Substring(2) : lDateYearAgenda));
                lMacroList.Add(new Tuple<string, string>("<<AG_Date_Month>>", string.IsNullOrWhiteSpace(lDateMonthAgenda) ? string.Empty : lDateMonthAgenda));
                lMacroList.Add(new Tuple<string, string>("<<AG_Date_Day>>", string.IsNullOrWhiteSpace(lDayAgenda) ? string.Empty : lDayAgenda));
                lMacroList.Add(new Tuple<string, string>("<<AG_Time>>", string.IsNullOrWhiteSpace(lTimeAgenda) ? string.Empty : lTimeAgenda));
                lMacroList.Add(new Tuple<string, string>("<<AG_Title>>", string.IsNullOrWhiteSpace(lTitleAgenda) ? string.Empty : lTitleAgenda));
                lMacroList.Add(new Tuple<string, string>("<<AG_TITLEC>>", string.IsNullOrWhiteSpace(lTitleAgenda) ? string.Empty : lTitleAgenda.ToUpper()));
                lMacroList.Add(new Tuple<string, string>("<<AG_Type>>", string.IsNullOrWhiteSpace(lDesignationAgenda) ? string.Empty : lDesignationAgenda));
                lMacroList.Add(new Tuple<string, string>("<<AG_CompanyShort>>", string.IsNullOrWhiteSpace(lCompanyAgenda) ? string.Empty : lCompanyAgenda));

            }
            catch (Exception lExc)
            {
                // Logged through the static logger because no environment object is passed to this
                // method.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, this, string.Format("Could not create MacroDataList. "), lExc);
            }
            return lMacroList;
        }

        /// <summary>
        /// Function will create Macros to replace the DocumentText. To be able to do that it will load the FirstPredecessor 
        /// (the only one containing a valid ReportCode), the ReportCollection (having the ReportCollectionSetting), the Project 
        /// (and and the Client and the Asset) and the Agenda containing the MeetingDate. 
        /// </summary>
        /// <param name="aContext"></param>
        /// <param name="aAsNoTracking"></param>
        /// <returns>Tuple.Item1 = Project, Tuple.Item2 = FirstPredecessor, Tuple.Item3 = ReportCollectionm Tuple.Item4 = Agenda</returns>
        public Tuple<Project, Report, ReportCollection, Agenda> GetMacroEntities(Entities aContext, bool aAsNoTracking)
        {

            // Loads what the macro list needs. With aAsNoTracking the entities are returned
            // detached and this report is left unchanged; otherwise they are assigned onto this
            // report's navigation properties. Item2 is the direct predecessor found through
            // PredecessorID, or null when there is none.
            ReportCollection lCollection = null;
            Project lProject = null;
            Agenda lFirstAgenda = null;
            Report lFirstPredecessor = null;
            // Copied into a local so the query lambda captures a plain int; 0 when there is no
            // predecessor, and then it is not used.
            int lPredecessorId = this.PredecessorID.GetValueOrDefault();


            if (aAsNoTracking)
            {

                lCollection = aContext.ReportCollections.Include(s => s.ReportCollectionSetting).AsNoTracking().FirstOrDefault(s => s.ReportCollectionID == this.ReportCollectionID);

                // The project is reached through the collection's folder, so a missing collection
                // or folder makes this throw.
                lProject = aContext.Folders.Include(s => s.Project)
                    .Include(s => s.Project.UserRightsProject)
                    .Include(s => s.Project.Client).Include(s => s.Project.ProjectAuthor).AsNoTracking().FirstOrDefault(s => s.FolderID == lCollection.FolderID).Project;

                lFirstAgenda = aContext.Agendas.Include(s => s.AgendaCompany).AsNoTracking().FirstOrDefault(s => s.ReportID == this.ReportID && s.InvitationType == AgendaType.Default);

                // we only will make access with the super-report (FirstReport) containing a valid ReportCode...
                 lFirstPredecessor = null;
                // The direct predecessor is loaded, not the first report of the chain.
                if (this.PredecessorID != null)
                {
                    lFirstPredecessor = aContext.Reports.AsNoTracking().FirstOrDefault(ri => ri.ReportID == lPredecessorId);
                }
            }
            else
            {

                // The tracking path replaces ReportCollection with a freshly loaded instance that
                // includes its setting and folder.
                this.ReportCollection = aContext.ReportCollections.Include(s => s.ReportCollectionSetting).Include(s => s.Folder).FirstOrDefault(s => s.ReportCollectionID == this.ReportCollectionID);
                lCollection = this.ReportCollection;
                // The project is loaded without tracking and attached through the tracked folder's
                // navigation property.
                this.ReportCollection.Folder.Project = aContext.Projects
                    .Include(s => s.UserRightsProject)
                    .Include(s => s.Client).Include(s => s.ProjectAuthor)
                    .AsNoTracking()
                    .FirstOrDefault(s => s.ProjectID == this.ReportCollection.Folder.ProjectID);
                lProject = this.ReportCollection.Folder.Project;

                // Agendas is replaced with only the Default-type agendas of this report, and the
                // first one becomes Item4.
                this.Agendas = aContext.Agendas.Include(s => s.AgendaCompany).Where(s => s.ReportID == this.ReportID && s.InvitationType == AgendaType.Default).ToList();

                lFirstAgenda = this.Agendas.FirstOrDefault();

                if (this.PredecessorID != null)
                {
                    this.Predecessor = aContext.Reports.FirstOrDefault(ri => ri.ReportID == lPredecessorId);
                    lFirstPredecessor = this.Predecessor;
                }
            }

            return new Tuple<Project, Report, ReportCollection, Agenda>
                (lProject, lFirstPredecessor, lCollection, lFirstAgenda);

        }

        /// <summary>
        /// ID-based variant that loads everything without tracking except the predecessor. An
        /// aAgendaId of 0 or less means no agenda, and an agenda that is not of Default type is
        /// also ignored.
        /// </summary>
        public List<Tuple<string, string>> CreateDocumentNumberMacroList(
            int aProjectId,
            int? aPredecessorId,
            int aReportCollectionId,
            int aAgendaId,
            Entities aContext)
        {

            Project lProject = null;
            Report lPredecessor = null;
            ReportCollection lReportCollection = null;
            Agenda lAgenda = null;

            lProject = aContext.Projects.Include(s => s.UserRightsProject)
                .Include(s => s.Client
                ).Include(s => s.ProjectAuthor).AsNoTracking()
                .FirstOrDefault(s => s.ProjectID == aProjectId);

            lReportCollection = aContext.ReportCollections.Include(s => s.ReportCollectionSetting).AsNoTracking().FirstOrDefault(s => s.ReportCollectionID == aReportCollectionId);

            if (aAgendaId > 0)
            {
                lAgenda = aContext.Agendas.Include(s => s.AgendaCompany).AsNoTracking().FirstOrDefault(s => s.AgendaID == aAgendaId && s.InvitationType == AgendaType.Default);
            }

            // An explicit predecessor ID wins; otherwise this report's own Predecessor is used and
            // loaded only when not already present, so the loaded predecessor is cached on this
            // instance.
            if (aPredecessorId != null)
            {
                lPredecessor = aContext.Reports.FirstOrDefault(ri => ri.ReportID == aPredecessorId.Value);
            }
            else
            {
                if (this.PredecessorID != null)
                {
                    if (this.Predecessor == null)
                    {
                        this.Predecessor = aContext.Reports.FirstOrDefault(ri => ri.ReportID == this.PredecessorID);
                    }
                    lPredecessor = this.Predecessor;
                }
            }

            // The collection's setting must be present, because its print culture is read here.
            return CreateDocumentNumberMacroList(lProject, lPredecessor, lReportCollection, lReportCollection.ReportCollectionSetting.CultureInfoForPrinting, lAgenda);
        }

        /// <summary>
        /// Returns the status text for macros and print. A custom DisplayName on the status wins;
        /// otherwise the resource key is built from the status type plus "_ForPrint" when
        /// requested, e.g. Final for print reads "ReportStatus_Final_ForPrint". Draft, an unlisted
        /// type or no status gives an empty string.
        /// </summary>
        public string GetReportStatusLocalizedString(CultureInfo lCulture, bool aStringForPrint)
        {
            string lReportStatusString = string.Empty;
            if (ReportStatusModel != null)
            {
                if (string.IsNullOrWhiteSpace(ReportStatusModel.DisplayName))
                {
                    string lStringForPrint = aStringForPrint ? "_ForPrint" : string.Empty;
                    switch (ReportStatusModel.StatusType)
                    {
                        case ReportStatusType.Draft:
                            break;
                        case ReportStatusType.Concept:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_Concept" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.Clearance:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_Clearance" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.WorkingBasis:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_WorkingBasis" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.Rework:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_Rework" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.Sent:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_Sent" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.Revision1:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_Revision1" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.Revision2:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_Revision2" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.ComplementAndAdjustment:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_ComplementAndAdjustment" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.Revision:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_Revision" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.DraftGerman:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_DraftGerman" + lStringForPrint, lCulture);
                            break;
                        case ReportStatusType.Final:
                            lReportStatusString = ProLocalization.resMan.GetString("ReportStatus_Final" + lStringForPrint, lCulture);
                            break;
                    }
                }
                else
                {
                    lReportStatusString = ReportStatusModel.DisplayName;
                }

            }
            return lReportStatusString;
        }
        /// <summary>
        /// Copies the collection defaults onto the report and overwrites these three values. When
        /// ReportCollection is not set it is loaded by ReportCollectionID together with its default
        /// text blocks and their templates, so GetDefaultReportTextBlocks can reuse them.
        /// </summary>
        public void FillReportWithDefaultsFromCollection(Entities aContext)
        {


            if (this.ReportCollection == null)
            {
                ReportCollection = aContext.ReportCollections.Include(s => s.DefaultReportCollectionTextBlocks)
                    .FirstOrDefault(s => s.ReportCollectionID == ReportCollectionID);
                foreach (var lRct in ReportCollection.DefaultReportCollectionTextBlocks)
                {
                    aContext.Entry(lRct).Reference(s => s.TextBlockTemplate).Load();
                }
            }



            // ReportCollection must be non-null here; an unknown ReportCollectionID leaves it null
            // and these reads throw.
            this.DocumentNumber = this.ReportCollection.DefaultDocumentNumber;
            this.FollowUpMeetingAsTextBlock = this.ReportCollection.DefaultFollowUpMeetingAsTextBlock;
            this.FollowUpMeetingPrintPositionOrHide = this.ReportCollection.DefaultFollowUpMeetingPrintPosition;

        }

        /// <summary>
        /// Builds unsaved ReportTextBlock copies of the collection's default blocks, keeping
        /// position, sorting number and template. The copies are not added to the context or to
        /// this report; the caller attaches them.
        /// </summary>
        public List<ReportTextBlock> GetDefaultReportTextBlocks(Entities aContext, CurrentUserEnvironment aEnvironment)
        {
            if (this.ReportCollection == null)
            {
                ReportCollection = aContext.ReportCollections.Include(s => s.DefaultReportCollectionTextBlocks)
                    .FirstOrDefault(s => s.ReportCollectionID == ReportCollectionID);
                foreach (var lRct in ReportCollection.DefaultReportCollectionTextBlocks)
                {
                    aContext.Entry(lRct).Reference(s => s.TextBlockTemplate).Load();
                }
            }

            // A collection that was already set but has no loaded default blocks gets them queried
            // here with their templates.
            if (this.ReportCollection.DefaultReportCollectionTextBlocks == null)
            {
                this.ReportCollection.DefaultReportCollectionTextBlocks = aContext.ReportCollectionDefaultTextblocks.Include(s => s.TextBlockTemplate).Where(s => s.ReportCollectionID == ReportCollectionID).ToList();
            }

            List<ReportTextBlock> lReportTextBlocks = new List<ReportTextBlock>();

            foreach (var lReportTextBlock in this.ReportCollection.DefaultReportCollectionTextBlocks)
            {
                // Defaults without a loaded template are skipped, so the result can be shorter
                // than the default list.
                if (lReportTextBlock.TextBlockTemplate != null)
                {
                    var lReportTemplate = new ReportTextBlock();
                    lReportTemplate.CreationDate = DateTime.Now;
                    lReportTemplate.CreatedByID = aEnvironment.CurrentUser.UserID;
                    lReportTemplate.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                    lReportTemplate.ReportTextBlockPosition = lReportTextBlock.ReportTextBlockPosition;
                    lReportTemplate.SortingNumber = lReportTextBlock.SortingNumber;
                    lReportTemplate.TextBlockTemplate = lReportTextBlock.TextBlockTemplate;
                    lReportTemplate.TextBlockTemplateID = lReportTextBlock.TextBlockTemplateID;

                    lReportTextBlocks.Add(lReportTemplate);
                }
            }

            return lReportTextBlocks;
        }


        /// <summary>
        /// Returns RTF for a borderless table describing the next meeting. Each row holds a key
        /// such as the localized "Date:" and its value; the bold header appears only in the first
        /// row's left cell. Rows appear only for values that are set, and column widths follow the
        /// widest measured key and value.
        /// </summary>
        public string CreateDefaultFollowUpMeetingTextBlock(ReportCollectionSetting aSetting, CurrentUserEnvironment aEnvironment, bool aPrepareForProtocollView)
        {
            string lTemp = string.Empty;
            StringBuilder lRtfText = new StringBuilder();

            // Falls back to Arial when the setting names no font and to 10 points when the size is
            // 0.
            string lFontPartcipatsPartOfMail = string.IsNullOrWhiteSpace(aSetting.Font_ParticipantMailing_FontName) ? "Arial" : aSetting.Font_ParticipantMailing_FontName;
            float lFontSizePartcipatsPartOfMail = aSetting.Font_ParticipantMailing_Size == 0 ? 10 : aSetting.Font_ParticipantMailing_Size;
            string lFollowUpAsTextBlockHeader = ProLocalization.resMan.GetString("FollowUpMeeting", aSetting.CultureInfoForPrinting) + ":";

            Font lParticipantMailingHeaderFont = new Font(lFontPartcipatsPartOfMail, lFontSizePartcipatsPartOfMail, FontStyle.Bold, GraphicsUnit.Point, (byte)0);

            List<Tuple<string, string>> lKeyValues = new List<Tuple<string, string>>();

            if (!string.IsNullOrWhiteSpace(this.FollowUpMeetingReportCode))
            {
                lKeyValues.Add(new Tuple<string, string>(ProLocalization.resMan.GetString("Number", aSetting.CultureInfoForPrinting) + ":", this.FollowUpMeetingReportCode));
            }

            if (!string.IsNullOrWhiteSpace(this.FollowUpMeetingReportSubject))
            {
                lKeyValues.Add(new Tuple<string, string>(ProLocalization.resMan.GetString("ReportSubject", aSetting.CultureInfoForPrinting) + ":", this.FollowUpMeetingReportSubject));
            }

            if (this.FollowUpMeetingDate != null)
            {
                string lDateFollowUp = string.Empty;

                if (this.ReportCollection != null && this.ReportCollection.ReportCollectionSetting != null && !string.IsNullOrWhiteSpace(this.ReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted))
                {
                    lDateFollowUp = lDateFollowUp + ((DateTime)this.FollowUpMeetingDate).ToString(this.ReportCollection.ReportCollectionSetting.DateFormatForColumns_Formatted);
                }
                else
                {
                    lDateFollowUp = lDateFollowUp + ((DateTime)this.FollowUpMeetingDate).ToShortDateString();
                }

                lKeyValues.Add(new Tuple<string, string>(ProLocalization.resMan.GetString("Date", aSetting.CultureInfoForPrinting) + ":", lDateFollowUp));
            }

            // Start and end give "from X till Y" with lowercase localized words; only one of them
            // gives just the start time, or "till Y".
            if (this.FollowUpMeetingDateHourFrom != null && this.FollowUpMeetingDateHourTill != null)
            {
                lKeyValues.Add(new Tuple<string, string>(
                    ProLocalization.resMan.GetString("Time", aSetting.CultureInfoForPrinting) + ":",
                    ProLocalization.resMan.GetString("FromLowerCase", aSetting.CultureInfoForPrinting) + " " +
                    ((DateTime)this.FollowUpMeetingDateHourFrom).ToShortTimeString() + " " +
                    ProLocalization.resMan.GetString("TillLowerCase", aSetting.CultureInfoForPrinting) + " " +
                    ((DateTime)this.FollowUpMeetingDateHourTill).ToShortTimeString()));
            }
            else if (this.FollowUpMeetingDateHourFrom != null)
            {
                lKeyValues.Add(new Tuple<string, string>(
                    ProLocalization.resMan.GetString("Time", aSetting.CultureInfoForPrinting) + ":",
                    ((DateTime)this.FollowUpMeetingDateHourFrom).ToShortTimeString()));
            }
            else if (this.FollowUpMeetingDateHourTill != null)
            {
                lKeyValues.Add(new Tuple<string, string>(
                    ProLocalization.resMan.GetString("Time", aSetting.CultureInfoForPrinting) + ":",
                    ProLocalization.resMan.GetString("TillLowerCase", aSetting.CultureInfoForPrinting) + " " +
                    ((DateTime)this.FollowUpMeetingDateHourTill).ToShortTimeString()));
            }

            if (!string.IsNullOrWhiteSpace(this.FollowUpMeetingMeetingPlace))
            {
                lKeyValues.Add(new Tuple<string, string>(
                   ProLocalization.resMan.GetString("ReportMeetingPlace", aSetting.CultureInfoForPrinting) + ":",
                   this.FollowUpMeetingMeetingPlace));
            }

            // The company row needs the navigation loaded and a non-blank long name; the ID alone
            // is not enough.
            if (this.FollowUpMeetingCompanyID != null && FollowUpMeetingCompany != null && !string.IsNullOrWhiteSpace(this.FollowUpMeetingCompany.CompanyLong))
            {
                lKeyValues.Add(new Tuple<string, string>(
                     ProLocalization.resMan.GetString("Company", aSetting.CultureInfoForPrinting) + ":",
                    this.FollowUpMeetingCompany.CompanyLong));
            }

            // Address parts are concatenated as country, postal code, city and street, each
            // present part but the last followed by one space and missing ones skipped. The row is
            // added whenever the company is loaded, even if every part is blank.
            if (FollowUpMeetingCompany != null)
            {
                string lAddress = string.Empty;
                string lCountry = !string.IsNullOrWhiteSpace(FollowUpMeetingCompany.CompanyCountry) ? FollowUpMeetingCompany.CompanyCountry + " " : string.Empty;
                string lPostalCode = !string.IsNullOrWhiteSpace(FollowUpMeetingCompany.CompanyPostalCode) ? FollowUpMeetingCompany.CompanyPostalCode + " " : string.Empty;
                string lCity = !string.IsNullOrWhiteSpace(FollowUpMeetingCompany.CompanyCity) ? FollowUpMeetingCompany.CompanyCity + " " : string.Empty;
                string lStreet = !string.IsNullOrWhiteSpace(FollowUpMeetingCompany.CompanyAddress) ? FollowUpMeetingCompany.CompanyAddress : string.Empty;

                lAddress = string.Format("{0}{1}{2}{3}", lCountry, lPostalCode, lCity, lStreet);

                lKeyValues.Add(new Tuple<string, string>(
                     ProLocalization.resMan.GetString("Address", aSetting.CultureInfoForPrinting) + ":",
                     lAddress));
            }

            // Widths are measured in points with the printing library's
            // BrickGraphics.MeasureString, with 50000 as the wrap width so single lines are
            // measured.
            var lKeySize = DevExpress.XtraPrinting.BrickGraphics.MeasureString(lFollowUpAsTextBlockHeader, lParticipantMailingHeaderFont, 50000, new StringFormat(), GraphicsUnit.Point);
            Font lParticipantMailingRegularFont = new Font(lFontPartcipatsPartOfMail, lFontSizePartcipatsPartOfMail, FontStyle.Regular, GraphicsUnit.Point, (byte)0);

            SizeF lMaxKeySize = new SizeF(0, 0);
            SizeF lMaxValueSize = new SizeF(0, 0);


            // Keys and values are tracked separately so each column gets its own width and the row
            // height covers the tallest text.
            foreach (var lKeyValue in lKeyValues)
            {
                SizeF lMeasuredString = DevExpress.XtraPrinting.BrickGraphics.MeasureString(lKeyValue.Item1, lParticipantMailingRegularFont, 50000, new StringFormat(), GraphicsUnit.Point);
                if (lMeasuredString.Width > lMaxKeySize.Width)
                {
                    lMaxKeySize.Width = lMeasuredString.Width;
                }

                if (lMeasuredString.Height > lMaxKeySize.Height)
                {
                    lMaxKeySize.Height = lMeasuredString.Height;
                }

                lMeasuredString = DevExpress.XtraPrinting.BrickGraphics.MeasureString(lKeyValue.Item2, lParticipantMailingRegularFont, 50000, new StringFormat(), GraphicsUnit.Point);
                if (lMeasuredString.Width > lMaxValueSize.Width)
                {
                    lMaxValueSize.Width = lMeasuredString.Width;
                }

                if (lMeasuredString.Height > lMaxValueSize.Height)
                {
                    lMaxValueSize.Height = lMeasuredString.Height;
                }
            }



             // RTF cell boundaries are absolute right edges in twips (points times 20), with 100
             // twips padding per column. Example: header 60 pt, widest key 40 pt, widest value 100
             // pt give 1300, 2200 and 4300.
             int minusOne = (int)(lKeySize.Width * 20 + 100);
            int minusTwo = (minusOne + (int)(lMaxKeySize.Width * 20) + 100);
            int minusThree = (minusTwo + (int)(lMaxValueSize.Width * 20) + 100);

            // One font-table entry using the chosen font name, referred to as \f0 in every row.
            lRtfText.Append("{\\rtf1 \\ansi\\deff0 {\\fonttbl {\\f0 " + lFontPartcipatsPartOfMail + ";}}");
            // Row height in twips from the tallest measured key or value.
            int lHeight = (int)(System.Math.Max(lMaxKeySize.Height, lMaxValueSize.Height) * 20);

            foreach (var lKeyValue in lKeyValues)
            {
                // \fs takes half-points, so size 10 is written as \fs20.
                lRtfText.Append("\\f0\\fs" + ((int)(lFontSizePartcipatsPartOfMail * 2)).ToString() + @"\trowd\trrh" + lHeight.ToString());

                lRtfText.Append(@"\cellx" + minusOne.ToString());
                lRtfText.Append(@"\intbl\b " + lFollowUpAsTextBlockHeader + @"\b0 ");

                lRtfText.Append(@"\cellx" + minusTwo.ToString());
                lRtfText.Append(@"\cell " + lKeyValue.Item1);


                lRtfText.Append(@"\cellx" + minusThree.ToString());
                lRtfText.Append(@"\cell " + lKeyValue.Item2);
                lRtfText.Append(@"\intbl\cell\row\trowd");



                // Cleared after the first row so later rows leave the header cell empty.
                lFollowUpAsTextBlockHeader = "";
            }
            // Closes the last paragraph and then the RTF group opened by the header.
            lRtfText.Append(@"\pard");
            //end
            lRtfText.Append(@"}");

            return lRtfText.ToString();
        }

        /// <summary>
        /// Print-time override; when null, SettingForPrint falls back to the collection's own
        /// setting.
        /// </summary>
        [NotMapped]
        private ReportCollectionSetting _alternateSettingForPrint;
        /// <summary>
        /// Returns the override, else the loaded collection's setting, else null; the formatted
        /// date properties above fall back to the short date when it is null.
        /// </summary>
        [NotMapped]
        public ReportCollectionSetting SettingForPrint
        {
            get
            {
                ReportCollectionSetting lSettingForPrint = _alternateSettingForPrint;

                if (lSettingForPrint == null && this.ReportCollection != null && this.ReportCollection.ReportCollectionSetting != null)
                {
                    lSettingForPrint = this.ReportCollection.ReportCollectionSetting;
                }

                return lSettingForPrint;
            }
            set
            {
                _alternateSettingForPrint = value;
            }
        }

        /// <summary>
        /// Example: code "005" and subject "Kickoff" give "005 - Kickoff"; with neither subject nor
        /// date only the code is returned.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                string lSeparator = !string.IsNullOrWhiteSpace(BindingSubjectOrDate) ? " - " : "";
                return ReportCode + lSeparator + BindingSubjectOrDate;
            }
        }


        /// <summary>
        /// SQL template with {0} for the ReportID and {1} for a timestamp. It returns rows when the
        /// report or any joined related row (collection, setting, template core data, folder,
        /// project, images, author, meeting leader, project companies) has a CacheLastRedrawDate
        /// later than {1}. Header and footer images count only when ImagePositionIsHeaderOrFooter
        /// is 2.
        /// </summary>
        [NotMapped]
        public static readonly string[] CacheRelevancyStatements = new[]
        {
            " SELECT * FROM Reports " +
            @"LEFT JOIN ReportCollections ON ReportCollections.ReportCollectionID = Reports.ReportCollectionID
 		            LEFT JOIN ReportCollectionSettings ON ReportCollectionSettings.ReportCollectionSettingID = ReportCollections.ReportCollectionID
 		            LEFT JOIN TemplateReportCoreDatas ON TemplateReportCoreDatas.TemplateReportCoreDataID = ReportCollectionSettings.TemplateReportCoreDataID
		            LEFT JOIN Folders ON Folders.FolderID = ReportCollections.FolderID
		            LEFT JOIN Projects ON Projects.ProjectID = Folders.ProjectID
		            LEFT JOIN ReportCollectionHeaderFooterImages ON ReportCollectionHeaderFooterImages.ReportCollectionID = ReportCollections.ReportCollectionID
	                LEFT JOIN ProjectHeaderFooterImages ON ProjectHeaderFooterImages.ProjectID = Projects.ProjectID
		            LEFT JOIN EmployeeProjectDatas AS Author ON Author.EmployeeProjectDataID = Reports.AuthorID
		            LEFT JOIN Employees AS AuthorCentral ON AuthorCentral.EmployeeID = Author.EmployeeID
		            LEFT JOIN EmployeeProjectDatas AS MeetingLeader ON MeetingLeader.EmployeeProjectDataID = Reports.MeetingLeaderID
		            LEFT JOIN Employees AS MeetingLeaderCentral ON MeetingLeaderCentral.EmployeeID = MeetingLeader.EmployeeID
		            LEFT JOIN CompanyProjectDatas AS ProjectAuthor ON ProjectAuthor.CompanyProjectDataID = Projects.ProjectAuthorID
		            LEFT JOIN Companies AS ProjectAuthorCentral ON ProjectAuthorCentral.CompanyID = ProjectAuthor.CompanyID
		            LEFT JOIN CompanyProjectDatas AS ProjectAddress ON ProjectAddress.CompanyProjectDataID = Projects.ProjectAddressID
		            LEFT JOIN Companies AS ProjectAddressCentral ON ProjectAddressCentral.CompanyID = ProjectAddress.CompanyID
		            LEFT JOIN CompanyProjectDatas AS Client ON Client.CompanyProjectDataID = Projects.ClientID
		            LEFT JOIN Companies AS ClientCentral ON ClientCentral.CompanyID = Client.CompanyID
                    " +
            @"WHERE Reports.ReportID = {0} AND (
	                Reports.CacheLastRedrawDate > {1} OR
		            ReportCollections.CacheLastRedrawDate > {1} OR
		            ReportCollectionSettings.CacheLastRedrawDate > {1} OR
	                TemplateReportCoreDatas.CacheLastRedrawDate > {1} OR
	                Folders.CacheLastRedrawDate > {1} OR
	                Projects.CacheLastRedrawDate > {1} OR
	                (ReportCollectionHeaderFooterImages.CacheLastRedrawDate > {1} AND
			            ReportCollectionHeaderFooterImages.ImagePositionIsHeaderOrFooter = 2) OR
	                (ProjectHeaderFooterImages.CacheLastRedrawDate > {1} AND
			            ProjectHeaderFooterImages.ImagePositionIsHeaderOrFooter = 2) OR
	                Author.CacheLastRedrawDate > {1} OR
	                AuthorCentral.CacheLastRedrawDate > {1} OR
		            MeetingLeader.CacheLastRedrawDate > {1} OR
	                MeetingLeaderCentral.CacheLastRedrawDate > {1} OR
	                ProjectAuthor.CacheLastRedrawDate > {1} OR
	                ProjectAuthorCentral.CacheLastRedrawDate > {1} OR
	                ProjectAddress.CacheLastRedrawDate > {1} OR
	                ProjectAddressCentral.CacheLastRedrawDate > {1} OR
	                Client.CacheLastRedrawDate > {1} OR
	                ClientCentral.CacheLastRedrawDate > {1});"
        };

        /// <summary>
        /// Display-name attribute that resolves its stored resource key on every read, so the
        /// property grid shows text for the current UI culture.
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute
        {
            public override string DisplayName
            {
                get
                {
                    return ProLocalization.resMan.GetString(this.DisplayNameValue);
                }
            }

            public LocalDisplayName(string resxString)
            {
                this.DisplayNameValue = resxString;
            }
        }

        /// <summary>
        /// Same lookup as LocalDisplayName, applied to the description.
        /// </summary>
        private class LocalDescription : DescriptionAttribute
        {
            public override string Description
            {
                get
                {
                    return ProLocalization.resMan.GetString(this.DescriptionValue);
                }
            }

            public LocalDescription(string resxString)
            {
                this.DescriptionValue = resxString;
            }
        }
        /// <summary>
        /// Copies inheritable report attribute values from the source chosen by the collection's
        /// AttributeInheritance into this report. A value is added only when no existing value has
        /// the same attribute, value and option. It saves only when asked and something was added.
        /// Errors are logged and rethrown. aJobSteps (done, total) is advanced by one for progress
        /// reporting and returned so callers can thread it through successive calls.
        /// </summary>
        public Tuple<int, int> InheritAttributeValues(CurrentUserEnvironment aEnvironment, Entities aContext, bool aSaveChangesImmediatly, Tuple<int, int> aJobSteps = null, System.ComponentModel.BackgroundWorker aJobWorker = null)
        {
            try
            {

                // A cancelled job returns the step counter unchanged and does no work.
                if (aJobWorker != null && aJobWorker.CancellationPending)
                {
                    return aJobSteps;
                }
                ReportCollection lReportCollection = null;
                Folder lFolder = null;
                // Nothing happens without a context or for a report without a collection ID.
                if (aContext != null && this.ReportCollectionID > 0)
                {
                    lReportCollection =
                        aContext.ReportCollections.Include("ReportCollectionAttributeValues.Attribute")
                            .FirstOrDefault(x => x.ReportCollectionID == this.ReportCollectionID);


                    IEnumerable<AttributeValue> lInheritableAttributeValues = null;
                    // FromProject reads the project values through the collection's folder;
                    // FromContainer and FromParent both use the collection's values;
                    // FromPredecessor needs a PredecessorID; None leaves the source empty.
                    switch (lReportCollection.AttributeInheritance)
                    {
                        case AttributeInheritance.FromProject:
                            lFolder = aContext.Folders.AsNoTracking().Include("FolderAttributeValues.Attribute")
                                .FirstOrDefault(x => x.FolderID == lReportCollection.FolderID);


                            lInheritableAttributeValues = aContext.Projects.AsNoTracking().Include("ProjectAttributeValues.Attribute")
                                .FirstOrDefault(x => x.ProjectID == lFolder.ProjectID).ProjectAttributeValues;
                            break;
                        case AttributeInheritance.FromContainer:
                        case AttributeInheritance.FromParent:
                            lInheritableAttributeValues = lReportCollection.ReportCollectionAttributeValues;
                            break;
                        case AttributeInheritance.FromPredecessor:
                            if (this.PredecessorID != null)
                            {
                                lInheritableAttributeValues = aContext.Reports.AsNoTracking().Include("ReportAttributeValues.Attribute")
                                    .FirstOrDefault(x => x.ReportID == this.PredecessorID).ReportAttributeValues;
                            }

                            break;
                        case AttributeInheritance.None:
                            break;
                    }

                    // The existing values are loaded untracked and serve only for the duplicate
                    // check; new values are appended to this list so a repeated source value is
                    // not copied twice.
                    var lCurrentReportAttributeValues =
                        aContext.ReportAttributeValues.AsNoTracking()
                            .Where(s => s.ReportID == this.ReportID)
                            .ToList();


                    bool lSaveChanges = false;


                    if (lInheritableAttributeValues != null)
                    {
                        foreach (var lAttributeValue in lInheritableAttributeValues)
                        {
                            // Attributes that were not eager-loaded are fetched with their
                            // options; if still missing the method throws with the value ID and
                            // inheritance mode.
                            if (lAttributeValue.Attribute == null)
                            {
                                lAttributeValue.Attribute = aContext.Attributes.Include(s => s.AttributeOptions).AsNoTracking().FirstOrDefault(x => x.AttributeID == lAttributeValue.AttributeID);
                            }

                            if (lAttributeValue.Attribute == null)
                            {
                                throw new Exception(string.Format("AttriubteValue to Inherit Attribute was null. AttributeValueID: {0} - Inheritance: {1}", lAttributeValue.AttributeValueID, lReportCollection.AttributeInheritance));
                            }
                            // Only attributes flagged both Inheritable and IsReport are copied.
                            if (lAttributeValue.Attribute.Inheritable &&
                                lAttributeValue.Attribute.IsReport &&
                                !lCurrentReportAttributeValues.Any(
                                    x =>
                                        x.AttributeID == lAttributeValue.AttributeID &&
                                        x.Value == lAttributeValue.Value &&
                                        x.AttributeOptionID == lAttributeValue.AttributeOptionID))
                            {
                                string lDcHelper = null;
                                string lStaticText;
                                bool lNumberProvided = false;
                                // For incremental attributes CheckIncrementalValueAvailability may
                                // supply a fresh value in lDcHelper; when it returns false the
                                // source value is copied instead.
                                if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNumberProvided = lAttributeValue.CheckIncrementalValueAvailability(aEnvironment,
                                    aContext, AttributeValueCollectionType.Report, out lDcHelper, out lStaticText);
                                }

                                // Marked Inherited and assigned to this report's ID; it is added
                                // to the context, not to the ReportAttributeValues collection.
                                var lNewReportAttributeValue = new ReportAttributeValue
                                {
                                    AttributeID = lAttributeValue.AttributeID,
                                    AttributeOptionID = lAttributeValue.AttributeOptionID,
                                    CreatedByID = aEnvironment.CurrentUser.UserID,
                                    CreationDate = DateTime.Now,
                                    Inherited = true,
                                    Value = (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Incremental & lNumberProvided) ? lDcHelper : lAttributeValue.Value,
                                    ReportID = this.ReportID
                                };

                                // For list and pair types a missing option ID is recovered from a
                                // numeric Value: "42" gives AttributeOptionID 42.
                                if (lAttributeValue.Attribute.AttributeDataType == AttributeDataType.EditableList ||
                                    lAttributeValue.Attribute.AttributeDataType == AttributeDataType.List ||
                                    lAttributeValue.Attribute.AttributeDataType == AttributeDataType.Pair)
                                {
                                    int lTryParseHelper = 0;
                                    if (lNewReportAttributeValue.AttributeOptionID == null && lNewReportAttributeValue.Value != null && int.TryParse(lNewReportAttributeValue.Value, out lTryParseHelper))
                                    {
                                        lNewReportAttributeValue.AttributeOptionID = lTryParseHelper;
                                    }
                                }

                                lSaveChanges = true;
                                lCurrentReportAttributeValues.Add(lNewReportAttributeValue);
                                aContext.ReportAttributeValues.Add(lNewReportAttributeValue);
                            }
                        }
                    }
                    // With aSaveChangesImmediatly false the new values stay pending until the
                    // caller saves, as CreateSuccessor does.
                    if (aSaveChangesImmediatly && lSaveChanges)
                    {
                        aContext.SaveChanges();
                    }
                }
            }
            catch (Exception)
            {
                // Logs the report ID and rethrows the original exception, so callers still see the
                // failure.
                aEnvironment.Log(ErrorLogLevel.Critical, "Report.InheritAttributeValues()",
                    $"Error inheriting AttributeValues for ReportID: {this.ReportID}. ");

                throw;
            }

            // A cancellation noticed after the work returns the counter without counting this
            // step.
            if (aJobWorker != null && aJobSteps != null && aJobWorker.CancellationPending)
            {
                return aJobSteps;
            }

            // Progress is counted only when both a worker and a counter are given; without them
            // the input counter is returned as is.
            if (aJobSteps != null && aJobWorker != null)
            {
                aJobSteps = new Tuple<int, int>(aJobSteps.Item1 + 1, aJobSteps.Item2);
                // The division is integer division. Example: (3, 10) becomes (4, 10) and gives 400
                // / 10 = 40 percent; the final step that reaches 100 percent is not reported.
                var lPercent = (int)Math.Round(100f * aJobSteps.Item1) / aJobSteps.Item2;
                if (lPercent != 100)
                {
                    aJobWorker?.ReportProgress(lPercent);
                }
            }
            return aJobSteps;
        }
    }
}
