/*
 * Fills the add-attribute lookup from _attributesList, splitting it into organisation attributes
 * (null ProjectID) and project attributes, each sorted by AttributeShort. When _isInLatopMode is
 * set, Incremental attributes are left out of the organisation group, and out of the project group
 * too if _projectLockedByLaptopMode is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Gartetix.GartetixX.Localization;

namespace Gartetix.GartetixX.Data {
	public partial class AttributeCollectionEditorForm: XtraForm {
		private void PopulateGridLookUpEditAdd() {
			// BeginUpdate is paired with EndUpdate after the data source is replaced, so the
			// property changes are applied together.
			gridLookUpEditAdd.Properties.BeginUpdate();
			List<Attribute> projectAttributes;
			List<Attribute> orgAttributes;
			if (_isInLatopMode) {
				if (_projectLockedByLaptopMode) {
					projectAttributes = _attributesList.Where(s => s.ProjectID != null && s.AttributeDataType != AttributeDataType.Incremental)
						.OrderBy(s => s.AttributeShort).ToList();
				} else {
					projectAttributes = _attributesList.Where(s => s.ProjectID != null)
						.OrderBy(s => s.AttributeShort).ToList();
				}
				orgAttributes = _attributesList.Where(s => s.ProjectID == null && s.AttributeDataType != AttributeDataType.Incremental)
					.OrderBy(s => s.AttributeShort).ToList();
			} else {
				projectAttributes = _attributesList.Where(s => s.ProjectID != null).OrderBy(s => s.AttributeShort).ToList();
				orgAttributes = _attributesList.Where(s => s.ProjectID == null).OrderBy(s => s.AttributeShort).ToList();
			}
			// items is the same list object as orgAttributes, so organisation attributes come
			// first and project attributes follow, each block in its own sort order.
			var items = orgAttributes;
			items.AddRange(projectAttributes);
			gridLookUpEditAdd.Properties.DataSource = null;
			gridLookUpEditAdd.Properties.DataSource = items;
			gridLookUpEditAdd.Properties.EndUpdate();
			gridLookUpEditAdd.EditValue = null;
			// With nothing left to offer, the editor shows the "NoAvailableAttributes" prompt and
			// is made read-only and disabled.
			if (!items.Any()) {
				gridLookUpEditAdd.Properties.NullText = ProLocalization.resMan.GetString("NoAvailableAttributes");
				gridLookUpEditAdd.Properties.NullValuePrompt = ProLocalization.resMan.GetString("NoAvailableAttributes");
				gridLookUpEditAdd.ReadOnly = true;
				gridLookUpEditAdd.Enabled = false;
			} else {
				gridLookUpEditAdd.Properties.NullText = ProLocalization.resMan.GetString("AvailableAttributes");
				gridLookUpEditAdd.Properties.NullValuePrompt = ProLocalization.resMan.GetString("AvailableAttributes");
				gridLookUpEditAdd.ReadOnly = false;
				gridLookUpEditAdd.Enabled = true;
			}
		}
	}
}
