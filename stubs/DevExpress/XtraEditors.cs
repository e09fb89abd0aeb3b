// Stand-in for DevExpress XtraEditors (not available here) over Windows Forms: only what Gartetix.GartetixX.Data calls.
// Each editor shows and edits its EditValue like the original: a text box (check box for CheckEdit) inside the editor, the
// null text as a grey prompt, spin buttons for SpinEdit, and a drop-down button that opens the list (LookUpEdit), the grid
// (GridLookUpEdit) or a calendar (DateEdit) in a popup. Closing the popup raises CloseUp and then takes the chosen value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Plain Form in this stub, unlike DevExpress, whose XtraForm paints its title bar and borders
    /// with the current skin.
    /// </summary>
    public class XtraForm : Form { }

    public class SimpleButtonImageOptions
    {
        public DefaultBoolean AllowGlyphSkinning { get; set; } = DefaultBoolean.Default;
        /// <summary>
        /// SvgImage and SvgImageSize are stored but never drawn in this stub, while a DevExpress
        /// SimpleButton paints the SVG image as its glyph.
        /// </summary>
        public SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
    }

    public class SimpleButton : Button
    {
        public SimpleButtonImageOptions ImageOptions { get; } = new SimpleButtonImageOptions();
        /// <summary>Layout control that styles the button (not used for painting here).</summary>
        public object StyleController { get; set; }
    }

    /// <summary>Base of the editors: a control holding an edit value and its settings (<see cref="Properties"/>).</summary>
    public class BaseEdit : Control
    {
        private readonly RepositoryItem _properties;
        private object _editValue;
        private SuperToolTip _superTip;
        private ToolTip _toolTip;

        public BaseEdit()
        {
            _properties = CreateRepositoryItem();
            _properties.OwnerEdit = this;
            BackColor = SystemColors.Window;
        }

        protected virtual RepositoryItem CreateRepositoryItem() => new RepositoryItem();

        public RepositoryItem Properties => _properties;

        public event EventHandler EditValueChanged;

        public virtual object EditValue
        {
            get => _editValue;
            set
            {
                if (Equals(_editValue, value)) return;
                _editValue = value;
                OnEditValueChanged();
            }
        }

        protected virtual void OnEditValueChanged()
        {
            UpdateDisplay();
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Text the editor shows for its value.</summary>
        public virtual string DisplayText => EditValue?.ToString() ?? string.Empty;

        public bool ReadOnly { get => _properties.ReadOnly; set => _properties.ReadOnly = value; }
        /// <summary>
        /// StyleController and ToolTipController are stored but unused in this stub; in DevExpress
        /// a style controller supplies the editor's look and a tool tip controller shows its hints,
        /// whereas here a plain Windows Forms ToolTip shows SuperTip.
        /// </summary>
        public object StyleController { get; set; }
        /// <summary>Tool tip controller of the editor (the project passes its own tool tip switch).</summary>
        public object ToolTipController { get; set; }

        public SuperToolTip SuperTip
        {
            get => _superTip;
            set
            {
                if (_superTip != null) _superTip.Changed -= OnSuperTipChanged;
                _superTip = value;
                if (_superTip != null) _superTip.Changed += OnSuperTipChanged;
                UpdateToolTip();
            }
        }

        /// <summary>Height of one line of the editor (font height plus border).</summary>
        internal virtual int PreferredEditHeight => (Font ?? DefaultFont).Height + 7;

        internal void OnPropertiesChanged() => UpdateDisplay();

        /// <summary>Shows the value and the settings in the inner controls.</summary>
        protected virtual void UpdateDisplay() { }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateDisplay();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            UpdateDisplay();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            UpdateToolTip();
        }

        private void OnSuperTipChanged(object sender, EventArgs e) => UpdateToolTip();

        private void UpdateToolTip()
        {
            if (_superTip == null && _toolTip == null) return;
            _toolTip = _toolTip ?? new ToolTip();
            _toolTip.ToolTipTitle = _superTip?.Title ?? string.Empty;
            string lText = _superTip?.Contents;
            _toolTip.SetToolTip(this, lText);
            foreach (Control lChild in Controls) _toolTip.SetToolTip(lChild, lText);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _toolTip?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Single-line text editor; <see cref="Control.Text"/> is the edit value as text.</summary>
    public class TextEdit : BaseEdit
    {
        private readonly Label _prompt;
        private bool _updating;
        private bool _typing;

        public TextEdit()
        {
            Box = CreateTextBox();
            Box.BorderStyle = BorderStyle.FixedSingle;
            Box.TextChanged += (s, e) => OnBoxTextChanged();
            Box.GotFocus += (s, e) => UpdatePrompt();
            Box.LostFocus += (s, e) => { UpdateDisplay(); };
            _prompt = new Label { ForeColor = SystemColors.GrayText, BackColor = SystemColors.Window, AutoSize = false, Visible = false, UseMnemonic = false,
                                  TextAlign = Box.Multiline ? ContentAlignment.TopLeft : ContentAlignment.MiddleLeft };
            _prompt.MouseDown += (s, e) => { Box.Focus(); OnPromptClicked(); };
            Controls.Add(Box);
            Controls.Add(_prompt);
            _prompt.BringToFront();
            Size = new Size(100, PreferredEditHeight);
        }

        /// <summary>The inner text box.</summary>
        internal TextBox Box { get; }

        protected virtual TextBox CreateTextBox() => new TextBox();

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();
        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;

        public override string Text
        {
            get => DisplayText;
            set => EditValue = value;
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            OnTextChanged(EventArgs.Empty);
        }

        /// <summary>Value for text the user typed; null keeps the current value.</summary>
        protected virtual object ParseText(string aText, out bool aValid)
        {
            aValid = true;
            return aText;
        }

        /// <summary>Whether the user may type into the box (lookups choose from their popup).</summary>
        protected virtual bool TextEditable => true;

        protected virtual void OnPromptClicked() { }

        private void OnBoxTextChanged()
        {
            if (_updating) return;
            object lValue = ParseText(Box.Text, out bool lValid);
            if (!lValid) { UpdatePrompt(); return; }
            _typing = true;
            try { EditValue = lValue; }
            finally { _typing = false; }
            UpdatePrompt();
        }

        protected override void UpdateDisplay()
        {
            if (!_typing)
            {
                _updating = true;
                try { if (Box.Text != DisplayText) Box.Text = DisplayText; }
                finally { _updating = false; }
            }
            Box.ReadOnly = Properties.ReadOnly || !TextEditable;
            Box.BackColor = Properties.ReadOnly || !Enabled ? SystemColors.Control : SystemColors.Window;
            UpdatePrompt();
        }

        private void UpdatePrompt()
        {
            string lPrompt = Properties.NullValuePrompt ?? Properties.NullText;
            bool lEmpty = string.IsNullOrEmpty(Box.Text) && (EditValue == null || Properties.NullValuePromptShowForEmptyValue || Properties.NullText != null);
            _prompt.Text = lPrompt ?? string.Empty;
            _prompt.BackColor = Box.BackColor;
            _prompt.Visible = lEmpty && !string.IsNullOrEmpty(lPrompt) && (!Box.Focused || Properties.ShowNullValuePromptWhenFocused);
        }

        /// <summary>Width kept free right of the text box (buttons).</summary>
        protected virtual int ButtonAreaWidth => 0;

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Box.Bounds = new Rectangle(0, 0, Math.Max(0, ClientSize.Width - ButtonAreaWidth), Box.Multiline ? ClientSize.Height : Math.Min(ClientSize.Height, Box.PreferredHeight));
            _prompt.Bounds = new Rectangle(Box.Left + 3, Box.Top + 2, Math.Max(0, Box.Width - 6), Math.Max(0, Box.Height - 4));
            LayoutButtons(new Rectangle(Box.Right, 0, ButtonAreaWidth, Box.Height));
        }

        protected virtual void LayoutButtons(Rectangle aArea) { }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            PerformLayout();
        }
    }

    public class MemoEdit : TextEdit
    {
        protected override TextBox CreateTextBox() => new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, WordWrap = true };
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemMemoEdit();
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
    }

    /// <summary>Numeric editor with up/down buttons; the value is a decimal.</summary>
    public class SpinEdit : TextEdit
    {
        private readonly Button _up = new Button { Text = "▲", FlatStyle = FlatStyle.Flat, TabStop = false };
        private readonly Button _down = new Button { Text = "▼", FlatStyle = FlatStyle.Flat, TabStop = false };

        public SpinEdit()
        {
            foreach (var lButton in new[] { _up, _down })
            {
                lButton.FlatAppearance.BorderSize = 1;
                lButton.Font = new Font(FontFamily.GenericSansSerif, 5f);
                lButton.Padding = Padding.Empty;
                Controls.Add(lButton);
            }
            _up.Click += (s, e) => Spin(1);
            _down.Click += (s, e) => Spin(-1);
            EditValue = 0m;
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemSpinEdit();
        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;

        public decimal Value
        {
            get => EditValue == null ? 0m : Convert.ToDecimal(EditValue, CultureInfo.CurrentCulture);
            set => EditValue = value;
        }

        public override string DisplayText => EditValue == null ? string.Empty : Convert.ToDecimal(EditValue, CultureInfo.CurrentCulture).ToString(CultureInfo.CurrentCulture);

        protected override object ParseText(string aText, out bool aValid)
        {
            aValid = decimal.TryParse(aText, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal lValue);
            if (aValid && !Properties.IsFloatValue) aValid = lValue == decimal.Truncate(lValue);
            return aValid ? Clamp(lValue) : null;
        }

        private decimal Clamp(decimal aValue)
        {
            if (Properties.MinValue == 0m && Properties.MaxValue == 0m) return aValue;
            return Math.Max(Properties.MinValue, Math.Min(Properties.MaxValue, aValue));
        }

        private void Spin(int aDirection)
        {
            if (Properties.ReadOnly || !Enabled) return;
            Box.Focus();
            Value = Clamp(Value + aDirection * Properties.Increment);
        }

        protected override int ButtonAreaWidth => 16;

        protected override void LayoutButtons(Rectangle aArea)
        {
            _up.Bounds = new Rectangle(aArea.X, aArea.Y, aArea.Width, aArea.Height / 2);
            _down.Bounds = new Rectangle(aArea.X, aArea.Y + aArea.Height / 2, aArea.Width, aArea.Height - aArea.Height / 2);
        }
    }

    /// <summary>Editor with a drop-down part: the button (or a click on a lookup's text) opens the popup.</summary>
    public class PopupBaseEdit : TextEdit
    {
        private readonly Button _dropButton = new Button { Text = "▼", FlatStyle = FlatStyle.Flat, TabStop = false };
        private ToolStripDropDown _dropDown;
        private Control _popupControl;
        private bool _closing;

        public event CancelEventHandler QueryPopUp;
        public event CloseUpEventHandler CloseUp;

        public PopupBaseEdit()
        {
            _dropButton.FlatAppearance.BorderSize = 1;
            _dropButton.Font = new Font(FontFamily.GenericSansSerif, 6f);
            _dropButton.Click += (s, e) => { if (IsPopupOpen) ClosePopup(); else ShowPopup(); };
            Controls.Add(_dropButton);
            Box.KeyDown += (s, e) =>
            {
                if ((e.KeyCode == Keys.Down && e.Alt) || e.KeyCode == Keys.F4) { ShowPopup(); e.Handled = true; }
            };
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemPopupBase();
        public new RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)base.Properties;

        public bool IsPopupOpen => _dropDown != null && _dropDown.Visible;

        protected override int ButtonAreaWidth => 18;

        protected override void LayoutButtons(Rectangle aArea) => _dropButton.Bounds = aArea;

        protected override void OnPromptClicked()
        {
            if (!TextEditable) ShowPopup();
        }

        protected override void UpdateDisplay()
        {
            base.UpdateDisplay();
            _dropButton.Enabled = Enabled && !Properties.ReadOnly;
        }

        /// <summary>Control shown in the popup.</summary>
        protected virtual Control CreatePopupControl() => new Panel();

        /// <summary>Size of the popup when the settings give none.</summary>
        protected virtual Size DefaultPopupSize => new Size(Width, 200);

        /// <summary>Value chosen in the popup.</summary>
        protected virtual object GetPopupValue() => EditValue;

        public void ShowPopup()
        {
            if (IsPopupOpen || !Enabled || Properties.ReadOnly) return;
            var lArgs = new CancelEventArgs();
            QueryPopUp?.Invoke(this, lArgs);
            if (lArgs.Cancel) return;

            Size lSize = Properties.PopupFormSize.IsEmpty ? DefaultPopupSize : Properties.PopupFormSize;
            lSize = new Size(Math.Max(lSize.Width, Properties.PopupFormMinSize.Width), Math.Max(lSize.Height, Properties.PopupFormMinSize.Height));
            _popupControl = CreatePopupControl();
            _popupControl.Font = Font;
            _popupControl.Size = lSize;
            var lHost = new ToolStripControlHost(_popupControl) { AutoSize = false, Size = lSize, Margin = Padding.Empty, Padding = Padding.Empty };
            _dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoClose = true };
            _dropDown.Items.Add(lHost);
            _dropDown.Closed += (s, e) => { if (!_closing) FinishPopup(false); };
            _dropDown.Show(this, new Point(0, Height));
            _popupControl.Focus();
        }

        public void ClosePopup() => ClosePopup(true);

        public void CancelPopup() => ClosePopup(false);

        /// <summary>Closes the popup from inside it (a row or date was chosen, or Escape pressed).</summary>
        internal void ClosePopup(bool aAccept)
        {
            if (_dropDown == null) return;
            _closing = true;
            try { _dropDown.Close(); }
            finally { _closing = false; }
            FinishPopup(aAccept);
        }

        private void FinishPopup(bool aAccept)
        {
            if (_dropDown == null) return;
            object lValue = aAccept ? GetPopupValue() : EditValue;
            var lDropDown = _dropDown;
            _dropDown = null;
            _popupControl = null;
            if (!IsDisposed && IsHandleCreated) BeginInvoke(new Action(lDropDown.Dispose));
            var lArgs = new CloseUpEventArgs(lValue, aAccept);
            CloseUp?.Invoke(this, lArgs);
            if (lArgs.AcceptValue && !Properties.ReadOnly) EditValue = lArgs.Value;
            if (!IsDisposed && Box.CanFocus) Box.Focus();
        }
    }

    /// <summary>Date editor: the text is the short date, the popup a month calendar.</summary>
    public class DateEdit : PopupBaseEdit
    {
        private MonthCalendar _calendar;

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemDateEdit();
        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;

        public DateTime DateTime
        {
            get => EditValue is DateTime d ? d : DateTime.MinValue;
            set => EditValue = value;
        }

        public override string DisplayText => EditValue is DateTime d ? d.ToString("d", CultureInfo.CurrentCulture) : string.Empty;

        protected override object ParseText(string aText, out bool aValid)
        {
            if (string.IsNullOrWhiteSpace(aText)) { aValid = true; return null; }
            aValid = DateTime.TryParse(aText, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime lDate);
            return aValid ? (object)lDate : null;
        }

        protected override Size DefaultPopupSize => new Size(230 * Math.Max(1, Math.Min(2, Properties.ColumnCount)), 170);

        protected override Control CreatePopupControl()
        {
            _calendar = new MonthCalendar { MaxSelectionCount = 1, CalendarDimensions = new Size(Math.Max(1, Math.Min(2, Properties.ColumnCount)), 1) };
            if (EditValue is DateTime d) _calendar.SetDate(d);
            _calendar.DateSelected += (s, e) => ClosePopup(true);
            _calendar.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) ClosePopup(true);
                else if (e.KeyCode == Keys.Escape) ClosePopup(false);
            };
            return _calendar;
        }

        protected override object GetPopupValue() => _calendar?.SelectionStart.Date ?? EditValue;
    }

    /// <summary>Lookup editor: the popup lists the rows of <c>Properties.DataSource</c> in the lookup columns; the value is the chosen row.</summary>
    public class LookUpEdit : PopupBaseEdit
    {
        private GridControl _popupGrid;

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemLookUpEdit();
        public new RepositoryItemLookUpEdit Properties => (RepositoryItemLookUpEdit)base.Properties;

        protected override bool TextEditable => false;

        public override string DisplayText
        {
            get
            {
                if (EditValue == null || !(Properties.DataSource is IEnumerable lRows) || !lRows.Cast<object>().Any(r => ReferenceEquals(r, EditValue) || Equals(r, EditValue)))
                    return string.Empty;
                if (string.IsNullOrEmpty(Properties.DisplayMember)) return EditValue.ToString();
                return GridView.GetFieldValue(EditValue, Properties.DisplayMember)?.ToString() ?? string.Empty;
            }
        }

        protected override Size DefaultPopupSize
        {
            get
            {
                int lRows = Math.Max(1, Properties.DropDownRows);
                int lRowHeight = GridView.RowHeightFor(Font);
                return new Size(Width, lRows * lRowHeight + (Properties.ShowHeader ? GridView.HeaderHeightFor(Font) : 0) + 2);
            }
        }

        protected override Control CreatePopupControl()
        {
            var lView = new GridView();
            lView.OptionsView.ShowColumnHeaders = Properties.ShowHeader;
            lView.OptionsView.ShowIndicator = false;
            int lIndex = 0;
            foreach (var lInfo in Properties.Columns)
                lView.Columns.Add(new GridColumn { FieldName = lInfo.FieldName, Caption = lInfo.Caption, Visible = true, VisibleIndex = lIndex++, Width = 100 });
            _popupGrid = GridView.CreatePopupGrid(lView, Properties.DataSource, EditValue, aAccept => ClosePopup(aAccept));
            return _popupGrid;
        }

        protected override object GetPopupValue() => ((GridView)_popupGrid?.MainView)?.GetFocusedRow();
    }

    /// <summary>Lookup editor whose popup is a grid view (<c>Properties.View</c>) over <c>Properties.DataSource</c>.</summary>
    public class GridLookUpEdit : PopupBaseEdit
    {
        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemGridLookUpEdit();
        public new RepositoryItemGridLookUpEdit Properties => (RepositoryItemGridLookUpEdit)base.Properties;

        protected override bool TextEditable => false;

        /// <summary>Height of one line of the editor.</summary>
        public int CalcMinHeight() => PreferredEditHeight;

        protected override Control CreatePopupControl() => GridView.CreatePopupGrid(Properties.View, Properties.DataSource, EditValue, aAccept => ClosePopup(aAccept));

        protected override object GetPopupValue() => Properties.View.GetFocusedRow();
    }

    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox _box = new CheckBox { AutoSize = false, Dock = DockStyle.Fill, UseMnemonic = false };
        private bool _updating;

        public CheckEdit()
        {
            _box.CheckedChanged += (s, e) => { if (!_updating) EditValue = _box.Checked; };
            Controls.Add(_box);
            BackColor = SystemColors.Control;
            EditValue = false;
        }

        protected override RepositoryItem CreateRepositoryItem() => new RepositoryItemCheckEdit();
        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;

        public event EventHandler CheckedChanged;

        public bool Checked
        {
            get => EditValue is bool b && b;
            set => EditValue = value;
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            CheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The caption shown next to the box.</summary>
        public override string Text
        {
            get => Properties.Caption ?? string.Empty;
            set => Properties.Caption = value;
        }

        protected override void UpdateDisplay()
        {
            _updating = true;
            try
            {
                _box.Checked = Checked;
                _box.Text = Properties.Caption ?? string.Empty;
                _box.AutoCheck = !Properties.ReadOnly;
            }
            finally { _updating = false; }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Combo, Delete }

    public enum EditValueChangedFiringMode { Default, Buffered }

    public enum TextEditStyles { Standard, DisableTextEditor }

    public class EditorButtonImageOptions
    {
        public DefaultBoolean AllowGlyphSkinning { get; set; } = DefaultBoolean.Default;
        public SvgImage SvgImage { get; set; }
        public Size SvgImageSize { get; set; }
    }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        /// <summary>
        /// Width, isLeft, image options, shortcut, the four appearances, toolTip, tag, superTip and
        /// toolTipAnchor are dropped in this stub, unlike DevExpress, whose EditorButton keeps them
        /// as properties.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            EditorButtonImageOptions imageOptions, KeyShortcut shortcut,
            SerializableAppearanceObject appearance, SerializableAppearanceObject appearanceHovered,
            SerializableAppearanceObject appearancePressed, SerializableAppearanceObject appearanceDisabled,
            string toolTip, object tag, SuperToolTip superTip, ToolTipAnchor toolTipAnchor)
            : this(kind)
        {
            Caption = caption;
            Enabled = enabled;
            Visible = visible;
        }

        public ButtonPredefines Kind { get; }
        public string Caption { get; }
        public bool Enabled { get; } = true;
        public bool Visible { get; } = true;
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
    }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo() { }

        /// <summary>
        /// Width, format type and string, visibility, alignment and allowSort are dropped in this
        /// stub, unlike DevExpress, whose LookUpColumnInfo keeps them and applies them to the
        /// popup's column.
        /// </summary>
        public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString,
            bool visible, HorzAlignment alignment, ColumnSortOrder sortOrder, DefaultBoolean allowSort)
        {
            FieldName = fieldName;
            Caption = caption;
            SortOrder = sortOrder;
        }

        public string FieldName { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// SortOrder is stored but the popup grid is never sorted by it in this stub, unlike a
        /// DevExpress lookup, which sorts its rows by the column's sort order.
        /// </summary>
        public ColumnSortOrder SortOrder { get; set; }
    }

    public class LookUpColumnInfoCollection : Collection<LookUpColumnInfo>
    {
        public void AddRange(LookUpColumnInfo[] columns) { foreach (var c in columns) Add(c); }
    }

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(object value) : this(value, true) { }
        public CloseUpEventArgs(object value, bool acceptValue) { Value = value; AcceptValue = acceptValue; }
        public object Value { get; set; }
        public bool AcceptValue { get; set; }
    }

    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;

    public enum CalendarView { Default, Vista }

    /// <summary>Settings of an editor (its <c>Properties</c>) or an in-grid cell editor.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool _readOnly;
        private int _updateCount;

        /// <summary>Editor these settings belong to (null for a grid's cell editor).</summary>
        internal BaseEdit OwnerEdit { get; set; }

        public string Name { get; set; }
        public bool ReadOnly { get => _readOnly; set => Set(ref _readOnly, value); }
        /// <summary>
        /// AutoHeight is stored but not applied in this stub, so an editor keeps whatever height it
        /// is given, unlike DevExpress, where a true value fits the editor's height to its font.
        /// </summary>
        public bool AutoHeight { get; set; } = true;

        protected void Set<T>(ref T aField, T aValue)
        {
            if (Equals(aField, aValue)) return;
            aField = aValue;
            OnChanged();
        }

        protected void OnChanged()
        {
            if (_updateCount == 0) OwnerEdit?.OnPropertiesChanged();
        }

        public void BeginUpdate() => _updateCount++;

        public void EndUpdate()
        {
            if (_updateCount > 0) _updateCount--;
            OnChanged();
        }

        void ISupportInitialize.BeginInit() => BeginUpdate();
        void ISupportInitialize.EndInit() => EndUpdate();
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private string _nullText;
        private string _nullValuePrompt;
        private bool _nullValuePromptShowForEmptyValue;
        private bool _showNullValuePromptWhenFocused;

        public string NullText { get => _nullText; set => Set(ref _nullText, value); }
        public string NullValuePrompt { get => _nullValuePrompt; set => Set(ref _nullValuePrompt, value); }
        public bool NullValuePromptShowForEmptyValue { get => _nullValuePromptShowForEmptyValue; set => Set(ref _nullValuePromptShowForEmptyValue, value); }
        public bool ShowNullValuePromptWhenFocused { get => _showNullValuePromptWhenFocused; set => Set(ref _showNullValuePromptWhenFocused, value); }
        /// <summary>
        /// Stored but ignored in this stub: EditValueChanged is raised on every change, whereas
        /// DevExpress in Buffered mode holds it back until typing pauses.
        /// </summary>
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
        /// <summary>
        /// DisplayFormat and EditFormat are never used when DisplayText is built in this stub,
        /// unlike DevExpress, where they format the shown and edited text.
        /// </summary>
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public RepositoryItemMemoEdit() { AutoHeight = false; }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        /// <summary>
        /// Buttons are never shown on the editor in this stub, unlike a DevExpress ButtonEdit,
        /// which draws them beside the text. TextEditStyle is ignored too, so DisableTextEditor
        /// does not stop typing here.
        /// </summary>
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get; set; }
        public event ButtonPressedEventHandler ButtonClick;

        /// <summary>Raised when a button of this editor (in a grid cell) is pressed.</summary>
        internal void RaiseButtonClick(object aSender, EditorButton aButton) => ButtonClick?.Invoke(aSender, new ButtonPressedEventArgs(aButton));
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        private bool _isFloatValue = true;
        private decimal _maxValue;
        private decimal _minValue;

        public bool IsFloatValue { get => _isFloatValue; set => Set(ref _isFloatValue, value); }
        public decimal MaxValue { get => _maxValue; set => Set(ref _maxValue, value); }
        public decimal MinValue { get => _minValue; set => Set(ref _minValue, value); }
        public decimal Increment { get; set; } = 1m;
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        /// <summary>
        /// ShowFooter is ignored in this stub; its popups have no footer, unlike DevExpress, whose
        /// popup editors can show a footer area.
        /// </summary>
        public bool ShowFooter { get; set; } = true;
        public Size PopupFormSize { get; set; }
        public Size PopupFormMinSize { get; set; }
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        /// <summary>
        /// CalendarTimeProperties, CalendarView and VistaDisplayMode are stored but do not change
        /// the plain MonthCalendar popup of this stub, unlike the DevExpress calendar, which they
        /// style and extend.
        /// </summary>
        public RepositoryItemButtonEdit CalendarTimeProperties { get; } = new RepositoryItemButtonEdit();
        public CalendarView CalendarView { get; set; }
        public int ColumnCount { get; set; } = 1;
        public DefaultBoolean VistaDisplayMode { get; set; } = DefaultBoolean.Default;
    }

    public class RepositoryItemLookUpEdit : RepositoryItemPopupBase
    {
        private object _dataSource;
        private string _displayMember;

        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
        public object DataSource { get => _dataSource; set => Set(ref _dataSource, value); }
        public string DisplayMember { get => _displayMember; set => Set(ref _displayMember, value); }
        public int DropDownRows { get; set; } = 7;
        public bool ShowHeader { get; set; } = true;
    }

    public class RepositoryItemGridLookUpEdit : RepositoryItemPopupBase
    {
        private object _dataSource;

        public object DataSource { get => _dataSource; set => Set(ref _dataSource, value); }
        /// <summary>
        /// AllowNullInput and ImmediatePopup are ignored in this stub: the text cannot be typed
        /// into, and nothing clears the value or opens the popup on typing, as the DevExpress
        /// GridLookUpEdit does.
        /// </summary>
        public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
        public bool ImmediatePopup { get; set; }
        public GridView View { get; set; } = new GridView();
        public BaseView PopupView { get => View; set => View = (GridView)value; }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption;

        public string Caption { get => _caption; set => Set(ref _caption, value); }
        /// <summary>
        /// AllowGrayed is ignored in this stub; Checked and the inner box know only true and false,
        /// unlike a DevExpress CheckEdit, which with AllowGrayed set also takes a third,
        /// indeterminate state.
        /// </summary>
        public bool AllowGrayed { get; set; }
    }
}
