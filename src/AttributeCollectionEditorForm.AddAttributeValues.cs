/*
 * Handles a pick in the add-attribute lookup by creating one attribute value per target id of the
 * current collection, using the entity type, DbSet and key property that match the collection's
 * kind. Each new value is registered in three places: the current collection, a short-lived EF
 * context, and the form's AttributeValues list. For Incremental attributes, each new value takes
 * the attribute's DefaultValue as a running counter, and the counter is advanced and written back
 * through a second context. For company and employee collections outside a project, existing
 * project-level values of the same attribute for that owner can be soft-deleted once the user
 * confirms. After an optional save, the grid and lookup are rebuilt and the last created value is
 * focused and loaded into the editor.
 */
using DevExpress.Data.Filtering;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using Microsoft.Win32;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Message;
using Gartetix.GartetixX.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity; // Required for EF specific extensions like Include
using System.Linq;
using System.Windows.Forms;

namespace Gartetix.GartetixX.Data
{
    public partial class AttributeCollectionEditorForm : XtraForm
    {
        /// <summary>
        /// Runs when the lookup popup closes. It builds the new values inside one context, links
        /// list options, persists the counter, saves unless saving is deferred, and then refreshes
        /// the UI.
        /// </summary>
        private void gridLookUpEditAdd_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
        {
            // A null value means the popup closed without a pick, so nothing is created and the
            // grid is not refreshed either.
            if (e.Value != null)
            {
                // The lookup's value is cast directly to Attribute. Later code reads and changes
                // this same object, in particular its DefaultValue counter and its
                // AttributeOptions.
                Attribute lAttribute = (Attribute)e.Value;
                // Shared parse target for the Incremental counter in every case except TaskItem,
                // which uses its own local for the same steps.
                int lId;
                // This variable starts as the focused row and is overwritten by each value
                // created, so it ends as the last new value. If nothing is created (no ids, or the
                // user declined every dialog), it stays the row that was focused, and that row is
                // refocused at the end.
                AttributeValue lAttributeValue = (AttributeValue)gridViewAttributes.GetFocusedRow();

                // All inserts and soft deletes are queued on this context. It is disposed at the
                // end of the block whether or not SaveChanges ran.
                using (var lContext = CurrentState.GetDefaultEntities(false))
                {
                    // With automatic change detection off, property changes on entities this
                    // context already tracks are not noticed on their own. That is why the
                    // soft-delete paths flag IsDeleted as modified by hand.
                    lContext.Configuration.AutoDetectChangesEnabled = false;
                    if(lAttribute.AttributeDataType == AttributeDataType.DateTime)
                    {
                        DateTime lDate = DateTime.Now;
                        lDate = lDate.Date;
                        lDate.ToString();
                    }

                    // This records where the new entries begin in AttributeValues, so the
                    // option-linking loop below visits only values added by this call. Example:
                    // with 5 entries before and 3 ids, it checks indices 5, 6 and 7.
                    int lCountBefore = AttributeValues.Count;
                    // Every case follows the same pattern and differs only in entity type, DbSet
                    // and key property. A collection type with no case here adds nothing, and the
                    // code goes straight on to the try block.
                    switch (_currentCollection.IsType)
                    {
                        case AttributeValueCollectionType.Folder:
                            // One value per id. An empty id list adds nothing for this type.
                            foreach (int pId in _currentCollection.IDs)
                            {
                                // The Attribute navigation is loaded through lContext, with its
                                // options, so the graph added below points to an entity this
                                // context already tracks rather than to the lookup's object. The
                                // query runs once per id.
                                FolderAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    FolderID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // For Incremental, the value takes the current counter and then
                                // the in-memory counter is raised by one. Example: DefaultValue
                                // "7" with three ids gives values "7", "8", "9" and leaves
                                // DefaultValue at "10". If the text is not an int, every value
                                // gets the same text and the counter stays put.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    // Other data types take the default text unchanged. List-like
                                    // types are linked to an option after the switch.
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // The value goes into the collection, is queued for insert in the
                                // context, and is added to the list the grid shows. All three must
                                // happen for the value to appear in the grid and be saved.
                                _currentCollection.Add(lNewValue);
                                lContext.FolderAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                // The last value created here is the one refocused after the
                                // refresh.
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // Same pattern as Folder, keyed by ImageID.
                        case AttributeValueCollectionType.Image:
                            foreach (int pId in _currentCollection.IDs)
                            {
                                // Created with the same fields as in the Folder case, except that
                                // the owner key is ImageID.
                                ImageAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    ImageID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // Same counter handling as Folder: the value takes the current
                                // number and the counter is then raised.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Registered the same three ways as in the Folder case.
                                _currentCollection.Add(lNewValue);
                                lContext.ImageAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // Same pattern, keyed by ImageCollectionID.
                        case AttributeValueCollectionType.ImageCollection:

                            foreach (int pId in _currentCollection.IDs)
                            {
                                ImageCollectionAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    ImageCollectionID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // Incremental values again consume and advance the shared counter
                                // on lAttribute, so numbering carries on across all ids.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Added to the collection, the context and the displayed list.
                                _currentCollection.Add(lNewValue);
                                lContext.ImageCollectionAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // Same pattern, keyed by PlanID.
                        case AttributeValueCollectionType.Plan:
                            foreach (int pId in _currentCollection.IDs)
                            {
                                PlanAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    PlanID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // Counter handling matches the other simple cases.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Registered the same three ways.
                                _currentCollection.Add(lNewValue);
                                lContext.PlanAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // Same pattern, keyed by PlanCollectionID.
                        case AttributeValueCollectionType.PlanCollection:

                            foreach (int pId in _currentCollection.IDs)
                            {
                                PlanCollectionAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    PlanCollectionID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // Counter handling matches the other simple cases.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Registered the same three ways.
                                _currentCollection.Add(lNewValue);
                                lContext.PlanCollectionAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // Same pattern, keyed by ProjectID.
                        case AttributeValueCollectionType.Project:

                            foreach (int pId in _currentCollection.IDs)
                            {
                                ProjectAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    ProjectID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // Counter handling matches the other simple cases.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Registered the same three ways.
                                _currentCollection.Add(lNewValue);
                                lContext.ProjectAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // Same pattern, keyed by ReportCollectionID.
                        case AttributeValueCollectionType.ReportCollection:

                            foreach (int pId in _currentCollection.IDs)
                            {
                                ReportCollectionAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    ReportCollectionID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // Counter handling matches the other simple cases.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Registered the same three ways.
                                _currentCollection.Add(lNewValue);
                                lContext.ReportCollectionAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // The meaning of each id depends on the collection's ProjectID. When it is
                        // 0, the id is a company id and the value applies to the company as a
                        // whole. Otherwise the id is a CompanyProjectDataID and the value applies
                        // to that company's data inside the project.
                        case AttributeValueCollectionType.Company:

                            foreach (int pId in _currentCollection.IDs)
                            {
                                // The owner key is not set in the initializer, because which key
                                // gets set depends on the ProjectID branch below.
                                CompanyAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };



                                // Company-wide mode checks for existing project-level values of
                                // this attribute before adding one.
                                if (_currentCollection.ProjectID == 0)
                                {
                                    // Set first, because the conflict check below compares against
                                    // this CompanyID.
                                    lNewValue.CompanyID = pId;

                                    if(lNewValue.CompanyProjectDataID == null)
                                    {
                                        // Loads every company value of this attribute, for all
                                        // companies, with the Attribute and project data
                                        // navigations included, so the summary text can read
                                        // project and company names. Filtering by company happens
                                        // in memory below.
                                        var lCAttrs = lContext.CompanyAttributeValues.Where(s => s.AttributeID == lNewValue.AttributeID).Include("Attribute").Include("CompanyProjectData.Project").ToList();

                                        List<CompanyAttributeValue> lCompanyAttr = new List<CompanyAttributeValue>();
                                        string lCompanyAttrInfo = "";

                                        // Keeps only values tied to project data and owned by the
                                        // same company as the new value, and builds one summary
                                        // line for each.
                                        foreach (var cAttr in lCAttrs) // If this is set for every project, inform the user.
                                        {
                                            if (cAttr.CompanyProjectDataID != null)
                                            {
                                                // A separate lookup of the project data row is run
                                                // for each candidate to compare its CompanyID with
                                                // the new value's company.
                                                if (lContext.CompanyProjectData.FirstOrDefault(s => s.CompanyProjectDataID == cAttr.CompanyProjectDataID).CompanyID == lNewValue.CompanyID)
                                                {
                                                    lCompanyAttr.Add(cAttr);
                                                    // One line per conflict, in the form: project -
                                                    // attribute - company - "value".
                                                    lCompanyAttrInfo += string.Format("{0} - {1} - {2} - \"{3}\"\n", cAttr.CompanyProjectData.Project.ProjectLong, cAttr.Attribute.AttributeComplete, cAttr.CompanyProjectData.CompanyLong, cAttr.Value);
                                                }
                                            }
                                        }

                                        // Starts as Yes, so that with no conflicts the value is
                                        // added without asking.
                                        DialogResult Result = DialogResult.Yes;

                                        // The dialog appears only when this company already has
                                        // values of this attribute set at project level.
                                        if (lCompanyAttr.Any())
                                        {
                                            // A Yes/No dialog lists the conflicting project
                                            // values, framed by two localized question texts.
                                            Result = MessageDialog.Show(string.Format("{0}\n\n{1}\n{2}", ProLocalization.resMan.GetString("QuestAttributeValueInProjects_1"), lCompanyAttrInfo, ProLocalization.resMan.GetString("QuestAttributeValueInProjects_2")), ProLocalization.resMan.GetString("DeleteAttributeValueInProject"), System.Windows.Forms.MessageBoxButtons.YesNo, MessageDialogIcon.Information);

                                            // Yes soft-deletes every listed project-level value
                                            // and then adds the company-wide one. No skips this
                                            // company entirely, and the loop moves on to the next
                                            // id.
                                            if (Result == DialogResult.Yes)
                                            {
                                                foreach (CompanyAttributeValue lCompanyAttribute in lCompanyAttr)
                                                {
                                                    // Find first checks the entities this context
                                                    // already tracks, and the query above loaded these
                                                    // values through the same context. The null check
                                                    // covers a value that cannot be found.
                                                    var lCompanyAttributeInDb = lContext.CompanyAttributeValues.Find(lCompanyAttribute.CompanyAttributeValueID);

                                                    if (lCompanyAttributeInDb != null)
                                                    {
                                                        lCompanyAttributeInDb.IsDeleted = true;
                                                        // The flag is marked modified explicitly because
                                                        // change detection is switched off, and SaveChanges
                                                        // would otherwise not write the change.
                                                        lContext.Entry(lCompanyAttributeInDb).Property(p => p.IsDeleted).IsModified = true;
                                                    }

                                                    // The in-memory entry from the query list is flagged
                                                    // as well.
                                                    lCompanyAttribute.IsDeleted = true;
                                                }
                                            }
                                        }

                                        // Reached both without conflicts (default Yes) and after
                                        // confirmation. On No, no value is created and
                                        // lAttributeValue keeps its previous target.
                                        if (Result == DialogResult.Yes)
                                        {
                                            // Counter handling is the same as in the simple cases.
                                            if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                            {
                                                lNewValue.Value = lAttribute.DefaultValue;

                                                if (int.TryParse(lAttribute.DefaultValue, out lId))
                                                {
                                                    lId++;
                                                    lAttribute.DefaultValue = Convert.ToString(lId);
                                                }
                                            }
                                            else
                                            {
                                                lNewValue.Value = lAttribute.DefaultValue;
                                            }
                                            // Registered the same three ways as the other cases.
                                            _currentCollection.Add(lNewValue);
                                            lContext.CompanyAttributeValues.Add(lNewValue);
                                            AttributeValues.Add(lNewValue);
                                            lAttributeValue = lNewValue;
                                        }
                                    }
                                }
                                else
                                {
                                    // Project mode: the id names a company's project data row, and
                                    // no conflict check is made.
                                    lNewValue.CompanyProjectDataID = pId;

                                    // Counter handling is the same as in the simple cases.
                                    if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        lNewValue.Value = lAttribute.DefaultValue;

                                        if (int.TryParse(lAttribute.DefaultValue, out lId))
                                        {
                                            lId++;
                                            lAttribute.DefaultValue = Convert.ToString(lId);
                                        }
                                    }
                                    else
                                    {
                                        lNewValue.Value = lAttribute.DefaultValue;
                                    }
                                    // Registered the same three ways.
                                    _currentCollection.Add(lNewValue);
                                    lContext.CompanyAttributeValues.Add(lNewValue);
                                    AttributeValues.Add(lNewValue);
                                    lAttributeValue = lNewValue;
                                }
                            }
                            break;
                        // Mirrors the Company case for employees, with one difference: the dialog
                        // uses OK/Cancel, and OK plays the role of Yes.
                        case AttributeValueCollectionType.Employee:
                            foreach (int pId in _currentCollection.IDs)
                            {
                                // The owner key is set later, depending on the ProjectID branch.
                                EmployeeAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };



                                // When ProjectID is 0 the id is an EmployeeID. Otherwise it is an
                                // EmployeeProjectDataID.
                                if (_currentCollection.ProjectID == 0)
                                {
                                    // Set first, because the conflict filter compares against it.
                                    lNewValue.EmployeeID = pId;

                                    // Loads every employee value of this attribute, with the
                                    // Attribute and project navigations included for the summary
                                    // text. Filtering by employee happens in memory below.
                                    var lCAttrs = lContext.EmployeeAttributeValues.Where(s => s.AttributeID == lNewValue.AttributeID).Include("Attribute").Include("EmployeeProjectData.Project").ToList();

                                    List<EmployeeAttributeValue> lEmployeeAttr = new List<EmployeeAttributeValue>();
                                    string lEmployeeAttrInfo = "";

                                    // Keeps project-level values that belong to this same
                                    // employee.
                                    foreach (var cAttr in lCAttrs) // If this is set for every project, inform the user.
                                    {
                                        if (cAttr.EmployeeProjectDataID != null)
                                        {
                                            // A lookup of the project data row is run for each
                                            // candidate to compare its EmployeeID.
                                            if (lContext.EmployeeProjectData.FirstOrDefault(s => s.EmployeeProjectDataID == cAttr.EmployeeProjectDataID).EmployeeID == lNewValue.EmployeeID)
                                            {
                                                lEmployeeAttr.Add(cAttr);
                                                // One line per conflict, in the form: project -
                                                // attribute - short name and last name - "value".
                                                lEmployeeAttrInfo += string.Format("{0} - {1} - {2} {3} - \"{4}\"\n", cAttr.EmployeeProjectData.Project.ProjectLong, cAttr.Attribute.AttributeComplete, cAttr.EmployeeProjectData.EmployeeShort, cAttr.EmployeeProjectData.EmployeeLastName, cAttr.Value);
                                            }
                                        }
                                    }

                                    // Starts as OK, so that with no conflicts the value is added
                                    // without a prompt.
                                    DialogResult Result = DialogResult.OK;

                                    if (lEmployeeAttr.Any())
                                    {
                                        // An OK/Cancel dialog with the same localized texts as the
                                        // company case.
                                        Result = MessageDialog.Show(string.Format("{0}\n\n{1}\n{2}", ProLocalization.resMan.GetString("QuestAttributeValueInProjects_1"), lEmployeeAttrInfo, ProLocalization.resMan.GetString("QuestAttributeValueInProjects_2")), ProLocalization.resMan.GetString("DeleteAttributeValueInProject"), System.Windows.Forms.MessageBoxButtons.OKCancel, MessageDialogIcon.Information);

                                        // OK soft-deletes the listed project values. Cancel leaves
                                        // them as they are and creates nothing for this employee.
                                        if (Result == DialogResult.OK)
                                        {
                                            foreach (EmployeeAttributeValue lEmployeeAttribute in lEmployeeAttr)
                                            {
                                                // Returns the tracked instance if the query above
                                                // already loaded it into this context.
                                                var lEmployeeAttributeInDb = lContext.EmployeeAttributeValues.Find(lEmployeeAttribute.EmployeeAttributeValueID);

                                                if (lEmployeeAttributeInDb != null)
                                                {
                                                    lEmployeeAttributeInDb.IsDeleted = true;
                                                    // The flag is marked modified explicitly because
                                                    // automatic change detection is off.
                                                    lContext.Entry(lEmployeeAttributeInDb).Property(p => p.IsDeleted).IsModified = true;
                                                }

                                                // The loaded entry is flagged in memory as well.
                                                lEmployeeAttribute.IsDeleted = true;
                                            }
                                        }
                                    }

                                    // Reached both without conflicts and after OK.
                                    if (Result == DialogResult.OK)
                                    {
                                        // Counter handling is the same as in the simple cases.
                                        if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                        {
                                            lNewValue.Value = lAttribute.DefaultValue;

                                            if (int.TryParse(lAttribute.DefaultValue, out lId))
                                            {
                                                lId++;
                                                lAttribute.DefaultValue = Convert.ToString(lId);
                                            }
                                        }
                                        else
                                        {
                                            lNewValue.Value = lAttribute.DefaultValue;
                                        }
                                        // Registered the same three ways.
                                        _currentCollection.Add(lNewValue);
                                        lContext.EmployeeAttributeValues.Add(lNewValue);
                                        AttributeValues.Add(lNewValue);
                                        lAttributeValue = lNewValue;
                                    }
                                }
                                else
                                {
                                    // Project mode: the id names an employee's project data row,
                                    // with no conflict check.
                                    lNewValue.EmployeeProjectDataID = pId;

                                    // Counter handling is the same as in the simple cases.
                                    if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                    {
                                        lNewValue.Value = lAttribute.DefaultValue;

                                        if (int.TryParse(lAttribute.DefaultValue, out lId))
                                        {
                                            lId++;
                                            lAttribute.DefaultValue = Convert.ToString(lId);
                                        }
                                    }
                                    else
                                    {
                                        lNewValue.Value = lAttribute.DefaultValue;
                                    }
                                    // Registered the same three ways.
                                    _currentCollection.Add(lNewValue);
                                    lContext.EmployeeAttributeValues.Add(lNewValue);
                                    AttributeValues.Add(lNewValue);
                                    lAttributeValue = lNewValue;
                                }
                            }
                            break;
                        // Same pattern, keyed by QRCodeID.
                        case AttributeValueCollectionType.QRCode:

                            foreach (int pId in _currentCollection.IDs)
                            {
                                QRCodeAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    QRCodeID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // Counter handling matches the other simple cases.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Registered the same three ways.
                                _currentCollection.Add(lNewValue);
                                lContext.QRCodeAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // Same pattern, keyed by ReportID.
                        case AttributeValueCollectionType.Report:

                            foreach (int pId in _currentCollection.IDs)
                            {
                                ReportAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    ReportID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // Counter handling matches the other simple cases.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Registered the same three ways.
                                _currentCollection.Add(lNewValue);
                                lContext.ReportAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // Same pattern, keyed by ReportItemID.
                        case AttributeValueCollectionType.ReportItem:

                            foreach (int pId in _currentCollection.IDs)
                            {
                                ReportItemAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    ReportItemID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                // Counter handling matches the other simple cases.
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    if (int.TryParse(lAttribute.DefaultValue, out lId))
                                    {
                                        lId++;
                                        lAttribute.DefaultValue = Convert.ToString(lId);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Registered the same three ways.
                                _currentCollection.Add(lNewValue);
                                lContext.ReportItemAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                        // Same pattern, keyed by TaskItemID.
                        case AttributeValueCollectionType.TaskItem:

                            foreach (int pId in _currentCollection.IDs)
                            {
                                TaskItemAttributeValue lNewValue = new()
                                {
                                    AttributeID = lAttribute.AttributeID,
                                    Attribute = lContext.Attributes.Where(a => a.AttributeID == lAttribute.AttributeID).Include(a => a.AttributeOptions).FirstOrDefault(),
                                    TaskItemID = pId,
                                    CreatedByID = _userId,
                                    CreationDate = DateTime.Now
                                };
                                if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;

                                    // A local replaces lId here. The effect on DefaultValue is the
                                    // same as in the other cases.
                                    if (int.TryParse(lAttribute.DefaultValue, out int lTemp))
                                    {
                                        lTemp++;
                                        lAttribute.DefaultValue = Convert.ToString(lTemp);
                                    }
                                }
                                else
                                {
                                    lNewValue.Value = lAttribute.DefaultValue;
                                }
                                // Registered the same three ways.
                                _currentCollection.Add(lNewValue);
                                lContext.TaskItemAttributeValues.Add(lNewValue);
                                AttributeValues.Add(lNewValue);
                                lAttributeValue = lNewValue;
                            }
                            break;
                    }

                    // Any exception in option linking, counter persistence or the main save is
                    // logged and shown. The refresh after this block still runs, and the new
                    // values stay in memory.
                    try
                    {
                        // For list-like types, the default text is treated as an option id. It is
                        // linked only if one of the attribute's options has that id. Example:
                        // Value "12" with an option 12 gives AttributeOptionID 12. Value "abc", or
                        // "99" with no option 99, gives null.
                        if ((lAttribute.AttributeDataType == AttributeDataType.EditableList) || (lAttribute.AttributeDataType == AttributeDataType.List) || (lAttribute.AttributeDataType == AttributeDataType.Pair))
                        {
                            // Only entries appended by this call are visited, starting at the
                            // count taken before the switch.
                            for (int lAddedIndex = lCountBefore; lAddedIndex < AttributeValues.Count; lAddedIndex++)
                            {
                                AttributeValue lAddedValue = (AttributeValue)AttributeValues[lAddedIndex];
                                if (int.TryParse(lAddedValue.Value, out int lOptionId) && lAttribute.AttributeOptions.Any(s => s.AttributeOptionID == lOptionId))
                                {
                                    lAddedValue.AttributeOptionID = lOptionId;
                                }
                                else
                                {
                                    lAddedValue.AttributeOptionID = null;
                                }
                            }
                        }

                        // The advanced counter is written through a separate context that loads a
                        // fresh copy of the attribute. This saves only that attribute's
                        // DefaultValue, and it happens before the main save and also when saving
                        // is deferred.
                        if (lAttribute.AttributeDataType == AttributeDataType.Incremental)
                        {
                            using (var lContext2 = CurrentState.GetDefaultEntities(false))
                            {
                                var lAttributeTmp = lContext2.Attributes.Find(lAttribute.AttributeID);
                                if (lAttributeTmp != null)
                                {
                                    // Copies the counter as it stands after all the increments
                                    // above, for example "10" after three values starting at "7".
                                    lAttributeTmp.DefaultValue = lAttribute.DefaultValue;
                                    lContext2.SaveChanges();
                                }
                            }
                        }

                        // When saving is deferred, lContext is disposed with its queued inserts
                        // and soft deletes unsaved. The new values then exist only in
                        // _currentCollection and AttributeValues.
                        if (!_doNotSaveImmediatly)
                        {
                            lContext.SaveChanges();
                            // The success notice is shown only after SaveChanges returns without
                            // throwing.
                            MessageNotify.Show(ProLocalization.resMan.GetString("NotificSavingSuccessful"), NotifyType.Information, this);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged, and the same message is then shown
                        // to the user in a warning dialog.
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "AttributeCollectionEditorForm.dropDownListAdd_Click(object sender, EventArgs e)", ex.Message);
                        MessageDialog.Show(ex.Message, this.Text, System.Windows.Forms.MessageBoxButtons.OK, MessageDialogIcon.Warning);
                    }

                }

                // Runs after the context is disposed, whether or not saving succeeded, so the grid
                // reflects the in-memory list.
                RefreshAttributeGrid();
                // Rebuilds the lookup's choices after values were added.
                PopulateGridLookUpEditAdd();
                // Looks up the grid row of the last created value, or of the originally focused
                // value if none was created, and focuses it.
                int lIndex = gridViewAttributes.FindRow(lAttributeValue);
                gridViewAttributes.FocusedRowHandle = lIndex;
                // Loads that same value into the editor so it matches the focused row.
                SetValues(lAttributeValue);
                popUp_CloseUp();
            }
        }
    }
}
