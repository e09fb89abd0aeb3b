namespace Gartetix.GartetixX.Data
{
	public partial class AttributeCollectionEditorForm : DevExpress.XtraEditors.XtraForm
	{
        #region Initialize Components
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions5 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeCollectionEditorForm));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject9 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject10 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject11 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject12 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions6 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject13 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject14 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject15 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject16 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions2 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject25 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject26 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject27 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject28 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions3 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject35 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject36 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject37 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject38 = new DevExpress.Utils.SerializableAppearanceObject();
            this.gridControlAttributes = new DevExpress.XtraGrid.GridControl();
            this.gridViewAttributes = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnAttributeShort = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnAttributeLong = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnAttributeValue = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnDelete = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemButtonDelete = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.gridColumnProjectID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemButtonDeleteGreyed = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.richTextEditor = new Gartetix.GartetixX.Controls.RichTextEditorRibbon();
            this.textAttributDataType = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlMain = new DevExpress.XtraLayout.LayoutControl();
            this.buttonClose = new DevExpress.XtraEditors.SimpleButton();
            this.gridLookUpEditAdd = new DevExpress.XtraEditors.GridLookUpEdit();
            this.gridLookUpEditViewAdd = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnLookupEditAttributeShort = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumnLookupEditAttributeLong = new DevExpress.XtraGrid.Columns.GridColumn();
            this.simpleButtonAddListEntry = new DevExpress.XtraEditors.SimpleButton();
            this.memoEditAttributeValue = new DevExpress.XtraEditors.MemoEdit();
            this.textEditAttributeValue = new DevExpress.XtraEditors.TextEdit();
            this.spinEditAttributeValue = new DevExpress.XtraEditors.SpinEdit();
            this.textEditIncrCounter = new DevExpress.XtraEditors.TextEdit();
            this.dateEditAttributeValue = new DevExpress.XtraEditors.DateEdit();
            this.textEditExpandValuesList = new DevExpress.XtraEditors.TextEdit();
            this.checkEditAttributeValue = new DevExpress.XtraEditors.CheckEdit();
            this.lookUpEditAttributeValue = new DevExpress.XtraEditors.LookUpEdit();
            this.layoutControlGroupMain = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlGroupAttributes = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemGridAttributes = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemLookupEditAddAttribute = new DevExpress.XtraLayout.LayoutControlItem();
            this.splitterItemAttributeItem = new DevExpress.XtraLayout.SplitterItem();
            this.layoutControlGroupRightPanel = new DevExpress.XtraLayout.LayoutControlGroup();
            this.tabbedControlGroupAttributeTypes = new DevExpress.XtraLayout.TabbedControlGroup();
            this.layoutControlGroupSpinEdit = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemValueSpinEdit = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroupTypeEmpty = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroupRTF = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemValueRtf = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroupBool = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemValueBool = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroupEditList = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemValueEditList = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemExpandEditList = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemButtonAdd = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItemEditListAddButton = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroupFixList = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemValueFixList = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroupIncr = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemValueIncr = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlGroupMemo = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemValueMemo = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroupString = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemValueString = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem9 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItemType = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlGroupBottomBar = new DevExpress.XtraLayout.LayoutControlGroup();
            this.simpleSeparatorBottomBar = new DevExpress.XtraLayout.SimpleSeparator();
            this.layoutControlItemButtonClose = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItemBottomBar = new DevExpress.XtraLayout.EmptySpaceItem();
            this.directorySearcher1 = new System.DirectoryServices.DirectorySearcher();
            this.barManagerAttributeEditor = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barButtonItemDeleteAttribute = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDisconnectAttribute = new DevExpress.XtraBars.BarButtonItem();
            this.popupMenuAttributeEditor = new DevExpress.XtraBars.PopupMenu(this.components);
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlAttributes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewAttributes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonDelete)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonDeleteGreyed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textAttributDataType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlMain)).BeginInit();
            this.layoutControlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditAdd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditViewAdd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditAttributeValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditAttributeValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditAttributeValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditIncrCounter.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditAttributeValue.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditAttributeValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditExpandValuesList.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAttributeValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditAttributeValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupAttributes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemGridAttributes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLookupEditAddAttribute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitterItemAttributeItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupRightPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedControlGroupAttributeTypes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupSpinEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueSpinEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupTypeEmpty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupRTF)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueRtf)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupBool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueBool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupEditList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueEditList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemExpandEditList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemButtonAdd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemEditListAddButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupFixList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueFixList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupIncr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueIncr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupMemo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueMemo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupString)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueString)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupBottomBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparatorBottomBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemButtonClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemBottomBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManagerAttributeEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuAttributeEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControlAttributes
            // 
            this.gridControlAttributes.Location = new System.Drawing.Point(11, 10);
            this.gridControlAttributes.MainView = this.gridViewAttributes;
            this.gridControlAttributes.Name = "gridControlAttributes";
            this.gridControlAttributes.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemButtonDelete,
            this.repositoryItemButtonDeleteGreyed});
            this.gridControlAttributes.Size = new System.Drawing.Size(537, 540);
            this.gridControlAttributes.TabIndex = 0;
            this.gridControlAttributes.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewAttributes});
            // 
            // gridViewAttributes
            // 
            this.gridViewAttributes.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnAttributeShort,
            this.gridColumnAttributeLong,
            this.gridColumnAttributeValue,
            this.gridColumnDelete,
            this.gridColumnProjectID});
            this.gridViewAttributes.DetailHeight = 284;
            this.gridViewAttributes.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridViewAttributes.GridControl = this.gridControlAttributes;
            this.gridViewAttributes.Name = "gridViewAttributes";
            this.gridViewAttributes.OptionsCustomization.AllowQuickHideColumns = false;
            this.gridViewAttributes.OptionsView.ShowGroupPanel = false;
            this.gridViewAttributes.OptionsView.ShowIndicator = false;
            this.gridViewAttributes.CustomDrawGroupRow += new DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventHandler(this.gridLookUpEditViewAdd_CustomDrawGroupRow);
            this.gridViewAttributes.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gridViewAttributes_RowCellStyle);
            this.gridViewAttributes.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridViewAttributes_RowStyle);
            this.gridViewAttributes.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridViewAttributes_CustomRowCellEdit);
            this.gridViewAttributes.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gridViewAttributes_PopupMenuShowing);
            this.gridViewAttributes.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gridViewAttributes_ShowingEditor);
            this.gridViewAttributes.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridViewAttributes_FocusedRowChanged);
            // 
            // gridColumnAttributeShort
            // 
            this.gridColumnAttributeShort.Caption = "Short";
            this.gridColumnAttributeShort.FieldName = "Attribute.AttributeShort";
            this.gridColumnAttributeShort.MinWidth = 17;
            this.gridColumnAttributeShort.Name = "gridColumnAttributeShort";
            this.gridColumnAttributeShort.OptionsColumn.AllowEdit = false;
            this.gridColumnAttributeShort.Visible = true;
            this.gridColumnAttributeShort.VisibleIndex = 0;
            this.gridColumnAttributeShort.Width = 105;
            // 
            // gridColumnAttributeLong
            // 
            this.gridColumnAttributeLong.Caption = "Long";
            this.gridColumnAttributeLong.FieldName = "Attribute.AttributeLong";
            this.gridColumnAttributeLong.MinWidth = 17;
            this.gridColumnAttributeLong.Name = "gridColumnAttributeLong";
            this.gridColumnAttributeLong.OptionsColumn.AllowEdit = false;
            this.gridColumnAttributeLong.Visible = true;
            this.gridColumnAttributeLong.VisibleIndex = 1;
            this.gridColumnAttributeLong.Width = 105;
            // 
            // gridColumnAttributeValue
            // 
            this.gridColumnAttributeValue.Caption = "Value";
            this.gridColumnAttributeValue.FieldName = "ValueForDataBinding";
            this.gridColumnAttributeValue.MinWidth = 17;
            this.gridColumnAttributeValue.Name = "gridColumnAttributeValue";
            this.gridColumnAttributeValue.OptionsColumn.AllowEdit = false;
            this.gridColumnAttributeValue.Visible = true;
            this.gridColumnAttributeValue.VisibleIndex = 2;
            this.gridColumnAttributeValue.Width = 64;
            // 
            // gridColumnDelete
            // 
            this.gridColumnDelete.ColumnEdit = this.repositoryItemButtonDelete;
            this.gridColumnDelete.FieldName = "attributeDeleteCell";
            this.gridColumnDelete.Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Right;
            this.gridColumnDelete.MinWidth = 22;
            this.gridColumnDelete.Name = "gridColumnDelete";
            this.gridColumnDelete.OptionsColumn.AllowMove = false;
            this.gridColumnDelete.OptionsColumn.AllowShowHide = false;
            this.gridColumnDelete.OptionsColumn.ShowInCustomizationForm = false;
            this.gridColumnDelete.OptionsColumn.ShowInExpressionEditor = false;
            this.gridColumnDelete.Visible = true;
            this.gridColumnDelete.VisibleIndex = 3;
            this.gridColumnDelete.Width = 22;
            // 
            // repositoryItemButtonDelete
            // 
            this.repositoryItemButtonDelete.AutoHeight = false;
            editorButtonImageOptions5.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("editorButtonImageOptions5.SvgImage")));
            editorButtonImageOptions5.SvgImageSize = new System.Drawing.Size(10, 10);
            this.repositoryItemButtonDelete.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions5, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject9, serializableAppearanceObject10, serializableAppearanceObject11, serializableAppearanceObject12, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.repositoryItemButtonDelete.Name = "repositoryItemButtonDelete";
            this.repositoryItemButtonDelete.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.repositoryItemButtonDelete.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.repositoryItemButtonDelete_ButtonClick);
            // 
            // gridColumnProjectID
            // 
            this.gridColumnProjectID.Caption = "gridColumnProjectID";
            this.gridColumnProjectID.FieldName = "IsProjectBased";
            this.gridColumnProjectID.MinWidth = 17;
            this.gridColumnProjectID.Name = "gridColumnProjectID";
            this.gridColumnProjectID.OptionsColumn.AllowEdit = false;
            this.gridColumnProjectID.OptionsColumn.AllowFocus = false;
            this.gridColumnProjectID.OptionsColumn.AllowIncrementalSearch = false;
            this.gridColumnProjectID.OptionsColumn.AllowMove = false;
            this.gridColumnProjectID.OptionsColumn.AllowShowHide = false;
            this.gridColumnProjectID.OptionsColumn.AllowSize = false;
            this.gridColumnProjectID.OptionsColumn.ShowInCustomizationForm = false;
            this.gridColumnProjectID.OptionsColumn.ShowInExpressionEditor = false;
            this.gridColumnProjectID.Width = 64;
            // 
            // repositoryItemButtonDeleteGreyed
            // 
            this.repositoryItemButtonDeleteGreyed.AutoHeight = false;
            this.repositoryItemButtonDeleteGreyed.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});
            this.repositoryItemButtonDeleteGreyed.Name = "repositoryItemButtonDeleteGreyed";
            // 
            // richTextEditor
            // 
            this.richTextEditor.AutomaticSpellCheck = false;
            this.richTextEditor.BarTextBlocksVisibility = true;
            this.richTextEditor.HtmlText = resources.GetString("richTextEditor.HtmlText");
            this.richTextEditor.Location = new System.Drawing.Point(567, 92);
            this.richTextEditor.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.richTextEditor.Name = "richTextEditor";
            this.richTextEditor.PageWidth = 21.59F;
            this.richTextEditor.RtfText = resources.GetString("richTextEditor.RtfText");
            this.richTextEditor.Size = new System.Drawing.Size(513, 483);
            this.richTextEditor.StandardFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.richTextEditor.TabIndex = 1;
            this.richTextEditor.ViewModeIsDraft = false;
            this.richTextEditor.Leave += new System.EventHandler(this.richTextEditor_Leave);
            // 
            // textAttributDataType
            // 
            this.textAttributDataType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textAttributDataType.Location = new System.Drawing.Point(564, 26);
            this.textAttributDataType.Name = "textAttributDataType";
            this.textAttributDataType.Properties.ReadOnly = true;
            this.textAttributDataType.Size = new System.Drawing.Size(519, 20);
            this.textAttributDataType.StyleController = this.layoutControlMain;
            this.textAttributDataType.TabIndex = 3;
            // 
            // layoutControlMain
            // 
            this.layoutControlMain.AllowCustomization = false;
            this.layoutControlMain.Controls.Add(this.buttonClose);
            this.layoutControlMain.Controls.Add(this.gridLookUpEditAdd);
            this.layoutControlMain.Controls.Add(this.simpleButtonAddListEntry);
            this.layoutControlMain.Controls.Add(this.memoEditAttributeValue);
            this.layoutControlMain.Controls.Add(this.textEditAttributeValue);
            this.layoutControlMain.Controls.Add(this.richTextEditor);
            this.layoutControlMain.Controls.Add(this.spinEditAttributeValue);
            this.layoutControlMain.Controls.Add(this.textEditIncrCounter);
            this.layoutControlMain.Controls.Add(this.dateEditAttributeValue);
            this.layoutControlMain.Controls.Add(this.textEditExpandValuesList);
            this.layoutControlMain.Controls.Add(this.checkEditAttributeValue);
            this.layoutControlMain.Controls.Add(this.lookUpEditAttributeValue);
            this.layoutControlMain.Controls.Add(this.gridControlAttributes);
            this.layoutControlMain.Controls.Add(this.textAttributDataType);
            this.layoutControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControlMain.Location = new System.Drawing.Point(0, 24);
            this.layoutControlMain.Name = "layoutControlMain";
            this.layoutControlMain.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1818, 674, 738, 350);
            this.layoutControlMain.Root = this.layoutControlGroupMain;
            this.layoutControlMain.Size = new System.Drawing.Size(1094, 623);
            this.layoutControlMain.TabIndex = 15;
            this.layoutControlMain.Text = "layoutControl1";
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            this.buttonClose.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("buttonClose.ImageOptions.SvgImage")));
            this.buttonClose.ImageOptions.SvgImageSize = new System.Drawing.Size(16, 16);
            this.buttonClose.Location = new System.Drawing.Point(959, 591);
            this.buttonClose.Margin = new System.Windows.Forms.Padding(5);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(124, 22);
            this.buttonClose.StyleController = this.layoutControlMain;
            this.buttonClose.TabIndex = 6;
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // gridLookUpEditAdd
            // 
            this.gridLookUpEditAdd.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridLookUpEditAdd.EditValue = "Add Attribute";
            this.gridLookUpEditAdd.Location = new System.Drawing.Point(11, 554);
            this.gridLookUpEditAdd.Name = "gridLookUpEditAdd";
            this.gridLookUpEditAdd.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            editorButtonImageOptions6.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            editorButtonImageOptions6.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("editorButtonImageOptions6.SvgImage")));
            editorButtonImageOptions6.SvgImageSize = new System.Drawing.Size(10, 10);
            this.gridLookUpEditAdd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions6, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject13, serializableAppearanceObject14, serializableAppearanceObject15, serializableAppearanceObject16, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.gridLookUpEditAdd.Properties.ImmediatePopup = true;
            this.gridLookUpEditAdd.Properties.NullText = "Add Attribute";
            this.gridLookUpEditAdd.Properties.NullValuePrompt = "Add Attribute";
            this.gridLookUpEditAdd.Properties.NullValuePromptShowForEmptyValue = true;
            this.gridLookUpEditAdd.Properties.PopupView = this.gridLookUpEditViewAdd;
            this.gridLookUpEditAdd.Properties.ShowFooter = false;
            this.gridLookUpEditAdd.Size = new System.Drawing.Size(537, 20);
            this.gridLookUpEditAdd.StyleController = this.layoutControlMain;
            this.gridLookUpEditAdd.TabIndex = 2;
            this.gridLookUpEditAdd.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.gridLookUpEditAdd_QueryPopUp);
            this.gridLookUpEditAdd.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.gridLookUpEditAdd_CloseUp);
            // 
            // gridLookUpEditViewAdd
            // 
            this.gridLookUpEditViewAdd.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnLookupEditAttributeShort,
            this.gridColumnLookupEditAttributeLong});
            this.gridLookUpEditViewAdd.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridLookUpEditViewAdd.Name = "gridLookUpEditViewAdd";
            this.gridLookUpEditViewAdd.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridLookUpEditViewAdd.OptionsView.ShowGroupPanel = false;
            this.gridLookUpEditViewAdd.OptionsView.ShowIndicator = false;
            this.gridLookUpEditViewAdd.CustomDrawGroupRow += new DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventHandler(this.gridLookUpEditViewAdd_CustomDrawGroupRow);
            this.gridLookUpEditViewAdd.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridLookUpEditViewAdd_RowStyle);
            // 
            // gridColumnLookupEditAttributeShort
            // 
            this.gridColumnLookupEditAttributeShort.Caption = "Short";
            this.gridColumnLookupEditAttributeShort.FieldName = "AttributeShort";
            this.gridColumnLookupEditAttributeShort.Name = "gridColumnLookupEditAttributeShort";
            this.gridColumnLookupEditAttributeShort.OptionsColumn.AllowEdit = false;
            this.gridColumnLookupEditAttributeShort.Visible = true;
            this.gridColumnLookupEditAttributeShort.VisibleIndex = 0;
            this.gridColumnLookupEditAttributeShort.Width = 100;
            // 
            // gridColumnLookupEditAttributeLong
            // 
            this.gridColumnLookupEditAttributeLong.Caption = "Long";
            this.gridColumnLookupEditAttributeLong.FieldName = "AttributeLong";
            this.gridColumnLookupEditAttributeLong.Name = "gridColumnLookupEditAttributeLong";
            this.gridColumnLookupEditAttributeLong.OptionsColumn.AllowEdit = false;
            this.gridColumnLookupEditAttributeLong.Visible = true;
            this.gridColumnLookupEditAttributeLong.VisibleIndex = 1;
            this.gridColumnLookupEditAttributeLong.Width = 281;
            // 
            // simpleButtonAddListEntry
            // 
            this.simpleButtonAddListEntry.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonAddListEntry.Location = new System.Drawing.Point(825, 140);
            this.simpleButtonAddListEntry.Name = "simpleButtonAddListEntry";
            this.simpleButtonAddListEntry.Size = new System.Drawing.Size(255, 22);
            this.simpleButtonAddListEntry.StyleController = this.layoutControlMain;
            this.simpleButtonAddListEntry.TabIndex = 1;
            this.simpleButtonAddListEntry.Text = "Add";
            this.simpleButtonAddListEntry.Click += new System.EventHandler(this.simpleButtonAddListEntry_Click);
            // 
            // memoEditAttributeValue
            // 
            this.memoEditAttributeValue.Location = new System.Drawing.Point(567, 92);
            this.memoEditAttributeValue.Name = "memoEditAttributeValue";
            this.memoEditAttributeValue.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.memoEditAttributeValue.Size = new System.Drawing.Size(513, 483);
            this.memoEditAttributeValue.StyleController = this.layoutControlMain;
            this.memoEditAttributeValue.TabIndex = 1;
            this.memoEditAttributeValue.Leave += new System.EventHandler(this.memoEditAttributeValue_Leave);
            // 
            // textEditAttributeValue
            // 
            this.textEditAttributeValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditAttributeValue.Location = new System.Drawing.Point(567, 92);
            this.textEditAttributeValue.Name = "textEditAttributeValue";
            this.textEditAttributeValue.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.textEditAttributeValue.Size = new System.Drawing.Size(513, 20);
            this.textEditAttributeValue.StyleController = this.layoutControlMain;
            this.textEditAttributeValue.TabIndex = 5;
            this.textEditAttributeValue.Leave += new System.EventHandler(this.textEditAttributeValue_Leave);
            // 
            // spinEditAttributeValue
            // 
            this.spinEditAttributeValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spinEditAttributeValue.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinEditAttributeValue.Location = new System.Drawing.Point(567, 92);
            this.spinEditAttributeValue.Name = "spinEditAttributeValue";
            this.spinEditAttributeValue.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinEditAttributeValue.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.spinEditAttributeValue.Properties.MaxValue = new decimal(new int[] {
            -2,
            2147483647,
            0,
            0});
            this.spinEditAttributeValue.Size = new System.Drawing.Size(513, 20);
            this.spinEditAttributeValue.StyleController = this.layoutControlMain;
            this.spinEditAttributeValue.TabIndex = 1;
            this.spinEditAttributeValue.Leave += new System.EventHandler(this.spinEditAttributeValue_Leave);
            // 
            // textEditIncrCounter
            // 
            this.textEditIncrCounter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditIncrCounter.Location = new System.Drawing.Point(567, 92);
            this.textEditIncrCounter.Name = "textEditIncrCounter";
            this.textEditIncrCounter.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.textEditIncrCounter.Size = new System.Drawing.Size(513, 20);
            this.textEditIncrCounter.StyleController = this.layoutControlMain;
            this.textEditIncrCounter.TabIndex = 1;
            // 
            // dateEditAttributeValue
            // 
            this.dateEditAttributeValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dateEditAttributeValue.EditValue = null;
            this.dateEditAttributeValue.Location = new System.Drawing.Point(567, 92);
            this.dateEditAttributeValue.Name = "dateEditAttributeValue";
            editorButtonImageOptions2.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            editorButtonImageOptions2.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("editorButtonImageOptions2.SvgImage")));
            editorButtonImageOptions2.SvgImageSize = new System.Drawing.Size(10, 10);
            this.dateEditAttributeValue.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions2, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject25, serializableAppearanceObject26, serializableAppearanceObject27, serializableAppearanceObject28, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.dateEditAttributeValue.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateEditAttributeValue.Properties.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Vista;
            this.dateEditAttributeValue.Properties.ColumnCount = 2;
            this.dateEditAttributeValue.Properties.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.False;
            this.dateEditAttributeValue.Size = new System.Drawing.Size(513, 20);
            this.dateEditAttributeValue.StyleController = this.layoutControlMain;
            this.dateEditAttributeValue.TabIndex = 1;
            this.dateEditAttributeValue.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.popUp_CloseUp);
            this.dateEditAttributeValue.EditValueChanged += new System.EventHandler(this.dateEditAttributeValue_EditValueChanged);
            // 
            // textEditExpandValuesList
            // 
            this.textEditExpandValuesList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditExpandValuesList.EditValue = "";
            this.textEditExpandValuesList.Location = new System.Drawing.Point(567, 116);
            this.textEditExpandValuesList.Name = "textEditExpandValuesList";
            this.textEditExpandValuesList.Properties.NullText = "...or insert a new one";
            this.textEditExpandValuesList.Properties.NullValuePrompt = "...or insert a new one";
            this.textEditExpandValuesList.Properties.NullValuePromptShowForEmptyValue = true;
            this.textEditExpandValuesList.Properties.ShowNullValuePromptWhenFocused = true;
            this.textEditExpandValuesList.Size = new System.Drawing.Size(513, 20);
            this.textEditExpandValuesList.StyleController = this.layoutControlMain;
            this.textEditExpandValuesList.TabIndex = 1;
            // 
            // checkEditAttributeValue
            // 
            this.checkEditAttributeValue.Location = new System.Drawing.Point(567, 76);
            this.checkEditAttributeValue.Name = "checkEditAttributeValue";
            this.checkEditAttributeValue.Properties.Caption = "Value";
            this.checkEditAttributeValue.Size = new System.Drawing.Size(513, 19);
            this.checkEditAttributeValue.StyleController = this.layoutControlMain;
            this.checkEditAttributeValue.TabIndex = 1;
            this.checkEditAttributeValue.CheckedChanged += new System.EventHandler(this.checkEditAttributeValue_CheckedChanged);
            // 
            // lookUpEditAttributeValue
            // 
            this.lookUpEditAttributeValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lookUpEditAttributeValue.Location = new System.Drawing.Point(567, 92);
            this.lookUpEditAttributeValue.Name = "lookUpEditAttributeValue";
            editorButtonImageOptions3.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            editorButtonImageOptions3.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("editorButtonImageOptions3.SvgImage")));
            editorButtonImageOptions3.SvgImageSize = new System.Drawing.Size(10, 10);
            this.lookUpEditAttributeValue.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, editorButtonImageOptions3, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject35, serializableAppearanceObject36, serializableAppearanceObject37, serializableAppearanceObject38, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.lookUpEditAttributeValue.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("AttributeOptionName", "Option", 20, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.Ascending, DevExpress.Utils.DefaultBoolean.Default)});
            this.lookUpEditAttributeValue.Properties.DisplayMember = "AttributeOptionShort";
            this.lookUpEditAttributeValue.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.lookUpEditAttributeValue.Properties.NullText = "Choose a value...";
            this.lookUpEditAttributeValue.Properties.NullValuePrompt = "Choose a value...";
            this.lookUpEditAttributeValue.Properties.NullValuePromptShowForEmptyValue = true;
            this.lookUpEditAttributeValue.Properties.ShowFooter = false;
            this.lookUpEditAttributeValue.Properties.ShowHeader = false;
            this.lookUpEditAttributeValue.Properties.ShowNullValuePromptWhenFocused = true;
            this.lookUpEditAttributeValue.Size = new System.Drawing.Size(513, 20);
            this.lookUpEditAttributeValue.StyleController = this.layoutControlMain;
            this.lookUpEditAttributeValue.TabIndex = 1;
            this.lookUpEditAttributeValue.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.popUp_CloseUp);
            this.lookUpEditAttributeValue.Leave += new System.EventHandler(this.lookUpEditAttributeValue_Leave);
            // 
            // layoutControlGroupMain
            // 
            this.layoutControlGroupMain.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroupMain.GroupBordersVisible = false;
            this.layoutControlGroupMain.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlGroupAttributes,
            this.splitterItemAttributeItem,
            this.layoutControlGroupRightPanel,
            this.layoutControlGroupBottomBar});
            this.layoutControlGroupMain.Name = "Root";
            this.layoutControlGroupMain.Size = new System.Drawing.Size(1094, 623);
            this.layoutControlGroupMain.TextVisible = false;
            // 
            // layoutControlGroupAttributes
            // 
            this.layoutControlGroupAttributes.GroupBordersVisible = false;
            this.layoutControlGroupAttributes.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemGridAttributes,
            this.layoutControlItemLookupEditAddAttribute});
            this.layoutControlGroupAttributes.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupAttributes.Name = "layoutControlGroupAttributes";
            this.layoutControlGroupAttributes.Size = new System.Drawing.Size(541, 568);
            // 
            // layoutControlItemGridAttributes
            // 
            this.layoutControlItemGridAttributes.Control = this.gridControlAttributes;
            this.layoutControlItemGridAttributes.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemGridAttributes.Name = "layoutControlItemGridAttributes";
            this.layoutControlItemGridAttributes.Size = new System.Drawing.Size(541, 544);
            this.layoutControlItemGridAttributes.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemGridAttributes.TextVisible = false;
            // 
            // layoutControlItemLookupEditAddAttribute
            // 
            this.layoutControlItemLookupEditAddAttribute.Control = this.gridLookUpEditAdd;
            this.layoutControlItemLookupEditAddAttribute.Location = new System.Drawing.Point(0, 544);
            this.layoutControlItemLookupEditAddAttribute.Name = "layoutControlItemLookupEditAddAttribute";
            this.layoutControlItemLookupEditAddAttribute.Size = new System.Drawing.Size(541, 24);
            this.layoutControlItemLookupEditAddAttribute.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemLookupEditAddAttribute.TextVisible = false;
            // 
            // splitterItemAttributeItem
            // 
            this.splitterItemAttributeItem.AllowHotTrack = true;
            this.splitterItemAttributeItem.Location = new System.Drawing.Point(541, 0);
            this.splitterItemAttributeItem.Name = "splitterItemAttributeItem";
            this.splitterItemAttributeItem.Size = new System.Drawing.Size(12, 568);
            // 
            // layoutControlGroupRightPanel
            // 
            this.layoutControlGroupRightPanel.GroupBordersVisible = false;
            this.layoutControlGroupRightPanel.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.tabbedControlGroupAttributeTypes,
            this.layoutControlItemType});
            this.layoutControlGroupRightPanel.Location = new System.Drawing.Point(553, 0);
            this.layoutControlGroupRightPanel.Name = "layoutControlGroupRightPanel";
            this.layoutControlGroupRightPanel.Size = new System.Drawing.Size(523, 568);
            // 
            // tabbedControlGroupAttributeTypes
            // 
            this.tabbedControlGroupAttributeTypes.CustomizationFormText = "tabbedControlGroup1";
            this.tabbedControlGroupAttributeTypes.Location = new System.Drawing.Point(0, 40);
            this.tabbedControlGroupAttributeTypes.Name = "tabbedControlGroupAttributeTypes";
            this.tabbedControlGroupAttributeTypes.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.tabbedControlGroupAttributeTypes.SelectedTabPage = this.layoutControlGroupSpinEdit;
            this.tabbedControlGroupAttributeTypes.SelectedTabPageIndex = 6;
            this.tabbedControlGroupAttributeTypes.ShowTabHeader = DevExpress.Utils.DefaultBoolean.True;
            this.tabbedControlGroupAttributeTypes.Size = new System.Drawing.Size(523, 528);
            this.tabbedControlGroupAttributeTypes.Spacing = new DevExpress.XtraLayout.Utils.Padding(2, 2, 0, -2);
            this.tabbedControlGroupAttributeTypes.TabPages.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlGroupTypeEmpty,
            this.layoutControlGroupRTF,
            this.layoutControlGroupBool,
            this.layoutControlGroupEditList,
            this.layoutControlGroupFixList,
            this.layoutControlGroupIncr,
            this.layoutControlGroupSpinEdit,
            this.layoutControlGroupMemo,
            this.layoutControlGroupString});
            this.tabbedControlGroupAttributeTypes.Text = "TabGroup";
            // 
            // layoutControlGroupSpinEdit
            // 
            this.layoutControlGroupSpinEdit.GroupBordersVisible = false;
            this.layoutControlGroupSpinEdit.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemValueSpinEdit,
            this.emptySpaceItem7});
            this.layoutControlGroupSpinEdit.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupSpinEdit.Name = "layoutControlGroupSpinEdit";
            this.layoutControlGroupSpinEdit.Size = new System.Drawing.Size(517, 503);
            this.layoutControlGroupSpinEdit.Text = "SpinEdit";
            // 
            // layoutControlItemValueSpinEdit
            // 
            this.layoutControlItemValueSpinEdit.Control = this.spinEditAttributeValue;
            this.layoutControlItemValueSpinEdit.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemValueSpinEdit.Name = "layoutControlItemValueSpinEdit";
            this.layoutControlItemValueSpinEdit.Size = new System.Drawing.Size(517, 40);
            this.layoutControlItemValueSpinEdit.Text = "Value";
            this.layoutControlItemValueSpinEdit.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItemValueSpinEdit.TextSize = new System.Drawing.Size(26, 13);
            // 
            // emptySpaceItem7
            // 
            this.emptySpaceItem7.AllowHotTrack = false;
            this.emptySpaceItem7.Location = new System.Drawing.Point(0, 40);
            this.emptySpaceItem7.Name = "emptySpaceItem7";
            this.emptySpaceItem7.Size = new System.Drawing.Size(517, 463);
            this.emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroupTypeEmpty
            // 
            this.layoutControlGroupTypeEmpty.GroupBordersVisible = false;
            this.layoutControlGroupTypeEmpty.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem2});
            this.layoutControlGroupTypeEmpty.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupTypeEmpty.Name = "layoutControlGroupTypeEmpty";
            this.layoutControlGroupTypeEmpty.Size = new System.Drawing.Size(517, 503);
            this.layoutControlGroupTypeEmpty.Text = "Empty";
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(517, 503);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroupRTF
            // 
            this.layoutControlGroupRTF.CustomizationFormText = "Tab1";
            this.layoutControlGroupRTF.GroupBordersVisible = false;
            this.layoutControlGroupRTF.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemValueRtf});
            this.layoutControlGroupRTF.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupRTF.Name = "layoutControlGroupRTF";
            this.layoutControlGroupRTF.Padding = new DevExpress.XtraLayout.Utils.Padding(8, 8, 7, 7);
            this.layoutControlGroupRTF.Size = new System.Drawing.Size(517, 503);
            this.layoutControlGroupRTF.Text = "RTF";
            // 
            // layoutControlItemValueRtf
            // 
            this.layoutControlItemValueRtf.Control = this.richTextEditor;
            this.layoutControlItemValueRtf.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemValueRtf.Name = "layoutControlItemValueRtf";
            this.layoutControlItemValueRtf.Size = new System.Drawing.Size(517, 503);
            this.layoutControlItemValueRtf.Text = "Value";
            this.layoutControlItemValueRtf.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItemValueRtf.TextSize = new System.Drawing.Size(26, 13);
            // 
            // layoutControlGroupBool
            // 
            this.layoutControlGroupBool.CustomizationFormText = "Tab2";
            this.layoutControlGroupBool.GroupBordersVisible = false;
            this.layoutControlGroupBool.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemValueBool,
            this.emptySpaceItem3});
            this.layoutControlGroupBool.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupBool.Name = "layoutControlGroupBool";
            this.layoutControlGroupBool.Padding = new DevExpress.XtraLayout.Utils.Padding(8, 8, 7, 7);
            this.layoutControlGroupBool.Size = new System.Drawing.Size(517, 503);
            this.layoutControlGroupBool.Text = "Bool";
            // 
            // layoutControlItemValueBool
            // 
            this.layoutControlItemValueBool.Control = this.checkEditAttributeValue;
            this.layoutControlItemValueBool.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemValueBool.Name = "layoutControlItemValueBool";
            this.layoutControlItemValueBool.Size = new System.Drawing.Size(517, 23);
            this.layoutControlItemValueBool.Text = "Value";
            this.layoutControlItemValueBool.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemValueBool.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(0, 23);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(517, 480);
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroupEditList
            // 
            this.layoutControlGroupEditList.GroupBordersVisible = false;
            this.layoutControlGroupEditList.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemValueEditList,
            this.layoutControlItemExpandEditList,
            this.layoutControlItemButtonAdd,
            this.emptySpaceItemEditListAddButton,
            this.emptySpaceItem4});
            this.layoutControlGroupEditList.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupEditList.Name = "layoutControlGroupEditList";
            this.layoutControlGroupEditList.Size = new System.Drawing.Size(517, 503);
            this.layoutControlGroupEditList.Text = "EditList";
            // 
            // layoutControlItemValueEditList
            // 
            this.layoutControlItemValueEditList.Control = this.lookUpEditAttributeValue;
            this.layoutControlItemValueEditList.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemValueEditList.Name = "layoutControlItemValueEditList";
            this.layoutControlItemValueEditList.Size = new System.Drawing.Size(517, 40);
            this.layoutControlItemValueEditList.Text = "Value";
            this.layoutControlItemValueEditList.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItemValueEditList.TextSize = new System.Drawing.Size(26, 13);
            // 
            // layoutControlItemExpandEditList
            // 
            this.layoutControlItemExpandEditList.Control = this.textEditExpandValuesList;
            this.layoutControlItemExpandEditList.Location = new System.Drawing.Point(0, 40);
            this.layoutControlItemExpandEditList.Name = "layoutControlItemExpandEditList";
            this.layoutControlItemExpandEditList.Size = new System.Drawing.Size(517, 24);
            this.layoutControlItemExpandEditList.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemExpandEditList.TextVisible = false;
            // 
            // layoutControlItemButtonAdd
            // 
            this.layoutControlItemButtonAdd.Control = this.simpleButtonAddListEntry;
            this.layoutControlItemButtonAdd.Location = new System.Drawing.Point(258, 64);
            this.layoutControlItemButtonAdd.Name = "layoutControlItemButtonAdd";
            this.layoutControlItemButtonAdd.Size = new System.Drawing.Size(259, 26);
            this.layoutControlItemButtonAdd.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemButtonAdd.TextVisible = false;
            // 
            // emptySpaceItemEditListAddButton
            // 
            this.emptySpaceItemEditListAddButton.AllowHotTrack = false;
            this.emptySpaceItemEditListAddButton.Location = new System.Drawing.Point(0, 64);
            this.emptySpaceItemEditListAddButton.Name = "emptySpaceItemEditListAddButton";
            this.emptySpaceItemEditListAddButton.Size = new System.Drawing.Size(258, 26);
            this.emptySpaceItemEditListAddButton.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(0, 90);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(517, 413);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroupFixList
            // 
            this.layoutControlGroupFixList.GroupBordersVisible = false;
            this.layoutControlGroupFixList.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemValueFixList,
            this.emptySpaceItem5});
            this.layoutControlGroupFixList.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupFixList.Name = "layoutControlGroupFixList";
            this.layoutControlGroupFixList.Size = new System.Drawing.Size(517, 503);
            this.layoutControlGroupFixList.Text = "FixList";
            // 
            // layoutControlItemValueFixList
            // 
            this.layoutControlItemValueFixList.Control = this.dateEditAttributeValue;
            this.layoutControlItemValueFixList.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemValueFixList.Name = "layoutControlItemValueFixList";
            this.layoutControlItemValueFixList.Size = new System.Drawing.Size(517, 40);
            this.layoutControlItemValueFixList.Text = "Value";
            this.layoutControlItemValueFixList.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItemValueFixList.TextSize = new System.Drawing.Size(26, 13);
            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.AllowHotTrack = false;
            this.emptySpaceItem5.Location = new System.Drawing.Point(0, 40);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new System.Drawing.Size(517, 463);
            this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroupIncr
            // 
            this.layoutControlGroupIncr.GroupBordersVisible = false;
            this.layoutControlGroupIncr.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemValueIncr,
            this.emptySpaceItem6});
            this.layoutControlGroupIncr.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupIncr.Name = "layoutControlGroupIncr";
            this.layoutControlGroupIncr.Size = new System.Drawing.Size(517, 503);
            this.layoutControlGroupIncr.Text = "Incr";
            // 
            // layoutControlItemValueIncr
            // 
            this.layoutControlItemValueIncr.Control = this.textEditIncrCounter;
            this.layoutControlItemValueIncr.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemValueIncr.Name = "layoutControlItemValueIncr";
            this.layoutControlItemValueIncr.Size = new System.Drawing.Size(517, 40);
            this.layoutControlItemValueIncr.Text = "Value";
            this.layoutControlItemValueIncr.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItemValueIncr.TextSize = new System.Drawing.Size(26, 13);
            // 
            // emptySpaceItem6
            // 
            this.emptySpaceItem6.AllowHotTrack = false;
            this.emptySpaceItem6.Location = new System.Drawing.Point(0, 40);
            this.emptySpaceItem6.Name = "emptySpaceItem6";
            this.emptySpaceItem6.Size = new System.Drawing.Size(517, 463);
            this.emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlGroupMemo
            // 
            this.layoutControlGroupMemo.GroupBordersVisible = false;
            this.layoutControlGroupMemo.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemValueMemo});
            this.layoutControlGroupMemo.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupMemo.Name = "layoutControlGroupMemo";
            this.layoutControlGroupMemo.Size = new System.Drawing.Size(517, 503);
            this.layoutControlGroupMemo.Text = "Memo";
            // 
            // layoutControlItemValueMemo
            // 
            this.layoutControlItemValueMemo.Control = this.memoEditAttributeValue;
            this.layoutControlItemValueMemo.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemValueMemo.Name = "layoutControlItemValueMemo";
            this.layoutControlItemValueMemo.Size = new System.Drawing.Size(517, 503);
            this.layoutControlItemValueMemo.Text = "Value";
            this.layoutControlItemValueMemo.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItemValueMemo.TextSize = new System.Drawing.Size(26, 13);
            // 
            // layoutControlGroupString
            // 
            this.layoutControlGroupString.GroupBordersVisible = false;
            this.layoutControlGroupString.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemValueString,
            this.emptySpaceItem9});
            this.layoutControlGroupString.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroupString.Name = "layoutControlGroupString";
            this.layoutControlGroupString.Size = new System.Drawing.Size(517, 503);
            this.layoutControlGroupString.Text = "String";
            // 
            // layoutControlItemValueString
            // 
            this.layoutControlItemValueString.Control = this.textEditAttributeValue;
            this.layoutControlItemValueString.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemValueString.Name = "layoutControlItemValueString";
            this.layoutControlItemValueString.Size = new System.Drawing.Size(517, 40);
            this.layoutControlItemValueString.Text = "Value";
            this.layoutControlItemValueString.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItemValueString.TextSize = new System.Drawing.Size(26, 13);
            // 
            // emptySpaceItem9
            // 
            this.emptySpaceItem9.AllowHotTrack = false;
            this.emptySpaceItem9.Location = new System.Drawing.Point(0, 40);
            this.emptySpaceItem9.Name = "emptySpaceItem9";
            this.emptySpaceItem9.Size = new System.Drawing.Size(517, 463);
            this.emptySpaceItem9.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItemType
            // 
            this.layoutControlItemType.Control = this.textAttributDataType;
            this.layoutControlItemType.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemType.Name = "layoutControlItemType";
            this.layoutControlItemType.Size = new System.Drawing.Size(523, 40);
            this.layoutControlItemType.Text = "Type";
            this.layoutControlItemType.TextLocation = DevExpress.Utils.Locations.Left;
            this.layoutControlItemType.TextSize = new System.Drawing.Size(26, 13);
            // 
            // layoutControlGroupBottomBar
            // 
            this.layoutControlGroupBottomBar.GroupBordersVisible = false;
            this.layoutControlGroupBottomBar.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.simpleSeparatorBottomBar,
            this.layoutControlItemButtonClose,
            this.emptySpaceItemBottomBar});
            this.layoutControlGroupBottomBar.Location = new System.Drawing.Point(0, 568);
            this.layoutControlGroupBottomBar.Name = "layoutControlGroupBottomBar";
            this.layoutControlGroupBottomBar.Size = new System.Drawing.Size(1076, 39);
            // 
            // simpleSeparatorBottomBar
            // 
            this.simpleSeparatorBottomBar.AllowHotTrack = false;
            this.simpleSeparatorBottomBar.Location = new System.Drawing.Point(0, 0);
            this.simpleSeparatorBottomBar.Name = "simpleSeparatorBottomBar";
            this.simpleSeparatorBottomBar.Size = new System.Drawing.Size(1076, 13);
            this.simpleSeparatorBottomBar.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 6, 6);
            // 
            // layoutControlItemButtonClose
            // 
            this.layoutControlItemButtonClose.Control = this.buttonClose;
            this.layoutControlItemButtonClose.Location = new System.Drawing.Point(948, 13);
            this.layoutControlItemButtonClose.Name = "layoutControlItemButtonClose";
            this.layoutControlItemButtonClose.Size = new System.Drawing.Size(128, 26);
            this.layoutControlItemButtonClose.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemButtonClose.TextVisible = false;
            // 
            // emptySpaceItemBottomBar
            // 
            this.emptySpaceItemBottomBar.AllowHotTrack = false;
            this.emptySpaceItemBottomBar.Location = new System.Drawing.Point(0, 13);
            this.emptySpaceItemBottomBar.Name = "emptySpaceItemBottomBar";
            this.emptySpaceItemBottomBar.Size = new System.Drawing.Size(948, 26);
            this.emptySpaceItemBottomBar.TextSize = new System.Drawing.Size(0, 0);
            // 
            // directorySearcher1
            // 
            this.directorySearcher1.ClientTimeout = System.TimeSpan.Parse("-00:00:01");
            this.directorySearcher1.ServerPageTimeLimit = System.TimeSpan.Parse("-00:00:01");
            this.directorySearcher1.ServerTimeLimit = System.TimeSpan.Parse("-00:00:01");
            // 
            // barManagerAttributeEditor
            // 
            this.barManagerAttributeEditor.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
            this.barManagerAttributeEditor.DockControls.Add(this.barDockControlTop);
            this.barManagerAttributeEditor.DockControls.Add(this.barDockControlBottom);
            this.barManagerAttributeEditor.DockControls.Add(this.barDockControlLeft);
            this.barManagerAttributeEditor.DockControls.Add(this.barDockControlRight);
            this.barManagerAttributeEditor.Form = this;
            this.barManagerAttributeEditor.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItemDeleteAttribute,
            this.barButtonItemDisconnectAttribute});
            this.barManagerAttributeEditor.MaxItemId = 3;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.Text = "Tools";
            this.bar1.Visible = false;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManagerAttributeEditor;
            this.barDockControlTop.Size = new System.Drawing.Size(1094, 24);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 647);
            this.barDockControlBottom.Manager = this.barManagerAttributeEditor;
            this.barDockControlBottom.Size = new System.Drawing.Size(1094, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
            this.barDockControlLeft.Manager = this.barManagerAttributeEditor;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 623);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1094, 24);
            this.barDockControlRight.Manager = this.barManagerAttributeEditor;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 623);
            // 
            // barButtonItemDeleteAttribute
            // 
            this.barButtonItemDeleteAttribute.Caption = "Delete Attribute";
            this.barButtonItemDeleteAttribute.Id = 0;
            this.barButtonItemDeleteAttribute.Name = "barButtonItemDeleteAttribute";
            this.barButtonItemDeleteAttribute.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDeleteAttributeValue_ItemClick);
            // 
            // barButtonItemDisconnectAttribute
            // 
            this.barButtonItemDisconnectAttribute.Id = 2;
            this.barButtonItemDisconnectAttribute.Name = "barButtonItemDisconnectAttribute";
            // 
            // popupMenuAttributeEditor
            // 
            this.popupMenuAttributeEditor.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemDeleteAttribute)});
            this.popupMenuAttributeEditor.Manager = this.barManagerAttributeEditor;
            this.popupMenuAttributeEditor.Name = "popupMenuAttributeEditor";
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Location = new System.Drawing.Point(537, 218);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(537, 347);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(50, 20);
            // 
            // AttributeCollectionEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(1094, 647);
            this.Controls.Add(this.layoutControlMain);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AttributeCollectionEditorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AttributeCollectionEditorForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AttributeCollectionEditorForm_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlAttributes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewAttributes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonDelete)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonDeleteGreyed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textAttributDataType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlMain)).EndInit();
            this.layoutControlMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditAdd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridLookUpEditViewAdd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEditAttributeValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditAttributeValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditAttributeValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditIncrCounter.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditAttributeValue.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditAttributeValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditExpandValuesList.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAttributeValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditAttributeValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupAttributes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemGridAttributes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLookupEditAddAttribute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitterItemAttributeItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupRightPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabbedControlGroupAttributeTypes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupSpinEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueSpinEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupTypeEmpty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupRTF)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueRtf)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupBool)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueBool)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupEditList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueEditList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemExpandEditList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemButtonAdd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemEditListAddButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupFixList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueFixList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupIncr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueIncr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupMemo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueMemo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupString)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemValueString)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroupBottomBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.simpleSeparatorBottomBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemButtonClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemBottomBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManagerAttributeEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuAttributeEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
