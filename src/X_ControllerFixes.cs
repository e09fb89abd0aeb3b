/*
 * Repairs duplicated rows already stored in the database. It soft-deletes repeated telephone and
 * mail entries of one project's employees and companies, merges duplicate text block templates and
 * their link rows, and merges report item statuses that are identical. Each method takes an open
 * Entities context, logs progress through ErrorLogger.StaticLogger, and reports failures it
 * catches by logging them and returning false. The first two methods consult TableUpgrade keys, so
 * a finished repair is skipped on later runs unless CheckFixedFlag is false, and they record the
 * key afterwards when SetFixedFlag is true. Duplicates are collapsed onto one kept row, and rows
 * that reference the others are repointed to it before the others are removed.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{

	public partial class XControllerFixes
	{
		#region Methods
		/// <summary>
		/// Soft-deletes duplicate phone and mail entries of project aGartetixXProjectID. It returns
		/// true both when the work ran and when it was skipped because the key for aOldProjektID
		/// already exists.
		/// </summary>
		public static bool FixDoublePhonesAndMails(int aGartetixXProjectID, int aOldProjektID, Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
		{
			try
			{
				// The key is looked up by the old project number, not by the GartetixX project ID.
				// Passing CheckFixedFlag = false runs the repair regardless of the key.
				if (!CheckFixedFlag || !TableUpgrade.KeyExists("FixDoubleMailAddressesTelephoneNumbers", aOldProjektID, aContext))
				{
					// Personen
					IQueryable<EmployeeProjectData> lEmployeeProjectData = aContext.EmployeeProjectData
						.Where(s => s.ProjectID == aGartetixXProjectID)
						.Include(s => s.EmployeeProjectDataTelephones)
						.Include(s => s.EmployeeProjectDataMailAddresses);

					// Firmen
					IQueryable<CompanyProjectData> lCompanyProjectData = aContext.CompanyProjectData
						.Where(s => s.ProjectID == aGartetixXProjectID)
						.Include(s => s.CompanyProjectDataTelephones)
						.Include(s => s.CompanyProjectDataMailAddresses);

					ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes.FixDoublePhonesAndMails", "Applying fix for Project: " + aGartetixXProjectID.ToString() + " / Projekt: " + aOldProjektID.ToString(), null);

					// The query executes here, and Include loads both child collections with each
					// parent, so the inner loops work purely in memory on tracked entities.
					foreach (EmployeeProjectData lData in lEmployeeProjectData)
					{
						// A deleted parent is left untouched, including all of its phones and
						// mails.
						if (!lData.IsDeleted)
						{
							// OrderBy on a bool puts false before true, so a phone whose own ID
							// equals the parent's ID is visited first and becomes the kept entry
							// of its group. Otherwise the loaded order is kept, since OrderBy is
							// stable.
							foreach (EmployeeProjectDataTelephone lPhone in lData.EmployeeProjectDataTelephones.OrderBy(s => s.EmployeeProjectDataTelephoneID != s.EmployeeProjectDataID))
							{
								// A phone already marked by an earlier pass is skipped, so in each
								// group only the first visited entry survives. Example: ids 5, 7
								// and 9 share key, type and default flag; 5 is visited first and
								// marks 7 and 9, which are then skipped, so only 5 stays.
								if (!lPhone.IsDeleted)
								{
									// Entries count as duplicates when ProjectItemKey,
									// TelephoneTypeMeaning and IsDefaultType match; the stored
									// number itself is not compared.
									foreach (EmployeeProjectDataTelephone lPhoneToDelete in lData.EmployeeProjectDataTelephones.Where(s =>
																																			s.EmployeeProjectDataTelephoneID != lPhone.EmployeeProjectDataTelephoneID &&
																																			s.ProjectItemKey == lPhone.ProjectItemKey &&
																																			s.TelephoneTypeMeaning == lPhone.TelephoneTypeMeaning &&
																																			s.IsDefaultType == lPhone.IsDefaultType))
									{
										// This only sets the flag on the tracked entity; nothing
										// reaches the database until SaveChanges.
										lPhoneToDelete.IsDeleted = true;
									}
								}
							}

							// Same ordering rule as for phones, using the mail address ID, so the
							// entry whose ID equals the parent's ID is kept first.
							foreach (EmployeeProjectDataMailAddress lMail in lData.EmployeeProjectDataMailAddresses.OrderBy(s => s.EmployeeProjectDataMailAddressID != s.EmployeeProjectDataID))
							{
								if (!lMail.IsDeleted)
								{
									// Mail duplicates match on ProjectItemKey,
									// MailAddressTypeMeaning and IsDefaultType; the address text
									// is not compared.
									foreach (EmployeeProjectDataMailAddress lMailToDelete in lData.EmployeeProjectDataMailAddresses.Where(s =>
																																				s.EmployeeProjectDataMailAddressID != lMail.EmployeeProjectDataMailAddressID &&
																																				s.ProjectItemKey == lMail.ProjectItemKey &&
																																				s.MailAddressTypeMeaning == lMail.MailAddressTypeMeaning &&
																																				s.IsDefaultType == lMail.IsDefaultType))
									{
										lMailToDelete.IsDeleted = true;
									}
								}
							}
						}
					}

					// Companies get the same keep-first, mark-the-rest treatment through their own
					// phone and mail collections.
					foreach (CompanyProjectData lData in lCompanyProjectData)
					{
						if (!lData.IsDeleted)
						{
							foreach (CompanyProjectDataTelephone lPhone in lData.CompanyProjectDataTelephones.OrderBy(s => s.CompanyProjectDataTelephoneID != s.CompanyProjectDataID))
							{
								if (!lPhone.IsDeleted && !lPhone.IsDeleted)
								{
									foreach (CompanyProjectDataTelephone lPhoneToDelete in lData.CompanyProjectDataTelephones.Where(s =>
																																				s.CompanyProjectDataTelephoneID != lPhone.CompanyProjectDataTelephoneID &&
																																				s.ProjectItemKey == lPhone.ProjectItemKey &&
																																				s.TelephoneTypeMeaning == lPhone.TelephoneTypeMeaning &&
																																				s.IsDefaultType == lPhone.IsDefaultType))
									{
										lPhoneToDelete.IsDeleted = true;
									}
								}
							}

							foreach (CompanyProjectDataMailAddress lMail in lData.CompanyProjectDataMailAddresses.OrderBy(s => s.CompanyProjectDataMailAddressID != s.CompanyProjectDataID))
							{
								if (!lMail.IsDeleted && !lMail.IsDeleted)
								{
									foreach (CompanyProjectDataMailAddress lMailToDelete in lData.CompanyProjectDataMailAddresses.Where(s =>
																																			s.CompanyProjectDataMailAddressID != lMail.CompanyProjectDataMailAddressID &&
																																			s.ProjectItemKey == lMail.ProjectItemKey &&
																																			s.MailAddressTypeMeaning == lMail.MailAddressTypeMeaning &&
																																			s.IsDefaultType == lMail.IsDefaultType))
									{
										lMailToDelete.IsDeleted = true;
									}
								}
							}
						}
					}

					// One save writes the changes of both loops together. If anything before it
					// throws, nothing is written, though the flags stay set on the entities
					// tracked by aContext.
					aContext.SaveChanges();

					// Fix as Flag to the DB
					if (SetFixedFlag && !TableUpgrade.KeyExists("FixDoubleMailAddressesTelephoneNumbers", aOldProjektID, aContext))
					{
						// The key is checked again before it is added, so a run with
						// CheckFixedFlag = false does not add it a second time.
						TableUpgrade.AddKey("FixDoubleMailAddressesTelephoneNumbers", aOldProjektID, false, aContext);
					}
				}

				return true;
			}
			catch (Exception e)
			{
				// Any failure, including one from SaveChanges or TableUpgrade, lands here, and the
				// caller gets false.
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Exception, "FixDoublePhonesAndMails", "Cannot connect to database", e);

				return false;
			}

		}

		/// <summary>
		/// This fix is to merge duplicate texts from textblocks.
		/// </summary>
		public static bool FixDuplicateTextBlocks(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true)
		{
			bool RunFix = false;
			// Every project is loaded once. The list drives both the decision whether to run and
			// the key writing at the end.
			List<Project> lAllProjects = aContext.Projects.ToList();

			if (!CheckFixedFlag)
			{
				RunFix = true;
			}
			else
			{
				// One project without the key is enough to run. The SQL below is not filtered by
				// project, so it always covers the whole database.
				foreach (Project lProject in lAllProjects)
				{
					if (!TableUpgrade.KeyExists("FixDuplicateTextBlockObjects", lProject.ProjectNumber, aContext))
					{
						RunFix = true;
						break;
					}
				}
			}

			if (RunFix)
			{
				// lSQL and lStep live outside the try, so the catch can log the stage and the last
				// statement that was built.
				string lSQL = string.Empty;
				string lStep = "Beginning";
				int lIdToStay = 0;
				List<int> lIdsToDelete = null;
				// The queries and commands below go through aContext.Database on this transaction,
				// so a failure at any stage rolls back all stages together.
				using (var transaction = aContext.Database.BeginTransaction())
				{
					ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes.FixDuplicateTextBlocks", "Starting Transaction", null);
					try
					{
						//*-------------------------------------------------------------*
						//  XTextBlockTemplates
						//*-------------------------------------------------------------*
						lStep = "TextBlockTemplates";

						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes.FixDuplicateTextBlocks", "Applying fix for Projectwide.", null);
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes.FixDuplicateTextBlocks", "Handle TextBlockTemplates.", null);
						// Finds (project, name, type) combinations that occur more than once. The
						// aliases map the columns onto QueryResult_TextBlocks; Count is not read
						// afterwards.
						lSQL = "SELECT ProjectID AS ProjectID, TextBlockTemplateName AS Name, TextBlockTemplateType AS PositionType, COUNT(*) AS Count" +
							   " FROM TextBlockTemplates GROUP BY ProjectID, TextBlockTemplateName, TextBlockTemplateType HAVING COUNT(*) > 1";

						foreach (QueryResult_TextBlocks lResult in aContext.Database.SqlQuery<QueryResult_TextBlocks>(lSQL).ToList())
						{
							// The matching templates are reloaded as entities so their ContentText
							// can be compared in memory.
							List<TextBlockTemplate> lTextBlockTemplateEntries = aContext.TextBlockTemplates.Where(s => s.ProjectID == lResult.ProjectID && s.TextBlockTemplateName == lResult.Name && s.TextBlockTemplateType == (TextBlockTemplateType)lResult.PositionType).ToList();

							// Templates that share a name but differ in content are not merged:
							// each distinct content keeps one template. Example: ids 10, 11 and 12
							// with contents a, a and b give 10 kept and 11 removed for a, and 12
							// kept alone for b.
							HashSet<string> lContentTexts = new HashSet<string>(lTextBlockTemplateEntries.Select(s => s.ContentText).Distinct());
							foreach (string lContentText in lContentTexts)
							{
								// The kept template is the first one in the order the query
								// returned the entries.
								lIdToStay = lTextBlockTemplateEntries.First(s => s.ContentText == lContentText).TextBlockTemplateID;

								lIdsToDelete = lTextBlockTemplateEntries.Where(s => s.ContentText == lContentText && s.TextBlockTemplateID != lIdToStay).Select(s => s.TextBlockTemplateID).ToList();

								List<string> lTableNamesToAdjustTo = new List<string>();
								// The switch picks the tables whose TextBlockTemplateID column
								// refers to this kind of template.
								switch (lResult.PositionType)
								{
									case (int)TextBlockTemplateType.AgendaTextBlock: //Agenda
										lTableNamesToAdjustTo.Add("AgendaTextBlocks");
										break;
									case (int)TextBlockTemplateType.DefaultMessageTextBlock: //DefaultMessageTextBlock
										lTableNamesToAdjustTo.Add("ReportCollectionDefaultMailTextblocks");
										break;
									// Root templates are referenced by two columns of
									// ReportCollections rather than by a TextBlockTemplateID
									// column. They are repointed here and no table is added to the
									// list, so only the delete below runs for them.
									case (int)TextBlockTemplateType.ReportRootTextBlock: //ReportRootTextBlock
																						 //Update ReportCollections. Because Textblocks could be contained twice for different linkes
										if (lIdsToDelete.Any())
										{
											foreach (string lFieldName in new string[] { "ReportItemTextBlockForRootID", "ReportITemTextBlockForItemsThatAreNotRootID" })
											{
												// Example: keeping 10 and removing 11 and 13 gives
												// UPDATE ReportCollections SET
												// ReportItemTextBlockForRootID = 10 WHERE
												// ReportItemTextBlockForRootID IN(11 , 13).
												lSQL = string.Format("UPDATE ReportCollections SET {0} = {1} WHERE {0} IN({2})", lFieldName, lIdToStay, string.Join(" , ", lIdsToDelete));
												aContext.Database.ExecuteSqlCommand(lSQL);
											}
										}
										break;
									// Every other template type is referenced from both report
									// text blocks and collection default text blocks.
									default:
										lTableNamesToAdjustTo.Add("ReportTextBlocks");
										lTableNamesToAdjustTo.Add("ReportCollectionDefaultTextBlocks");
										break;
								}
								//Update depending Tables
								if (lIdsToDelete.Any())
								{
									// References are repointed before the delete, so no row is
									// left pointing at a removed template.
									foreach (string lTable in lTableNamesToAdjustTo)
									{
										lSQL = string.Format("UPDATE {0} SET TextBlockTemplateID = {1} WHERE TextBlockTemplateID IN ({2})", lTable, lIdToStay, string.Join(" , ", lIdsToDelete));
										aContext.Database.ExecuteSqlCommand(lSQL);
									}

									lSQL = string.Format("DELETE FROM Textblocktemplates WHERE TextblockTemplateID in ({0})", string.Join(" , ", lIdsToDelete));
									aContext.Database.ExecuteSqlCommand(lSQL);
								}
							}
						}

						//*-------------------------------------------------------------*
						//  ReportTextBlocks 
						//*-------------------------------------------------------------*
						lStep = "ReportTextBlocks";
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes.FixDuplicateTextBlocks", "Handle ReportTextBlocks.", null);
						// SortingNumber is grouped on but not selected, so the same report,
						// template and position can come back once per duplicated sorting number.
						// Repeating the delete for it removes nothing further.
						lSQL = "SELECT ReportID AS ReportID, TextBlockTemplateID AS TextBlockTemplateID, ReportTextBlockPosition AS PositionType, COUNT(*) AS Count" +
							   " FROM ReportTextBlocks GROUP BY ReportID, TextBlockTemplateID, SortingNumber, ReportTextBlockPosition HAVING COUNT(*) > 1";

						List<QueryResult_TextBlocks> lTextBlockResult = aContext.Database.SqlQuery<QueryResult_TextBlocks>(lSQL).ToList();
						foreach (QueryResult_TextBlocks lResult in lTextBlockResult)
						{
							// Keeps the lowest ReportTextBlockID for each SortingNumber. Example:
							// ids 3 and 4 at sorting 1 and id 5 at sorting 2 leave 3 and 5, and 4
							// is deleted.
							lSQL = string.Format("DELETE FROM ReportTextBlocks WHERE ReportID = {0} AND TextBlockTemplateID = {1} AND ReportTextBlockPosition = {2} AND ReportTextBlockID NOT IN (SELECT MIN(ReportTextBlockID) FROM ReportTextBlocks WHERE ReportID = {0} AND TextBlockTemplateID = {1} AND ReportTextBlockPosition = {2} GROUP BY SortingNumber)", lResult.ReportID, lResult.TextBlockTemplateID, lResult.PositionType);
							aContext.Database.ExecuteSqlCommand(lSQL);
						}

						//*-------------------------------------------------------------*
						//  ReportcollectionDefaultTextBlocks 
						//*-------------------------------------------------------------*
						lStep = "ReportcollectionDefaultTextBlocks";
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes.FixDuplicateTextBlocks", "Handle ReportCollectionDefaultTextBlocks.", null);
						// Here duplicates are rows that link the same template at the same
						// position to one collection.
						lSQL = "SELECT TextBlockTemplateID AS TextBlockTemplateID, ReportTextBlockPosition AS PositionType, ReportCollectionID AS ReportCollectionID," +
							   "  COUNT(*) as Count FROM ReportCollectionDefaultTextBlocks GROUP BY TextBlockTemplateID, ReportTextBlockPosition, ReportCollectionID HAVING COUNT(*) > 1";

						List<QueryResult_TextBlocks> lDoubles = aContext.Database.SqlQuery<QueryResult_TextBlocks>(lSQL).ToList();
						foreach (QueryResult_TextBlocks lResult in lDoubles)
						{
							// TOP 1 has no ORDER BY, so the kept row is whichever row the server
							// returns first. Every other row with the same three values is deleted
							// next.
							lSQL = string.Format("SELECT TOP 1 ReportCollectionDefaultTextBlockID FROM ReportCollectionDefaultTextBlocks WHERE ReportCollectionID = {0} AND TextBlockTemplateID = {1} AND ReportTextBlockPosition = {2}", lResult.ReportCollectionID, lResult.TextBlockTemplateID, lResult.PositionType);
							lIdToStay = aContext.Database.SqlQuery<int>(lSQL).First();

							lSQL = string.Format("DELETE FROM ReportCollectionDefaultTextBlocks WHERE ReportCollectionID = {0} AND TextBlockTemplateID = {1} AND ReportTextBlockPosition = {2} AND ReportCollectionDefaultTextBlockID NOT IN({3})", lResult.ReportCollectionID, lResult.TextBlockTemplateID, lResult.PositionType, lIdToStay);
							aContext.Database.ExecuteSqlCommand(lSQL);
						}

						//*-------------------------------------------------------------*
						//  ReportCollectionDefaultMailTextBlocks
						//*-------------------------------------------------------------*
						lStep = "ReportCollectionDefaultMailTextBlocks";
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes.FixDuplicateTextBlocks", "Handle ReportCollectionDefaultMailTextBlocks.", null);
						//No need to handle PositionTyp, because there is no difference between subject and message
						lSQL = "SELECT TextBlockTemplateID AS TextBlockTemplateID, ReportCollectionID AS ReportCollectionID, COUNT(*) as Count" +
							   " FROM ReportCollectionDefaultMailTextblocks GROUP BY TextBlockTemplateID, ReportCollectionID HAVING COUNT(*) > 1";

						List<QueryResult_TextBlocks> lMailTextDuplicates = aContext.Database.SqlQuery<QueryResult_TextBlocks>(lSQL).ToList();
						foreach (QueryResult_TextBlocks lResult in lMailTextDuplicates)
						{
							// In the mail table the key column is named
							// ReportCollectionDefaultTextblockID, and the delete below uses the
							// same name.
							lSQL = string.Format("SELECT TOP 1 ReportCollectionDefaultTextblockID FROM ReportCollectionDefaultMailTextblocks WHERE ReportCollectionID = {0} AND TextBlockTemplateID = {1}", lResult.ReportCollectionID, lResult.TextBlockTemplateID);
							lIdToStay = aContext.Database.SqlQuery<int>(lSQL).First();

							lSQL = string.Format("DELETE FROM ReportCollectionDefaultMailTextblocks WHERE ReportCollectionID = {0} AND TextBlockTemplateID = {1} AND ReportCollectionDefaultTextblockID NOT IN({2})", lResult.ReportCollectionID, lResult.TextBlockTemplateID, lIdToStay);
							aContext.Database.ExecuteSqlCommand(lSQL);
						}

						lStep = "Finishing";
						if (SetFixedFlag)
						{
							// Keys are added only for projects that lack one, so after a
							// successful run every project counts as done.
							foreach (Project lProject in lAllProjects)
							{
								if (!TableUpgrade.KeyExists("FixDuplicateTextBlockObjects", lProject.ProjectNumber, aContext))
								{
									TableUpgrade.AddKey("FixDuplicateTextBlockObjects", lProject.ProjectNumber, true, aContext);
								}
							}
						}

						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes.FixDuplicateTextBlocks", "Committing Transaction.", null);
						// The commit is the last step inside the try, after the keys are written.
						aContext.CommitAndDispose(transaction);
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes.FixDuplicateTextBlocks", "Transaction Committed.", null);
					}
					catch (System.Exception e)
					{
						// The log carries the stage and the last SQL built, which helps locate the
						// failing step before everything is rolled back.
						ErrorLogger.StaticLogger.Log(ErrorLogLevel.Exception, "XControllerFixes.FixDuplicateTextBlocks", "Error while consolidating Textblocks at " + lStep + ". Rollback Transaction. Sql: " + lSQL, e);
						transaction.Rollback();
						transaction.Dispose();
						return false;
					}
				}
			}

			// Also returned when every project already had the key and nothing ran.
			return true;
		}

		/// <summary>
		/// Merges report item statuses of one collection and status type that are identical in all
		/// compared display properties. Items are repointed to one kept status and the others are
		/// hard-deleted. It runs on every call and checks no TableUpgrade key.
		/// </summary>
		public static bool CheckAndMergeDuplicateStati(Entities aContext)
		{
			string lSql = string.Empty;
			List<int> lReportCollectionIds;

			try
			{
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Information, "XControllerFixes", "CheckAndMergeDuplicateStati - Start", null);

				// Keeps the current timeout, using 30 when none is set, before the limit is
				// lifted.
				int lOldCommandTimeout = aContext.Database.CommandTimeout ?? 30;

				// A value of 0 removes the command time limit for the grouping queries and updates
				// below.
				aContext.Database.CommandTimeout = 0;

				// Finds collections that have at least one group of non-deleted statuses equal in
				// all listed columns. The inner joins also group by folder project and leave out
				// statuses whose collection has no matching folder.
				lSql = $@"SELECT DISTINCT
                                ReportItemStatus.ReportCollectionID
                            FROM
                                ReportItemStatus	
                            JOIN ReportCollections
                                ON ReportItemStatus.ReportCollectionID = ReportCollections.ReportCollectionID
                            JOIN Folders
                                ON ReportCollections.FolderID = Folders.FolderID
                            WHERE ReportItemStatus.IsDeleted = 0
                            GROUP BY
                                ItemStatusName, ItemStatusDisplayName, FontName, FontSize, 
                                FontItalic, FontUnderline, FontBold, IsDefaultType, 
                                Alignment, FontForeColorArgb,FontBackColorArgb, ReportItemStatus.ReportCollectionID, StatusIsDisabled,
                                Folders.ProjectID
                            HAVING 
                                COUNT(*) > 1";
			}
			catch (Exception ex)
			{
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Exception, "CheckAndMergeDuplicateStati(aContext)", "Error while checking for duplicate stati. sql: " + lSql, ex);

				return false;
			}

			// The query runs here, outside both try blocks, so an error from it reaches the caller
			// instead of producing false.
			lReportCollectionIds = new List<int>(aContext.Database.SqlQuery<int>(lSql));

			if (lReportCollectionIds != null && lReportCollectionIds.Any())
			{
				try
				{
					foreach (int lReportCollectionId in lReportCollectionIds)
					{
						// Returns the status types within this collection that have duplicates.
						// This query has no IsDeleted filter; deleted rows are dropped by the
						// entity query below.
						lSql = $@"SELECT Distinct
                                    StatusType
                                FROM
                                    ReportItemStatus
                                WHERE ReportItemStatus.ReportCollectionID = {lReportCollectionId}
                                GROUP BY
                                    ItemStatusName, ItemStatusDisplayName, FontName, FontSize, 
                                    FontItalic, FontUnderline, FontBold, IsDefaultType, StatusType,
                                    Alignment, FontForeColorArgb,FontBackColorArgb, ReportCollectionID, StatusIsDisabled
                                HAVING 
                                    COUNT(*) > 1";

						foreach (int lStatusTypeId in new List<int>(aContext.Database.SqlQuery<int>(lSql)))
						{
							ReportItemStatusType lStatusType = (ReportItemStatusType)lStatusTypeId;

							// The working list holds the non-deleted statuses of this type in this
							// collection; each pass of the loop below takes one of them as the
							// keeper.
							List<ReportItemStatus> lDoubleStati = aContext.ReportItemStatus.Where(s => s.StatusType == lStatusType && s.ReportCollectionID == lReportCollectionId && !s.IsDeleted).ToList();

							if (lDoubleStati != null && lDoubleStati.Any())
							{
								// The loop ends because every pass removes at least lStatus.
								// Example: statuses 1, 2 and 3, with 1 and 3 identical. Pass one
								// keeps 1, moves items from 3 to 1, deletes 3 and leaves [2]; pass
								// two finds no match for 2 and removes it.
								while (lDoubleStati.Any())
								{
									ReportItemStatus lStatus = lDoubleStati.First();

									// Compares the same columns the SQL grouped on and excludes
									// the keeper by ID. The sequence is lazy and is evaluated
									// against lDoubleStati each time it is used.
									IEnumerable<int> lStatusIdsToDelete = lDoubleStati.Where(s =>
																					s.ItemStatusName == lStatus.ItemStatusName &&
																					s.ItemStatusDisplayName == lStatus.ItemStatusDisplayName &&
																					s.FontName == lStatus.FontName &&
																					s.FontSize == lStatus.FontSize &&
																					s.FontItalic == lStatus.FontItalic &&
																					s.FontUnderline == lStatus.FontUnderline &&
																					s.FontBold == lStatus.FontBold &&
																					s.IsDefaultType == lStatus.IsDefaultType &&
																					s.Alignment == lStatus.Alignment &&
																					s.FontForeColorArgb == lStatus.FontForeColorArgb &&
																					s.FontBackColorArgb == lStatus.FontBackColorArgb &&
																					s.StatusIsDisabled == lStatus.StatusIsDisabled &&
																					s.StatusType == lStatus.StatusType &&
																					s.ItemStatusID != lStatus.ItemStatusID).Select(s => s.ItemStatusID);

									if (lStatusIdsToDelete != null && lStatusIdsToDelete.Any())
									{
										// Items are repointed before the statuses are removed, so
										// no item refers to a deleted status.
										lSql = $@"UPDATE 
                                                    ReportItems 
                                                SET 
                                                    ReportItems.ItemStatusID = {lStatus.ItemStatusID}
                                                WHERE ReportItems.ItemStatusID IN ({string.Join(",", lStatusIdsToDelete)})";

										aContext.Database.ExecuteSqlCommand(lSql);

										// A hard delete, unlike the IsDeleted flag used for phones
										// and mails.
										lSql = string.Format("DELETE ReportItemStatus WHERE ItemStatusID IN ({0})", string.Join(",", lStatusIdsToDelete), lReportCollectionId, lStatusTypeId, lStatus.IsDefaultType);

										aContext.Database.ExecuteSqlCommand(lSql);

										// Merged statuses leave the working list, so they are
										// never chosen as keeper in a later pass.
										lDoubleStati.RemoveAll(s => lStatusIdsToDelete.Contains(s.ItemStatusID));
									}

									lDoubleStati.Remove(lStatus);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// No transaction is opened here, so statements already executed for earlier
					// collections stay in effect.
					ErrorLogger.StaticLogger.Log(ErrorLogLevel.Exception, "CheckAndMergeDuplicateStati(aContext)", "Error while fixing duplicate stati. sql: " + lSql, ex);

					return false;
				}
			}

			// Also returned when no collection had duplicates.
			return true;
		}
		#endregion
	}
}
