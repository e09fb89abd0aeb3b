/*
 * Runs one-time upgrade fixes over an Entities context. They bring report collection settings,
 * report item flags, document and image codes, and standard-image references up to date. Each fix
 * is gated by a TableUpgrade key. Some fixes loop over every project and check the key under the
 * project's ProjectNumber; others check it under a passed old project ID. A fix changes data
 * either by raw SQL UPDATE statements or by editing tracked entities, and then adds its key when
 * the set flag is true. Failures inside the fix work are logged through ErrorLogger and reported
 * as a false return; true means applied or already applied.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Gartetix.GartetixX.Log;
using static Gartetix.GartetixX.Log.ErrorLogger;

namespace Gartetix.GartetixX.Data;

public partial class XControllerFixes {
	#region "UpdateReportCollectionSettingStatusPrintingSettings"

	/// <summary>
	/// For every project without the StatusPrintingSettings key, or every project when
	/// CheckFixedFlag is false, sets the three PrintItemStatusLabel flags to 1 on all of that
	/// project's report collection settings. Projects are handled one at a time, so a failure
	/// returns false with earlier projects already updated and keyed. When
	/// aSkipMultipleProjectsFixes is true, nothing runs and the result is true.
	/// </summary>
	public static bool UpdateReportCollectionSettingStatusPrintingSettings(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true, bool aSkipMultipleProjectsFixes = false) {
		if (!aSkipMultipleProjectsFixes) {
			#region "Check projects"
			var changes_made = false;
			// Kept outside the loop so the catch can log which project failed; it stays 0 if the
			// failure happens before the first project is read.
			var lProjectID = 0;
			try {
				foreach (var lProject in aContext.Projects.ToList()) {
					lProjectID = lProject.ProjectID;
					// The key is stored per ProjectNumber, not per ProjectID, while the settings
					// query below filters by ProjectID.
					if (!CheckFixedFlag || !TableUpgrade.KeyExists("UpdateReportCollectionSetting_StatusPrintingSettings", lProject.ProjectNumber, aContext)) {

						// Only the IDs are loaded, because the change is written by SQL below
						// rather than through tracked entities.
						var lDataToUpdate = aContext.ReportCollectionSettings
							.Where(s => s.ReportCollection.Folder.ProjectID == lProject.ProjectID)
							.Select(s => s.ReportCollectionSettingID)
							.ToList();

						// Skips the SQL when the project has no settings, which also avoids
						// building an empty IN () list; the key is still added below, so such a
						// project counts as fixed.
						if (lDataToUpdate.Any()) {
							changes_made = true;
							ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, $"{nameof(XControllerFixes)}.{nameof(UpdateReportCollectionSettingStatusPrintingSettings)}", $"Applying fix for Project: {lProject.ProjectID}");

							// For example, IDs 4 and 7 give "... WHERE ReportCollectionSettingID
							// in (4, 7)".
							var sqlQuery = $"UPDATE ReportCollectionSettings SET PrintItemStatusLabel_Canceled = 1, PrintItemStatusLabel_Deferred = 1, PrintItemStatusLabel_Resubmission = 1 WHERE ReportCollectionSettingID in ({string.Join(", ", lDataToUpdate)})";

							// The command goes straight to the database, so settings entities
							// already tracked by aContext keep their old flag values in memory.
							aContext.Database.ExecuteSqlCommand(sqlQuery);
						}

						if (SetFixedFlag) {
							TableUpgrade.AddKey("UpdateReportCollectionSetting_StatusPrintingSettings", lProject.ProjectNumber, false, aContext);
						}
					}
				}
			} catch (Exception ex) {
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, $"{nameof(XControllerFixes)}.{nameof(UpdateReportCollectionSettingStatusPrintingSettings)}", $"Error while updating updating ReportCollectionSettings - StatusPrintingSettings for: {lProjectID}", ex);
				return false;
			} finally {
				// Runs whether the loop finished or threw, but only if at least one project had
				// settings to update.
				if (changes_made) {
					aContext.DetachAll(aUnchangedOnly: true);
				}
			}
			#endregion
		}
		return true;
	}

	#endregion

	#region "UpdateReportCollectionSettingToCFontSettings"

	/// <summary>
	/// For each unkeyed project, copies the text-and-header font name into the table-of-contents
	/// font and caps its size at 10. For example, size 12 gives 10 and size 9 stays 9. Changes are
	/// saved per project, and the skip and flag parameters behave as in the status-printing fix.
	/// </summary>
	public static bool UpdateReportCollectionSettingToCFontSettings(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true, bool aSkipMultipleProjectsFixes = false) {
		if (!aSkipMultipleProjectsFixes) {
			#region "Check projects"
			var changes_made = false;
			var lProjectID = 0;
			try {
				foreach (var lProject in aContext.Projects.ToList()) {
					lProjectID = lProject.ProjectID;

					if (!CheckFixedFlag || !TableUpgrade.KeyExists("UpdateReportCollectionSetting_ToCFontSettings", lProject.ProjectNumber, aContext)) {
						var lReportCollectionSettings = aContext.ReportCollectionSettings.Where(s => s.ReportCollection.Folder.ProjectID == lProject.ProjectID).ToList();
						if (lReportCollectionSettings.Any()) {
							changes_made = true;
							ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, $"{nameof(XControllerFixes)}.{nameof(UpdateReportCollectionSettingToCFontSettings)}", $"Applying fix for Project: {lProject.ProjectID}");
							foreach (var setting in lReportCollectionSettings) {
								setting.Font_ToC_FontName = setting.Font_TextAndHeader_FontName;
								setting.Font_ToC_Size = setting.Font_TextAndHeader_Size <= 10 ? setting.Font_TextAndHeader_Size : 10;
							}
							// Saved once per project, so on a later failure the earlier projects
							// remain saved and keyed.
							aContext.SaveChanges();
						}
						if (SetFixedFlag) {
							TableUpgrade.AddKey("UpdateReportCollectionSetting_ToCFontSettings", lProject.ProjectNumber, false, aContext);
						}
					}
				}
			} catch (Exception ex) {
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, $"{nameof(XControllerFixes)}.{nameof(UpdateReportCollectionSettingToCFontSettings)}", $"Error while updating updating ReportCollectionSettings - ToCFontSettings for: {lProjectID}", ex);
				return false;
			} finally {
				if (changes_made) {
					aContext.DetachAll(aUnchangedOnly: true);
				}
			}
			#endregion
		}
		return true;
	}

	#endregion

	/// <summary>
	/// For each project lacking the key, gives every report collection a settings row, and replaces
	/// zero font sizes with defaults. For collections linked to their last report that have no
	/// default textblocks yet, it copies textblocks from the report with the highest ReportCode.
	/// The method's own code calls no SaveChanges; entity states are set in aContext. A failure in
	/// any step is rethrown to the outer catch, which logs the project and returns false.
	/// </summary>
	public static bool UpdateReportCollectionFontSizesAndReportDefaults(Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true) {
		var lProjectID = 0;
		try {
			foreach (var lProject in aContext.Projects.ToList()) {
				#region "Check projects"
				lProjectID = lProject.ProjectID;
				if (CheckFixedFlag && !TableUpgrade.KeyExists("UpdateReportCollection_FontSizesAndReportDefaults", lProject.ProjectNumber, aContext)) {
					ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, $"{nameof(XControllerFixes)}.{nameof(UpdateReportCollectionFontSizesAndReportDefaults)}", $"Applying fix for Project: {lProject.ProjectID}");
					// Settings are included with each collection, so the null check below reflects
					// whether a settings row exists in the database.
					foreach (var lReportCollection in aContext.ReportCollections.Include(s=>s.ReportCollectionSetting).Where(s => s.Folder.ProjectID == lProject.ProjectID).ToList()) {

						#region "Create missing CollectionSetting"
						if (lReportCollection.ReportCollectionSetting == null) {
							try {
								lReportCollection.CreateNewCollectionSettings(aContext);
								// Marked Added so the new settings row is inserted; the later
								// state checks keep it Added instead of turning it into an update.
								aContext.Entry(lReportCollection.ReportCollectionSetting).State = EntityState.Added;
							} catch (Exception) {
								ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(UpdateReportCollectionFontSizesAndReportDefaults),
									$"Error while creating ReportCollectionSettings - For ReportCollection: {lReportCollection.ReportCollectionID}");
								// Rethrown so the outer catch stops the whole run and reports it
								// with the project ID.
								throw;
							}
						}
						#endregion

						#region "Update FontSizes"
						try {
							var lSettingsChanged = false;
							// A size of 0 is treated as unset. ClosedItem and ItemReschedule
							// default to 8, and the other six sizes default to 10; non-zero sizes
							// are never changed.
							if (lReportCollection.ReportCollectionSetting.Font_ClosedItem_Size == 0) {
								lReportCollection.ReportCollectionSetting.Font_ClosedItem_Size = 8;
								lSettingsChanged = true;
							}
							if (lReportCollection.ReportCollectionSetting.Font_ItemHistoryContent_Size == 0) {
								lReportCollection.ReportCollectionSetting.Font_ItemHistoryContent_Size = 10;
								lSettingsChanged = true;
							}
							if (lReportCollection.ReportCollectionSetting.Font_ItemReschedule_Size == 0) {
								lReportCollection.ReportCollectionSetting.Font_ItemReschedule_Size = 8;
								lSettingsChanged = true;
							}
							if (lReportCollection.ReportCollectionSetting.Font_NewItemContent_Size == 0) {
								lReportCollection.ReportCollectionSetting.Font_NewItemContent_Size = 10;
								lSettingsChanged = true;
							}
							if (lReportCollection.ReportCollectionSetting.Font_ParticipantMailing_Size == 0) {
								lReportCollection.ReportCollectionSetting.Font_ParticipantMailing_Size = 10;
								lSettingsChanged = true;
							}
							if (lReportCollection.ReportCollectionSetting.Font_ShortAndCode_Size == 0) {
								lReportCollection.ReportCollectionSetting.Font_ShortAndCode_Size = 10;
								lSettingsChanged = true;
							}
							if (lReportCollection.ReportCollectionSetting.Font_SubItem_ShortAndCode_Size == 0) {
								lReportCollection.ReportCollectionSetting.Font_SubItem_ShortAndCode_Size = 10;
								lSettingsChanged = true;
							}
							if (lReportCollection.ReportCollectionSetting.Font_TextAndHeader_Size == 0) {
								lReportCollection.ReportCollectionSetting.Font_TextAndHeader_Size = 10;
								lSettingsChanged = true;
							}

							if (lSettingsChanged) {
								// Setting Modified makes the whole settings entity count as
								// changed, while an entity that is Added stays Added.
								if (aContext.Entry(lReportCollection.ReportCollectionSetting).State != EntityState.Added) {
									aContext.Entry(lReportCollection.ReportCollectionSetting).State = EntityState.Modified;
								}
							}
						} catch (Exception) {
							ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(UpdateReportCollectionFontSizesAndReportDefaults),
								$"Error while updating FontSizes - For ReportCollection: {lReportCollection.ReportCollectionID}");
							throw;
						}
						#endregion

						#region "Default Textblocks"
						// Textblocks are copied only when the collection is flagged
						// LinkLastReportToDefault, has no default textblocks yet and has at least
						// one report, so a rerun does not add duplicates.
						if (lReportCollection.LinkLastReportToDefault) {
							if (!aContext.ReportCollectionDefaultTextblocks.Any(s => s.ReportCollectionID == lReportCollection.ReportCollectionID)) {
								if (aContext.Reports.Any(s => s.ReportCollectionID == lReportCollection.ReportCollectionID)) {
									try {
										var lReportCodes = aContext.Reports.Where(s => s.ReportCollectionID == lReportCollection.ReportCollectionID).Select(s => s.ReportCode).ToList();
										// Max compares the codes as strings, not numbers: between
										// "R10" and "R9", "R9" is the maximum.
										string lMaxReportCode = lReportCodes.Max();
										// Loads the chosen report with its textblocks; if several
										// reports share the maximum code, the first one found is
										// used.
										Report? lReportLatest = aContext.Reports.Include(s => s.ReportTextBlocks).FirstOrDefault(s => s.ReportCollectionID == lReportCollection.ReportCollectionID && s.ReportCode == lMaxReportCode);

										if (lReportLatest.ReportTextBlocks.Any()) {
											foreach (var lReportTextBlock in lReportLatest.ReportTextBlocks) {
												// Each of the report's textblocks is turned into a
												// default textblock and attached to the collection,
												// which queues it through the collection's
												// navigation.
												var lDefaultReportTextblock = lReportTextBlock.CreateDefaultTextBlock();
												lReportCollection.DefaultReportCollectionTextBlocks.Add(lDefaultReportTextblock);
											}
											// Flags the collection's settings as changed as well,
											// with the same rule that an Added entity stays Added.
											if (aContext.Entry(lReportCollection.ReportCollectionSetting).State != EntityState.Added) {
												aContext.Entry(lReportCollection.ReportCollectionSetting).State = EntityState.Modified;
											}
										}
									} catch (Exception) {
										ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(UpdateReportCollectionFontSizesAndReportDefaults),
											$"Error while updating DefaultTextBlocks - For ReportCollection: {lReportCollection.ReportCollectionID}");
										throw;
									}
								}
							}
						}
						#endregion

					}
					if (SetFixedFlag) {
						// Checked again so a key that already exists is not added a second time.
						if (!TableUpgrade.KeyExists("UpdateReportCollection_FontSizesAndReportDefaults", lProject.ProjectNumber, aContext)) {
							TableUpgrade.AddKey("UpdateReportCollection_FontSizesAndReportDefaults", lProject.ProjectNumber, false, aContext);
						}
					}
				}
				#endregion
			}
		} catch (Exception ex) {
			ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(UpdateReportCollectionFontSizesAndReportDefaults), $"Error while updating ReportCollectionSettings - For ProjectID: {lProjectID}", ex);
			return false;
		}
		return true;
	}

	#region "RemoveUnusedBinaryIDsFromUseStandard"
	/// <summary>
	/// The gate key is checked under aOldProjektID, but the clearing is not filtered by project. It
	/// nulls BinaryImageID on every EmployeeProjectData and CompanyProjectData row that uses the
	/// standard image. Afterwards it marks the key under every project's ProjectNumber, so each one
	/// reads as fixed. aGartetixXProjectId is used only in the log message.
	/// </summary>
	public static bool RemoveUnusedBinaryIDsFromUseStandard(int aGartetixXProjectId, int aOldProjektID, Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true) {
		if (CheckFixedFlag && TableUpgrade.KeyExists("SettingRemoveUnusedBinaryIDsFromUseStandard", aOldProjektID, aContext)) {
			return true;
		} else {
			ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, $"{nameof(XControllerFixes)}.{nameof(RemoveUnusedBinaryIDsFromUseStandard)}", $"Applying fix for Project: {aGartetixXProjectId} / Projekt: {aOldProjektID}");

			try {
				// Find all employeeProjectData with UseStandardEmployeeImage = true and a not empty BinaryImageID and set the value to NULL
				foreach (var lEPD in aContext.EmployeeProjectData.Where(s => s.UseStandardEmployeeImage == true && s.BinaryImageID != null)) {
					lEPD.BinaryImageID = null;
				}
				// Saved before the company step, so cleared employee rows persist even if the
				// company step then fails and returns false.
				aContext.SaveChanges();
			}
			catch (Exception ex) {
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(RemoveUnusedBinaryIDsFromUseStandard), $"Error while removing BinaryImageIDs for EmployeeProjectDatas.", ex);
				return false;
			}

			try {
				// Find all CompanyProjectData with UseStandardCompanyImage = true and a not empty BinaryImageID and set the value to NULL
				foreach (var lCPD in aContext.CompanyProjectData.Where(s => s.UseStandardCompanyImage == true && s.BinaryImageID != null)) {
					lCPD.BinaryImageID = null;
				}
				aContext.SaveChanges();
			}
			catch (Exception ex) {
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(RemoveUnusedBinaryIDsFromUseStandard), $"Error while removing BinaryImageIDs for CompanyProjectDatas.", ex);
				return false;
			}

			// Mark upgrade as performed on all Projects
			var lProjects = aContext.Projects.ToList();
			// This marking loop is outside the try blocks, so an exception here reaches the caller
			// instead of returning false.
			foreach (var lProject in lProjects) {
				if (SetFixedFlag && !TableUpgrade.KeyExists("SettingRemoveUnusedBinaryIDsFromUseStandard", lProject.ProjectNumber, aContext)) {
					TableUpgrade.AddKey("SettingRemoveUnusedBinaryIDsFromUseStandard", lProject.ProjectNumber, false, aContext);
				}
			}
			return true;
		}
	}
	#endregion

	#region "UpdateIsSubReportItem"
	/// <summary>
	/// Runs across all ReportItems, gated by the key under aOldProjektID. It sets IsSubReportItem
	/// to 1 when ParentReportItemID is greater than 0, and to 0 when ParentReportItemID is null. A
	/// row with ParentReportItemID 0 matches neither statement and keeps its value. It then keys
	/// every project by ProjectNumber.
	/// </summary>
	public static bool UpdateIsSubReportItem(int aOldProjektID, Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true) {
		if (CheckFixedFlag && TableUpgrade.KeyExists("UpdateIsSubReportItem", aOldProjektID, aContext)) {
			return true;
		} else {
			ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, $"{nameof(XControllerFixes)}.{nameof(UpdateIsSubReportItem)}", $"Applying fix for Projekt:" + aOldProjektID.ToString());

			try {
				// The IsSubReportItem = 0 condition restricts the update to rows whose flag
				// actually changes.
				string sqlQuery = "UPDATE ReportItems SET IsSubReportItem = 1 WHERE ParentReportItemID > 0 AND IsSubReportItem = 0";
				aContext.Database.ExecuteSqlCommand(sqlQuery);

				sqlQuery = "UPDATE ReportItems SET IsSubReportItem = 0 WHERE ParentReportItemID is null AND IsSubReportItem = 1";
				aContext.Database.ExecuteSqlCommand(sqlQuery);
			} catch (Exception ex) {
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(UpdateIsSubReportItem), $"Error while updating IsSubReportItem.", ex);
				return false;
			}
			// Mark upgrade as performed on all Projects
			var lProjects = aContext.Projects.ToList();
			foreach (var lProject in lProjects) {
				if (SetFixedFlag) {
					if (!TableUpgrade.KeyExists("UpdateIsSubReportItem", lProject.ProjectNumber, aContext)) {
						TableUpgrade.AddKey("UpdateIsSubReportItem", lProject.ProjectNumber, false, aContext);
					}
				}
			}
			return true;
		}
	}
	#endregion

	#region "UpdateDocumentCodes"
	/// <summary>
	/// Update DocumentCodes
	/// </summary>
	public static bool UpdateDocumentCodes(int aGartetixXProjectId, int aOldProjektID, Entities aContext, bool aCheckFixedFlag = true, bool aSetFixedFlag = true) {
		// For the project given by aGartetixXProjectId, rebuilds the Code of each document whose
		// report item has a RootID, as the item's ReportAndReportItemCode, a slash and the
		// SerialNumber. For example, code "R3.2" with serial 5 gives "R3.2/5". The key is checked
		// and added under aOldProjektID, with true as the AddKey flag.
		try {
			if (aCheckFixedFlag && TableUpgrade.KeyExists("SettingUpdateDocumentCodes", aOldProjektID, aContext)) {
				return true;
			} else {
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, $"{nameof(XControllerFixes)}.{nameof(UpdateDocumentCodes)}", $"Applying fix for Project: {aGartetixXProjectId} / Projekt: {aOldProjektID}");

				// The root, report and parent item chains are eager-loaded in the same query as
				// the documents.
				var lDocuments = from doc in aContext.ReportItemDocuments
				                 .Include(s => s.ReportItem.Root.Report)
				                 .Include(s => s.ReportItem.Report)
				                 .Include(s => s.ReportItem.ParentReportItem.Root.Report)
				                 .Include(s => s.ReportItem.ParentReportItem.Report)
				                 where doc.ReportItem.Report.ReportCollection.Folder.ProjectID == aGartetixXProjectId &&
				                 doc.ReportItem.RootID != null
				                 select doc;

				// The query runs when it is enumerated here; the documents are tracked, so the
				// Code changes are written by the SaveChanges that follows.
				foreach (ReportItemDocument lDoc in lDocuments) {
					lDoc.Code = $"{lDoc.ReportItem.ReportAndReportItemCode}/{lDoc.SerialNumber}";
				}
				aContext.SaveChanges();

				if (aSetFixedFlag && !TableUpgrade.KeyExists("SettingUpdateDocumentCodes", aOldProjektID, aContext)) {
					TableUpgrade.AddKey("SettingUpdateDocumentCodes", aOldProjektID, true, aContext);
				}
			}
		} catch (Exception ex) {
			ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(UpdateDocumentCodes), $"Error while updating DocumentCodes.", ex);
			return false;
		}
		return true;
	}
	#endregion
	#region "UpdateReportItemImageCodes"
	/// <summary>
	/// Update ReportItemImageCodes
	/// </summary>
	private static bool UpdateReportItemImageCodes(int aGartetixXProjectID, int aOldProjektID, Entities aContext, bool aCheckFixedFlag, bool aSetFixedFlag) {
		// Same gate-and-key pattern as UpdateDocumentCodes, but for report items of the project
		// that have at least one image. Image codes are regenerated for each item, saved in one
		// SaveChanges, and the key is added under aOldProjektID with true as the AddKey flag.
		try {
			if (aCheckFixedFlag && TableUpgrade.KeyExists("SettingUpdateReportItemImageCodes", aOldProjektID, aContext)) {
				return true;
			} else {
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, $"{nameof(XControllerFixes)}.{nameof(UpdateReportItemImageCodes)}", $"Applying fix for Project: {aGartetixXProjectID} / Projekt: {aOldProjektID}");

				var lReportItems = (from ri in aContext.ReportItems
				                    .Include(s => s.Root.Report)
				                    .Include(s => s.Report)
				                    .Include(s => s.ParentReportItem.Root.Report)
				                    .Include(s => s.ParentReportItem.Report)
				                    .Include(s => s.ReportItemImages)
				                    where ri.Report.ReportCollection.Folder.ProjectID == aGartetixXProjectID &&
				                    ri.ReportItemImages.Any()
				                    select ri).ToList();

				foreach (var lReportItem in lReportItems.ToList()) {
					// get images from reportitem (current method was only needed when there was a separate table for reportitems and it's images
					// both should be loaded already)
					ReportItemStaticMethods.GenerateImageCodes(lReportItem, lReportItem.ReportItemImages);
				}
				aContext.SaveChanges();

				if (aSetFixedFlag && !TableUpgrade.KeyExists("SettingUpdateReportItemImageCodes", aOldProjektID, aContext)) {
					TableUpgrade.AddKey("SettingUpdateReportItemImageCodes", aOldProjektID, true, aContext);
				}
			}
		} catch (Exception ex) {
			ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(UpdateReportItemImageCodes), $"Error while updating ReportItemImageCodes.", ex);
			return false;
		}
		return true;
	}
	#endregion

	#region "CopyPrintingSettingsForSubReportItems"

	/// <summary>
	/// Copies all seven ShortAndCode font attributes into the SubItem ShortAndCode attributes for
	/// every settings row of the project, and saves once. When CheckFixedFlag is false, the copy
	/// runs again and overwrites any SubItem values edited since. The key is added under
	/// aOldProjektID; a failure is logged and returns false.
	/// </summary>
	public static bool CopyPrintingSettingsForSubReportItems(int aGartetixXProjectID, int aOldProjektID, Entities aContext, bool CheckFixedFlag = true, bool SetFixedFlag = true) {
		try {
			if (!CheckFixedFlag || !TableUpgrade.KeyExists("SettingCopyPrintingSettingsForSubReportItems", aOldProjektID, aContext)) {
				ErrorLogger.StaticLogger.Log(ErrorLogLevel.Debug, $"{nameof(XControllerFixes)}.{nameof(CopyPrintingSettingsForSubReportItems)}", $"Applying fix for Project: {aGartetixXProjectID} / Projekt: {aOldProjektID}");

				foreach (var collSetting in aContext.ReportCollectionSettings.Where(s => s.ReportCollection.Folder.ProjectID == aGartetixXProjectID).ToList()) {
						collSetting.Font_SubItem_ShortAndCode_FontName = collSetting.Font_ShortAndCode_FontName;
						collSetting.Font_SubItem_ShortAndCode_Size = collSetting.Font_ShortAndCode_Size;
						collSetting.Font_SubItem_ShortAndCode_Bold = collSetting.Font_ShortAndCode_Bold;
						collSetting.Font_SubItem_ShortAndCode_Italic = collSetting.Font_ShortAndCode_Italic;
						collSetting.Font_SubItem_ShortAndCode_Underline = collSetting.Font_ShortAndCode_Underline;
						collSetting.Font_SubItem_ShortAndCode_ForeColorArgb = collSetting.Font_ShortAndCode_ForeColorArgb;
						collSetting.Font_SubItem_ShortAndCode_BackColorArgb = collSetting.Font_ShortAndCode_BackColorArgb;
					}
					aContext.SaveChanges();

				// The key is added only after SaveChanges succeeds, so a failed save leaves the
				// fix unmarked and it runs again next time.
				if (SetFixedFlag) {
					if (!TableUpgrade.KeyExists("SettingCopyPrintingSettingsForSubReportItems", aOldProjektID, aContext)) {
						TableUpgrade.AddKey("SettingCopyPrintingSettingsForSubReportItems", aOldProjektID, false, aContext);
					}
				}
			}
			return true;
		} catch (Exception ex) {
			ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, nameof(XControllerFixes), "Cannot connect to database", ex);
			return false;
		}
	}

	#endregion
}
