/*
 * Brings a Project and its related rows in the context up to date with the database. Like the
 * attribute refresh, it reuses a tracked Project and reloads it, or otherwise queries it with its
 * header/footer images, their binary images and its user rights. Each optional reference (client,
 * address, author) is loaded when missing and reloaded when present. The non-deleted header/footer
 * images are then reloaded one by one.
 */
using System;
using System.Linq;
using System.Data.Entity;
using Gartetix.GartetixX.Log;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Class with direct DB context save functions
    /// </summary>
    public static partial class XControllerSave
    {
        /// <summary>
        /// Returns false with Error_ProjectNotFound when no row exists, or with
        /// Error_FetchingProjectFromDatabase on any exception, logging both cases; otherwise it
        /// returns true.
        /// </summary>
        public static bool RefreshProjectFromContext(CurrentUserEnvironment aEnvironment, int aProjectId, Entities aContext, out Project aProject, out Status_ProjectSaving aStatus)
        {
            aStatus = Status_ProjectSaving.NoErrors;
            aProject = null;
            try
            {
                // A query would not overwrite a tracked instance's values, so a tracked Project is
                // looked up and refreshed with Reload, which drops its unsaved edits.
                if (aContext.ChangeTracker.Entries<Project>().Any(s => s.Entity.ProjectID == aProjectId))
                {
                    aProject = aContext.ChangeTracker.Entries<Project>().FirstOrDefault(s => s.Entity.ProjectID == aProjectId).Entity;
                }
                if (aProject == null)
                {
                    // The string path loads each image's BinaryImage together with the
                    // HeaderFooterImages collection.
                    aProject = aContext.Projects.Include("HeaderFooterImages.BinaryImage").Include(s => s.UserRightsProject).FirstOrDefault(s => s.ProjectID == aProjectId);
                }
                else
                {
                    aContext.Entry(aProject).Reload();
                }
                if (aProject == null)
                {
                    aStatus = Status_ProjectSaving.Error_ProjectNotFound;
                    aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshProjectFromContext" , string.Format("No Project with ProjectID {0} found. ", aProjectId));
                    return false;
                }
                // A set foreign key with a null navigation means the reference has not been loaded
                // yet. A loaded reference is reloaded, because reloading the project refreshes
                // only its own columns.
                if (aProject.ClientID != null)
                {
                    if (aProject.Client == null)
                    {
                        aContext.Entry(aProject).Reference(p => p.Client).Load();
                    }
                    else
                    {
                        aContext.Entry(aProject.Client).Reload();
                    }
                }
                if (aProject.ProjectAddressID != null)
                {
                    if (aProject.ProjectAddress == null)
                    {
                        aContext.Entry(aProject).Reference(p => p.ProjectAddress).Load();
                    }
                    else
                    {
                        aContext.Entry(aProject.ProjectAddress).Reload();
                    }
                }
                if (aProject.ProjectAuthorID != null)
                {
                    if (aProject.ProjectAuthor == null)
                    {
                        aContext.Entry(aProject).Reference(p => p.ProjectAuthor).Load();
                    }
                    else
                    {
                        aContext.Entry(aProject.ProjectAuthor).Reload();
                    }
                }
                // Only images of this project that are not flagged as deleted are refreshed.
                // Enumerable.Reverse buffers the filtered items first, so the loop walks a
                // snapshot taken before any reload.
                foreach (var lHeaderFooter in aProject.HeaderFooterImages.Where(s => s.ProjectID == aProjectId && !s.IsDeleted).Reverse())
                {
                    aContext.Entry(lHeaderFooter).Reload();
                    if (lHeaderFooter.BinaryImage != null)
                    {
                        aContext.Entry(lHeaderFooter.BinaryImage).Reload();
                    }
                    else if (lHeaderFooter.BinaryImageID != null)
                    {
                        aContext.Entry(lHeaderFooter).Reference(p => p.BinaryImage).Load();
                    }
                }                
            }
            catch (Exception ex)
            {
                aStatus = Status_ProjectSaving.Error_FetchingProjectFromDatabase;
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerSave.RefreshProjectFromContext", string.Format("Error while fetching and refreshing ProjectID {0}. ", aProjectId), ex);
                return false;
            }
            return true;
        }
    }
}
