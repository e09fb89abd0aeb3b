/*
 * Loads report items and their related data for display and printing. It covers the history of an
 * item across earlier reports, one item with its parent, root and report chain, comment threads
 * kept on root items, users with their groups and rights, and default id lists read from a
 * setting. Every method works on the Entities context the caller passes in, so entities loaded by
 * one call stay tracked and are reused by later calls. LoadReportItemCommentsByItems depends on
 * this: for each id it calls LoadReportItemComments and then LoadReportItemCodeComplete.
 */
using Gartetix.GartetixX.Log;
using System.Collections.Generic;
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Versioning;
using System.Security.Principal;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerDataLoad
    {
        #region Bindings

        /// <summary>
        /// For each non-root item that has a RootID, gathers the root and every item sharing that
        /// root whose report code sorts before the target report's code. The list is stored,
        /// ordered by report code, in BindingListAllHistoricItemsForReport. Root items and items
        /// without a RootID are skipped, and their binding list is left as it was.
        /// </summary>
        public static void LoadItemHistoryForPrint(Entities aContext, HashSet<ReportItem> aReportItems, Report aTargetReport, bool aIncludeImageBinaries = false, bool aIncludeInvolved = true, bool aIncludeImages = true)
        {
            foreach (ReportItem lReportItem in aReportItems.Where(s => !s.IsRoot && s.RootID.HasValue))
            {
                // The filter matches siblings (equal RootID) and also the root itself
                // (ReportItemID equal to RootID). Example: root 10 in report "A" and item 11 with
                // RootID 10 in report "B", with target report "C": the history is 10 and 11,
                // ordered A then B.
                List<ReportItem> lTotalHistory = aContext.ReportItems.Include(s => s.Report).Where(s => (s.RootID == lReportItem.RootID.Value || s.ReportItemID == lReportItem.RootID.Value) 
                    && (s.Report.ReportCode.CompareTo(aTargetReport.ReportCode) < 0)).ToList();

                // Involved entities and images are only loaded into the context, not assigned.
                // Because the history items are tracked by the same context, relationship fixup
                // attaches the loaded rows to their navigation collections.
                if (lTotalHistory.Any())
                {
                    if (aIncludeInvolved)
                    {
                        aContext.InvolvedEntities.Where(s => (s.ReportItem.RootID == lReportItem.RootID.Value || s.ReportItem.ReportItemID == lReportItem.RootID.Value)
                            && (s.ReportItem.Report.ReportCode.CompareTo(aTargetReport.ReportCode) < 0)).Load();
                    }
                    if (aIncludeImages)
                    {
                        aContext.ReportItemImages.Where(s => (s.ReportItem.RootID == lReportItem.RootID.Value || s.ReportItem.ReportItemID == lReportItem.RootID.Value)
                            && (s.ReportItem.Report.ReportCode.CompareTo(aTargetReport.ReportCode) < 0)).Load();

                    }
                }

                // Runs even when the history is empty, in which case there is nothing to iterate.
                // Each binary is fetched with its own no-tracking query and put into the unmapped
                // binding property, so the context does not track the image binaries.
                if (aIncludeImageBinaries)
                {
                    foreach (ReportItem lHistItem in lTotalHistory.Where(s => s.ReportItemImages != null && s.ReportItemImages.Any()))
                    {
                        foreach (ReportItemImage lImage in lHistItem.ReportItemImages)
                        {
                            lImage.BindingNotMappedBinaryImage = aContext.BinaryImages.AsNoTracking().FirstOrDefault(s => s.BinaryImageID == lImage.BinaryImageID);
                        }
                    }
                }
                lReportItem.BindingListAllHistoricItemsForReport = lTotalHistory.OrderBy(s => s.Report.ReportCode).ToList();
            }
        }

        /// <summary>
        /// On success returns true and hands back the item through the out parameter. Any
        /// exception, including an unknown id, is logged as critical and turns into false. In that
        /// case aReportItem may be null or only partly loaded.
        /// </summary>
        public static bool LoadReportItemCodeComplete(CurrentUserEnvironment aEnvironment, int aReportItemId, Entities aContext, bool aIncludeProjectShort, out ReportItem aReportItem)
        {
            aReportItem = null;
            try
            {
                // A tracked instance is reloaded so it shows current database values. A plain
                // query would return the same tracked instance without refreshing it. Reload also
                // discards unsaved property changes on it.
                if (aContext.ChangeTracker.Entries<ReportItem>().Any(s => s.Entity.ReportItemID == aReportItemId))
                {
                    aReportItem = aContext.ChangeTracker.Entries<ReportItem>().FirstOrDefault(s => s.Entity.ReportItemID == aReportItemId).Entity;
                }

                if (aReportItem == null)
                {
                    aReportItem = aContext.ReportItems.Include(s => s.Report).FirstOrDefault(s => s.ReportItemID == aReportItemId);
                }
                else
                {
                    aContext.Entry(aReportItem).Reload();
                }

                if (aReportItem != null)
                {
                    if (aReportItem.Report == null)
                    {
                        aContext.Entry(aReportItem).Reference(c => c.Report).Load();
                    }

                    // Which chain gets loaded depends on the item's place in the tree. With a
                    // parent: the parent, then the parent's root and that root's report, or the
                    // parent's own report if the parent is a root. Without a parent: a non-root
                    // item loads its root and the root's report, and a root item loads its own
                    // report.
                    if (aReportItem.ParentReportItemID != null)
                    {
                        aContext.Entry(aReportItem).Reference(c => c.ParentReportItem).Load();
                        if (aReportItem.ParentReportItem != null)
                        {
                            if (!aReportItem.ParentReportItem.IsRoot)
                            {
                                aContext.Entry(aReportItem.ParentReportItem).Reference(c => c.Root).Load();
                                if (aReportItem.ParentReportItem.Root != null)
                                {
                                    aContext.Entry(aReportItem.ParentReportItem.Root).Reference(c => c.Report).Load();
                                }
                            }
                            else
                            {
                                aContext.Entry(aReportItem.ParentReportItem).Reference(c => c.Report).Load();
                            }
                        }
                    }
                    else if (!aReportItem.IsRoot)
                    {
                        aContext.Entry(aReportItem).Reference(c => c.Root).Load();
                        if (aReportItem.Root != null)
                        {
                            aContext.Entry(aReportItem.Root).Reference(c => c.Report).Load();
                        }
                    }
                    else
                    {
                        aContext.Entry(aReportItem).Reference(c => c.Report).Load();
                    }

                    // Report, ReportCollection, Folder and Project are loaded one step at a time.
                    // A null at any step makes the next Entry call throw, and the handler below
                    // turns that into a false result.
                    if (aIncludeProjectShort)
                    {
                        aContext.Entry(aReportItem.Report).Reference(c => c.ReportCollection).Load();
                        aContext.Entry(aReportItem.Report.ReportCollection).Reference(c => c.Folder).Load();
                        aContext.Entry(aReportItem.Report.ReportCollection.Folder).Reference(c => c.Project).Load();
                    }
                }
                else
                {
                    // The exception is caught right away by the handler below, so an unknown id
                    // ends as a logged false result rather than propagating to the caller.
                    throw new Exception(string.Format("ReportItem with ID {0}  was null.", aReportItemId));
                }
            }
            catch (Exception lException)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, "XControllerSave.LoadReportItemCodeComplete", string.Format("Error while loading Entities for ReportItem {0}.", aReportItemId), lException);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads a comma-separated id list from the Application/General settings; the flag selects
        /// the project or the report collection setting. A missing setting or a blank value gives
        /// an empty list. Entries that fail int.TryParse are dropped, so "3, 7,x,,12" yields 3, 7
        /// and 12. Exceptions are logged and rethrown.
        /// </summary>
        public static List<int> GetEntityDefaultIdList(CurrentUserEnvironment aEnvironment, Entities aContext, bool aValuesForProject)
        {
            List<int> lRetVal = new List<int>();
            try
            {
                string lSettingName = aValuesForProject ? "SettingDefaultIds_Projects" : "SettingDefaultIds_ReportCollections";
                Setting lSetting = aContext.Settings.FirstOrDefault(s => s.SettingCategory == "Application" && s.SettingGroup == "General" && s.SettingName == lSettingName);
                if (lSetting != null)
                {
                    string lValue = lSetting.Value;
                    if (!string.IsNullOrWhiteSpace(lValue))
                    {
                        foreach (string lIdString in lValue.Split(','))
                        {
                            int lId;
                            if (int.TryParse(lIdString, out lId))
                            {
                                lRetVal.Add(lId);
                            }
                        }
                    }
                }
            }
            catch (Exception lException)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, "XControllerDataLoad.GetEntityDefaultIdList()", string.Format("Error while loading Setting for Default-{0}.", (aValuesForProject ? "Projects" : "ReportCollections")), lException);
                throw;
            }
            return lRetVal;
        }

        /// <summary>
        /// Returns null for an unknown id, with nothing further loaded. The three flags choose
        /// which related data is attached to the returned user.
        /// </summary>
        public static User GetUser(CurrentUserEnvironment aEnvironment, Entities aContext, int aUserId, bool aIncludeGroups = true, bool aIncludeProjectRights = true, bool aIncludeGroupProjectRights = true)
        {
            User lRetVal = null;
            try
            {
                lRetVal = aContext.Users.FirstOrDefault(s => s.UserID == aUserId);
                if (lRetVal != null)
                {
                    if (aIncludeGroups)
                    {
                        // Group membership is found from the group side: active users marked as
                        // groups whose member list contains this user id.
                        lRetVal.GroupsForThisUser = aContext.Users.Where(s => s.IsActive && s.IsGroup && s.UsersInThisGroup.Any(s => s.UserID == aUserId)).ToList();
                    }
                    if (aIncludeProjectRights)
                    {
                        aContext.Entry(lRetVal).Collection(c => c.UserRightsSets).Load();
                    }
                    if (aIncludeGroupProjectRights)
                    {
                        // Iterates whatever GroupsForThisUser holds; it is filled by the group
                        // query above when aIncludeGroups is set.
                        foreach (User lGroup in lRetVal.GroupsForThisUser)
                        {
                            aContext.Entry(lGroup).Collection(c => c.UserRightsSets).Load();
                        }
                    }
                }
            }
            catch (Exception)
            {
                aEnvironment.Log(ErrorLogLevel.Critical, "XControllerDataLoad.GetUser()", string.Format("Could not load User. UserID: {0} | IncludeGroups {1} | IncludeRights {2} | IncludeGroupRights {3}", aUserId, aIncludeGroups, aIncludeProjectRights, aIncludeGroupProjectRights), null);
                throw;
            }
            return lRetVal;
        }

        /// <summary>
        /// Comments are stored on the root item, so a non-root id with a RootID is redirected to
        /// that root, and the root's comments are returned. An unknown id is logged, and an empty
        /// list is returned. The result is always sorted by CreationDate, oldest first.
        /// </summary>
        public static List<CommentBase> LoadReportItemComments(CurrentUserEnvironment aEnvironment, int aReportItemId, Entities aContext, bool aLoadBinaries = false)
        {
            List<CommentBase> lList = new List<CommentBase>();
            ReportItem lRootItem = aContext.ReportItems.FirstOrDefault(ri => ri.ReportItemID == aReportItemId);
            if (lRootItem == null)
            {
                lList = new List<CommentBase>();
                aEnvironment.Log(ErrorLogLevel.Critical, "XControllerDataLoad.LoadReportItemComments()", "LoadData - Error getting report item with id " + aReportItemId + " from database!", null);
            }
            else
            {
                int lReportItemId = aReportItemId;
                if (!lRootItem.IsRoot)
                {
                    if (lRootItem.RootID.HasValue)
                    {
                        lReportItemId = lRootItem.RootID.Value;
                    }
                }
                if (!aLoadBinaries)
                {
                    // ToList<CommentBase> changes only the element type of the list. The entities
                    // are still ReportItemComment, which the casts below depend on.
                    lList = aContext.ReportItemComments.Include(x => x.CreatedBy).Where(ric => ric.ReportItemID == lReportItemId).ToList<CommentBase>();
                }
                else
                {
                    lList = aContext.ReportItemComments.Include(x => x.CreatedBy)
                      .Include(ric => ric.CommentImages)
                      .Include(ric => ric.CommentDocuments)
                      .Where(ric => ric.ReportItemID == lReportItemId).ToList<CommentBase>();

                    foreach (CommentBase lCommentBase in lList)
                    {
                        // With binaries requested, each comment image and document gets its binary
                        // reference loaded one at a time. That means one query per attachment on
                        // top of the included collections.
                        foreach (ReportItemImage lReportItemImage in ((ReportItemComment)lCommentBase).CommentImages)
                        {
                            aContext.Entry(lReportItemImage).Reference(s => s.BinaryImage).Load();
                        }
                        foreach (ReportItemDocument lReportItemDocument in ((ReportItemComment)lCommentBase).CommentDocuments)
                        {
                            aContext.Entry(lReportItemDocument).Reference(s => s.BinaryDocument).Load();
                        }
                    }
                }
            }
            return lList.OrderBy(s => s.CreationDate).ToList();
        }

        /// <summary>
        /// Returns only items that have at least one comment, each with its comments attached to
        /// its root and optionally with an unread flag, sorted by ReportItemCode. Because
        /// LoadReportItemComments resolves to the root, two ids sharing a root each yield an entry
        /// carrying the same comment list.
        /// </summary>
        public static List<ReportItem> LoadReportItemCommentsByItems(CurrentUserEnvironment aEnvironment, List<int> aReportItemIds, Entities aContext, bool aCheckForUnreadComments, bool aLoadBinaries = false)
        {
            List<ReportItem> lList = new List<ReportItem>();

            foreach (int lReportItemId in aReportItemIds)
            {
                List<CommentBase> lComments = XControllerDataLoad.LoadReportItemComments(aEnvironment, lReportItemId, aContext, aLoadBinaries);
                if (lComments.Any())
                {
                    ReportItem lReportItem;
                    // This call also loads Root for non-root items. That is what lets the comments
                    // be attached to the root rather than the item itself.
                    XControllerDataLoad.LoadReportItemCodeComplete(aEnvironment, lReportItemId, aContext, false, out lReportItem);
                    if (lReportItem.IsRoot)
                    {
                        lReportItem.ReportItemComments = lComments.ConvertAll(s => (ReportItemComment)s);
                    }
                    else if (lReportItem.Root != null)
                    {
                        lReportItem.Root.ReportItemComments = lComments.ConvertAll(s => (ReportItemComment)s);
                    }

                    if(aCheckForUnreadComments)
                    {
                        // The root id is the item's RootID when present and otherwise its own id,
                        // matching where the comments are stored. The current user comes from
                        // RightsManager.UserEnvironment, not from aEnvironment. The flag is true
                        // when that user has no read marker for this root. AsNoTracking keeps the
                        // user row out of the context.
                        int lRootId = lReportItem.RootID.HasValue ? lReportItem.RootID.Value : lReportItem.ReportItemID;
                        lReportItem.BindingUnreadCommentsPresent = !aContext.Users.AsNoTracking().Any(s => s.UserID == RightsManager.UserEnvironment.CurrentUserId && s.AlreadyReadReportItemComments.Any(c => lRootId == c.ReportItemID));
                    }
                    lList.Add(lReportItem);
                }
            }
            return lList.OrderBy(s => s.ReportItemCode).ToList();
        }
        #endregion
    }
}
