/*
 * Tests report-item persistence in XControllerSave and ReportItem: full saves, code generation,
 * quick saves of single fields, renumbering, resorting, reparenting and the normalized search
 * index. The helper methods create fixtures in their own short-lived contexts and save at once.
 * Load reads back through a separate, non-tracking context, so the asserts see stored values
 * rather than entities the test context still tracks. Most tests check up to three effects of one
 * call: the item row, its ReportItemLog entries, and rows in NormalizedReportItems, StatusHistory
 * or WorkLogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gartetix.GartetixX.Data.UnsavedChanges;
using Gartetix.GartetixX.EntityLogging;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // Berichtspunkte: Speichern, Codes, Schnellspeichern einzelner Felder, Umnummerieren/Umsortieren, Suchindex
    public class ReportItemTests
    {
        #region Hilfen

        // Graph.NewReportItem legt den Punkt ohne IsRoot an; in der Anwendung ist ein neuer Punkt immer Wurzel seiner Kette (SaveNewReportItem setzt IsRoot)
        internal static Graph.Ids NewGraph()
        {
            // The item is saved with IsRoot set before it is returned, so every test starts from a
            // root item.
            var lGraph = Graph.NewReportItem();
            using (var lContext = Store.Context())
            {
                lContext.ReportItems.Find(lGraph.ReportItemID).IsRoot = true;
                lContext.SaveChanges();
            }
            return lGraph;
        }

        // Legt einen Punkt direkt an (Testdaten), wie Graph.NewReportItem
        internal static int AddItem(Graph.Ids aGraph, string aCode, int? aParentId = null, int aSorting = 0)
        {
            // Each call opens its own context and saves at once, so the returned ID is real and
            // later contexts can see the item. The Open status is fetched, or created if it is
            // missing. A value for aParentId makes the item a sub-item, and aSorting becomes its
            // SortingNumber.
            using (var lContext = Store.Context())
            {
                var lOpen = ReportItemStatus.GetOrCreateDefaultOpenStatus(aGraph.ReportCollectionID, lContext);
                var lItem = new ReportItem { ReportID = aGraph.ReportID, ItemStatusID = lOpen.ItemStatusID, ReportItemCode = aCode, ParentReportItemID = aParentId, SortingNumber = aSorting,
                                             IsRoot = true, LastModifiedByID = aGraph.User.UserID, LastModifiedDate = DateTime.Now };
                lContext.ReportItems.Add(lItem);
                lContext.SaveChanges();
                return lItem.ReportItemID;
            }
        }

        /// <summary>
        /// First throws if the collection has no status of that type. It relies on the full status
        /// set that creating a collection sets up.
        /// </summary>
        internal static ReportItemStatus StatusOf(Entities aContext, Graph.Ids aGraph, ReportItemStatusType aType) =>
            aContext.ReportItemStatus.First(s => s.ReportCollectionID == aGraph.ReportCollectionID && s.StatusType == aType);

        /// <summary>
        /// The logs are read without tracking, so checking them attaches nothing to the context
        /// under test.
        /// </summary>
        internal static List<ReportItemLog> LogsOf(Entities aContext, int aReportItemId) =>
            aContext.ReportItemLogs.AsNoTracking().Where(s => s.ReportItemID == aReportItemId).ToList();

        internal static ReportItem Load(int aReportItemId)
        {
            // A separate context with no tracking always returns the stored row, even while the
            // caller's context holds its own copy. First throws if the ID is missing.
            using (var lContext = Store.Context())
                return lContext.ReportItems.AsNoTracking().First(s => s.ReportItemID == aReportItemId);
        }

        #endregion

        #region Speichern

        /// <summary>
        /// A new item with a responsible employee and one attribute value is saved in one call. The
        /// test expects the item, its links, two log types, an index row and a work log.
        /// </summary>
        [Fact]
        public void SaveReportItem_NewItemWithInvolvedAndAttributeValue_WritesItemLogsIndexAndWorkLog()
        {
            var lGraph = NewGraph();
            int lEmployeeId = ItemDetailTests.NewEmployee(lGraph, "MM", "Max", "Muster");
            int lAttributeId;
            using (var lContext = Store.Context())
            {
                var lAttribute = new Attribute { AttributeShort = Graph.Unique("A"), AttributeLong = "Gewerk", AttributeDataType = AttributeDataType.String, IsReportItem = true };
                lContext.Attributes.Add(lAttribute);
                lContext.SaveChanges();
                lAttributeId = lAttribute.AttributeID;
            }
            using (var lContext = Store.Context())
            {
                var lSetting = lContext.ReportCollectionSettings.Find(lGraph.ReportCollectionID);
                var lOpen = ReportItemStatus.GetOrCreateDefaultOpenStatus(lGraph.ReportCollectionID, lContext);
                // Both the status FK and the navigation are set, so the save sees the status
                // without loading it.
                var lItem = new ReportItem { ReportID = lGraph.ReportID, ItemStatusID = lOpen.ItemStatusID, ItemStatus = lOpen, ReportItemCode = "2", ReportItemShort = "Fenster",
                                             ReportItemContentText = "Fenster liefern", IsRoot = true, CreatedByID = lGraph.User.UserID, CreationDate = DateTime.Now };
                // The involved employee is the source of the AddressedEntity log and of "muster"
                // in the index.
                lItem.InvolvedEntities.Add(new InvolvedEntity { EmployeeProjectDataID = lEmployeeId, EntityIsResponsible = true, CreationDate = DateTime.Now });
                // Attribute values travel in a separate UnsavedChanges_AttributeValues marked for
                // report items, not on the item itself.
                var lValues = new UnsavedChanges_AttributeValues { AttributeType = AttributeValueCollectionType.ReportItem };
                lValues.AddNewAttributeValue(new ReportItemAttributeValue { AttributeID = lAttributeId, Value = "Rohbau" });

                bool lOk = XControllerSave.SaveReportItem(lGraph.Environment, lItem, lValues, true, null, false, null, lSetting, lContext, out var lStatus);

                // The status is given as the assertion text, so a failure names the reason.
                Assert.True(lOk, lStatus.ToString());
                Assert.Equal(Status_ReportItemSaving.Successfull, lStatus);
            }
            using (var lContext = Store.Context())
            {
                var lItem = lContext.ReportItems.Single(s => s.ReportID == lGraph.ReportID && s.ReportItemCode == "2");
                Assert.Equal(lEmployeeId, lContext.InvolvedEntities.Single(s => s.ReportItemID == lItem.ReportItemID).EmployeeProjectDataID);
                Assert.Equal("Rohbau", lContext.ReportItemAttributeValues.Single(s => s.ReportItemID == lItem.ReportItemID && s.AttributeID == lAttributeId).Value);
                var lLogs = LogsOf(lContext, lItem.ReportItemID);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.ReportItemAdded);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.AddressedEntity);
                // The index row shares the item's ID. The asserts expect lower-case text, for
                // example "Fenster" becomes "fenster".
                var lIndex = lContext.NormalizedReportItems.Single(s => s.NormalizedReportItemID == lItem.ReportItemID);
                Assert.Contains("fenster", lIndex.ReportItemContent);
                Assert.Contains("muster", lIndex.InvolvedData);
                // The work log row is tied to the item by ModuleName "ReportItem" and ItemId.
                Assert.Contains(lContext.WorkLogs.ToList(), w => w.ModuleName == "ReportItem" && w.ItemId == lItem.ReportItemID);
            }
        }

        [Fact]
        public void SaveReportItem_NewItemWithACodeInUse_TakesTheNextFreeCode()
        {
            var lGraph = NewGraph();
            // The Graph item already holds "1", and "2" is added, so both codes are taken.
            AddItem(lGraph, "2");
            using (var lContext = Store.Context())
            {
                var lOpen = ReportItemStatus.GetOrCreateDefaultOpenStatus(lGraph.ReportCollectionID, lContext);
                // The code "1" is asked for although it is taken. The save moves the item on to
                // the next free code instead of failing.
                var lItem = new ReportItem { ReportID = lGraph.ReportID, ItemStatusID = lOpen.ItemStatusID, ItemStatus = lOpen, ReportItemCode = "1", IsRoot = true, CreatedByID = lGraph.User.UserID, CreationDate = DateTime.Now };

                Assert.True(XControllerSave.SaveReportItem(lGraph.Environment, lItem, null, true, null, false, null, lContext.ReportCollectionSettings.Find(lGraph.ReportCollectionID), lContext, out var lStatus), lStatus.ToString());
                Assert.Equal("3", Load(lItem.ReportItemID).ReportItemCode);   // "1" und "2" sind vergeben
            }
        }

        [Fact]
        public void SaveReportItem_ChangedStatus_LogsTheChangeAndWritesStatusHistory()
        {
            var lGraph = NewGraph();
            int lId;    // neuer, nie bearbeiteter Punkt: SaveNewReportItem setzt nur CreatedByID
            using (var lContext = Store.Context())
                lId = XControllerSave.SaveNewReportItem(lGraph.Environment, lGraph.ReportID, null, null, null, lContext.ReportCollectionSettings.Find(lGraph.ReportCollectionID), lContext, out _).ReportItemID;
            using (var lContext = Store.Context())
            {
                var lSetting = lContext.ReportCollectionSettings.Find(lGraph.ReportCollectionID);
                // ItemStatus and Report are loaded together with the item, so the save has the old
                // status and the report at hand.
                var lItem = lContext.ReportItems.Include("ItemStatus").Include("Report").First(s => s.ReportItemID == lId);
                int lOld = lItem.ItemStatusID;
                var lDone = StatusOf(lContext, lGraph, ReportItemStatusType.Completed);
                // The navigation and the FK are both set to Completed, so they agree when the save
                // compares the old and new status.
                lItem.ItemStatus = lDone;
                lItem.ItemStatusID = lDone.ItemStatusID;
                lItem.StatusCompletedDate = DateTime.Today;

                // The current chapter, print flag and short text are passed back unchanged, so the
                // status and its date are the only changes.
                Assert.True(XControllerSave.SaveReportItem(lGraph.Environment, lItem, null, false, lItem.ChapterID, lItem.NotPrintWholeItem, lItem.ReportItemShort, lSetting, lContext, out var lStatus), lStatus.ToString());

                var lLogs = LogsOf(lContext, lId);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.ReportItemStatusChanged && l.ChangeToEntity == lDone.DisplayName);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.ReportItemCompletedDayChanged);
                // A StatusHistory row records the move from the old status to Completed and the
                // user who made it.
                Assert.Contains(lContext.StatusHistory.ToList(), h => h.ReportItemID == lId && h.ChangedFromID == lOld && h.ChangedToID == lDone.ItemStatusID && h.ChangedByID == lGraph.User.UserID);
            }
        }

        #endregion

        #region Neue Punkte und Codes

        [Fact]
        public void SaveNewReportItem_MainAndSubItem_GetTheNextCodes()
        {
            var lGraph = NewGraph();
            using (var lContext = Store.Context())
            {
                lContext.ReportItems.Find(lGraph.ReportItemID).ReportItemCode = "001"; // Codes sind dreistellig (Standard der Berichtsreihe)
                lContext.SaveChanges();
                var lSetting = lContext.ReportCollectionSettings.Find(lGraph.ReportCollectionID);
                // With no parent, the next main code after "001" is "002", keeping the three-digit
                // width.
                var lMain = XControllerSave.SaveNewReportItem(lGraph.Environment, lGraph.ReportID, null, null, null, lSetting, lContext, out var lStatus);
                Assert.Equal(Status_ReportItemSaving.Successfull, lStatus);
                // With the Graph item as parent, the first sub-item code is the parent code plus
                // ".a", giving "001.a".
                var lSub = XControllerSave.SaveNewReportItem(lGraph.Environment, lGraph.ReportID, null, lGraph.ReportItemID, null, lSetting, lContext, out lStatus);
                Assert.Equal(Status_ReportItemSaving.Successfull, lStatus);

                Assert.Equal("002", Load(lMain.ReportItemID).ReportItemCode);
                Assert.Equal("001.a", Load(lSub.ReportItemID).ReportItemCode);
                Assert.Equal(lGraph.ReportItemID, Load(lSub.ReportItemID).ParentReportItemID);
                Assert.Equal("002", ReportItem.GetCurrentLastItemCode(lGraph.ReportID, lContext));
                Assert.Contains(LogsOf(lContext, lMain.ReportItemID), l => l.TypeChange == LogType.ReportItemAdded);
                // Creating a sub-item also writes its index row.
                Assert.True(lContext.NormalizedReportItems.Any(s => s.NormalizedReportItemID == lSub.ReportItemID));
            }
        }

        [Fact]
        public void GenerateSubItemCode_FollowsTheLastSubItem()
        {
            var lGraph = NewGraph();
            AddItem(lGraph, "1.a", lGraph.ReportItemID);
            AddItem(lGraph, "1.b", lGraph.ReportItemID);
            // The next sub-code follows the last letter in use: after "1.a" and "1.b" comes "1.c".
            using (var lContext = Store.Context())
                Assert.Equal("1.c", ReportItem.GenerateSubItemCode(lGraph.Environment, lGraph.ReportItemID, lContext));
        }

        [Fact]
        public void IncreaseReportItemCode_PastZ_LengthensAllSiblingCodes()
        {
            var lGraph = NewGraph();
            int lA = AddItem(lGraph, "1.a", lGraph.ReportItemID);
            int lZ = AddItem(lGraph, "1.z", lGraph.ReportItemID);
            using (var lContext = Store.Context())
            {
                // A two-letter suffix counts on in its last letter: "1.ba" becomes "1.bb".
                Assert.Equal("1.bb", ReportItem.IncreaseReportItemCode(lGraph.Environment, "1.ba", lGraph.ReportItemID, lContext));
                // Counting past "z" switches to two letters and gives "1.ba". As a side effect the
                // stored siblings are rewritten, as the next two asserts show.
                Assert.Equal("1.ba", ReportItem.IncreaseReportItemCode(lGraph.Environment, "1.z", lGraph.ReportItemID, lContext));
            }
            // The existing one-letter codes get an "a" in front: "1.a" becomes "1.aa" and "1.z"
            // becomes "1.az".
            Assert.Equal("1.aa", Load(lA).ReportItemCode);
            Assert.Equal("1.az", Load(lZ).ReportItemCode);
            using (var lContext = Store.Context())
                Assert.Equal("1.ba", ReportItem.GenerateSubItemCode(lGraph.Environment, lGraph.ReportItemID, lContext));
        }

        [Fact]
        public void LoadReportItemCodeComplete_LoadsParentReportAndProject()
        {
            var lGraph = NewGraph();
            int lSub = AddItem(lGraph, "1.a", lGraph.ReportItemID);
            using (var lContext = Store.Context())
            {
                // Success means the whole chain has been loaded: the parent item, and report,
                // collection, folder and project.
                Assert.True(XControllerDataLoad.LoadReportItemCodeComplete(lGraph.Environment, lSub, lContext, true, out var lItem));
                Assert.Equal(lGraph.ReportItemID, lItem.ParentReportItem.ReportItemID);
                Assert.Equal(lGraph.ProjectID, lItem.Report.ReportCollection.Folder.Project.ProjectID);
                // An ID that matches no item returns false.
                Assert.False(XControllerDataLoad.LoadReportItemCodeComplete(lGraph.Environment, -5, lContext, false, out _));
            }
        }

        #endregion

        #region Schnellspeichern

        /// <summary>
        /// Each quick save changes one field of an existing item by ID and returns a bool and a
        /// status. The stored values are then read back and the expected log entries checked.
        /// </summary>
        [Fact]
        public void QuickSaves_WriteFieldsAndItemLogs()
        {
            var lGraph = NewGraph();
            var lEnv = lGraph.Environment;
            int lId = lGraph.ReportItemID;
            using (var lContext = Store.Context())
            {
                // One status variable is reused as the out target for every call. Its text becomes
                // the message of the assertion that fails.
                Status_ReportItemSaving s;
                Assert.True(XControllerSave.SaveReportItemShort(lEnv, lId, lContext, "Dach", out s), s.ToString());
                // The RTF and a plain-text version are passed together. The plain text is what is
                // stored in ReportItemComment and shows up in the log's ChangeToEntity.
                Assert.True(XControllerSave.SaveReportItemInternalNote(lEnv, lId, lContext, "{\\rtf1 Notiz}", "Notiz", out s), s.ToString());
                Assert.True(XControllerSave.SaveReportItemContent(lEnv, lId, lContext, "{\\rtf1 Ziegel}", "Ziegel", false, out s), s.ToString());
                Assert.True(XControllerSave.SaveReportItemFreeText(lEnv, lId, lContext, "{\\rtf1 Frei}", "Frei", out s), s.ToString());
                Assert.True(XControllerSave.SaveReportItemDoNotPrintWholeItem(lEnv, lId, true, lContext, out s), s.ToString());
                // The ID lists are saved as the given semicolon-separated strings.
                Assert.True(XControllerSave.SaveReportItemDoNotPrintByHistory(lEnv, lId, "3;4", lContext, out s), s.ToString());
                Assert.True(XControllerSave.SaveReportItemImagesDoNotPrintByHistory(lEnv, lId, "5", lContext, out s), s.ToString());
                Assert.True(XControllerSave.SaveReportItemUseDayFormat(lEnv, lId, false, lContext, out s), s.ToString());
                // Saving a completion date also sets IsHistoryCompleted, as the asserts below
                // show.
                Assert.True(XControllerSave.SaveReportItemEntryCompleted(lEnv, lId, new DateTime(2024, 5, 6), lContext, out s), s.ToString());
                // The heights are given as a map from item ID to height, which allows several
                // items in one call. Note that the context comes after the out parameter here.
                Assert.True(XControllerSave.UpdateReportItemEstimatedPanelHeight(lEnv, new Dictionary<int, float> { [lId] = 321f }, out s, lContext), s.ToString());
            }
            var lItem = Load(lId);
            Assert.Equal("Dach", lItem.ReportItemShort);
            Assert.Equal("Notiz", lItem.ReportItemComment);
            Assert.Equal("Ziegel", lItem.ReportItemContentText);
            Assert.Equal("Frei", lItem.ReportItemFreeText);
            Assert.True(lItem.NotPrintWholeItem);
            Assert.Equal("3;4", lItem.HistoricItemIdsToNotBePrintedAsString);
            Assert.Equal("5", lItem.HistoricItemIdsToNotPrintImagesAsString);
            Assert.False(lItem.UseDayFormat);
            Assert.True(lItem.IsHistoryCompleted);
            Assert.Equal(new DateTime(2024, 5, 6), lItem.HistoryCompletedDate);
            Assert.Equal(321f, lItem.EstimatedFoldPanelHeight);
            using (var lContext = Store.Context())
            {
                var lLogs = LogsOf(lContext, lId);
                Assert.Contains(lLogs, l => l.TypeChange == LogType.ReportItem_InternalNote_Changed && l.ChangeToEntity == "Notiz");
                Assert.Contains(lLogs, l => l.TypeChange == LogType.ReportItemContentModify && l.ChangeToEntity == "Ziegel");
                Assert.Contains(lLogs, l => l.TypeChange == LogType.ReportItemFreeTextModify && l.ChangeToEntity == "Frei");
                Assert.Contains(lLogs, l => l.TypeChange == LogType.EntryCompletedStatus);
                // The content quick save also refreshes the item's index row.
                Assert.Contains("ziegel", lContext.NormalizedReportItems.Single(s => s.NormalizedReportItemID == lId).ReportItemContent);
            }
        }

        [Fact]
        public void SaveReportItemContent_TextOnlyInTheRtf_StillCountsAsAChange()
        {
            // ohne Klartext entscheidet der RTF-Inhalt (über den RichEdit-Dokumentserver) über "Änderungen vorhanden"
            var lGraph = NewGraph();
            using (var lContext = Store.Context())
            {
                Status_ReportItemSaving s;
                // The plain text is empty, but the RTF holds "Skizze", so ChangesWereMade becomes
                // true.
                Assert.True(XControllerSave.SaveReportItemContent(lGraph.Environment, lGraph.ReportItemID, lContext, @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard\f0\par Skizze\par}", string.Empty, false, out s), s.ToString());
                Assert.True(Load(lGraph.ReportItemID).ChangesWereMade);
                // An RTF with only empty paragraphs counts as no change, so the flag is cleared
                // again.
                Assert.True(XControllerSave.SaveReportItemContent(lGraph.Environment, lGraph.ReportItemID, lContext, @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard\f0\par \par}", string.Empty, false, out s), s.ToString());
                Assert.False(Load(lGraph.ReportItemID).ChangesWereMade);
            }
        }

        [Fact]
        public void SaveReportItemStatus_Completed_SetsDateAndCarriesStatusToSubItemsWithTheirOwnLog()
        {
            var lGraph = NewGraph();
            int lSub = AddItem(lGraph, "1.a", lGraph.ReportItemID);
            using (var lContext = Store.Context())
            {
                var lDone = StatusOf(lContext, lGraph, ReportItemStatusType.Completed);
                // The item ID, the Completed status ID and the completion date are passed, and the
                // fourth argument is left null.
                Assert.True(XControllerSave.SaveReportItemStatus(lGraph.Environment, lGraph.ReportItemID, lDone.ItemStatusID, DateTime.Today, null, lContext, out var lStatus), lStatus.ToString());

                Assert.Equal(lDone.ItemStatusID, Load(lGraph.ReportItemID).ItemStatusID);
                Assert.Equal(DateTime.Today, Load(lGraph.ReportItemID).StatusCompletedDate);
                // The sub-item receives the parent's status.
                Assert.Equal(lDone.ItemStatusID, Load(lSub).ItemStatusID);
                Assert.Contains(LogsOf(lContext, lGraph.ReportItemID), l => l.TypeChange == LogType._6_EditReportItemStatus && l.MethodName == LogMethod.Edit);
                // The two log entries are told apart by method: Edit for the item itself and
                // ResetStatus for the sub-item that received the status.
                Assert.Contains(LogsOf(lContext, lSub), l => l.TypeChange == LogType._6_EditReportItemStatus && l.MethodName == LogMethod.ResetStatus);
                Assert.Contains(lContext.StatusHistory.ToList(), h => h.ReportItemID == lGraph.ReportItemID && h.ChangedToID == lDone.ItemStatusID);
            }
        }

        [Fact]
        public void ResetReportItemStatusDisplayText_RestoresTheStatusName()
        {
            var lGraph = NewGraph();
            using (var lContext = Store.Context())
            {
                // A custom display text is set directly, so the reset has something to replace.
                lContext.ReportItems.Find(lGraph.ReportItemID).StatusText = "eigener Text";
                lContext.SaveChanges();
                Assert.True(XControllerSave.ResetReportItemStatusDisplayText(lGraph.Environment, lGraph.ReportItemID, lContext, out var lStatus), lStatus.ToString());
                var lOpen = lContext.ReportItemStatus.Find(Load(lGraph.ReportItemID).ItemStatusID);
                // The text goes back to the current status's LocalizedItemStatusName. The log
                // keeps the custom text in ChangeFromEntity.
                Assert.Equal(lOpen.LocalizedItemStatusName, Load(lGraph.ReportItemID).StatusText);
                Assert.Contains(LogsOf(lContext, lGraph.ReportItemID), l => l.TypeChange == LogType.Status && l.ChangeFromEntity == "eigener Text");
            }
        }

        [Fact]
        public void SaveReportItemChapter_MovesItemAndSubItemsToTheChapter()
        {
            var lGraph = NewGraph();
            int lSub = AddItem(lGraph, "1.a", lGraph.ReportItemID);
            int lChapterId;
            using (var lContext = Store.Context())
            {
                var lChapter = new Chapter { ReportCollectionID = lGraph.ReportCollectionID, ChapterShort = "A", ChapterLong = "Allgemein" };
                lContext.Chapters.Add(lChapter);
                lContext.SaveChanges();
                lChapterId = lChapter.ChapterID;
                // Saving the chapter on the parent also moves its sub-item, as checked below.
                Assert.True(XControllerSave.SaveReportItemChapter(lGraph.Environment, lGraph.ReportItemID, lChapterId, lContext, out var lStatus), lStatus.ToString());
            }
            Assert.Equal(lChapterId, Load(lGraph.ReportItemID).ChapterID);
            Assert.Equal(lChapterId, Load(lSub).ChapterID);
        }

        [Fact]
        public void QuickSaves_UnknownItem_ReportItemNotFound()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                // ID -1 matches no item, so each quick save returns false with the item-not-found
                // status.
                Assert.False(XControllerSave.SaveReportItemShort(lGraph.Environment, -1, lContext, "x", out var lStatus));
                Assert.Equal(Status_ReportItemSaving.Error_ItemNotFound_ToPhenix, lStatus);
                // The status ID 1 makes no difference here: with item -1 the result is still the
                // not-found status.
                Assert.False(XControllerSave.SaveReportItemStatus(lGraph.Environment, -1, 1, null, null, lContext, out lStatus));
                Assert.Equal(Status_ReportItemSaving.Error_ItemNotFound_ToPhenix, lStatus);
            }
        }

        #endregion

        #region Umnummerieren, Sortieren, Umhängen

        [Fact]
        public void SaveReportItemCodes_RenumbersItemAndSubItems()
        {
            var lGraph = NewGraph();
            int lSub = AddItem(lGraph, "1.a", lGraph.ReportItemID);
            int lNumberedSub = AddItem(lGraph, "1.1", lGraph.ReportItemID);
            using (var lContext = Store.Context())
            {
                // Each tuple is (item ID, new code). Only the main item is listed, and its
                // sub-items follow.
                Assert.True(XControllerSave.SaveReportItemCodes(lGraph.Environment, new List<Tuple<int, string>> { Tuple.Create(lGraph.ReportItemID, "7") }, lContext, out var lStatus), lStatus.ToString());
                // The log records the old code "1" and the new code "7".
                Assert.Contains(LogsOf(lContext, lGraph.ReportItemID), l => l.TypeChange == LogType.Modified && l.ChangeFromEntity == "1" && l.ChangeToEntity == "7");
            }
            Assert.Equal("7", Load(lGraph.ReportItemID).ReportItemCode);
            Assert.Equal("7.a", Load(lSub).ReportItemCode);
            Assert.Equal("7.1", Load(lNumberedSub).ReportItemCode);   // nur der Code des Hauptpunkts wird ersetzt
        }

        [Fact]
        public void CheckForReportItemCodeDigitLength_LongerCode_PadsTheCollection()
        {
            var lGraph = NewGraph(); // "1"
            // This code has four digits, more than the single digit of the Graph item.
            int lLong = AddItem(lGraph, "0010");
            using (var lContext = Store.Context())
            {
                // A code longer than the collection's width pads every code to the new width. It
                // sets the refresh flag and returns the refresh-all status.
                Assert.True(XControllerSave.CheckForReportItemCodeDigitLength(lGraph.Environment, lLong, lContext, out bool lRefresh, out var lStatus));
                Assert.True(lRefresh);
                Assert.Equal(Status_ReportItemSaving.Success_RefreshAllItemsInCollection, lStatus);
            }
            // Padding to four digits turns "1" into "0001", and the setting then stores 4.
            Assert.Equal("0001", Load(lGraph.ReportItemID).ReportItemCode);
            using (var lContext = Store.Context())
                Assert.Equal(4, lContext.ReportCollectionSettings.Find(lGraph.ReportCollectionID).NumberOfDigitsForReportItemCode);
        }

        [Fact]
        public void SaveReportItemSorting_SwapsSortingNumbers()
        {
            var lGraph = NewGraph();
            // The second item starts at SortingNumber 1, and the swap below gives it 0.
            int lSecond = AddItem(lGraph, "2", aSorting: 1);
            using (var lContext = Store.Context())
            {
                // Each tuple is (item ID, new sorting number). Only a value that changes writes a
                // SortingNumber log with its old and new value.
                Assert.True(XControllerSave.SaveReportItemSorting(lGraph.Environment, new List<Tuple<int, int>> { Tuple.Create(lGraph.ReportItemID, 1), Tuple.Create(lSecond, 0) }, lContext, out var lStatus), lStatus.ToString());
                Assert.Contains(LogsOf(lContext, lSecond), l => l.TypeChange == LogType.SortingNumber && l.ChangeFromEntity == "1" && l.ChangeToEntity == "0");
            }
            Assert.Equal(1, Load(lGraph.ReportItemID).SortingNumber);
            Assert.Equal(0, Load(lSecond).SortingNumber);
        }

        [Fact]
        public void SwitchParentItem_MakesTheItemASubItemOfTheTarget()
        {
            var lGraph = NewGraph();
            int lSecond = AddItem(lGraph, "2");
            using (var lContext = Store.Context())
            {
                var lSource = lContext.ReportItems.Find(lSecond);
                var lTarget = lContext.ReportItems.Find(lGraph.ReportItemID);
                // The source becomes a sub-item of the target. As the target's first sub-item it
                // is recoded to "1.a".
                Assert.True(ReportItem.SwitchParentItem(lGraph.Environment, lSource, lTarget, lContext));
            }
            Assert.Equal(lGraph.ReportItemID, Load(lSecond).ParentReportItemID);
            Assert.Equal("1.a", Load(lSecond).ReportItemCode);
        }

        #endregion

        #region Suchindex

        [Fact]
        public void NormalizeItemsOfProjects_WritesOneIndexRowPerItem()
        {
            var lGraph = NewGraph();
            int lSecond = AddItem(lGraph, "2");
            using (var lContext = Store.Context())
            {
                var lItem = lContext.ReportItems.Find(lSecond);
                // The text contains a hyphen and an underscore. The index is still expected to
                // hold "kran" on its own as lower-case text.
                lItem.ReportItemShort = "Baustelle-Einrichtung";
                lItem.ReportItemContentText = "Kran_aufstellen";
                lContext.SaveChanges();

                Assert.True(XControllerSave.NormalizeItemsOfProjects(lGraph.Environment, new List<int> { lGraph.ProjectID }, lContext, out var lStatus), lStatus.ToString());

                var lRows = lContext.NormalizedReportItems.AsNoTracking().Where(s => s.ReportCollectionID == lGraph.ReportCollectionID).ToList();
                // Exactly one row per item in the project's collection, keyed by the item ID.
                Assert.Equal(new[] { lGraph.ReportItemID, lSecond }.OrderBy(i => i), lRows.Select(r => r.NormalizedReportItemID).OrderBy(i => i));
                var lRow = lRows.Single(r => r.NormalizedReportItemID == lSecond);
                // The row for the item with code "2" has ReportCode "1", so this field does not
                // hold the item code.
                Assert.Equal("1", lRow.ReportCode);
                // For this root item with no predecessor, ItemChainID equals the item's own ID.
                Assert.Equal(lSecond, lRow.ItemChainID);
                Assert.False(string.IsNullOrEmpty(lRow.MetaData));
                Assert.Contains("kran", lRow.ReportItemContent);
            }
        }

        [Fact]
        public void SaveChangedNormalizedReportItem_UpdatesTheRowAfterAChange()
        {
            var lGraph = NewGraph();
            using (var lContext = Store.Context())
            {
                // The single-item call first writes the row. The short text is then changed and
                // saved before the list call refreshes the row.
                Assert.True(XControllerSave.SaveChangedNormalizedReportItem(lGraph.Environment, lGraph.ReportItemID, lContext, out var lStatus));
                lContext.ReportItems.Find(lGraph.ReportItemID).ReportItemShort = "Estrich";
                lContext.SaveChanges();
                Assert.True(XControllerSave.SaveChangedNormalizedReportItems(lGraph.Environment, new List<int> { lGraph.ReportItemID }, lContext, out lStatus));
            }
            using (var lContext = Store.Context())
                Assert.Contains("estrich", lContext.NormalizedReportItems.Single(s => s.NormalizedReportItemID == lGraph.ReportItemID).ReportItemShort);
        }

        [Fact]
        public void SaveChangedNormalizedReportItem_UnknownItem_Fails()
        {
            var lGraph = Graph.NewProject();
            using (var lContext = Store.Context())
            {
                // For an item that does not exist, this call returns the unspecified error status,
                // not the not-found status the quick saves return.
                Assert.False(XControllerSave.SaveChangedNormalizedReportItem(lGraph.Environment, -1, lContext, out var lStatus));
                Assert.Equal(Status_ReportItemSaving.Error_Unspecified_ToPhenix, lStatus);
            }
        }

        #endregion
    }
}
