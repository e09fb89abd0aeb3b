/*
 * Turns the status enums returned by report, participant, print, template, task, comment, review
 * and image operations into a success flag plus the buttons and localized text for a message box.
 * Each method sets default out values, then switches on the status to decide whether it counts as
 * a failure and to adjust buttons, message key or suffix. Most methods then look up text only on
 * failure, under a key made from a fixed prefix and the enum name. The methods share no state;
 * they only read the localization resource managers, and two of them also write to a log.
 */
using System;
using System.Windows.Forms;
using Gartetix.GartetixX;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data
{
	/// <summary>
	/// Static helpers only, each independent of the others. Every method assigns its out parameters
	/// before the switch, so a caller gets RetryCancel (or the method's own default) and an empty
	/// string even when the result is true.
	/// </summary>
	public class XControllerErrorHandling
	{
		/// <summary>
		/// Works as a blacklist: the result starts true and only the Error_ statuses turn it false.
		/// Intermediate stage statuses are logged but still count as success.
		/// </summary>
		public static Boolean CheckForReportItemSavingStatus(Status_ReportItemSaving aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			// Because of this starting value, any status not named in the switch is reported as
			// success with empty text.
			Boolean _Return = true;
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;

			switch (aStatus)
			{
				// These in-progress stage values are not expected as a final status. Each is
				// logged as Critical with the stage name appended, e.g. "Unforseen Error
				// @HandlingItemDigits_ToPhenix", yet _Return stays true, so the caller gets no
				// message text.
				case Status_ReportItemSaving.SavingBasicInformation_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;

				case Status_ReportItemSaving.HandlingItemImages_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.HandlingItemDocuments_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.HandlingItemDigits_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.HandleParentStatusChangeForChilds_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.SavingAttributeValues_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.SavingParentChapterToChilds_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.SavingParentPrintOptionsToChilds_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.SetImagesSizeAndDpiForImages_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.CheckingForDocumentExistence_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.CheckForChangesWereMade_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;
				case Status_ReportItemSaving.Handling_ItemLogs_ToPhenix:
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Critical, "XControllerErrorHandling.CheckForReportItemSavingStatus", "Unforseen Error @" + aStatus.ToString()); break;

				// Each Error_ status only clears _Return and keeps the RetryCancel default. Its
				// text comes from the key built after the switch, so adding a status here also
				// needs a matching resource entry.
				case Status_ReportItemSaving.Error_PreparingItem_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_LoadingParentItem_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_HandlingInvolved_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_ItemNotFound_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_InvolvedNotFound_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_ImageNotFound_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_BinaryNotFound_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_ChapterNotFound_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_FetchingItemFromDatabase_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_FetchingInvolvedFromDatabase_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_FetchingImageFromDatabase_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_SettingAttributeIdForValues_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_SavingBasicInformation_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_DeletingItemImages_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_DeletingItemDocuments_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_HandlingItemDigits_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_HandleParentStatusChangeForChilds_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_SavingAttributeValues_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_PreparingChapterAndLoadingItems_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_SavingParentChapterToChilds_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_SavingParentPrintOptionsToChilds_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_SetImagesSizeAndDpiForImages_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_CheckingForDocumentExistence_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_CheckForChangesWereMade_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_CommittingTransaction_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_MergingCustomizedNames_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_DeletingBinaryImages_ToPhenix:
					_Return = false; break;
				case Status_ReportItemSaving.Error_Unspecified_ToPhenix:
					_Return = false; break;
				// A failed work-log write is the one error here that offers only OK, with no retry
				// choice.
				case Status_ReportItemSaving.Error_SavingWorkLog_ToPhenix:
					_Return = false; aMessageBoxButtons = MessageBoxButtons.OK; break;
				case Status_ReportItemSaving.Error_SavingItemLog_ToPhenix:
					_Return = false; break;

				// Successfull sets true explicitly; NoErrors and Committing just keep the initial
				// true.
				case Status_ReportItemSaving.Successfull:
					_Return = true; break;
				case Status_ReportItemSaving.NoErrors:
					break;
				case Status_ReportItemSaving.Committing:
					break;
			}

			if (!_Return)
            {
				// The key is the prefix plus the enum name; Error_ItemNotFound_ToPhenix gives
				// "Status_ReportItemSaving_Error_ItemNotFound_ToPhenix". Unlike the later methods,
				// this one reads from resMan, not resManError.
				aMessageBoxText = ProLocalization.resMan.GetString("Status_ReportItemSaving_" + aStatus.ToString());
			}

			return _Return;
		}

		/// <summary>
		/// Same blacklist shape as the report item check. It covers both _ToPhenix and _ToBB30
		/// statuses; all of them fail with RetryCancel except the work-log one.
		/// </summary>
		public static Boolean CheckForParticipantSavingStatus(Status_ParticipantSaving aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = true;
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;

			switch (aStatus)
			{
				case Status_ParticipantSaving.Error_ParticipantNotFound_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_FetchingParticipantFromDatabase_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_ApplyingBasicInformation_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_SettingNewSortingNumbers_ToPhenix:
					_Return = false; break;

				case Status_ParticipantSaving.Error_ReportCollectionOrSettingNotFound_ToPhenix:
					_Return = false; break;

				case Status_ParticipantSaving.Error_LoadingAgendaFromContext_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_LoadingAgendaProjectDataFromContext_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_CreatingNewAgendaProjectData_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_SavingNewAgendaProjectData_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_AddingEmployeeToInvitation_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_SavingEmployeeToInvitation_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_RemovingEmployeeFromAgendaProjectData_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_SavingRemovedEmployeeFromAgendaProjectData_ToPhenix:
					_Return = false; break;
				case Status_ParticipantSaving.Error_Unspecified_ToPhenix:
					_Return = false; break;

				// The _ToBB30 statuses are handled exactly like the _ToPhenix ones; the only
				// visible difference is the key text they produce.
				case Status_ParticipantSaving.Error_ConvertingParticipantNegative_ToBB30:
					_Return = false; break;
				case Status_ParticipantSaving.Error_SavingParticipantNegative_ToBB30:
					_Return = false; break;
				case Status_ParticipantSaving.Error_SavingParticipant_ToBB30:
					_Return = false; break;
				case Status_ParticipantSaving.Error_SavingNewSortNumber_ToBB30:
					_Return = false; break;
				case Status_ParticipantSaving.Error_CommittingTransaction_ToBB30:
					_Return = false; break;

				// As in the report item check, a failed work-log write gets OK only.
				case Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix:
					_Return = false; aMessageBoxButtons = MessageBoxButtons.OK; break;
				case Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix:
					_Return = false; break;

				case Status_ParticipantSaving.Error_StoringInvitationList_ToBB30:
					_Return = false; break;
				case Status_ParticipantSaving.Error_StoringOrConvertingInvitationList_ToBB30:
					_Return = false; break;

				case Status_ParticipantSaving.NoErrors:
					break;
				case Status_ParticipantSaving.Committing:
					break;
				case Status_ParticipantSaving.SettingParticipantSortingNumbers:
					break;
				// Despite its Error_ prefix, this status is grouped with the non-failing states:
				// _Return stays true and no message is built.
				case Status_ParticipantSaving.Error_ApplyingFix_ParticipantsFixedByLastCollection:
                    break;
				case Status_ParticipantSaving.Successfull:
					break;
			}

			if (!_Return)
            {
				// Example key: Error_SavingNewSortNumber_ToBB30 gives
				// "Status_ParticipantSaving_Error_SavingNewSortNumber_ToBB30".
				aMessageBoxText = ProLocalization.resMan.GetString("Status_ParticipantSaving_" + aStatus.ToString());
			}

			return _Return;
		}

		/// <summary>
		/// Works as a whitelist: only NoErrors, Committing and Successfull pass, and every other
		/// value fails with RetryCancel.
		/// </summary>
		public static Boolean CheckForReportSavingStatus(Status_ReportSaving aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = true;
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;

			// This overrides the initial true, so any status not named below, including ones this
			// method never lists, produces a failure and a lookup.
			_Return = false;

			switch (aStatus)
			{
				case Status_ReportSaving.NoErrors:
					_Return = true;
					break;
				case Status_ReportSaving.Committing:
					_Return = true;
					break;
				case Status_ReportSaving.Successfull:
					_Return = true;
					break;
			}

			if (!_Return)
			{
				// Example: a status named Error_X gives the key "Status_ReportSaving_Error_X".
				aMessageBoxText = ProLocalization.resMan.GetString("Status_ReportSaving_" + aStatus.ToString());
			}

			return _Return;
		}

		/// <summary>
		/// Only NoErrors passes. On failure it also reports which collection tab relates to the
		/// problem and may write a work log entry. aEnvironment, aPrintType, aEntityId,
		/// aPrintEntity and aContext are used only for that logging.
		/// </summary>
		public static Boolean CheckForPrintEngineStatus(CurrentUserEnvironment aEnvironment, Status_PrintEngine aStatus, PrintType aPrintType, Int32? aEntityId, PrintEntity aPrintEntity, Entities aContext, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText, out ReportCollectionTab aCollectionTab)
		{
			// Starts false, so every status except NoErrors, including those not listed, is a
			// failure.
			Boolean _Return = false;
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;
			// The tab stays the global collection settings unless a case below points to a more
			// specific one.
			aCollectionTab = ReportCollectionTab.RCM0_Global_CollectionSettings;

			switch (aStatus)
			{
				case Status_PrintEngine.NoErrors:
					_Return = true;
					break;

				// No report items, and missing documents below, get OK only: a failure with
				// nothing to retry or open.
				case Status_PrintEngine.NoReportItemsFound:
					aMessageBoxButtons = MessageBoxButtons.OK;
					break;

				// The missing print setting pairs YesNo with the item printing configuration tab,
				// instead of the global tab.
				case Status_PrintEngine.NoPrintSettingSelected:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM3_ReportItem_PrintingConfig;
					break;

				case Status_PrintEngine.DocumentsAreMissing:
					aMessageBoxButtons = MessageBoxButtons.OK;
					break;

				case Status_PrintEngine.Error_PrintingToOptionalPdfPrint:
					// Reassigning the by-value parameter changes both the message key and the
					// logged status. The optional PDF failure reads
					// "Status_PrintEngine_Error_PrintingToPdf" and is logged as
					// Error_PrintingToPdf.
					aStatus = Status_PrintEngine.Error_PrintingToPdf;
					break;

				// Every template problem, whether damaged migration, load failure or not set in
				// the collection, for any of the four template kinds, gets YesNo and the common
				// templates tab.
				case Status_PrintEngine.Template_ReportCoreData_DamagedMigration:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_ReportCoreData_CouldNotBeLoaded:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_ReportCoreData_NotSetInCollection:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_Participant_DamagedMigration:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_Participant_CouldNotBeLoaded:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_Participant_NotSetInCollection:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_Chapter_DamagedMigration:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_Chapter_CouldNotBeLoaded:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_Chapter_NotSetInCollection:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_ReportItem_DamagedMigration:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_ReportItem_CouldNotBeLoaded:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				case Status_PrintEngine.Template_ReportItem_NotSetInCollection:
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					aCollectionTab = ReportCollectionTab.RCM1_Templates_Common;
					break;

				// These four keep the defaults: RetryCancel and the global tab. Statuses missing
				// from the switch fail the same way.
				case Status_PrintEngine.Error_DuringCreatingPreviewOfTemplate: break;
				case Status_PrintEngine.Error_WhileGettingXRReportingDataFromContext: break;
				case Status_PrintEngine.Error_LoadingReportingHeaderData: break;
				case Status_PrintEngine.Error_PreparingReportingHeaderTemplate: break;
			}

			if (!_Return)
			{
				// Print engine texts come from resManError, under "Status_PrintEngine_" plus the
				// status name after any remapping above.
				aMessageBoxText = ProLocalization.resManError.GetString("Status_PrintEngine_" + aStatus.ToString());

				// A work log entry is written only for a real print type with a known entity id. A
				// print entity other than the three below logs nothing.
				if (aPrintType != PrintType.None)
				{
					if (aEntityId != null)
                    {
						switch (aPrintEntity)
						{
							case PrintEntity.Report:
								// Example: PrintType P, id 42 and status Error_PrintingToPdf give
								// "Report PrintType: P failed for Report: 42 on Error:
								// Error_PrintingToPdf".
								WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Printing, WorkLogMethod.None, string.Format("Report PrintType: {0} failed for Report: {1} on Error: {2}", aPrintType, aEntityId, aStatus));
								break;
							case PrintEntity.Reporting:
								WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Printing, WorkLogMethod.None, string.Format("Reporting PrintType: {0} failed for Project: {1} on Error: {2}", aPrintType, aEntityId, aStatus));
								break;
							case PrintEntity.Agenda:
								// The Agenda message also starts with "Report PrintType"; only the
								// "Agenda:" label tells it apart from the Report case.
								WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Printing, WorkLogMethod.None, string.Format("Report PrintType: {0} failed for Agenda: {1} on Error: {2}", aPrintType, aEntityId, aStatus));
								break;
						}
					}
				}
				else if (aEntityId == null && aPrintEntity == PrintEntity.Reporting)
                {
					WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Printing, WorkLogMethod.None, string.Format("Reporting PrintType: {0} failed for Global on Error: {2}", aPrintType, aEntityId, aStatus));
				}
			}

			return _Return;
		}

		/// <summary>
		/// Whitelist with only NoErrors passing. Several related failures are given a shared
		/// message key before the lookup.
		/// </summary>
		public static Boolean CheckForGetAllOpenItemsForReportStatus(Status_GetAllOpenItemsForReport aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = false;
			// Taken from aStatus before the switch, so failures without an alias below look up
			// text under their own name.
			String _ErrorStatusString = aStatus.ToString();
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;

			_Return = false;

			switch (aStatus)
			{
				case Status_GetAllOpenItemsForReport.NoErrors:
					_Return = true;
					break;

				// The without-date variants reuse the with-date text.
				// Error_IncludeDeferredItemsWithoutDate looks up
				// "Status_GetAllOpenItemsForReport_Error_IncludeDeferredItemsWithDate".
				case Status_GetAllOpenItemsForReport.Error_IncludeResubmissionItemsWithoutDate: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_IncludeResubmissionItemsWithDate.ToString(); break;
				case Status_GetAllOpenItemsForReport.Error_IncludeDeferredItemsWithoutDate: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_IncludeDeferredItemsWithDate.ToString(); break;
				// All six layer variants, the company ones included, share the key for
				// Error_GetInvolvedEmployeeProjectData.
				case Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectDataLayers: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectData.ToString(); break;
				case Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectDataGroupLayers: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectData.ToString(); break;
				case Status_GetAllOpenItemsForReport.Error_GetInvolvedCompanyProjectDataLayers: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectData.ToString(); break;
				case Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectDataBasicLayers: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectData.ToString(); break;
				case Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectDataGroupBasicLayers: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectData.ToString(); break;
				case Status_GetAllOpenItemsForReport.Error_GetInvolvedCompanyProjectDataBasicLayers: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_GetInvolvedEmployeeProjectData.ToString(); break;
				// Ordering by item code or by status both show the ordering-by-chapter text.
				case Status_GetAllOpenItemsForReport.Error_OrderingByReportItemCode: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_OrderingByChapter.ToString(); break;
				case Status_GetAllOpenItemsForReport.Error_OrderingByStatus: _ErrorStatusString = Status_GetAllOpenItemsForReport.Error_OrderingByChapter.ToString(); break;
			}

			if (!_Return)
            {
				// Unlike the other lookups, this uses _ErrorStatusString, not aStatus, so the
				// aliases above take effect.
				aMessageBoxText = ProLocalization.resManError.GetString("Status_GetAllOpenItemsForReport_" + _ErrorStatusString);
			}

			return _Return;
		}

		/// <summary>
		/// Whitelist of NoErrors and Successfull. The failure text is the status text followed by a
		/// suffix, and some statuses swap or drop the suffix.
		/// </summary>
		public static Boolean CheckForReportCollectionSettingTemplateRefreshStatus(Status_ReportCollectionSettingTemplateRefresh aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = false;
			String _ErrorStatusString = aStatus.ToString();
			// Looked up on every call, even on success, because the switch may replace it before
			// it is appended.
			String _GenericRetry = ProLocalization.resManError.GetString("GenericErrorEnding_StableConnectionRetryContactSupport");
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;

			_Return = false;

			switch (aStatus)
			{
				case Status_ReportCollectionSettingTemplateRefresh.NoErrors:
					_Return = true;
					break;

				// A missing template selection ends with the open-collection text instead of the
				// retry text and offers YesNo.
				case Status_ReportCollectionSettingTemplateRefresh.TemplateNotSelected:
					_GenericRetry = ProLocalization.resManError.GetString("GenericErrorEnding_OpenReportCollection");
					aMessageBoxButtons = MessageBoxButtons.YesNo;
					break;

				// Without a collection, no suffix is added and only OK is offered.
				case Status_ReportCollectionSettingTemplateRefresh.NoCollectionProvided:
					_GenericRetry = String.Empty;
					aMessageBoxButtons = MessageBoxButtons.OK;
					break;
				case Status_ReportCollectionSettingTemplateRefresh.Successfull:
					_Return = true;
					break;
			}

			if (!_Return)
			{
				// The two strings are joined directly with no separator. TemplateNotSelected gives
				// the text of "Status_ReportCollectionSettingTemplateRefresh_TemplateNotSelected"
				// followed by the "GenericErrorEnding_OpenReportCollection" text.
				aMessageBoxText = ProLocalization.resManError.GetString("Status_ReportCollectionSettingTemplateRefresh_" + _ErrorStatusString) + _GenericRetry;
			}

			return _Return;
		}

		/// <summary>
		/// Only NoErrors returns true, and the buttons are always OK. Failures build their text
		/// either directly in the switch or after it, always wrapped with a specific error code.
		/// </summary>
		public static Boolean CheckForTemplateMigrationStatus(Status_TemplateMigration aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = false;
			String _GenericRetry = ProLocalization.resManError.GetString("GenericErrorEnding_StableConnectionRetryContactSupport");
			// Unlike the other methods, OK is the default here and no case changes it.
			aMessageBoxButtons = MessageBoxButtons.OK;
			aMessageBoxText = String.Empty;

			_Return = false;
			Boolean _ErrorOccured = false;
			// Only read when _ErrorOccured is set, and every case that sets the flag also sets its
			// own code, so this starting value never reaches the message.
			ErrorCodes _ErrorCode = ErrorCodes.TemplMan0001;

			switch (aStatus)
			{
				case Status_TemplateMigration.NoErrors:
					_Return = true;
					break;

				// The four DefaultMissing_ statuses share the resMan "InconsistencyDetected" text
				// and differ only in the code passed to ErrorLogger.ErrorCode, from DefTempMis0001
				// to DefTempMis0004.
				case Status_TemplateMigration.DefaultMissing_TemplateReportItemChains:
					aMessageBoxText = ErrorLogger.ErrorCode(ProLocalization.resMan.GetString("InconsistencyDetected"), ErrorCodes.DefTempMis0001); break;
				case Status_TemplateMigration.DefaultMissing_TemplateChapters:
					aMessageBoxText = ErrorLogger.ErrorCode(ProLocalization.resMan.GetString("InconsistencyDetected"), ErrorCodes.DefTempMis0002); break;
				case Status_TemplateMigration.DefaultMissing_TemplateParticipants:
					aMessageBoxText = ErrorLogger.ErrorCode(ProLocalization.resMan.GetString("InconsistencyDetected"), ErrorCodes.DefTempMis0003); break;
				case Status_TemplateMigration.DefaultMissing_TemplateReportCoreData:
					aMessageBoxText = ErrorLogger.ErrorCode(ProLocalization.resMan.GetString("InconsistencyDetected"), ErrorCodes.DefTempMis0004); break;
				// The four NoTemplates_ statuses defer text building to after the switch, pairing
				// TemplMan0001 to TemplMan0004 with chains, chapters, participants and core data
				// in that order.
				case Status_TemplateMigration.NoTemplates_ReportItemChains:
					_ErrorOccured = true; _ErrorCode = ErrorCodes.TemplMan0001; break;
				case Status_TemplateMigration.NoTemplates_Chapters:
					_ErrorOccured = true; _ErrorCode = ErrorCodes.TemplMan0002; break;
				case Status_TemplateMigration.NoTemplates_Participants:
					_ErrorOccured = true; _ErrorCode = ErrorCodes.TemplMan0003; break;
				case Status_TemplateMigration.NoTemplates_ReportCoreData:
					_ErrorOccured = true; _ErrorCode = ErrorCodes.TemplMan0004; break;
			}

			// Failing statuses that are neither DefaultMissing_ nor NoTemplates_ return false with
			// empty text, because neither path assigns it.
			if (_ErrorOccured)
			{
				// The status text and the retry suffix are joined first, and the whole string is
				// then passed with the code. NoTemplates_Chapters uses
				// "Status_TemplateMigration_NoTemplates_Chapters" and TemplMan0002.
				aMessageBoxText = ErrorLogger.ErrorCode(ProLocalization.resManError.GetString("Status_TemplateMigration_" + aStatus.ToString()) + _GenericRetry, _ErrorCode);
			}

			return _Return;
		}

		/// <summary>
		/// Whitelist of NoErrors, Committing and Successfull. Other statuses fail, with the retry
		/// suffix appended except for the work-log failure.
		/// </summary>
		public static Boolean CheckForTaskItemSavingStatus(Status_TaskItemSaving aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = false;
			String _GenericRetry = ProLocalization.resManError.GetString("GenericErrorEnding_StableConnectionRetryContactSupport");
			// This method alone defaults to OKCancel instead of RetryCancel.
			aMessageBoxButtons = MessageBoxButtons.OKCancel;
			aMessageBoxText = String.Empty;

			_Return = false;

			switch (aStatus)
			{
				// NoErrors falls through to Committing, so both set true.
				case Status_TaskItemSaving.NoErrors:
				case Status_TaskItemSaving.Committing:
					_Return = true;
					break;

				// A work-log failure drops the suffix and offers only OK.
				case Status_TaskItemSaving.Error_SavingWorkLog:
					_GenericRetry = String.Empty;
					aMessageBoxButtons = MessageBoxButtons.OK;
					break;

				case Status_TaskItemSaving.Successfull:
					_Return = true;
					break;
			}

			if (!_Return)
			{
				// Formats the text as status text then suffix. Error_SavingWorkLog yields only the
				// text of "Status_TaskItemSaving_Error_SavingWorkLog", since its suffix was
				// emptied.
				aMessageBoxText = String.Format("{0}{1}", ProLocalization.resManError.GetString("Status_TaskItemSaving_" + aStatus.ToString()), _GenericRetry);
			}

			return _Return;
		}

		/// <summary>
		/// Same shape as the task item check but with RetryCancel as the default; NoErrors,
		/// Committing and Successfull pass.
		/// </summary>
		public static Boolean CheckForCommentSavingStatus(Status_CommentSaving aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = false;
			String _GenericRetry = ProLocalization.resManError.GetString("GenericErrorEnding_StableConnectionRetryContactSupport");
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;

			_Return = false;

			switch (aStatus)
			{
				case Status_CommentSaving.NoErrors:
				case Status_CommentSaving.Committing:
				case Status_CommentSaving.Successfull:
					_Return = true;
					break;

				// As with task items, a work-log failure has no suffix and OK only.
				case Status_CommentSaving.Error_SavingWorkLog:
					_GenericRetry = String.Empty;
					aMessageBoxButtons = MessageBoxButtons.OK;
					break;
			}

			if (!_Return)
			{
				aMessageBoxText = String.Format("{0}{1}", ProLocalization.resManError.GetString("Status_CommentSaving_" + aStatus.ToString()), _GenericRetry);
			}

			return _Return;
		}

		/// <summary>
		/// Blacklist: the result starts true and only the listed Error statuses fail. Unlisted
		/// values count as success.
		/// </summary>
		public static Boolean CheckForReportingSettingSavingStatus(Status_ReportingSettingSaving aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = true;
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;

			// Controls whether the generic retry ending is appended after the status text.
			Boolean _AppendTryAgain = true;

			switch (aStatus)
			{
				case Status_ReportingSettingSaving.Error_ReportingSettingNotFound:
					_Return = false;
					break;
				case Status_ReportingSettingSaving.Error_Saving_ToPhenix:
					_Return = false;
					break;
				case Status_ReportingSettingSaving.Error_CommittingTransaction:
					_Return = false;
					break;
				case Status_ReportingSettingSaving.Error_Unspecified:
					_Return = false;
					break;
				// Work-log failures skip the ending and offer OK only, matching the other saving
				// checks.
				case Status_ReportingSettingSaving.Error_SavingWorkLog:
					_Return = false;
					_AppendTryAgain = false;
					aMessageBoxButtons = MessageBoxButtons.OK;
					break;

				case Status_ReportingSettingSaving.NoErrors:
					break;
			}

			if (!_Return)
            {
				aMessageBoxText = ProLocalization.resManError.GetString("Status_ReportingSettingSaving_" + aStatus.ToString());

                // The ending is looked up only when needed, unlike the methods above that fetch it
                // before the switch.
                if (_AppendTryAgain)
                {
                    aMessageBoxText += ProLocalization.resManError.GetString("GenericErrorEnding_StableConnectionRetryContactSupport");
                }
			}

			return _Return;
		}

		/// <summary>
		/// Blacklist with the same suffix handling as the reporting setting check. Only the listed
		/// Error_ statuses fail, and the work-log failure skips the retry ending.
		/// </summary>
		public static Boolean CheckForReviewRequestSavingStatus(Status_ReviewRequestSaving aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = true;
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;

			Boolean _AppendTryAgain = true;

			switch (aStatus)
			{
				case Status_ReviewRequestSaving.Error_RefreshingRequest:
					_Return = false;
					break;
				case Status_ReviewRequestSaving.Error_CoreData:
					_Return = false;
					break;
				case Status_ReviewRequestSaving.Error_HandlingRequester:
					_Return = false;
					break;
				case Status_ReviewRequestSaving.Error_HandlingReviewer:
					_Return = false;
					break;
				case Status_ReviewRequestSaving.Error_HandlingRequestState:
					_Return = false;
					break;
				case Status_ReviewRequestSaving.Error_HandlingParentLastModified:
					_Return = false;
					break;
				case Status_ReviewRequestSaving.Error_DeletingRequest:
					_Return = false;
					break;
				// Only the work-log failure changes buttons or suffix; all other errors keep
				// RetryCancel with the retry ending.
				case Status_ReviewRequestSaving.Error_SavingWorkLog:
					_Return = false;
					_AppendTryAgain = false;
					aMessageBoxButtons = MessageBoxButtons.OK;
					break;
				case Status_ReviewRequestSaving.Error_SaveChanges:
					_Return = false;
					break;
				case Status_ReviewRequestSaving.Error_CommittingTransaction:
					_Return = false;
					break;
				case Status_ReviewRequestSaving.Error_Unspecified:
					_Return = false;
					break;

				// NoErrors, Committing and Successfull only break, leaving the initial true.
				case Status_ReviewRequestSaving.NoErrors:
					break;
				case Status_ReviewRequestSaving.Committing:
					break;
				case Status_ReviewRequestSaving.Successfull:
					break;
			}

			if (!_Return)
            {
				aMessageBoxText = ProLocalization.resManError.GetString("Status_ReviewRequestSaving_" + aStatus.ToString());

                if (_AppendTryAgain)
                {
                    aMessageBoxText += ProLocalization.resManError.GetString("GenericErrorEnding_StableConnectionRetryContactSupport");
                }
			}

			return _Return;
		}

		/// <summary>
		/// Only NoErrors passes. Internal processing errors share one generic message, while
		/// Failed_ statuses keep their own specific text. The buttons always stay RetryCancel.
		/// </summary>
		public static Boolean CheckForImageHandlingStatus(Status_ImageHandling aStatus, out MessageBoxButtons aMessageBoxButtons, out String aMessageBoxText)
		{
			Boolean _Return = true;
			Boolean _UseGenericMessage = false;
			aMessageBoxButtons = MessageBoxButtons.RetryCancel;
			aMessageBoxText = String.Empty;

			// Overrides the initial true, so every status other than NoErrors fails.
			_Return = false;

			switch (aStatus)
			{
				case Status_ImageHandling.NoErrors:
					_Return = true;
					break;

				// Each Error_ status and UnspecifiedError sets the flag that selects the shared
				// generic key.
				case Status_ImageHandling.Error_FileCouldNotRead: _UseGenericMessage = true; break;
				case Status_ImageHandling.Error_FileCouldNotLoad: _UseGenericMessage = true; break;
				case Status_ImageHandling.Error_FileExif: _UseGenericMessage = true; break;
				case Status_ImageHandling.Error_ConversionToJpeg: _UseGenericMessage = true; break;
				case Status_ImageHandling.Error_ResizingDimensions: _UseGenericMessage = true; break;
				case Status_ImageHandling.Error_QualityReduction: _UseGenericMessage = true; break;
				case Status_ImageHandling.Error_ConvertingToBinary: _UseGenericMessage = true; break;
				case Status_ImageHandling.Error_CreatingThumbnail: _UseGenericMessage = true; break;
				case Status_ImageHandling.Error_ConvertingThumbnailToBinary: _UseGenericMessage = true; break;
				case Status_ImageHandling.Error_SavingImageToFile: _UseGenericMessage = true; break;
				case Status_ImageHandling.UnspecifiedError: _UseGenericMessage = true; break;

				// Failed_ statuses leave the flag unset, so each looks up its own text.
				case Status_ImageHandling.Failed_ImageNotFound: break;
				case Status_ImageHandling.Failed_FileNotFound: break;
				case Status_ImageHandling.Failed_UnsupportedFileFormat: break;
				case Status_ImageHandling.Failed_FileSizeTooLarge: break;
				case Status_ImageHandling.Failed_QualityReductionBelow10: break;

				// Any status not named above also gets the generic message, so new failure values
				// still produce text.
				default:
					_UseGenericMessage = true;
					break;
			}

			if (!_Return)
            {
				// Example: Failed_FileSizeTooLarge looks up
				// "Status_ImageHandling_Failed_FileSizeTooLarge", while Error_ConversionToJpeg
				// looks up "Status_ImageHandling_GenericError".
				String _StatusString = String.Format("Status_ImageHandling_{0}", _UseGenericMessage ? "GenericError" : aStatus.ToString());
				aMessageBoxText = ProLocalization.resManError.GetString(_StatusString);
			}

			return _Return;
		}
	}
}
