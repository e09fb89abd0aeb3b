/*
 * Repairs text block usages whose template belongs to a different project, and soft-deletes usages
 * whose template is flagged deleted, all in one database transaction on the given context. A
 * per-project upgrade key decides whether the repair runs. If any project lacks the key, or the
 * check is switched off, every project is processed. For each project, five kinds of usage rows
 * and the two template slots stored on report collections are pointed at the template with the
 * same name in the row's own project. After that, with the context's dynamic filters off, usages
 * of deleted templates are soft-deleted. Each category saves separately inside the transaction, a
 * failure rolls back everything, and the keys are written only when no error code was collected.
 */
using Gartetix.GartetixX.RightsManager;
using System.Data.SqlClient;
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using EntityFramework.DynamicFilters;

namespace Gartetix.GartetixX.Data
{
	public partial class XControllerFixes
	{
		/// <summary>
		/// Überprüft, ob Datenbankunstimmigkeiten vorliegen, und falls ja, versucht diese durch eine Datenbank-Transaktion zu reparieren.
		/// - Bei keiner Ausführung wird KEIN Commit ausgeführt.
		/// - Bei erfolgreicher Ausführung wird Commit ausgeführt.
		/// </summary>
		/// <param name="aContext">Schreibfähiger Datenbankcontext</param>
		/// <returns>True, falls keine Fehler aufgetreten sind. Ansonsten false.</returns>
		public static bool CheckAndTryFix_IncorrectTextblockUsages(Entities aContext, out List<ErrorCodes> aStatus, bool CheckFixedFlag = true, bool SetFixedFlag = true)
		{

			// Decides whether the repair runs at all; it stays false only when the fixed-flag
			// check is on and every loaded project already carries the upgrade key.
			bool lFixMustBeApplied = false;
			// All projects are loaded once up front, and this one list drives the key check, the
			// repair loop and the final key writes.
			List<Project> lProjects = aContext.Projects.ToList();
			// With CheckFixedFlag false the stored keys are ignored and the repair always runs;
			// with zero projects that just opens and commits an empty transaction.
			if (!CheckFixedFlag)
			{
				lFixMustBeApplied = true;
			}
			else
			{
				foreach (Project lProject in lProjects)
				{
					// One missing key is enough for the repair to run over every project, not only
					// over those without a key; with no projects at all the flag stays false and
					// the method returns true without opening a transaction.
					if (!TableUpgrade.KeyExists("FixIncorrectTextBlockUsages_v4", lProject.ProjectNumber, aContext))
					{
						lFixMustBeApplied = true;
						break;
					}
				}
			}
			// Collects one error code per failed category; the out parameter is set here, before
			// any path can return.
			aStatus = new List<ErrorCodes>();
			if (lFixMustBeApplied)
			{
				// One transaction spans all projects and categories, and each SaveChanges below
				// writes inside it, so a later rollback also undoes repairs already saved for
				// earlier projects.
				using (DbContextTransaction lTransaction = aContext.Database.BeginTransaction())
				{
					ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "Starting Transaction.", null);
					try
					{
						foreach (Project lProject in lProjects)
						{
							int lProjectId = lProject.ProjectID;
							// A cheap existence query runs in the database first, and the tracked
							// list is loaded only when at least one default text block of this
							// project's report collections points at a template of another
							// project.
							if (aContext.ReportCollectionDefaultTextblocks.Where(s => s.ReportCollection.Folder.ProjectID == lProjectId).Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "Applying fix for Project: " + lProject.ProjectID, null);
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "ReportCollectionDefaultTextblocks Identified.", null);
								try
								{
									// Include loads each row's template, so the in-memory
									// conditions below can read its ProjectID and name from the
									// loaded entity.
									List<ReportCollectionDefaultTextblock> lDefaultTextBlocks = aContext.ReportCollectionDefaultTextblocks.Include(s => s.TextBlockTemplate).Where(s => s.ReportCollection.Folder.ProjectID == lProjectId && s.TextBlockTemplate.ProjectID != lProjectId).ToList();
									// Runs one pass per distinct faulty template. Example for
									// project 1: rows A and B use template 5 of project 2, and row
									// C uses template 7 of project 3. Pass one moves A and B to
									// project 1's template named like template 5, pass two moves
									// C, and the condition then fails because every row's template
									// has ProjectID 1.
									while (lDefaultTextBlocks.Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
									{
										// Takes the template of the first row that is still
										// faulty; rows already redirected no longer match, so each
										// pass picks a different template.
										TextBlockTemplate lFaultyTemplate = lDefaultTextBlocks.First(s => s.TextBlockTemplate.ProjectID != lProjectId).TextBlockTemplate;
										// The replacement is matched by name within the current
										// project only; when several templates share that name,
										// FirstOrDefault takes one of them.
										TextBlockTemplate lCorrectTemplate = aContext.TextBlockTemplates.FirstOrDefault(s => s.ProjectID == lProjectId && s.TextBlockTemplateName == lFaultyTemplate.TextBlockTemplateName);
										// No template of that name exists in this project, so the
										// replacement is whatever lFillTextBlockTemplate returns;
										// its first argument is always null at this point.
										if (lCorrectTemplate == null)
										{
											lCorrectTemplate = lFillTextBlockTemplate(lCorrectTemplate, lFaultyTemplate, lProjectId);
										}
										// Every loaded row that uses the faulty template is
										// redirected in this one pass; Reverse buffers all matches
										// before the first row is changed.
										foreach (ReportCollectionDefaultTextblock lDefaultTextBlock in lDefaultTextBlocks.Where(s => s.TextBlockTemplateID == lFaultyTemplate.TextBlockTemplateID).Reverse())
										{
											// Both the foreign key and the navigation property are
											// set, so the saved value and the tracked entity
											// agree, and the while condition, which reads the
											// navigation, sees the new template.
											lDefaultTextBlock.TextBlockTemplateID = lCorrectTemplate.TextBlockTemplateID;
											lDefaultTextBlock.TextBlockTemplate = lCorrectTemplate;
										}
									}
									// Persists this category for this project inside the open
									// transaction; nothing becomes final until the commit further
									// down.
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0001) + "Inconsistencies found: ReportCollectionDefaultTextblocks. Rollback Transaction.", exception);
									// Any failure while loading, replacing or saving this category
									// ends the whole run: the transaction is rolled back, the
									// category's code is reported and false is returned at once,
									// so later categories and projects are not processed.
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0001);
									return false;
								}
							}
							// Same procedure for the default mail text blocks of this project's
							// report collections, reported as TexBl0002 on failure.
							if (aContext.ReportCollectionDefaultMailTextblocks.Where(s => s.ReportCollection.Folder.ProjectID == lProjectId).Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "ReportCollectionDefaultMailTextblocks Identified.", null);
								try
								{
									List<ReportCollectionDefaultMailTextblock> lDefaultMailTextBlocks = aContext.ReportCollectionDefaultMailTextblocks.Include(s => s.TextBlockTemplate).Where(s => s.ReportCollection.Folder.ProjectID == lProjectId && s.TextBlockTemplate.ProjectID != lProjectId).ToList();
									while (lDefaultMailTextBlocks.Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
									{
										TextBlockTemplate lFaultyTemplate = lDefaultMailTextBlocks.First(s => s.TextBlockTemplate.ProjectID != lProjectId).TextBlockTemplate;
										TextBlockTemplate lCorrectTemplate = aContext.TextBlockTemplates.FirstOrDefault(s => s.ProjectID == lProjectId && s.TextBlockTemplateName == lFaultyTemplate.TextBlockTemplateName);
										if (lCorrectTemplate == null)
										{
											lCorrectTemplate = lFillTextBlockTemplate(lCorrectTemplate, lFaultyTemplate, lProjectId);
										}
										foreach (ReportCollectionDefaultMailTextblock lDefaultMailTextBlock in lDefaultMailTextBlocks.Where(s => s.TextBlockTemplateID == lFaultyTemplate.TextBlockTemplateID).Reverse())
										{
											lDefaultMailTextBlock.TextBlockTemplateID = lCorrectTemplate.TextBlockTemplateID;
											lDefaultMailTextBlock.TextBlockTemplate = lCorrectTemplate;
										}
									}
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0002) + "Inconsistencies found: ReportCollectionDefaultMailTextblocks. Rollback Transaction.", exception);
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0002);
									return false;
								}
							}

							// Same procedure for the default agenda text blocks; the list variable
							// reuses the mail name but holds agenda rows, and TexBl0008 is
							// reported on failure.
							if (aContext.ReportCollectionDefaultAgendaTextblocks.Where(s => s.ReportCollection.Folder.ProjectID == lProjectId).Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "ReportCollectionDefaultAgendaTextblocks Identified.", null);
								try
								{
									List<ReportCollectionDefaultAgendaTextblock> lDefaultMailTextBlocks = aContext.ReportCollectionDefaultAgendaTextblocks.Include(s => s.TextBlockTemplate).Where(s => s.ReportCollection.Folder.ProjectID == lProjectId && s.TextBlockTemplate.ProjectID != lProjectId).ToList();
									while (lDefaultMailTextBlocks.Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
									{
										TextBlockTemplate lFaultyTemplate = lDefaultMailTextBlocks.First(s => s.TextBlockTemplate.ProjectID != lProjectId).TextBlockTemplate;
										TextBlockTemplate lCorrectTemplate = aContext.TextBlockTemplates.FirstOrDefault(s => s.ProjectID == lProjectId && s.TextBlockTemplateName == lFaultyTemplate.TextBlockTemplateName);
										if (lCorrectTemplate == null)
										{
											lCorrectTemplate = lFillTextBlockTemplate(lCorrectTemplate, lFaultyTemplate, lProjectId);
										}
										foreach (ReportCollectionDefaultAgendaTextblock lDefaultAgendaTextBlock in lDefaultMailTextBlocks.Where(s => s.TextBlockTemplateID == lFaultyTemplate.TextBlockTemplateID).Reverse())
										{
											lDefaultAgendaTextBlock.TextBlockTemplateID = lCorrectTemplate.TextBlockTemplateID;
											lDefaultAgendaTextBlock.TextBlockTemplate = lCorrectTemplate;
										}
									}
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0008) + "Inconsistencies found: ReportCollectionDefaultAgendaTextblocks. Rollback Transaction.", exception);
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0008);
									return false;
								}
							}
							// Report text blocks reach their project through Report,
							// ReportCollection and Folder, and Report is included alongside the
							// template; failures report TexBl0006.
							if (aContext.ReportTextBlocks.Where(s => s.Report.ReportCollection.Folder.ProjectID == lProjectId).Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "ReportTextBlocks Identified.", null);
								try
								{
									List<ReportTextBlock> lReportTextBlocks = aContext.ReportTextBlocks.Include(s => s.TextBlockTemplate).Include(s => s.Report).Where(s => s.Report.ReportCollection.Folder.ProjectID == lProjectId && s.TextBlockTemplate.ProjectID != lProjectId).ToList();
									while (lReportTextBlocks.Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
									{
										TextBlockTemplate lFaultyTemplate = lReportTextBlocks.First(s => s.TextBlockTemplate.ProjectID != lProjectId).TextBlockTemplate;
										TextBlockTemplate lCorrectTemplate = aContext.TextBlockTemplates.FirstOrDefault(s => s.ProjectID == lProjectId && s.TextBlockTemplateName == lFaultyTemplate.TextBlockTemplateName);
										if (lCorrectTemplate == null)
										{
											lCorrectTemplate = lFillTextBlockTemplate(lCorrectTemplate, lFaultyTemplate, lProjectId);
										}
										foreach (ReportTextBlock lReportTextBlock in lReportTextBlocks.Where(s => s.TextBlockTemplateID == lFaultyTemplate.TextBlockTemplateID).Reverse())
										{
											lReportTextBlock.TextBlockTemplateID = lCorrectTemplate.TextBlockTemplateID;
											lReportTextBlock.TextBlockTemplate = lCorrectTemplate;
										}
									}
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0006) + "Inconsistencies found: ReportTextBlock. Rollback Transaction.", exception);
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0006);
									return false;
								}
							}
							// Agenda text blocks reach their project through Agenda instead, which
							// is included with the template; failures report TexBl0010.
							if (aContext.AgendaTextBlocks.Where(s => s.Agenda.ReportCollection.Folder.ProjectID == lProjectId).Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "AgendaTextBlocks Identified.", null);
								try
								{
									List<AgendaTextBlock> lAgendaTextBlocks = aContext.AgendaTextBlocks.Include(s => s.TextBlockTemplate).Include(s => s.Agenda).Where(s => s.Agenda.ReportCollection.Folder.ProjectID == lProjectId && s.TextBlockTemplate.ProjectID != lProjectId).ToList();
									while (lAgendaTextBlocks.Any(s => s.TextBlockTemplate.ProjectID != lProjectId))
									{
										TextBlockTemplate lFaultyTemplate = lAgendaTextBlocks.First(s => s.TextBlockTemplate.ProjectID != lProjectId).TextBlockTemplate;
										TextBlockTemplate lCorrectTemplate = aContext.TextBlockTemplates.FirstOrDefault(s => s.ProjectID == lProjectId && s.TextBlockTemplateName == lFaultyTemplate.TextBlockTemplateName);
										if (lCorrectTemplate == null)
										{
											lCorrectTemplate = lFillTextBlockTemplate(lCorrectTemplate, lFaultyTemplate, lProjectId);
										}
										foreach (AgendaTextBlock lAgendaTextBlock in lAgendaTextBlocks.Where(s => s.TextBlockTemplateID == lFaultyTemplate.TextBlockTemplateID).Reverse())
										{
											lAgendaTextBlock.TextBlockTemplateID = lCorrectTemplate.TextBlockTemplateID;
											lAgendaTextBlock.TextBlockTemplate = lCorrectTemplate;
										}
									}
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0010) + "Inconsistencies found: AgendaTextBlock. Rollback Transaction.", exception);
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0010);
									return false;
								}
							}
							// Report collections hold two optional template references directly;
							// an empty slot counts as consistent, so only a set slot that points
							// at another project triggers this repair.
							if (aContext.ReportCollections.Where(s => s.Folder.ProjectID == lProjectId).Any(s => (s.ReportItemTextblockForItemsThatAreNotRoot != null && s.ReportItemTextblockForItemsThatAreNotRoot.ProjectID != lProjectId) || (s.ReportItemTextblockForRoot != null && s.ReportItemTextblockForRoot.ProjectID != lProjectId)))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "ReportItemDefaultTextBlocks Identified.", null);
								try
								{
									List<ReportCollection> lReportCollections = aContext.ReportCollections.Include(s => s.ReportItemTextblockForItemsThatAreNotRoot).Include(s => s.ReportItemTextblockForRoot).Where(s => s.Folder.ProjectID == lProjectId && (s.ReportItemTextblockForItemsThatAreNotRoot.ProjectID != lProjectId || s.ReportItemTextblockForRoot.ProjectID != lProjectId)).ToList();
									// Loops until neither slot of any loaded collection points
									// outside the project, handling one faulty template per pass.
									while (lReportCollections.Any(s => (s.ReportItemTextblockForItemsThatAreNotRoot != null && s.ReportItemTextblockForItemsThatAreNotRoot.ProjectID != lProjectId) || (s.ReportItemTextblockForRoot != null && s.ReportItemTextblockForRoot.ProjectID != lProjectId)))
									{
										TextBlockTemplate lFaultyTemplate = null;
										// The not-root slot is searched first, and the root slot
										// is looked at only when no not-root slot is faulty.
										if (lReportCollections.Any(s => s.ReportItemTextblockForItemsThatAreNotRoot != null && s.ReportItemTextblockForItemsThatAreNotRoot.ProjectID != lProjectId))
										{
											lFaultyTemplate = lReportCollections.FirstOrDefault(s => s.ReportItemTextblockForItemsThatAreNotRoot != null && s.ReportItemTextblockForItemsThatAreNotRoot.ProjectID != lProjectId).ReportItemTextblockForItemsThatAreNotRoot;
										}
										if (lFaultyTemplate == null)
										{
											if (lReportCollections.Any(s => s.ReportItemTextblockForRoot != null && s.ReportItemTextblockForRoot.ProjectID != lProjectId))
											{
												lFaultyTemplate = lReportCollections.FirstOrDefault(s => s.ReportItemTextblockForRoot != null && s.ReportItemTextblockForRoot.ProjectID != lProjectId).ReportItemTextblockForRoot;
											}
										}
										if (lFaultyTemplate != null)
										{
											// The lookup by name within the project is the same as
											// for the usage rows above.
											TextBlockTemplate lCorrectTemplate = aContext.TextBlockTemplates.FirstOrDefault(s => s.ProjectID == lProjectId && s.TextBlockTemplateName == lFaultyTemplate.TextBlockTemplateName);
											if (lCorrectTemplate == null)
											{
												lCorrectTemplate = lFillTextBlockTemplate(lCorrectTemplate, lFaultyTemplate, lProjectId);
											}
											// A collection matches when either slot holds the
											// faulty template, and the two slots are then checked
											// separately, so a collection that uses it in both
											// gets both replaced.
											foreach (ReportCollection lReportCollection in lReportCollections.Where(s => (s.ReportItemTextblockForItemsThatAreNotRoot != null && s.ReportItemTextblockForItemsThatAreNotRoot.TextBlockTemplateID == lFaultyTemplate.TextBlockTemplateID) || (s.ReportItemTextblockForRoot != null && s.ReportItemTextblockForRoot.TextBlockTemplateID == lFaultyTemplate.TextBlockTemplateID)).Reverse())
											{
												if (lReportCollection.ReportItemTextblockForItemsThatAreNotRoot != null && lReportCollection.ReportItemTextblockForItemsThatAreNotRoot.TextBlockTemplateID == lFaultyTemplate.TextBlockTemplateID)
												{
													// Only the navigation property is assigned for these
													// slots, unlike the usage rows above, which also set
													// TextBlockTemplateID.
													lReportCollection.ReportItemTextblockForItemsThatAreNotRoot = lCorrectTemplate;
												}
												if (lReportCollection.ReportItemTextblockForRoot != null && lReportCollection.ReportItemTextblockForRoot.TextBlockTemplateID == lFaultyTemplate.TextBlockTemplateID)
												{
													lReportCollection.ReportItemTextblockForRoot = lCorrectTemplate;
												}
											}
										}
										else
										{
											//Even after trying a fix we somehow didn't find the faulty Template. We should at least set this fault
											ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0003) + "Inconsistencies found: ReportItemDefaultTextBlocks. No Faulty Template found - List not cleared!", null);
											// The code is recorded and the loop is left, but the
											// changes are still saved and the run goes on to
											// commit; the non-empty status then keeps the fixed
											// keys from being written and makes the method return
											// false.
											aStatus.Add(ErrorCodes.TexBl0003);
											break;
										}
									}
									// Saves the reassigned slots of all affected collections of
									// this project.
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0003) + "Inconsistencies found: ReportItemDefaultTextBlocks. Rollback Transaction.", exception);
									// Rolls back the whole transaction and returns false with
									// TexBl0003, the same code the loop itself uses.
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0003);
									return false;
								}
							}
							// Turns off every dynamic filter on the context, so the deletion
							// checks below run without the conditions those filters add.
							aContext.DisableAllFilters();
							//Now on to deletion-specific errors
							if (aContext.ReportCollectionDefaultTextblocks.Where(s => s.ReportCollection.Folder.ProjectID == lProjectId).Any(s => !s.IsDeleted && s.TextBlockTemplate.IsDeleted))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "ReportCollectionDefaultTextblocks with deletion Identified.", null);
								try
								{
									// Soft-deletes each still-active default text block whose
									// template is flagged deleted by setting the flag, the local
									// time and the current user's id; the rows stay in the table.
									foreach (ReportCollectionDefaultTextblock lDefaultTextBlock in aContext.ReportCollectionDefaultTextblocks.Where(s => s.ReportCollection.Folder.ProjectID == lProjectId && (!s.IsDeleted && s.TextBlockTemplate.IsDeleted)))
									{
										lDefaultTextBlock.IsDeleted = true;
										lDefaultTextBlock.DeletionDate = DateTime.Now;
										lDefaultTextBlock.DeletedByID = UserEnvironment.CurrentUser.UserID;
									}
									// Saved inside the transaction like the redirect fixes, so a
									// later failure also undoes these deletion marks.
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0004) + "Inconsistencies found: Deleted  ReportCollectionDefaultTextblocks. Rollback Transaction.", exception);
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0004);
									// Filters are restored before returning, because this exit
									// skips the EnableAllFilters call at the end of the project
									// loop.
									aContext.EnableAllFilters();
									return false;
								}
							}
							// Same soft-delete step for the default mail text blocks, reporting
							// TexBl0005 on failure.
							if (aContext.ReportCollectionDefaultMailTextblocks.Where(s => s.ReportCollection.Folder.ProjectID == lProjectId).Any(s => !s.IsDeleted && s.TextBlockTemplate.IsDeleted))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "ReportCollectionDefaultMailTextblocks with deletion Identified.", null);
								try
								{
									foreach (ReportCollectionDefaultMailTextblock lDefaultMailTextBlock in aContext.ReportCollectionDefaultMailTextblocks.Where(s => s.ReportCollection.Folder.ProjectID == lProjectId && (!s.IsDeleted && s.TextBlockTemplate.IsDeleted)))
									{
										lDefaultMailTextBlock.IsDeleted = true;
										lDefaultMailTextBlock.DeletionDate = DateTime.Now;
										lDefaultMailTextBlock.DeletedByID = UserEnvironment.CurrentUser.UserID;
									}
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0005) + "Inconsistencies found: Deleted ReportCollectionDefaultMailTextblocks. Rollback Transaction.", exception);
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0005);
									aContext.EnableAllFilters();
									return false;
								}
							}
							// Same soft-delete step for the default agenda text blocks, reporting
							// TexBl0009 on failure.
							if (aContext.ReportCollectionDefaultAgendaTextblocks.Where(s => s.ReportCollection.Folder.ProjectID == lProjectId).Any(s => !s.IsDeleted && s.TextBlockTemplate.IsDeleted))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "ReportCollectionDefaultAgendaTextblocks with deletion Identified.", null);
								try
								{
									foreach (ReportCollectionDefaultAgendaTextblock lDefaultAgendaTextBlock in aContext.ReportCollectionDefaultAgendaTextblocks.Where(s => s.ReportCollection.Folder.ProjectID == lProjectId && (!s.IsDeleted && s.TextBlockTemplate.IsDeleted)))
									{
										lDefaultAgendaTextBlock.IsDeleted = true;
										lDefaultAgendaTextBlock.DeletionDate = DateTime.Now;
										lDefaultAgendaTextBlock.DeletedByID = UserEnvironment.CurrentUser.UserID;
									}
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0009) + "Inconsistencies found: Deleted ReportCollectionDefaultAgendaTextblocks. Rollback Transaction.", exception);
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0009);
									aContext.EnableAllFilters();
									return false;
								}
							}
							// Same soft-delete step for report text blocks, scoped through their
							// report's collection, reporting TexBl0007 on failure.
							if (aContext.ReportTextBlocks.Where(s => s.Report.ReportCollection.Folder.ProjectID == lProjectId).Any(s => !s.IsDeleted && s.TextBlockTemplate.IsDeleted))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "ReportTextBlocks with deletion Identified.", null);
								try
								{
									foreach (ReportTextBlock lReportTextBlock in aContext.ReportTextBlocks.Where(s => s.Report.ReportCollection.Folder.ProjectID == lProjectId && (!s.IsDeleted && s.TextBlockTemplate.IsDeleted)))
									{
										lReportTextBlock.IsDeleted = true;
										lReportTextBlock.DeletionDate = DateTime.Now;
										lReportTextBlock.DeletedByID = UserEnvironment.CurrentUser.UserID;
									}
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0007) + "Inconsistencies found: Deleted ReportTextBlocks. Rollback Transaction.", exception);
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0007);
									aContext.EnableAllFilters();
									return false;
								}
							}
							// Same soft-delete step for agenda text blocks, scoped through their
							// agenda, reporting TexBl0011 on failure.
							if (aContext.AgendaTextBlocks.Where(s => s.Agenda.ReportCollection.Folder.ProjectID == lProjectId).Any(s => !s.IsDeleted && s.TextBlockTemplate.IsDeleted))
							{
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "AgendaTextBlocks with deletion Identified.", null);
								try
								{
									foreach (AgendaTextBlock lAgendaTextBlock in aContext.AgendaTextBlocks.Where(s => s.Agenda.ReportCollection.Folder.ProjectID == lProjectId && (!s.IsDeleted && s.TextBlockTemplate.IsDeleted)))
									{
										lAgendaTextBlock.IsDeleted = true;
										lAgendaTextBlock.DeletionDate = DateTime.Now;
										lAgendaTextBlock.DeletedByID = UserEnvironment.CurrentUser.UserID;
									}
									aContext.SaveChanges();
								}
								catch (Exception exception)
								{
									ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", ErrorLogger.ErrorCode(ErrorCodes.TexBl0011) + "Inconsistencies found: Deleted AgendaTextBlocks. Rollback Transaction.", exception);
									lTransaction.Rollback();
									lTransaction.Dispose();
									aStatus.Add(ErrorCodes.TexBl0011);
									aContext.EnableAllFilters();
									return false;
								}
							}
							// Restores the filters before the next project, whose redirect checks
							// at the top of the loop then run with the filters on again.
							aContext.EnableAllFilters();
						}
						//Done with iteration over all projects.
						if (SetFixedFlag && !aStatus.Any())
						{
							// Keys are written only when SetFixedFlag is set and no error code was
							// collected, such as a TexBl0003 from the collection loop; projects
							// that already hold the key are skipped, so no duplicate is added.
							foreach (Project lProject in lProjects)
							{
								if (!TableUpgrade.KeyExists("FixIncorrectTextBlockUsages_v4", lProject.ProjectNumber, aContext))
								{
									// Written through the same context and transaction, so the
									// keys commit or roll back together with the repairs.
									TableUpgrade.AddKey("FixIncorrectTextBlockUsages_v4", lProject.ProjectNumber, true, aContext);
								}
							}
						}
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "Committing Transaction.", null);
						// Reaching the commit means no category returned early, although aStatus
						// may still hold TexBl0003.
						aContext.CommitAndDispose(lTransaction);
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "Transaction Committed.", null);
					}
					catch (Exception e)
					{
						// Catches failures outside the per-category handlers, such as the
						// existence queries, the key writes or the commit itself.
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "DbFixes.CheckAndTryFix_IncorrectTextblockUsages", "Error during transaction commit. Rollback Transaction.", e);
						lTransaction.Rollback();
						lTransaction.Dispose();
						// Returns false without adding a code, so aStatus can be empty while the
						// result is false.
						return false;
					}
				}
			}
			// Reached when no repair was needed or after a commit; the result is true only when no
			// error code was collected.
			return !aStatus.Any();
		}
	}
}
