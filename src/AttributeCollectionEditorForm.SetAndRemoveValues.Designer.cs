using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using Gartetix.GartetixX.Controls;
using Gartetix.GartetixX.Localization;
using Gartetix.GartetixX.Notify;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.Linq;
using System.Windows.Forms;

namespace Gartetix.GartetixX.Data
{
  public partial class AttributeCollectionEditorForm : XtraForm
  {
    private void SetValues(AttributeValue aValue)
    {
      this._settingValues = true;
      if (aValue != null && aValue.Attribute != null)
      {
        switch (aValue.Attribute.AttributeDataType)
        {
          case AttributeDataType.String:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupString;
            this.textEditAttributeValue.Text = aValue.Value;
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            break;
          case AttributeDataType.Float:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupSpinEdit;
            this.spinEditAttributeValue.Properties.IsFloatValue = true;
            Decimal result1;
            if (Decimal.TryParse(aValue.Value, out result1))
              this.spinEditAttributeValue.Value = result1;
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            break;
          case AttributeDataType.Int64:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupSpinEdit;
            this.spinEditAttributeValue.Properties.IsFloatValue = false;
            long result2;
            if (long.TryParse(aValue.Value, out result2))
              this.spinEditAttributeValue.Value = (Decimal) result2;
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            break;
          case AttributeDataType.Memo:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupMemo;
            this.memoEditAttributeValue.Text = aValue.Value;
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            break;
          case AttributeDataType.Boolean:
            bool result3 = false;
            if (bool.TryParse(aValue.Value, out result3))
              this.checkEditAttributeValue.Checked = result3;
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupBool;
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            break;
          case AttributeDataType.DateTime:
            DateTime result4;
            if (DateTime.TryParse(aValue.Value, out result4))
              this.dateEditAttributeValue.DateTime = result4;
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupFixList;
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            break;
          case AttributeDataType.FixedList:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupEditList;
            List<AttributeOption> attributeOptionList1 = new List<AttributeOption>();
            attributeOptionList1.Add((AttributeOption) null);
            attributeOptionList1.AddRange((IEnumerable<AttributeOption>) aValue.Attribute.AttributeOptions);
            this.lookUpEditAttributeValue.Properties.DataSource = (object) attributeOptionList1;
            this.lookUpEditAttributeValue.Properties.DropDownRows = attributeOptionList1.Count<AttributeOption>();
            this.lookUpEditAttributeValue.Properties.Columns.Clear();
            this.lookUpEditAttributeValue.Properties.Columns.Add(new LookUpColumnInfo()
            {
              FieldName = "AttributeOptionShort",
              SortOrder = DevExpress.Data.ColumnSortOrder.Ascending,
              Caption = ProLocalization.resMan.GetString("Short")
            });
            int result5 = 0;
            Attribute attribute1 = this._attributesList.Where<Attribute>((Func<Attribute, bool>) (a => a.AttributeID == aValue.AttributeID)).FirstOrDefault<Attribute>();
            if (attribute1 != null && int.TryParse(attribute1.DefaultValue, out result5))
              this.lookUpEditAttributeValue.EditValue = (object) aValue.Attribute.AttributeOptions.Where<AttributeOption>((Func<AttributeOption, bool>) (s => s.AttributeOptionID == result5));
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            this.layoutControlItemExpandEditList.Visibility = LayoutVisibility.Never;
            this.layoutControlItemButtonAdd.Visibility = LayoutVisibility.Never;
            int result6 = 0;
            if (!string.IsNullOrWhiteSpace(aValue.Value) && int.TryParse(aValue.Value, out result6))
              this.lookUpEditAttributeValue.EditValue = (object) aValue.Attribute.AttributeOptions.FirstOrDefault<AttributeOption>((Func<AttributeOption, bool>) (x => x.AttributeOptionID == int.Parse(aValue.Value)));
            else
              this.lookUpEditAttributeValue.EditValue = (object) null;
            break;
          case AttributeDataType.EditableList:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupEditList;
            List<AttributeOption> attributeOptionList2 = new List<AttributeOption>();
            attributeOptionList2.Add((AttributeOption) null);
            attributeOptionList2.AddRange((IEnumerable<AttributeOption>) aValue.Attribute.AttributeOptions);
            this.lookUpEditAttributeValue.Properties.DataSource = (object) attributeOptionList2;
            this.lookUpEditAttributeValue.Properties.DropDownRows = attributeOptionList2.Count<AttributeOption>();
            this.lookUpEditAttributeValue.Properties.Columns.Clear();
            this.lookUpEditAttributeValue.Properties.Columns.Add(new LookUpColumnInfo()
            {
              FieldName = "AttributeOptionShort",
              SortOrder = DevExpress.Data.ColumnSortOrder.Ascending,
              Caption = ProLocalization.resMan.GetString("Short")
            });
            int result7 = 0;
            Attribute attribute2 = this._attributesList.Where<Attribute>((Func<Attribute, bool>) (a => a.AttributeID == aValue.AttributeID)).FirstOrDefault<Attribute>();
            if (attribute2 != null && int.TryParse(attribute2.DefaultValue, out result7))
              this.lookUpEditAttributeValue.EditValue = (object) aValue.Attribute.AttributeOptions.Where<AttributeOption>((Func<AttributeOption, bool>) (s => s.AttributeOptionID == result7));
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            this.layoutControlItemExpandEditList.Visibility = LayoutVisibility.Always;
            this.layoutControlItemButtonAdd.Visibility = LayoutVisibility.Always;
            int result8 = 0;
            if (!string.IsNullOrWhiteSpace(aValue.Value) && int.TryParse(aValue.Value, out result8))
              this.lookUpEditAttributeValue.EditValue = (object) aValue.Attribute.AttributeOptions.FirstOrDefault<AttributeOption>((Func<AttributeOption, bool>) (x => x.AttributeOptionID == int.Parse(aValue.Value)));
            else
              this.lookUpEditAttributeValue.EditValue = (object) null;
            break;
          case AttributeDataType.Pair:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupEditList;
            List<AttributeOption> attributeOptionList3 = new List<AttributeOption>();
            attributeOptionList3.Add((AttributeOption) null);
            attributeOptionList3.AddRange((IEnumerable<AttributeOption>) aValue.Attribute.AttributeOptions);
            this.lookUpEditAttributeValue.Properties.DataSource = (object) attributeOptionList3;
            this.lookUpEditAttributeValue.Properties.DropDownRows = attributeOptionList3.Count<AttributeOption>();
            this.lookUpEditAttributeValue.Properties.Columns.Clear();
            this.lookUpEditAttributeValue.Properties.Columns.Add(new LookUpColumnInfo()
            {
              FieldName = "AttributeOptionShort",
              SortOrder = DevExpress.Data.ColumnSortOrder.Ascending,
              Caption = ProLocalization.resMan.GetString("Short")
            });
            this.lookUpEditAttributeValue.Properties.Columns.Add(new LookUpColumnInfo()
            {
              FieldName = "AttributeOptionLong",
              SortOrder = DevExpress.Data.ColumnSortOrder.Ascending,
              Caption = ProLocalization.resMan.GetString("Long")
            });
            int result9 = 0;
            Attribute attribute3 = this._attributesList.Where<Attribute>((Func<Attribute, bool>) (a => a.AttributeID == aValue.AttributeID)).FirstOrDefault<Attribute>();
            if (attribute3 != null && int.TryParse(attribute3.DefaultValue, out result9))
              this.lookUpEditAttributeValue.EditValue = (object) aValue.Attribute.AttributeOptions.Where<AttributeOption>((Func<AttributeOption, bool>) (s => s.AttributeOptionID == result9));
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            this.layoutControlItemExpandEditList.Visibility = LayoutVisibility.Never;
            this.layoutControlItemButtonAdd.Visibility = LayoutVisibility.Never;
            int result10 = 0;
            if (!string.IsNullOrWhiteSpace(aValue.Value) && int.TryParse(aValue.Value, out result10))
              this.lookUpEditAttributeValue.EditValue = (object) aValue.Attribute.AttributeOptions.FirstOrDefault<AttributeOption>((Func<AttributeOption, bool>) (x => x.AttributeOptionID == int.Parse(aValue.Value)));
            else
              this.lookUpEditAttributeValue.EditValue = (object) null;
            break;
          case AttributeDataType.Rtf:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupRTF;
            this.richTextEditor.RtfText = aValue.Value;
            this.richTextEditor.IdentifyTextLanguage();
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            break;
          case AttributeDataType.Incremental:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupIncr;
            this.textEditIncrCounter.Text = aValue.Value;
            this.textEditIncrCounter.Enabled = false;
            this.textAttributDataType.Text = EnumHelper.GetDescription((Enum) aValue.Attribute.AttributeDataType);
            break;
          default:
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = (LayoutGroup) this.layoutControlGroupTypeEmpty;
            break;
        }
        bool isLocked = this._currentCollection.ProjectID != 0
          && ((this._currentCollection.IsType == AttributeValueCollectionType.Company && aValue.GetType() == typeof (CompanyAttributeValue) && ((CompanyAttributeValue) aValue).CompanyID.HasValue)
            || (this._currentCollection.IsType == AttributeValueCollectionType.Employee && aValue.GetType() == typeof (EmployeeAttributeValue) && ((EmployeeAttributeValue) aValue).EmployeeID.HasValue));
        if (isLocked)
        {
          foreach (LayoutGroup layoutGroup in (System.Collections.CollectionBase) this.tabbedControlGroupAttributeTypes.TabPages)
          {
            if (layoutGroup.Enabled)
              layoutGroup.Enabled = false;
          }
        }
        else
        {
          foreach (LayoutGroup layoutGroup in (System.Collections.CollectionBase) this.tabbedControlGroupAttributeTypes.TabPages)
          {
            if (!layoutGroup.Enabled)
              layoutGroup.Enabled = true;
          }
        }
      }
      else
        this.ResetValues();
      this._settingValues = false;
    }

    private void ResetValues()
    {
      this._settingValues = true;
      this.textAttributDataType.Text = (string) null;
      this.textEditExpandValuesList.Text = (string) null;
      this.lookUpEditAttributeValue.EditValue = (object) null;
      this.dateEditAttributeValue.DateTime = DateTime.Now.Date;
      this.spinEditAttributeValue.Value = Decimal.Zero;
      this.memoEditAttributeValue.Text = (string) null;
      this.textEditAttributeValue.Text = (string) null;
      this.checkEditAttributeValue.Checked = false;
      this._settingValues = false;
      foreach (LayoutGroup tabPage in (System.Collections.CollectionBase) this.tabbedControlGroupAttributeTypes.TabPages)
      {
        if (!tabPage.Enabled)
          tabPage.Enabled = true;
      }
    }

    private void RemoveAttributeValue()
    {
      if (this.gridViewAttributes.GetFocusedRow() == null)
        return;
      AttributeValue attributeValue = (AttributeValue) this.gridViewAttributes.GetFocusedRow();
      int rowHandle = this.gridViewAttributes.GetRowHandle(this.gridViewAttributes.GetFocusedDataSourceRowIndex());
      attributeValue.IsDeleted = true;
      if (attributeValue.AttributeValueID > 0)
      {
        using (Entities defaultEntities = CurrentState.GetDefaultEntities(false))
        {
          defaultEntities.Configuration.AutoDetectChangesEnabled = false;
          switch (this._currentCollection.IsType)
          {
            case AttributeValueCollectionType.Folder:
              FolderAttributeValue folderAttributeValue = defaultEntities.FolderAttributeValues.Find((object) ((FolderAttributeValue) attributeValue).FolderAttributeValueID);
              if (folderAttributeValue != null)
              {
                folderAttributeValue.IsDeleted = true;
                folderAttributeValue.DeletedByID = new int?(this._userId);
                folderAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<FolderAttributeValue>(folderAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.Image:
              ImageAttributeValue imageAttributeValue = defaultEntities.ImageAttributeValues.Find((object) ((ImageAttributeValue) attributeValue).ImageAttributeValueID);
              if (imageAttributeValue != null)
              {
                imageAttributeValue.IsDeleted = true;
                imageAttributeValue.DeletedByID = new int?(this._userId);
                imageAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<ImageAttributeValue>(imageAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.ImageCollection:
              ImageCollectionAttributeValue collectionAttributeValue1 = defaultEntities.ImageCollectionAttributeValues.Find((object) ((ImageCollectionAttributeValue) attributeValue).ImageCollectionAttributeValueID);
              if (collectionAttributeValue1 != null)
              {
                collectionAttributeValue1.IsDeleted = true;
                collectionAttributeValue1.DeletedByID = new int?(this._userId);
                collectionAttributeValue1.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<ImageCollectionAttributeValue>(collectionAttributeValue1).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.Plan:
              PlanAttributeValue planAttributeValue = defaultEntities.PlanAttributeValues.Find((object) ((PlanAttributeValue) attributeValue).PlanAttributeValueID);
              if (planAttributeValue != null)
              {
                planAttributeValue.IsDeleted = true;
                planAttributeValue.DeletedByID = new int?(this._userId);
                planAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<PlanAttributeValue>(planAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.PlanCollection:
              PlanCollectionAttributeValue collectionAttributeValue2 = defaultEntities.PlanCollectionAttributeValues.Find((object) ((PlanCollectionAttributeValue) attributeValue).PlanCollectionAttributeValueID);
              if (collectionAttributeValue2 != null)
              {
                collectionAttributeValue2.IsDeleted = true;
                collectionAttributeValue2.DeletedByID = new int?(this._userId);
                collectionAttributeValue2.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<PlanCollectionAttributeValue>(collectionAttributeValue2).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.Project:
              ProjectAttributeValue projectAttributeValue = defaultEntities.ProjectAttributeValues.Find((object) ((ProjectAttributeValue) attributeValue).ProjectAttributeValueID);
              if (projectAttributeValue != null)
              {
                projectAttributeValue.IsDeleted = true;
                projectAttributeValue.DeletedByID = new int?(this._userId);
                projectAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<ProjectAttributeValue>(projectAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.ReportCollection:
              ReportCollectionAttributeValue collectionAttributeValue3 = defaultEntities.ReportCollectionAttributeValues.Find((object) ((ReportCollectionAttributeValue) attributeValue).ReportCollectionAttributeValueID);
              if (collectionAttributeValue3 != null)
              {
                collectionAttributeValue3.IsDeleted = true;
                collectionAttributeValue3.DeletedByID = new int?(this._userId);
                collectionAttributeValue3.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<ReportCollectionAttributeValue>(collectionAttributeValue3).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.Company:
              CompanyAttributeValue companyAttributeValue = defaultEntities.CompanyAttributeValues.Find((object) ((CompanyAttributeValue) attributeValue).CompanyAttributeValueID);
              if (companyAttributeValue != null)
              {
                companyAttributeValue.IsDeleted = true;
                companyAttributeValue.DeletedByID = new int?(this._userId);
                companyAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<CompanyAttributeValue>(companyAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.Employee:
              EmployeeAttributeValue employeeAttributeValue = defaultEntities.EmployeeAttributeValues.Find((object) ((EmployeeAttributeValue) attributeValue).EmployeeAttributeValueID);
              if (employeeAttributeValue != null)
              {
                employeeAttributeValue.IsDeleted = true;
                employeeAttributeValue.DeletedByID = new int?(this._userId);
                employeeAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<EmployeeAttributeValue>(employeeAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.QRCode:
              QRCodeAttributeValue qrCodeAttributeValue = defaultEntities.QRCodeAttributeValues.Find((object) ((QRCodeAttributeValue) attributeValue).QRCodeAttributeValueID);
              if (qrCodeAttributeValue != null)
              {
                qrCodeAttributeValue.IsDeleted = true;
                qrCodeAttributeValue.DeletedByID = new int?(this._userId);
                qrCodeAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<QRCodeAttributeValue>(qrCodeAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.Report:
              ReportAttributeValue reportAttributeValue = defaultEntities.ReportAttributeValues.Find((object) ((ReportAttributeValue) attributeValue).ReportAttributeValueID);
              if (reportAttributeValue != null)
              {
                reportAttributeValue.IsDeleted = true;
                reportAttributeValue.DeletedByID = new int?(this._userId);
                reportAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<ReportAttributeValue>(reportAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.ReportItem:
              ReportItemAttributeValue itemAttributeValue = defaultEntities.ReportItemAttributeValues.Find((object) ((ReportItemAttributeValue) attributeValue).ReportItemAttributeValueID);
              if (itemAttributeValue != null)
              {
                itemAttributeValue.IsDeleted = true;
                itemAttributeValue.DeletedByID = new int?(this._userId);
                itemAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<ReportItemAttributeValue>(itemAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
            case AttributeValueCollectionType.TaskItem:
              TaskItemAttributeValue taskItemAttributeValue = defaultEntities.TaskItemAttributeValues.Find((object) ((TaskItemAttributeValue) attributeValue).TaskItemAttributeValueID);
              if (taskItemAttributeValue != null)
              {
                taskItemAttributeValue.IsDeleted = true;
                taskItemAttributeValue.DeletedByID = new int?(this._userId);
                taskItemAttributeValue.DeletionDate = new DateTime?(DateTime.Now);
                defaultEntities.Entry<TaskItemAttributeValue>(taskItemAttributeValue).State = EntityState.Modified;
                break;
              }
              break;
          }
          try
          {
            if (!this._doNotSaveImmediatly)
              defaultEntities.SaveChanges();
          }
          catch (Exception ex)
          {
            Gartetix.GartetixX.Log.ErrorLogger.StaticLogger.Log(Gartetix.GartetixX.Log.ErrorLogLevel.Error, (object) this, "Error Removing AttributeValue", ex);
          }
        }
        foreach (AttributeValue attributeValue1 in ((IEnumerable<AttributeValue>) this._currentCollection).Where<AttributeValue>((Func<AttributeValue, bool>) (a =>
        {
          if (a.IsDeleted)
            return false;
          int? attributeValueId1 = a.AttributeValueID;
          int? attributeValueId2 = attributeValue.AttributeValueID;
          return attributeValueId1.GetValueOrDefault() == attributeValueId2.GetValueOrDefault() && attributeValueId1.HasValue == attributeValueId2.HasValue;
        })))
          attributeValue1.IsDeleted = true;
      }
      this.PopulateGridLookUpEditAdd();
      this.RefreshAttributeGrid();
      if (this._currentCollection.Count > 0)
      {
        if (rowHandle < this._currentCollection.Count)
          this.gridViewAttributes.SelectRow(rowHandle);
        else
          this.gridViewAttributes.SelectRow(this._currentCollection.Count - 1);
        this.SetValues((AttributeValue) this.gridViewAttributes.GetFocusedRow());
      }
      else
        this.ResetValues();
    }

    private void AttributeCollectionEditorForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      this._currentCollection.GetAttributeIDList();
      if (this._currentCollection.IsType == AttributeValueCollectionType.Company || this._currentCollection.IsType == AttributeValueCollectionType.Employee)
        NotificationCenter.SendNotification("NotificationCompEmpAttributesChanged", (object) new Notification(this, true, false));
      this.Dispose();
    }

    private void buttonClose_Click(object sender, EventArgs e) => this.Close();
  }
}
