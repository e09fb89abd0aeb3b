/*
 * Adds a short/long option pair to an attribute inside a database transaction, after first
 * bringing the attribute and its options up to date with the database.
 * AddAttributeOptionToAttribute calls RefreshAttributeFromContext on the same context, which
 * reuses an already tracked Attribute and reloads it, or otherwise queries it together with its
 * options. Work-log entries are queued with LogBulkAppend before saving and written with
 * LogBulkCommit only after the transaction has been handed to CommitAndDispose. On any failure
 * inside the transaction the queue is cleared. Both methods report success as a bool and give
 * detail through a Status_AttributeSaving out value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerSave
    {
        #region Attributes

        /// <summary>
        /// Returns true with aAttribute holding the database state of the attribute and of every
        /// option in its collection. On a missing row or any exception it logs, sets aStatus and
        /// returns false, so aAttribute can be null or only partly refreshed.
        /// </summary>
        public static bool RefreshAttributeFromContext(CurrentUserEnvironment aEnvironment, int aAttributeId, Entities aContext, out Attribute aAttribute, out Status_AttributeSaving aStatus)
        {
            aStatus = Status_AttributeSaving.NoErrors;
            aAttribute = null;
            try
            {
                // A query would hand back an already tracked instance without overwriting its
                // values, so a tracked Attribute is looked up here and refreshed with Reload
                // instead, which discards its unsaved edits.
                if (aContext.ChangeTracker.Entries<Attribute>().Any(s => s.Entity.AttributeID == aAttributeId))
                {
                    aAttribute = aContext.ChangeTracker.Entries<Attribute>().FirstOrDefault(s => s.Entity.AttributeID == aAttributeId).Entity;
                }

                if (aAttribute == null)
                {
                    // When the attribute is not tracked, its options are loaded eagerly in the
                    // same query.
                    aAttribute = aContext.Attributes.Include(s => s.AttributeOptions).FirstOrDefault(s => s.AttributeID == aAttributeId);
                }
                else
                {
                    aContext.Entry(aAttribute).Reload();
                }
                if (aAttribute == null)
                {
                    aStatus = Status_AttributeSaving.Error_AttributeNotFound;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshAttributeFromContext", string.Format("No Attribute with AttributeID {0} found. ", aAttributeId));
                    return false;
                }
                // A tracked instance may not have its options collection loaded yet, so it is
                // loaded explicitly before the options are reloaded below.
                if (aAttribute.AttributeOptions == null)
                {
                    aContext.Entry(aAttribute).Collection(a => a.AttributeOptions).Load();
                }
                // Each option is reloaded on its own, because reloading the attribute refreshes
                // only the attribute's own columns and not its related rows.
                foreach (var lAttributeOption in aAttribute.AttributeOptions)
                {
                    aContext.Entry(lAttributeOption).Reload();
                }
            }
            catch (Exception ex)
            {
                aStatus = Status_AttributeSaving.Error_FetchingAttributeFromDatabase;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshAttributeFromContext", string.Format("Error while fetching and refreshing AttributeID {0}.", aAttributeId), ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true when the option was added or an identical one already existed, and
        /// aNewOption then holds that option. A blank aOptionShort or a non-positive aAttributeId
        /// skips all work and returns true with aNewOption null and aStatus NoErrors.
        /// </summary>
        public static bool AddAttributeOptionToAttribute(CurrentUserEnvironment aEnvironment, int aAttributeId, string aOptionShort, string aOptionLong, Entities aContext, out AttributeOption aNewOption, out Status_AttributeSaving aStatus)
        {
            aNewOption = null;
            aStatus = Status_AttributeSaving.NoErrors;
            bool result = true;
            bool lNoChangesMade = false;
            if (!string.IsNullOrWhiteSpace(aOptionShort) && aAttributeId > 0)
            {
                // The transaction wraps the refresh, the insert and the commit. Leaving the using
                // block disposes it whether or not it was committed, and disposal is the only end
                // it gets when the option already exists.
                using (var lTransaction = aContext.Database.BeginTransaction())
                {
                    try
                    {
                        Attribute lAttribute = null;
                        if (!RefreshAttributeFromContext(aEnvironment, aAttributeId, aContext, out lAttribute, out aStatus))
                        {
                            // Throwing here sends control to the rollback below while keeping the
                            // status already set by RefreshAttributeFromContext.
                            throw new Exception(string.Format("Could not fetch AttributeID: {0}", aAttributeId));
                        }
                        
                        // Only Pair, Unknown and EditableList attributes accept new options; any
                        // other data type throws into the rollback path.
                        if (lAttribute.AttributeDataType == AttributeDataType.Pair || lAttribute.AttributeDataType == AttributeDataType.Unknown || lAttribute.AttributeDataType == AttributeDataType.EditableList)
                        {
                            // Duplicates are matched on both texts with case-sensitive string
                            // equality. Adding ("A", null) twice therefore finds the first entry
                            // on the second call instead of inserting it again.
                            if (!lAttribute.AttributeOptions.Any(s => s.AttributeOptionShort == aOptionShort && s.AttributeOptionLong == aOptionLong))
                            {
                                aNewOption = new AttributeOption();
                                aNewOption.AttributeOptionShort = aOptionShort;
                                aNewOption.AttributeOptionLong = aOptionLong;
                                aNewOption.AttributeID = lAttribute.AttributeID;
                                aNewOption.Attribute = lAttribute;
                                aNewOption.CreatedByID = aEnvironment.CurrentUser.UserID;
                                aNewOption.CreationDate = DateTime.Now;
                                aNewOption.LastModifiedByID = aEnvironment.CurrentUser.UserID;
                                aNewOption.LastModifiedDate = DateTime.Now;
                                // Setting the foreign key and the navigation and adding to the
                                // collection makes the context insert the option on SaveChanges.
                                lAttribute.AttributeOptions.Add(aNewOption);

                                // This entry is only queued. It is written later by LogBulkCommit
                                // once the commit has succeeded, or dropped by ClearWorkLogEntries
                                // on failure.
                                WorkLogger.Instance.LogBulkAppend(WorkLogModule.Attribute, WorkLogMethod.Edit, string.Format("Adding new AttributeOption {0} {1}", aOptionShort, aOptionLong), aAttributeId);
                                try
                                {
                                    aContext.SaveChanges();
                                }
                                catch (Exception)
                                {
                                    aStatus = Status_AttributeSaving.Error_SaveChanges;
                                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.AddAttributeOptionToAttribute", string.Format("Could not save AttributeOption."));
                                    // The exception is rethrown after a specific status is
                                    // recorded, so the outer catch rolls back, clears the work log
                                    // and returns false.
                                    throw;
                                }
                                try
                                {
                                    aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.AddAttributeOptionToAttribute", "Committing to GartetixX.");
                                    aContext.CommitAndDispose(lTransaction);
                                    aEnvironment.Log(ErrorLogLevel.Debug, "XControllerSave.AddAttributeOptionToAttribute", "Committed to GartetixX");
                                }
                                catch (Exception)
                                {
                                    aStatus = Status_AttributeSaving.Error_CommittingTransaction;
                                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.AddAttributeOptionToAttribute", "Error while commit User Transaction to GartetixX.");
                                    throw;
                                }
                            }
                            else
                            { //Opties findes allerede
                                // There is no insert and no commit here: the existing option is
                                // returned, and lNoChangesMade suppresses the work-log commit.
                                aNewOption = lAttribute.AttributeOptions.FirstOrDefault(s => s.AttributeOptionShort == aOptionShort && s.AttributeOptionLong == aOptionLong);
                                lNoChangesMade = true;
                            }
                        }
                        else
                        {
                            throw new Exception(string.Format("Trying to Add options to a non List-DataTypeAttribute. AttributeID: {0}", aAttributeId));
                        }
                    }
                    catch (Exception ex)
                    {
                        RollbackTransactions(lTransaction);
                        WorkLogger.Instance.ClearWorkLogEntries();
                        aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.AddAttributeOptionToAttribute", string.Format("Error preparing AttributeOption."), ex);
                        result = false;
                    }

                    // The work log is written after the transaction has ended, so a failure here
                    // cannot undo the saved option. It only changes aStatus, and result stays
                    // true.
                    if (result && !lNoChangesMade)
                    {
                        try
                        {
                            WorkLogger.Instance.LogBulkCommit(aEnvironment, aContext);
                        }
                        catch (Exception ex)
                        {
                            aStatus = Status_AttributeSaving.Error_SavingWorkLog;
                            WorkLogger.Instance.ClearWorkLogEntries();
                            aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave..AddAttributeOptionToAttribute", "Error while commit User-WorkLog.", ex);
                        }
                    }
                }
                // Successfull is set only when no error status was recorded. For example, a
                // work-log failure leaves result true but aStatus Error_SavingWorkLog.
                if (result && aStatus == Status_AttributeSaving.NoErrors)
                {
                    aStatus = Status_AttributeSaving.Successfull;
                }
            }
            return result;
        }
        #endregion
    }
}
