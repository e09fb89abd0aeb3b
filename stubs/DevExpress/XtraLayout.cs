// Stand-in for DevExpress XtraLayout (not available here): only what Gartetix.GartetixX.Data calls.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;
using Padding = DevExpress.XtraLayout.Utils.Padding;

namespace DevExpress.XtraLayout
{
    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    /// <summary>Panel whose child controls are arranged by the item tree under <see cref="Root"/> (not laid out here).</summary>
    public class LayoutControl : Panel, ISupportInitialize
    {
        public bool AllowCustomization { get; set; } = true;
        public LayoutControlGroup Root { get; set; }
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>An entry of the layout tree.</summary>
    public class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string CustomizationFormText { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; } = true;
        public Locations TextLocation { get; set; }
        public LayoutVisibility Visibility { get; set; } = LayoutVisibility.Always;
        public bool AllowHotTrack { get; set; }
        public bool Enabled { get; set; } = true;
        public Padding Padding { get; set; }
        public Padding Spacing { get; set; }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class LayoutItemCollection : CollectionBase
    {
        public void AddRange(BaseLayoutItem[] items) { foreach (var i in items) List.Add(i); }
    }

    /// <summary>Item showing one control.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }
    }

    public class EmptySpaceItem : BaseLayoutItem { }

    public class SimpleSeparator : BaseLayoutItem { }

    public class SplitterItem : BaseLayoutItem { }

    public class LayoutGroup : BaseLayoutItem
    {
        public LayoutItemCollection Items { get; } = new LayoutItemCollection();
        public bool GroupBordersVisible { get; set; } = true;
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; } = DefaultBoolean.Default;
    }

    public class LayoutControlGroup : LayoutGroup { }

    /// <summary>Group showing one of its tab pages (groups) at a time.</summary>
    public class TabbedControlGroup : BaseLayoutItem
    {
        public LayoutItemCollection TabPages { get; } = new LayoutItemCollection();
        public LayoutGroup SelectedTabPage { get; set; }
        public int SelectedTabPageIndex { get; set; }
        public DefaultBoolean ShowTabHeader { get; set; } = DefaultBoolean.Default;
    }
}

namespace DevExpress.XtraLayout.Utils
{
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
