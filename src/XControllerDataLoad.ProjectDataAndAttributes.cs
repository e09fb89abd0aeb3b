/*
 * Preloads one project's company and employee data into a caller-owned Entity Framework context,
 * and loads the attributes that can be assigned to a given kind of item. The first method only
 * fills the context's tracked entities through Load() so later navigation reads from memory; it
 * returns nothing and reports progress steps when asked. The second returns a list through an out
 * parameter along with a success flag. Both log failures through aEnvironment and do not rethrow.
 */
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    public static partial class XControllerDataLoad
    {
        #region CompanyProjektDatas & EmployeeProjectDatas

        /// <summary>
        /// Loads all project datas and other entities viable to the CompanyProjectData / EmployeeProjectData adding into the given context - this way the app can take the specified subject data from cache without running extra queries to the database.
        /// </summary>
        public static void LoadAllViableCompanyAndEmployeeProjectDatasFromContext(CurrentUserEnvironment aEnvironment, int aProjectId, Entities aContext, bool aUseProgress, List<int> aReportIdsForGroups = null)
        {
            // Any query failure is caught and logged, and the caller gets no signal because the
            // method is void. Queries that finished before the failure stay loaded, so the context
            // can be left partly filled.
            try
            {
                // A null context is logged at Fatal level rather than thrown, so the caller
                // continues with nothing loaded.
                if (aContext != null)
                {
                    //Load all CompanyProjectDatas at once
                    aContext.CompanyProjectData.Where(s => s.ProjectID == aProjectId).Include(s => s.MotherCompany).Include(s => s.CompanyProjectDataMailAddresses).Include(s => s.CompanyProjectDataTelephones).Include(s => s.EmployeeProjectData).Include(s => s.Company).Include(s => s.CompanyProjectDataFunctions).Load();
                    // When aUseProgress is true, Step runs once after each of the four main loads,
                    // four times in all. The function and group loads add no step, and a failure
                    // partway through leaves fewer steps taken.
                    if (aUseProgress) { MessageProgress.Step(); }

                    //Load all EmployeeProjectDatas at once
                    aContext.EmployeeProjectData.Where(s => s.ProjectID == aProjectId).Include(s => s.EmployeeProjectDataMailAddresses).Include(s => s.EmployeeProjectDataTelephones).Include(s => s.AgendaProjectDatas).Include(s => s.Employee).Include(s => s.EmployeeProjectDataFunctions).Load();
                    if (aUseProgress) { MessageProgress.Step(); }

                    //Load all related Companies at once
                    var vCompanyIDList = aContext.CompanyProjectData.Where(s => s.ProjectID == aProjectId).Select(s => s.CompanyID).Distinct().ToList();
                    // The companies are loaded with their mother company, mail addresses,
                    // telephones and functions, so these can be read without further queries.
                    aContext.Companies.Where(s => vCompanyIDList.Contains(s.CompanyID)).Include(s => s.MotherCompany).Include(s => s.CompanyMailAddresses).Include(s => s.CompanyTelephones).Include(s => s.CompanyFunctions).Load();
                    if (aUseProgress) { MessageProgress.Step(); }

                    //Load all related Employees at once
                    var vEmployeeIDList = aContext.EmployeeProjectData.Where(s => s.ProjectID == aProjectId).Select(s => s.EmployeeID).Distinct().ToList();
                    aContext.Employees.Where(s => vEmployeeIDList.Contains(s.EmployeeID)).Include(s => s.EmployeeMailAddresses).Include(s => s.EmployeeTelephones).Include(s => s.EmployeeFunctions).Load();
                    if (aUseProgress) { MessageProgress.Step(); }

                    //Load all related EmployeeFunctions and CompanyFunctions at once
                    aContext.EmployeeFunctions.Where(s => s.EmployeeID != null || (s.EmployeeProjectDataID != null && s.EmployeeProjectData.ProjectID == aProjectId)).Include(s => s.Function).Load();
                    aContext.CompanyFunctions.Where(s => s.CompanyID != null || (s.CompanyProjectDataID != null && s.CompanyProjectData.ProjectID == aProjectId)).Include(s => s.Function).Load();

                    // loading EmployeeProjectDataGroups 
                    aContext.EmployeeProjectDataGroups.Where(s => s.ProjectID.HasValue && s.ProjectID.Value == aProjectId).Load();
                    // A null or empty report ID list skips the report-based group load.
                    if (aReportIdsForGroups != null && aReportIdsForGroups.Any()) 
                    { aContext.EmployeeProjectDataGroups.Where(s => s.ReportID.HasValue && aReportIdsForGroups.Contains(s.ReportID.Value)).Load(); }

                }
                else
                {
                    // No exception object exists here, so null is passed to the log.
                    aEnvironment.Log(ErrorLogLevel.Fatal, "XControllerDataLoad.LoadAllViableCompanyAndEmployeeProjectDatasFromContext()", "CONTEXT NULL!", null);
                }
            }
            catch (Exception e)
            {
                // The message names only the project-data step, even though the exception may come
                // from any of the loads above.
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerDataLoad.LoadAllViableCompanyAndEmployeeProjectDatasFromContext()", "Error loading all viable CompanyProjectDatas ProjectId: " + aProjectId.ToString(), e);
            }
        }

        #endregion  
        /// <summary>
        /// Returns true with the matching attributes, or logs the error and returns false. On
        /// failure aAttributes is never null, because the catch block replaces a missing list with
        /// an empty one.
        /// </summary>
        public static bool LoadAssignableAttributes(CurrentUserEnvironment aEnvironment, Entities aContext, AttributeValueCollectionType aType, int? aProjectId, out List<Attribute> aAttributes)
        {
            bool vResult = true;
            // The out parameter starts as null so the catch block can tell that no query produced
            // a list.
            aAttributes = null;
            try
            {
                if (aContext != null)
                {
                    // Each case uses a different type flag but keeps the same project rule. For
                    // example, Image with project 5 returns attributes with IsImage set and a
                    // ProjectID of 5 or null, meaning not tied to any project.
                    switch (aType)
                    {
                        case AttributeValueCollectionType.Folder:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsFolder && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.Project:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsProject && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.Image:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsImage && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.Plan:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsPlan && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.ReportCollection:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsReportCollection && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.ImageCollection:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsImageCollection && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.PlanCollection:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsPlanCollection && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.Company:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsCompany && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.Employee:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsEmployee && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.QRCode:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsQRCode && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        case AttributeValueCollectionType.Report:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsReport && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;

                        case AttributeValueCollectionType.ReportItem:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsReportItem && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;

                        case AttributeValueCollectionType.TaskItem:
                            aAttributes = aContext.Attributes.Include(s => s.AttributeOptions).Where(s => s.IsTaskItem && (s.ProjectID == aProjectId || s.ProjectID == null)).ToList();
                            break;
                        // Marker and any value not listed throw an exception, which the catch
                        // below turns into a false result with an empty list.
                        case AttributeValueCollectionType.Marker:
                            throw new Exception("Attributes could not be loaded, TypeEnum Marker.");
                        default:
                            throw new Exception("Attributes could not be loaded, TypeEnum reverted to default.");
                    }
                }
                else
                {
                    // A null context throws here, so it goes through the same catch path: it is
                    // logged, returns false and yields an empty list.
                    throw new Exception("Context was provided null, nothing loaded.");
                }

                if (aAttributes != null)
                {
                    // The list is reordered only when it holds both central and non-central
                    // attributes. Central ones come first, and each group is sorted by
                    // AttributeShort. If all or none are central, the database order is kept. For
                    // example, [B non-central, C central, A central] becomes [A, C, B].
                    if (aAttributes.Any(s => s.IsCentral))
                    {
                        if (aAttributes.Any(s => !s.IsCentral))
                        {
                            List<Attribute> vNewList = new List<Attribute>();

                            vNewList.AddRange(aAttributes.Where(s => s.IsCentral).OrderBy(s => s.AttributeShort));
                            vNewList.AddRange(aAttributes.Where(s => !s.IsCentral).OrderBy(s => s.AttributeShort));

                            aAttributes = vNewList;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A null project ID is written as "NULL" in the message.
                aEnvironment.Log(ErrorLogLevel.Error, "XControllerDataLoad.LoadAssignableAttributes", string.Format("Error while loading assignable Attribute for Type: {0} ProjectId: {1}", aType, aProjectId.HasValue ? aProjectId.Value.ToString() : "NULL"), e);
                vResult = false;
                // If the list was already assigned before the failure, it is kept as it was rather
                // than replaced.
                if(aAttributes == null) { aAttributes = new List<Attribute>(); }
            }
            return vResult;
        }

    }
}
