/*
 * Builds an editor form for the attribute values of one AttributeValueCollection. The constructor
 * keeps the caller's arguments in fields and loads the attributes that may be offered for adding,
 * filtered by the collection's type, archive state and project. In laptop mode it also checks
 * whether the project is locked for another user. It then fills the add lookup and the grid, with
 * _settingValues raised for the whole load. The grid shows the non-deleted entries of the public
 * AttributeValues list, and moving the focused row clears the value editors and reloads them
 * through ResetValues and SetValues.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Gartetix.GartetixX.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Drawing;
using System.Linq;


namespace Gartetix.GartetixX.Data
{
    public partial class AttributeCollectionEditorForm : DevExpress.XtraEditors.XtraForm
    {
        #region Fields
        /// <summary>
        /// The collection being edited, kept from the constructor. RefreshAttributeGrid enumerates
        /// it, and its IsType and ProjectID choose which attributes are loaded and whether the grid
        /// is grouped by project.
        /// </summary>
        AttributeValueCollection _currentCollection;
        /// <summary>
        /// User id passed in by the caller; in laptop mode it is compared with the UserID of the
        /// project's lock.
        /// </summary>
        private int _userId;
        /// <summary>
        /// Laptop mode flag from the constructor; only when it is true does the constructor query
        /// the project lock.
        /// </summary>
        private bool _isInLatopMode;
        /// <summary>
        /// Settings text kept from the constructor; it starts as an empty string until assigned.
        /// </summary>
        private string _userSettings = string.Empty;
        /// <summary>
        /// Stored from the optional constructor argument, which defaults to false when the caller
        /// omits it.
        /// </summary>
        private bool _doNotSaveImmediatly;
        /// <summary>
        /// Attributes that may be offered for this collection, loaded once in the constructor. It
        /// is never null after construction, because collection types without a matching branch get
        /// an empty list.
        /// </summary>
        private List<Attribute> _attributesList;
        /// <summary>
        /// Recomputed on every RefreshAttributeGrid call. It is true only for Employee or Company
        /// collections whose ProjectID is greater than zero.
        /// </summary>
        private bool _project = false;
        /// <summary>
        /// Set only in laptop mode, when the project exists and its lock is either absent or owned
        /// by a different user than _userId.
        /// </summary>
        private bool _projectLockedByLaptopMode = false;
        /// <summary>
        /// Raised at the start of the constructor's data loading and lowered once the add lookup
        /// and the grid have been filled.
        /// </summary>
        private bool _settingValues = false;
        #endregion
        #region Properties
        /// <summary>
        /// Rebuilt from _currentCollection by each RefreshAttributeGrid call. It holds every value,
        /// including ones flagged IsDeleted, while the grid only shows the non-deleted ones.
        /// </summary>
        public List<AttributeValue> AttributeValues;
        #endregion
        #region Controls
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton buttonClose;
        private System.DirectoryServices.DirectorySearcher directorySearcher1;
        private DevExpress.XtraGrid.GridControl gridControlAttributes;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewAttributes;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnAttributeShort;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnAttributeLong;
        private DevExpress.XtraEditors.TextEdit textEditAttributeValue;
        private DevExpress.XtraEditors.CheckEdit checkEditAttributeValue;
        private DevExpress.XtraEditors.TextEdit textEditExpandValuesList;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditAttributeValue;
        private DevExpress.XtraEditors.DateEdit dateEditAttributeValue;
        private DevExpress.XtraEditors.SpinEdit spinEditAttributeValue;
        private DevExpress.XtraEditors.MemoEdit memoEditAttributeValue;
        private DevExpress.XtraEditors.TextEdit textAttributDataType;
        private Gartetix.GartetixX.Controls.RichTextEditorRibbon richTextEditor;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnDelete;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonDelete;
        private DevExpress.XtraEditors.TextEdit textEditIncrCounter;
        /// <summary>
        /// Grid column that RefreshAttributeGrid turns into the first grouping level for
        /// project-bound Employee and Company collections.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnProjectID;
        private DevExpress.XtraBars.BarManager barManagerAttributeEditor;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDeleteAttribute;
        private DevExpress.XtraBars.PopupMenu popupMenuAttributeEditor;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDisconnectAttribute;
        private DevExpress.XtraEditors.GridLookUpEdit gridLookUpEditAdd;
        private DevExpress.XtraGrid.Views.Grid.GridView gridLookUpEditViewAdd;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnLookupEditAttributeShort;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnLookupEditAttributeLong;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonDeleteGreyed;
        private DevExpress.XtraLayout.LayoutControl layoutControlMain;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupMain;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupAttributes;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemGridAttributes;
        private DevExpress.XtraLayout.SplitterItem splitterItemAttributeItem;
        private DevExpress.XtraEditors.SimpleButton simpleButtonAddListEntry;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupRightPanel;
        /// <summary>
        /// Tab group with one page per value editor kind; its headers are hidden in the
        /// constructor, so pages are only switched from code.
        /// </summary>
        private DevExpress.XtraLayout.TabbedControlGroup tabbedControlGroupAttributeTypes;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupSpinEdit;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemValueSpinEdit;
        /// <summary>
        /// Page shown when no attribute row is loaded; the constructor selects it first.
        /// </summary>
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupTypeEmpty;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupRTF;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemValueRtf;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupBool;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemValueBool;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupEditList;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemValueEditList;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemExpandEditList;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemButtonAdd;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItemEditListAddButton;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupFixList;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemValueFixList;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupIncr;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemValueIncr;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupMemo;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemValueMemo;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupString;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemValueString;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemType;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemLookupEditAddAttribute;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroupBottomBar;
        private DevExpress.XtraLayout.SimpleSeparator simpleSeparatorBottomBar;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemButtonClose;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItemBottomBar;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem9;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnAttributeValue;
        #endregion
        #region Constructors
        /// <summary>
        /// aProjectID is optional and defaults to null; it widens the attribute filter and names
        /// the project checked for a lock in laptop mode.
        /// </summary>
        public AttributeCollectionEditorForm(AttributeValueCollection aCollection,
                                             int aUserId,
                                             bool aIsInLaptopMode,
                                             string aUserSettings,
                                             bool aDoNotSaveImmediatly = false, int? aProjectID = null)
        {
            // Controls must exist before InitializeLanguage assigns texts and tooltips to them, so
            // this call has to come first.
            InitializeComponent();
            InitializeLanguage();
            // Hides the text block bar of the rich text editor for this form.
            richTextEditor.BarTextBlocksVisibility = false;
            // Raised before any data is loaded and lowered again only after the grid has been
            // filled.
            _settingValues = true;
            _doNotSaveImmediatly = aDoNotSaveImmediatly;
            _currentCollection = aCollection;
            _userId = aUserId;
            _isInLatopMode = aIsInLaptopMode;
            _userSettings = aUserSettings;
            // Starts on the empty page, so no value editor is visible until a row is focused.
            tabbedControlGroupAttributeTypes.SelectedTabPage = layoutControlGroupTypeEmpty;
            tabbedControlGroupAttributeTypes.ShowTabHeader = DevExpress.Utils.DefaultBoolean.False;

            _currentCollection.GetAttributeIDList();
            // The context is disposed at the end of the using block. Every query here is
            // materialized with ToList or FirstOrDefault, and the lock is eager-loaded with
            // Include, so the results stay readable afterwards.
            using (var dbc = CurrentState.GetDefaultEntities(false))
            {
                // Each branch differs only in the flag property that matches the collection type.
                // All branches keep non-archived attributes that are global (ProjectID null),
                // belong to the collection's project, or belong to aProjectID. For example, with
                // collection ProjectID 5 and aProjectID 9, the attributes with ProjectID null, 5
                // or 9 qualify.
                if (_currentCollection.IsType == AttributeValueCollectionType.ImageCollection)
                {
                    _attributesList = dbc.Attributes.Where(a => a.IsImageCollection &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                  a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.Item)
                {
                    // Item collections draw on attributes flagged IsFolder, not on a flag named
                    // after the type.
                    _attributesList = dbc.Attributes.Where(a => a.IsFolder &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                  a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.Image)
                {
                    _attributesList = dbc.Attributes.Where(a => a.IsImage &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                  a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.Project)
                {
                    // Project collections use the same project scope test as every other branch.
                    _attributesList = dbc.Attributes.Where(a => a.IsProject &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                  a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.PlanCollection)
                {
                    _attributesList = dbc.Attributes.Where(a => a.IsPlanCollection &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                  a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.Plan)
                {
                    _attributesList = dbc.Attributes.Where(a => a.IsPlan &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                  a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.ReportCollection)
                {
                    // Report collections are matched by IsReportCollection, which is separate from
                    // the IsReport flag used for single reports further down.
                    _attributesList = dbc.Attributes.Where(a => a.IsReportCollection &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                (a.ProjectID == _currentCollection.ProjectID) ||
                                                                   a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.Company)
                {
                    _attributesList = dbc.Attributes.Where(a => a.IsCompany &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                  a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.Employee)
                {
                    // Employee collections, like Company ones, may later be grouped by project in
                    // RefreshAttributeGrid.
                    _attributesList = dbc.Attributes.Where(a => a.IsEmployee &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                  a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }

                else if (_currentCollection.IsType == AttributeValueCollectionType.QRCode)
                {
                    // QRCode collections follow the same pattern with the IsQRCode flag.
                    _attributesList = dbc.Attributes.Where(a => a.IsQRCode &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                  a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.Report)
                {
                    _attributesList = dbc.Attributes.Where(a => a.IsReport &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                 a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.ReportItem)
                {
                    _attributesList = dbc.Attributes.Where(a => a.IsReportItem &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                 a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else if (_currentCollection.IsType == AttributeValueCollectionType.TaskItem)
                {
                    // TaskItem is the last type with its own filter; any other type falls through
                    // to the empty list.
                    _attributesList = dbc.Attributes.Where(a => a.IsTaskItem &&
                                                                a.IsArchived == false &&
                                                                (a.ProjectID == null ||
                                                                 (a.ProjectID == _currentCollection.ProjectID) ||
                                                                 a.ProjectID == aProjectID
                                                                )
                                                          ).ToList();
                }
                else
                {
                    // Collection types without a branch get no candidate attributes, rather than a
                    // null list.
                    _attributesList = new List<Attribute>();
                }

                // The lock check runs only in laptop mode; otherwise _projectLockedByLaptopMode
                // keeps its default false.
                if (_isInLatopMode == true)
                {
                    // Include loads the Lock navigation together with the project, so it can still
                    // be read here and is not fetched separately. If no project has ID aProjectID,
                    // p is null and the flag stays false.
                    Project p = dbc.Projects.Include(s => s.Lock).FirstOrDefault(s => s.ProjectID == aProjectID);
                    if (p != null)
                    {
                        // This amounts to "no lock, or a lock owned by someone else". For example,
                        // with a lock UserID of 7, a _userId of 7 leaves the flag false, while a
                        // _userId of 8 sets it to true.
                        if ((p.Lock == null) || (p.Lock != null && p.Lock.UserID != _userId))
                        {
                            _projectLockedByLaptopMode = true;
                        }
                    }
                }
            }
            // Runs after _attributesList has been filled and the context has been closed.
            PopulateGridLookUpEditAdd();
            // Builds AttributeValues and binds the grid while _settingValues is still true.
            RefreshAttributeGrid();
            // Loading is done, so the flag is lowered.
            _settingValues = false;
            // The spell check culture comes from RightsManager.CurrentUserSettings, not from the
            // _userSettings value passed to the constructor.
            string strDict = SettingsManager.GetPropertyFromJsonText<string>(RightsManager.CurrentUserSettings, "SpellCheckSelectedDictionaryCulture");
            richTextEditor.SetNewSpellCheckCulture(strDict);
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Copies the collection into a new list on every call, so any reference held to an earlier
        /// AttributeValues list no longer reflects the grid.
        /// </summary>
        private void RefreshAttributeGrid()
        {
            AttributeValues = new List<AttributeValue>();
            foreach (AttributeValue av in _currentCollection)
            {
                AttributeValues.Add(av);
            }
            // Reset on each call so the grouping decision follows the collection's current type
            // and ProjectID.
            _project = false;
            // Both conditions must hold. For example, an Employee collection with ProjectID 3 sets
            // _project and groups by the project column, while ProjectID 0 or a Plan collection
            // leaves _project false.
            if (((_currentCollection.IsType == AttributeValueCollectionType.Employee || _currentCollection.IsType == AttributeValueCollectionType.Company) &&
                 _currentCollection.ProjectID > 0))
            {
                _project = true;
                gridColumnProjectID.GroupIndex = 0;
            }
            // Binds a LINQ Where over AttributeValues, so deleted values stay in the list but are
            // kept out of the grid.
            gridControlAttributes.DataSource = AttributeValues.Where(a => a.IsDeleted == false);
        }
        #endregion


        #region Events
        /// <summary>
        /// Clears the editors before loading the new row, so no values from the previous row
        /// remain. When no row is focused, for example in an empty grid, the editors stay cleared.
        /// </summary>
        private void gridViewAttributes_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            ResetValues();
            var row = gridViewAttributes.GetFocusedRow();
            if (row != null)
            {
                // The cast holds because the grid's rows come from AttributeValues, which contains
                // only AttributeValue objects.
                SetValues((AttributeValue)row);
            }
        }
        #endregion

        #region Initialize Language
        /// <summary>
        /// Sets every visible caption and tooltip from the ProLocalization resource manager. The
        /// constructor calls it right after InitializeComponent and before any data is loaded.
        /// </summary>
        private void InitializeLanguage()
        {
            // NullText and NullValuePrompt are set to the same string, so an empty editor shows
            // the same hint in both states.
            gridLookUpEditAdd.Properties.NullText = ProLocalization.resMan.GetString("AvailableAttributes");
            gridLookUpEditAdd.Properties.NullValuePrompt = ProLocalization.resMan.GetString("AvailableAttributes");

            lookUpEditAttributeValue.Properties.NullText = ProLocalization.resMan.GetString("ChooseValue");
            lookUpEditAttributeValue.Properties.NullValuePrompt = ProLocalization.resMan.GetString("ChooseValue");

            dateEditAttributeValue.Properties.NullText = ProLocalization.resMan.GetString("ChooseValue");
            dateEditAttributeValue.Properties.NullValuePrompt = ProLocalization.resMan.GetString("ChooseValue");

            textEditExpandValuesList.Properties.NullText = ProLocalization.resMan.GetString("OrInsertANewOne");
            textEditExpandValuesList.Properties.NullValuePrompt = ProLocalization.resMan.GetString("OrInsertANewOne");

            // The window title comes from a resource key that has the same name as the form class.
            this.Text = ProLocalization.resMan.GetString("AttributeCollectionEditorForm");
            gridColumnAttributeShort.Caption = ProLocalization.resMan.GetString("Short");
            gridColumnAttributeLong.Caption = ProLocalization.resMan.GetString("Long");
            gridColumnAttributeValue.Caption = ProLocalization.resMan.GetString("Value");

            simpleButtonAddListEntry.Text = ProLocalization.resMan.GetString("Add");
            buttonClose.Text = ProLocalization.resMan.GetString("Close");

            // The rich text editor localizes its own controls through its own InitializeLanguage.
            richTextEditor.InitializeLanguage();

            gridColumnLookupEditAttributeShort.Caption = ProLocalization.resMan.GetString("Short");
            gridColumnLookupEditAttributeLong.Caption = ProLocalization.resMan.GetString("Long");
            layoutControlItemType.Text = ProLocalization.resMan.GetString("Type");
            layoutControlItemValueString.Text = ProLocalization.resMan.GetString("Value");
            // The check box carries its caption itself, while the other value editors take theirs
            // from their layout items.
            checkEditAttributeValue.Text = ProLocalization.resMan.GetString("Value");
            layoutControlItemValueRtf.Text = ProLocalization.resMan.GetString("Value");
            layoutControlItemValueEditList.Text = ProLocalization.resMan.GetString("Value");
            layoutControlItemValueFixList.Text = ProLocalization.resMan.GetString("Value");
            layoutControlItemValueSpinEdit.Text = ProLocalization.resMan.GetString("Value");
            layoutControlItemValueMemo.Text = ProLocalization.resMan.GetString("Value");
            layoutControlItemValueIncr.Text = ProLocalization.resMan.GetString("Value");

            barButtonItemDeleteAttribute.Caption = ProLocalization.resMan.GetString("DeleteAttribute");

            // Collects the setup arguments of each tooltip that is built below.
            List<DevExpress.Utils.SuperToolTipSetupArgs> list = new List<DevExpress.Utils.SuperToolTipSetupArgs>();

            DevExpress.Utils.SuperToolTipSetupArgs superTipSetupArgs1 = new DevExpress.Utils.SuperToolTipSetupArgs();
            superTipSetupArgs1.Title.Text = ProLocalization.resMan.GetString("Type");
            superTipSetupArgs1.Contents.Text = ProLocalization.resMan.GetString("TTAttributeEditorType");
            // Every tooltip on this form uses the shared ProLocalization tooltip controller.
            textAttributDataType.ToolTipController = ProLocalization.TTController;
            textAttributDataType.SuperTip = new DevExpress.Utils.SuperToolTip();
            // Setup fills the SuperToolTip from the title and contents prepared just above.
            textAttributDataType.SuperTip.Setup(superTipSetupArgs1);
            list.Add(superTipSetupArgs1);

            DevExpress.Utils.SuperToolTipSetupArgs superTipSetupArgs4 = new DevExpress.Utils.SuperToolTipSetupArgs();
            superTipSetupArgs4.Title.Text = ProLocalization.resMan.GetString("Value");
            superTipSetupArgs4.Contents.Text = ProLocalization.resMan.GetString("TTAttributeEditorValue");
            // The value text box receives its own super tooltip, built the same way as the type
            // box.
            textEditAttributeValue.ToolTipController = ProLocalization.TTController;
            textEditAttributeValue.SuperTip = new DevExpress.Utils.SuperToolTip();
            textEditAttributeValue.SuperTip.Setup(superTipSetupArgs4);
            list.Add(superTipSetupArgs4);

            DevExpress.Utils.SuperToolTipSetupArgs superTipSetupArgs6 = new DevExpress.Utils.SuperToolTipSetupArgs();
            superTipSetupArgs6.Title.Text = ProLocalization.resMan.GetString("Add");
            superTipSetupArgs6.Contents.Text = ProLocalization.resMan.GetString("TTAttributeEditorAdd");
            // The add lookup gets the last of the tooltips that are fully set up here.
            gridLookUpEditAdd.ToolTipController = ProLocalization.TTController;
            gridLookUpEditAdd.SuperTip = new DevExpress.Utils.SuperToolTip();
            gridLookUpEditAdd.SuperTip.Setup(superTipSetupArgs6);
            list.Add(superTipSetupArgs6);

            DevExpress.Utils.SuperToolTipSetupArgs superTipSetupArgs11 = new DevExpress.Utils.SuperToolTipSetupArgs();
        }
        #endregion
    }
}
