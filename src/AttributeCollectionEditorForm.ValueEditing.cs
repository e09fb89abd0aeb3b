/*
 * Edits attribute values in the grid of AttributeCollectionEditorForm. Each type-specific editor
 * (check box, lookup, date, spin, memo, text, rich text) turns its content into a string and
 * passes it to EditValue, on change or on leave. EditValue writes that string to the focused
 * AttributeValue, to the matching entries of _currentCollection and to the database entity for the
 * collection's kind; it can first add a new list option. It then refreshes the grid and reloads
 * the editors through SetValues. Other grid handlers grey out and block editing of some rows,
 * italicize rows whose attribute has no ProjectID, relabel ProjectID groups, swap delete-cell
 * editors and size the add-attribute popup. The fields _settingValues, _doNotSaveImmediatly and
 * _userId are shared with the rest of the class and decide whether a write happens, whether it is
 * saved at once and which user is recorded as the modifier.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraTab;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Gartetix.GartetixX.Controls;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Localization;
using System.Data.Entity;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Gartetix.GartetixX.Data
{
    public partial class AttributeCollectionEditorForm : XtraForm
    {
        #region Methods

        private int checkIncrementalAppearance(int aAttributeID, int ProjectID)
        {
            int appearInIncremental = 0;
            return appearInIncremental;
        }

        //Mirrors the state of the check edit in the attribute cells for property Boolean
        private void checkEditAttributeValue_CheckedChanged(object sender, EventArgs e)
        {
            // The stored value is the text form of the bool, "True" or "False", as bool.ToString
            // produces it.
            var value = sender as CheckEdit;
            this.EditValue(value.Checked.ToString());
        }

        //If the a value is selected in the combobox lookup for property ComboList
        private void lookUpEditAttributeValue_Leave(object sender, EventArgs e)
        {
            var value = sender as LookUpEdit;
            // Leaving the lookup with no selection writes nothing, so the row keeps its previous
            // value. A selection is stored as the option's numeric ID in text form, which
            // EditValue also copies into AttributeOptionID for EditableList, Undefined and Pair
            // attributes.
            if (value.EditValue != null)
            {
                this.EditValue(((AttributeOption)value.EditValue).AttributeOptionID.ToString());
            }
        }

        //Sets the value after datetime editors change for Datetime attributes
        private void dateEditAttributeValue_EditValueChanged(object sender, EventArgs e)
        {
            var value = sender as DateEdit;
            // As with the lookup, clearing the date writes nothing. A set date is turned into its
            // stored string form by Attribute.ConvertAttributeDateToValue rather than by
            // DateTime.ToString.
            if (value.EditValue != null)
            {
                DateTime lDate = (DateTime)value.EditValue;
                this.EditValue(Attribute.ConvertAttributeDateToValue(lDate));
            }
        }

        //Sets the value after spinedit changes for integers and doubles
        private void spinEditAttributeValue_Leave(object sender, EventArgs e)
        {
            var value = sender as SpinEdit;
            // This runs on Leave, not on every spin step, so one database write is made per visit
            // to the editor.
            this.EditValue(value.EditValue.ToString());
        }

        //Mirrors the state of the memo edit in the attribute cells for property LongText
        private void memoEditAttributeValue_Leave(object sender, EventArgs e)
        {
            var value = sender as MemoEdit;
            // The memo text is taken as it stands, so leaving an emptied memo stores an empty
            // string.
            this.EditValue(value.Text);
        }

        //Mirrors the state of the text edit in the attribute cells for property String
        private void textEditAttributeValue_Leave(object sender, EventArgs e)
        {
            var value = sender as TextEdit;
            // The text is taken as typed with no trimming, and an emptied box stores an empty
            // string.
            this.EditValue(value.Text);
        }

        // Sets the databound row Value field to the selected value
        private void EditValue(string aValue, bool aExtendList = false)
        {
            var lValue = aValue;
            // Writes are skipped while _settingValues is true and when the grid has no focused
            // row. Both the in-memory update and the database update sit inside this guard.
            if (!_settingValues && gridViewAttributes.GetFocusedRow() != null)
            {
                // The focused row's handle is kept so the same row can be selected again after
                // RefreshData reloads the view at the end.
                int rowHandle = gridViewAttributes.GetRowHandle(gridViewAttributes.GetFocusedDataSourceRowIndex());
                var av = (AttributeValue)gridViewAttributes.GetFocusedRow();
                // The focused object is changed in memory first, so the grid shows the new text
                // even when the database save below is skipped or fails.
                av.Value = lValue;
                // This query is deferred: it runs each time a case below loops over it. It yields
                // every entry of _currentCollection with the focused row's AttributeValueID, so
                // all entries sharing that ID are updated together.
                IEnumerable<AttributeValue> rows = _currentCollection.Where(i => i.AttributeValueID == av.AttributeValueID);
                // A new context is opened for each edit and disposed at the end of the block, so
                // nothing tracked here outlives the call.
                using (var dbContext = CurrentState.GetDefaultEntities(false))
                {
                    // Automatic change detection is off, so edited entities are saved only because
                    // each case below sets their entry state to Modified.
                    dbContext.Configuration.AutoDetectChangesEnabled = false;
                    // The attribute is loaded together with its options because both the list
                    // extension and the option-ID check below search attrib.AttributeOptions.
                    var attrib = dbContext.Attributes.Include(s => s.AttributeOptions).FirstOrDefault(i => i.AttributeID == av.AttributeID);
                    // The list extension path is reached from simpleButtonAddListEntry_Click. The
                    // typed text becomes a new option of this attribute and is saved at once,
                    // whatever _doNotSaveImmediatly says, so the database can assign its ID. A
                    // failed save is only logged, and the method continues.
                    if (aExtendList)
                    {
                        dbContext.AttributeOptions.Add(new AttributeOption
                        {
                            AttributeOptionShort = lValue,
                            AttributeID = av.AttributeID,
                            CreationDate = DateTime.Now,
                            CreatedByID = _userId
                        });
                        try
                        {
                            dbContext.SaveChanges();
                        }
                        catch (Exception ex)
                        {
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "AttributeCollectionEditorForm.EditValue(String avalue, bool extendList = false)", ex.Message);
                        }
                        // The input box is cleared whether or not the option save succeeded.
                        this.textEditExpandValuesList.Text = null;
                        av.Attribute = attrib;
                        attrib.LastModifiedDate = DateTime.Now;
                        // The option is looked up again by its text, and its ID replaces lValue,
                        // so the value row stores the ID and not the text. For example, adding
                        // "Steel" that receives ID 42 turns lValue into "42". If several options
                        // share that text, FirstOrDefault takes the first one in the collection.
                        var option = attrib.AttributeOptions.FirstOrDefault(a => a.AttributeOptionShort == lValue);
                        var optionID = option.AttributeOptionID;
                        lValue = optionID.ToString();
                    }
                    // For these three data types, Value holds an option ID as text.
                    // AttributeOptionID is set only when the text parses as an int and names one
                    // of this attribute's options. For example, "17" with option 17 present sets
                    // 17, while "abc" or an unknown "99" sets null. Other data types leave
                    // AttributeOptionID as it was.
                    if (attrib.AttributeDataType == AttributeDataType.EditableList || attrib.AttributeDataType == AttributeDataType.Undefined ||
                      attrib.AttributeDataType == AttributeDataType.Pair)                         // Value = AttributeOptionID
                    {
                        int lOptionId;
                        if (int.TryParse(lValue, out lOptionId) && attrib.AttributeOptions.Any(s => s.AttributeOptionID == lOptionId))
                        {
                            av.AttributeOptionID = lOptionId;
                        }
                        else
                        {
                            av.AttributeOptionID = null;
                        }
                    }
                    // Each case maps the collection kind to its own entity set and key, then
                    // repeats the same steps for every matching entry. It loads the stored entity,
                    // copies the value, the modifying user and the time, mirrors the value onto
                    // the in-memory entry and marks the entity Modified. Kinds without a case get
                    // no entity update.
                    switch (_currentCollection.IsType)
                    {
                        case AttributeValueCollectionType.Folder:
                            // The cast to the case's subclass requires every entry of
                            // _currentCollection to be of the type that IsType names.
                            foreach (var updateRow in rows)
                            {
                                var av1 = dbContext.FolderAttributeValues.Find(((FolderAttributeValue)updateRow).FolderAttributeValueID);
                                // Find returns null when no row with that key exists, for example
                                // a value not yet stored. Such entries get no database update and
                                // no mirrored value here.
                                if (av1 != null)
                                {
                                    av1.Value = lValue;
                                    av1.LastModifiedByID = _userId;
                                    av1.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    // Setting the state is what makes SaveChanges write this
                                    // entity, since change detection is off.
                                    dbContext.Entry(av1).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.Image:
                            foreach (var updateRow in rows)
                            {
                                var av2 = dbContext.ImageAttributeValues.Find(((ImageAttributeValue)updateRow).ImageAttributeValueID);
                                if (av2 != null)
                                {
                                    av2.Value = lValue;
                                    av2.LastModifiedByID = _userId;
                                    av2.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av2).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.ImageCollection:
                            foreach (var updateRow in rows)
                            {
                                var av2 = dbContext.ImageCollectionAttributeValues.Find(((ImageCollectionAttributeValue)updateRow).ImageCollectionAttributeValueID);
                                if (av2 != null)
                                {
                                    av2.Value = lValue;
                                    av2.LastModifiedByID = _userId;
                                    av2.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av2).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.Plan:
                            foreach (var updateRow in rows)
                            {
                                var av3 = dbContext.PlanAttributeValues.Find(((PlanAttributeValue)updateRow).PlanAttributeValueID);
                                if (av3 != null)
                                {
                                    av3.Value = lValue;
                                    av3.LastModifiedByID = _userId;
                                    av3.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av3).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.PlanCollection:
                            foreach (var updateRow in rows)
                            {
                                var av4 = dbContext.PlanCollectionAttributeValues.Find(((PlanCollectionAttributeValue)updateRow).PlanCollectionAttributeValueID);
                                if (av4 != null)
                                {
                                    av4.Value = lValue;
                                    av4.LastModifiedByID = _userId;
                                    av4.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av4).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.Project:
                            foreach (var updateRow in rows)
                            {
                                var av5 = dbContext.ProjectAttributeValues.Find(((ProjectAttributeValue)updateRow).ProjectAttributeValueID);
                                if (av5 != null)
                                {
                                    av5.Value = lValue;
                                    av5.LastModifiedByID = _userId;
                                    av5.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av5).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.ReportCollection:
                            foreach (var updateRow in rows)
                            {
                                var av6 = dbContext.ReportCollectionAttributeValues.Find(((ReportCollectionAttributeValue)updateRow).ReportCollectionAttributeValueID);
                                if (av6 != null)
                                {
                                    av6.Value = lValue;
                                    av6.LastModifiedByID = _userId;
                                    av6.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av6).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.Company:
                            foreach (var updateRow in rows)
                            {
                                var av7 = dbContext.CompanyAttributeValues.Find(((CompanyAttributeValue)updateRow).CompanyAttributeValueID);
                                if (av7 != null)
                                {
                                    av7.Value = lValue;
                                    av7.LastModifiedByID = _userId;
                                    av7.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av7).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.Employee:
                            foreach (var updateRow in rows)
                            {
                                var av8 = dbContext.EmployeeAttributeValues.Find(((EmployeeAttributeValue)updateRow).EmployeeAttributeValueID);
                                if (av8 != null)
                                {
                                    av8.Value = lValue;
                                    av8.LastModifiedByID = _userId;
                                    av8.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av8).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.QRCode:
                            foreach (var updateRow in rows)
                            {
                                var av9 = dbContext.QRCodeAttributeValues.Find(((QRCodeAttributeValue)updateRow).QRCodeAttributeValueID);
                                if (av9 != null)
                                {
                                    av9.Value = lValue;
                                    av9.LastModifiedByID = _userId;
                                    av9.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av9).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.Report:
                            foreach (var updateRow in rows)
                            {
                                var av10 = dbContext.ReportAttributeValues.Find(((ReportAttributeValue)updateRow).ReportAttributeValueID);
                                if (av10 != null)
                                {
                                    av10.Value = lValue;
                                    av10.LastModifiedByID = _userId;
                                    av10.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av10).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.ReportItem:
                            foreach (var updateRow in rows)
                            {
                                var av11 = dbContext.ReportItemAttributeValues.Find(((ReportItemAttributeValue)updateRow).ReportItemAttributeValueID);
                                if (av11 != null)
                                {
                                    av11.Value = lValue;
                                    av11.LastModifiedByID = _userId;
                                    av11.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av11).State = EntityState.Modified;
                                }
                            }
                            break;
                        case AttributeValueCollectionType.TaskItem:
                            foreach (var updateRow in rows)
                            {
                                var av12 = dbContext.TaskItemAttributeValues.Find(((TaskItemAttributeValue)updateRow).TaskItemAttributeValueID);
                                if (av12 != null)
                                {
                                    av12.Value = lValue;
                                    av12.LastModifiedByID = _userId;
                                    av12.LastModifiedDate = DateTime.Now;
                                    updateRow.Value = lValue;
                                    dbContext.Entry(av12).State = EntityState.Modified;
                                }
                            }
                            break;
                    }
                    try
                    {
                        // When _doNotSaveImmediatly is set, SaveChanges is skipped and the changes
                        // tracked by this context are dropped when it is disposed. Only the
                        // in-memory rows keep the new value.
                        if (!_doNotSaveImmediatly)
                        {
                            dbContext.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed save is logged and shown as a warning, and the in-memory values
                        // changed above are not rolled back.
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.Error, "AttributeCollectionEditorForm.EditValue(String avalue, bool extendList = false)", ex.Message);
                        Gartetix.GartetixX.Message.MessageDialog.Show(ex.Message, this.Text, MessageBoxButtons.OK, Gartetix.GartetixX.Message.MessageDialogIcon.Warning);
                    }
                }
                // The grid is refreshed, the remembered row is selected again, and the editors are
                // reloaded from the focused row through SetValues.
                gridViewAttributes.RefreshData();
                gridViewAttributes.SelectRow(rowHandle);
                this.SetValues((AttributeValue)gridViewAttributes.GetFocusedRow());
            }
        }

        private void simpleButtonAddListEntry_Click(object sender, EventArgs e)
        {
            // Empty or whitespace-only input is ignored. Otherwise the text goes to EditValue with
            // list extension on, which adds it as a new option and stores that option's ID.
            if (!String.IsNullOrWhiteSpace(this.textEditExpandValuesList.Text))
            {
                this.EditValue(this.textEditExpandValuesList.Text, true);
            }
        }

        private void gridViewAttributes_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Negative handles belong to group rows and other non-data rows, which keep their
            // default style.
            if (e.RowHandle >= 0)
            {
                AttributeValue dv = ((AttributeValue)gridViewAttributes.GetRow(e.RowHandle));
                // A row is greyed when the collection belongs to a project (ProjectID not 0) and
                // the row is exactly a CompanyAttributeValue with a CompanyID or an
                // EmployeeAttributeValue with an EmployeeID. gridViewAttributes_ShowingEditor uses
                // the same test to block editing. Because GetType() equality is used, subclasses
                // of those types do not match.
                if (dv != null && this._currentCollection.ProjectID != 0 && ((((_currentCollection.IsType == AttributeValueCollectionType.Company) && (dv.GetType() == typeof(CompanyAttributeValue)) && ((CompanyAttributeValue)dv).CompanyID != null) ||
                                                    ((_currentCollection.IsType == AttributeValueCollectionType.Employee) && (dv.GetType() == typeof(EmployeeAttributeValue)) && ((EmployeeAttributeValue)dv).EmployeeID != null))))
                {
                    // get grey colour from skin
                    Color lColour = CommonSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel).Colors[CommonColors.DisabledText];

                    // change colour to grey.
                    e.Appearance.ForeColor = lColour;
                    if (e.Column == this.gridColumnDelete)
                    {
                        // For the delete column, only this painted cell's editor in the current
                        // view info is swapped for the greyed delete button; the column's own
                        // repository item stays unchanged.
                        var teste = ((GridDataRowInfo)((GridViewInfo)((GridView)sender).GetViewInfo()).RowsInfo.FindRow(e.RowHandle));
                        teste.Cells[e.Column].Editor = this.repositoryItemButtonDeleteGreyed;
                    }

                }
                else if (dv != null && dv.Attribute.IsArchived)
                {
                    // Rows of archived attributes get the same grey text but keep the normal
                    // delete button.
                    Color lColour = CommonSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel).Colors[CommonColors.DisabledText];
                    e.Appearance.ForeColor = lColour;
                }
            }
        }


        #region Custom editors

        //When the RTF rich text editor is the editor for the selected attribute
        private void richTextEditor_Leave(object sender, EventArgs e)
        {
            RichTextEditorRibbon rtfEd = null;
            // The exact type check accepts only a RichTextEditorRibbon itself, not a subclass; any
            // other sender is ignored. The stored value is the editor's RTF markup.
            if (sender.GetType() == typeof(RichTextEditorRibbon))
            {
                rtfEd = sender as RichTextEditorRibbon;
            }
            if (rtfEd != null)
            {
                this.EditValue(rtfEd.RtfText);
            }
        }


        private void repositoryItemButtonDelete_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // This runs the same removal as barButtonItemDeleteAttributeValue_ItemClick, for the
            // delete button inside the grid.
            this.RemoveAttributeValue();
        }

        private void gridViewAttributes_ShowingEditor(object sender, CancelEventArgs e)
        {
            GridView lView = sender as GridView;
            // Only data rows of the main attribute view are checked; other views and non-data rows
            // open their editors normally.
            if (lView.FocusedRowHandle >= 0 && lView == gridViewAttributes)
            {
                var dv = (AttributeValue)gridViewAttributes.GetRow(lView.FocusedRowHandle);
                // focused row is inherited from central.
                if (dv.Attribute.IsArchived || ((this._currentCollection.ProjectID != 0) && (((   (_currentCollection.IsType == AttributeValueCollectionType.Company) && (dv.GetType() == typeof(CompanyAttributeValue)) && ((CompanyAttributeValue)dv).CompanyID != null) ||
                                                   ((_currentCollection.IsType == AttributeValueCollectionType.Employee) && (dv.GetType() == typeof(EmployeeAttributeValue)) && ((EmployeeAttributeValue)dv).EmployeeID != null)))))
                {
                    // Cancelling stops the in-place editor from opening, so archived attributes
                    // and owner-linked Company or Employee values in a project collection stay
                    // read-only in the grid, matching their grey text from
                    // gridViewAttributes_RowCellStyle.
                    e.Cancel = true;
                	return;
                }
            }
        }


        #endregion



        // this shows visual indication of inherited from central properties
        private void gridLookUpEditViewAdd_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e)
        {
            GridView view = sender as GridView;
            GridGroupRowInfo groupInfo = e.Info as GridGroupRowInfo;

            // find which column this is based on and change the text appropriately. This hardcodes so that 'true' indicates the attribute is project based
            // and 'false' indicates that this attribute came from central so is not project based.
            if (groupInfo.Column.Name == "gridColumnProjectID" )
            {
                // The group value is cast to bool, so the grouping column must deliver true or
                // false. Only the caption text is replaced, taken from ProLocalization resources;
                // the group row is otherwise drawn as usual.
                if ((bool)view.GetGroupRowValue(e.RowHandle, groupInfo.Column) == false)
                {
                    groupInfo.GroupText = ProLocalization.resMan.GetString("InheritedFromCentral");
                }
                else
                {
                    groupInfo.GroupText = ProLocalization.resMan.GetString("ProjectBased");
                }
            }
        }

        //Highlights project based attribute names in italics.
        private void gridViewAttributes_RowStyle(object sender, RowStyleEventArgs e)
        {
            // Non-data handles and empty rows are skipped, and a row whose attribute is null gets
            // no style.
            if (e.RowHandle > -1 && gridViewAttributes.GetRow(e.RowHandle)!=null )
            {
                var teste = ((AttributeValue)gridViewAttributes.GetRow(e.RowHandle)).Attribute;
                if ( teste != null)
                {
                    // Italics go to rows whose attribute has no ProjectID. HighPriority raises the
                    // precedence of this row appearance.
                    if (!((AttributeValue)gridViewAttributes.GetRow(e.RowHandle)).Attribute.ProjectID.HasValue)
                    {
                        e.HighPriority = true;
                        e.Appearance.FontStyleDelta = FontStyle.Italic;
                    }
                }
            }
        }

        //Highlights project based attribute names in italics in the lookup for new attribute addition.
        private void gridLookUpEditViewAdd_RowStyle(object sender, RowStyleEventArgs e)
        {
            // The same rule as in the attribute grid is applied to Attribute rows of the
            // add-attribute lookup: those without a ProjectID are shown in italics.
            if (e.RowHandle > -1 && gridLookUpEditViewAdd.GetRow(e.RowHandle)!= null && (Attribute) gridLookUpEditViewAdd.GetRow(e.RowHandle)!=null)
            {
                if (!((Attribute)gridLookUpEditViewAdd.GetRow(e.RowHandle)).ProjectID.HasValue)
                {
                    e.HighPriority = true;
                    e.Appearance.FontStyleDelta = FontStyle.Italic;
                }
            }
        }



        private void barButtonItemDeleteAttributeValue_ItemClick(object sender, ItemClickEventArgs e)
        {
            // This bar item runs the same removal as the grid's delete button.
            this.RemoveAttributeValue();
        }


        private void gridViewAttributes_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // In the column header menu, the Best Fit entry is found by its localized caption and
            // removed, so the lookup follows the active grid localizer language.
            if (e.Menu!=null && e.MenuType == GridMenuType.Column)
            {
                var menuItem = ((DXSubMenuItem) e.Menu).Items.AsEnumerable().FirstOrDefault(x=>x.Caption==GridLocalizer.Active.GetLocalizedString(GridStringId.MenuColumnBestFit));
                ((DXSubMenuItem) e.Menu).Items.Remove(menuItem);
            }
            if (e.MenuType == GridMenuType.Row)
            {
                // The row menu depends on the exact type of the focused row. A project-based
                // CompanyAttributeValue whose attribute has no ProjectID, or any
                // EmployeeAttributeValue, gets popupMenuAttributeEditor; other rows get no custom
                // menu.
                var currentCollection = ((GridView) gridControlAttributes.FocusedView).GetFocusedRow();//So we can see if it is Empty attributeValue or not

                if (currentCollection.GetType() == typeof(CompanyAttributeValue))
                {
                    CompanyAttributeValue value = (CompanyAttributeValue)gridViewAttributes.GetFocusedRow();
                    if (value.IsProjectBased)
                    {
                        if (!value.Attribute.ProjectID.HasValue)
                        {
                           
                            // e.Point is relative to the grid control, so it is converted to
                            // screen coordinates before the popup is shown.
                            this.popupMenuAttributeEditor.ShowPopup(this.gridControlAttributes.PointToScreen(e.Point));
                        }
                    }

                }
                else if (currentCollection.GetType() == typeof(EmployeeAttributeValue))
                {
                    this.popupMenuAttributeEditor.ShowPopup(this.gridControlAttributes.PointToScreen(e.Point));
                }
            }
        }

        private void gridLookUpEditAdd_QueryPopUp(object sender, CancelEventArgs e)
        {
            // With no attributes to add, the popup is cancelled and stays closed.
            if(_attributesList.Any())
            {
                var lookUp = sender as GridLookUpEdit;
                // The small minimum size lets the popup shrink to the computed height for short
                // lists.
                lookUp.Properties.PopupFormMinSize = new Size(20, 20);
                var rows = this._attributesList.Count;
                // Height is counted in rows of CalcMinHeight each. From 1 to 7 attributes, each
                // gets one row, plus one row when column headers are visible; 8 or more are capped
                // at 7 rows. For example, 3 attributes with headers give 4 rows, 7 with headers
                // give 8, and 20 give 7. The width follows the add editor.
                var maxRows = 1;
                // 7 rows is maximal but with scroll bar visible.
                if (rows >= 1 && rows < 8)
                {
                    if (lookUp.Properties.View.OptionsView.ShowColumnHeaders)
                    {
                        maxRows = rows + 1;
                    }
                    else
                    {
                        maxRows = rows;
                    }
                }
                else if (rows >= 8)
                {
                    maxRows = 7;
                }
                lookUp.Properties.PopupFormSize = new Size(this.gridLookUpEditAdd.Width, (maxRows) * lookUp.CalcMinHeight());
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void popUp_CloseUp(object sender, CloseUpEventArgs e)
        {
            // This is the event form of popUp_CloseUp; the event arguments are not used.
            this.popUp_CloseUp();
        }

        // Nach dem Schließen eines Werte-Popups (Datum, Liste) oder dem Hinzufügen eines Merkmals: Raster mit den aktuellen Werten neu zeichnen
        private void popUp_CloseUp()
        {
            gridViewAttributes.RefreshData();
        }
        private void gridViewAttributes_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            var av = (AttributeValue)gridViewAttributes.GetRow(e.RowHandle);
            var deleteRowColumn = gridViewAttributes.Columns.ColumnByFieldName("attributeDeleteCell");
            // In the column with field name attributeDeleteCell, rows whose attribute
            // AttributeLong is exactly "Mandatory-ID" get a new read-only check editor in place of
            // the column's normal editor, so no delete button is offered for them. AllowGrayed
            // false keeps it to two states. A new repository item is created on each call.
            if (e.Column == deleteRowColumn)
            {
                if (av.Attribute.AttributeLong == "Mandatory-ID")
                {
                    e.RepositoryItem = new RepositoryItemCheckEdit();
                    var checkEdit = (RepositoryItemCheckEdit)e.RepositoryItem;
                    checkEdit.AllowGrayed = false;
                    ((RepositoryItem)checkEdit).ReadOnly = true;

                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // This follows the designer-style disposal: components is released only on an explicit
            // Dispose, and base.Dispose always runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

    }
}
