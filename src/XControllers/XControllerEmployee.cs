/*
 * Loads, creates and updates Employee entities through a caller-supplied Entities context using
 * Entity Framework's DbContext API. UpdateEmployee calls LoadEmployee first, so the employee's
 * existing mail addresses, telephones and functions are tracked before they are matched by ID
 * against the incoming employee. AddEmployee and UpdateEmployee both stamp audit fields with the
 * environment's current user and DateTime.Now. Both reconcile the image, functions, mails and
 * telephones, then commit every pending change with a single SaveChanges. A save failure is logged
 * and reported through the returned tuple instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.Entity;

using DevExpress.Mvvm.Native;


namespace Gartetix.GartetixX.Data.XControllers
{
    public static class XControllerEmployee
    {
        /// <summary>
        /// Returns the tracked employee with its image, mail addresses, telephones, non-deleted
        /// functions and company details loaded into aDbContext, or null when no employee has
        /// aEmployeeId. Project data is attached only when aProjectId is given.
        /// </summary>
        public static Employee LoadEmployee(Entities aDbContext, Int32 aEmployeeId, Int32? aProjectId = null)
        {
            // Find checks entities the context already tracks before it queries the database, so a
            // second call on the same context returns the same instance.
            Employee lEmployee = aDbContext.Employees.Find(aEmployeeId);
            if (lEmployee == null) return null;

            // at first we load all the attribute values for the employee and its options
            aDbContext.EmployeeAttributeValues.Include(a => a.Attribute.AttributeOptions).Where(a => a.EmployeeID == lEmployee.EmployeeID).Load();

            ////the employee image must be loaded and the navigation property filled extensive
            aDbContext.Entry(lEmployee).Reference(e => e.EmployeeImage).Load();
            //// load employee email contacts
            aDbContext.Entry(lEmployee).Collection(e => e.EmployeeMailAddresses).Load();
            ////The telephone contacts must be loaded and the navigation property filled extensive
            aDbContext.Entry(lEmployee).Collection(e => e.EmployeeTelephones).Load();
            //// load all functions
            aDbContext.EmployeeFunctions.Include(nameof(EmployeeFunction.Function)).Where(cpd => !cpd.IsDeleted && cpd.EmployeeID == aEmployeeId).Load();

            // The company is found through the employee's CompanyID, and its departments,
            // telephones and mail addresses are loaded into the same context.
            Company lCompany = aDbContext.Companies.Find(lEmployee.CompanyID);
            aDbContext.Entry(lCompany).Collection(c => c.Departments).Load();
            aDbContext.Entry(lCompany).Collection(c => c.CompanyTelephones).Load();
            aDbContext.Entry(lCompany).Collection(c => c.CompanyMailAddresses).Load();




            // Without a project ID, EmployeeProjectData is left as it is; with one, it is replaced
            // by a list holding only this employee's rows for that project.
            if (aProjectId != null)
            {
                // needed for status!
                lEmployee.EmployeeProjectData = aDbContext.EmployeeProjectData.Where(s => s.ProjectID == (int)aProjectId && s.EmployeeID == lEmployee.EmployeeID).ToList();
            }

            return lEmployee;
        }
        /// <summary>
        /// Builds a new Employee from the fields of aNewEmployee and saves it. It returns (true,
        /// "", new EmployeeID) on success or (false, message, 0) when saving throws.
        /// </summary>
        public static Tuple<bool, string, Int32> AddEmployee(CurrentUserEnvironment aEnvironment, Entities aDbContext, Employee aNewEmployee)
        {
            // A fresh entity is built, so only the fields copied below, plus the image, functions,
            // mails and telephones, come from aNewEmployee.
            Employee lNewEmployee = new Employee();

            lNewEmployee.CreatedByID = aEnvironment.CurrentUserId;
            lNewEmployee.CreationDate = DateTime.Now;
            // A new Guid is always generated here; any Guid on aNewEmployee is ignored.
            lNewEmployee.Guid = Guid.NewGuid();

            lNewEmployee.EmployeeShort = aNewEmployee.EmployeeShort;
            lNewEmployee.EmployeeFirstName = aNewEmployee.EmployeeFirstName;
            lNewEmployee.EmployeeLastName = aNewEmployee.EmployeeLastName;
            lNewEmployee.EmployeeAbbreviation = aNewEmployee.EmployeeAbbreviation;
            lNewEmployee.EmployeeGender = aNewEmployee.EmployeeGender;
            lNewEmployee.EmployeeTitle = aNewEmployee.EmployeeTitle;
            lNewEmployee.EmployeePostTitle = aNewEmployee.EmployeePostTitle;
            lNewEmployee.EmployeeTitleIntern = aNewEmployee.EmployeeTitleIntern;

            lNewEmployee.CompanyID = aNewEmployee.CompanyID;

            // The department is not taken from the input: every new employee gets whatever
            // Department.GetDefaultDepartment returns for this context.
            lNewEmployee.DepartmentID = Department.GetDefaultDepartment(aDbContext).DepartmentID;

            // Image

            bool needToUpdateImage = false;
            // With neither an image ID nor an image object on the input, the flag is set so that
            // any image referenced by the new employee is removed below.
            if (aNewEmployee.EmployeeImageID == null && aNewEmployee.EmployeeImage == null)
            {
                needToUpdateImage = true;
            }
            else if (lNewEmployee.EmployeeImageID != aNewEmployee.EmployeeImageID || aNewEmployee.EmployeeImage != null)
            {
                needToUpdateImage = true;

                // need to create a new image
                BinaryImage lNewBinaryImage = new BinaryImage()
                {
                    CreatedByID = aEnvironment.CurrentUserId,
                    CreationDate = DateTime.Now,
                    LastModifiedByID = aEnvironment.CurrentUserId,
                    LastModifiedDate = DateTime.Now
                };
                // The bytes are copied into a newly created BinaryImage, so the input's image
                // entity is never attached to this employee.
                lNewBinaryImage.OriginalImage = aNewEmployee.EmployeeImage.OriginalImage;
                aDbContext.BinaryImages.Add(lNewBinaryImage);
                lNewEmployee.EmployeeImage = lNewBinaryImage;
            }

            if (needToUpdateImage)
            {
                // Looks up the image referenced by the new employee's EmployeeImageID. If one is
                // found, it is removed and the ID is cleared.
                BinaryImage lCurrentBinaryImage = aDbContext.BinaryImages.Find(lNewEmployee.EmployeeImageID);
                if (lCurrentBinaryImage != null)
                {
                    aDbContext.BinaryImages.Remove(lCurrentBinaryImage);
                    lNewEmployee.EmployeeImageID = null;
                }
            }

            // Input functions with EmployeeFunctionID 0 are treated as unsaved: they are added to
            // the context and linked to the new employee.
            aDbContext.EmployeeFunctions.AddRange(aNewEmployee.EmployeeFunctions.Where(d => d.EmployeeFunctionID == 0));
            foreach (EmployeeFunction lNewFunction in aNewEmployee.EmployeeFunctions.Where(d => d.EmployeeFunctionID == 0))
                lNewEmployee.EmployeeFunctions.Add(lNewFunction);
            // This is a deferred LINQ query, so it is evaluated again by Count(), by
            // DeleteEntities and inside the filter of the loop below, each time against the
            // collection as it stands at that moment.
            var lFunctionsToDelete = lNewEmployee.EmployeeFunctions.Where(d => aNewEmployee.EmployeeFunctions.Any(p => d.EmployeeFunctionID == p.EmployeeFunctionID) == false);
            if (lFunctionsToDelete != null && lFunctionsToDelete.Count() > 0)
                XControllerDelete.DeleteEntities(aEnvironment, lFunctionsToDelete, aDbContext);

            // Every function that is not marked for deletion is given an explicit state. A
            // positive ID means an existing row, which gets modification stamps; ID 0 means a new
            // row, which gets creation stamps. Its Function is marked Modified so that changes to
            // it are saved as well.
            foreach (EmployeeFunction lFunction in lNewEmployee.EmployeeFunctions.Where(s => lFunctionsToDelete.Any(f => f.EmployeeFunctionID == s.EmployeeFunctionID) == false))
            {
                if (lFunction.Function != null)
                {
                    aDbContext.Entry(lFunction.Function).State = EntityState.Modified;
                }

                if (lFunction.EmployeeFunctionID > 0)
                {
                    lFunction.LastModifiedDate = DateTime.Now;
                    lFunction.LastModifiedByID = aEnvironment.CurrentUserId;
                    aDbContext.Entry(lFunction).State = EntityState.Modified;
                }
                else
                {
                    lFunction.CreationDate = DateTime.Now;
                    lFunction.CreatedByID = aEnvironment.CurrentUserId;
                    aDbContext.Entry(lFunction).State = EntityState.Added;
                }
            }

            // Add Mails
            foreach (EmployeeMailAddress lEmployeeMailAddress in aNewEmployee.EmployeeMailAddresses)
            {
                // Every input mail address is treated as new. It is re-parented to the new
                // employee and added, whatever its ID.
                lEmployeeMailAddress.Employee = lNewEmployee;
                lEmployeeMailAddress.CreatedByID = aEnvironment.CurrentUserId;
                lEmployeeMailAddress.CreationDate = DateTime.Now;

                aDbContext.EmployeeMailAddresses.Add(lEmployeeMailAddress);
                aDbContext.Entry(lEmployeeMailAddress).State = EntityState.Added;
            }

            // Add Telephones

            foreach (EmployeeTelephone lEmployeeTelephone in aNewEmployee.EmployeeTelephones)
            {
                // Telephones follow the same rule as mail addresses: each one is attached to the
                // new employee and added as new.
                lEmployeeTelephone.Employee = lNewEmployee;
                lEmployeeTelephone.CreatedByID = aEnvironment.CurrentUserId;
                lEmployeeTelephone.CreationDate = DateTime.Now;

                aDbContext.EmployeeTelephones.Add(lEmployeeTelephone);
                aDbContext.Entry(lEmployeeTelephone).State = EntityState.Added;
            }

            try
            {
                // The employee is marked Added just before saving, so the employee and all the
                // related rows queued above are written in one SaveChanges call.
                aDbContext.Entry(lNewEmployee).State = EntityState.Added;
                aDbContext.SaveChanges();
            }
            catch (Exception ex)
            {
                aEnvironment.Log(Log.ErrorLogLevel.Error, "XControllerEmployee", "UpdateEmployee: Error while saving changes!", ex);
                return new Tuple<bool, string, Int32>(false, "Unable to add updated central-based company to the database! " + ex?.ToString(), 0);
            }

            // Returns the EmployeeID as it stands after SaveChanges, the point at which
            // store-generated keys are filled in.
            return new Tuple<bool, string, Int32>(true, "", lNewEmployee.EmployeeID);
        }
        /// <summary>
        /// Overwrites a stored employee with the values of aNewEmployee and syncs its image,
        /// functions, mails and telephones. It returns (true, "") on success, or (false, message)
        /// when the employee is missing or the save fails.
        /// </summary>
        public static Tuple<bool, string> UpdateEmployee(CurrentUserEnvironment aEnvironment, Entities aDbContext, Int32 aEmployeeIdToUpdate, Employee aNewEmployee)
        {
            // Loading through LoadEmployee puts the current mails, telephones and functions into
            // the context, and the reconciliation below diffs against exactly those loaded rows.
            Employee lEmployee = LoadEmployee(aDbContext, aEmployeeIdToUpdate);
            if (lEmployee == null) return new Tuple<bool, string>(false, "Unable to find employee with ID " + aEmployeeIdToUpdate.ToString() + "!");

            lEmployee.LastModifiedByID = aEnvironment.CurrentUserId;
            lEmployee.LastModifiedDate = DateTime.Now;

            // Unlike AddEmployee, the Guid is taken from the input, and CompanyID and DepartmentID
            // are left unchanged.
            lEmployee.Guid = aNewEmployee.Guid;
            lEmployee.EmployeeShort = aNewEmployee.EmployeeShort;
            lEmployee.EmployeeFirstName = aNewEmployee.EmployeeFirstName;
            lEmployee.EmployeeLastName = aNewEmployee.EmployeeLastName;
            lEmployee.EmployeeAbbreviation = aNewEmployee.EmployeeAbbreviation;
            lEmployee.EmployeeGender = aNewEmployee.EmployeeGender;
            lEmployee.EmployeeTitle = aNewEmployee.EmployeeTitle;
            lEmployee.EmployeePostTitle = aNewEmployee.EmployeePostTitle;
            lEmployee.EmployeeTitleIntern = aNewEmployee.EmployeeTitleIntern;

            // Image

            bool needToUpdateImage = false;
            // Both image fields being null means the image was cleared, so the current image is
            // deleted below.
            if (aNewEmployee.EmployeeImageID == null && aNewEmployee.EmployeeImage == null)
            {
                needToUpdateImage = true;
            }
            else if (lEmployee.EmployeeImageID != aNewEmployee.EmployeeImageID)
            {
                needToUpdateImage = true;
                
                // need to create a new image
                BinaryImage lNewBinaryImage = new BinaryImage()
                {
                    CreatedByID = aEnvironment.CurrentUserId,
                    CreationDate = DateTime.Now,
                    LastModifiedByID = aEnvironment.CurrentUserId,
                    LastModifiedDate = DateTime.Now
                };
                lNewBinaryImage.OriginalImage = aNewEmployee.EmployeeImage.OriginalImage;
                aDbContext.BinaryImages.Add(lNewBinaryImage);
                lEmployee.EmployeeImage = lNewBinaryImage;
            }

            if (needToUpdateImage)
            {
                // Removes the image the employee currently references by EmployeeImageID and
                // clears that ID whenever the flag above is set.
                BinaryImage lCurrentBinaryImage = aDbContext.BinaryImages.Find(lEmployee.EmployeeImageID);
                if (lCurrentBinaryImage != null)
                {
                    aDbContext.BinaryImages.Remove(lCurrentBinaryImage);
                    lEmployee.EmployeeImageID = null;
                }
            } 


            aDbContext.EmployeeFunctions.AddRange(aNewEmployee.EmployeeFunctions.Where(d => d.EmployeeFunctionID == 0));
            // Stored functions whose ID does not appear in the input are deleted. For example,
            // stored IDs {3, 4} and input IDs {3, 0} mark 4 for deletion, while the new function
            // with ID 0 is added.
            var lFunctionsToDelete = lEmployee.EmployeeFunctions.Where(d => aNewEmployee.EmployeeFunctions.Any(p => d.EmployeeFunctionID == p.EmployeeFunctionID) == false);
            if (lFunctionsToDelete != null && lFunctionsToDelete.Count() > 0)
                XControllerDelete.DeleteEntities(aEnvironment, lFunctionsToDelete, aDbContext);

            // Functions that remain get Modified or Added state, depending on whether their ID is
            // positive, with the matching audit stamps.
            foreach (EmployeeFunction lFunction in lEmployee.EmployeeFunctions.Where(s => lFunctionsToDelete.Any(f => f.EmployeeFunctionID == s.EmployeeFunctionID) == false))
            {
                if (lFunction.Function != null)
                {
                    aDbContext.Entry(lFunction.Function).State = EntityState.Modified;
                }

                if (lFunction.EmployeeFunctionID > 0)
                {
                    lFunction.LastModifiedDate = DateTime.Now;
                    lFunction.LastModifiedByID = aEnvironment.CurrentUserId;
                    aDbContext.Entry(lFunction).State = EntityState.Modified;
                }
                else
                {
                    lFunction.CreationDate = DateTime.Now;
                    lFunction.CreatedByID = aEnvironment.CurrentUserId;
                    aDbContext.Entry(lFunction).State = EntityState.Added;
                }
            }

            // mails
            aNewEmployee.EmployeeMailAddresses.ForEach(em =>
            {
                em.EmployeeID = lEmployee.EmployeeID;
            });
            // ToList materializes the removals before any deletion starts. A stored address is
            // removed when no incoming address carries its EmployeeMailAddressID.
            var toRemoveMailAddresses = lEmployee.EmployeeMailAddresses.Where(d =>
                aNewEmployee.EmployeeMailAddresses.Any(p => d.EmployeeMailAddressID == p.EmployeeMailAddressID) == false).ToList();
            XControllerDelete.DeleteEntities(aEnvironment, toRemoveMailAddresses, aDbContext);
            foreach (EmployeeMailAddress lEmployeeMailAddress in aNewEmployee.EmployeeMailAddresses)
            {
                if (lEmployeeMailAddress.EmployeeMailAddressID > 0)
                {
                    // An incoming positive ID is matched against the addresses LoadEmployee
                    // attached, and only Address, Type, Comment and IsDefault are copied onto that
                    // tracked row.
                    EmployeeMailAddress lCurrentNet = lEmployee.EmployeeMailAddresses.FirstOrDefault(d => d.EmployeeMailAddressID == lEmployeeMailAddress.EmployeeMailAddressID);
                    lCurrentNet.Address = lEmployeeMailAddress.Address;
                    lCurrentNet.Type = lEmployeeMailAddress.Type;
                    lCurrentNet.Comment = lEmployeeMailAddress.Comment;
                    lCurrentNet.IsDefault = lEmployeeMailAddress.IsDefault;

                    lCurrentNet.LastModifiedByID = aEnvironment.CurrentUserId;
                    lCurrentNet.LastModifiedDate = DateTime.Now;

                    aDbContext.Entry(lCurrentNet).State = EntityState.Modified;
                }
                else
                {
                    // Incoming addresses without an ID get creation stamps and are inserted as new
                    // rows.
                    lEmployeeMailAddress.CreatedByID = aEnvironment.CurrentUserId;
                    lEmployeeMailAddress.CreationDate = DateTime.Now;

                    aDbContext.EmployeeMailAddresses.Add(lEmployeeMailAddress);
                    aDbContext.Entry(lEmployeeMailAddress).State = EntityState.Added;
                }
            }

            // telephones
            aNewEmployee.EmployeeTelephones.ForEach(em =>
            {
                em.EmployeeID = lEmployee.EmployeeID;
            });
            // Telephones use the same diff as mail addresses: stored numbers missing from the
            // input by ID are deleted, matched ones are updated in place and the rest are
            // inserted.
            var toRemoveTelephones = lEmployee.EmployeeTelephones.Where(d =>
                aNewEmployee.EmployeeTelephones.Any(p => d.EmployeeTelephoneID == p.EmployeeTelephoneID) == false).ToList();
            XControllerDelete.DeleteEntities(aEnvironment, toRemoveTelephones, aDbContext);
            foreach (EmployeeTelephone lEmployeeTelephones in aNewEmployee.EmployeeTelephones)
            {
                if (lEmployeeTelephones.EmployeeTelephoneID > 0)
                {
                    // Only Number, Type, Comment and IsDefault are copied from the incoming
                    // telephone onto the tracked row.
                    EmployeeTelephone lCurrentNet = lEmployee.EmployeeTelephones.FirstOrDefault(d => d.EmployeeTelephoneID == lEmployeeTelephones.EmployeeTelephoneID);
                    lCurrentNet.Number = lEmployeeTelephones.Number;
                    lCurrentNet.Type = lEmployeeTelephones.Type;
                    lCurrentNet.Comment = lEmployeeTelephones.Comment;
                    lCurrentNet.IsDefault = lEmployeeTelephones.IsDefault;

                    lCurrentNet.LastModifiedByID = aEnvironment.CurrentUserId;
                    lCurrentNet.LastModifiedDate = DateTime.Now;

                    aDbContext.Entry(lCurrentNet).State = EntityState.Modified;
                }
                else
                {
                    lEmployeeTelephones.CreatedByID = aEnvironment.CurrentUserId;
                    lEmployeeTelephones.CreationDate = DateTime.Now;

                    aDbContext.EmployeeTelephones.Add(lEmployeeTelephones);
                    aDbContext.Entry(lEmployeeTelephones).State = EntityState.Added;
                }
            }

            try
            {
                // The employee is marked Modified explicitly before the single SaveChanges that
                // writes all of the changes queued above.
                aDbContext.Entry(lEmployee).State = EntityState.Modified;
                aDbContext.SaveChanges();
            }
            catch (Exception ex)
            {
                aEnvironment.Log(Log.ErrorLogLevel.Error, "XControllerEmployee", "UpdateEmployee: Error while saving changes!", ex);
                // The failure message includes the requested employee ID and the full exception
                // text.
                return new Tuple<bool, string>(false, "Unable to save updated central-based company with ID " + aEmployeeIdToUpdate + " to the database! " + ex?.ToString());
            }

            return new Tuple<bool, string>(true, "");
        }

        /// <summary>
        /// For each attribute value of a list or pair type, sets AttributeOptionID from Value when
        /// Value parses as an int matching one of the attribute's option IDs, and sets it to null
        /// otherwise. For example, "12" with an option 12 gives 12, while "abc" or "99" with no
        /// option 99 gives null. Values of every other data type keep their AttributeOptionID.
        /// </summary>
        private static void DoAttributeStuffOnCreateAndUpdate(Entities aDbContext, Employee aEmployee)
        {
            foreach (EmployeeAttributeValue lEmployeeAttributeValue in aEmployee.EmployeeAttributeValues)
            {
                // The attribute is loaded from the context, together with its options, for every
                // value, and those options are what the parsed ID is checked against.
                Attribute lAttribute = aDbContext.Attributes.Include(s => s.AttributeOptions).FirstOrDefault(s => s.AttributeID == lEmployeeAttributeValue.AttributeID);
                if (lAttribute.AttributeDataType == AttributeDataType.EditableList || lAttribute.AttributeDataType == AttributeDataType.DropDownList
                    || lAttribute.AttributeDataType == AttributeDataType.Pair)
                {
                    int lOptionId;
                    if (int.TryParse(lEmployeeAttributeValue.Value, out lOptionId) &&
                        lAttribute.AttributeOptions.Any(s => s.AttributeOptionID == lOptionId))
                    {
                        lEmployeeAttributeValue.AttributeOptionID = lOptionId;
                    }
                    else lEmployeeAttributeValue.AttributeOptionID = null;
                }
            }
        }

    }
}
