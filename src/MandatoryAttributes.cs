using System;
using System.Linq;

namespace Gartetix.GartetixX.Data
{
    /// <summary>
    /// Static helper that takes an already saved entity and creates one attribute-value row for
    /// every attribute flagged mandatory for that entity's kind. Each row is filled with the
    /// attribute's default or with the next number in a sequence, and all rows are saved in one
    /// batch. It keeps no state of its own: everything lives in the entities context it opens for
    /// each call.
    /// </summary>
    public static class MandatoryAttributes
    {
        /// <summary>
        /// This function is used to apply mandatory attributes
        /// </summary>
        public static void CheckForMandatoryAttributes(object objectToCheck)
        {
            int checkID = 0;
            // Only a starting value: it matters only when a type branch has also set checkID, and
            // every such branch overwrites it.
            AttributeValueCollectionType attrType = AttributeValueCollectionType.Project;
            // Tells the Company case which foreign key to fill, because Company and
            // CompanyProjectData share the Company attribute kind and value table.
            bool isCompanyProjectData = false;
            using (var entities = CurrentState.GetDefaultEntities(false))
            {
                // Matching uses exact runtime type with ==, not is, so an instance of a class
                // derived from one of these types matches no branch and is silently ignored. A
                // null argument throws here on GetType.
                if (objectToCheck.GetType() == typeof(Project))
                {
                    // The ID becomes the foreign key of every new value row, and the enum chooses
                    // both the attribute flag to filter on and the value set to add to.
                    checkID = ((Project)objectToCheck).ProjectID;
                    attrType = AttributeValueCollectionType.Project;
                }
                else if (objectToCheck.GetType() == typeof(Folder))
                {
                    checkID = ((Folder)objectToCheck).FolderID;
                    attrType = AttributeValueCollectionType.Folder;
                }
                else if (objectToCheck.GetType() == typeof(Image))
                {
                    checkID = ((Image)objectToCheck).ImageID;
                    attrType = AttributeValueCollectionType.Image;
                }
                else if (objectToCheck.GetType() == typeof(Plan))
                {
                    checkID = ((Plan)objectToCheck).PlanID;
                    attrType = AttributeValueCollectionType.Plan;
                }
                else if (objectToCheck.GetType() == typeof(ReportCollection))
                {
                    checkID = ((ReportCollection)objectToCheck).ReportCollectionID;
                    attrType = AttributeValueCollectionType.ReportCollection;
                }
                else if (objectToCheck.GetType() == typeof(ImageCollection))
                {
                    checkID = ((ImageCollection)objectToCheck).ImageCollectionID;
                    attrType = AttributeValueCollectionType.ImageCollection;
                }
                else if (objectToCheck.GetType() == typeof(PlanCollection))
                {
                    checkID = ((PlanCollection)objectToCheck).PlanCollectionID;
                    attrType = AttributeValueCollectionType.PlanCollection;
                }
                else if (objectToCheck.GetType() == typeof(Company))
                {
                    checkID = ((Company)objectToCheck).CompanyID;
                    attrType = AttributeValueCollectionType.Company;
                    // Explicitly reset, although false is already its initial value, so the
                    // Company case writes CompanyID rather than CompanyProjectDataID.
                    isCompanyProjectData = false;
                }
                else if (objectToCheck.GetType() == typeof(CompanyProjectData))
                {
                    checkID = ((CompanyProjectData)objectToCheck).CompanyProjectDataID;
                    attrType = AttributeValueCollectionType.Company;
                    isCompanyProjectData = true;
                }


                // Also gates the save, so an unrecognised object or an unsaved entity leaves the
                // store untouched.
                if (checkID != 0)
                {
                    // Every case follows one pattern: filter attributes by IsMandatory plus the
                    // kind's flag, build one value row per attribute, and stage it in that kind's
                    // value set. Only Project derives incremental values differently from the
                    // rest.
                    switch (attrType)
                    {
                        case AttributeValueCollectionType.Folder:
                            // The Any check only skips the loop when nothing matches, since Where
                            // would give an empty list anyway. ToList loads the matching
                            // attributes fully before the loop starts staging rows in the same
                            // context.
                            if (entities.Attributes.Any(s => s.IsMandatory == true && s.IsFolder == true))
                            {
                                foreach (var attrItem in entities.Attributes.Where(s => s.IsMandatory == true && s.IsFolder == true).ToList())
                                {
                                    // Both the ID and the navigation property are set so the row
                                    // is linked to the loaded attribute object as well as by key.
                                    FolderAttributeValue catt = new FolderAttributeValue
                                    {
                                        AttributeID = attrItem.AttributeID,
                                        Attribute = attrItem,
                                        FolderID = checkID
                                    };

                                    // Incremental attributes use DefaultValue as a running
                                    // counter: the new row takes the current value and the
                                    // attribute's DefaultValue is advanced by one. Example:
                                    // DefaultValue "7" gives this folder "7" and leaves "8" for
                                    // the next folder.
                                    if (attrItem.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                        int msn = 0;
                                        // If DefaultValue is not an integer string (for example
                                        // "A1" or null), the row still receives it but the counter
                                        // is not advanced, so every later folder receives the same
                                        // value.
                                        if (int.TryParse(attrItem.DefaultValue, out msn))
                                        {
                                            msn++;
                                            attrItem.DefaultValue = Convert.ToString(msn);
                                        }
                                    }
                                    else
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                    }

                                    entities.FolderAttributeValues.Add(catt);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.Project:
                            if (entities.Attributes.Any(s => s.IsMandatory == true && s.IsProject == true))
                            {
                                foreach (var attrItem in entities.Attributes.Where(s => s.IsMandatory == true && s.IsProject == true).ToList())
                                {
                                    ProjectAttributeValue catt = new ProjectAttributeValue
                                    {
                                        AttributeID = attrItem.AttributeID,
                                        Attribute = attrItem,
                                        ProjectID = checkID
                                    };


                                    // Unlike the other kinds, Project never touches DefaultValue.
                                    // The next number comes from the values already stored for
                                    // this attribute across all projects.
                                    if (attrItem.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        // Loads every value of this attribute for all projects
                                        // into memory, so the cost grows with the number of
                                        // projects using it.
                                        var lastMax = entities.ProjectAttributeValues
                                                      .Where(s => s.AttributeID == attrItem.AttributeID)
                                                      .ToList();
                                        // With no earlier values, the first project starts from
                                        // the attribute's DefaultValue, for example "100".
                                        if (lastMax.Count() == 0)
                                        {
                                            catt.Value = attrItem.DefaultValue;
                                        }
                                        else
                                        {
                                            // Takes the last element in whatever order the query
                                            // returned, with no explicit sort, and adds one:
                                            // values "41" then "42" give "43". If that last value
                                            // does not parse as an integer, Value is not assigned
                                            // here and keeps whatever the new object started with.
                                            var lastValue = lastMax.Last();
                                            int msn = 0;
                                            if (int.TryParse(lastValue.Value, out msn))
                                            {
                                                msn++;
                                                catt.Value = Convert.ToString(msn);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-incremental mandatory attributes simply copy the
                                        // default, which may be null or empty if none is
                                        // configured.
                                        catt.Value = attrItem.DefaultValue;
                                    }


                                    // A project therefore gets exactly one row per mandatory
                                    // project attribute per call; calling again for the same
                                    // project stages a second set.
                                    entities.ProjectAttributeValues.Add(catt);
                                }
                            }

                            break;
                        // From here on, Image, Plan, ReportCollection, ImageCollection,
                        // PlanCollection and Company all reuse the DefaultValue counter scheme
                        // described for Folder.
                        case AttributeValueCollectionType.Image:
                            if (entities.Attributes.Any(s => s.IsMandatory == true && s.IsImage == true))
                            {
                                foreach (var attrItem in entities.Attributes.Where(s => s.IsMandatory == true && s.IsImage == true).ToList())
                                {
                                    ImageAttributeValue catt = new ImageAttributeValue
                                    {
                                        AttributeID = attrItem.AttributeID,
                                        Attribute = attrItem,
                                        ImageID = checkID
                                    };

                                    if (attrItem.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        // The row gets the counter before it is advanced, so the
                                        // first image of a fresh attribute receives the configured
                                        // start value itself.
                                        catt.Value = attrItem.DefaultValue;
                                        int msn = 0;
                                        if (int.TryParse(attrItem.DefaultValue, out msn))
                                        {
                                            msn++;
                                            // Two images created in separate calls get consecutive
                                            // numbers only if the first call's save succeeded,
                                            // since the advanced counter is saved by that same
                                            // SaveChanges.
                                            attrItem.DefaultValue = Convert.ToString(msn);
                                        }
                                    }
                                    else
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                    }

                                    // Staged alongside the changed attribute, so row and counter
                                    // are written by one save.
                                    entities.ImageAttributeValues.Add(catt);
                                }
                            }
                            break;
                        case AttributeValueCollectionType.Plan:
                            if (entities.Attributes.Any(s => s.IsMandatory == true && s.IsPlan == true))
                            {
                                foreach (var attrItem in entities.Attributes.Where(s => s.IsMandatory == true && s.IsPlan == true).ToList())
                                {
                                    PlanAttributeValue catt = new PlanAttributeValue
                                    {
                                        AttributeID = attrItem.AttributeID,
                                        Attribute = attrItem,
                                        PlanID = checkID
                                    };

                                    if (attrItem.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        // Each attribute is visited once per call, so its counter
                                        // moves by at most one per plan.
                                        catt.Value = attrItem.DefaultValue;
                                        int msn = 0;
                                        if (int.TryParse(attrItem.DefaultValue, out msn))
                                        {
                                            msn++;
                                            attrItem.DefaultValue = Convert.ToString(msn);
                                        }
                                    }
                                    else
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                    }

                                    // Plan values are staged in their own value set, separate from
                                    // plan collections below.
                                    entities.PlanAttributeValues.Add(catt);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.ReportCollection:
                            if (entities.Attributes.Any(s => s.IsMandatory == true && s.IsReportCollection == true))
                            {
                                foreach (var attrItem in entities.Attributes.Where(s => s.IsMandatory == true && s.IsReportCollection == true).ToList())
                                {
                                    // The row is keyed by ReportCollectionID only; the attribute
                                    // filter is IsReportCollection, so report-level attributes are
                                    // not applied here.
                                    ReportCollectionAttributeValue catt = new ReportCollectionAttributeValue
                                    {
                                        AttributeID = attrItem.AttributeID,
                                        Attribute = attrItem,
                                        ReportCollectionID = checkID
                                    };

                                    if (attrItem.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                        int msn = 0;
                                        if (int.TryParse(attrItem.DefaultValue, out msn))
                                        {
                                            msn++;
                                            // Same increment rule: "12" becomes "13"; a
                                            // non-numeric default stays as it is.
                                            attrItem.DefaultValue = Convert.ToString(msn);
                                        }
                                    }
                                    else
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                    }

                                    entities.ReportCollectionAttributeValues.Add(catt);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.ImageCollection:
                            if (entities.Attributes.Any(s => s.IsMandatory == true && s.IsImageCollection == true))
                            {
                                foreach (var attrItem in entities.Attributes.Where(s => s.IsMandatory == true && s.IsImageCollection == true).ToList())
                                {
                                    // Image collections use the IsImageCollection flag, distinct
                                    // from IsImage used for single images, so an attribute can be
                                    // mandatory for one and not the other.
                                    ImageCollectionAttributeValue catt = new ImageCollectionAttributeValue
                                    {
                                        AttributeID = attrItem.AttributeID,
                                        Attribute = attrItem,
                                        ImageCollectionID = checkID
                                    };

                                    if (attrItem.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                        int msn = 0;
                                        if (int.TryParse(attrItem.DefaultValue, out msn))
                                        {
                                            msn++;
                                            attrItem.DefaultValue = Convert.ToString(msn);
                                        }
                                    }
                                    else
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                    }

                                    entities.ImageCollectionAttributeValues.Add(catt);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.PlanCollection:
                            if (entities.Attributes.Any(s => s.IsMandatory == true && s.IsPlanCollection == true))
                            {
                                foreach (var attrItem in entities.Attributes.Where(s => s.IsMandatory == true && s.IsPlanCollection == true).ToList())
                                {
                                    // Plan collections likewise filter on their own
                                    // IsPlanCollection flag.
                                    PlanCollectionAttributeValue catt = new PlanCollectionAttributeValue
                                    {
                                        AttributeID = attrItem.AttributeID,
                                        Attribute = attrItem,
                                        PlanCollectionID = checkID
                                    };

                                    if (attrItem.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                        int msn = 0;
                                        if (int.TryParse(attrItem.DefaultValue, out msn))
                                        {
                                            msn++;
                                            attrItem.DefaultValue = Convert.ToString(msn);
                                        }
                                    }
                                    else
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                    }

                                    entities.PlanCollectionAttributeValues.Add(catt);
                                }
                            }

                            break;
                        case AttributeValueCollectionType.Company:
                            if (entities.Attributes.Any(s => s.IsMandatory == true && s.IsCompany == true))
                            {
                                foreach (var attrItem in entities.Attributes.Where(s => s.IsMandatory == true && s.IsCompany == true).ToList())
                                {
                                    // The foreign key is left out of the initializer because it
                                    // depends on which of the two company-side types was passed
                                    // in.
                                    CompanyAttributeValue catt = new CompanyAttributeValue
                                    {
                                        AttributeID = attrItem.AttributeID,
                                        Attribute = attrItem
                                    };
                                    // Exactly one of CompanyProjectDataID or CompanyID is set per
                                    // row, never both; which one depends on the type matched
                                    // above.
                                    if (isCompanyProjectData)
                                    {
                                        catt.CompanyProjectDataID = checkID;
                                    }
                                    else
                                    {
                                        catt.CompanyID = checkID;
                                    }

                                    // Company and CompanyProjectData rows share one counter per
                                    // attribute, so numbers keep rising across both kinds of
                                    // owner.
                                    if (attrItem.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                        int msn = 0;
                                        if (int.TryParse(attrItem.DefaultValue, out msn))
                                        {
                                            msn++;
                                            attrItem.DefaultValue = Convert.ToString(msn);
                                        }
                                    }
                                    else
                                    {
                                        catt.Value = attrItem.DefaultValue;
                                    }

                                    // Both company-side types are staged in the same
                                    // CompanyAttributeValues set.
                                    entities.CompanyAttributeValues.Add(catt);
                                }
                            }

                            break;
                        // No type branch above assigns Employee or QRCode, so these cases are not
                        // reached from this method; any other enum value likewise falls through to
                        // the save without staging rows.
                        case AttributeValueCollectionType.Employee: break;
                        case AttributeValueCollectionType.QRCode: break;
                    }

                    // Runs once for whichever case ran, even when no mandatory attributes matched
                    // and nothing was staged. It writes the new rows together with any changes the
                    // context tracks on the attributes loaded in this call, such as an advanced
                    // DefaultValue.
                    entities.SaveChanges();
                }

            }



        }
    }
}
