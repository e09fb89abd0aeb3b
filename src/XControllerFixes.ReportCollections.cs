/*
 * Repairs existing report-collection data one project at a time. It sets page-break settings for
 * large centered header images, fixes completed-status fonts, derives collection defaults from
 * each collection's last report, removes leftover rows of deleted companies, and adds missing
 * default resubmission and permanent-template statuses. Every method guards its work with a
 * TableUpgrade key per project number or old project ID, so a repeat run skips projects already
 * marked; CheckFixedFlag false ignores the key and SetFixedFlag false leaves it unwritten. All
 * work goes through the one Entities context passed in, and some methods change its settings
 * (change detection, dynamic filters) while they run. Each method returns true on completion; only
 * the first two catch exceptions and return false instead.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using EntityFramework.DynamicFilters;
using EntityState = System.Data.Entity.EntityState;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;


namespace Gartetix.GartetixX.Data
{
    public partial class XControllerFixes
    {
        /// <summary>
        /// Sets PageBreakAfterProjectImage on every report collection of a project whose
        /// header/footer images include a centered one printed taller than 80 mm.
        /// HeaderFooterImages are included up front so the image test needs no separate query per
        /// project.
        /// </summary>
        public static bool CheckPageBreakAfterProjectImageForPrinting(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            try
            {
                foreach (Project lProject in aContext.Projects.Include(p => p.HeaderFooterImages).ToList())
                {
                    // With CheckFixedFlag true, a project already carrying the key is skipped;
                    // with false, every project is processed again.
                    if (!CheckFixedFlag || !TableUpgrade.KeyExists("SettingCheckPageBreakAfterProjectImageForPrinting", lProject.ProjectNumber, aContext))
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.CheckPageBreakAfterProjectImageForPrinting", "Applying fix for Project: " + lProject.ProjectID.ToString());
                        // Example: a centered image of 95 mm selects the project and all its
                        // collections get the page break; a centered image of exactly 80 mm, or a
                        // 120 mm image that is not centered, leaves them untouched, since the test
                        // is strictly greater than 80 and needs the Center position.
                        if (lProject.HeaderFooterImages.FirstOrDefault(s => s.ImagePositionIsHeaderOrFooter == HeaderOrFooter.Center && s.ImageHeightPrintInMM > 80d) != null)
                        {
                            //Get all report collections
                            foreach (ReportCollection lColl in aContext.ReportCollections.Where(c => c.Folder.ProjectID == lProject.ProjectID).Include(c => c.ReportCollectionSetting).ToList())
                            {
                                lColl.ReportCollectionSetting.PageBreakAfterProjectImage = true;
                            }
                        }
                        // The key is written even when no image matched, so projects that needed
                        // no change are also marked and not examined again. SaveChanges is called
                        // here only in the else branch; with SetFixedFlag true the pending setting
                        // edits remain in the same context that AddKey receives.
                        if (SetFixedFlag) TableUpgrade.AddKey("SettingCheckPageBreakAfterProjectImageForPrinting", lProject.ProjectNumber, true, aContext);
                        else aContext.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the loop at the failing project and the caller sees false;
                // projects whose key was not yet written are picked up again on the next run.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.MigrateStatusFormattingForFinalizedStatus()", "Error while setting formatting for finalized status", ex);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Copies the closed-item foreground colour and italic flag from each collection's settings
        /// onto its Completed item statuses, so those statuses take the styling configured for
        /// closed items.
        /// </summary>
        public static bool MigrateStatusFormattingForCompletedStatus(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            try
            {
                foreach (Project lProject in aContext.Projects.ToList())
                {
                    if (!CheckFixedFlag || !TableUpgrade.KeyExists("SettingMigrateStatusFormattingForCompletedStatus", lProject.ProjectNumber, aContext))
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.MigrateStatusFormattingForCompletedStatus", "Applying fix for Project: " + lProject.ProjectID.ToString());
                        // ItemStatus and ReportCollectionSetting are loaded together with each
                        // collection in one query, because the loop below reads both.
                        foreach (ReportCollection lColl in aContext.ReportCollections.Where(c => c.Folder.ProjectID == lProject.ProjectID).Include(c => c.ItemStatus).Include(c => c.ReportCollectionSetting).ToList())
                        {
                            // Collections without a settings row are left as they are, but the
                            // project is still marked as fixed below.
                            if (lColl.ReportCollectionSetting != null)
                            {
                                // Only statuses of type Completed change; their bold flag, size
                                // and other fields stay as they were.
                                foreach (ReportItemStatus lNewItemStatus in lColl.ItemStatus.Where(s => s.StatusType == ReportItemStatusType.Completed))
                                {
                                    lNewItemStatus.FontForeColorArgb = lColl.ReportCollectionSetting.Font_ClosedItem_ForeColorArgb;
                                    lNewItemStatus.FontItalic = lColl.ReportCollectionSetting.Font_ClosedItem_Italic;
                                }
                            }
                        }
                        if (SetFixedFlag) TableUpgrade.AddKey("SettingMigrateStatusFormattingForCompletedStatus", lProject.ProjectNumber, true, aContext);
                        else aContext.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // Same failure handling as the method above: the loop stops at the failing project
                // and false is returned.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.MigrateStatusFormattingForFinalizedStatus()", "Error while setting formatting for finalized status", ex);
                return false;
            }
            return true;
        }



        /// <summary>
        /// Runs only for projects that were final imported. Each fixed project gets a flag, so the fix is applied only once per project.
        /// </summary>
        public static bool FixReportCollectionDefaultsForReport(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            // Not wrapped in try/catch, so any exception propagates to the caller; otherwise the
            // method returns true.
            foreach (Project lProject in aContext.Projects.ToList())
            {
                // Projects without the ProjectsFinalImported key are never touched, whatever
                // CheckFixedFlag says.
                if (TableUpgrade.KeyExists("ProjectsFinalImported", lProject.ProjectNumber, aContext))
                {
                    bool lIsAlreadyFixed = TableUpgrade.KeyExists("FixReportCollectionDefaultsForReport", lProject.ProjectNumber, aContext);
                    // lIsAlreadyFixed is read once before the work; with CheckFixedFlag false a
                    // project is reprocessed even when its key is already set.
                    if (!CheckFixedFlag || !lIsAlreadyFixed)
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.FixReportCollectionDefaultsForReport", "Applying fix for Project: " + lProject.ProjectID.ToString());
                        //Disable Change tracking to improve performance while processing this fix
                        aContext.Configuration.AutoDetectChangesEnabled = false;
                        // With automatic change detection off, property edits are not picked up on
                        // their own. That is why every modified or new entity below gets its state
                        // set explicitly through aContext.Entry before SaveChanges.
                        foreach (ReportCollection rc in aContext.ReportCollections.Where(s => s.Folder.ProjectID == lProject.ProjectID).ToList())                        
                        {
                            //Get last report for this Collection
                            List<Report> lReports = aContext.Reports.Include(s => s.Agendas).Include(s => s.ReportTextBlocks).Include(s => s.Predecessor).Where(s => s.ReportCollectionID == rc.ReportCollectionID).OrderBy(s => s.ReportCode).ToList();
                            //Calculate Document Number for all reports
                            foreach (Report r in lReports)
                            {
                                // 0 stands for "no default agenda found" and is what gets passed
                                // to the document-number macros in that case.
                                int lUsedAgendaID = 0;
                                Agenda lAgenda = null;
                                lAgenda = r.Agendas.FirstOrDefault(s=> s.InvitationType == AgendaType.Default);
                                if (lAgenda != null)
                                {
                                    lUsedAgendaID = lAgenda.AgendaID;
                                }
                                // The number is rebuilt from the macro list for this report's
                                // project, predecessor, collection and agenda, with the current
                                // DocumentNumber passed as the second argument; reports are
                                // handled in ascending ReportCode order.
                                r.DocumentNumber = StringTools.ParseDocumentNumberForMacroText(r.CreateDocumentNumberMacroList(lProject.ProjectID, r.PredecessorID, r.ReportCollectionID, lUsedAgendaID, aContext), r.DocumentNumber);
                                // Required because change detection is off; without this state the
                                // recalculated DocumentNumber would not be written by SaveChanges.
                                aContext.Entry(r).State = EntityState.Modified;
                            }
                            //Fill collection defaults with lLastReport or Blank
                            if (lReports != null && lReports.Any())
                            {
                                // Because the list is sorted by ReportCode, the last entry has the
                                // highest code. For example, reports with codes 1, 2 and 3 make
                                // report 3 the source of the collection defaults.
                                Report lLastReport = lReports.Last();
                                rc.DefaultFollowUpMeetingAsTextBlock = lLastReport.FollowUpMeetingAsTextBlock;
                                rc.DefaultFollowUpMeetingPrintPosition = lLastReport.FollowUpMeetingPrintPositionOrHide;
                                // Each text block of that report becomes a new default text-block
                                // row of the collection, keeping its position, sorting number and
                                // template.
                                foreach (ReportTextBlock lTB in lLastReport.ReportTextBlocks)
                                {
                                    ReportCollectionDefaultTextblock lCDTB = new()
                                    {
                                        CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID,
                                        ReportCollectionID = rc.ReportCollectionID,
                                        ReportTextBlockPosition = lTB.ReportTextBlockPosition,
                                        SortingNumber = lTB.SortingNumber,
                                        TextBlockTemplateID = lTB.TextBlockTemplateID
                                    };
                                    // Marked Added explicitly as well as being added to the
                                    // navigation collection, since change detection is off.
                                    aContext.Entry(lCDTB).State = EntityState.Added;
                                    rc.DefaultReportCollectionTextBlocks.Add(lCDTB);
                                }
                                // Takes the last report's number as recalculated in the loop
                                // above, not the value it had before this fix.
                                rc.DefaultDocumentNumber = lLastReport.DocumentNumber;
                            }
                            else
                            {
                                // Collections with no reports get fixed blank defaults: follow-up
                                // meeting not as a text block, printed on the cover;
                                // DefaultDocumentNumber is left unchanged.
                                rc.DefaultFollowUpMeetingAsTextBlock = false;
                                rc.DefaultFollowUpMeetingPrintPosition = FollowUpMeetingPrintPositionOrHide.OnCover;
                            }

                            // Set for every collection, whether or not it has reports.
                            rc.LinkLastReportToDefault = true;
                            aContext.Entry(rc).State = EntityState.Modified;
                            // Saved once per collection, so if a later collection fails, the
                            // collections already processed stay written.
                            aContext.SaveChanges();
                        }

                        // The key is looked up again rather than reusing lIsAlreadyFixed, and
                        // AddKey runs only when the key is absent, so reprocessing with
                        // CheckFixedFlag false does not request a second key.
                        if (SetFixedFlag && TableUpgrade.KeyExists("FixReportCollectionDefaultsForReport", lProject.ProjectNumber, aContext) == false)
                        {
                            TableUpgrade.AddKey("FixReportCollectionDefaultsForReport", lProject.ProjectNumber, false, aContext);
                        }
                        aContext.DetachAll(true);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The queries have no project condition, so they work across all projects in the context.
        /// They delete employees of companies marked deleted, then company project data tied to
        /// such companies or itself marked deleted, then employee project data tied to deleted
        /// company project data, to deleted employees, or itself deleted. aForce runs the fix even
        /// when the key exists and CheckFixedFlag is true.
        /// </summary>
        public static bool FixProjectAlreadyRepairDeleted(int aOldProjektID, Entities aContext, bool aForce = false, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            if (aForce || !CheckFixedFlag || !TableUpgrade.KeyExists("SettingProjectAlreadyRepairDeleted", aOldProjektID, aContext))
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.ProjectAlreadyRepairDeleted", "Applying fix for Projekt: " + aOldProjektID.ToString());
                // Turns off every dynamic filter on the context so the IsDeleted conditions below
                // are not narrowed by them; EnableAllFilters at the end turns them back on.
                aContext.DisableAllFilters();
                // cIDs stays an unexecuted query and is embedded as a subquery in each query that
                // uses it.
                var cIDs = aContext.Companies.Where(s=>s.IsDeleted).Select(s=>s.CompanyID);
                List<Employee> lEmpls = aContext.Employees.Where(s=> cIDs.Contains(s.CompanyID)).ToList();
                XControllerDelete.DeleteEntities(RightsManager.UserEnvironment, lEmpls, aContext, true, false);
                // CompanyID is nullable, so rows without a company are selected only through their
                // own IsDeleted flag.
                List<CompanyProjectData> lCPD = aContext.CompanyProjectData.Where(s=> (s.CompanyID != null && cIDs.Contains((int)s.CompanyID)) || s.IsDeleted).ToList();
                XControllerDelete.DeleteEntities(RightsManager.UserEnvironment, lCPD, aContext, true, false);
                
                //now delete all employee project data which belongs to deleted entries
                var cpdIDs = aContext.CompanyProjectData.Where(s => s.IsDeleted).Select(s => s.CompanyProjectDataID);
                // cpdIDs and eIDs are deferred as well and run only when lEPD is materialized,
                // which happens after both deletion calls above.
                var eIDs = aContext.Employees.Where(s => s.IsDeleted).Select(s => s.EmployeeID);
                // EmployeeID is nullable too; rows without an employee match only through their
                // company project data or their own IsDeleted flag.
                List<EmployeeProjectData> lEPD = aContext.EmployeeProjectData.Where(s => cpdIDs.Contains(s.CompanyProjectDataID) || (s.EmployeeID != null && eIDs.Contains((int)s.EmployeeID) ) || s.IsDeleted).ToList();
                XControllerDelete.DeleteEntities(RightsManager.UserEnvironment, lEPD, aContext, true, false);

                // Checked again and added only when absent, as in the other fixes, so aForce or
                // CheckFixedFlag false do not request a second key.
                if (SetFixedFlag && TableUpgrade.KeyExists("SettingProjectAlreadyRepairDeleted", aOldProjektID, aContext) == false)
                {
                    TableUpgrade.AddKey("SettingProjectAlreadyRepairDeleted", aOldProjektID, false, aContext);
                }
                aContext.EnableAllFilters();
            }
            return true;
        }

        /// <summary>
        /// Adds a default resubmission status to every report collection of the project that has none
        /// </summary>
        public static bool FixCheckResubmission(int aGartetixXProjectId, int aOldProjektID, Entities aDbContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            // The guard uses aOldProjektID while collections are selected by aGartetixXProjectId,
            // so both IDs must refer to the same project.
            if (!CheckFixedFlag || !TableUpgrade.KeyExists("FixDefaultResubmission", aOldProjektID, aDbContext))
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.FixDefaultResubmission", "Applying fix for Project: " + aGartetixXProjectId.ToString() + " / Projekt: " + aOldProjektID.ToString());

                bool lChanges = false;
                // The query is enumerated directly, and SaveChanges waits until after the loop
                // rather than running while collections are still being read.
                foreach (ReportCollection lReportCollection in aDbContext.ReportCollections.Include(s => s.ItemStatus).Where(s => s.Folder.ProjectID == aGartetixXProjectId))
                {
                    // A collection counts as covered only by a status that is both of type
                    // Resubmission and IsDefaultType; a non-default Resubmission status does not
                    // count, so a default one is added beside it.
                    if (!lReportCollection.ItemStatus.Any(s => s.IsDefaultType && s.StatusType == ReportItemStatusType.Resubmission))
                    {
                        ReportItemStatus lReportItemStatus = ReportItemStatus.CreateStatusWithDefaultValue(ReportItemStatusType.Resubmission);
                        // The name joins two localized resource strings with an underscore: the
                        // status label, then the default label.
                        lReportItemStatus.ItemStatusName = string.Format("{0}_{1}", Localization.ProLocalization.resMan.GetString("StatusResubmission"), Localization.ProLocalization.resMan.GetString("Default"));
                        lReportItemStatus.ReportCollectionID = lReportCollection.ReportCollectionID;
                        lReportItemStatus.IsDefaultType = true;
                        lReportItemStatus.FontBold = true;
                        lReportItemStatus.FontSize = 10;
                        lReportItemStatus.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                        lReportCollection.ItemStatus.Add(lReportItemStatus);
                        lChanges = true;
                    }
                }
                if (lChanges == true)
                {
                    // Saves once for all collections, and only when at least one status was added.
                    aDbContext.SaveChanges();
                }

                // The key is written whether or not anything changed, so projects whose
                // collections already had the status are marked as well.
                if (SetFixedFlag && TableUpgrade.KeyExists("FixDefaultResubmission", aOldProjektID, aDbContext) == false)
                {
                    TableUpgrade.AddKey("FixDefaultResubmission", aOldProjektID, false, aDbContext);
                }
            }
            return true;
        }
        /// <summary>
        /// Works like FixCheckResubmission, but for the default PermanentTemplate status, with its
        /// own key FixDefaultPermanentTemplate and localized name.
        /// </summary>
        public static bool FixCheckPermanentTemplate(int aGartetixXProjectId, int aOldProjektID, Entities aDbContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            if (!CheckFixedFlag || !TableUpgrade.KeyExists("FixDefaultPermanentTemplate", aOldProjektID, aDbContext))
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.FixCheckPermanentTemplate", "Applying fix for Project: " + aGartetixXProjectId.ToString() + " / Projekt: " + aOldProjektID.ToString());

                bool lChanges = false;
                foreach (ReportCollection lReportCollection in aDbContext.ReportCollections.Include(s => s.ItemStatus).Where(s => s.Folder.ProjectID == aGartetixXProjectId))
                {
                    if (!lReportCollection.ItemStatus.Any(s => s.IsDefaultType && s.StatusType == ReportItemStatusType.PermanentTemplate))
                    {
                        ReportItemStatus lReportItemStatus = ReportItemStatus.CreateStatusWithDefaultValue(ReportItemStatusType.PermanentTemplate);
                        lReportItemStatus.ItemStatusName = string.Format("{0}_{1}", Localization.ProLocalization.resMan.GetString("StatusPermanent"), Localization.ProLocalization.resMan.GetString("Default"));
                        lReportItemStatus.ReportCollectionID = lReportCollection.ReportCollectionID;
                        lReportItemStatus.IsDefaultType = true;
                        lReportItemStatus.FontBold = true;
                        lReportItemStatus.FontSize = 10;

                        // CreatedByID is set only when the current user's ID exists in this
                        // context's Users table; otherwise it keeps whatever
                        // CreateStatusWithDefaultValue gave it.
                        if (aDbContext.Users.FirstOrDefault(a => a.UserID == RightsManager.UserEnvironment.CurrentUser.UserID) != null)
                        {
                            lReportItemStatus.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                        }

                        lReportCollection.ItemStatus.Add(lReportItemStatus);
                        lChanges = true;
                    }
                }

                if (lChanges == true)
                {
                    aDbContext.SaveChanges();
                }

                if (SetFixedFlag && TableUpgrade.KeyExists("FixDefaultPermanentTemplate", aOldProjektID, aDbContext) == false)
                {
                    TableUpgrade.AddKey("FixDefaultPermanentTemplate", aOldProjektID, false, aDbContext);
                }
            }
            return true;
        }
    }
}
