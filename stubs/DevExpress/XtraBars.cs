// Stand-in for DevExpress XtraBars (not available here) over Windows Forms: only what Gartetix.GartetixX.Data calls.
// A dock control takes the room of the visible bars docked at its side (none: no room); a popup menu shows its item links as a
// context menu, and choosing one raises the item's ItemClick.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Top }

    public class BarItem : Component
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public event ItemClickEventHandler ItemClick;

        public void PerformClick() => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }

    public class BarButtonItem : BarItem { }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>Link of an item into a bar or menu.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public class LinksInfo : Collection<LinkPersistInfo>
    {
        public void AddRange(LinkPersistInfo[] links) { foreach (var l in links) Add(l); }
    }

    public class Bar
    {
        public string BarName { get; set; }
        public string Text { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public bool Visible { get; set; } = true;
    }

    /// <summary>Edge of the form holding the bars docked there; empty (zero thick) when no visible bar is docked at its side.</summary>
    public class BarDockControl : Control
    {
        private const int BarHeight = 24;

        public BarManager Manager { get; set; }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            int lBars = Manager == null ? 0 : Manager.Bars.Count(b => b.Visible && b.DockStyle != BarDockStyle.None && Dock == DockStyle.Top);
            if (Dock == DockStyle.Top || Dock == DockStyle.Bottom) height = lBars * BarHeight;
            else if (Dock == DockStyle.Left || Dock == DockStyle.Right) width = 0;
            base.SetBoundsCore(x, y, width, height, specified);
        }
    }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager(IContainer container) { container?.Add(this); }

        public Control Form { get; set; }
        public int MaxItemId { get; set; }
        public Collection<BarDockControl> DockControls { get; } = new Collection<BarDockControl>();
        public BarCollection Bars { get; } = new BarCollection();
        public BarItemCollection Items { get; } = new BarItemCollection();

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class BarCollection : Collection<Bar>
    {
        public void AddRange(Bar[] bars) { foreach (var b in bars) Add(b); }
    }

    public class BarItemCollection : Collection<BarItem>
    {
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
    }

    /// <summary>Context menu made of bar item links (never shown here).</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        public PopupMenu(IContainer container) { container?.Add(this); }

        public string Name { get; set; }
        public BarManager Manager { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        public void ShowPopup(Point screenPosition)
        {
            var lMenu = new ContextMenuStrip();
            foreach (var lLink in LinksPersistInfo)
            {
                BarItem lItem = lLink.Item;
                lMenu.Items.Add(lItem.Caption ?? lItem.Name, null, (s, e) => lItem.PerformClick());
            }
            lMenu.Closed += (s, e) => lMenu.BeginInvoke(new Action(lMenu.Dispose));
            lMenu.Show(screenPosition);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
