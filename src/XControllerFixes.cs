/*
 * Runs ordered chains of data-repair and migration steps against the database behind an Entities
 * context: one chain for a single project and one for the whole database.
 * ApplyProjectFixesAndUpdates and ApplyGlobalFixesAndUpdates call the fixes in a fixed order and
 * share one success flag. After the first step whose result is kept returns false, no later step
 * runs. MessageProgress.Step is still called once per step, whether or not the step ran. Groups of
 * steps are gated by the RightsManager milestone flags, and a skipped group steps the progress as
 * many times as its milestone constant gives. The three fixes defined here check a named
 * TableUpgrade key before working and add it afterwards, so a repeated run skips them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using Gartetix.GartetixX.Controls;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.Tools;
using System.Data.Entity;

// ReSharper disable once CheckNamespace
namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// controller methods to fix various things.
    /// </summary>
    public partial class XControllerFixes
    {
        /// <summary>
        /// The milestone 1 and 2 project steps
        /// </summary>
        public const int Milestone1And2ProjectSteps = 23;

        /// <summary>
        /// The milestone 3 project steps
        /// </summary>
        public const int Milestone3ProjectSteps = 6;

        /// <summary>
        /// The milestone 4 project steps
        /// </summary>
        public const int Milestone4ProjectSteps = 0;

        /// <summary>
        /// The milestone 1 and 2 global steps
        /// </summary>
        public const int Milestone1And2GlobalSteps = 6;

        /// <summary>
        /// The milestone 3 global steps
        /// </summary>
        public const int Milestone3GlobalSteps = 10;

        /// <summary>
        /// The milestone 4 global steps
        /// </summary>
        public const int Milestone4GlobalSteps = 0;

        /// <summary>
        /// apply updates with Selected Project.
        /// </summary>
        /// <param name="aOldProjektID">
        /// old Projekt ID.
        /// </param>
        /// <param name="aGartetixXID">
        /// new ProX-ID.
        /// </param>
        /// <param name="aContext"></param>
        /// <param name="aUseMessageProgress"></param>
        /// <param name="aErrorStatus"></param>
        /// <param name="aCheckFixedFlag"></param>
        /// <param name="aSetFixedFlag"></param>
        /// <param name="aSkipMultipleProjectsFixes"></param>
        /// <param name="aIgnoreMilestones"></param>
        /// <returns>
        /// boolean.
        /// </returns>
        // ReSharper disable once UnusedMethodReturnValue.Global
        public static bool ApplyProjectFixesAndUpdates(int? aOldProjektID, int aGartetixXID, Entities aContext, bool aUseMessageProgress, out List<ErrorCodes> aErrorStatus, bool aCheckFixedFlag = true, bool aSetFixedFlag = true, bool aSkipMultipleProjectsFixes = false, bool aIgnoreMilestones = false)
        {
            // The out parameter must be assigned on every path. Only the textblock check further
            // down can replace this null, so the caller still gets null when there is no old
            // project ID or when the chain stops before that check.
            aErrorStatus = null;
            // Loads every TableUpgrades row into the context's tracked set before any fix runs;
            // the fixes below check and add their keys through TableUpgrade with this same
            // context.
            aContext.TableUpgrades.Load();

            // Shared success flag. Each step below runs only while it is true, and only the steps
            // whose result is assigned back can turn it false. The progress Step calls ignore it,
            // so the step count stays the same after a failure.
            bool lReturn = true;

            // With no old project ID, no project fix runs and no progress step is made (the
            // milestone four loop below has zero iterations), and the method returns true.
            if (aOldProjektID != null)
            {
                // The group runs unless both milestone one and milestone two are set;
                // aIgnoreMilestones forces it to run regardless of the rights flags.
                if (aIgnoreMilestones || !RightsManager.Application_MilestoneOne || !RightsManager.Application_MilestoneTwo)
                {
                    // Skipped when aSkipMultipleProjectsFixes is set, but its progress step below
                    // still happens; the sub-report item update further down is gated the same
                    // way.
                    if (lReturn && !aSkipMultipleProjectsFixes)
                    {
                        lReturn = FixReportCollectionDefaultsForReport(aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        // Counting the Step calls in this branch gives 23, the value of
                        // Milestone1And2ProjectSteps used by the skip loop below. Adding or
                        // removing a step here means changing that constant too.
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        // Called with false as its third argument instead of a caller flag; the
                        // check and set flags are passed through after it.
                        lReturn = FixProjectAlreadyRepairDeleted(aOldProjektID.Value, aContext, false, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        // From here on most fixes receive both the new ID and the old project ID;
                        // the new ID comes first in their argument lists.
                        lReturn = FixCheckResubmission(aGartetixXID, aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = FixDeletedAndStillUsedEmployeeProjectDataOrCompanyProjectData(aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = FixWronglyMigratedReactivatedStatus(aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = UpdateMacroText(aGartetixXID, aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = RemoveUnusedBinaryIDsFromUseStandard(aGartetixXID, aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn && !aSkipMultipleProjectsFixes)
                    {
                        lReturn = UpdateIsSubReportItem(aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = UpdateDocumentCodes(aGartetixXID, aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = MigrateStatusFormattingForCompletedStatus(aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = UpdateReportItemImageCodes(aGartetixXID, aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = FixDoublePhonesAndMails(aGartetixXID, aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = CopyPrintingSettingsForSubReportItems(aGartetixXID, aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = FixDuplicateTextBlocks(aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        // The only step that fills the caller's error list. It is passed true for
                        // both trailing flags, so aCheckFixedFlag and aSetFixedFlag are not
                        // applied to it.
                        lReturn = CheckAndTryFix_IncorrectTextblockUsages(aContext, out aErrorStatus, true, true);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        // Runs after the textblock usage check, and only if that check returned
                        // true.
                        lReturn = UpdateTextblockTemplateMacros(aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = CheckPageBreakAfterProjectImageForPrinting(aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = UpdateReportCollectionSettingNewItemContent(aContext, aCheckFixedFlag, aSetFixedFlag, aSkipMultipleProjectsFixes);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = UpdateReportCollectionFontSizesAndReportDefaults(aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        // Detaches the context's tracked entities before the agenda step. That
                        // step runs raw SQL and then queries entities, so instances tracked by the
                        // earlier steps are not reused in place of freshly loaded rows.
                        aContext.DetachAll(true);
                        // SetInitialAgendaDefaults takes no check or set flags, so its own key
                        // check always applies whatever the caller passes.
                        lReturn = SetInitialAgendaDefaults(aOldProjektID.Value, aGartetixXID, aContext);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        // The result of this call and of the next two is discarded. A failure in
                        // them leaves lReturn true, and the following steps still run.
                        UpdateReportCollectionSettingStatusPrintingSettings(aContext, aCheckFixedFlag, aSetFixedFlag, aSkipMultipleProjectsFixes);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        UpdateReportCollectionSettingToCFontSettings(aContext, aCheckFixedFlag, aSetFixedFlag, aSkipMultipleProjectsFixes);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        FixReportCollectionDateTimeFormatForColumns(aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
                else
                {
                    // Keeps the progress total equal to the work branch: 23 steps when the
                    // milestone one and two fixes are skipped.
                    for (int i = 0; i < Milestone1And2ProjectSteps; i++)
                    {
                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }
                    }
                }

                // Checked independently of the first gate, so these fixes can run even when the
                // milestone one and two fixes were skipped. They still stop if lReturn already
                // became false there.
                if (aIgnoreMilestones || !RightsManager.Application_MilestoneThree)
                {
                    if (lReturn)
                    {
                        // The results of this call and the next four are discarded. In this group
                        // only FixCheckPermanentTemplate can set lReturn to false.
                        UpdateReportItemImageLayoutSettings(aOldProjektID.Value, aContext);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        UpdateReportItemAdditionalChangesWereMade(aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        UpdateReportCollectionAttributeInheritanceSettings(aOldProjektID.Value, aContext);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        UpdateReportCollectionProtocolType(aOldProjektID.Value, aContext);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        UpdateAttributeValueDateTimes(aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }

                    if (lReturn)
                    {
                        lReturn = FixCheckPermanentTemplate(aGartetixXID, aOldProjektID.Value, aContext, aCheckFixedFlag, aSetFixedFlag);
                    }

                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
                else
                {
                    // Matches the six Step calls of the milestone three branch, through
                    // Milestone3ProjectSteps.
                    for (int i = 0; i < Milestone3ProjectSteps; i++)
                    {
                        if (aUseMessageProgress)
                        {
                            MessageProgress.Step();
                        }
                    }
                }
            }

            // Milestone four has no project fixes. With Milestone4ProjectSteps at 0, this loop
            // makes no progress steps.
            if (!aIgnoreMilestones && RightsManager.Application_MilestoneFour)
            {
                for (int i = 0; i < Milestone4ProjectSteps; i++)
                {
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
            }

            // True when every step whose result is kept succeeded, or when no project was given.
            return lReturn;
        }

        /// <summary>
        /// apply global updates
        /// </summary>
        /// <param name="aContext"></param>
        /// <param name="aUseMessageProgress">
        /// show progress in message form.
        /// </param>
        /// <param name="aErrorStatus"></param>
        /// <param name="aCheckFixedFlag"></param>
        /// <param name="aSetFixedFlag"></param>
        /// <returns>boolean</returns>
        // ReSharper disable once UnusedMethodReturnValue.Global
        public static bool ApplyGlobalFixesAndUpdates(Entities aContext, bool aUseMessageProgress, out List<ErrorCodes> aErrorStatus, bool aCheckFixedFlag = true, bool aSetFixedFlag = true)
        {
            // Always null on return; unlike the project chain, no step here fills the error list.
            aErrorStatus = null;
            // Loads all TableUpgrades rows into the context before the global fixes check their
            // keys.
            aContext.TableUpgrades.Load();

            bool lReturn = true;

            // Always true at this point. The language reset runs first, outside every milestone
            // gate, and its result is discarded.
            if (lReturn)
            {
                ResetLanguageByUserId(aContext, aCheckFixedFlag, aSetFixedFlag);
            }

            if (aUseMessageProgress)
            {
                // This progress step is not counted in any milestone constant. With no milestone
                // flag set, the global chain makes 1 + 6 + 10 + 1 = 18 steps.
                MessageProgress.Step();
            }

            // Same gate as the project chain, but there is no ignore-milestones override here.
            if (!RightsManager.Application_MilestoneOne || !RightsManager.Application_MilestoneTwo)
            {
                if (lReturn)
                {
                    lReturn = FixDoubledBinaryImages(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    lReturn = FixCentralAdressbookUsingProjectFunctions(aContext);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    lReturn = FixDateTimeAlreadyChecked(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    // The results of this call and the plain-text fix below are discarded, so
                    // failures in them do not stop the chain.
                    FixEmailAddressesAndTelephoneNumbersChecked(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    FixPlainTextWithRichText(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    // Only the set flag is passed; this step has no check-flag argument.
                    lReturn = UpdateApplyNewStyleToCompleted(aContext, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
            }
            else
            {
                // Keeps the count of the skipped branch at six, matching the six Step calls above.
                for (int i = 0; i < Milestone1And2GlobalSteps; i++)
                {
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
            }

            if (!RightsManager.Application_MilestoneThree)
            {
                if (lReturn)
                {
                    // PrepareTaskItemData comes first in the milestone three group, and its
                    // failure stops all later global steps.
                    lReturn = PrepareTaskItemData(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    // Its result is discarded, so the steps after it do not depend on it.
                    SettingMigrateAttributeValueOptionIDs(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    lReturn = UpdateSubReportItemFormatting(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    lReturn = FixDefaultPrintOptionsForInvolved(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    lReturn = UpdateForDotNet5(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    lReturn = MigrateSettingsToAdmin(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    lReturn = MoveFinalizedReportsToStoredDocuments(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    lReturn = FixItemsStatusText(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    lReturn = FixIsRootForReport(aContext, aCheckFixedFlag, aSetFixedFlag);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }

                if (lReturn)
                {
                    // May open a modal warning dialog for central rights admins, so the chain can
                    // wait on user input here.
                    DefaultRightsNote(aContext);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
            }
            else
            {
                // Steps ten times, matching the ten Step calls in the milestone three branch.
                for (int i = 0; i < Milestone3GlobalSteps; i++)
                {
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
            }

            if (!RightsManager.Application_MilestoneFour)
            {
                if (lReturn)
                {
                    // The full-text index upgrade is always called with German as its language,
                    // not a caller-supplied one.
                    lReturn = UpgradeSQLServerFulltextIndex(aContext, PrintLanguage.German);
                }

                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
            }
            else
            {
                // Milestone4GlobalSteps is 0, so this loop makes no progress steps, while the work
                // branch above makes one.
                for (int i = 0; i < Milestone4GlobalSteps; i++)
                {
                    if (aUseMessageProgress)
                    {
                        MessageProgress.Step();
                    }
                }
            }

            // True only if every step whose result is kept succeeded.
            return lReturn;
        }

        /// <summary>
        /// default rights note.
        /// </summary>
        /// <param name="aContext">
        /// db-context.
        /// </param>
        public static void DefaultRightsNote(Entities aContext)
        {
            // ReSharper disable once PossibleInvalidOperationException
            if (RightsManager.UserEnvironment.CurrentUser.RightsIsCentralRightsAdmin != null && (RightsManager.UserEnvironment.CurrentUser.RightsIsCentralRightsAdmin.Value && !TableUpgrade.KeyExists("DefaultRightsNote", 0, aContext)))
            {
                // Shown only to a user whose central-rights-admin flag is set and true, and only
                // while the key under project number 0 is missing. A null flag or a non-admin user
                // neither sees the note nor records the key, so a later admin still gets it.
                MessageDialog.Show(ProLocalization.resMan.GetString("NoteDefaultRights"), ProLocalization.resMan.GetString("DefaultRights"), System.Windows.Forms.MessageBoxButtons.OK, MessageDialogIcon.Warning);
                // Recorded under 0 rather than a project number, so the note appears once per
                // database, not once per project.
                TableUpgrade.AddKey("DefaultRightsNote", 0, true, aContext);
            }
        }

        /// <summary>
        /// Sets the default date format for columns in all report collection settings without a valid one.
        /// </summary>
        /// <param name="aOldProjektID"></param>
        /// <param name="aContext"></param>
        /// <param name="CheckFixedFlag"></param>
        /// <param name="SetFixedFlag"></param>
        /// <returns></returns>
        public static bool FixReportCollectionDateTimeFormatForColumns(int aOldProjektID, Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
        {
            // Assigned on both the success and the exception path, so no default is needed.
            bool lReturn;

            // With CheckFixedFlag false the update runs even if the key exists. Otherwise the key
            // stored for the old project ID decides whether to skip.
            if (!CheckFixedFlag || !TableUpgrade.KeyExists("SettingFixUseDateFormatForColumns", aOldProjektID, aContext))
            {
                try
                {
                    // Fills every row whose column format is null, empty, or contains a literal
                    // '[' (in a T-SQL LIKE pattern, [[] matches one '['). There is no project
                    // filter, so all report collection settings in the database are updated, not
                    // only those of aOldProjektID.
                    string lSqlCommand = string.Format("UPDATE ReportCollectionSettings SET DateFormatForColumns = '{0}' WHERE DateFormatForColumns is NULL OR DateFormatForColumns='' OR DateFormatForColumns LIKE '%[[]%';",
                        EnumHelper.GetDescription(ItemDateFormatForColumns.DateFormatOne));

                    // Runs directly on the database and takes effect right away, before and
                    // independently of any SaveChanges. If adding the keys below throws, the
                    // method returns false although the rows are already updated.
                    aContext.Database.ExecuteSqlCommand(lSqlCommand);

                    if (SetFixedFlag)
                    {
                        // Because the UPDATE touched every project's settings, the key is added
                        // for every project's ProjectNumber, not only for the one passed in.
                        List<Project> lAllProjects = aContext.Projects.ToList();

                        foreach (Project lProject in lAllProjects)
                        {
                            // Skips projects that already carry the key, so a repeated run adds no
                            // second entry for them.
                            if (!TableUpgrade.KeyExists("SettingFixUseDateFormatForColumns", lProject.ProjectNumber, aContext))
                            {
                                TableUpgrade.AddKey("SettingFixUseDateFormatForColumns", lProject.ProjectNumber, true, aContext);
                            }
                        }
                    }

                    // Also reached when SetFixedFlag is false; no key is written then, and the
                    // next checked call runs the update again.
                    lReturn = true;
                }
                catch (Exception ex)
                {
                    // Any failure of the SQL command, the project query or the key writes is
                    // logged and turned into a false return, which stops the project chain at its
                    // next kept-result step.
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerFixes.FixReportCollectionDateTimeFormatForColumns()", "Error while setting initial Values for Agenda.", ex);
                    lReturn = false;
                }
            }
            else
            {
                // Key already present and checking enabled: nothing is done, and this counts as
                // success.
                return true;
            }

            return lReturn;
        }

        /// <summary>
        /// Moves agendas one report forward in ReportCode order, turns the last report's agenda
        /// into the collection default, and fills agenda fields from their reports. It runs once
        /// per old project ID, guarded by a TableUpgrade key, with no flag to force or skip the
        /// check. All entity changes are saved together at the end, and the key is written only if
        /// no exception occurred.
        /// </summary>
        public static bool SetInitialAgendaDefaults(int aOldProjektID, int aGartetixXID, Entities aContext)
        {
            // Checked without any caller flag, so a project that already has the key goes straight
            // to the AddKey call at the end.
            if (!TableUpgrade.KeyExists("SetInitialAgendaDefaults", aOldProjektID, aContext))
            {
                try
                {
                    // Logged before any change, so the log shows the fix was attempted even when
                    // it later fails.
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "XControllerFixes.SetInitialAgendaDefaults", "Applying fix for Projekt: " + aOldProjektID.ToString(), null);

                    // Rewrites value 3 to 2 across the whole Reports table, with no project
                    // filter. The statement runs at once, outside the SaveChanges below, so it
                    // stays applied if a later step throws. A retry finds no value 3 left and
                    // changes nothing.
                    string lSqlCommand = "UPDATE Reports SET FollowUpMeetingPrintPositionOrHide = 2 WHERE FollowUpMeetingPrintPositionOrHide = 3;";
                    aContext.Database.ExecuteSqlCommand(lSqlCommand);

                    // Same 3-to-2 rewrite for the collection default, also for every row in the
                    // table.
                    lSqlCommand = "UPDATE ReportCollections SET DefaultFollowUpMeetingPrintPosition = 2 WHERE DefaultFollowUpMeetingPrintPosition = 3;";
                    aContext.Database.ExecuteSqlCommand(lSqlCommand);

                    // Loads every collection in folders of the new project ID, with its reports,
                    // agendas and settings, so the loops below work on tracked entities that the
                    // single SaveChanges writes back.
                    foreach (ReportCollection lReportCollection in aContext.ReportCollections.Include(s => s.Reports).Include(s => s.Agendas).Include(s => s.ReportCollectionSetting).Where(s => s.Folder.ProjectID == aGartetixXID).ToList())
                    {
                        // defaults
                        if (string.IsNullOrWhiteSpace(lReportCollection.DefaultAgendaEMailSubject))
                        {
                            // Sets a subject only when none is present. It is built from localized
                            // labels and macro placeholders, for example "<Project>:
                            // <<ProjectLong>>, <ReportCollection>: <<CollectionShort>>
                            // <<CollectionLong>>, <NumberShort> <<ReportCode>>", where the
                            // angle-bracketed words are the resource strings.
                            lReportCollection.DefaultAgendaEMailSubject = string.Format("{0}: {1}, {2}: {3} {4}, {5} {6}",
                                ProLocalization.resMan.GetString("Project"), "<<ProjectLong>>",
                                ProLocalization.resMan.GetString("ReportCollection"), "<<CollectionShort>>", "<<CollectionLong>>",
                                ProLocalization.resMan.GetString("NumberShort"), "<<ReportCode>>");
                        }

                        // Unlike the subject, the agenda document number is always overwritten,
                        // whether or not it was already set.
                        if (!string.IsNullOrWhiteSpace(lReportCollection.DefaultDocumentNumber))
                        {
                            // Prefixes the collection's own number, so a default of "ABC" gives
                            // "<<AG_Type>>/ABC".
                            lReportCollection.DefaultAgendaDocumentNumber = string.Format("{0}/{1}", "<<AG_Type>>", lReportCollection.DefaultDocumentNumber);
                        }
                        else
                        {
                            // Without a collection default, the number is built only from
                            // placeholders, giving
                            // "<<AG_Type>>/<<PROJECTSHORTC>>/<<CollectionShort>>/<<ReportCode>>".
                            lReportCollection.DefaultAgendaDocumentNumber = string.Format("{0}/{1}/{2}/{3}", "<<AG_Type>>", "<<PROJECTSHORTC>>", "<<CollectionShort>>", "<<ReportCode>>");
                        }

                        // Reads ReportCollectionSetting directly, which relies on every loaded
                        // collection having a settings row.
                        if (string.IsNullOrWhiteSpace(lReportCollection.ReportCollectionSetting.AgendaDefaultHeadline))
                        {
                            lReportCollection.ReportCollectionSetting.AgendaDefaultHeadline = EnumHelper.GetDescription(AgendaNameSuggestion.Invitation);
                        }

                        // Collections without agendas get only the defaults above; they have no
                        // agendas to reassign or fill.
                        if (lReportCollection.Agendas != null && lReportCollection.Agendas.Any())
                        {
                            // sammeln, sortieren
                            List<Report> lReports = lReportCollection.Reports.OrderBy(s => s.ReportCode).ToList();

                            // A collection with agendas but no reports skips the reassignment and
                            // goes straight to filling the agendas below.
                            if (lReports.Any())
                            {
                                // report id of the last report
                                int lLastReportId = lReports.LastOrDefault().ReportID;

                                // Searches the included agenda list in memory for the agenda
                                // attached to the report that sorts last by ReportCode.
                                Agenda lLastAgenda = lReportCollection.Agendas.FirstOrDefault(s => s.ReportID == lLastReportId);

                                // report collection default
                                if (lLastAgenda != null)
                                {
                                    // Detaches that agenda from its report and binds it to the
                                    // collection, making it the collection-level agenda.
                                    lLastAgenda.ReportID = null;
                                    lLastAgenda.ReportCollectionID = lReportCollection.ReportCollectionID;
                                }

                                // Picks a collection-level agenda with no report, other than the
                                // one just moved. It becomes the agenda handed to the first
                                // report. If there is none, the first report loses its agenda in
                                // the shift below.
                                Agenda lCurrentAgenda = lReportCollection.Agendas.FirstOrDefault(s => s.ReportCollectionID == lReportCollection.ReportCollectionID && !s.ReportID.HasValue && (lLastAgenda == null || (lLastAgenda != null && s.AgendaID != lLastAgenda.AgendaID))); // nächste Agenda holen

                                // Example with reports R1, R2, R3, agendas A1→R1, A2→R2, A3→R3 and
                                // an unbound C0. A3 was moved to the collection, and the loop
                                // gives C0→R1, A1→R2, A2→R3, shifting each agenda one report
                                // forward.
                                foreach (Report lReport in lReports)
                                {
                                    if (lCurrentAgenda != null)
                                    {
                                        // Hands the carried agenda to this report before looking
                                        // up the agenda the report had, which is then carried to
                                        // the next report.
                                        lCurrentAgenda.ReportID = lReport.ReportID;
                                        // Queries the database, not the in-memory list, so it sees
                                        // the report's stored agenda even though pending changes
                                        // are not yet saved. Excluding the agenda just assigned
                                        // keeps it from being picked up again.
                                        lCurrentAgenda = aContext.Agendas.FirstOrDefault(s => s.ReportID == lReport.ReportID && s.AgendaID != lCurrentAgenda.AgendaID);
                                    }
                                    else
                                    {
                                        // No agenda is being carried, so this report's own stored
                                        // agenda is picked up and passed on to the next report.
                                        lCurrentAgenda = aContext.Agendas.FirstOrDefault(s => s.ReportID == lReport.ReportID);
                                    }
                                }
                            }

                            // initialize agendas
                            List<Agenda> lAgendas = aContext.Agendas.Include(s => s.Report).Where(s => s.ReportCollectionID == lReportCollection.ReportCollectionID).ToList();

                            // Every agenda of the collection gets the collection's document-number
                            // template. Headline, place, date and times come from the agenda's own
                            // report. Agendas without a report take them from the last report by
                            // ReportCode among the loaded agendas that have one.
                            foreach (Agenda lAgenda in lAgendas)
                            {
                                // defaults for agenda
                                lAgenda.AgendaDocumentNumber = lReportCollection.DefaultAgendaDocumentNumber;

                                if (lAgenda.Report != null)
                                {
                                    // A blank report subject falls back to the localized
                                    // "Invitation" text.
                                    if (!string.IsNullOrWhiteSpace(lAgenda.Report.ReportSubject))
                                    {
                                        lAgenda.AgendaHeadline = lAgenda.Report.ReportSubject;
                                    }
                                    else
                                    {
                                        lAgenda.AgendaHeadline = ProLocalization.resMan.GetString("Invitation");
                                    }

                                    if (!string.IsNullOrWhiteSpace(lAgenda.Report.MeetingPlace))
                                    {
                                        lAgenda.AgendaMeetingPlace = lAgenda.Report.MeetingPlace;
                                    }

                                    // Report fields that are null or blank leave the matching
                                    // agenda field unchanged; only the headline always gets a
                                    // value.
                                    if (lAgenda.Report.MeetingDate != null)
                                    {
                                        lAgenda.AgendaDate = lAgenda.Report.MeetingDate.Value;
                                    }

                                    if (lAgenda.Report.MeetingDateTimeFrom != null)
                                    {
                                        lAgenda.AgendaDateTimeFrom = lAgenda.Report.MeetingDateTimeFrom.Value;
                                    }

                                    if (lAgenda.Report.MeetingDateTimeTill != null)
                                    {
                                        lAgenda.AgendaDateTimeTill = lAgenda.Report.MeetingDateTimeTill.Value;
                                    }
                                }
                                else if (lAgendas.Any(s => s.Report != null))
                                {
                                    // Recomputed for every agenda without a report, since it
                                    // depends only on the loaded list; the last entry after
                                    // sorting by ReportCode is used as the source.
                                    List<Report> lAgendaReports = lAgendas.Where(s => s.Report != null).Select(s => s.Report).OrderBy(s => s.ReportCode).ToList();

                                    if (lAgendaReports.Any())
                                    {
                                        // Picks the last by ReportCode, so an agenda without a
                                        // report mirrors the newest report that has an agenda.
                                        Report lDefaultReport = lAgendaReports.Last();

                                        if (!string.IsNullOrWhiteSpace(lDefaultReport.ReportSubject))
                                        {
                                            lAgenda.AgendaHeadline = lDefaultReport.ReportSubject;
                                        }
                                        else
                                        {
                                            lAgenda.AgendaHeadline = ProLocalization.resMan.GetString("Invitation");
                                        }

                                        if (!string.IsNullOrWhiteSpace(lDefaultReport.MeetingPlace))
                                        {
                                            lAgenda.AgendaMeetingPlace = lDefaultReport.MeetingPlace;
                                        }

                                        if (lDefaultReport.MeetingDate != null)
                                        {
                                            lAgenda.AgendaDate = lDefaultReport.MeetingDate.Value;
                                        }

                                        if (lDefaultReport.MeetingDateTimeFrom != null)
                                        {
                                            lAgenda.AgendaDateTimeFrom = lDefaultReport.MeetingDateTimeFrom.Value;
                                        }

                                        if (lDefaultReport.MeetingDateTimeTill != null)
                                        {
                                            lAgenda.AgendaDateTimeTill = lDefaultReport.MeetingDateTimeTill.Value;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // save changes
                    aContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    // Nothing tracked is saved when an exception occurs before or during
                    // SaveChanges, and the key is not written, so the next call retries. The two
                    // raw SQL updates above stay applied.
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "SetInitialAgendaDefaults", "Error while setting initial Values for Agenda.", ex);
                    return false;
                }
            }

            // Reached after a successful run and also when the key already existed; a failure
            // returns before it, so only those two paths mark the project as done.
            TableUpgrade.AddKey("SetInitialAgendaDefaults", aOldProjektID, true, aContext);
            return true;
        }
    }
}
