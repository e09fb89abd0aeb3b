/*
 * Saves participant mailing rows of a report through an Entity Framework context.
 * SetOrderOfSortingNumbers moves one participant to a new SortingNumber and shifts any row that
 * holds the same number. SaveParticipantMailingItemForProtocollView calls it for every participant
 * it inserts. The other methods either copy a batch of edited items onto entities or change one
 * field of a single participant loaded by RefreshParticipantFromContext. Each save method other
 * than SetOrderOfSortingNumbers follows the same order inside its own transaction: apply changes,
 * SaveChanges, write work-log entries, then CommitAndDispose; work-log failures are only logged,
 * while a failure in any other step returns false, after RollbackTransactions once a transaction
 * is open.
 */
using DevExpress.XtraEditors;
using System.Data.SqlClient;
using Gartetix.GartetixX.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows.Forms;

namespace Gartetix.GartetixX.Data
{
	public static partial class XControllerSave
	{
		#region Participants
		/// <summary>
		/// Places lSourceParticipant at aNewSortingNumber among the report's non-deleted
		/// participants, or among aParticipantList when one is given, and records every entity it
		/// touches in aChangedParticipants. It only changes entity properties and never calls
		/// SaveChanges, so the caller must save. It has no path that returns false: it either
		/// returns true or throws.
		/// </summary>
		public static bool SetOrderOfSortingNumbers(CurrentUserEnvironment aEnvironment, ParticipantMailingItem lSourceParticipant, int aNewSortingNumber, int aReportId, Entities aContext, out HashSet<ParticipantMailingItem> aChangedParticipants, out Status_ParticipantSaving aStatus, List<ParticipantMailingItem> aParticipantList = null)
		{
			aChangedParticipants = new HashSet<ParticipantMailingItem>();
			aStatus = Status_ParticipantSaving.SettingParticipantSortingNumbers;

			// Holds the final SortingNumber of every row already passed in the ordered walk below,
			// so the walk can tell whether an earlier row already sits at the target number.
			var lSortingNumbersCounter = new HashSet<int>();
			// Bump step: a clashing row moves by this, or by this plus 1 when it is the first row
			// met at the target number.
			var lSortingNumberOffset = 1;
			//ORDER the list by SortingNumber:
			List<ParticipantMailingItem> lParticipants = new();
			if (aParticipantList == null)
			{
				// This query runs against the database, so rows added to the context but not yet
				// saved are not in it, and rows marked deleted are left out.
				lParticipants = aContext.ParticipantMailingItems
					.Where(s => s.ReportID == aReportId && !s.IsDeleted)
					.OrderBy(s => s.SortingNumber).ToList();
			}
			else
			{
				// A passed-in list is used with its deleted items included; only a sorted copy is
				// walked, and the caller's list keeps its order.
				lParticipants = aParticipantList
					.OrderBy(s => s.SortingNumber).ToList();
			}

			var lNow = DateTime.Now;
			//Reset to 10, 20, 30, 40, 50...
			if (lParticipants.Count() != lParticipants.Select(s => s.SortingNumber).Distinct().Count())
			{
				// Any duplicate SortingNumber renumbers the whole list in its current order as 10,
				// 20, 30 …, so 5, 5, 7 becomes 10, 20, 30; with gaps of 10, the +1 and +2 bumps
				// below cannot reach the next row.
				var lResetSortingNumberCount = 10;
				foreach (var lResetParticipant in lParticipants)
				{
					lResetParticipant.SortingNumber = lResetSortingNumberCount;
					lResetParticipant.LastModifiedDate = lNow;
					lResetParticipant.LastModifiedByID = aEnvironment.CurrentUserId;

					lResetSortingNumberCount = lResetSortingNumberCount + 10;

					aChangedParticipants.Add(lResetParticipant);
				}
			}

			int lSourceNewSortingNumber = aNewSortingNumber;
			int lSourceOldSortingNumber = lSourceParticipant.SortingNumber;
			// The source gets its number before the re-sort. Because OrderBy is stable, a source
			// whose old number was smaller lands before the row already at the target, and one
			// whose old number was larger lands after it.
			lSourceParticipant.SortingNumber = lSourceNewSortingNumber;
			lSourceParticipant.LastModifiedDate = lNow;
			lSourceParticipant.LastModifiedByID = aEnvironment.CurrentUserId;

			aChangedParticipants.Add(lSourceParticipant);

			//ORDER again:
			lParticipants = lParticipants.OrderBy(s => s.SortingNumber).ToList();

			try
			{
				foreach (var lParticipant in lParticipants)
				{
					// A different row at the target is pushed back by 2 when it is the first row
					// seen at that number, and by 1 when the source was seen first. Example: with
					// 10, 20, 30, moving the 30 row to 20 gives source 20 and the old 20 row 22;
					// moving the 10 row to 20 meets the source first, so the other row becomes 21.
					if (lParticipant.SortingNumber == lSourceNewSortingNumber && lParticipant.ParticipantMailingItemID != lSourceParticipant.ParticipantMailingItemID)
					{
						//This entry was in the DB with the same Number than the SourceEntry.
						if (lSortingNumbersCounter.Contains(lSourceNewSortingNumber))
						{
							lParticipant.SortingNumber = lParticipant.SortingNumber + lSortingNumberOffset;
						}
						else
						{
							lParticipant.SortingNumber = lParticipant.SortingNumber + lSortingNumberOffset + 1;
						}

						aChangedParticipants.Add(lParticipant);
					}
					else if (lParticipant.SortingNumber == lSourceNewSortingNumber && lParticipant.ParticipantMailingItemID == lSourceParticipant.ParticipantMailingItemID)
					{
						//Source has this number anyway.
						if (lSortingNumbersCounter.Contains(lSourceNewSortingNumber))
						{
							// If the target number is already in the counter when the source is
							// reached, the source itself takes the target plus 2.
							lParticipant.SortingNumber = lParticipant.SortingNumber + lSortingNumberOffset + 1;
						}

						aChangedParticipants.Add(lParticipant);
					}
					else if (lParticipant.SortingNumber == lSourceNewSortingNumber && lSortingNumbersCounter.Contains(lParticipant.SortingNumber))
					{
						lParticipant.SortingNumber = lParticipant.SortingNumber + lSortingNumberOffset;

						lParticipant.LastModifiedDate = DateTime.Now;
						lParticipant.LastModifiedByID = aEnvironment.CurrentUserId;

						aChangedParticipants.Add(lParticipant);
					}

					// Records the value each row ends with, whether or not it was bumped.
					lSortingNumbersCounter.Add(lParticipant.SortingNumber);
				}
			}
			catch (System.Exception ex)
			{
				// Sets a status, logs and rethrows, so the calling method's catch decides how to
				// recover.
				aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
				aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetOrderOfSortingNumbers", "Error setting new SortingNumbers.");
				throw;
			}

			//Still double SN? Regenerate the item.
			if (lParticipants.Count() != lParticipants.Select(s => s.SortingNumber).Distinct().Count())
			{
				// If a bump made a new clash, such as the old 20 row moving to 22 while another
				// row already held 22, the method calls itself with the same arguments and merges
				// what that call changed. When aParticipantList is given, the call works on the
				// same objects, finds the duplicate and renumbers them to 10, 20, 30 … before
				// placing the source again.
				try
				{
					var tResult = new HashSet<ParticipantMailingItem>();
					SetOrderOfSortingNumbers(aEnvironment, lSourceParticipant, aNewSortingNumber, aReportId, aContext, out tResult, out aStatus, aParticipantList);
					aChangedParticipants.UnionWith(tResult);
				}
				catch (System.Exception)
				{
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SetOrderOfSortingNumbers", "Error wrapping up.");
					throw;
				}
			}

			return true;
		}

		/// <summary>
		/// For each EmployeeProjectData that has no participant row for aReportId yet, inserts one
		/// and places it through SetOrderOfSortingNumbers. It then saves, writes one work-log entry
		/// per insert and commits, all inside one transaction. A row marked deleted still counts as
		/// existing, because the check does not filter IsDeleted.
		/// </summary>
		public static bool SaveParticipantMailingItemForProtocollView(CurrentUserEnvironment aEnvironment, int aReportId, List<EmployeeProjectData> lEmployeeProjectDataList,
			Entities aContext, out Status_ParticipantSaving aStatus)
		{
			aStatus = Status_ParticipantSaving.NoErrors;

			var lParticipantMailingItemList = new List<ParticipantMailingItem>();
			HashSet<ParticipantMailingItem> tChangedParticipants = new HashSet<ParticipantMailingItem>();

			using (var lTransaction = aContext.Database.BeginTransaction())
			{
				//Mark all Mailings as IsDefault:
				bool tIsDefault = false;

				// New rows get IsDefault true only when the report's collection is a Protocol or
				// OneTimeReport; a missing report or collection leaves it false. The report is
				// read without tracking, so SaveChanges never writes it.
				var tReport = aContext.Reports.AsNoTracking().Include(s => s.ReportCollection).FirstOrDefault(s => s.ReportID == aReportId);
				if (tReport != null && tReport.ReportCollection != null)
				{
					tIsDefault = tReport.ReportCollection.ProtocolType == ProtocolType.Protocol || tReport.ReportCollection.ProtocolType == ProtocolType.OneTimeReport;
				}

				foreach (var lEmployeeProjectData in lEmployeeProjectDataList)
				{
					//If these employees are new to the protocoll-list, save them!
					try
					{
						if (!aContext.ParticipantMailingItems.Any(s => s.ReportID == aReportId && s.EmployeeProjectDataID == lEmployeeProjectData.EmployeeProjectDataID))
						{
							var lNewParticipantMailingItem = new ParticipantMailingItem();
							lNewParticipantMailingItem.EmployeeProjectDataID = lEmployeeProjectData.EmployeeProjectDataID;
							lNewParticipantMailingItem.ReportID = aReportId;
							lNewParticipantMailingItem.Present = true;
							lNewParticipantMailingItem.ReceivesMail = true;
							lNewParticipantMailingItem.IsDefault = tIsDefault;
							lNewParticipantMailingItem.CreationDate = DateTime.Now;
							lNewParticipantMailingItem.CreatedByID = aEnvironment.CurrentUserId;
							lNewParticipantMailingItem.LastModifiedDate = DateTime.Now;
							lNewParticipantMailingItem.LastModifiedByID = aEnvironment.CurrentUserId;

							var tSortingNumber = lEmployeeProjectData.SortingNumber;
							// A negative SortingNumber places the new row at the report's highest
							// saved number, or 0 when the report has none. For example, with 10,
							// 20, 30 saved, the new row takes 30 and the old 30 row moves to 32.
							if (tSortingNumber < 0)
							{
								//Use Max to assume a high sortingnumber.
								if (aContext.ParticipantMailingItems.Any(s => s.ReportID == aReportId))
								{
									tSortingNumber = aContext.ParticipantMailingItems.Where(s => s.ReportID == aReportId).Max(s => s.SortingNumber);
								}
								else
								{
									tSortingNumber = 0;
								}
							}

							lParticipantMailingItemList.Add(lNewParticipantMailingItem);

							// The item is added to the context before the sort call. The sort's
							// query reads the database, so this item reaches it only as the source
							// argument.
							aContext.ParticipantMailingItems.Add(lNewParticipantMailingItem);

							tChangedParticipants = new HashSet<ParticipantMailingItem>();
							// From here aStatus reads SettingParticipantSortingNumbers until a
							// later step sets another value.
							SetOrderOfSortingNumbers(aEnvironment, lNewParticipantMailingItem, tSortingNumber, aReportId, aContext, out tChangedParticipants, out aStatus);
						}
					}
					catch (System.Exception ex)
					{
						// Any throw while preparing, including one rethrown by
						// SetOrderOfSortingNumbers, rolls back and stops before SaveChanges.
						RollbackTransactions(lTransaction);
						aStatus = Status_ParticipantSaving.Error_ApplyingBasicInformation_ToPhenix;
						aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItemForProtocollView", string.Format("Error preparing Participant with EmployeeProjectDataId: {0}. ", lEmployeeProjectData.EmployeeProjectDataID), ex);
						return false;
					}
				}

				try
				{
					// Writes the new rows and every sorting-number change the context tracks in
					// one call.
					aContext.SaveChanges();
				}
				catch (System.Exception ex)
				{
					RollbackTransactions(lTransaction);
					aStatus = Status_ParticipantSaving.Error_Unspecified_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItemForProtocollView", string.Format("Could not save new Participants with EmployeeProjectDataIds: {0}.", string.Join(", ", lEmployeeProjectDataList.Select(s => s.EmployeeProjectDataID))), ex);
					return false;
				}

				// Runs after SaveChanges, which is when each new row's ParticipantMailingItemID is
				// read for its entry. A failure is logged and the loop goes on to the next row.
				foreach (var pmi in lParticipantMailingItemList)
				{
					try
					{
						WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Participant, WorkLogMethod.New, string.Format("Saving new Participant for ReportID: {0} and EmployeeProjectDataId: {1}", aReportId, pmi.EmployeeProjectDataID), pmi.ParticipantMailingItemID, true);
					}
					catch (System.Exception ex)
					{
						aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
						aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItemForProtocollView for: " + pmi.ParticipantMailingItemID, "Error while commit Participant-WorkLog.", ex);
					}
				}

				#region Transactions
				try
				{
					aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveParticipantMailingItemForProtocollView for: " + string.Join(", ", lParticipantMailingItemList.Select(s => s.ParticipantMailingItemID)), "Committing to GartetixX.");
					aContext.CommitAndDispose(lTransaction);
					aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveParticipantMailingItemForProtocollView for: " + string.Join(", ", lParticipantMailingItemList.Select(s => s.ParticipantMailingItemID)), "Committed to GartetixX");
				}
				catch (System.Exception ex)
				{
					aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItemForProtocollView for: " + string.Join(", ", lParticipantMailingItemList.Select(s => s.ParticipantMailingItemID)), "Error while commit ParticipantMailingItem Transaction to GartetixX.", ex);
					RollbackTransactions(lTransaction);
					return false;
				}

				#endregion
			}

			// Once the commit has gone through, this replaces any work-log error status set above.
			aStatus = Status_ParticipantSaving.Successfull;
			return true;
		}

		/// <summary>
		/// Applies a batch of participants inside one transaction, skipping items marked deleted.
		/// Items with an ID above 0 are copied onto the entity that RefreshParticipantFromContext
		/// returns, and items with ID 0 are added as new. The method then saves, queues work-log
		/// entries, commits them in bulk and commits the transaction.
		/// </summary>
		public static bool SaveParticipantMailingItem(CurrentUserEnvironment aEnvironment, int aReportId, List<ParticipantMailingItem> aParticipantMailingItemList,
			Entities aContext, out Status_ParticipantSaving aStatus)
		{
			aStatus = Status_ParticipantSaving.NoErrors;

			// New items keep their EmployeeProjectDataID here for the log text; their own ID is
			// read only after SaveChanges.
			var lInsertedWorkLogList = new List<Tuple<int, ParticipantMailingItem>>();
			var lModifiedWorkLogList = new List<int>();
			var lParticipantMailingItemList = new List<ParticipantMailingItem>();

			using (var lTransaction = aContext.Database.BeginTransaction())
			{
				foreach (var lParticipantMailingItem in aParticipantMailingItemList.Where(s => !s.IsDeleted))
				{
					try
					{
						var tEmployeeProjectDataId = lParticipantMailingItem.EmployeeProjectDataID;
						// The key is read before the navigation is cleared, and only the key is
						// applied to lPmiRef below.
						lParticipantMailingItem.EmployeeProjectData = null;

						// A ReportID of 0 on the item falls back to aReportId.
						var tReportID = lParticipantMailingItem.ReportID != 0 ? lParticipantMailingItem.ReportID : aReportId;
						// All values are read off the incoming item first, because lPmiRef may be
						// another object. For a new item, lPmiRef is the item itself, so the
						// writes below put back the same values.
						var tSubstituteEmployeeProjectDataID = lParticipantMailingItem.SubstituteEmployeeProjectDataID;
						var tExcused = lParticipantMailingItem.Excused;
						var tIsDefault = lParticipantMailingItem.IsDefault;
						var tSortingNumber = lParticipantMailingItem.SortingNumber;
						var tPartiallyPresent = lParticipantMailingItem.PartiallyPresent;
						var tPresent = lParticipantMailingItem.Present;
						DateTime? tPresentFrom = lParticipantMailingItem.PresentFrom;
						DateTime? tPresentTill = lParticipantMailingItem.PresentTill;
						var tReceivesMail = lParticipantMailingItem.ReceivesMail;
						var tIsDeleted = lParticipantMailingItem.IsDeleted;

						ParticipantMailingItem lPmiRef = null;
						if (lParticipantMailingItem.ParticipantMailingItemID > 0)
						{
							// aStatus takes whatever this call reports, and its bool result is not
							// checked. If lPmiRef comes back null, the next line throws and the
							// catch below rolls back.
							RefreshParticipantFromContext(aEnvironment, lParticipantMailingItem.ParticipantMailingItemID, aContext, out lPmiRef, out aStatus);
						}
						else
						{
							lPmiRef = lParticipantMailingItem;
						}

						// Each reference is cleared only when its key actually changes, so a
						// loaded related object cannot disagree with the new key.
						if (lPmiRef.EmployeeProjectDataID != tEmployeeProjectDataId)
						{
							lPmiRef.EmployeeProjectData = null;
							lPmiRef.EmployeeProjectDataID = tEmployeeProjectDataId;
						}

						if (lPmiRef.ReportID != tReportID)
						{
							lPmiRef.Report = null;
							lPmiRef.ReportID = tReportID;
						}

						if (lPmiRef.SubstituteEmployeeProjectDataID != tSubstituteEmployeeProjectDataID)
						{
							lPmiRef.SubstituteEmployeeProjectData = null;
							if (tSubstituteEmployeeProjectDataID.HasValue)
							{
								lPmiRef.SubstituteEmployeeProjectDataID = tSubstituteEmployeeProjectDataID.Value;
							}
							else
							{
								lPmiRef.SubstituteEmployeeProjectDataID = null;
							}
						}

						lPmiRef.Excused = tExcused;

						lPmiRef.IsDefault = tIsDefault;
						lPmiRef.SortingNumber = tSortingNumber;
						lPmiRef.PartiallyPresent = tPartiallyPresent;
						lPmiRef.Present = tPresent;
						lPmiRef.PresentFrom = tPresentFrom;
						lPmiRef.PresentTill = tPresentTill;
						lPmiRef.ReceivesMail = tReceivesMail;

						// ID 0 marks a row not yet saved, so only such rows get creation stamps.
						if (lPmiRef.ParticipantMailingItemID == 0)
						{
							lPmiRef.CreationDate = DateTime.Now;
							lPmiRef.CreatedByID = aEnvironment.CurrentUserId;
						}
						lPmiRef.LastModifiedDate = DateTime.Now;
						lPmiRef.LastModifiedByID = aEnvironment.CurrentUserId;
						lPmiRef.IsDeleted = tIsDeleted;
						if (lPmiRef.IsDeleted)
						{
							lPmiRef.LastModifiedDate = DateTime.Now;
							lPmiRef.LastModifiedByID = aEnvironment.CurrentUserId;
						}

						// Existing rows go to the edit log list. New rows go to the insert list
						// and are added to the context, while existing rows are changed in place
						// on lPmiRef.
						if (lPmiRef.ParticipantMailingItemID > 0)
						{
							lModifiedWorkLogList.Add(lPmiRef.ParticipantMailingItemID);
						}
						else
						{
							lInsertedWorkLogList.Add(new Tuple<int, ParticipantMailingItem>(lPmiRef.EmployeeProjectDataID, lPmiRef));

							aContext.ParticipantMailingItems.Add(lPmiRef);
						}

						lParticipantMailingItemList.Add(lPmiRef);
					}
					catch (System.Exception except)
					{
						// A failure on any item rolls back the whole batch, including items
						// already applied.
						RollbackTransactions(lTransaction);
						aStatus = Status_ParticipantSaving.Error_ApplyingBasicInformation_ToPhenix;
						aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItem", string.Format("Error preparing Participant with ParticipantMailingItemID: {0}. ", lParticipantMailingItem.ParticipantMailingItemID), except);
						return false;
					}
				}

				try
				{
					// A single SaveChanges writes every applied item, so one failing row rolls
					// back the whole batch.
					aContext.SaveChanges();
				}
				catch (System.Exception except)
				{
					RollbackTransactions(lTransaction);
					aStatus = Status_ParticipantSaving.Error_Unspecified_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItem", string.Format("Could not save Participants with ParticipantMailingItemIDs: {0}.", string.Join(", ", aParticipantMailingItemList.Select(s => s.ParticipantMailingItemID))), except);
					return false;
				}

				#region Update Worklog
				// Edits and inserts are each handed to LogBulkAppend, which takes no context. The
				// single LogBulkCommit after both loops gets the environment and context. Any
				// failure only sets a work-log status and is logged.
				foreach (var lPmiId in lModifiedWorkLogList)
				{
					try
					{
						WorkLogger.Instance.LogBulkAppend(WorkLogModule.Participant, WorkLogMethod.Edit, string.Format("Editing Participant for ReportID: {0}", aReportId), lPmiId);
					}
					catch (System.Exception except)
					{
						aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
						aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItem for: " + lPmiId, "Error while commit Edit Participant-WorkLog.", except);
					}
				}

				foreach (var lPmi in lInsertedWorkLogList)
				{
					try
					{
						// Item2's ParticipantMailingItemID is read here after SaveChanges, not
						// when the tuple was built.
						WorkLogger.Instance.LogBulkAppend(WorkLogModule.Participant, WorkLogMethod.New, string.Format("New Participant for ReportID: {0} and EmployeeProjectDataID: {1}", aReportId, lPmi.Item1), lPmi.Item2.ParticipantMailingItemID);
					}
					catch (System.Exception except)
					{
						aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
						aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItem for: " + lPmi.Item2.ParticipantMailingItemID, "Error while commit New Participant-WorkLog.", except);
					}
				}

				//Commit all!
				try
				{
					WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
				}
				catch (System.Exception except)
				{
					aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItem", "Error while bulk commit Participant-WorkLogs.", except);
				}
				#endregion


				#region Transactions
				try
				{
					aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveParticipantMailingItem for: " + string.Join(", ", lParticipantMailingItemList.Select(s => s.ParticipantMailingItemID)), "Committing to GartetixX.");
					// Reached even after work-log failures, whose status is replaced by
					// Successfull if this commit works.
					aContext.CommitAndDispose(lTransaction);
					aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveParticipantMailingItem for: " + string.Join(", ", lParticipantMailingItemList.Select(s => s.ParticipantMailingItemID)), "Committed to GartetixX");
				}
				catch (System.Exception except)
				{
					aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItem for: " + string.Join(", ", lParticipantMailingItemList.Select(s => s.ParticipantMailingItemID)), "Error while commit ParticipantMailingItem Transaction to GartetixX.", except);
					RollbackTransactions(lTransaction);
					return false;
				}
				#endregion
			}

			aStatus = Status_ParticipantSaving.Successfull;
			return true;
		}

		/// <summary>
		/// Sets one flag on a single participant, chosen by aType, then saves, writes a work-log
		/// entry and commits, inside one transaction.
		/// </summary>
		public static bool SaveParticipantMailingItemBoolValue(CurrentUserEnvironment aEnvironment, int aParticipantId, bool aValue, ParticipantCheckValueType aType, Entities aContext, out Status_ParticipantSaving aStatus)
		{
			aStatus = Status_ParticipantSaving.NoErrors;

			ParticipantMailingItem lParticipant = null;;
			// The participant is loaded before the transaction opens. A failure here returns false
			// with the status set by RefreshParticipantFromContext and nothing to roll back.
			if (!RefreshParticipantFromContext(aEnvironment, aParticipantId, aContext, out lParticipant, out aStatus))
			{
				return false;
			}

			using (var lTransaction = aContext.Database.BeginTransaction())
			{
				try
				{
					// Distributor maps to ReceivesMail and StandardDistributor to IsDefault. Any
					// other aType changes no flag but still stamps the modified date and user
					// below.
					switch (aType)
					{
						case ParticipantCheckValueType.Present:
							lParticipant.Present = aValue;
							break;
						case ParticipantCheckValueType.Excused:
							lParticipant.Excused = aValue;
							break;
						case ParticipantCheckValueType.PartiallyPresent:
							lParticipant.PartiallyPresent = aValue;
							break;
						case ParticipantCheckValueType.Distributor:
							lParticipant.ReceivesMail = aValue;
							break;
						case ParticipantCheckValueType.StandardDistributor:
							lParticipant.IsDefault = aValue;
							break;
					}

					lParticipant.LastModifiedDate = DateTime.Now;
					lParticipant.LastModifiedByID = aEnvironment.CurrentUserId;
				}
				catch (System.Exception ex)
				{
					RollbackTransactions(lTransaction);
					aStatus = Status_ParticipantSaving.Error_ApplyingBasicInformation_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItemBoolValue", string.Format("Error preparing Participant with ParticipantMailingItemID: {0} Setting {1} to {2}.", lParticipant.ParticipantMailingItemID, aType.ToString(), aValue.ToString()), ex);
					return false;
				}

				try
				{
					aContext.SaveChanges();
				}
				catch (System.Exception ex)
				{
					RollbackTransactions(lTransaction);
					aStatus = Status_ParticipantSaving.Error_Unspecified_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItemBoolValue", string.Format("Could not save new Participants with ParticipantMailingItemID: {0} Setting {1} to {2}.", lParticipant.ParticipantMailingItemID, aType.ToString(), aValue.ToString()), ex);
					return false;
				}

				try
				{
					// The entry names the flag by aType's enum name, together with the
					// participant's report.
					WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Participant, WorkLogMethod.Edit, string.Format("Saving {0} for ReportID: {1}", aType.ToString(), lParticipant.ReportID), lParticipant.ParticipantMailingItemID, true);
				}
				catch (System.Exception ex)
				{
					aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItemBoolValue for: " + lParticipant.ParticipantMailingItemID, "Error while commit Participant-WorkLog.", ex);
				}

				#region Transactions
				try
				{
					aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveParticipantMailingItemBoolValue for: " + lParticipant.ParticipantMailingItemID, "Committing to GartetixX.");
					// A work-log failure above does not stop this commit; it only leaves its
					// status until Successfull replaces it.
					aContext.CommitAndDispose(lTransaction);
					aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveParticipantMailingItemBoolValue for: " + lParticipant.ParticipantMailingItemID, "Committed to GartetixX");
				}
				catch (System.Exception ex)
				{
					aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingItemBoolValue for: " + lParticipant.ParticipantMailingItemID, "Error while commit ParticipantMailingItem Transaction to GartetixX.", ex);
					RollbackTransactions(lTransaction);
					return false;
				}

				#endregion
			}

			aStatus = Status_ParticipantSaving.Successfull;
			return true;
		}

		/// <summary>
		/// Stores a new present-from and present-till pair for one participant, following the same
		/// refresh, save, log and commit order as SaveParticipantMailingItemBoolValue. Either bound
		/// may be null, which clears it.
		/// </summary>
		public static bool SaveParticipantMailingPresentTime(CurrentUserEnvironment aEnvironment, int aParticipantId, DateTime? aPresentFrom, DateTime? aPresentTill, Entities aContext, out Status_ParticipantSaving aStatus)
		{
			aStatus = Status_ParticipantSaving.NoErrors;

			ParticipantMailingItem lParticipant = null;
			if (!RefreshParticipantFromContext(aEnvironment, aParticipantId, aContext, out lParticipant, out aStatus))
			{
				return false;
			}

			using (var lTransaction = aContext.Database.BeginTransaction())
			{
				try
				{
					lParticipant.PresentFrom = aPresentFrom;
					lParticipant.PresentTill = aPresentTill;
					lParticipant.LastModifiedDate = DateTime.Now;
					lParticipant.LastModifiedByID = aEnvironment.CurrentUserId;
				}
				catch (System.Exception ex)
				{
					RollbackTransactions(lTransaction);
					aStatus = Status_ParticipantSaving.Error_ApplyingBasicInformation_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingPresentTime for " + aParticipantId, "Error preparing Participant with new PresentTime.", ex);
					return false;
				}

				try
				{
					aContext.SaveChanges();
				}
				catch (System.Exception ex)
				{
					RollbackTransactions(lTransaction);
					aStatus = Status_ParticipantSaving.Error_Unspecified_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingPresentTime for " + aParticipantId, "Could not save new Participant with ne PresentTime.", ex);
					return false;
				}

				try
				{
					// A null bound shows as NULL in the log text. A set bound uses
					// ToShortTimeString, which formats by the current culture and drops the date.
					var lFrom = "NULL";
					if (lParticipant.PresentFrom.HasValue)
					{
						lFrom = lParticipant.PresentFrom.Value.ToShortTimeString();
					}
					var lTill = "NULL";
					if (lParticipant.PresentTill.HasValue)
					{
						lTill = lParticipant.PresentTill.Value.ToShortTimeString();
					}

					WorkLogger.Instance.Log(aEnvironment, aContext, WorkLogModule.Participant, WorkLogMethod.Edit, string.Format("Saving new PresentTime - From {0} - Till {1}", lFrom, lTill), lParticipant.ParticipantMailingItemID, true);
				}
				catch (System.Exception ex)
				{
					aStatus = Status_ParticipantSaving.Error_SavingWorkLog_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingPresentTime for: " + lParticipant.ParticipantMailingItemID, "Error while commit Participant-WorkLog.", ex);
				}

				#region Transactions
				try
				{
					aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveParticipantMailingPresentTime for: " + lParticipant.ParticipantMailingItemID, "Committing to GartetixX.");
					// Commits even if the work-log entry failed; in that case the work-log status
					// holds only until Successfull is set after this block.
					aContext.CommitAndDispose(lTransaction);
					aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.SaveParticipantMailingPresentTime for: " + lParticipant.ParticipantMailingItemID, "Committed to GartetixX");
				}
				catch (System.Exception ex)
				{
					aStatus = Status_ParticipantSaving.Error_CommittingTransaction_ToPhenix;
					aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.SaveParticipantMailingPresentTime for: " + lParticipant.ParticipantMailingItemID, "Error while commit ParticipantMailingItem Transaction to GartetixX.", ex);
					RollbackTransactions(lTransaction);
					return false;
				}
				#endregion
			}

			aStatus = Status_ParticipantSaving.Successfull;
			return true;
		}

		#endregion
	}
}
