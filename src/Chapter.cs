using Newtonsoft.Json;
using GartetixLanguageConstants;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

/// Documentation of Class
/// <summary>
/// 	Right Column = Actual value
/// 1st:	8.1		8.5
/// 2nd:	8.1.1	8.6
/// 3rd:	8.1.1.1	8.9
/// 4th:	8.1.1.2	8.16
/// 5th:	8.1.1.3	8.17
/// 6th:	8.1.2	8.8
/// 7th:	8.1.3	8.7
/// 8th:	8.2		8.18
/// 9th:	8.3		8.14
/// </summary>
/// 
/// 
namespace Gartetix.GartetixX.Data {
    public class Chapter : ModelBase {

        [NotMapped]
        public static readonly string[] CacheRelevancyStatements = {
	                @"SELECT * FROM Chapters 
	                JOIN ReportCollections ON ReportCollections.ReportCollectionID = Chapters.ReportCollectionID
	                JOIN ReportCollectionSettings ON ReportCollectionSettings.ReportCollectionSettingID = ReportCollections.ReportCollectionID
	                JOIN TemplateChapters ON TemplateChapters.TemplateChapterID = ReportCollectionSettings.TemplateChapterID
                WHERE Chapters.ChapterID = {0} AND (
	                Chapters.CacheLastRedrawDate > {1} OR
	                ReportCollections.CacheLastRedrawDate > {1} OR
	                ReportCollectionSettings.CacheLastRedrawDate > {1} OR
	                TemplateChapters.CacheLastRedrawDate > {1});"
        };

		[Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int ChapterID { get; set; }

        [NotMapped]
        [JsonProperty(nameof(Chapter.ChapterID))]
        public override int ID => ChapterID;

        [LocalDisplayName(nameof(Res.ChapterLongName))]
        [LocalDescription(nameof(Res.DescriptChapterLongName))]
        [Column(TypeName = "nvarchar")]
        [JsonProperty]
        public string ChapterLong { get; set; }

        [LocalDisplayName(nameof(Res.ChapterShortName))]
        [LocalDescription(nameof(Res.DescriptChapterShortName))]
        [Column(TypeName = "nvarchar")]
        [Index]
        [JsonProperty]
        public string ChapterShort { get; set; }

        [NotMapped]
        public string ChapterComplete {
            get {
                if (String.IsNullOrWhiteSpace(this.ChapterLong)) {
                    return String.Format("({0})", this.ChapterShort);
                }
                return String.Format("({0}) {1}", this.ChapterShort, this.ChapterLong);
            }
        }

        [NotMapped]
        public string ChapterCompleteWOBrackets {
            get {
                if (String.IsNullOrWhiteSpace(this.ChapterLong)) {
                    return String.Format("{0}", this.ChapterShort);
                }
                return String.Format("{0} {1}", this.ChapterShort, this.ChapterLong);
            }
        }

        [NotMapped]
        public bool IsSubChapter {
            get {
                return this.ParentChapterID != null && this.ParentChapterID > 0;
            }
        }

        public int? ParentChapterID { get; set; }

        [ForeignKey("ParentChapterID")]
        public Chapter ParentChapter { get; set; }

        /// <summary>
        /// Hint: ICollection instead of List because Entity then throws Exception as only virtual collections are really lazy loaded.
        /// We want to be totally safe here, so that the Chapter information is there when we need it.
        /// </summary>
        private ICollection<Chapter> _childChapters;

        /// <summary>
        /// Hint: ICollection instead of List because Entity then throws Exception as only virtual collections are really lazy loaded.
        /// We want to be totally safe here, so that the Chapter information is there when we need it.
        /// </summary>
        [InverseProperty(nameof(Chapter.ParentChapter))]
        public virtual ICollection<Chapter> ChildChapters {
            get { return this._childChapters ?? (this._childChapters = new HashSet<Chapter>()); }
            set { this._childChapters = value; }
        }

        /// <summary>
        /// Parent ReportCollection in which the chapter was originally created
        /// For easier selection on Front end side - when Chapter etc are selected out of the box or Sub ReportCollections are checked
        /// </summary>
        public int ReportCollectionID { get; set; }

        /// <summary>
        /// Parent ReportCollection in which the chapter was originally created
        /// For easier selection on Front end side - when Chapter etc are selected out of the box or Sub ReportCollections are checked
        /// </summary>
        public ReportCollection ReportCollection { get; set; }

        /// <summary>
        /// Hint: ICollection instead of List because Entity then throws Exception as only virtual collections are really lazy loaded.
        /// We want to be totally safe here, so that the ReportItem information is there when we need it.
        /// </summary>
        private ICollection<ReportItem> _reportItems;

        /// <summary>
        /// Hint: ICollection instead of List because Entity then throws Exception as only virtual collections are really lazy loaded.
        /// We want to be totally safe here, so that the ReportItem information is there when we need it.
        /// </summary>
        [InverseProperty(nameof(ReportItem.Chapter))]
        public virtual ICollection<ReportItem> ReportItems {
            get { return this._reportItems ?? (this._reportItems = new HashSet<ReportItem>()); }
            set { this._reportItems = value; }
        }

        /// <summary>
        /// Usefull for debugging.
        /// Show value in Watch...
        /// </summary>
        public override string ToString() {
            return this.ChapterComplete;
        }

        public bool IsArchived { get; set; }

        [NotMapped]
        private int? _chapterLevel;

        [NotMapped]
        public int ChapterLevel_ForReporting;

        [NotMapped]
        public List<int> ItemIdsInChapter;

        [NotMapped]
        public bool ChapterHasContent;

        [NotMapped]
        public bool ChapterHasInvisibleContent;

        [NotMapped]
        public int? ChapterLevel {
            get { return this._chapterLevel; }
            set { this._chapterLevel = value; }
        }

        /// <summary>
        /// 1 to Start with
        /// Throws an exception, if a circular dependence in Chapters is detected (e.g. child chapter is a parent chapter).
        /// The level is capped at 9.
        /// </summary>
        /// <param name="aContext"></param>
        /// <param name="aAlreadyIteratedParentIds"></param>
        /// <returns></returns>
        public int GetChapterLevel(Entities aContext, List<int?> aAlreadyIteratedParentIds = null) {
            bool localContext = aContext == null;
            var localChapterLevel = 1; //minimum chapter level. Level 0 is reserved for ReportCollection level.
            if (this.ChapterID > 0)
            {
                if (aContext == null) {
                    aContext = CurrentState.GetDefaultEntities();
                }
                //retrieve parentChapter if needed, from context only
                if (aAlreadyIteratedParentIds == null) {
                    aAlreadyIteratedParentIds = new List<int?>();
                }
                if (aAlreadyIteratedParentIds.Contains(this.ParentChapterID)) {
                    throw new Exception($"Circular Chapter dependence detected. Childchapter is Parent of Chapter. Last Chapter in Parent-/Child-Chain:{this.ChapterComplete} ID:{(this.ParentChapterID != null ? this.ParentChapterID.Value.ToString() : "NULL")}");
                }
                aAlreadyIteratedParentIds.Add(this.ParentChapterID);
                if (this.ParentChapterID != null) {
                    if (this.ParentChapter == null) {
                        if (localContext) {
                            this.ParentChapter = aContext.Chapters.Find(this.ParentChapterID.Value);
                        } else {
                            this.LoadParentChapters(aContext);
                        }
                    }
                    if (this.ParentChapter != null && localChapterLevel <= 9) {
                        localChapterLevel = this.ParentChapter.GetChapterLevel(aContext, aAlreadyIteratedParentIds) + 1;
                    }
                }
            }
            else
            {
                localChapterLevel = 0;
            }
            if (localContext && aContext != null) {
                aContext.Dispose();
            }
            this.ChapterLevel = (localChapterLevel <= 9 ? localChapterLevel : 9);
            return (int)this.ChapterLevel;
        }

        /// <summary>
        /// Help function of GetChapterLevel... Simple if dependance to Chapter Sorting Number
        /// </summary>
        /// <param name="aContext"></param>
        /// <returns></returns>
        internal int GetChapterLevelSortingNumber(Entities aContext) {
            int result = 1;
            if (aContext != null)
            {
                List<Chapter> chapterList = aContext.Chapters.Where(c => c.ParentChapterID == ParentChapterID).OrderBy(c => c.SortingNumber).ToList();
                Chapter myLocalEquivalent = chapterList.FirstOrDefault(c => c.ChapterID == ChapterID);

                result = chapterList.IndexOf(myLocalEquivalent);
            }
            else {
                using (Entities entities = CurrentState.GetDefaultEntities()) {
                    List<Chapter> chapterList = entities.Chapters.Where(c => c.ParentChapterID == ParentChapterID).OrderBy(c => c.SortingNumber).ToList();
                    Chapter myLocalEquivalent = chapterList.FirstOrDefault(c => c.ChapterID == ChapterID);

                    result = chapterList.IndexOf(myLocalEquivalent);
                }
            }
            return result;
        }

        /// <summary>
        /// Check including subchapters, if reportitems exists for the desired report
        /// </summary>
        /// <param name="aContext"></param>
        /// <param name="aReportId"></param>
        /// <returns></returns>
        public bool CheckIfChapterHasReportItemContentInReport(Entities aContext, int aReportId, bool aDeepCheck = true) {

            bool result = false;
            string reportCode = aContext.Reports.AsNoTracking().FirstOrDefault(s => s.ReportID == aReportId).ReportCode;

            //Direct query important for automatic rendering processes
            //Firstly, we just check for reportitems, which are not complete revisions
            if (aContext.ReportItems
                .AsNoTracking()
                .Any(s =>
                    s.ChapterID == ChapterID
                    && s.Report.ReportCode.CompareTo(reportCode) == 0
                    && s.NotPrintWholeItem == false
                    && s.ChangesWereMade
                    && ((s.HistoricItemIdsToNotBePrintedAsString != null && !("," + s.HistoricItemIdsToNotBePrintedAsString + ",").Contains("," + s.ReportItemID.ToString() + ",")) || s.HistoricItemIdsToNotBePrintedAsString == null)
                    )
                ) 
            {
                result = true;
            }
            // secondly, we check for complete old, revised items. 
            if (result == false && aDeepCheck == true) {
                var reportItemList = aContext.ReportItems
                    .AsNoTracking()
                    .Where(s =>
                            s.ChapterID == ChapterID
                            && s.RootID != null
                            && !s.NotPrintWholeItem
                            && s.Report.ReportCode.CompareTo(reportCode) == 0
                    ).ToList();

                ReportCollectionSetting rcSetting = null;
                if (reportItemList.Any()) {
                    var report = aContext.Reports.Include(s => s.ReportCollection.ReportCollectionSetting).FirstOrDefault(s => s.ReportID == aReportId);
                    rcSetting = report.ReportCollection.ReportCollectionSetting;
                }

                foreach (var lReportItem in reportItemList) {

                    HashSet<int> lDoNotPrintList = lReportItem.HistoricItemIdsNotToBePrinted;

                    //Not much text overhead. difference through text, which is avoided in rendering
                    if (rcSetting.PrintOnlyItemsWithContentOrDifferencesInInvolvedEmployees) {

                        result = aContext.ReportItems.AsNoTracking().Any(s => (s.RootID == lReportItem.RootID || s.ReportItemID == lReportItem.RootID)
                                                                                                && s.Report.ReportCode.CompareTo(reportCode) < 0
                                                                                                && !lDoNotPrintList.Contains(s.ReportItemID)
                                                                                                && s.ChangesWereMade
                        );
                    }
                    //Not much text overhead, because older revisions do not exist in predecessors
                    else {
                        result = aContext.ReportItems.AsNoTracking().Any(s => (s.RootID == lReportItem.RootID || s.ReportItemID == lReportItem.RootID)
                                                                                                && s.Report.ReportCode.CompareTo(reportCode) < 0
                                                                                                && !lDoNotPrintList.Contains(s.ReportItemID)
                        );
                    }

                    if (result) {
                        result = true;
                        break;
                    }
                    lDoNotPrintList = null;
                }
            }

            if (result == false) {
                foreach (var c in this.ChildChapters) {
                    result = c.CheckIfChapterHasReportItemContentInReport(aContext, aReportId);
                    if (result) {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// This is used in ReportCollectionEditor, where invisible texts are allowed to be shown.
        /// </summary>
        /// <param name="aContext"></param>
        /// <param name="aReportID"></param>
        /// <returns></returns>
        public bool CheckIfChapterHasInvisibleReportItemContentInReport(Entities aContext, int aReportID) {

            bool result = false;
            string reportCode = aContext.Reports.FirstOrDefault((s) => s.ReportID == aReportID).ReportCode;

            if (aContext.ReportItems.Any(s => s.ChapterID == this.ChapterID && s.Report.ReportCode.CompareTo(reportCode) == 0)) {
                return true;
            }
            foreach (var c in this.ChildChapters) {
                result = c.CheckIfChapterHasInvisibleReportItemContentInReport(aContext, aReportID);
                if (result) {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Simple check, if chapter has content by chapter - Filtering bevorzugt benutzen, hohe Performance Einbußen
        /// </summary>
        /// <param name="aChapterIdList"></param>
        /// <returns></returns>
        internal bool CheckIfChapterHasContentByChapterIdList(HashSet<int> aChapterIdList) {

            if (aChapterIdList.Contains(this.ChapterID)) {
                return true;
            }
            foreach (var c in this.ChildChapters) {
                if (c.CheckIfChapterHasContentByChapterIdList(aChapterIdList)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This does not load parent chapters after load.
        /// If set with Context.Entry().Reference().Load() - the independet property of the parent might not match the FK assignement next to the chapter list
        /// For this reason, we call LoadParentChapters() after the initial load load, so that this hiarachite makes sense
        /// similar, Context.Entry().Collection().Load() should not be use, as the chapter tree would be non existent. 
        /// Common diagnosis of this error is that Chapters.parentchapter return NULL in direct Parent and look for ParentChapter in second and so on.
        /// </summary>
        /// <param name="aContext"></param>
        public void LoadParentChapters(Entities aContext) {
            if (this.ParentChapterID != null && this.ParentChapter == null) {
                aContext.Entry(this).Reference(s => s.ParentChapter).Load();
            }
            if (this.ParentChapter != null) {
                if (this.ParentChapter.ParentChapterID != null) {
                    this.ParentChapter.LoadParentChapters(aContext);
                }
            }
        }

        /// <summary>
        /// Display name for typedown
        /// </summary>
        [NotMapped]
        public override string DisplayName {
            get { return this.ChapterComplete; }
        }

        /// <summary>
        /// Display name for typedown
        /// </summary>
        [NotMapped]
        public override string FilterDisplayName {
            get { return this.DisplayName.ToLower(); }
        }

        /// <summary>
        /// List of linked ids to show in the filter (the parent chapter)
        /// </summary>
        public override List<int> FilterPropertyLinkedIdsToShow {
            get {
                var linkedIDs = new List<int>();
                if (this.ParentChapterID != null) {
                    linkedIDs.Add(this.ParentChapterID.Value);
                }
                return linkedIDs;
            }
        }

        public override EntityModelType FilterPropertyAdditionalEntityInformation {
            get { return EntityModelType.Chapter; }
        }

        /// <summary>
        /// Collection Short
        /// </summary>
        [NotMapped]
        public override string FilterPropertyOne {
            get {
                if (this.ReportCollection == null) {
                    return String.Empty;
                }
                return this.ReportCollection.CollectionShort.ToLower();
            }
        }

        /// <summary>
        /// Project Short
        /// </summary>
        [NotMapped]
        public override string FilterPropertyTwo {
            get {
                if (this.ReportCollection == null || this.ReportCollection.Folder == null || this.ReportCollection.Folder.Project == null) {
                    return String.Empty;
                }
                return this.ReportCollection.Folder.Project.ProjectShort.ToLower();
            }
        }

        /// <summary>
        /// Not mapped property (changes show up in Kapitelliste (Chapter List) etc. before save is triggered
        /// </summary>
        [NotMapped]
        public string NotMappedModifiedChapterShort {
            get; set;
        }

        /// <summary>
        /// Not mapped property (changes show up in Kapitelliste (Chapter List) etc. before save is triggered
        /// </summary>
        [NotMapped]
        public string NotMappedModifiedChapterLong {
            get; set;
        }

        /// <summary>
        /// Not mapped property (Helpful Property for BindingList - know, where the BindingList was needed (and which is currently active report)
        /// </summary>
        [NotMapped]
        public int? ReportIdForReportItemBindingList {
            get; set;
        }

        /// <summary>
        /// BindingList - Bindinglist is updated on side
        /// </summary>
        [NotMapped]
        public BindingList<ReportItem> BindingListReportItems {
            get {
                if (this.ReportIdForReportItemBindingList != null) {
                    return new BindingList<ReportItem>(ReportItems.Where(s => s.ParentReportItemID == null && s.ReportID == ReportIdForReportItemBindingList.Value).OrderBy(s => s.ReportItemCode).ToList());
                }
                else {
                    return new BindingList<ReportItem>(ReportItems.Where(s => s.ParentReportItemID == null).OrderBy(s => s.ReportItemCode).ToList());
                }
            }
        }

        ///用 符號: .,:;- 來收集字母
        ///Feature = 旧章号的下一个默认是新章号 [for Chapters] 8.2.1 -> 8.2.2 
        ///Feature = 旧章号的下一个默认是新章号 [for Chapters] 8.2.0 -> 8.2.1 
        ///結論: 分類號碼以這個判斷

        /// <summary>
        /// Used in Chapter and in Komponente
        /// </summary>
        /// <param name="aCurrentShort"></param>
        /// <returns></returns>
        public static string GenerateNextShortFrom(string aCurrentShort) {
            string result = aCurrentShort;

            var preSplicePattern = @"^([\D]*)((\d+)(\s*[\.,:;\-\s]\s*(\d+))*)([\D]*)$";

            var mr = Regex.Match(aCurrentShort, preSplicePattern);
            if (mr.Success) {

                //Pay attention Example like 7.a

                if (mr.Groups[5].Value.Length > 0) //Means it has more than one number part
                {
                    var lastNumber = mr.Groups[5].Value.ToString();
                    var newnumber = (int.Parse(lastNumber) + 1);
                    
                    var newNumberString = newnumber.ToString();
                    while (newNumberString.Length < lastNumber.Length)
                    {
                        newNumberString = "0" + newNumberString;
                    }

                    result = mr.Groups[1].ToString() + mr.Groups[3].ToString();
                    for (var i = 0; i < mr.Groups[4].Captures.Count; i++) {

                        if (i == mr.Groups[4].Captures.Count - 1) {
                            var szLastChapterInfoEntry = mr.Groups[4].Captures[i].ToString();
                            var szLastChapterInfoEntriesNumber = mr.Groups[5].Captures[i].ToString();
                            result += szLastChapterInfoEntry.Substring(0, szLastChapterInfoEntry.Length - szLastChapterInfoEntriesNumber.Length) + newNumberString;
                        }
                        else 
                        { //add 
                            result += mr.Groups[4].Captures[i].ToString();
                        }
                    }
                }
                else 
                {
                    var lastNumber = mr.Groups[3].Value.ToString();
                    var newnumber = (int.Parse(lastNumber) + 1);
                    var newNumberString = newnumber.ToString();

                    while (newNumberString.Length < lastNumber.Length)
                    {
                        newNumberString = "0" + newNumberString;
                    }

                    result = mr.Groups[1].ToString() + newNumberString;
                    
                }
                
                result += mr.Groups[6].ToString();
            }

            return result;
        }

        /// <summary>
        /// LocalDisplayNameAttribute Example
        /// </summary>
        private class LocalDisplayName : DisplayNameAttribute {
            public override string DisplayName {
                get {
                    return ProLocalization.resMan.GetString(this.DisplayNameValue);

                }
            }
            public LocalDisplayName(string resxString) {
                this.DisplayNameValue = resxString;
            }
        }

        /// <summary>
        /// LocalDescriptionAttribute Example
        /// </summary>
        private class LocalDescription : DescriptionAttribute {
            public override string Description {
                get {
                    return ProLocalization.resMan.GetString(this.DescriptionValue);
                }
            }
            public LocalDescription(string resxString) {
                this.DescriptionValue = resxString;
            }
        }
    }
}
