/*
 * Copies an employee into another company, or an employee's project record into another project
 * company, inside one database transaction, with the related data the caller selects. The two
 * public entry points load the target with lazy loading off. They check that the source exists and
 * is not already in the target, and they ask for a generated short name when the source's short
 * collides with one already in the target. The copy runs on a background task while a progress
 * message is shown, and the calling thread blocks until that task chain ends. The private helpers
 * save the new row first and then add the child data. Any failure during that first save is rolled
 * back. The public Duplicate* helpers only add children to the target entity and leave saving to
 * their caller.
 */
using DevExpress.XtraEditors;
using Gartetix.GartetixX.Constants;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.RightsManager;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Stateless holder of static copy routines; every method works on an Entities context passed
    /// in or created per call, so nothing is shared between calls.
    /// </summary>
    public class XControllerDuplicate
    {
        #region Duplicate Employee
        /// <summary>
        /// Copies the employee sourceEmployee_id into company targetCompany_id and returns the
        /// result code with the new Employee, which is null unless the copy succeeded. It returns
        /// NoChangesMade when the target company or the source employee is not found, or when the
        /// source is already one of the target's employees. It must be called on a thread with a
        /// synchronization context, because TaskScheduler.FromCurrentSynchronizationContext throws
        /// without one.
        /// </summary>
        public static Tuple<ReturnCode, Employee> AddEmployeeToCompany(
            int targetCompany_id,
            int sourceEmployee_id,
            bool includeAttributes = true,
            bool includeBinaryImages = true,
            bool includeFunctions = true,
            bool includePrivateData = true,
            bool includeDepartments = false)
        {
            // Stays NoChangesMade unless the background action reaches DuplicateEmployee or fails;
            // both locals are written by that action and read only after the task chain has been
            // waited on.
            ReturnCode isSuccess = ReturnCode.NoChangesMade;
            Employee copiedEmployee = null;

            using (Entities context = CurrentState.GetDefaultEntities())
            {
                // With lazy loading off, navigation properties hold only what is included or
                // loaded explicitly. The helpers therefore check IsLoaded and call Load before
                // they read any collection.
                context.Configuration.LazyLoadingEnabled = false;
                // Employees are included so the membership and short-name checks below run against
                // the target's full employee list in memory.
                Company targetCompany =  context.Companies.Include(c => c.Employees).Where(c => c.CompanyID == targetCompany_id).FirstOrDefault();


                if (targetCompany != null)
                {
                    // Captured on the calling thread so the progress message can later be hidden
                    // on that same thread, not on the pool thread that does the copy.
                    TaskScheduler duplicateScheduler = TaskScheduler.FromCurrentSynchronizationContext();

                    // Runs on a pool thread and uses the context opened above; the calling thread
                    // does not touch that context while it waits at lDuplicateTask.Wait().
                    Action duplicateAction = () =>
                    {
                        try
                        {
                            bool canCopy = true;

                            Employee sourceEmployee = context.Employees.Where(e => e.EmployeeID == sourceEmployee_id).FirstOrDefault();

                            if (sourceEmployee == null)
                            {
                                canCopy = false;
                            }
                            else
                            {
                                // The same employee row already belongs to the target company, so
                                // the copy is refused and the result stays NoChangesMade.
                                if (targetCompany.Employees.Any(e => e.EmployeeID == sourceEmployee.EmployeeID))
                                {
                                    canCopy = false;
                                }

                            }


                            if (canCopy)
                            {
                                Tuple<ReturnCode, Employee> duplicateEmployeeResult;
                                // A matching EmployeeShort in the target means the copy needs a
                                // new short. For example, if the target already has a short equal
                                // to the source's, generateShort is true and
                                // Employee.GenerateShortName derives one for this company;
                                // otherwise the source's short is kept unchanged.
                                if (targetCompany.Employees.Any(e => e.EmployeeShort == sourceEmployee.EmployeeShort))
                                {
                                    duplicateEmployeeResult = DuplicateEmployee(
                                    sourceEmployee,
                                    targetCompany.CompanyID,
                                    context,
                                    generateShort: true,
                                    copyAttributes: includeAttributes,
                                    copyBinaryImages: includeBinaryImages,
                                    copyFunctions: includeFunctions,
                                    copyPrivateContactInfoOnly: includePrivateData,
                                    copyDepartments: includeDepartments);
                                }
                                else
                                {
                                    duplicateEmployeeResult = DuplicateEmployee(
                                    sourceEmployee,
                                    targetCompany.CompanyID,
                                    context,
                                    generateShort: false,
                                    copyAttributes: includeAttributes,
                                    copyBinaryImages: includeBinaryImages,
                                    copyFunctions: includeFunctions,
                                    copyPrivateContactInfoOnly: includePrivateData,
                                    copyDepartments: includeDepartments);
                                }

                                // Item1 is Success, Fail_SaveToDB or Fail_All from
                                // DuplicateEmployee, and Item2 is null for both failure codes.
                                isSuccess = duplicateEmployeeResult.Item1;
                                copiedEmployee = duplicateEmployeeResult.Item2;
                            }

                        }
                        catch (Exception)
                        {
                            // Any exception from the lookup or the copy ends here; copiedEmployee
                            // is left as it was, which is null unless the copy had already
                            // returned it.
                            isSuccess = ReturnCode.Fail_All;
                        }

                    };


                    // Message shows in separate thread, wait until task chain ends
                    Task lDuplicateTask = Task.Factory.StartNew(
                        duplicateAction).ContinueWith(
                        (prevTask) =>
                        {
                            // The continuation runs only after the action has finished. Because
                            // the action catches its own exceptions, this Wait returns at once; a
                            // fault would be rethrown here and fault the whole chain.
                            prevTask.Wait();

                            // Hide is queued to the captured scheduler and not awaited, so
                            // lDuplicateTask completes as soon as the hide has been queued.
                            Task.Factory.StartNew(
                                () =>
                                {
                                    MessageProgress.Hide();

                                },
                                CancellationToken.None,
                                TaskCreationOptions.None,
                                duplicateScheduler);
                        });

                    // The message is shown after the task has been started. The hide is posted to
                    // this thread's context, so it runs only when this thread next processes
                    // queued work.
                    MessageProgress.Show(
                        localization: ProLocalization.resMan.GetString("CopyEmployee") + " ...",
                        showCancelButton: false);
                    // Blocks until the copy has finished and the hide has been queued, so
                    // isSuccess and copiedEmployee hold their final values when the tuple is
                    // built.
                    lDuplicateTask.Wait();

                }
            }

            return new Tuple<ReturnCode, Employee>(isSuccess, copiedEmployee);
        }

        #endregion

        #region Duplicate ProjectEmployee
        /// <summary>
        /// Copies the project record sourceProjectEmployee_id into project company
        /// targetProjectCompany_id and returns only the result code. It uses the same background
        /// task and progress message pattern as AddEmployeeToCompany, and it also needs a
        /// synchronization context on the calling thread.
        /// </summary>
        public static ReturnCode AddProjectEmployeeToProjectCompany(
            int targetProjectCompany_id,
            int sourceProjectEmployee_id,
            bool includeAttributes = true,
            bool includeBinaryImages = true,
            bool includeFunctions = true,
            bool includePrivateData = true,
            bool includeDepartments = false)
        {
            // Stays NoChangesMade when the target project company is missing or the copy is
            // refused by the checks below.
            ReturnCode isSuccess = ReturnCode.NoChangesMade;

            using (Entities context = CurrentState.GetDefaultEntities())
            {
                context.Configuration.LazyLoadingEnabled = false;
                // The string path loads the project company's EmployeeProjectData rows together
                // with each row's Employee, so the checks below need no further queries.
                CompanyProjectData projectCompany =  context.CompanyProjectData
                    .Include("EmployeeProjectData.Employee").Where(c => c.CompanyProjectDataID == targetProjectCompany_id).FirstOrDefault();

                if (projectCompany != null)
                {
                    TaskScheduler duplicateScheduler = TaskScheduler.FromCurrentSynchronizationContext();

                    Action duplicateAction = () =>
                    {
                        try
                        {
                            bool canCopy = true;


                            // The source is looked up in the same context that the copy is later
                            // saved through.
                            EmployeeProjectData epd = context.EmployeeProjectData.Where(e => e.EmployeeProjectDataID == sourceProjectEmployee_id).FirstOrDefault();

                            if (epd == null)
                            {
                                canCopy = false;
                            }
                            else
                            {
                                // The source row already belongs to this project company, so no
                                // copy is made.
                                if (projectCompany.EmployeeProjectData.Any(e => e.EmployeeProjectDataID == epd.EmployeeProjectDataID))
                                {
                                    canCopy = false;
                                }

                            }

                            // When the source is linked to an employee, a row in the target that
                            // is linked to that same employee also blocks the copy.
                            if (epd.EmployeeID.HasValue &&
                                projectCompany.EmployeeProjectData.Any(e => e.EmployeeID == epd.EmployeeID))
                            {
                                canCopy = false;
                            }




                            if (canCopy)
                            {
                                // A short already used in the target project company makes
                                // DuplicateEmployeeProjectData generate a new one, scoped to this
                                // project company and project.
                                if (projectCompany.EmployeeProjectData.Any(e => e.EmployeeShort == epd.EmployeeShort))
                                {
                                    // Passes ProjectID too, so the new row is placed in the same
                                    // project as the target project company and the generated
                                    // short is checked against that project.
                                    isSuccess = DuplicateEmployeeProjectData(
                                    epd,
                                    projectCompany.CompanyProjectDataID,
                                    projectCompany.ProjectID,
                                    context,
                                    generateShort: true,
                                    copyAttributes: includeAttributes,
                                    copyBinaryImages: includeBinaryImages,
                                    copyFunctions: includeFunctions,
                                    copyPrivateContactInfoOnly: includePrivateData,
                                    copyDepartments: includeDepartments);
                                }
                                else
                                {
                                    isSuccess = DuplicateEmployeeProjectData(
                                    epd,
                                    projectCompany.CompanyProjectDataID,
                                    projectCompany.ProjectID,
                                    context,
                                    generateShort: false,
                                    copyAttributes: includeAttributes,
                                    copyBinaryImages: includeBinaryImages,
                                    copyFunctions: includeFunctions,
                                    copyPrivateContactInfoOnly: includePrivateData,
                                    copyDepartments: includeDepartments);
                                }
                            }


                        }
                        catch (Exception)
                        {
                            // Exceptions from the lookups or from the copy are reported as
                            // Fail_All.
                            isSuccess = ReturnCode.Fail_All;
                        }

                    };

                    // Message shows in separate thread, wait until task chain ends
                    Task lDuplicateTask = Task.Factory.StartNew(
                        duplicateAction).ContinueWith(
                        (prevTask) =>
                        {
                            // Returns at once after the action completes, because the action
                            // handles its own exceptions.
                            prevTask.Wait();

                            Task.Factory.StartNew(
                                () =>
                                {
                                    MessageProgress.Hide();
                                },
                                CancellationToken.None,
                                TaskCreationOptions.None,
                                duplicateScheduler);
                        });

                    // Shown while the pool thread copies; the hide queued by the continuation runs
                    // when this thread gets back to processing queued work.
                    MessageProgress.Show(
                        localization: ProLocalization.resMan.GetString("CopyEmployee") + " ...",
                        showCancelButton: false);
                    lDuplicateTask.Wait();
                }
            }


            return isSuccess;
        }

        #endregion


        #region Helper Methods

        /// <summary>
        /// Inserts a copy of aSourceEmployee into company aTargetCompanyID through aContext and
        /// returns Success with the new entity, or a failure code with null. The new row is saved
        /// first inside a transaction, which gives it the key that the children copied afterwards
        /// use. Attributes, functions, phone and mail data, and the image are then added according
        /// to the flags, and one final save commits everything.
        /// </summary>
        private static Tuple<ReturnCode, Employee> DuplicateEmployee(
            Employee aSourceEmployee,
            int aTargetCompanyID,
            Entities aContext,
            bool generateShort,
            bool copyAttributes,
            bool copyBinaryImages,
            bool copyFunctions,
            bool copyPrivateContactInfoOnly,
            bool copyDepartments)
        {
            // Only the fields assigned below are copied; any other column keeps its default on the
            // new entity.
            Employee newEmployee = new Employee();
            if (generateShort)
            {
               // Asks Employee for a short that is free within the target company, built from the
               // source's short.
               newEmployee.EmployeeShort = Employee.GenerateShortName(aSourceEmployee.EmployeeShort, aTargetCompanyID, aContext);
            }
            else
            {
                newEmployee.EmployeeShort = aSourceEmployee.EmployeeShort;
            }

            // The navigation is cleared and only the foreign key is set, so the creator is
            // referenced by ID and no user entity is attached to the context.
            newEmployee.CreatedBy = null;
            newEmployee.CreatedByID = UserEnvironment.CurrentUser.UserID;
            newEmployee.CreationDate = DateTime.Now;

            newEmployee.LastModifiedBy = null;
            newEmployee.LastModifiedByID = UserEnvironment.CurrentUser.UserID;

            newEmployee.CompanyID = aTargetCompanyID;
            newEmployee.EmployeeFirstName = aSourceEmployee.EmployeeFirstName;
            newEmployee.EmployeeLastName = aSourceEmployee.EmployeeLastName;
            newEmployee.EmployeeAbbreviation = aSourceEmployee.EmployeeAbbreviation;
            newEmployee.EmployeeGender = aSourceEmployee.EmployeeGender;
            newEmployee.EmployeeTitle = aSourceEmployee.EmployeeTitle;
            newEmployee.EmployeePostTitle = aSourceEmployee.EmployeePostTitle;
            newEmployee.EmployeeTitleIntern = aSourceEmployee.EmployeeTitleIntern;

            // The copy is assigned the default department's ID.
            newEmployee.DepartmentID = Department.DefaultDepartment.DepartmentID;


            // if not transaction is not committed, all database changes made in the context will
            // be rolled back including any newly  inserted records.
            using (System.Data.Entity.DbContextTransaction transaction = aContext.Database.BeginTransaction())
            {

                try
                {
                    // This first save inserts the bare employee so it has a key before
                    // DuplicateAttributes, DuplicateFunctions and DuplicatePhoneAndEmailData read
                    // newEmployee.EmployeeID.
                    aContext.Employees.Add(newEmployee);
                    aContext.SaveChanges();  // Cannot use EntityExtentions.CommitAndDispose() here because of the transaction !
                }
                catch (Exception e)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerDuplicate.DuplicateEmployee()", e.Message);
                    // Nothing has been inserted yet in this transaction, so rolling back leaves
                    // the database unchanged and the caller gets Fail_SaveToDB.
                    transaction.Rollback();

                    return new Tuple<ReturnCode, Employee>(ReturnCode.Fail_SaveToDB, null);
                }

                // Each helper below only adds new child entities to newEmployee's collections.
                // They are written by the final SaveChanges, not here.
                if (copyAttributes)
                {
                    newEmployee = DuplicateAttributes(aSourceEmployee, newEmployee, aContext);
                }

                if (copyFunctions)
                {
                    newEmployee = DuplicateFunctions(aSourceEmployee, newEmployee, aContext);
                }

                // With includePrivateData true, only mobile and private phone numbers and private
                // mail addresses are copied; with false, every number and address is copied.
                if (copyPrivateContactInfoOnly)
                {
                    newEmployee = DuplicatePhoneAndEmailData(aSourceEmployee, newEmployee, aContext, true);
                }
                else
                {
                    newEmployee = DuplicatePhoneAndEmailData(aSourceEmployee, newEmployee, aContext);
                }



                if (copyBinaryImages)
                {
                    // An employee without an EmployeeImageID gets no image, even when
                    // copyBinaryImages is true.
                    if (aSourceEmployee.EmployeeImageID.HasValue)
                    {
                        BinaryImage sourceImage = aContext.BinaryImages.Where(i => i.BinaryImageID == aSourceEmployee.EmployeeImageID).FirstOrDefault();

                        if (sourceImage != null)
                        {
                            // The image bytes are copied into a new BinaryImage row, so the copy
                            // does not share an image row with its source.
                            BinaryImage newImage = new BinaryImage
                            {
                                CreatedBy = null,
                                CreatedByID = UserEnvironment.CurrentUser.UserID,
                                CreationDate = DateTime.Now,
                                LastModifiedBy = null,
                                LastModifiedByID = UserEnvironment.CurrentUser.UserID,
                                OriginalImage = sourceImage.OriginalImage,
                                ModifiedImage = sourceImage.ModifiedImage

                            };

                            aContext.BinaryImages.Add(newImage);
                            try
                            {
                                aContext.SaveChanges(); // Cannot use EntityExtentions.CommitAndDispose() here because of the transaction!
                                // The new image's key is known only after the save, so the
                                // employee is pointed at it here and that link is written by the
                                // final save.
                                newEmployee.EmployeeImageID = newImage.BinaryImageID;
                            }
                            catch (Exception e)
                            {
                                // A failed image insert is logged and the copy carries on without
                                // an image link; the transaction is not rolled back here.
                                ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerDuplicate.DuplicateEmployee() --> Add new Image failed", e.Message);
                            }
                        }
                    }
                }


                try
                {
                    // Writes the collected children and the image link, and then the transaction
                    // is committed through CommitAndDispose.
                    aContext.SaveChanges(); // Cannot use EntityExtentions.CommitAndDispose() here because of the transaction!
                    aContext.CommitAndDispose(transaction);
                    return new Tuple<ReturnCode, Employee>(ReturnCode.Success, newEmployee);
                }
                catch (Exception e)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerDuplicate.DuplicateEmployee(): ", "Can't save to database" + e.ToString());

                    // Rolling back undoes the employee row and any image inserted earlier in this
                    // transaction, so a Fail_All leaves no partial copy.
                    transaction.Rollback();

                    return new Tuple<ReturnCode, Employee>(ReturnCode.Fail_All, null);
                }

            }
        }

        /// <summary>
        /// Inserts a copy of the project record oldEpd into project company targetProjectCompany_id
        /// and project targetProject_id, and returns a result code. The new row is saved first
        /// inside a transaction so children can use its key. Attributes, functions, phone and mail
        /// entries, and an image are then built and saved with one final SaveChanges before commit.
        /// When oldEpd is linked to an Employee, that employee's data is loaded too.
        /// </summary>
        private static ReturnCode DuplicateEmployeeProjectData(
            EmployeeProjectData oldEpd,
            int targetProjectCompany_id,
            int targetProject_id,
            Entities aContext,
            bool generateShort,
            bool copyAttributes,
            bool copyBinaryImages,
            bool copyFunctions,
            bool copyPrivateContactInfoOnly,
            bool copyDepartments)
        {
            // The copy is never linked to an Employee (EmployeeID is set to null below), so it
            // stands alone in the target project.
            EmployeeProjectData newEpd = new EmployeeProjectData();

            // load Employee because of database trigger EmployeeProjectData_AfterUpdate_LogData
            // DB trigger references the Employee table
            if (oldEpd.EmployeeID is not null)
            {
                // The reference is loaded only when it is not already tracked. This matters when
                // the row came from a query that included Employee.
                if (!aContext.Entry(oldEpd).Reference(epd => epd.Employee).IsLoaded)
                {
                    aContext.Entry(oldEpd).Reference(epd => epd.Employee).Load();
                }
            }


            string generatedShortName = "";
            if (generateShort)
            {
                // Generates a short that is free within the target project company and project,
                // built from the source's short.
                generatedShortName = EmployeeProjectData.GenerateShortName(oldEpd.EmployeeShort,
                    targetProjectCompany_id, aContext, targetProject_id);
            }
            else
            {
                generatedShortName = oldEpd.EmployeeShort;
            }



            newEpd.EmployeeShort = generatedShortName;
            newEpd.EmployeeFirstName = oldEpd.EmployeeFirstName;
            newEpd.EmployeeLastName = oldEpd.EmployeeLastName;
            newEpd.EmployeeAbbreviation = oldEpd.EmployeeAbbreviation;
            newEpd.EmployeeGender = oldEpd.EmployeeGender;
            newEpd.EmployeeTitle = oldEpd.EmployeeTitle;
            newEpd.EmployeePostTitle = oldEpd.EmployeePostTitle;
            newEpd.EmployeeTitleIntern = oldEpd.EmployeeTitleIntern;
            // The new project record does not point to the source's employee, even when the source
            // did.
            newEpd.EmployeeID = null;
            newEpd.CreatedBy = null;
            newEpd.CreatedByID = UserEnvironment.CurrentUser.UserID;
            newEpd.CreationDate = DateTime.Now;
            newEpd.LastModifiedBy = null;
            newEpd.LastModifiedByID = UserEnvironment.CurrentUser.UserID;
            newEpd.ProjectID = targetProject_id;
            newEpd.CompanyProjectDataID = targetProjectCompany_id;
            // The copy is assigned the default department's ID.
            newEpd.DepartmentID = Department.DefaultDepartment.DepartmentID;

            // if not transaction is not committed, all database changes made in the context will
            // be rolled back including any newly  inserted records.
            using (System.Data.Entity.DbContextTransaction transaction = aContext.Database.BeginTransaction())
            {

                try
                {
                    // Saved first so newEpd.EmployeeProjectDataID has its key before the child
                    // entities below copy it.
                    aContext.EmployeeProjectData.Add(newEpd);
                    aContext.SaveChanges();
                    // Cannot use EntityExtentions.CommitAndDispose() here
                    // because of the transaction !
                }
                catch (Exception e)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerDuplicate.DuplicateEmployeeProjectData()", e.Message);
                    // Only this insert has run in the transaction, so the rollback leaves nothing
                    // behind and the caller gets Fail_SaveToDB.
                    transaction.Rollback();

                    return ReturnCode.Fail_SaveToDB;
                }

                if (copyAttributes)
                {
                    // The employee's attribute values are loaded only when oldEpd has an employee,
                    // because oldEpd.Employee is loaded above only in that case.
                    if (oldEpd.EmployeeID.HasValue)
                    {
                        if (!aContext.Entry(oldEpd.Employee).Collection(e => e.EmployeeAttributeValues).IsLoaded) aContext.Entry(oldEpd.Employee).Collection(e => e.EmployeeAttributeValues).Load();
                    }

                    if (!aContext.Entry(oldEpd).Collection(epd => epd.EmployeeProjectDataAttributeValues).IsLoaded) aContext.Entry(oldEpd).Collection(epd => epd.EmployeeProjectDataAttributeValues).Load();

                    // Distinct drops repeated entries before copying, so each value is added once
                    // to the new record's EmployeeProjectDataAttributeValues with its key.
                    foreach (EmployeeAttributeValue attributeValue in oldEpd.EmployeeAttributeValues.Distinct())
                    {
                        EmployeeAttributeValue newAttributeValue = new EmployeeAttributeValue
                        {
                            CreatedBy = null,
                            CreatedByID = UserEnvironment.CurrentUser.UserID,
                            CreationDate = DateTime.Now,
                            LastModifiedBy = null,
                            LastModifiedByID = UserEnvironment.CurrentUser.UserID,
                            EmployeeProjectDataID = newEpd.EmployeeProjectDataID,
                            AttributeID = attributeValue.AttributeID,
                            Value = attributeValue.Value

                        };

                        newEpd.EmployeeProjectDataAttributeValues.Add(newAttributeValue);
                    }

                }


                if (copyFunctions)
                {
                    // Same load pattern as the attributes: the employee side is loaded only when
                    // an employee is linked, and the project record's own functions are loaded in
                    // every case.
                    if (oldEpd.EmployeeID.HasValue)
                    {
                        if (!aContext.Entry(oldEpd.Employee).Collection(e => e.EmployeeFunctions).IsLoaded) aContext.Entry(oldEpd.Employee).Collection(e => e.EmployeeFunctions).Load();
                    }

                    if (!aContext.Entry(oldEpd).Collection(epd => epd.EmployeeProjectDataFunctions).IsLoaded) aContext.Entry(oldEpd).Collection(epd => epd.EmployeeProjectDataFunctions).Load();

                    foreach (EmployeeFunction function in oldEpd.EmployeeFunctions)
                    {
                        // IsDefault is copied unchanged. Unlike phones and mail, functions get no
                        // rule that keeps a single default.
                        EmployeeFunction newFunction = new EmployeeFunction
                        {
                            CreatedBy = null,
                            CreatedByID = UserEnvironment.CurrentUser.UserID,
                            CreationDate = DateTime.Now,
                            LastModifiedBy = null,
                            LastModifiedByID = UserEnvironment.CurrentUser.UserID,
                            EmployeeProjectDataID = newEpd.EmployeeProjectDataID,
                            FunctionID = function.FunctionID,
                            IsDefault = function.IsDefault

                        };

                        newEpd.EmployeeProjectDataFunctions.Add(newFunction);
                    }
                }

                // Phones and mail are collected in these lists and assigned to newEpd only after
                // the default flags have been settled.
                List<EmployeeProjectDataTelephone> newTelephones = new List<EmployeeProjectDataTelephone>();
                List<EmployeeProjectDataMailAddress> newMailAddresses = new List<EmployeeProjectDataMailAddress>();

                // oldEpd.Employee is loaded above exactly when EmployeeID has a value, so these
                // loads are guarded by the same condition.
                if (oldEpd.EmployeeID.HasValue)
                {
                    if (!aContext.Entry(oldEpd.Employee).Collection(e => e.EmployeeTelephones).IsLoaded) aContext.Entry(oldEpd.Employee).Collection(e => e.EmployeeTelephones).Load();
                    if (!aContext.Entry(oldEpd.Employee).Collection(e => e.EmployeeMailAddresses).IsLoaded) aContext.Entry(oldEpd.Employee).Collection(e => e.EmployeeMailAddresses).Load();
                }

                if (!aContext.Entry(oldEpd).Collection(epd => epd.EmployeeProjectDataTelephones).IsLoaded) aContext.Entry(oldEpd).Collection(epd => epd.EmployeeProjectDataTelephones).Load();
                if (!aContext.Entry(oldEpd).Collection(epd => epd.EmployeeProjectDataMailAddresses).IsLoaded) aContext.Entry(oldEpd).Collection(epd => epd.EmployeeProjectDataMailAddresses).Load();


                if (copyPrivateContactInfoOnly)
                {
                    // Private-only mode keeps only numbers whose Type is Mobile or Private.
                    foreach (Telephone telephone in oldEpd.EmployeeTelephones.Where(x => x.Type == PhoneNumberType.Mobile || x.Type == PhoneNumberType.Private))
                    {
                        // Only the first source number marked default stays default. Later
                        // defaults are copied with IsDefault false. For example, source flags
                        // false, true, true become false, true, false.
                        if (newTelephones.Any(i => i.IsDefault == true))
                        {
                            newTelephones.Add(EmployeeProjectDataTelephone.CreateNumber(telephone.Type, telephone.Number, newEpd.EmployeeProjectDataID, false));
                        }
                        else
                        {
                            newTelephones.Add(EmployeeProjectDataTelephone.CreateNumber(telephone.Type, telephone.Number, newEpd.EmployeeProjectDataID, telephone.IsDefault));
                        }
                    }

                    // Private-only mode keeps only mail addresses whose Type is Private.
                    foreach (MailAddress mailAddress in oldEpd.EmployeeMailAddresses.Where(x => x.Type == EmailAddressType.Private))
                    {
                        // Same first-default-wins rule as for phones.
                        if (newMailAddresses.Any(i => i.IsDefault == true))
                        {
                            newMailAddresses.Add(EmployeeProjectDataMailAddress.CreateAddress(mailAddress.Type, mailAddress.Address, newEpd.EmployeeProjectDataID, false));
                        }
                        else
                        {
                            newMailAddresses.Add(EmployeeProjectDataMailAddress.CreateAddress(mailAddress.Type, mailAddress.Address, newEpd.EmployeeProjectDataID, mailAddress.IsDefault));
                        }
                    }



                }
                else
                {
                    // Without the private filter, every loaded number is copied, and the same
                    // default rule applies.
                    foreach (Telephone telephone in oldEpd.EmployeeTelephones)
                    {
                        if (newTelephones.Any(i => i.IsDefault == true))
                        {
                            newTelephones.Add(EmployeeProjectDataTelephone.CreateNumber(telephone.Type, telephone.Number, newEpd.EmployeeProjectDataID, false));
                        }
                        else
                        {
                            newTelephones.Add(EmployeeProjectDataTelephone.CreateNumber(telephone.Type, telephone.Number, newEpd.EmployeeProjectDataID, telephone.IsDefault));
                        }
                    }

                    // Every loaded address is copied, and only the first default is kept as
                    // default.
                    foreach (MailAddress mailAddress in oldEpd.EmployeeMailAddresses)
                    {
                        if (newMailAddresses.Any(i => i.IsDefault == true))
                        {
                            newMailAddresses.Add(EmployeeProjectDataMailAddress.CreateAddress(mailAddress.Type, mailAddress.Address, newEpd.EmployeeProjectDataID, false));
                        }
                        else
                        {
                            newMailAddresses.Add(EmployeeProjectDataMailAddress.CreateAddress(mailAddress.Type, mailAddress.Address, newEpd.EmployeeProjectDataID, mailAddress.IsDefault));
                        }
                    }

                }


                // If no copied number is default, the first one is made default. For example,
                // flags false, false become true, false. An empty list is left empty.
                if (newTelephones.Any() && !newTelephones.Any(x => x.IsDefault == true))
                {
                    newTelephones.FirstOrDefault().IsDefault = true;
                }

                // Same rule for mail: a non-empty list always ends up with one default address.
                if (newMailAddresses.Any() && !newMailAddresses.Any(x => x.IsDefault == true))
                {
                    newMailAddresses.FirstOrDefault().IsDefault = true;
                }

                // Replaces the new entity's collections with the prepared lists; they are written
                // by the final save.
                newEpd.EmployeeProjectDataTelephones = newTelephones;
                newEpd.EmployeeProjectDataMailAddresses = newMailAddresses;




                if (copyBinaryImages)
                {
                    BinaryImage sourceImage = null;

                    // The employee's own image is used when the record is set to use the standard
                    // employee image and that employee has one. Otherwise the record's own
                    // BinaryImageID is used. For example, with UseStandardEmployeeImage true but
                    // no EmployeeImageID, the record's own image is copied.
                    if (oldEpd.Employee is not null &&
                        oldEpd.UseStandardEmployeeImage == true &&
                        oldEpd.Employee.EmployeeImageID is not null)
                    {
                        sourceImage = aContext.BinaryImages.Where(i => i.BinaryImageID == oldEpd.Employee.EmployeeImageID).FirstOrDefault();
                    }
                    else if (oldEpd.BinaryImageID is not null)
                    {
                        sourceImage = aContext.BinaryImages.Where(i => i.BinaryImageID == oldEpd.BinaryImageID).FirstOrDefault();
                    }


                    if (sourceImage != null)
                    {
                        // The bytes are copied into a new row, so the copy does not share its
                        // image with the source.
                        BinaryImage newImage = new BinaryImage
                        {
                            CreatedBy = null,
                            CreatedByID = UserEnvironment.CurrentUser.UserID,
                            CreationDate = DateTime.Now,
                            LastModifiedBy = null,
                            LastModifiedByID = UserEnvironment.CurrentUser.UserID,
                            OriginalImage = sourceImage.OriginalImage,
                            ModifiedImage = sourceImage.ModifiedImage

                        };

                        aContext.BinaryImages.Add(newImage);
                        try
                        {
                            aContext.SaveChanges();  // Cannot use EntityExtentions.CommitAndDispose() here because of the transaction !
                            // The key exists only after the save; the link is written by the final
                            // save.
                            newEpd.BinaryImageID = newImage.BinaryImageID;
                        }
                        catch (Exception e)
                        {
                            // A failed image insert is logged and the copy continues without an
                            // image.
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerDuplicate.DuplicateEmployeeProjectData() --> Add new Image failed", e.Message);
                        }
                    }
                }


                try
                {
                    // Writes the children, the phone and mail lists and the image link, then
                    // commits through CommitAndDispose.
                    aContext.SaveChanges();  // Cannot use EntityExtentions.CommitAndDispose() here because of the transaction !
                    aContext.CommitAndDispose(transaction);
                    return ReturnCode.Success;
                }
                catch (Exception e)
                {
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "XControllerDuplicate.DuplicateEmployeeProjectData(): ", "Can't save to database" + e.ToString());

                    // Logs the full exception text and returns Fail_All to the caller.
                    return ReturnCode.Fail_All;
                }
            }
        }

        /// <summary>
        /// Adds a copy of each of the source employee's attribute values to the target employee,
        /// keyed to the target's EmployeeID, and returns the same target instance. Nothing is saved
        /// here; the caller's SaveChanges writes the new values. The target must already have its
        /// key, or the copies carry an unset EmployeeID. The source's attribute collection is
        /// loaded first when it is not yet loaded, which lazy loading being off requires.
        /// </summary>
        public static Employee DuplicateAttributes(Employee anEmployeeToCopyFrom, Employee anEmployeeToCopyTo, Entities aContext)
        {
            if (!aContext.Entry(anEmployeeToCopyFrom).Collection(e => e.EmployeeAttributeValues).IsLoaded) aContext.Entry(anEmployeeToCopyFrom).Collection(e => e.EmployeeAttributeValues).Load();

            foreach (EmployeeAttributeValue attributeValue in anEmployeeToCopyFrom.EmployeeAttributeValues)
            {
                EmployeeAttributeValue newAttributeValue = new EmployeeAttributeValue
                {
                    CreatedBy = null,
                    CreatedByID = UserEnvironment.CurrentUser.UserID,
                    CreationDate = DateTime.Now,
                    LastModifiedBy = null,
                    LastModifiedByID = UserEnvironment.CurrentUser.UserID,
                    EmployeeID = anEmployeeToCopyTo.EmployeeID,
                    AttributeID = attributeValue.AttributeID,
                    Value = attributeValue.Value

                };

                anEmployeeToCopyTo.EmployeeAttributeValues.Add(newAttributeValue);
            }
            return anEmployeeToCopyTo;
        }
        /// <summary>
        /// Adds a copy of each of the source employee's functions, including its IsDefault flag, to
        /// the target employee and returns that target. It does not save; the target's EmployeeID
        /// must already be assigned, because each copy takes it directly. The source's function
        /// collection is loaded if needed, since only loaded collections are enumerated.
        /// </summary>
        public static Employee DuplicateFunctions(Employee anEmployeeToCopyFrom, Employee anEmployeeToCopyTo, Entities aContext)
        {
            if (!aContext.Entry(anEmployeeToCopyFrom).Collection(e => e.EmployeeFunctions).IsLoaded) aContext.Entry(anEmployeeToCopyFrom).Collection(e => e.EmployeeFunctions).Load();

            foreach (EmployeeFunction attributeValue in anEmployeeToCopyFrom.EmployeeFunctions)
            {
                EmployeeFunction newFunction = new EmployeeFunction
                {
                    CreatedBy = null,
                    CreatedByID = UserEnvironment.CurrentUser.UserID,
                    CreationDate = DateTime.Now,
                    LastModifiedBy = null,
                    LastModifiedByID = UserEnvironment.CurrentUser.UserID,
                    EmployeeID = anEmployeeToCopyTo.EmployeeID,
                    FunctionID = attributeValue.FunctionID,
                    IsDefault = attributeValue.IsDefault

                };

                anEmployeeToCopyTo.EmployeeFunctions.Add(newFunction);
            }
            return anEmployeeToCopyTo;
        }

        /// <summary>
        /// Builds new phone and mail entries for the target employee from the source's, optionally
        /// only the private ones, and returns the target with its two collections replaced by the
        /// new lists. Nothing is saved. At most one entry per list keeps the default flag: the
        /// first source default wins, later ones are copied as not default, and a non-empty list
        /// with no default gets its first entry marked default. For example, source phone flags
        /// true, true become true, false.
        /// </summary>
        public static Employee DuplicatePhoneAndEmailData(Employee anEmployeeToCopyFrom, Employee anEmployeeToCopyTo, Entities aContext, bool copyPrivateOnly = false)
        {
            List<EmployeeTelephone> newTelephones = new List<EmployeeTelephone>();
            List<EmployeeMailAddress> newMailAddresses = new List<EmployeeMailAddress>();


            if (copyPrivateOnly)
            {
                if (!aContext.Entry(anEmployeeToCopyFrom).Collection(emp => emp.EmployeeTelephones).IsLoaded) aContext.Entry(anEmployeeToCopyFrom).Collection(emp => emp.EmployeeTelephones).Load();
                // Private-only mode keeps only phone numbers of type Mobile or Private.
                foreach (EmployeeTelephone telephone in anEmployeeToCopyFrom.EmployeeTelephones.Where(x => x.Type == PhoneNumberType.Mobile || x.Type == PhoneNumberType.Private))
                {
                    // A default is already present in the copy, so this number is added as not
                    // default.
                    if (newTelephones.Any(i => i.IsDefault == true))
                    {
                        newTelephones.Add(EmployeeTelephone.CreateNumber(telephone.Type, telephone.Number, anEmployeeToCopyTo.EmployeeID, false));
                    }
                    else
                    {
                        newTelephones.Add(EmployeeTelephone.CreateNumber(telephone.Type, telephone.Number, anEmployeeToCopyTo.EmployeeID, telephone.IsDefault));
                    }
                }

                if (!aContext.Entry(anEmployeeToCopyFrom).Collection(emp => emp.EmployeeMailAddresses).IsLoaded) aContext.Entry(anEmployeeToCopyFrom).Collection(emp => emp.EmployeeMailAddresses).Load();
                // Private-only mode keeps only mail addresses of type Private.
                foreach (EmployeeMailAddress mailAddress in anEmployeeToCopyFrom.EmployeeMailAddresses.Where(x => x.Type == EmailAddressType.Private))
                {
                    if (newMailAddresses.Any(i => i.IsDefault == true))
                    {
                        newMailAddresses.Add(EmployeeMailAddress.CreateAddress(mailAddress.Type, mailAddress.Address, anEmployeeToCopyTo.EmployeeID, false));
                    }
                    else
                    {
                        newMailAddresses.Add(EmployeeMailAddress.CreateAddress(mailAddress.Type, mailAddress.Address, anEmployeeToCopyTo.EmployeeID, mailAddress.IsDefault));
                    }
                }
            }
            else
            {
                // Gets all telephone data
                if (!aContext.Entry(anEmployeeToCopyFrom).Collection(emp => emp.EmployeeTelephones).IsLoaded) aContext.Entry(anEmployeeToCopyFrom).Collection(emp => emp.EmployeeTelephones).Load();
                // Every loaded number is copied; the first default seen stays default and later
                // ones are cleared.
                foreach (EmployeeTelephone telephone in anEmployeeToCopyFrom.EmployeeTelephones)
                {
                    if (newTelephones.Any(i => i.IsDefault == true))
                    {
                        newTelephones.Add(EmployeeTelephone.CreateNumber(telephone.Type, telephone.Number, anEmployeeToCopyTo.EmployeeID, false));
                    }
                    else
                    {
                        newTelephones.Add(EmployeeTelephone.CreateNumber(telephone.Type, telephone.Number, anEmployeeToCopyTo.EmployeeID, telephone.IsDefault));
                    }
                }

                // Gets all email address data
                if (!aContext.Entry(anEmployeeToCopyFrom).Collection(emp => emp.EmployeeMailAddresses).IsLoaded) aContext.Entry(anEmployeeToCopyFrom).Collection(emp => emp.EmployeeMailAddresses).Load();
                // Every loaded address is copied under the same first-default rule.
                foreach (EmployeeMailAddress mailAddress in anEmployeeToCopyFrom.EmployeeMailAddresses)
                {
                    if (newMailAddresses.Any(i => i.IsDefault == true))
                    {
                        newMailAddresses.Add(EmployeeMailAddress.CreateAddress(mailAddress.Type, mailAddress.Address, anEmployeeToCopyTo.EmployeeID, false));
                    }
                    else
                    {
                        newMailAddresses.Add(EmployeeMailAddress.CreateAddress(mailAddress.Type, mailAddress.Address, anEmployeeToCopyTo.EmployeeID, mailAddress.IsDefault));
                    }
                }
            }


            // Make sure that at least one number or address is a default one
            if (newTelephones.Any() && !newTelephones.Any(x => x.IsDefault == true))
            {
                // Reached only when at least one number was copied and none kept a default flag.
                // For example, flags false, false, false become true, false, false.
                newTelephones.First().IsDefault = true;
            }

            if (newMailAddresses.Any() && !newMailAddresses.Any(x => x.IsDefault == true))
            {
                // The same rule for mail: an empty list stays empty, and a list with no default
                // gets its first address marked default.
                newMailAddresses.First().IsDefault = true;
            }

            // The assignments replace the target's existing collections rather than adding to
            // them; for a freshly created employee these are empty anyway.
            anEmployeeToCopyTo.EmployeeTelephones = newTelephones;
            anEmployeeToCopyTo.EmployeeMailAddresses = newMailAddresses;


            return anEmployeeToCopyTo;
        }

        #endregion
    }
}
