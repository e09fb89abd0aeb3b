// Stand-in for DevExpress XtraLayout (not available here) over Windows Forms: only what Gartetix.GartetixX.Data calls.
// The layout control places its child controls by the item tree under Root: each item at its Location/Size inside its group
// (tab pages inside their tabbed group, only the selected page shown), the item's text as a label left of the control, the
// whole tree scaled to the control's size. Hidden items (Visibility Never) hide their control, a disabled group disables its
// controls; the control paints the labels, separators, splitters and, where shown, the tab headers (a click selects a page).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;
using Padding = DevExpress.XtraLayout.Utils.Padding;

namespace DevExpress.XtraLayout
{
    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    /// <summary>Panel whose child controls are arranged by the item tree under <see cref="Root"/>.</summary>
    public class LayoutControl : Panel, ISupportInitialize
    {
        private const int ItemPadding = 2;
        private const int TextSpacing = 5;
        private const int TabHeaderHeight = 22;
        private LayoutControlGroup _root;
        private readonly List<Tuple<Rectangle, string, bool>> _labels = new List<Tuple<Rectangle, string, bool>>();
        private readonly List<Tuple<Rectangle, bool>> _lines = new List<Tuple<Rectangle, bool>>();
        private readonly List<Tuple<Rectangle, TabbedControlGroup, LayoutGroup>> _tabs = new List<Tuple<Rectangle, TabbedControlGroup, LayoutGroup>>();

        public LayoutControl()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// Nothing here reads this value, so no customization form ever opens at run time, whereas
        /// in DevExpress a true value lets the end user customize the layout while the program
        /// runs.
        /// </summary>
        public bool AllowCustomization { get; set; } = true;
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public LayoutControlGroup Root
        {
            get => _root;
            set
            {
                if (_root != null) _root.OwnerControl = null;
                _root = value;
                if (_root != null) _root.OwnerControl = this;
                PerformLayout();
            }
        }

        internal void RequestLayout()
        {
            PerformLayout();
            Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Arrange();
        }

        private void Arrange()
        {
            _labels.Clear();
            _lines.Clear();
            _tabs.Clear();
            if (_root == null || _root.Size.Width <= 0 || _root.Size.Height <= 0) return;

            // Items sit inside the root's margin (what the root's size leaves around its items), scaled to the control
            int lRight = 0, lBottom = 0;
            foreach (BaseLayoutItem lItem in _root.Items)
            {
                lRight = Math.Max(lRight, lItem.Location.X + lItem.Size.Width);
                lBottom = Math.Max(lBottom, lItem.Location.Y + lItem.Size.Height);
            }
            var lOrigin = new Point(Math.Max(0, (_root.Size.Width - lRight) / 2), Math.Max(0, (_root.Size.Height - lBottom) / 2));
            float lScaleX = ClientSize.Width / (float)_root.Size.Width;
            float lScaleY = ClientSize.Height / (float)_root.Size.Height;
            ArrangeGroup(_root, lOrigin, true, lScaleX, lScaleY);
        }

        private static Rectangle Scale(Rectangle aRect, float aScaleX, float aScaleY)
        {
            int lLeft = (int)Math.Round(aRect.Left * aScaleX), lTop = (int)Math.Round(aRect.Top * aScaleY);
            int lRight = (int)Math.Round(aRect.Right * aScaleX), lBottom = (int)Math.Round(aRect.Bottom * aScaleY);
            return Rectangle.FromLTRB(lLeft, lTop, lRight, lBottom);
        }

        private void ArrangeGroup(LayoutGroup aGroup, Point aOrigin, bool aVisible, float aScaleX, float aScaleY)
        {
            foreach (BaseLayoutItem lItem in aGroup.Items)
                ArrangeItem(lItem, aOrigin, aVisible, aScaleX, aScaleY);
        }

        private void ArrangeItem(BaseLayoutItem aItem, Point aOrigin, bool aVisible, float aScaleX, float aScaleY)
        {
            var lRect = new Rectangle(aOrigin.X + aItem.Location.X, aOrigin.Y + aItem.Location.Y, aItem.Size.Width, aItem.Size.Height);
            bool lVisible = aVisible && aItem.Visibility != LayoutVisibility.Never;
            Rectangle lBounds = Scale(lRect, aScaleX, aScaleY);
            switch (aItem)
            {
                case LayoutControlItem lControlItem:
                    ArrangeControl(lControlItem, lBounds, lVisible);
                    break;
                case TabbedControlGroup lTabbed:
                    bool lHeaders = lTabbed.ShowTabHeader != DefaultBoolean.False;
                    var lPageOrigin = new Point(lRect.X + 3, lRect.Y + (lHeaders ? TabHeaderHeight + 3 : 3));
                    int x = lBounds.X + 2;
                    foreach (LayoutGroup lPage in lTabbed.TabPages)
                    {
                        bool lSelected = lPage == lTabbed.SelectedTabPage;
                        ArrangeGroup(lPage, lPageOrigin, lVisible && lSelected, aScaleX, aScaleY);
                        if (lVisible && lHeaders)
                        {
                            int lWidth = TextRenderer.MeasureText(lPage.Text ?? lPage.Name ?? string.Empty, Font).Width + 16;
                            _tabs.Add(Tuple.Create(new Rectangle(x, lBounds.Y, lWidth, TabHeaderHeight), lTabbed, lPage));
                            x += lWidth;
                        }
                    }
                    if (lVisible && lHeaders)
                        _lines.Add(Tuple.Create(new Rectangle(lBounds.X, lBounds.Y + TabHeaderHeight, lBounds.Width, 1), false));
                    break;
                case LayoutGroup lGroup:
                    ArrangeGroup(lGroup, lRect.Location, lVisible, aScaleX, aScaleY);
                    break;
                case SimpleSeparator _:
                    if (lVisible) _lines.Add(Tuple.Create(new Rectangle(lBounds.X, lBounds.Y + lBounds.Height / 2, lBounds.Width, 1), false));
                    break;
                case SplitterItem _:
                    if (lVisible) _lines.Add(Tuple.Create(new Rectangle(lBounds.X + lBounds.Width / 2 - 1, lBounds.Y + 4, 2, Math.Max(0, lBounds.Height - 8)), true));
                    break;
            }
        }

        private void ArrangeControl(LayoutControlItem aItem, Rectangle aBounds, bool aVisible)
        {
            Rectangle lArea = Rectangle.Inflate(aBounds, -ItemPadding, -ItemPadding);
            if (aItem.TextVisible && !string.IsNullOrEmpty(aItem.Text))
            {
                int lTextWidth = Math.Max(aItem.TextSize.Width, TextRenderer.MeasureText(aItem.Text, Font).Width);
                if (aVisible) _labels.Add(Tuple.Create(new Rectangle(lArea.X, lArea.Y, lTextWidth, lArea.Height), aItem.Text, aItem.EffectiveEnabled));
                lArea = Rectangle.FromLTRB(lArea.Left + lTextWidth + TextSpacing, lArea.Top, lArea.Right, lArea.Bottom);
            }
            Control lControl = aItem.Control;
            if (lControl == null) return;
            if (lControl is BaseEdit lEdit && lEdit.Properties.AutoHeight)
            {
                // Editors of one line keep their height and sit in the middle of the item
                int lHeight = Math.Min(lArea.Height, lEdit.PreferredEditHeight);
                lArea = new Rectangle(lArea.X, lArea.Y + (lArea.Height - lHeight) / 2, lArea.Width, lHeight);
            }
            if (lControl.Parent != this && aVisible) Controls.Add(lControl);
            lControl.Bounds = new Rectangle(lArea.X, lArea.Y, Math.Max(0, lArea.Width), Math.Max(0, lArea.Height));
            lControl.Visible = aVisible;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var lLabel in _labels)
                TextRenderer.DrawText(e.Graphics, lLabel.Item2, Font, lLabel.Item1, lLabel.Item3 ? ForeColor : SystemColors.GrayText,
                                      TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            foreach (var lLine in _lines)
                using (var lBrush = new SolidBrush(lLine.Item2 ? SystemColors.ControlLight : SystemColors.ControlDark))
                    e.Graphics.FillRectangle(lBrush, lLine.Item1);
            foreach (var lTab in _tabs)
            {
                bool lSelected = lTab.Item3 == lTab.Item2.SelectedTabPage;
                using (var lBrush = new SolidBrush(lSelected ? SystemColors.Window : SystemColors.Control))
                    e.Graphics.FillRectangle(lBrush, lTab.Item1);
                ControlPaint.DrawBorder(e.Graphics, lTab.Item1, SystemColors.ControlDark, ButtonBorderStyle.Solid);
                TextRenderer.DrawText(e.Graphics, lTab.Item3.Text ?? lTab.Item3.Name, Font, lTab.Item1, ForeColor,
                                      TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var lTab = _tabs.FirstOrDefault(t => t.Item1.Contains(e.Location));
            if (lTab != null) lTab.Item2.SelectedTabPage = lTab.Item3;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => RequestLayout();
    }

    /// <summary>An entry of the layout tree.</summary>
    public class BaseLayoutItem : Component, ISupportInitialize
    {
        private string _text;
        private bool _textVisible = true;
        private LayoutVisibility _visibility = LayoutVisibility.Always;
        private bool _enabled = true;

        /// <summary>Group (or tabbed group) holding this item.</summary>
        internal BaseLayoutItem ParentItem { get; set; }

        public string Name { get; set; }
        public string Text { get => _text; set { _text = value; RequestLayout(); } }
        public string CustomizationFormText { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get => _textVisible; set { _textVisible = value; RequestLayout(); } }
        /// <summary>
        /// Nothing here reads TextLocation, so ArrangeControl always puts the label left of the
        /// control, whereas DevExpress can also place the text above, right of or below the
        /// control.
        /// </summary>
        public Locations TextLocation { get; set; }
        public LayoutVisibility Visibility { get => _visibility; set { _visibility = value; RequestLayout(); } }
        public bool AllowHotTrack { get; set; }
        /// <summary>
        /// Padding and Spacing are never read; ArrangeControl only shrinks each item by the fixed
        /// ItemPadding, whereas DevExpress sizes and spaces items by these distances.
        /// </summary>
        public Padding Padding { get; set; }
        public Padding Spacing { get; set; }

        /// <summary>A disabled item disables the controls it holds.</summary>
        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                foreach (Control lControl in Controls()) lControl.Enabled = value;
                RequestLayout();
            }
        }

        internal bool EffectiveEnabled => _enabled && (ParentItem?.EffectiveEnabled ?? true);

        internal virtual LayoutControl Owner => ParentItem?.Owner;

        /// <summary>Controls held by this item and the items under it.</summary>
        internal virtual IEnumerable<Control> Controls() => Enumerable.Empty<Control>();

        protected void RequestLayout() => Owner?.RequestLayout();

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class LayoutItemCollection : CollectionBase
    {
        private readonly BaseLayoutItem _owner;

        internal LayoutItemCollection(BaseLayoutItem aOwner) { _owner = aOwner; }

        public void AddRange(BaseLayoutItem[] items) { foreach (var i in items) List.Add(i); }

        protected override void OnInsertComplete(int index, object value)
        {
            ((BaseLayoutItem)value).ParentItem = _owner;
            base.OnInsertComplete(index, value);
        }

        internal IEnumerable<BaseLayoutItem> Items => InnerList.Cast<BaseLayoutItem>();
    }

    /// <summary>Item showing one control.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }

        internal override IEnumerable<Control> Controls() => Control == null ? Enumerable.Empty<Control>() : new[] { Control };
    }

    public class EmptySpaceItem : BaseLayoutItem { }

    public class SimpleSeparator : BaseLayoutItem { }

    /// <summary>
    /// In this stub a splitter is only painted as a line, whereas in DevExpress the user can drag
    /// it to resize the items on either side.
    /// </summary>
    public class SplitterItem : BaseLayoutItem { }

    public class LayoutGroup : BaseLayoutItem
    {
        public LayoutGroup() { Items = new LayoutItemCollection(this); }

        public LayoutItemCollection Items { get; }
        /// <summary>
        /// GroupBordersVisible is never read, and groups in this stub get neither a border nor a
        /// caption, whereas DevExpress draws a group's border and caption unless this is false.
        /// </summary>
        public bool GroupBordersVisible { get; set; } = true;
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; } = DefaultBoolean.Default;

        internal override IEnumerable<Control> Controls() => Items.Items.SelectMany(i => i.Controls());
    }

    public class LayoutControlGroup : LayoutGroup
    {
        /// <summary>Set on the root group: the layout control it arranges.</summary>
        internal LayoutControl OwnerControl { get; set; }

        internal override LayoutControl Owner => OwnerControl ?? base.Owner;
    }

    /// <summary>Group showing one of its tab pages (groups) at a time.</summary>
    public class TabbedControlGroup : BaseLayoutItem
    {
        private LayoutGroup _selectedTabPage;
        private DefaultBoolean _showTabHeader = DefaultBoolean.Default;

        public TabbedControlGroup() { TabPages = new LayoutItemCollection(this); }

        public LayoutItemCollection TabPages { get; }

        public LayoutGroup SelectedTabPage
        {
            get => _selectedTabPage;
            set { _selectedTabPage = value; RequestLayout(); }
        }

        public int SelectedTabPageIndex
        {
            get => TabPages.Items.ToList().IndexOf(_selectedTabPage);
            set { if (value >= 0 && value < TabPages.Count) SelectedTabPage = (LayoutGroup)TabPages.Items.ElementAt(value); }
        }

        public DefaultBoolean ShowTabHeader
        {
            get => _showTabHeader;
            set { _showTabHeader = value; RequestLayout(); }
        }

        internal override IEnumerable<Control> Controls() => TabPages.Items.SelectMany(i => i.Controls());
    }
}

namespace DevExpress.XtraLayout.Utils
{
    /// <summary>
    /// The stub has only two values, while the DevExpress enum also has OnlyInCustomization and
    /// OnlyInRuntime.
    /// </summary>
    public enum LayoutVisibility { Always, Never }

    /// <summary>Inner/outer distances of a layout item.</summary>
    public struct Padding
    {
        public Padding(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Right { get; }
        public int Top { get; }
        public int Bottom { get; }
    }
}
