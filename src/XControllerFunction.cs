/*
 * Manages function records through an Entities context. AddFunction creates a function or restores
 * an archived one with the same short name, type and project scope. DeleteFunction soft-deletes a
 * function only when no company or employee link still refers to it. DisconnectFunctions moves
 * project-bound links onto per-project copies of a function. Each method calls SaveChanges itself
 * and reports save failures through its return value after logging them. Creator and deleter IDs
 * come from the static UserEnvironment.CurrentUser, so a current user must be set before any of
 * these calls.
 */
using Gartetix.GartetixX.Log;
using static Gartetix.GartetixX.Log.ErrorLogger;
using Gartetix.GartetixX.RightsManager;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;




namespace Gartetix.GartetixX.Data
{
    public static class XControllerFunction
    {
        /// <summary>
        /// Funktion anlegen oder eine bestehende auswählen
        /// </summary>
        /// <param name="aRestoreDeleted">soll / darf eine archivierte Funktion wiederhergestellt werden</param>
        /// <returns>Tuple: Bool - Erfolg, string: Nachricht</returns>
        public static Tuple<bool, string> AddFunction(Entities context, string aShort, string aLong, FunctionType aFunctionType, int aProjectID, bool aRestoreDeleted)
        {
            // Scope rule: a project ID of 0 matches only global functions (ProjectID null), and
            // any other ID matches functions of that project. The query does not filter on
            // IsDeleted, so a soft-deleted function with the same short name and type also counts
            // as a match.
            var lPossibleFunctionArchived = context.Functions.Where(f => f.FunctionShort == aShort && f.FunctionType == aFunctionType && ((aProjectID == 0 && f.ProjectID == null) || (f.ProjectID == aProjectID))).ToList();
            // Only the first archived match is reactivated, and its long name is left unchanged.
            // For example, if "AB" is archived and aRestoreDeleted is true, it comes back
            // unchanged even when aLong differs.
            if (lPossibleFunctionArchived.Any(f => f.IsArchived) && aRestoreDeleted != false)       // Bestehende Funktion im Archiv gefunden
            {
                lPossibleFunctionArchived.First(f => f.IsArchived).IsArchived = false;
                try
                {
                    context.SaveChanges();
                    return new Tuple<bool, string>(true, "Operation successful");
                }
                catch (Exception e)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "XControllerFunction.AddFunction()", e.Message);
                    return new Tuple<bool, string>(false, "Unable to restore archived function!");
                }
            }

            // Reached with an active match, or with an archived match when restoring is not
            // allowed. In both cases no new row is created.
            if (lPossibleFunctionArchived.Any())        // Gleiche Funktion (nicht archiv) wurde gefunden
            {
                return new Tuple<bool, string>(false, "Function with Short '" + aShort + "' already exists!");
            }                                                                                

            // CreationDate is local time. CreatedByID reads the static current user, which must be
            // set.
            var lFunction = new Function { FunctionShort = aShort, FunctionLong = aLong, FunctionType = aFunctionType, CreationDate = DateTime.Now, CreatedByID = UserEnvironment.CurrentUser.UserID };          // Generierung einer neuen Funktion
            // A project ID of 0 or below leaves ProjectID null, which makes the function global.
            // This matches the scope rule of the lookup above.
            if(aProjectID>0)
            {
                lFunction.ProjectID = aProjectID;
            }
            context.Functions.Add(lFunction);
            try
            {
                context.SaveChanges();
                return new Tuple<bool, string>(true, "Operation successful");
            }
            catch (Exception e)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "XControllerFunction.AddFunction()", "", e);
                return new Tuple<bool, string>(false, "Unable to save new function to database!");
                
            }                                                                  
        }

        /// <summary>
        /// Löschen einer Funktion im State "IsDeleted = true".
        /// Sollte die Funktion noch irgendwo verbunden sein, wird keine gelöscht.
        /// </summary>
        /// <returns>Tuple: Bool - Löschung Erfolg, string: Nachricht</returns>
        public static Tuple<bool, string> DeleteFunction(Entities aContext, int aFunctionId)
        {
            // An unknown ID returns a failure tuple without touching the context.
            var lFunction = aContext.Functions.FirstOrDefault(f => f.FunctionID == aFunctionId);
            if (lFunction == null)
            {
                return new Tuple<bool, string>(false, "Function with ID " + aFunctionId + " not found!");
            }

            // Direct links are company or employee functions that are bound to a company or an
            // employee rather than to project data.
            var lCompanyFunctions = aContext.CompanyFunctions.Where(v => v.FunctionID == lFunction.FunctionID && v.CompanyID != null).ToList();
            var lEmployeeFunctions = aContext.EmployeeFunctions.Where(v => v.FunctionID == lFunction.FunctionID && v.EmployeeID != null).ToList();
            // The Includes load the project data and project of each link together with the link.
            var lProjectCompanyFunctions = aContext.CompanyFunctions.Where(v => v.FunctionID == lFunction.FunctionID && v.CompanyProjectDataID != null).Include(s => s.CompanyProjectData.Project).ToList();
            var lProjectEmployeeFunctions = aContext.EmployeeFunctions.Where(v => v.FunctionID == lFunction.FunctionID && v.EmployeeProjectDataID != null).Include(s => s.EmployeeProjectData).Include(s => s.EmployeeProjectData.Project).Include(s=>s.EmployeeProjectData.CompanyProjectData.Project).ToList();
            // Any remaining link, direct or project-bound, blocks the deletion. The caller has to
            // remove or reassign those links first, for example through DisconnectFunctions.
            if (lCompanyFunctions.Any() || lEmployeeFunctions.Any() || lProjectCompanyFunctions.Any() || lProjectEmployeeFunctions.Any())
            {
                // Es wurden noch Funktionen mit der zu löschender Funktion gefunden. Es darf derzeit nur die Funktion bearbeitet werden
                return new Tuple<bool, string>(false, "Unable to disconnect functions!");
            }

            // Soft delete: the row stays in the database and is only flagged, with a timestamp and
            // the current user.
            lFunction.IsDeleted = true;
            lFunction.DeletionDate = DateTime.Now;
            lFunction.DeletedByID = UserEnvironment.CurrentUser.UserID;
            aContext.Entry(lFunction).State = EntityState.Modified;

            foreach (var employeeFunction in lEmployeeFunctions)
            {
                employeeFunction.IsDeleted = true;
                employeeFunction.DeletionDate = DateTime.Now;
                employeeFunction.DeletedByID = UserEnvironment.CurrentUser.UserID;
                aContext.Entry(employeeFunction).State = EntityState.Modified;
            }

            foreach (var companyFunction in lCompanyFunctions)
            {
                companyFunction.IsDeleted = true;
                companyFunction.DeletionDate = DateTime.Now;
                companyFunction.DeletedByID = UserEnvironment.CurrentUser.UserID;
                aContext.Entry(companyFunction).State = EntityState.Modified;
            }

            if (lFunction.ProjectID is not null)
            {
                foreach (EmployeeFunction? employeeFunction in lProjectEmployeeFunctions)
                {
                    employeeFunction.IsDeleted = true;
                    employeeFunction.DeletionDate = DateTime.Now;
                    employeeFunction.DeletedByID = UserEnvironment.CurrentUser.UserID;
                    aContext.Entry(employeeFunction).State = EntityState.Modified;
                }

                foreach (var companyFunction in lProjectCompanyFunctions)
                {
                    companyFunction.IsDeleted = true;
                    companyFunction.DeletionDate = DateTime.Now;
                    companyFunction.DeletedByID = UserEnvironment.CurrentUser.UserID;
                    aContext.Entry(companyFunction).State = EntityState.Modified;
                }
            }                   
            try
            {
                aContext.SaveChanges();
                return new Tuple<bool, string>(true, "Operation successful");
            }
            catch (Exception e)
            {
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "XControllerFunction.DeleteFunction()", e.Message);
                // The message contains the full exception text (its ToString), not only the
                // message logged above.
                return new Tuple<bool, string>(false, "A problem occured while deleting function: " + e);

            }
        }

        /// <summary>
        /// Repoints every project-bound company and employee link from aFunction to a function
        /// owned by that link's project, creating that function when it is missing. Returns false
        /// as soon as any save fails. Earlier saves in the same call stay committed.
        /// </summary>
        public static bool DisconnectFunctions(Entities aContext, Function aFunction, List<CompanyFunction>? lProjectCompanyFunctions = null, List<EmployeeFunction>? lProjectEmployeeFunctions = null)
        {
            // Callers may pass lists they have already loaded. Such lists must have
            // CompanyProjectData and EmployeeProjectData loaded, because the loops below read
            // ProjectID from them.
            if (lProjectCompanyFunctions == null)
            {
                lProjectCompanyFunctions = aContext.CompanyFunctions.Where(v => v.FunctionID == aFunction.FunctionID && v.CompanyProjectDataID != null).Include(v => v.CompanyProjectData.Project).ToList();
            }
            if (lProjectEmployeeFunctions == null)
            {
                lProjectEmployeeFunctions = aContext.EmployeeFunctions.Where(v => v.FunctionID == aFunction.FunctionID && v.EmployeeProjectDataID != null).Include(v => v.EmployeeProjectData.Project).Include(v => v.EmployeeProjectData.CompanyProjectData).ToList();
            }


            if (lProjectCompanyFunctions.Any() || lProjectEmployeeFunctions.Any())
            {
                var lAddedFunctions = new List<Function>();
                // Employee links are handled first, so a function created here for a project is
                // found and reused by company links of the same project.
                foreach (var employeeFunction in lProjectEmployeeFunctions)   // fur ProjectEmployees
                {
                    // Prüfen, ob Funktion bereits vorhanden
                    var lFunction = aContext.Functions.FirstOrDefault(f => f.ProjectID == employeeFunction.EmployeeProjectData.ProjectID && f.FunctionShort == aFunction.FunctionShort);
                    // The lookup matches on project and short name only, so an existing project
                    // function is reused whatever its type. New copies take the short and long
                    // names of aFunction and the Employee type.
                    if (lFunction is null)
                    {
                        lFunction = new Function { CreationDate = DateTime.Now, CreatedByID = UserEnvironment.CurrentUser.UserID, FunctionLong = aFunction.FunctionLong, FunctionShort = aFunction.FunctionShort, FunctionType = FunctionType.Employee, IsArchived = false, IsDeleted = false, ProjectID = employeeFunction.EmployeeProjectData.ProjectID };
                        aContext.Functions.Add(lFunction);
                        lAddedFunctions.Add(lFunction);
                        // Saving right away gives the new function its FunctionID before it is
                        // assigned below. It also makes the function visible to the database query
                        // of the next iteration. For example, two employee links in project 7 with
                        // short "PL" produce one new function for project 7, not two.
                        try
                        {
                            aContext.SaveChanges();
                        }
                        catch (Exception e)
                        {
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "XControllerFunction.DisconnectFunctions()", e.Message);
                            return false;
                        }
                    }
                    // Only the foreign key changes. The link keeps its employee project data and
                    // other fields.
                    employeeFunction.FunctionID = lFunction.FunctionID;           // Zuweisen der neuen Funktion zum Projekt
                    aContext.Entry(employeeFunction).State = EntityState.Modified;
                }
                // Same steps as the employee loop, but new copies get the Company type.
                foreach (CompanyFunction companyFunction in lProjectCompanyFunctions)   // für ProjectCompanies
                {
                    // Prüfen, ob Funktion bereits vorhanden
                    var lFunction = aContext.Functions.FirstOrDefault(f => f.ProjectID == companyFunction.CompanyProjectData.ProjectID && f.FunctionShort == aFunction.FunctionShort);
                    if (lFunction is null)
                    {
                        lFunction = new Function { CreationDate = DateTime.Now, CreatedByID = UserEnvironment.CurrentUser.UserID, FunctionLong = aFunction.FunctionLong, FunctionShort = aFunction.FunctionShort, FunctionType = FunctionType.Company, IsArchived = false, IsDeleted = false, ProjectID = companyFunction.CompanyProjectData.ProjectID };
                        aContext.Functions.Add(lFunction);
                        lAddedFunctions.Add(lFunction);
                        try
                        {
                            aContext.SaveChanges();
                        }
                        catch (Exception e)
                        {
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "XControllerFunction.DisconnectFunctions()", e.Message);
                            return false;
                        }
                    }
                    companyFunction.FunctionID = lFunction.FunctionID;            // Zuweisen der neuen Funktion zum Projekt
                    aContext.Entry(companyFunction).State = EntityState.Modified;
                }
                // Commits the repointed FunctionIDs of all links in one save.
                try
                {
                    aContext.SaveChanges();
                }
                catch (Exception e)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Fatal, "XControllerFunction.DisconnectFunctions()", e.Message);
                    return false;
                }
            }
            // Also reached when there are no project-bound links, in which case nothing is
            // written.
            return true;
        }
    }
}
