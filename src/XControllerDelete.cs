/*
 * Marks Entity Framework entities as deleted by setting IsDeleted and flagging them Modified,
 * except AttributeValue rows, which are flagged Deleted and so removed outright. Deleting a Report
 * also deletes its report items, and deleting a report item relinks the chain of items that point
 * to it. DeleteEntity and DeleteEntities share the same tracking logic, and DeleteReportItem calls
 * back into DeleteEntity. An optional cleanup then runs three steps in order: orphan deletion,
 * unused-binary cleanup and removal of obsolete normalized report items, using SQL CE variants
 * when that database type is configured. Exceptions are logged and returned as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Windows.Forms;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.Coop;

namespace Gartetix.GartetixX.Data
{
    #region XControllerDelete

    /// <summary>
    /// Stateless helpers that work on a caller-supplied context, so whether and when changes are
    /// saved stays under the caller's control through the flags.
    /// </summary>
    public static class XControllerDelete
    {
        /// <summary>
        /// A null entity or one with ID 0 or less changes nothing but still counts a progress step
        /// and returns true, unless the cleanup fails.
        /// </summary>
        public static bool DeleteEntity(CurrentUserEnvironment aEnvironment,
            ModelBase aModelBaseEntity, Entities aContext, bool aCleanUpImmediately = false,
            bool aSaveChangesImmediately = false, bool aUseMessageProgress = false)
        {
            try
            {
                bool success;
                if (aModelBaseEntity != null && aModelBaseEntity.ID > 0)
                {
                    aModelBaseEntity.IsDeleted = true;
                    // A detached instance can't be saved through this context, so the flag is also
                    // applied to the tracked copy that Find loads.
                    if (aContext.Entry(aModelBaseEntity).State == EntityState.Detached)
                    {
                        // GetObjectType unwraps a proxy type to the entity type, so Set resolves
                        // the right DbSet.
                        var optentity = (ModelBase)aContext.Set(ObjectContext.GetObjectType(aModelBaseEntity.GetType())).Find(aModelBaseEntity.ID);
                        // If Find returns null the row is gone, and nothing is marked for saving.
                        if (optentity != null)
                        {
                            optentity.IsDeleted = true;
                            aContext.Entry(optentity).State = EntityState.Modified;
                            // Setting Deleted after Modified makes SaveChanges issue a DELETE for
                            // attribute values instead of the soft-delete update.
                            if (aModelBaseEntity is AttributeValue)
                            {
                                aContext.Entry(optentity).State = EntityState.Deleted;
                            }
                        }
                    }
                    else
                    {
                        aContext.Entry(aModelBaseEntity).State = EntityState.Modified;
                        if (aModelBaseEntity is AttributeValue)
                        {
                            aContext.Entry(aModelBaseEntity).State = EntityState.Deleted;
                        }
                    }
                    // Child items are deleted without saving and without cleanup, so this call's
                    // own SaveChanges and cleanup cover the whole report at once.
                    if (aModelBaseEntity is Report)
                    {
                        List<ReportItem> lReportItemCollection = aContext.ReportItems.Where(
                            s => s.ReportID == aModelBaseEntity.ID).ToList();
                        foreach (var lReportItem in lReportItemCollection)
                        {
                            DeleteReportItem(aEnvironment, lReportItem, aContext, false,
                                aSaveChangesImmediately: false, aUseMessageProgress: aUseMessageProgress);
                        }
                    }
                    if (aSaveChangesImmediately)
                    {
                        aContext.SaveChanges();
                    }
                }
                // Exactly one progress step per call, whatever was deleted.
                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
                success = true;
                // Each cleanup step runs only if the previous one succeeded. For example, if
                // DeleteOrphans returns false, binaries and normalized items are skipped and false
                // is returned.
                if (success && aCleanUpImmediately)
                {
                    if (Coop.Coop.Instance.DatabaseType == TypeDatabaseConnection.SqlCE)
                    {
                        success = XControllerCleanDatabase.DeleteOrphans_SQLCE(aEnvironment, aUseMessageProgress,
                            aContext);
                    }
                    else
                    {
                        success = XControllerCleanDatabase.DeleteOrphans(aEnvironment, aUseMessageProgress,
                            aContext);
                    }
                }
                if (success && aCleanUpImmediately)
                {
                    if (Coop.Coop.Instance.DatabaseType == TypeDatabaseConnection.SqlCE)
                    {
                        success = XControllerCleanDatabase.CleanUpUnusedBinaries_SQLCE(aEnvironment,
                            aUseMessageProgress, aContext);
                    }
                    else
                    {
                        success = XControllerCleanDatabase.CleanUpUnusedBinaries(aEnvironment,
                            aUseMessageProgress, aContext);
                    }
                }
                if (success && aCleanUpImmediately)
                {
                    // The result is not assigned, so success reflects only the first two cleanup
                    // steps.
                    XControllerCleanDatabase.RemoveObsoleteNormalizedReportItems(aEnvironment,
                        aUseMessageProgress, aContext);
                }
                return success;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error,
                    "XControllerDelete.DeleteEntity", "Error while deleting entity", e);
                return false;
            }
        }

        /// <summary>
        /// Batch form of DeleteEntity. All entities are saved in one SaveChanges, and cleanup is
        /// tied to aSaveChangesImmediately because there is no separate cleanup flag here.
        /// </summary>
        public static bool DeleteEntities(CurrentUserEnvironment aEnvironment, IEnumerable<ModelBase> aModelBaseEntities,
            Entities aContext, bool aSaveChangesImmediately = false, bool aUseMessageProgress = false)
        {
            try
            {
                bool success;
                if (aModelBaseEntities != null)
                {
                    foreach (var aModelBaseEntity in aModelBaseEntities)
                    {
                        if (aModelBaseEntity != null && aModelBaseEntity.ID > 0)
                        {
                            aModelBaseEntity.IsDeleted = true;
                            // Same tracked-or-detached handling as in DeleteEntity, applied to
                            // each entity.
                            if (aContext.Entry(aModelBaseEntity).State == EntityState.Detached)
                            {
                                var optentity =
                                    (ModelBase)
                                    aContext.Set(ObjectContext.GetObjectType(aModelBaseEntity.GetType())).Find(aModelBaseEntity.ID);
                                optentity.IsDeleted = true;
                                aContext.Entry(optentity).State = EntityState.Modified;
                                if (aModelBaseEntity is AttributeValue)
                                {
                                    aContext.Entry(optentity).State = EntityState.Deleted;
                                }
                            }
                            else
                            {
                                aContext.Entry(aModelBaseEntity).State = EntityState.Modified;
                                if (aModelBaseEntity is AttributeValue)
                                {
                                    aContext.Entry(aModelBaseEntity).State = EntityState.Deleted;
                                }
                            }
                        }
                        // The Report cascade is checked for every entity in the batch, including
                        // ones skipped by the ID test above.
                        if (aModelBaseEntity is Report)
                        {
                            List<ReportItem> lReportItemCollection = aContext.ReportItems.Where(
                               s => s.ReportID == aModelBaseEntity.ID).ToList();
                            foreach (var lReportItem in lReportItemCollection)
                            {
                                DeleteReportItem(aEnvironment, lReportItem, aContext, false,
                                    aSaveChangesImmediately: false, aUseMessageProgress: aUseMessageProgress);
                            }
                        }
                    }
                    // A single save after the loop commits every soft delete and cascaded item
                    // together.
                    if (aSaveChangesImmediately)
                    {
                        aContext.SaveChanges();
                    }
                }
                // One progress step for the whole batch, not one per entity.
                if (aUseMessageProgress)
                {
                    MessageProgress.Step();
                }
                success = true;
                if (success && aSaveChangesImmediately)
                {
                    if (Coop.Coop.Instance.DatabaseType == TypeDatabaseConnection.SqlCE)
                    {
                        success = XControllerCleanDatabase.DeleteOrphans_SQLCE(aEnvironment, aUseMessageProgress,
                            aContext);
                    }
                    else
                    {
                        success = XControllerCleanDatabase.DeleteOrphans(aEnvironment, aUseMessageProgress,
                            aContext);
                    }
                }
                if (success && aSaveChangesImmediately)
                {
                    if (Coop.Coop.Instance.DatabaseType == TypeDatabaseConnection.SqlCE)
                    {
                        success = XControllerCleanDatabase.CleanUpUnusedBinaries_SQLCE(aEnvironment,
                            aUseMessageProgress, aContext);
                    }
                    else
                    {
                        success = XControllerCleanDatabase.CleanUpUnusedBinaries(aEnvironment,
                            aUseMessageProgress, aContext);
                    }
                }
                if (success && aSaveChangesImmediately)
                {
                    XControllerCleanDatabase.RemoveObsoleteNormalizedReportItems(aEnvironment,
                        aUseMessageProgress, aContext);
                }
                return success;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error,
                    "XControllerDelete.DeleteEntity", "Error while deleting entity", e);
                return false;
            }
        }

        /// <summary>
        /// Returns true for any non-null item that raises no exception; the result of DeleteEntity
        /// is ignored.
        /// </summary>
        public static bool DeleteReportItem(CurrentUserEnvironment aEnvironment, ReportItem aReportItem,
            Entities aContext, bool aCleanUpImmediately, bool aSaveChangesImmediately, bool aUseMessageProgress)
        {
            try
            {
                if (aReportItem != null)
                {
                    // The cleanup and save flags pass through, so the item is saved and cleaned
                    // here before the chain is relinked below.
                    DeleteEntity(aEnvironment, aReportItem, aContext, aCleanUpImmediately, aSaveChangesImmediately,
                        aUseMessageProgress);
                    // Root items have no predecessor link to repair.
                    if (!aReportItem.IsRoot)
                    {
                        // Copied into locals so the LINQ to Entities queries below compare against
                        // plain values.
                        int? lPredecessorID = aReportItem.PredecessorID;
                        int lReportItemID = aReportItem.ReportItemID;
                        // Relinks the chain around the deleted item. With A ← B ← C, deleting B
                        // sets C.PredecessorID to A's ID.
                        var lSuccessor = aContext.ReportItems.FirstOrDefault(s => s.PredecessorID == lReportItemID);
                        if (lSuccessor != null)
                        {
                            lSuccessor.PredecessorID = lPredecessorID;
                        }
                        else
                        {
                            // With no successor, the deleted item was last in its chain, so its
                            // predecessor's Reactivated flag is cleared.
                            var lPredecessor = aContext.ReportItems.FirstOrDefault(s => s.ReportItemID == lPredecessorID);
                            if (lPredecessor != null)
                            {
                                lPredecessor.Reactivated = false;
                            }
                        }
                        // A second save is needed because the relink happens after DeleteEntity
                        // may already have saved.
                        if (aSaveChangesImmediately)
                        {
                            aContext.SaveChanges();
                        }
                    }
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Error,
                    "XControllerDelete.DeleteReportItem", "Error while deleting reportItem", e);
                return false;
            }
        }

        #region Constants
        /// <summary>
        /// Step counts for orphan deletion, the default variant and the SQL CE variant. These are
        /// public mutable static fields, not constants, so any code can change them at runtime.
        /// </summary>
        public static int DeleteOrphans_Steps = 21;

        public static int DeleteOrphans_Steps_SQLCE = 126;
        #endregion Constants
    }

    #endregion
}
