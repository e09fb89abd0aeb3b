/*
 * Builds a new, unsaved report item inside a target report from an existing item, copying only the
 * parts that the caller switches on. The source is read without change tracking. The copy then
 * gets a top-level code and a sorting number derived from what is already saved in the target
 * report. Its content, comment and free text are merged from the source and, optionally, from its
 * earlier versions in older reports, each preceded by a small italic header line produced with a
 * temporary rich edit control. Involved entities, chapter, attributes and status are then
 * re-pointed to matching records in the target project or collection by short name, documents and
 * images go through separate copy helpers, and the listed child items are copied by calling the
 * same method again and hung under the new item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Entity;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.EntityLogging;
using Gartetix.GartetixX.Tools;

using DevExpress.XtraRichEdit;
using System.Globalization;
using DevExpress.XtraRichEdit.API.Native;

namespace Gartetix.GartetixX.Data
{
    public partial class ReportItem
    {
        #region deep copy
        /// <summary>
        /// Returns the new item graph; the caller attaches it to aContext.
        /// aSourceReportItemChildItemIDs names the children to copy beneath it, and each child is
        /// copied with an empty child list, so only one level below the given item is reproduced.
        /// The Boolean flags decide which parts are copied and which header details are written
        /// into the merged texts. aReportItemStatus picks how the status is mapped. Any exception
        /// yields null rather than a partial item.
        /// </summary>
        public static ReportItem ReportItemDeepCopy(
            CurrentUserEnvironment aEnvironment,
            int aSourceReportItemID,
            List<int> aSourceReportItemChildItemIDs,
            int aTargetReportId,
            Boolean aCompleteHistory,
            Boolean aProjectShortName,
            Boolean aReportCollectionShortName,
            Boolean aReportCode,
            Boolean aReportMeetingDate,
            Boolean aOldReportItemCode,
            Boolean aReportItemShortName,
            Boolean aRTFContent,
            Boolean aRTFComment,
            Boolean aRTFFreeText,
            Boolean aChapters,
            Boolean aImages,
            Boolean aDocuments,
            Boolean aAttributes,
            ReportItemImportStatus aReportItemStatus,
            Entities aContext,
            Boolean aAddReportItemLog
            )
        {
            // Everything, including the recursive child copies, runs inside this try. A failure
            // anywhere is logged once at the catch below and turns the whole result into null.
            try
            {
                // The instance is created before the source lookup and returned at the end either
                // way. An unknown aSourceReportItemID therefore produces a blank ReportItem, not
                // null.
                ReportItem lCopyReportItem = new ReportItem();
                //prüfen ob Entity vorhanden ist
                ReportItem lSourceReportItem = aContext.ReportItems.AsNoTracking()
                        .Include(s => s.ParentReportItem.Report)
                        .Include(s => s.Root.Report)
                        .Include(s => s.Report.ReportCollection.Folder)
                        .Include(s => s.ParentReportItem.Root.Report)
                        .FirstOrDefault(s => s.ReportItemID == aSourceReportItemID);

                // With no source found, all copying is skipped and the blank item from above is
                // returned.
                if (lSourceReportItem != null)
                {
                    // The target report's collection supplies the header font and, through its
                    // folder, the target project ID. The project ID is needed later to remap
                    // employees, groups and attributes. An unknown aTargetReportId makes Find
                    // return null, so the next line throws and the method returns null.
                    Report lTargetReport = aContext.Reports.Find(aTargetReportId);
                    String lFontName = aContext.ReportCollectionSettings.Find(lTargetReport.ReportCollectionID).Font_TextAndHeader_FontName;
                    int lTargetProjectId = aContext.Folders.Find(aContext.ReportCollections.Find(lTargetReport.ReportCollectionID).FolderID).ProjectID;

                    // Every copy is marked as root, including the children produced by the
                    // recursive calls further down.
                    lCopyReportItem.IsRoot = true;

                    // Creator and modifier are the current user and the timestamp is local time.
                    // StatusCompletedDate may later reuse this same CreationDate value.
                    lCopyReportItem.CreationDate = DateTime.Now;
                    lCopyReportItem.CreatedByID = aEnvironment.CurrentUser.UserID;
                    lCopyReportItem.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                    lCopyReportItem.ReportID = aTargetReportId;
                    // The copy starts with an empty set, so no source history exclusions carry
                    // over.
                    lCopyReportItem.HistoricItemIdsNotToBePrinted = new HashSet<int>();

                    lCopyReportItem.NotPrintWholeItem = lSourceReportItem.NotPrintWholeItem;
                    lCopyReportItem.UseDayFormat = lSourceReportItem.UseDayFormat;

                    // Collects the codes of the saved top-level root items of the target report.
                    // Because this is a query, items created in the context but not yet saved are
                    // not seen here.
                    List<string> lCodes = aContext.ReportItems.AsNoTracking().Where(x => x.ParentReportItemID == null && x.ReportID == aTargetReportId && x.IsRoot == true).Select(s => s.ReportItemCode).ToList();
                    string lCodeOfMaxValue = null;
                    if (lCodes.Any())
                    {
                        // Codes are left-padded with zeros to a common length so that sorting them
                        // as strings puts the numerically largest last. For example, "9" and "10"
                        // become "09" and "10", and the maximum is "10", not "9".
                        int lMaxLength = lCodes.Max(s => s.Length);

                        for (int i = 0; i < lCodes.Count; i++)
                        {
                            lCodes[i] = lCodes[i].PadLeft(lMaxLength, '0');
                        }

                        // The padded form is kept, so the value handed on may carry leading zeros
                        // the stored code did not have, e.g. "012" when the longest code has three
                        // digits.
                        lCodeOfMaxValue = lCodes.OrderBy(s => s).LastOrDefault();

                    }

                    //copy only the top level code
                    lCopyReportItem.ReportItemCode = lSourceReportItem.ReportItemCode;
                    // Only codes without a dot are renumbered. A dotted code such as "003.02"
                    // keeps the source value here, and a parent copy later rewrites it to match
                    // the parent's new code.
                    if (lSourceReportItem.ReportItemCode.Split(new char[] { '.' }).Length == 1)
                    {
                        if (lCodeOfMaxValue != null)
                        {
                            // The new code is derived from the largest existing code via
                            // StringTools.IncreaseNumericStringByOne, so the copy is appended
                            // after the items already in the report.
                            lCopyReportItem.ReportItemCode = StringTools.IncreaseNumericStringByOne(lCodeOfMaxValue);
                        }
                        else
                        {
                            // When the target report has no root items yet, the first code is 1
                            // padded to the configured digit count. With
                            // NumberOfDigitsForReportItemCode = 3 the format string is "D3",
                            // giving "001".
                            int lNumberOfDigits = aContext.ReportCollectionSettings.Find(lTargetReport.ReportCollectionID).NumberOfDigitsForReportItemCode;
                            lCopyReportItem.ReportItemCode = 1.ToString(("D" + lNumberOfDigits));
                        }
                    }

                    // Only a copy without a parent is given a sorting number here.
                    if (lCopyReportItem.ParentReportItemID == null)
                    {
                        // The sorting number goes one past the highest saved SortingNumber in the
                        // target report. With an existing maximum of 7 the copy gets 8, and an
                        // empty report gives 0.
                        int lTargetSortingNumber = 0;
                        // The Any check comes first because Max over an empty set of ints throws.
                        if (aContext.ReportItems.Any(s => s.ReportID == lCopyReportItem.ReportID))
                        {
                            lTargetSortingNumber = aContext.ReportItems.Where(s => s.ReportID == lCopyReportItem.ReportID).Max(s => s.SortingNumber) + 1;
                        }
                        lCopyReportItem.SortingNumber = lTargetSortingNumber;
                    }

                    // The log entry is attached to the new item and is only persisted when the
                    // caller saves it.
                    if (aAddReportItemLog)
                    {
                        //Log erstellen
                        lCopyReportItem.ReportItemLogs.Add(
                            new ReportItemLog(aEnvironment,
                                                LogModule.ReportItem,
                                                LogMethod.CopyItem,
                                                LogType.Import,
                                                String.Format("{0}:{1} {2}:{3} {4}:{5} {6}:{7}",
                                                    //Copied
                                                    "{0}", aContext.Projects.Find(lSourceReportItem.Report.ReportCollection.Folder.ProjectID).ProjectShort,
                                                    "{1}", aContext.ReportCollections.Find(lSourceReportItem.Report.ReportCollectionID).CollectionShort,
                                                    "{2}", aContext.Reports.Find(lSourceReportItem.ReportID).ReportCode,
                                                    "{3}", lSourceReportItem.ReportAndReportItemCode
                                                    ),
                                                String.Empty, aTargetReportId, String.Empty, aContext
                            ));
                    }

                    //Short name
                    if (aReportItemShortName)
                    {
                        // The short name is copied verbatim; with the flag off the copy keeps
                        // whatever the constructor leaves there.
                        lCopyReportItem.ReportItemShort = lSourceReportItem.ReportItemShort;
                    }


                    //Formatting RTF stuff
                    RichEditControl lRichEdit = new RichEditControl();
                    // The meeting date in each header line uses the target collection's column
                    // date format. If none is configured, it falls back to the short date pattern
                    // of the current UI culture.
                    string lDateFormat = aContext.ReportCollectionSettings.Find(lTargetReport.ReportCollectionID).DateFormatForColumns;
                    if (string.IsNullOrWhiteSpace(lDateFormat))
                    {
                        lDateFormat = CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern;
                    }
                    // lTextHistoryInfo is a scratch buffer that is rebuilt for every header line:
                    // one per text kind and history entry, plus the final "taken from" line.
                    string lTextHistoryInfo = "";

                    //get all relevant reportitems and copy the top one first.
                    //we have to be able to add the most recent text to the top of the targeted items.
                    List<ReportItem> lReportItems = new List<ReportItem>();
                    // With complete history on, the item's earlier versions are fetched. These are
                    // all items that share the same root and live in reports whose ReportCode
                    // compares lower than the source report's code. When the source is itself a
                    // root, its own ID is the root ID. The results are ordered newest report code
                    // first.
                    if (aCompleteHistory)
                    {
                        lReportItems = aContext.ReportItems.AsNoTracking()
                            .Include(s => s.Report)
                            .Include(s => s.Root.Report)
                            .Include(s => s.ParentReportItem.Report)
                            .Include(s => s.ParentReportItem.Root.Report)
                            .Where(s => ((lSourceReportItem.IsRoot)
                                        ? ((s.RootID == lSourceReportItem.ReportItemID || s.ReportItemID == lSourceReportItem.ReportItemID) && (string.Compare(s.Report.ReportCode, lSourceReportItem.Report.ReportCode) < 0))
                                        : ((s.RootID == lSourceReportItem.RootID || s.ReportItemID == lSourceReportItem.RootID) && (string.Compare(s.Report.ReportCode, lSourceReportItem.Report.ReportCode) < 0))
                                        )
                            ).OrderByDescending(s => s.Report.ReportCode).ToList();
                    }

                    // The source goes in front, so the loop below handles the current text first
                    // and then older versions in descending report code order. Without complete
                    // history, only the source is processed.
                    lReportItems.Insert(0, lSourceReportItem);

                    // Each history entry can contribute to up to three texts. An entry whose plain
                    // text for a kind is blank adds nothing, and no header is written for it.
                    foreach (ReportItem lTargetReportItem in lReportItems)
                    {
                        //RTF Content
                        if (aRTFContent && !string.IsNullOrWhiteSpace(lTargetReportItem.ReportItemContentText))
                        {
                            // Each header starts with a line break, so it is 2 characters long
                            // until a detail is added. The "> 4" checks below treat a longer
                            // header as already having a detail.
                            lTextHistoryInfo = "\r\n";
                            if (aReportCode)
                            {
                                // With aReportCode set, the header reads the localized report
                                // number label plus the code, e.g. "\r\n" + label + "R05". The
                                // meeting date is appended only when both flags are set and the
                                // report has a date.
                                lTextHistoryInfo += string.Format("{0}{1}", ProLocalization.resMan.GetString("ItemImport_ReportNo"), lTargetReportItem.Report.ReportCode);
                                if (aReportMeetingDate)
                                {
                                    if (lTargetReportItem.Report.MeetingDate != null)
                                    {
                                        lTextHistoryInfo += string.Format(" {0} {1}", ProLocalization.resMan.GetString("ItemImport_From"), lTargetReportItem.Report.MeetingDate.Value.ToString(lDateFormat));
                                    }
                                }
                            }
                            else if (aReportMeetingDate)
                            {
                                if (lTargetReportItem.Report.MeetingDate != null)
                                {
                                    // In this branch nothing has been added yet, so the header is
                                    // still the 2-character line break when this check runs.
                                    if (lTextHistoryInfo.Length > 4)
                                    {
                                        lTextHistoryInfo += string.Format(", ");
                                    }
                                    lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_ReportFrom"), lTargetReportItem.Report.MeetingDate.Value.ToString(lDateFormat));
                                }
                            }

                            // The item reference uses the "origin item" label after other details
                            // and the plain "item" label when it is the only detail. No separator
                            // is inserted between it and a preceding date.
                            if (aOldReportItemCode)
                            {
                                if (lTextHistoryInfo.Length > 4)
                                {
                                    lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_OriginItem"), lTargetReportItem.ReportAndReportItemCode);
                                }
                                else
                                {
                                    lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_Item"), lTargetReportItem.ReportAndReportItemCode);
                                }

                            }
                            // The closing line break is added only when the header carries a
                            // detail, so a bare "\r\n" header just adds an empty line.
                            if (lTextHistoryInfo.Length > 4)
                            {
                                lTextHistoryInfo += "\r\n";
                            }
                            // Plain content text is appended, so after the loop it holds the
                            // source text followed by each older version, each preceded by its
                            // header.
                            lCopyReportItem.ReportItemContentText += lTextHistoryInfo + lTargetReportItem.ReportItemContentText;

                            //formatting & font
                            lRichEdit.RtfText = lCopyReportItem.ReportItemContentRTF;
                            //add point in time and report code, date and add back to the targeted rich text 
                            DocumentRange lAppendedRange = lRichEdit.Document.InsertRtfText(lRichEdit.Document.Range.End, lTargetReportItem.ReportItemContentRTF);
                            // The item's RTF is appended at the end of the copy's document, and
                            // the header is then inserted at the start of that appended block. As
                            // a result, each header sits directly above the text it describes, in
                            // the same order as the plain text.
                            DocumentRange lInfoRange = lRichEdit.Document.InsertText(lAppendedRange.Start, lTextHistoryInfo);

                            //formatting & font
                            DocumentRange lRangeInfoText = lRichEdit.Document.CreateRange(lInfoRange.Start, lTextHistoryInfo.Trim().Length + 1);
                            // Header styling uses the target collection's text font at 8 points,
                            // italic and single-underlined. The same styling is applied to every
                            // header in this method.
                            CharacterProperties lCharacterPropertiesInfoText = lRichEdit.Document.BeginUpdateCharacters(lRangeInfoText);
                            lCharacterPropertiesInfoText.FontName = lFontName;
                            lCharacterPropertiesInfoText.FontSize = 8;
                            lCharacterPropertiesInfoText.Italic = true;
                            lCharacterPropertiesInfoText.Underline = DevExpress.XtraRichEdit.API.Native.UnderlineType.Single;
                            lRichEdit.Document.EndUpdateCharacters(lCharacterPropertiesInfoText);

                            // The updated document is written back so that the next history entry
                            // builds on it.
                            lCopyReportItem.ReportItemContentRTF = lRichEdit.RtfText;
                        }

                        //Comment
                        if (aRTFComment && !string.IsNullOrWhiteSpace(lTargetReportItem.ReportItemComment))
                        {
                            // The comment uses the same header rules as the content above.
                            lTextHistoryInfo = "\r\n";

                            if (aReportCode)
                            {
                                lTextHistoryInfo += string.Format("{0}{1}", ProLocalization.resMan.GetString("ItemImport_ReportNo"), lTargetReportItem.Report.ReportCode);
                                if (aReportMeetingDate)
                                {
                                    if (lTargetReportItem.Report.MeetingDate != null)
                                    {
                                        lTextHistoryInfo += string.Format(" {0} {1}", ProLocalization.resMan.GetString("ItemImport_From"), lTargetReportItem.Report.MeetingDate.Value.ToString(lDateFormat));
                                    }
                                }
                            }
                            else if (aReportMeetingDate)
                            {
                                if (lTargetReportItem.Report.MeetingDate != null)
                                {
                                    if (lTextHistoryInfo.Length > 4)
                                    {
                                        lTextHistoryInfo += string.Format(", ");
                                    }
                                    lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_ReportFrom"), lTargetReportItem.Report.MeetingDate.Value.ToString(lDateFormat));
                                }
                            }

                            if (aOldReportItemCode)
                            {
                                if (lTextHistoryInfo.Length > 4)
                                {
                                    lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_OriginItem"), lTargetReportItem.ReportAndReportItemCode);
                                }
                                else
                                {
                                    lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_Item"), lTargetReportItem.ReportAndReportItemCode);
                                }

                            }
                            if (lTextHistoryInfo.Length > 4)
                            {
                                lTextHistoryInfo += "\r\n";
                            }
                            // Unlike the content, the plain comment is assigned rather than
                            // appended. After the loop it holds only the header and comment of the
                            // last entry processed, which is the oldest one that has a comment.
                            lCopyReportItem.ReportItemComment = lTextHistoryInfo + lTargetReportItem.ReportItemComment;

                            //formatting & font
                            lRichEdit.RtfText = lCopyReportItem.ReportItemCommentRTF;
                            //add point in time and report code, date and add back to the targeted rich text 
                            DocumentPosition lDocumentPosition = lRichEdit.Document.CreatePosition(0);
                            // The comment RTF is built by inserting at position 0: first the
                            // entry's RTF, then its header in front of it. Each older entry
                            // therefore lands above the previous ones. With source S and older O
                            // the result reads header O, O, header S, S.
                            lRichEdit.Document.InsertRtfText(lDocumentPosition, lTargetReportItem.ReportItemCommentRTF);
                            lDocumentPosition = lRichEdit.Document.CreatePosition(0);
                            lRichEdit.Document.InsertText(lDocumentPosition, lTextHistoryInfo);

                            //formatting & font
                            lDocumentPosition = lRichEdit.Document.CreatePosition(0);
                            // The range starts at the document start, where the header just
                            // inserted now sits, and covers the trimmed header length plus one
                            // position.
                            DocumentRange lRangeInfoText = lRichEdit.Document.CreateRange(lDocumentPosition, lTextHistoryInfo.Trim().Length + 1);
                            CharacterProperties lCharacterPropertiesInfoText = lRichEdit.Document.BeginUpdateCharacters(lRangeInfoText);
                            lCharacterPropertiesInfoText.FontName = lFontName;
                            lCharacterPropertiesInfoText.FontSize = 8;
                            lCharacterPropertiesInfoText.Italic = true;
                            lCharacterPropertiesInfoText.Underline = DevExpress.XtraRichEdit.API.Native.UnderlineType.Single;
                            lRichEdit.Document.EndUpdateCharacters(lCharacterPropertiesInfoText);

                            // Saved back so that the next, older entry is prepended to this
                            // result.
                            lCopyReportItem.ReportItemCommentRTF = lRichEdit.RtfText;
                        }

                        //Free text
                        if (aRTFFreeText && !string.IsNullOrWhiteSpace(lTargetReportItem.ReportItemFreeText))
                        {
                            // Free text follows the same header rules as the content and comment.
                            lTextHistoryInfo = "\r\n";
                            if (aReportCode)
                            {
                                lTextHistoryInfo += string.Format("{0}{1}", ProLocalization.resMan.GetString("ItemImport_ReportNo"), lTargetReportItem.Report.ReportCode);
                                if (aReportMeetingDate)
                                {
                                    if (lTargetReportItem.Report.MeetingDate != null)
                                    {
                                        lTextHistoryInfo += string.Format(" {0} {1}", ProLocalization.resMan.GetString("ItemImport_From"), lTargetReportItem.Report.MeetingDate.Value.ToString(lDateFormat));
                                    }
                                }
                            }
                            else if (aReportMeetingDate)
                            {
                                if (lTargetReportItem.Report.MeetingDate != null)
                                {
                                    if (lTextHistoryInfo.Length > 4)
                                    {
                                        lTextHistoryInfo += string.Format(", ");
                                    }
                                    lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_ReportFrom"), lTargetReportItem.Report.MeetingDate.Value.ToString(lDateFormat));
                                }
                            }

                            if (aOldReportItemCode)
                            {
                                if (lTextHistoryInfo.Length > 4)
                                {
                                    lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_OriginItem"), lTargetReportItem.ReportAndReportItemCode);
                                }
                                else
                                {
                                    lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_Item"), lTargetReportItem.ReportAndReportItemCode);
                                }

                            }
                            if (lTextHistoryInfo.Length > 4)
                            {
                                lTextHistoryInfo += "\r\n";
                            }
                            // As with the comment, the plain free text is overwritten on each
                            // entry, so it ends up holding the last entry processed.
                            lCopyReportItem.ReportItemFreeText = lTextHistoryInfo + lTargetReportItem.ReportItemFreeText;

                            //formatting & font
                            lRichEdit.RtfText = lCopyReportItem.ReportItemFreeTextRTF;
                            //add point in time and report code, date and add back to the targeted rich text 
                            DocumentPosition lDocumentPosition = lRichEdit.Document.CreatePosition(0);
                            // Also built by inserting at position 0, so older free text ends up
                            // above newer free text in the RTF.
                            lRichEdit.Document.InsertRtfText(lDocumentPosition, lTargetReportItem.ReportItemFreeTextRTF);
                            lDocumentPosition = lRichEdit.Document.CreatePosition(0);
                            lRichEdit.Document.InsertText(lDocumentPosition, lTextHistoryInfo);

                            //formatting & font
                            lDocumentPosition = lRichEdit.Document.CreatePosition(0);
                            DocumentRange lRangeInfoText = lRichEdit.Document.CreateRange(lDocumentPosition, lTextHistoryInfo.Trim().Length + 1);
                            CharacterProperties lCharacterPropertiesInfoText = lRichEdit.Document.BeginUpdateCharacters(lRangeInfoText);
                            lCharacterPropertiesInfoText.FontName = lFontName;
                            lCharacterPropertiesInfoText.FontSize = 8;
                            lCharacterPropertiesInfoText.Italic = true;
                            lCharacterPropertiesInfoText.Underline = DevExpress.XtraRichEdit.API.Native.UnderlineType.Single;
                            lRichEdit.Document.EndUpdateCharacters(lCharacterPropertiesInfoText);

                            // Written back so the next, older entry is prepended to this result.
                            lCopyReportItem.ReportItemFreeTextRTF = lRichEdit.RtfText;
                        }
                    }

                    //add source project and source collection at the top of the current entry
                    lTextHistoryInfo = string.Format("{0} ", ProLocalization.resMan.GetString("ItemImport_TakenFrom"));

                    // The "taken from" line names the source project and collection when the flags
                    // ask for them. It starts as the localized prefix plus a space.
                    if (aProjectShortName)
                    {
                        lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_Project"), aContext.Projects.Find(lSourceReportItem.Report.ReportCollection.Folder.ProjectID).ProjectShort);
                    }
                    if (aReportCollectionShortName)
                    {
                        // A length above 14 is taken to mean that a detail already follows the
                        // prefix, so a comma separates the collection from the project.
                        if (lTextHistoryInfo.Length > 14)
                        {
                            lTextHistoryInfo += string.Format(", ");
                        }
                        lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_Collection"), aContext.ReportCollections.Find(lSourceReportItem.Report.ReportCollectionID).CollectionShort);
                    }

                    // When no content text was copied and report codes are requested, the line
                    // also names the source item. This way the copy still records where it came
                    // from.
                    if (string.IsNullOrWhiteSpace(lCopyReportItem.ReportItemContentText) & aReportCode)
                    {
                        if (lTextHistoryInfo.Length > 14)
                        {
                            lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_OriginItem"), lSourceReportItem.ReportAndReportItemCode);
                        }
                        else
                        {
                            lTextHistoryInfo += string.Format("{0} {1}", ProLocalization.resMan.GetString("ItemImport_Item"), lSourceReportItem.ReportAndReportItemCode);
                        }
                    }

                    //If number of characters in string > 14, then use
                    if (lTextHistoryInfo.Length > 14)
                    {
                        // The line is prepended without its own line break. When content was
                        // copied, that content already begins with the "\r\n" of its first header,
                        // so the source line stays on its own line.
                        lCopyReportItem.ReportItemContentText = lTextHistoryInfo + lCopyReportItem.ReportItemContentText;

                        //formatting & font
                        lRichEdit.RtfText = lCopyReportItem.ReportItemContentRTF;
                        DocumentPosition lDocumentPosition = lRichEdit.Document.CreatePosition(0);
                        // Inserted at the very start of the content RTF so the source line appears
                        // above all merged history.
                        lRichEdit.Document.InsertText(lDocumentPosition, lTextHistoryInfo);

                        //formatting & font
                        lDocumentPosition = lRichEdit.Document.CreatePosition(0);
                        // Unlike the history headers, this line has no leading line break, so the
                        // styled range is exactly its trimmed length from the document start.
                        DocumentRange lRangeInfoText = lRichEdit.Document.CreateRange(lDocumentPosition, lTextHistoryInfo.Trim().Length);
                        CharacterProperties lCharacterPropertiesInfoText = lRichEdit.Document.BeginUpdateCharacters(lRangeInfoText);
                        lCharacterPropertiesInfoText.FontName = lFontName;
                        lCharacterPropertiesInfoText.FontSize = 8;
                        lCharacterPropertiesInfoText.Italic = true;
                        lCharacterPropertiesInfoText.Underline = DevExpress.XtraRichEdit.API.Native.UnderlineType.Single;
                        lRichEdit.Document.EndUpdateCharacters(lCharacterPropertiesInfoText);

                        lCopyReportItem.ReportItemContentRTF = lRichEdit.RtfText;
                    }
                    // The rich edit control is only needed for building the three RTF texts and is
                    // released before the database remapping below.
                    lRichEdit.Dispose();

                    //Involved Entites/persons
                    foreach (InvolvedEntity lInvolvedEntity in aContext.InvolvedEntities.Where(s => s.ReportItemID == lSourceReportItem.ReportItemID).ToList())
                    {
                        // Only scheduling, print and responsibility settings are copied. Creator
                        // and creation time are set to the current user and now.
                        InvolvedEntity lCopyInvolvedEntity = new InvolvedEntity();
                        lCopyInvolvedEntity.ReminderDate = lInvolvedEntity.ReminderDate;
                        lCopyInvolvedEntity.SortingNumber = lInvolvedEntity.SortingNumber;
                        lCopyInvolvedEntity.EntityIsResponsible = lInvolvedEntity.EntityIsResponsible;
                        lCopyInvolvedEntity.IsPostAppointment = lInvolvedEntity.IsPostAppointment;
                        lCopyInvolvedEntity.StartDateIsToBe = lInvolvedEntity.StartDateIsToBe;
                        lCopyInvolvedEntity.StartDateActual = lInvolvedEntity.StartDateActual;
                        lCopyInvolvedEntity.DueDateIsToBe = lInvolvedEntity.DueDateIsToBe;
                        lCopyInvolvedEntity.DueDateActual = lInvolvedEntity.DueDateActual;
                        lCopyInvolvedEntity.PrintCompany = lInvolvedEntity.PrintCompany;
                        lCopyInvolvedEntity.PrintEmployee = lInvolvedEntity.PrintEmployee;
                        lCopyInvolvedEntity.PrintFunction = lInvolvedEntity.PrintFunction;
                        lCopyInvolvedEntity.CreatedByID = aEnvironment.CurrentUser.UserID;
                        lCopyInvolvedEntity.CreationDate = DateTime.Now;

                        // A group link is carried over only for the two default groups, which are
                        // mapped to the target project's all-employees group or the target
                        // report's all-participants group. Any other group leaves the copy with no
                        // group ID.
                        if (lInvolvedEntity.EmployeeProjectDataGroupID != null)
                        {
                            if (aContext.EmployeeProjectDataGroups.Find(lInvolvedEntity.EmployeeProjectDataGroupID).GroupShortName == "DefaultGroupAllEmployeeProjectDataGroupShort")
                            {
                                lCopyInvolvedEntity.EmployeeProjectDataGroupID = EmployeeProjectDataGroup.AllEmployeeProjectDataGroup(lTargetProjectId).EmployeeProjectDataGroupID;
                            }
                            else if (aContext.EmployeeProjectDataGroups.Find(lInvolvedEntity.EmployeeProjectDataGroupID).GroupShortName == "DefaultGroupAllParticipantsGroupShort")
                            {
                                lCopyInvolvedEntity.EmployeeProjectDataGroupID = EmployeeProjectDataGroup.AllParticipantsGroup(lTargetReport.ReportID).EmployeeProjectDataGroupID;
                            }
                        }
                        else if (lInvolvedEntity.EmployeeProjectDataID != null)
                        {
                            // Person links are mapped by short names. The employee is reused only
                            // if the target project has a company with the same CompanyShort. The
                            // employee itself is then looked up by EmployeeShort alone within the
                            // target project.
                            EmployeeProjectData lEmployeeProjectData = aContext.EmployeeProjectData.Include(s => s.CompanyProjectData).FirstOrDefault(s => s.EmployeeProjectDataID == lInvolvedEntity.EmployeeProjectDataID);
                            string lEmployeeShort = lEmployeeProjectData.EmployeeShort;
                            string lCompanyShort = lEmployeeProjectData.CompanyProjectData.CompanyShort;

                            if (aContext.CompanyProjectData.FirstOrDefault(s => s.ProjectID == lTargetProjectId && s.CompanyShort == lCompanyShort) != null)
                            {
                                EmployeeProjectData lNewEmployeeProjectData = aContext.EmployeeProjectData.FirstOrDefault(s => s.ProjectID == lTargetProjectId && s.EmployeeShort == lEmployeeShort);
                                if (lNewEmployeeProjectData != null)
                                {
                                    lCopyInvolvedEntity.EmployeeProjectDataID = lNewEmployeeProjectData.EmployeeProjectDataID;
                                }
                            }
                        }
                        // The involved entity is added even when no group or employee could be
                        // mapped, in which case neither ID is set.
                        lCopyReportItem.InvolvedEntities.Add(lCopyInvolvedEntity);
                    }

                    //chapter
                    if (aChapters)
                    {
                        if (lSourceReportItem.ChapterID != null)
                        {
                            // Chapters are matched by ChapterShort among the non-deleted chapters
                            // of the target collection.
                            Chapter lSourceChapter = aContext.Chapters.Find(lSourceReportItem.ChapterID);
                            Chapter lTargetChapter = aContext.Chapters.FirstOrDefault(s => s.ReportCollectionID == lTargetReport.ReportCollectionID && s.ChapterShort == lSourceChapter.ChapterShort && s.IsDeleted == false);
                            if (lTargetChapter != null)
                            {
                                lCopyReportItem.ChapterID = lTargetChapter.ChapterID;
                            }
                            else
                            {
                                // With no match, a new chapter is created in the target collection
                                // and linked through the navigation property, so it is stored
                                // together with the item. Its sorting number is the negated source
                                // value, e.g. 3 becomes -3.
                                lTargetChapter = new Chapter();
                                lTargetChapter.ChapterLong = lSourceChapter.ChapterLong;
                                lTargetChapter.ChapterShort = lSourceChapter.ChapterShort;
                                lTargetChapter.CreatedByID = aEnvironment.CurrentUser.UserID;
                                lTargetChapter.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                                lTargetChapter.CreationDate = DateTime.Now;
                                lTargetChapter.ReportCollectionID = lTargetReport.ReportCollectionID;
                                lTargetChapter.SortingNumber = 0 - lSourceChapter.SortingNumber;
                                lCopyReportItem.Chapter = lTargetChapter;
                            }
                        }
                    }

                    //documents
                    if (aDocuments)
                    {
                        //Die letzte History immer mitnehmen, auch wenn Complete History off ist.
                        List<ReportItemDocument> lReportItemDocuments = aContext.ReportItemDocuments.AsNoTracking().Include(s => s.BinaryDocument).Where(s => s.ReportItemID == lSourceReportItem.ReportItemID && s.ReportItemCommentID == null).ToList();
                        // Only documents attached to the item itself are copied, not those tied to
                        // a comment. The target report code and the copy's current code are passed
                        // along. For a child copy, that code is the one before the parent rewrites
                        // it below.
                        lCopyReportItem.ReportItemDocuments = ReportItemDocumentsDeepCopy(aEnvironment, lReportItemDocuments, aContext, aContext.Reports.Find(aTargetReportId).ReportCode, lCopyReportItem.ReportItemCode);
                    }

                    //images
                    if (aImages)
                    {
                        //Die letzte History immer mitnehmen, auch wenn Complete History off ist.
                        List<ReportItemImage> lReportItemImages = aContext.ReportItemImages.AsNoTracking().Include(s => s.BinaryImage).Where(s => s.ReportItemID == lSourceReportItem.ReportItemID && s.ReportItemCommentID == null).ToList();
                        // Images follow the same rule as documents: only images without a comment
                        // link are copied, using the copy's code as it stands at this point.
                        lCopyReportItem.ReportItemImages = ReportItemImagesDeepCopy(aEnvironment, lReportItemImages, aContext, aContext.Reports.Find(aTargetReportId).ReportCode, lCopyReportItem.ReportItemCode);
                    }

                    //Attributes
                    if (aAttributes)
                    {
                        // Source values are loaded with their attribute and its options, so option
                        // short names can be read for the mapping below.
                        foreach (ReportItemAttributeValue lSourceAttributeValue in aContext.ReportItemAttributeValues.Where(s => s.ReportItemID == lSourceReportItem.ReportItemID).Include(s => s.Attribute.AttributeOptions).ToList())
                        {
                            // The target attribute must match on short name and data type, with
                            // the same scope as the source. A global attribute (no ProjectID) maps
                            // to a global one, and a project attribute maps to one in the target
                            // project. Values with no matching attribute are dropped.
                            Attribute lTargetAttribute = aContext.Attributes.Include(s => s.AttributeOptions).FirstOrDefault(s => s.AttributeShort == lSourceAttributeValue.Attribute.AttributeShort && ((s.ProjectID == null && lSourceAttributeValue.Attribute.ProjectID == null) || (s.ProjectID == lTargetProjectId && lSourceAttributeValue.Attribute.ProjectID != null)) && s.AttributeDataType == lSourceAttributeValue.Attribute.AttributeDataType);
                            if (lTargetAttribute != null)
                            {
                                ReportItemAttributeValue lCopyReportItemAttributeValue = new ReportItemAttributeValue();
                                lCopyReportItemAttributeValue.AttributeID = lTargetAttribute.AttributeID;

                                // For list and pair types, the stored value is an option ID. It is
                                // translated by option short name into the ID of the matching
                                // option of the target attribute, e.g. source option 17 "HIGH"
                                // maps to the target's "HIGH" option.
                                if (lTargetAttribute.AttributeDataType == AttributeDataType.EditableList || lTargetAttribute.AttributeDataType == AttributeDataType.List || lTargetAttribute.AttributeDataType == AttributeDataType.Pair)
                                {
                                    int lSourceOptionID = 0;
                                    // If the value is not a number or no target option has the
                                    // same short name, the copied value row is still added but its
                                    // Value stays unset.
                                    if (Int32.TryParse(lSourceAttributeValue.Value, out lSourceOptionID))
                                    {
                                        String lOptionShort = lSourceAttributeValue.Attribute.AttributeOptions.FirstOrDefault(s => s.AttributeOptionID == lSourceOptionID).AttributeOptionShort;
                                        AttributeOption lTargetOption = aContext.AttributeOptions.FirstOrDefault(s => s.AttributeID == lTargetAttribute.AttributeID && s.AttributeOptionShort == lOptionShort);

                                        if (lTargetOption != null)
                                        {
                                            lCopyReportItemAttributeValue.Value = lTargetOption.AttributeOptionID.ToString();
                                        }
                                    }

                                }
                                else
                                {
                                    // All other data types keep the raw string value unchanged.
                                    lCopyReportItemAttributeValue.Value = lSourceAttributeValue.Value;
                                }

                                lCopyReportItemAttributeValue.CreatedByID = aEnvironment.CurrentUser.UserID;
                                lCopyReportItemAttributeValue.CreationDate = DateTime.Now;
                                lCopyReportItem.ReportItemAttributeValues.Add(lCopyReportItemAttributeValue);
                            }

                        }
                    }

                    //Item Status
                    if (lSourceReportItem.ItemStatusID != null)
                    {
                        // Status text is copied whenever the source has a status, whichever
                        // mapping mode is chosen.
                        lCopyReportItem.StatusText = lSourceReportItem.StatusText;
                        switch (aReportItemStatus)
                        {
                            // LikeSource looks for a status in the target collection with the same
                            // type and name. If there is none, it uses the collection's default
                            // open status, which GetOrCreateDefaultOpenStatus supplies.
                            case ReportItemImportStatus.LikeSource:
                                ReportItemStatus lSourceStatus = aContext.ReportItemStatus.Find(lSourceReportItem.ItemStatusID);
                                ReportItemStatus lTargetStaus = aContext.ReportItemStatus.FirstOrDefault(s => s.StatusType == lSourceStatus.StatusType && s.ItemStatusName == lSourceStatus.ItemStatusName && s.ReportCollectionID == lTargetReport.ReportCollectionID)
                                    ?? ReportItemStatus.GetOrCreateDefaultOpenStatus(lTargetReport.ReportCollectionID, aContext);
                                lCopyReportItem.ItemStatusID = lTargetStaus.ItemStatusID;
                                break;
                            // The remaining modes use the target collection's default status of
                            // the requested type, regardless of the source status.
                            case ReportItemImportStatus.OneTimeInfo:
                                ReportItemStatus lTargetStausOneTimeInfo = aContext.ReportItemStatus.FirstOrDefault(s => s.ReportCollectionID == lTargetReport.ReportCollectionID && s.IsDefaultType == true && s.StatusType == ReportItemStatusType.OneTimeInfo);
                                lCopyReportItem.ItemStatusID = lTargetStausOneTimeInfo.ItemStatusID;
                                break;
                            case ReportItemImportStatus.Open:
                                ReportItemStatus lTargetStausOpen = aContext.ReportItemStatus.FirstOrDefault(s => s.ReportCollectionID == lTargetReport.ReportCollectionID && s.IsDefaultType == true && s.StatusType == ReportItemStatusType.Open);
                                lCopyReportItem.ItemStatusID = lTargetStausOpen.ItemStatusID;
                                break;
                            case ReportItemImportStatus.Completed:
                                ReportItemStatus lTargetStausComplete = aContext.ReportItemStatus.FirstOrDefault(s => s.ReportCollectionID == lTargetReport.ReportCollectionID && s.IsDefaultType == true && s.StatusType == ReportItemStatusType.Completed);
                                lCopyReportItem.ItemStatusID = lTargetStausComplete.ItemStatusID;
                                break;
                        }
                        // A completed status stamps the completion date with the copy's creation
                        // time.
                        if (lCopyReportItem.ItemStatusID != null && aContext.ReportItemStatus.Find(lCopyReportItem.ItemStatusID).StatusType == ReportItemStatusType.Completed)
                        {
                            lCopyReportItem.StatusCompletedDate = lCopyReportItem.CreationDate;
                        }
                        // Only for one-time info status is the source's PermanentReportItem flag
                        // carried over.
                        if (lCopyReportItem.ItemStatusID != null && aContext.ReportItemStatus.Find(lCopyReportItem.ItemStatusID).StatusType == ReportItemStatusType.OneTimeInfo)
                        {
                            lCopyReportItem.PermanentReportItem = lSourceReportItem.PermanentReportItem;
                        }
                    }

                    //copy childs recursively
                    if (aSourceReportItemChildItemIDs != null)
                    {
                        // Each listed child is copied with the same flags and target report but
                        // without grandchildren. If a child copy returns null, reading its code on
                        // the next line throws and the whole copy ends in the catch below.
                        foreach (int aSourceReportItemChildItemID in aSourceReportItemChildItemIDs)
                        {
                            ReportItem lCopyChildReportItem = ReportItemDeepCopy
                                (
                                    aEnvironment,
                                    aSourceReportItemChildItemID,
                                    new List<int>(),
                                    aTargetReportId,
                                    aCompleteHistory,
                                    aProjectShortName,
                                    aReportCollectionShortName,
                                    aReportCode,
                                    aReportMeetingDate,
                                    aOldReportItemCode,
                                    aReportItemShortName,
                                    aRTFContent,
                                    aRTFComment,
                                    aRTFFreeText,
                                    aChapters,
                                    aImages,
                                    aDocuments,
                                    aAttributes,
                                    aReportItemStatus,
                                    aContext,
                                    aAddReportItemLog
                                );
                            //change report item codes of child items o fit parent code
                            string[] lSplittedChildCode = lCopyChildReportItem.ReportItemCode.Split('.');
                            // Child codes with a dot are re-prefixed with the parent's new code,
                            // keeping only the second segment. Parent "004" and child "002.03"
                            // give "004.03", and "002.03.01" also becomes "004.03".
                            if (lSplittedChildCode.Length > 1)
                            {
                                lCopyChildReportItem.ReportItemCode = lCopyReportItem.ReportItemCode + "." + lSplittedChildCode[1];
                            }

                            // Children are attached through the navigation collection, so they are
                            // saved together with the parent copy.
                            lCopyReportItem.ChildReportItems.Add(lCopyChildReportItem);
                        }
                    }
                }

                // Reached both for a full copy and for the blank item returned when the source was
                // not found.
                return lCopyReportItem;
            }
            catch (Exception ex)
            {
                // The error is logged as critical with the source item ID. The caller receives
                // null, even if this call was the recursive copy of a child.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "ReportItem.ReportItemDeepCopy", "Error while generating deep copy for item: " + aSourceReportItemID.ToString(), ex);
                return null;
            }
        }
        #endregion
    }
}
