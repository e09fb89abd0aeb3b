/*
 * Reads and writes ReportCollection entities through an Entity Framework context supplied by the
 * caller. An update first loads the stored row through the protocol-view loader, copies the
 * editable fields onto that tracked entity, marks it modified and saves it. An add builds a fresh
 * entity and saves it to obtain its key. Both write methods catch failures, log them and return a
 * tuple with a success flag and message, while both loaders log and rethrow. The loaders load
 * related settings and header/footer images explicitly on the same context, so callers receive
 * them already populated.
 */
using System;
using System.Data.Entity;
using System.Linq;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    public static class XControllerReportCollection
    {
        public static Tuple<bool, string> UpdateReportCollection(CurrentUserEnvironment aEnvironment, Entities aDbContext, int aReportCollectionId, ReportCollection aReportCollectionToUpdate)
        {
            // The loader returns null when no row has this ID; the assignments below run outside
            // the try block, so that case surfaces as an exception rather than a false tuple.
            var lReportCollectionToUpdate = LoadReportCollectionForProtocollView(aEnvironment, aReportCollectionId, aDbContext);
            lReportCollectionToUpdate.LastModifiedByID = aEnvironment.CurrentUserId;
            lReportCollectionToUpdate.LastModifiedDate = DateTime.Now;
            // Only these fields come from the input; FolderID, settings and images keep the values
            // just loaded from the database.
            lReportCollectionToUpdate.Guid = aReportCollectionToUpdate.Guid;
            lReportCollectionToUpdate.CollectionShort = aReportCollectionToUpdate.CollectionShort;
            lReportCollectionToUpdate.CollectionLong = aReportCollectionToUpdate.CollectionLong;
            lReportCollectionToUpdate.Description = aReportCollectionToUpdate.Description;
            lReportCollectionToUpdate.GlobalReportTitle = aReportCollectionToUpdate.GlobalReportTitle;
            lReportCollectionToUpdate.ProtocolType = aReportCollectionToUpdate.ProtocolType;
            lReportCollectionToUpdate.CollectionDocumentPath = aReportCollectionToUpdate.CollectionDocumentPath;
            try
            {
                // Setting the state to Modified makes Entity Framework write every scalar property
                // of the entity, not just the ones assigned above.
                aDbContext.Entry(lReportCollectionToUpdate).State = EntityState.Modified;
                aDbContext.SaveChanges();
            }
            catch (Exception ex)
            {
                aEnvironment.Log(Log.ErrorLogLevel.Error, "XControllerReportCollection", "UpdateReportCollection: Error while saving changes!", ex);
                // Concatenating the exception calls its ToString, so the message carries the
                // exception type, text and stack trace.
                return new Tuple<bool, string>(false, "Unable to save updated reportcollection with ID " +aReportCollectionId+" to the database! " + ex);
            }

            return new Tuple<bool, string>(true, "");

        }

        public static Tuple<bool, string, int> AddReportCollection(CurrentUserEnvironment aEnvironment, Entities aDbContext, ReportCollection aReportCollectionToAdd)
        {
            // Only the short name, long name and folder are taken from the input; its other fields
            // are not copied onto the new entity.
            var lNewReportCollection = new ReportCollection();
            lNewReportCollection.LastModifiedByID = aEnvironment.CurrentUserId;
            lNewReportCollection.LastModifiedDate = DateTime.Now;
            lNewReportCollection.CollectionShort = aReportCollectionToAdd.CollectionShort;
            lNewReportCollection.CollectionLong = aReportCollectionToAdd.CollectionLong;
            lNewReportCollection.FolderID = aReportCollectionToAdd.FolderID;
            lNewReportCollection.CreateNewCollectionSettings(aDbContext, aEnvironment);

            try
            {
                aDbContext.ReportCollections.Add(lNewReportCollection);
                aDbContext.SaveChanges();
            }
            catch (Exception ex)
            {
                aEnvironment.Log(Log.ErrorLogLevel.Error, "XControllerReportCollection", "AddReportCollection: Error while adding reportcollection to the database!", ex);
                return new Tuple<bool, string, int>(false, "Unable to add reportcollection to the database! " + ex, 0);
            }

            // ReportCollectionID is read after SaveChanges, when Entity Framework fills in
            // store-generated keys; the failure path returns 0 instead.
            return new Tuple<bool, string, int>(true, "", lNewReportCollection.ReportCollectionID);
        }

        /// <summary>
        /// Returns null when no row matches, and loads only the settings reference, which is
        /// lighter than the protocol-view loader below.
        /// </summary>
        public static ReportCollection LoadReportCollectionForTree(CurrentUserEnvironment phenixEnvironment, int aReportCollectionId, Entities aContext)
        {
            ReportCollection lReportCollectionToLoad = null;
            try
            {
                // FirstOrDefault yields null instead of throwing when the ID is absent, which the
                // null check below relies on.
                lReportCollectionToLoad = aContext.ReportCollections
                    .Where(s => s.ReportCollectionID == aReportCollectionId)
                    .FirstOrDefault();
                if (lReportCollectionToLoad != null)
                {
                    aContext.Entry(lReportCollectionToLoad).Reference(s => s.ReportCollectionSetting).Load();
                }

            }
            catch (Exception ex)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerReportCollection.LoadReportCollectionForTree", "Error while loading ReportCollectionID " + aReportCollectionId.ToString() + " from database. ", ex);
                // A bare throw rethrows the original exception with its stack trace after it has
                // been logged.
                throw;
            }

            return lReportCollectionToLoad;
        }

        public static ReportCollection LoadReportCollectionForProtocollView(CurrentUserEnvironment phenixEnvironment, int aReportCollectionId, Entities aContext)
        {
            ReportCollection lReportCollectionToLoad = null;

            try
            {
                // This must run before the query, because the query itself attaches the entity and
                // the check would then always be true. It is true whenever the context already
                // tracks this collection in any state, not only when it has edits.
                var lContainsUnsavedData = aContext.ChangeTracker.Entries<ReportCollection>().Any(s => s.Entity.ReportCollectionID == aReportCollectionId);

                // When the entity is already tracked, the query returns that tracked instance with
                // its in-memory values rather than fresh database values, which is why the reload
                // block below exists.
                lReportCollectionToLoad = aContext.ReportCollections
                    .Where(s => s.ReportCollectionID == aReportCollectionId)
                    .Include(s => s.Folder.Project)
                    .FirstOrDefault();


                if (lReportCollectionToLoad != null)
                {
                    aContext.Entry(lReportCollectionToLoad).Reference(s => s.ReportCollectionSetting).Load();


                    // Folder and Project come from the Include above; a collection without a
                    // folder or project throws here, and the catch logs and rethrows.
                    aContext.Entry(lReportCollectionToLoad.Folder.Project).Collection(s => s.HeaderFooterImages).Load();
                    if (lReportCollectionToLoad.Folder.Project.HeaderFooterImages.Any())
                    {
                        foreach (var lheaderFooter in lReportCollectionToLoad.Folder.Project.HeaderFooterImages)
                        {
                            aContext.Entry(lheaderFooter).Reference(s => s.BinaryImage).Load();
                        }
                    }
                    aContext.Entry(lReportCollectionToLoad).Collection(s => s.HeaderFooterImages).Load();
                    if (lReportCollectionToLoad.HeaderFooterImages.Any())
                    {
                        foreach (var lHeaderFooterImage in lReportCollectionToLoad.HeaderFooterImages)
                        {
                            aContext.Entry(lHeaderFooterImage).Reference(s => s.BinaryImage).Load();
                        }
                    }

                    // Reload replaces the in-memory values with the stored ones, discarding any
                    // pending edits on the collection, its settings and its images so the view
                    // shows what is in the database.
                    if (lContainsUnsavedData)
                    {
                        aContext.Entry(lReportCollectionToLoad).Reload();
                        aContext.Entry(lReportCollectionToLoad.ReportCollectionSetting).Reload();
                        foreach (var lheaderFooter in lReportCollectionToLoad.Folder.Project.HeaderFooterImages)
                        {
                            aContext.Entry(lheaderFooter).Reload();
                            if (lheaderFooter != null)
                            {
                                // BinaryImageID is nullable; the image is only reloaded when the
                                // foreign key is set, since otherwise there is no image entry to
                                // reload.
                                if (lheaderFooter.BinaryImageID != null)
                                {
                                    aContext.Entry(lheaderFooter.BinaryImage).Reload();
                                }
                            }
                        }

                        foreach (var lHeaderFooterImage in lReportCollectionToLoad.HeaderFooterImages)
                        {
                            aContext.Entry(lHeaderFooterImage).Reload();
                            if (lHeaderFooterImage != null)
                            {
                                if (lHeaderFooterImage.BinaryImageID != null)
                                {
                                    aContext.Entry(lHeaderFooterImage.BinaryImage).Reload();
                                }
                            }
                        }
                    }




                }

            }
            catch (Exception ex)
            {
                // The log source names the tree loader, so failures from both loaders share that
                // label in the log.
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerReportCollection.LoadReportCollectionForTree", "Error while loading ReportCollectionID " + aReportCollectionId.ToString() + " from database. ", ex);
                throw;
            }

            return lReportCollectionToLoad;
        }
    }
}
