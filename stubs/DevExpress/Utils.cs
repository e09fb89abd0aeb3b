// Stand-in for DevExpress Utils (not available here): only what Gartetix.GartetixX.Data calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum FormatType { None, Numeric }

    public enum HorzAlignment { Default }

    public enum Locations { Default, Left }

    public enum ToolTipAnchor { Default }

    /// <summary>Display/edit format of an editor value.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
    }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
    }

    /// <summary>Look of a grid row/cell or editor button.</summary>
    public class AppearanceObject
    {
        public Color ForeColor { get; set; }
        public FontStyle FontStyleDelta { get; set; }
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class ToolTipItem
    {
        public string Text { get; set; }
    }

    public class SuperToolTipSetupArgs
    {
        public ToolTipItem Title { get; } = new ToolTipItem();
        public ToolTipItem Contents { get; } = new ToolTipItem();
    }

    /// <summary>Tool tip with a title and a text; the editor it is set on shows it while the mouse rests on it.</summary>
    public class SuperToolTip
    {
        public string Title { get; private set; }
        public string Contents { get; private set; }

        internal event EventHandler Changed;

        public void Setup(SuperToolTipSetupArgs args)
        {
            Title = args?.Title.Text;
            Contents = args?.Contents.Text;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Only the type name is used (as a <c>using</c> alias target).</summary>
    public static class CollectionExtensions { }
}

namespace DevExpress.Utils.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>Adds all items to a collection (e.g. a HashSet).</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>Runs the action for every item (e.g. of an ICollection navigation property).</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem() { }
        public DXMenuItem(string caption, EventHandler click) { Caption = caption; Click += click; }

        public string Caption { get; set; }
        public event EventHandler Click;

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class DXMenuItemCollection : Collection<DXMenuItem> { }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();
    }
}

namespace DevExpress.Utils.Svg
{
    /// <summary>Vector image (only passed around, never drawn here).</summary>
    public class SvgImage { }
}

namespace DevExpress.Utils.MVVM
{
    // Imported by the project, nothing from it is used.
    internal static class NamespaceMarker { }
}
