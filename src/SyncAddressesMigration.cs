/*
 * Links a project's address-book entries to the central address book and creates central copies
 * where needed. SyncProjectABToCentralAB first links unlinked project company entries to
 * non-deleted central companies with the same short name, and matches their employees by employee
 * short. Unless only linking is requested, it then builds new central companies for the remaining
 * entries through syncProjectABToCentralAB_CreateMatchingCompany. That helper copies images,
 * departments, mail addresses, telephones and functions, and recurses for mother companies. Both
 * passes set UseStandard flags to the caller's value and advance a shared progress display up to a
 * caller-given count, all through one Entities context that is saved several times along the way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Extensions;
using DevExpress.XtraRichEdit.Model;
using DevExpress.XtraRichEdit.Model.History;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.RightsManager;

namespace Gartetix.GartetixX.Data
{
    public partial class XControllerFixes
    {
        #region SyncProjectABToCentralAB

        /// <summary>
        /// Returns false when either pass throws, after logging. Otherwise it returns true,
        /// including when either ID is not positive; in that case nothing is read or changed.
        /// aOldProjektID takes part only in that positivity check. aCount is the number of progress
        /// steps the caller expects: the method never steps more than that in total and pads up to
        /// it at the end.
        /// </summary>
        public static bool SyncProjectABToCentralAB(int aProjectID, int aOldProjektID, bool aUseStandard, bool aOnlyLinkExistingAddresses, int aCount, Entities aContext)
        {
            // Progress steps taken so far. It is shared by both passes and the final padding loop,
            // so the total never exceeds aCount.
            var lProgressCounter = 0;

            if (aProjectID > 0 && aOldProjektID > 0)
            {

                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Info, "syncProjectABToCentralAB", "Syncing Addresses by File: SyncAddresses.gartetix.");

                // Collects central functions created while copying company functions; it is passed
                // to both helpers, and the company helper appends each function it creates.
                var lFunctionsForGartetix7 = new List<Function>();
                var lFoundCPDs = new List<CompanyProjectData>();

                try
                {
                    // Left as a query rather than a list. It is embedded as a subquery in the
                    // filters below and re-run by each FirstOrDefault in the loop, so central
                    // companies are looked up in the database each time.
                    var lAllCompanies = aContext.Companies.Include(s => s.Employees).Where(s => !s.IsDeleted);

                    // First-pass input: company entries of this project that are not yet linked
                    // (CompanyID null) and whose CompanyShort equals that of some non-deleted
                    // central company. Employee entries and the mother entry are loaded with them.
                    var lCompanyProjectDatas = aContext.CompanyProjectData.Include(s => s.EmployeeProjectData).Include(s => s.MotherCompany).Where(s => s.ProjectID == aProjectID && s.CompanyID == null && lAllCompanies.Any(c => c.CompanyShort == s.CompanyShort)).ToList();
                    if (lCompanyProjectDatas.Any())
                    {
                        lFoundCPDs.AddRange(lCompanyProjectDatas);
                    }

                    foreach (var lCompanyProjectData in lCompanyProjectDatas)
                    {
                        // If several non-deleted central companies share the short name, the first
                        // one returned is the one linked.
                        var lSelCompany = lAllCompanies.FirstOrDefault(s => s.CompanyShort == lCompanyProjectData.CompanyShort);
                        if (lSelCompany != null)
                        {
                            lCompanyProjectData.CompanyID = lSelCompany.CompanyID;

                            foreach (var lEmployeeProjectData in lCompanyProjectData.EmployeeProjectData)
                            {
                                // Employees are matched by EmployeeShort only among the chosen
                                // company's employees, which the Include on the company query
                                // loads.
                                var lFoundEmployee = lSelCompany.Employees.FirstOrDefault(s => s.EmployeeShort == lEmployeeProjectData.EmployeeShort);
                                if (lFoundEmployee != null)
                                {
                                    lEmployeeProjectData.EmployeeID = lFoundEmployee.EmployeeID;
                                }
                                else if (!aOnlyLinkExistingAddresses)
                                {
                                    // With no matching employee and linking-only off, the employee
                                    // helper handles this entry against the chosen company.
                                    syncProjectABToCentralAB_CreateMatchingEmployee(lEmployeeProjectData, lSelCompany, aProjectID, aContext, lFunctionsForGartetix7);
                                }

                                // Flags are written when the employee was linked or when creation
                                // was allowed. With linking-only on, an unmatched employee entry
                                // keeps its current flags.
                                if (!aOnlyLinkExistingAddresses || lFoundEmployee != null)
                                {

                                    // Every employee-level flag listed here receives the same
                                    // caller value; none is chosen individually.
                                    lEmployeeProjectData.UseStandardCompanyDepartment = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeAbbreviation = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeFirstName = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeFunctions = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeGender = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeImage = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeLastName = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeMailAddresses = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeShort = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeTelephones = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeTitle = aUseStandard;
                                    lEmployeeProjectData.UseStandardEmployeeTitleIntern = aUseStandard;
                                }
                            }

                            // Company-level flags are set for every linked company entry,
                            // regardless of aOnlyLinkExistingAddresses and of how many employees
                            // matched.
                            lCompanyProjectData.UseStandardCompanyAddress = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyCity = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyCountry = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyDepartments = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyFunctions = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyHomepage = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyImage = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyLong = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyMailAddresses = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyPostalCode = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyPostBoxNumber = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyPostBoxPostalCode = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyShort = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyState = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyTelephones = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyUID = aUseStandard;

                            // Steps the progress display once per processed company entry, but
                            // only until aCount steps were made. For example, with aCount 3 and
                            // five matched entries, the last two entries advance nothing.
                            if (lProgressCounter < aCount)
                            {
                                lProgressCounter++;
                                MessageProgress.Step();
                            }

                        }
                    }
                    // Persists the first pass's links and flags before the second pass queries the
                    // database.
                    aContext.SaveChanges();

                    if (!aOnlyLinkExistingAddresses)
                    {
                        // Second-pass input: unlinked entries of this project whose short name
                        // matches no non-deleted central company. Among unlinked entries, this is
                        // exactly the complement of the first-pass filter.
                        var lNonProjectCompanyProjectDatas = aContext.CompanyProjectData.Include(s => s.EmployeeProjectData).Include(s => s.MotherCompany).Where(s => s.ProjectID == aProjectID && s.CompanyID == null && !lAllCompanies.Any(c => c.CompanyShort == s.CompanyShort)).ToList();
                        if (lNonProjectCompanyProjectDatas.Any())
                        {
                            lFoundCPDs.AddRange(lNonProjectCompanyProjectDatas);
                        }

                        foreach (var lCompanyProjectData in lNonProjectCompanyProjectDatas)
                        {
                            // An entry may already have Company set when an earlier iteration
                            // created it as the mother of another entry, because the company
                            // helper assigns Company on the mother's tracked project entry. The ??
                            // then reuses that company instead of creating a second one.
                            lCompanyProjectData.Company = lCompanyProjectData.Company ?? syncProjectABToCentralAB_CreateMatchingCompany(lCompanyProjectData, aProjectID, aContext, lFunctionsForGartetix7);

                            foreach (var lEmployeeProjectData in lCompanyProjectData.EmployeeProjectData)
                            {
                                // Here employees are not matched: each employee entry goes to the
                                // employee helper with the entry's company, and its flags are then
                                // set unconditionally.
                                syncProjectABToCentralAB_CreateMatchingEmployee(lEmployeeProjectData, lCompanyProjectData.Company, aProjectID, aContext, lFunctionsForGartetix7);

                                lEmployeeProjectData.UseStandardCompanyDepartment = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeAbbreviation = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeFirstName = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeFunctions = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeGender = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeImage = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeLastName = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeMailAddresses = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeShort = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeTelephones = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeTitle = aUseStandard;
                                lEmployeeProjectData.UseStandardEmployeeTitleIntern = aUseStandard;
                            }

                            lCompanyProjectData.UseStandardCompanyAddress = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyCity = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyCountry = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyDepartments = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyFunctions = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyHomepage = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyImage = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyLong = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyMailAddresses = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyPostalCode = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyPostBoxNumber = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyPostBoxPostalCode = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyShort = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyState = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyTelephones = aUseStandard;
                            lCompanyProjectData.UseStandardCompanyUID = aUseStandard;

                            // Shares the counter with the first pass, so aCount caps the steps of
                            // both passes together.
                            if (lProgressCounter < aCount)
                            {
                                lProgressCounter++;
                                MessageProgress.Step();
                            }

                        }

                    }
                    // Saves the second pass's links and flags; the company helper has already
                    // saved the companies and functions it created.
                    aContext.SaveChanges();
                }
                catch (Exception aEx)
                {
                    // Any exception in either pass is logged and turns into a false result, and
                    // the padding loop below is then skipped.
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "syncProjectABToCentralAB()", "Error while applying optional Check/Fix to Sync Addresses.", aEx);
                    return false;
                }

                try
                {
                    // Pads the progress display to exactly aCount steps. For example, aCount 10
                    // with four entries processed gives six more steps here, so the display
                    // completes even when fewer entries were found than expected.
                    while (lProgressCounter < aCount)
                    {
                        lProgressCounter++;
                        MessageProgress.Step();
                    }
                }
                catch (Exception aEx)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "syncProjectABToCentralAB()", "Error while applying optional Check/Fix to Gartetix7.", aEx);
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Builds a new central company from a project company entry, adds it to the context and
        /// saves it, so its CompanyID is set on return; the mother-company branch relies on that.
        /// Creation metadata come from the current user and the offline mode. Project functions are
        /// mapped to central functions with the same short name; missing ones are created, saved
        /// immediately and recorded in aFunctionsForGartetix7.
        /// </summary>
        private static Company syncProjectABToCentralAB_CreateMatchingCompany(CompanyProjectData aCompanyProjectData, int aProjectID, Entities aContext, List<Function> aFunctionsForGartetix7)
        {

            CompanyProjectData lSourceCompanyProjectData = aCompanyProjectData;

            var lCompany = new Company();
            lCompany.CreationDate = DateTime.Now;
            lCompany.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
            lCompany.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
            lCompany.ChangedInLaptopMode = RightsManager.IsInOfflineMode;

            lCompany.CompanyShort = lSourceCompanyProjectData.CompanyShort;
            lCompany.CompanyLong = lSourceCompanyProjectData.CompanyLong;
            lCompany.CompanyAddress = lSourceCompanyProjectData.CompanyAddress;
            lCompany.CompanyCountry = lSourceCompanyProjectData.CompanyCountry;
            lCompany.CompanyCity = lSourceCompanyProjectData.CompanyCity;
            lCompany.CompanyPostBoxPostalCode = lSourceCompanyProjectData.CompanyPostBoxPostalCode;
            lCompany.CompanyPostBoxNumber = lSourceCompanyProjectData.CompanyPostBoxNumber;
            lCompany.CompanyPostalCode = lSourceCompanyProjectData.CompanyPostalCode;
            lCompany.CompanyState = lSourceCompanyProjectData.CompanyState;
            lCompany.CompanyHomepage = lSourceCompanyProjectData.CompanyHomepage;
            lCompany.CompanyUID = lSourceCompanyProjectData.CompanyUID;
            lCompany.CompanyIsDisabled = lSourceCompanyProjectData.CompanyIsDisabled;

            // The image is copied into a new BinaryImage row rather than shared, so the new
            // company references its own image entity.
            if (lSourceCompanyProjectData.BinaryImageID != null)
            {
                var lSourceBinaryImage = aContext.BinaryImages.Find(lSourceCompanyProjectData.BinaryImageID);
                var lNewBinaryImage = new BinaryImage();
                lNewBinaryImage.CreationDate = DateTime.Now;
                lNewBinaryImage.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                lNewBinaryImage.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewBinaryImage.ChangedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewBinaryImage.OriginalImage = lSourceBinaryImage.OriginalImage;
                lNewBinaryImage.ModifiedImage = lSourceBinaryImage.ModifiedImage;
                lNewBinaryImage.ThumbnailImage = lSourceBinaryImage.ThumbnailImage;
                lCompany.CompanyImage = lNewBinaryImage;
            }

            // Resolves the mother company. The mother's project entry is loaded by ID, then a
            // central company with the same short name is looked up. If none exists, one is
            // created recursively from the mother's entry, which is linked to it. A chain of
            // mothers is therefore created from the topmost entry down, each saved before its
            // child.
            if (lSourceCompanyProjectData.MotherCompanyID != null)
            {
                var lSourceMotherCompany = aContext.CompanyProjectData.Include(s => s.Company).FirstOrDefault(s => s.CompanyProjectDataID == lSourceCompanyProjectData.MotherCompanyID);
                var lFoundCompany = aContext.Companies.FirstOrDefault(s => s.CompanyShort == lSourceMotherCompany.CompanyShort);
                if (lFoundCompany == null)
                {
                    lFoundCompany = syncProjectABToCentralAB_CreateMatchingCompany(lSourceMotherCompany, aProjectID, aContext, aFunctionsForGartetix7);
                    lSourceMotherCompany.Company = lFoundCompany;
                }

                // CompanyID is set here because both a found company and one returned by the
                // recursive call have already been saved.
                lCompany.MotherCompanyID = lFoundCompany.CompanyID;
            }

            // Departments are loaded explicitly because the queries that load entries do not
            // include them. The default department is skipped, so only the entry's other
            // departments are copied.
            aContext.Entry(lSourceCompanyProjectData).Collection(s => s.Departments).Load();
            foreach (var lSourceDepartment in lSourceCompanyProjectData.Departments.Where(s => s.DepartmentID != Department.DefaultDepartment.DepartmentID))
            {
                var lNewDepartment = new Department();
                lNewDepartment.CreationDate = DateTime.Now;
                lNewDepartment.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                lNewDepartment.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewDepartment.ChangedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewDepartment.DepartmentLong = lSourceDepartment.DepartmentLong;
                lNewDepartment.DepartmentShort = lSourceDepartment.DepartmentShort;
                lCompany.Departments.Add(lNewDepartment);
            }

            // Mail addresses and, below, telephones are read by the entry's ID and copied field by
            // field into new central rows attached to the company.
            foreach (var lSourceMailAddress in aContext.CompanyProjectDataMailAddresses.Where(s => s.CompanyProjectDataID == lSourceCompanyProjectData.CompanyProjectDataID).ToList())
            {
                var lNewMailAddress = new CompanyMailAddress();
                lNewMailAddress.CreationDate = DateTime.Now;
                lNewMailAddress.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                lNewMailAddress.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewMailAddress.ChangedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewMailAddress.Address = lSourceMailAddress.Address;
                lNewMailAddress.Comment = lSourceMailAddress.Comment;
                lNewMailAddress.IsDefault = lSourceMailAddress.IsDefault;
                lNewMailAddress.Type = lSourceMailAddress.Type;
                lCompany.CompanyMailAddresses.Add(lNewMailAddress);
            }

            foreach (var lSourceTelephone in aContext.CompanyProjectDataTelephones.Where(s => s.CompanyProjectDataID == lSourceCompanyProjectData.CompanyProjectDataID).ToList())
            {
                var lNewTelephone = new CompanyTelephone();
                lNewTelephone.CreationDate = DateTime.Now;
                lNewTelephone.CreatedByID = RightsManager.UserEnvironment.CurrentUser.UserID;
                lNewTelephone.CreatedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewTelephone.ChangedInLaptopMode = RightsManager.IsInOfflineMode;
                lNewTelephone.Number = lSourceTelephone.Number;
                lNewTelephone.Comment = lSourceTelephone.Comment;
                lNewTelephone.IsDefault = lSourceTelephone.IsDefault;
                lNewTelephone.Type = lSourceTelephone.Type;
                lCompany.CompanyTelephones.Add(lNewTelephone);
            }

            // Only functions that belong to a project (ProjectID not null) are mapped; each is
            // replaced by a central function (ProjectID null) with the same FunctionShort.
            foreach (var lSourceCompanyFunction in aContext.CompanyFunctions.Include(s => s.Function).Where(s => s.CompanyProjectDataID == lSourceCompanyProjectData.CompanyProjectDataID && s.Function.ProjectID != null).ToList())
            {
                var lFoundFunction = aContext.Functions.FirstOrDefault(s => s.ProjectID == null && s.FunctionShort == lSourceCompanyFunction.Function.FunctionShort);
                if (lFoundFunction == null)
                {
                    lFoundFunction = new Function();
                    lFoundFunction.FunctionShort = lSourceCompanyFunction.Function.FunctionShort;
                    lFoundFunction.FunctionLong = lSourceCompanyFunction.Function.FunctionLong;
                    lFoundFunction.FunctionType = lSourceCompanyFunction.Function.FunctionType;
                    lFoundFunction.IsArchived = lSourceCompanyFunction.Function.IsArchived;
                    lFoundFunction.ProjectID = null;

                    // When a central function had to be created, the project's company-function
                    // link is marked deleted with user and date. When a central one already
                    // existed, the link is left unchanged.
                    lSourceCompanyFunction.IsDeleted = true;
                    lSourceCompanyFunction.DeletionDate = DateTime.Now;
                    lSourceCompanyFunction.DeletedByID = RightsManager.UserEnvironment.CurrentUser.UserID;

                    aFunctionsForGartetix7.Add(lFoundFunction);
                    aContext.Functions.Add(lFoundFunction);
                    // Saved at once so the new function has a FunctionID before it is used below.
                    // A later lookup by FunctionShort in this run then finds it instead of
                    // creating another.
                    aContext.SaveChanges();
                }

                // The new link references the function by ID only; IsDefault is carried over from
                // the project link.
                var lNewCompanyFunction = new CompanyFunction();
                lNewCompanyFunction.FunctionID = lFoundFunction.FunctionID;
                lNewCompanyFunction.IsDefault = lSourceCompanyFunction.IsDefault;
                lCompany.CompanyFunctions.Add(lNewCompanyFunction);
            }

            // Adding the company also adds its new image, departments, mail addresses, telephones
            // and function links through the navigation properties. SaveChanges assigns the
            // CompanyID that the caller and the mother branch read.
            aContext.Companies.Add(lCompany);
            aContext.SaveChanges();

            return lCompany;
        }

    }
    #endregion
}
