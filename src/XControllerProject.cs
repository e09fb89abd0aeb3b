/*
 * Creates and loads project records. AddProject builds a new Project from a template, with copies
 * of its folders and an owner right for the current user. CopyAllProjectData then fills an already
 * saved project with the data of a source project.
 */
using Gartetix.GartetixX.Log;
using System;
using System.Data.Entity;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;

using static Gartetix.GartetixX.Log.ErrorLogger;

namespace Gartetix.GartetixX.Data
{
    public static class XControllerProject
    {
        public static Project LoadProject(Entities lContext, int aProjectId)
        {
            // Returns null when no project has this ID.
            var p = lContext.Projects.FirstOrDefault(pr => pr.ProjectID == aProjectId);
            return p;
        }

        public static Tuple<bool, string, int> AddProject(CurrentUserEnvironment aEnvironment, Entities aDbContext, Project aProjectToAdd)
        {
            // A fresh entity is filled from the template, so the template's ID and related rows
            // are not attached to the context.
            Project lProject = new();
            lProject.LastModifiedByID = aEnvironment.CurrentUserId;
            lProject.LastModifiedDate = DateTime.Now;
            lProject.Guid = aProjectToAdd.Guid;

            lProject.ProjectLong = aProjectToAdd.ProjectLong;
            lProject.ProjectShort = aProjectToAdd.ProjectShort;
            lProject.ProjectDescriptionBrief = aProjectToAdd.ProjectDescriptionBrief;
            lProject.ProjectDescription = aProjectToAdd.ProjectDescription;
            lProject.ProjectNumber = aProjectToAdd.ProjectNumber;


            // Only folder short and long names are copied. Each folder gets the current user and
            // time as last modification.
            foreach (var pFolder in aProjectToAdd.Folders)
            {
                Folder lFolder = new();
                lFolder.FolderLong = pFolder.FolderLong;
                lFolder.FolderShort = pFolder.FolderShort;
                lFolder.LastModifiedByID = aEnvironment.CurrentUserId;
                lFolder.LastModifiedDate = DateTime.Now;

                lProject.Folders.Add(lFolder);
            }

            // The creating user becomes owner of the new project, and this right is saved together
            // with it.
            UserRightsSet lUserRight = new();                       // Projektrechte für User speichern
            lUserRight.UserID = aEnvironment.CurrentUserId;
            lUserRight.SetRight(BasicProjectRight.IsOwner);
            lProject.UserRightsProject.Add(lUserRight);

            try
            {
                aDbContext.Projects.Add(lProject);
                aDbContext.SaveChanges();
            }
            catch (Exception e)
            {
                aEnvironment.Log(ErrorLogLevel.Fatal, "XControllerProject", "AddProject: Error while adding project to the database!", e);
                return new Tuple<bool, string, int>(false, $"Unable to add project to the database! {e}", 0);
            }

            // ProjectID is read after SaveChanges, once the database has assigned it. On failure
            // the ID returned is 0.
            return new Tuple<bool, string, int>(true, "", lProject.ProjectID);
        }

        public static Tuple<bool, string> CopyAllProjectData(CurrentUserEnvironment aEnvironment, Entities aDbContext, Project aProjectToAdd, int aSourceProjectId)
        {
            // A second context is opened and disposed by the using block. Both contexts are passed
            // to the copy routine.
            using (var lNewContext = CurrentState.GetDefaultEntities(false))
            {
                // aProjectToAdd must already be saved, for example by AddProject, so that its
                // ProjectID is the target of the copy.
                bool lCopied = XControllerCopy.DuplicateProject(aEnvironment, aDbContext, lNewContext, aSourceProjectId, aProjectToAdd.ProjectID, CopyProjectDataMode.CopyAll);
                return new Tuple<bool, string>(lCopied, lCopied ? "" : "Unable to copy the project data!");
            }
        }
    }
}
