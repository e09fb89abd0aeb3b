/*
 * Computed, non-persisted display and binding properties for a report item, plus a few static
 * database lookups. Most formatters first read SettingForPrint, which resolves an explicitly
 * assigned setting or else the setting of the report's collection, and then take the item-code
 * design, date format and print culture from it. The status text and status date are built
 * separately and then joined by StatusTextAndDate_FormattedForReport. The linked-task properties
 * all read one backing field, which stays empty until LoadLinkedRootTask or the LinkedRootTaskItem
 * setter fills it. The static methods query Entities to find the highest existing top-level code
 * or sub-item code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.Design;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Newtonsoft.Json;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// A ReportItem is a item which is managed in a report. 
    /// </summary>
    public partial class ReportItem : ModelBase, IUsableByPropertyGrid {

        /// <summary>
        /// All images that are attached to a report, but these are converted to the Type byte[] to improve the performance
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public IEnumerable<byte[]> AllImageThumbnails_Before
        {
            // Returns null rather than an empty sequence when there are no images or none match,
            // so callers must check for null. Matching images are ReportItem-typed and positioned
            // in the header or before the text, ordered by Code, and projected to their thumbnail
            // bytes. Where/OrderBy/Select are deferred, so the filter runs again on every
            // enumeration.
            get
            {
                IEnumerable<byte[]> lResult = null;
                if (this.ReportItemImages != null)
                {
                    // The Any pre-check is what makes a no-match case return null instead of an
                    // empty query.
                    if (this.ReportItemImages.Any(s=> s.ImagePositionIsHeaderOrBeforeText && s.ImageType == ReportImageType.ReportItem)) {
                         lResult = this.ReportItemImages.Where(s => s.ImagePositionIsHeaderOrBeforeText && s.ImageType == ReportImageType.ReportItem).OrderBy(s => s.Code).Select(s=> s.BinaryImage.ThumbnailImage);
                    }
                }
                return lResult;
            }            
        }

        
        /// <summary>
        /// All binary images that are attached to a report
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public IEnumerable<BinaryImage> AllBinaryImageThumbnails_Before
        {
            // Uses the same filter and ordering as AllImageThumbnails_Before, so the two sequences
            // line up item for item; this one yields the BinaryImage objects instead of their
            // thumbnail bytes.
            get
            {
                IEnumerable<BinaryImage> lResult = null;
                if (this.ReportItemImages != null)
                {
                    if (this.ReportItemImages.Any(s => s.ImagePositionIsHeaderOrBeforeText && s.ImageType == ReportImageType.ReportItem))
                    {
                        lResult = this.ReportItemImages.Where(s => s.ImagePositionIsHeaderOrBeforeText && s.ImageType == ReportImageType.ReportItem).OrderBy(s => s.Code).Select(s => s.BinaryImage);
                    }
                }
                return lResult;
            }
        }


        /// <summary>
        /// All images that are attached to a report, but these are converted to the Type byte[] to improve the performance
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public IEnumerable<byte[]> AllImageThumbnails_After
        {
            // This is the complement of the Before filter: ReportItem-typed images whose
            // ImagePositionIsHeaderOrBeforeText is false. Each ReportItem image therefore lands in
            // exactly one of the Before or After sets, and images of any other ImageType appear in
            // neither. Null is returned when nothing matches.
            get
            {
                IEnumerable<byte[]> lResult = null;
                if (this.ReportItemImages != null)
                {
                    if (this.ReportItemImages.Any(s => !s.ImagePositionIsHeaderOrBeforeText && s.ImageType == ReportImageType.ReportItem))
                    {
                        lResult = this.ReportItemImages.Where(s => !s.ImagePositionIsHeaderOrBeforeText && s.ImageType == ReportImageType.ReportItem).OrderBy(s => s.Code).Select(s => s.BinaryImage.ThumbnailImage);
                    }
                }
                return lResult;
            }
        }

        /// <summary>
        /// All binary images that are attached to a report
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public IEnumerable<BinaryImage> AllBinaryImageThumbnails_After
        {
            // Same filter and order as AllImageThumbnails_After, yielding BinaryImage objects; it
            // returns null when no image matches.
            get
            {
                IEnumerable<BinaryImage> lResult = null;

                if (this.ReportItemImages != null)
                {
                    if (this.ReportItemImages.Any(s => !s.ImagePositionIsHeaderOrBeforeText && s.ImageType == ReportImageType.ReportItem))
                    {
                        lResult = this.ReportItemImages.Where(s => !s.ImagePositionIsHeaderOrBeforeText && s.ImageType == ReportImageType.ReportItem).OrderBy(s => s.Code).Select(s => s.BinaryImage);
                    }
                }
                return lResult;
            }
        }



        /// <summary>
        /// A Version for this report item
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string VersionAndCompleted
        {
            // Appends CompletedString only when it has visible content. For example, version text
            // "R12" with CompletedString "done" gives "R12 - done", while a blank CompletedString
            // gives just "R12".
            get
            {
                string lResult = String.Empty;
                if (String.IsNullOrWhiteSpace(CompletedString))
                {
                    lResult = ReportItemVersion_FormattedForReport;
                }
                else
                {
                    lResult = String.Format("{0} - {1}", ReportItemVersion_FormattedForReport,CompletedString);
                }

                return lResult;
            }
        }


        /// <summary>
        /// Wird von den Rapporten verwendet, indem der Wert anhand von Conditions berechnet wird.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool BindingDoNotPrintByHistory
        {
            // This is a plain auto-property; nothing in this class computes or reads it, and
            // NotMapped keeps it out of the database, so it holds whatever the caller last
            // assigned (false by default).
            get;set;
        }


        

        /// <summary>
        /// Wird von den Rapporten verwendet, indem der Wert anhand von Conditions berechnet wird.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool BindingUnreadCommentsPresent
        {
            get;set;
        }

        /// <summary>
        /// This is the Setting for the complete Report Collection
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]        
        public ReportCollectionSetting SettingForPrint
        {
            // An explicitly assigned alternate setting always wins. Otherwise the value falls back
            // to Report.ReportCollection.ReportCollectionSetting, and it is null if any link in
            // that chain is not loaded. Assigning null restores the fallback.
            get {
                ReportCollectionSetting lResult = _alternateSettingForPrint;

                if (lResult == null && this.Report != null && this.Report.ReportCollection != null && this.Report.ReportCollection.ReportCollectionSetting != null)
                {
                    lResult = this.Report.ReportCollection.ReportCollectionSetting;
                }


                return lResult;
            }

            set
            {
                _alternateSettingForPrint = value;
            }
        }


        /// <summary>
        /// The Code of this ReportItem for printing
        /// </summary>
        public string ReportItemCodeFormatted
        {
            // Unlike ReportItemCode_FormattedForReport, these prefixed variants use
            // ReportAndReportItemCode, so the report code is included. Example: ReportCode "R12",
            // ReportItemCode "3" and CollectionShort "BA" give "BA R12.3". A design not listed
            // below, NoItemCode included, falls through to an empty string. With no setting at
            // all, the result is "R12.3".
            get
            {
                string lResult = String.Empty;
                if (this.SettingForPrint != null)
                {
                    if (this.SettingForPrint.ItemCodeDesignForReport == ItemCodeDesign.ReportCollectionShort)
                    {
                        lResult = String.Format("{0} {1}", this.Report.ReportCollection.CollectionShort, this.ReportAndReportItemCode);
                    }
                    else if (this.SettingForPrint.ItemCodeDesignForReport == ItemCodeDesign.ChapterCode)
                    {
                        // A missing chapter still yields the separator, so the result starts with
                        // a space, e.g. " R12.3".
                        lResult = String.Format("{0} {1}", this.Chapter != null ? this.Chapter.ChapterShort : String.Empty, this.ReportAndReportItemCode);
                    }
                    else if (this.SettingForPrint.ItemCodeDesignForReport == ItemCodeDesign.NoReportCodeOnlyItemCode)
                    {
                        lResult = this.ReportItemCode;
                    }
                    else if (this.SettingForPrint.ItemCodeDesignForReport == ItemCodeDesign.ReportandReportItemCode)
                    {
                        lResult = this.ReportAndReportItemCode;
                    }
                }
                else
                {
                    lResult = this.ReportAndReportItemCode;
                }
                return lResult;
            }
        }

        /// <summary>
        /// The Report code, together with the meeting date if it is applied
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string ReportItemVersion_FormattedForReport
        {
            // Returns an empty string when Report is not loaded. The meeting date is appended only
            // when DoNotApplyDateToReportItemVersion is false and MeetingDate has a value. It is
            // formatted with the setting's DateFormatForColumns_Formatted, or else with the
            // current culture's short date pattern, giving "R12 / <formatted date>".
            get
            {
                string lResult = "";
                if (this.Report != null)
                {
                    if (DoNotApplyDateToReportItemVersion == false && this.Report.MeetingDate != null)
                    {
                        string lDate = String.Empty;
                        if (this.SettingForPrint != null && !String.IsNullOrWhiteSpace(this.SettingForPrint.DateFormatForColumns_Formatted))
                        {
                            lDate = this.Report.MeetingDate.Value.ToString(this.SettingForPrint.DateFormatForColumns_Formatted);
                        }
                        else
                        {
                            lDate = this.Report.MeetingDate.Value.ToShortDateString();
                        }

                        lResult = String.Format("{0} / {1}", this.Report.ReportCode, lDate);
                    }
                    else
                    {
                        lResult = String.Format("{0}", this.Report.ReportCode);
                    }
                }

                return lResult;
            }
        }

        /// <summary>
        /// the formatted string used for reports, including the ItemCode
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string ReportItemCode_FormattedForReport
        {
            // With no print setting, the design defaults to ReportandReportItemCode. Using
            // ReportItemCode "3", ReportCode "R12", CollectionShort "BA" and ChapterShort "K1",
            // the cases give "BA 3", "K1 3" (or " 3" with no chapter), "", "3", and "R12.3" for
            // every other design.
            get
            {
                string lResult = String.Empty;
                switch (this.SettingForPrint != null ? this.SettingForPrint.ItemCodeDesignForReport : ItemCodeDesign.ReportandReportItemCode)
                {
                    case (ItemCodeDesign.ReportCollectionShort):
                        lResult = String.Format("{0} {1}", this.Report.ReportCollection.CollectionShort, this.ReportItemCode);
                        break;
                    case (ItemCodeDesign.ChapterCode):
                        lResult = String.Format("{0} {1}", this.Chapter != null ? this.Chapter.ChapterShort : String.Empty, this.ReportItemCode);
                        break;
                    case (ItemCodeDesign.NoItemCode):
                        lResult = String.Empty;
                        break;
                    case (ItemCodeDesign.NoReportCodeOnlyItemCode):
                        lResult = this.ReportItemCode;
                        break;
                    default:
                        lResult = this.ReportAndReportItemCode;
                        break;
                }

                return lResult;
            }
        }



        /// <summary>
        /// The date is picked by status type: Completed uses StatusCompletedDate, and Deferred or
        /// Resubmission use DeferredUntil. Any other status, a missing ItemStatus or an unset date
        /// yields an empty string. StatusDateAsDateTime repeats the same selection, so keep the two
        /// in step.
        /// </summary>
        public string StatusDate_FormattedForReport
        {
            get
            {
                string lResult = string.Empty;
                string lDate = string.Empty;

                DateTime? lReportItemDate = null;

                if (this.ItemStatus != null)
                {
                    if (this.ItemStatus.StatusType == ReportItemStatusType.Completed)
                    {
                        if (this.StatusCompletedDate.HasValue)
                        {
                            lReportItemDate = this.StatusCompletedDate;
                        }
                    }
                    else if (this.ItemStatus.StatusType == ReportItemStatusType.Deferred || this.ItemStatus.StatusType== ReportItemStatusType.Resubmission)
                    {
                        if (this.DeferredUntil.HasValue)
                        {
                            lReportItemDate = this.DeferredUntil;
                        }
                    }
                }


                if (lReportItemDate != null)
                {
                    // The custom column format is used only when it has visible content; otherwise
                    // the current culture's short date pattern is used.
                    if (this.SettingForPrint != null && !String.IsNullOrWhiteSpace(this.SettingForPrint.DateFormatForColumns_Formatted))
                    {
                        lDate = lReportItemDate.Value.ToString(this.SettingForPrint.DateFormatForColumns_Formatted);
                    }
                    else
                    {
                        lDate = lReportItemDate.Value.ToShortDateString();
                    }
                }

                if (!String.IsNullOrWhiteSpace(lDate))
                {
                    // The two leading spaces let StatusTextAndDate_FormattedForReport append this
                    // directly, e.g. "Deferred" + "  <date>".
                    lResult = String.Format("  {0}", lDate);
                }
                return lResult;
            }
        }

        /// <summary>
        /// Applies the same status-based date selection as StatusDate_FormattedForReport but
        /// returns the raw value. JSON serialization writes it under the name "StatusDate" instead
        /// of the property name.
        /// </summary>
        [NotMapped]
        [JsonProperty("StatusDate")]
        public DateTime? StatusDateAsDateTime
        {
            get
            {
                DateTime? lResult = null;
                if (this.ItemStatus != null)
                {
                    if (this.ItemStatus.StatusType == ReportItemStatusType.Completed)
                    {
                        if (this.StatusCompletedDate.HasValue)
                        {
                            lResult = this.StatusCompletedDate;
                        }
                    }
                    else if (this.ItemStatus.StatusType == ReportItemStatusType.Deferred || this.ItemStatus.StatusType == ReportItemStatusType.Resubmission)
                    {
                        if (this.DeferredUntil.HasValue)
                        {
                            lResult = this.DeferredUntil;
                        }
                    }
                }
                return lResult;
            }
        }

        /// <summary>
        /// Starts from the stored StatusText. When ItemStatus is loaded and that text is blank or
        /// equals one of the standard de/en/fr names for the status type, it is replaced by the
        /// status's display name or a localized resource string. Custom text that matches none of
        /// these is returned unchanged. Without an ItemStatus, the stored text, or an empty string,
        /// is returned. JSON serialization uses the name "StatusText".
        /// </summary>
        [JsonProperty("StatusText")]
        public string StatusText_FormattedForReport
        {
            get
            {
                string lResult = string.Empty;
                if (!string.IsNullOrWhiteSpace(this.StatusText))
                {
                    lResult = this.StatusText;
                }

                //the display value for a standard status is always the status name translated with a standarf translator
                if (this.ItemStatus != null && CheckIfStatusTextHasDefaultLocalization(lResult,this.ItemStatus.StatusType))
                {
                    ReportItemStatusType lStatusType = this.ItemStatus.StatusType;
                    //due to legacy reasons the status must be replaced when it's PermanentInfo but must be printed as OneTimeInfo:
                    if (lStatusType == ReportItemStatusType.PermanentInfo && SettingForPrint != null && SettingForPrint.PrintItemStatusPermanentInfoAsOneTimeInfo == true)
                    {
                        lStatusType = ReportItemStatusType.OneTimeInfo;
                    }

                    // A non-blank ItemStatusDisplayName takes priority, so the
                    // PermanentInfo-to-OneTimeInfo remapping above only changes which resource key
                    // is looked up.
                    if (string.IsNullOrWhiteSpace(this.ItemStatus.ItemStatusDisplayName))
                    {
                        // A null culture makes ResourceManager.GetString use the current UI
                        // culture; an explicit print culture lets the report be printed in a
                        // language other than the UI language.
                        CultureInfo lPrintCulture = this.SettingForPrint != null ? this.SettingForPrint.CultureInfoForPrinting : null;
                        switch (lStatusType)
                        {
                            case ReportItemStatusType.Open:
                                lResult = ProLocalization.resMan.GetString("StatusOpen", lPrintCulture);                        
                                break;
                            case ReportItemStatusType.Completed:
                                lResult = ProLocalization.resMan.GetString("StatusCompleted", lPrintCulture);
                                break;
                            case ReportItemStatusType.Deferred:
                                lResult = ProLocalization.resMan.GetString("StatusDeferred", lPrintCulture);
                                break;
                            case ReportItemStatusType.Canceled:
                                lResult = ProLocalization.resMan.GetString("StatusCanceled", lPrintCulture);
                                break;
                            case ReportItemStatusType.InProgress:
                                lResult = ProLocalization.resMan.GetString("StatusInProgress", lPrintCulture);
                                break;
                            case ReportItemStatusType.OneTimeInfo:
                                lResult = ProLocalization.resMan.GetString("StatusOneTimeInfo", lPrintCulture);
                                break;
                            case ReportItemStatusType.PermanentInfo:
                                lResult = ProLocalization.resMan.GetString("StatusPermanentInfo", lPrintCulture);
                                break;
                            case ReportItemStatusType.Resubmission:
                                lResult = ProLocalization.resMan.GetString("StatusResubmission", lPrintCulture);
                                break;
                            // PermanentTemplate uses the key "StatusPermanent", the same key used
                            // in CheckIfStatusTextHasDefaultLocalization. An unlisted type leaves
                            // lResult holding the stored text.
                            case ReportItemStatusType.PermanentTemplate:
                                lResult = ProLocalization.resMan.GetString("StatusPermanent", lPrintCulture);
                                break;
                            default:
                                break;
                        }
                                                
                    }
                    else
                    {
                        lResult = this.ItemStatus.ItemStatusDisplayName;
                    }

                    
                }

                return lResult;
            }
        }

        /// <summary>
        /// checks if a Status is one of the default ones, in this case the statusText is null because it is recalculated during build time. Parameters are the reportitemstatustype but alse the displayname of
        /// the customized status
        /// </summary>
        /// <param name="aStatusText"></param>
        /// <param name="aType"></param>
        /// <returns></returns>
        private static bool CheckIfStatusTextHasDefaultLocalization(string aStatusText, ReportItemStatusType aType)
        {
            // Blank text counts as default and returns true without any resource lookup. Otherwise
            // the text is compared against the standard name in German, English and French only.
            // For an Open status, text equal to the English "StatusOpen" resource returns true,
            // while a free text like "Waiting for supplier" returns false. A status type not in
            // the switch leaves all three names empty, so any non-blank text returns false.
            bool lResult = true;

            if (!string.IsNullOrWhiteSpace(aStatusText))
            {
                string sDe = string.Empty;
                string sEn = string.Empty;
                string sFr = string.Empty;

                // These cultures are constructed and up to three resource lookups are made on
                // every call, and that happens each time StatusText_FormattedForReport is read
                // while the stored text is non-blank.
                CultureInfo ciDe = new CultureInfo("de");
                CultureInfo ciEn = new CultureInfo("en");
                CultureInfo ciFr = new CultureInfo("fr");

                switch (aType)
                {
                    case ReportItemStatusType.Open:
                        //the display value for a standard status is always the status name translated with a standarf translator
                        sDe = ProLocalization.resMan.GetString("StatusOpen", ciDe);
                        sEn = ProLocalization.resMan.GetString("StatusOpen", ciEn);
                        sFr = ProLocalization.resMan.GetString("StatusOpen", ciFr);
                        break;
                    case ReportItemStatusType.Completed:
                        sDe = ProLocalization.resMan.GetString("StatusCompleted", ciDe);
                        sEn = ProLocalization.resMan.GetString("StatusCompleted", ciEn);
                        sFr = ProLocalization.resMan.GetString("StatusCompleted", ciFr);
                        break;
                    case ReportItemStatusType.Deferred:
                        sDe = ProLocalization.resMan.GetString("StatusDeferred", ciDe);
                        sEn = ProLocalization.resMan.GetString("StatusDeferred", ciEn);
                        sFr = ProLocalization.resMan.GetString("StatusDeferred", ciFr);
                        break;
                    case ReportItemStatusType.Canceled:
                        sDe = ProLocalization.resMan.GetString("StatusCanceled", ciDe);
                        sEn = ProLocalization.resMan.GetString("StatusCanceled", ciEn);
                        sFr = ProLocalization.resMan.GetString("StatusCanceled", ciFr);
                        break;
                    case ReportItemStatusType.InProgress:
                        sDe = ProLocalization.resMan.GetString("StatusInProgress", ciDe);
                        sEn = ProLocalization.resMan.GetString("StatusInProgress", ciEn);
                        sFr = ProLocalization.resMan.GetString("StatusInProgress", ciFr);
                        break;
                    case ReportItemStatusType.OneTimeInfo:
                        sDe = ProLocalization.resMan.GetString("StatusOneTimeInfo", ciDe);
                        sEn = ProLocalization.resMan.GetString("StatusOneTimeInfo", ciEn);
                        sFr = ProLocalization.resMan.GetString("StatusOneTimeInfo", ciFr);
                        break;
                    case ReportItemStatusType.PermanentInfo:
                        sDe = ProLocalization.resMan.GetString("StatusPermanentInfo", ciDe);
                        sEn = ProLocalization.resMan.GetString("StatusPermanentInfo", ciEn);
                        sFr = ProLocalization.resMan.GetString("StatusPermanentInfo", ciFr);
                        break;
                    case ReportItemStatusType.Resubmission:
                        sDe = ProLocalization.resMan.GetString("StatusResubmission", ciDe);
                        sEn = ProLocalization.resMan.GetString("StatusResubmission", ciEn);
                        sFr = ProLocalization.resMan.GetString("StatusResubmission", ciFr);
                        break;
                    case ReportItemStatusType.PermanentTemplate:
                        sDe = ProLocalization.resMan.GetString("StatusPermanent", ciDe);
                        sEn = ProLocalization.resMan.GetString("StatusPermanent", ciEn);
                        sFr = ProLocalization.resMan.GetString("StatusPermanent", ciFr);
                        break;
                }

                // String == is an ordinal, case-sensitive comparison, so "open" does not match
                // "Open" and is treated as custom text.
                if (aStatusText == sDe || aStatusText == sEn || aStatusText == sFr)
                {
                    lResult = true;
                }
                else
                {
                    lResult = false;
                }
            
            }

            return lResult;
        }

        /// <summary>
        /// Joins the resolved status text with the optional date suffix, e.g. "Completed" plus "
        /// &lt;date&gt;". With no date, only the status text is returned.
        /// </summary>
        public string StatusTextAndDate_FormattedForReport
        {
            get
            {
                string lResult = this.StatusText_FormattedForReport;
                string lStatusDate = this.StatusDate_FormattedForReport;
                if (!string.IsNullOrWhiteSpace(lStatusDate))
                {
                    lResult += lStatusDate;
                }
                return lResult;
            }
        }

        /// <summary>
        /// Resolves the root item as RootID when set, or else this item's own ID (a root is its own
        /// root). It then loads that item with TaskItem.Project eagerly included and stores its
        /// TaskItem. With aAsNoTracking, the loaded entities are not attached to the context's
        /// change tracker. Any exception is logged at Critical level and swallowed, leaving the
        /// previous linked task unchanged.
        /// </summary>
        public void LoadLinkedRootTask(CurrentUserEnvironment aEnvironment, Entities aContext, bool aAsNoTracking = false)
        {
            try
            {
                // Example: a sub-item with RootID 40 loads item 40's task, and item 40 itself,
                // with RootID null, also loads its own task.
                int lRootId = this.RootID != null ? this.RootID.Value : this.ReportItemID;
                ReportItem lHelper = null;

                if (aAsNoTracking)
                {
                    lHelper = aContext.ReportItems.AsNoTracking().Include(s => s.TaskItem.Project).FirstOrDefault(s => s.ReportItemID == lRootId);
                }
                else
                {
                    lHelper = aContext.ReportItems.Include(s => s.TaskItem.Project).FirstOrDefault(s => s.ReportItemID == lRootId);
                }

                // This may store null when the root item has no task, which makes TaskIsLinked
                // false and LinkedTaskDisplayName "-".
                _linkedRootTaskItem = lHelper.TaskItem;

            }
            catch (Exception ex)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, this, "Could not load Linked RootTask.", ex);
            }
        }

        /// <summary>
        /// The setter lets callers supply a task without a database query. TaskIsLinked,
        /// LinkedRootTaskItemID and LinkedTaskDisplayName all read the same backing field.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public TaskItem LinkedRootTaskItem
        {
            get { return _linkedRootTaskItem; }
            set { _linkedRootTaskItem = value; }
        }


        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public int? LinkedRootTaskItemID
        {
            get {
                int? lResult = null;
                if (_linkedRootTaskItem != null)
                {
                    lResult = _linkedRootTaskItem.TaskItemID;
                }

                return lResult; 
            }
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool TaskIsLinked
        {
            get
            {
                return _linkedRootTaskItem != null;
            }
        }


        
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string LinkedTaskDisplayName
        {
            
            get {
                if (_linkedRootTaskItem == null)
                {
                    // "-" is shown as a placeholder when no task is linked.
                    return "-"; ;
                }

                return _linkedRootTaskItem.DisplayCode;  
            }
          
        }

        /// <summary>
        /// Not persisted; it stays null until something assigns it.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public Dictionary<string, string> HistoricContentTextByReportCode { get; set; }

        /// <summary>
        /// An item whose Report is not loaded is reported as not read-only.
        /// </summary>
        [NotMapped]
        public bool ExportedReadOnly {
            get {
                if (this.Report == null)
                {
                    return false;
                }
                return this.Report.ExportedReadOnly;
            }
        }


        /// <summary>
        /// A new AttributeValueCollection is built on every read, wrapping the backing attribute
        /// list together with this item's ID and ProjectID, so any state stored on a previous
        /// wrapper instance is not carried over. The TypeConverter attribute controls how the
        /// property grid shows the value.
        /// </summary>
        [NotMapped]
        [LocalDisplayName("ReportItemAttributes")]
        [LocalDescription("DescriptReportItemAttributes")]
        [TypeConverter(typeof(AttributeValueCollectionConverter))]
        public virtual AttributeValueCollection AttributeValuesForPropertyGrid
        {
            get {
                return new AttributeValueCollection(this._reportItemAttributeValues, this.ReportItemID, this.ProjectID);
            }
        }

        /// <summary>
        /// Together with TypeForPropertyGrid, this identifies the owning entity for the
        /// IUsableByPropertyGrid contract: this item's ID and the fixed ReportItem type.
        /// </summary>
        [NotMapped]
        public virtual int IdForPropertyGrid
        {
            get {
                return this.ReportItemID;
            }
        }


        [NotMapped]
        public virtual AttributeValueCollectionType TypeForPropertyGrid
        {
            
            get {
                return AttributeValueCollectionType.ReportItem;
            }
        }


        /// <summary>
        /// Anything that formats the item through ToString shows ReportItemShort, not the code.
        /// </summary>
        public override string ToString()
        {
            return this.ReportItemShort;
        }

        /// <summary>
        /// gets the parent ProjectID
        /// </summary>
        /// <returns></returns>
        [NotMapped]
        public int ProjectID
        {

            // Returns -1 as a sentinel when Report is not loaded; that value also flows into
            // AttributeValuesForPropertyGrid.
            get
            {
                if (this.Report != null)
                {
                    return this.Report.ProjectID;
                }
                return -1;
            }
        }


        /// <summary>
        /// Returns the highest code among the report's top-level root items, skipping codes that
        /// contain a dot. Max compares strings, so the result follows string ordering rather than
        /// numeric ordering. Returns null when no qualifying code exists.
        /// </summary>
        public static string GetCurrentLastItemCode(int aReportID,Entities aContext)
        {
            List<string> lRejectedCodes = new List<string>();
            
            string lResult = "";

            // The initial "" only forces the first pass. Each pass excludes every code already
            // returned, and the loop continues while the newest result is empty or dotted.
            // Example: codes "1", "2" and "2.1" give "2.1" (rejected) and then "2".
            while (lResult != null && (lResult == "" || lResult.Contains(".")))
            {
                lResult = aContext.ReportItems.Where(p => p.ReportID == aReportID && p.ParentReportItemID == null && p.IsRoot == true &&
                                               !lRejectedCodes.Contains(p.ReportItemCode)).Max(p => p.ReportItemCode);

                // When Max returns null, null is added here, and the while condition then ends the
                // loop.
                lRejectedCodes.Add(lResult);
            }

            return lResult;
        }



        /// <summary>
        /// Finds the parent's root, gathers the IDs of every item in that root's tree, and returns
        /// the highest dotted code among children of any of those items. Example: children "3.1"
        /// and "3.2" give "3.2". With no dotted children, the result is the parent's own code plus
        /// ".0", e.g. "3.0". Max is a string comparison.
        /// </summary>
        public static string GetCurrentLastSubReportItemCode(int aParentReportItemId, Entities aContext) {

            string lResult = "";

            ReportItem lParent = aContext.ReportItems.FirstOrDefault(x => x.ReportItemID == aParentReportItemId);

            // A root item is its own tree root; any other item points to its root through RootID.
            int? lRootParentIDToSearch = (lParent.IsRoot) ? lParent.ReportItemID : lParent.RootID;

            // This stays an IQueryable and is composed into the next query as a subquery, so the
            // Contains filter runs in the database in a single round trip.
            var ListOfParentsIDs = aContext.ReportItems.Where(x => x.RootID == lRootParentIDToSearch || x.ReportItemID == lRootParentIDToSearch).Select(s => s.ReportItemID);
            List<string> lChildsCodeList = aContext.ReportItems
                .Where(s => s.ParentReportItemID.HasValue && ListOfParentsIDs.Contains(s.ParentReportItemID.Value) && s.ReportItemCode.Contains("."))
                                                                            .Select(s => s.ReportItemCode).ToList();

            if (lChildsCodeList.Any())
            {
                lResult = lChildsCodeList.Max();
            }
            else {

                // Re-reads the parent by ID to get its code; lParent above already holds the same
                // row.
                lResult = aContext.ReportItems.FirstOrDefault(p => p.ReportItemID == aParentReportItemId).ReportItemCode;
                lResult = lResult + ".0";

            }
            return lResult;
            
        }
        

        /// <summary>
        /// Reads without change tracking. First throws InvalidOperationException when no item has
        /// this ID, rather than returning null.
        /// </summary>
        public static string GetReportItemCode(int aReportItemId, Gartetix.GartetixX.Data.Entities aContext)
        {
            return aContext.ReportItems.AsNoTracking().First(p => p.ReportItemID == aReportItemId).ReportItemCode;
        }


        /// <summary>
        /// Only a positive parent ID counts; a null or zero ParentReportItemID is treated as a
        /// top-level item.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool BindingIsSubReportItem
        {
            get
            {
                if (this.ParentReportItemID != null && this.ParentReportItemID > 0)
                {
                    return true;
                }
                return false;
            }

        }


        /// <summary>
        /// Plain stored flag with no derivation here; it holds whatever the binding code last
        /// assigned, and BindingIsLastChild below works the same way.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool BindingIsParentItem
        {
            get
            {
                return this._bindingIsParentItem;
            }
            set
            {
                this._bindingIsParentItem = value;
            }

        }


        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool BindingIsLastChild
        {
            get
            {
                return this._bindingIsLastChild;
            }
            set
            {
                this._bindingIsLastChild = value;
            }

        }


        /// <summary>
        /// True only for a top-level item with a loaded ItemStatus whose type is not Deferred,
        /// Resubmission, OneTimeInfo or PermanentTemplate. A null ItemStatus gives false.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool BindingItemCanSupportSubReportItems
        {
            get
            {
                ReportItemStatusType[] lNotAllowedStatus = new ReportItemStatusType[] { ReportItemStatusType.Deferred, ReportItemStatusType.Resubmission, ReportItemStatusType.OneTimeInfo, ReportItemStatusType.PermanentTemplate };

                //Subitems (also ein Items mit einer ParentItemID können NIE 'SupportSubReports'
                
                if (this.ItemStatus != null && 
                    lNotAllowedStatus.Contains(this.ItemStatus.StatusType) == false 
                    && this.ParentReportItemID == null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Requires both ParentReportItemID and a loaded ParentReportItem navigation. The status
        /// tested against the excluded list is this item's own ItemStatus, and it must be loaded.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool BindingParentItemCanSupportSubReportItems
        {
            get
            {
                ReportItemStatusType[] lNotAllowedStatus = new ReportItemStatusType[] { ReportItemStatusType.Deferred, ReportItemStatusType.Resubmission, ReportItemStatusType.OneTimeInfo, ReportItemStatusType.PermanentTemplate };

                
                //Wenn das aktuelle Item kein Subitem ist, dann ist auch "BindingParentItemCanSupportSubReportItems" false
                if (this.ParentReportItemID != null &&
                    this.ParentReportItem != null &&
                    this.ItemStatus != null &&
                    lNotAllowedStatus.Contains(this.ItemStatus.StatusType) == false
                   )
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// This and the two flags below are plain, unpersisted booleans that default to false;
        /// nothing in this class sets or reads them.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool InvoldedPreLoaded
        {
            get; set;
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool ImagesPreLoaded
        {
            get; set;
        }

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool DocumentsPreLoaded
        {
            get; set;
        }
      
        /// <summary>
        /// Marked for JSON output even though it is computed. Example: ReportCode "R12" and
        /// ReportItemCode "3" give "R12.3". String concatenation treats null as empty, so a missing
        /// report code gives ".3".
        /// </summary>
        [NotMapped]
        [JsonProperty]
        public string ReportAndReportItemCode {
            get {
                return this.ReportCode + "." + this.ReportItemCode;
            }
        
        }

        /// <summary>
        /// Readonly, combination between code and title of the item
        /// </summary>
        [NotMapped]
        public string ReportItemCompleteName
        {
            // Example: "R12.3 Roof repair" for ReportAndReportItemCode "R12.3" and ReportItemShort
            // "Roof repair".
            get
            {
                return String.Format("{0} {1}", this.ReportAndReportItemCode, this.ReportItemShort);
            }
        }
    }
}
